// Stand-in for the Unity engine (UnityEngine): not the engine, only the members this project
// calls, so that its scripts build and run outside Unity. Nothing here renders or loads scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

    //====================================================================================================
    public class Object {

        //-----------------------------------------------------------------------------------------
        private static List<Object> s_objects = new List<Object>();

        //-----------------------------------------------------------------------------------------
        public String name { get; set; }

        //----------------------------------------------------------------------------------------------------
        public Object() {
            s_objects.Add(this);
        }

        //----------------------------------------------------------------------------------------------------
        public static T[] FindObjectsOfType<T>() where T : Object {
            // Returns every object of type T ever constructed, since nothing leaves s_objects;
            // Unity returns only active, loaded objects.
            return s_objects.OfType<T>().ToArray();
        }

        //----------------------------------------------------------------------------------------------------
        public static void DontDestroyOnLoad(Object _target) {
            // the stand-in loads no scenes, so every object already lives on
        }
    }

    //====================================================================================================
    public class Component : Object {

        //-----------------------------------------------------------------------------------------
        public GameObject gameObject { get; internal set; }

        //----------------------------------------------------------------------------------------------------
        public T GetComponent<T>() {
            return gameObject.GetComponent<T>();
        }
    }

    //====================================================================================================
    public class Coroutine {
    }

    //====================================================================================================
    public class MonoBehaviour : Component {

        //----------------------------------------------------------------------------------------------------
        // runs the routine to its end at once; each yield stands for a frame
        public Coroutine StartCoroutine(IEnumerator _routine) {
            while(_routine.MoveNext()) {
            }
            return new Coroutine();
        }
    }

    //====================================================================================================
    public class GameObject : Object {

        //-----------------------------------------------------------------------------------------
        private List<Component> m_components = new List<Component>();

        //----------------------------------------------------------------------------------------------------
        public Component AddComponent(Type _type) {
            Component component = (Component)Activator.CreateInstance(_type);
            component.gameObject = this;
            m_components.Add(component);
            // Only Awake is sent here. Unity also sends OnEnable at this point and Start before
            // the component's first update, which the stub sends only on an explicit SendMessage.
            send(component, "Awake");
            return component;
        }

        //----------------------------------------------------------------------------------------------------
        public T GetComponent<T>() {
            return m_components.OfType<T>().FirstOrDefault();
        }

        //----------------------------------------------------------------------------------------------------
        public void SendMessage(String _methodName) {
            // When no component has the method, nothing is reported, whereas Unity's SendMessage
            // by default logs an error for a message with no receiver.
            foreach(Component component in m_components.ToArray()) {
                send(component, _methodName);
            }
        }

        //----------------------------------------------------------------------------------------------------
        private static void send(Component _component, String _methodName) {
            MethodInfo method = _component.GetType().GetMethod(_methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if(method != null) {
                method.Invoke(_component, null);
            }
        }
    }

    //====================================================================================================
    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute {
    }

    //====================================================================================================
    public static class Debug {

        //----------------------------------------------------------------------------------------------------
        public static void Log(object _message) {
            Console.WriteLine(_message);
        }
    }

    //====================================================================================================
    public static class Random {

        //-----------------------------------------------------------------------------------------
        private static System.Random s_random = new System.Random();

        //----------------------------------------------------------------------------------------------------
        public static void InitState(int _seed) {
            // The same seed gives a different sequence than in Unity, since System.Random's
            // generator is used.
            s_random = new System.Random(_seed);
        }

        //----------------------------------------------------------------------------------------------------
        public static int Range(int _min, int _max) {
            return s_random.Next(_min, _max);
        }
    }

    //====================================================================================================
    // the languages that StreamingAssets/LocalText.txt has a column for
    public enum SystemLanguage {
        /// <summary>
        /// Unity's enum holds many more languages and numbers them from Afrikaans, so English is 10
        /// there but 0 here, and any (Int32) cast differs.
        /// </summary>
        English,
        Korean,
    }

    //====================================================================================================
    public static class Application {

        //-----------------------------------------------------------------------------------------
        public static String persistentDataPath {
            get {
                String path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if(String.IsNullOrEmpty(path)) {
                    path = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        //-----------------------------------------------------------------------------------------
        public static String streamingAssetsPath {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }
    }

    //====================================================================================================
    public static class PlayerPrefs {

        //-----------------------------------------------------------------------------------------
        private static Dictionary<String, Int32> s_prefs = null;

        //-----------------------------------------------------------------------------------------
        private static String path {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        //----------------------------------------------------------------------------------------------------
        private static Dictionary<String, Int32> prefs() {
            if(s_prefs == null) {
                s_prefs = new Dictionary<String, Int32>();
                if(File.Exists(path)) {
                    foreach(String line in File.ReadAllLines(path)) {
                        String[] parts = line.Split('\t');
                        s_prefs[parts[0]] = Int32.Parse(parts[1]);
                    }
                }
            }
            return s_prefs;
        }

        //----------------------------------------------------------------------------------------------------
        public static void DeleteAll() {
            prefs().Clear();
        }

        //----------------------------------------------------------------------------------------------------
        public static void SetInt(String _key, Int32 _value) {
            prefs()[_key] = _value;
        }

        //----------------------------------------------------------------------------------------------------
        public static void Save() {
            // Prefs reach the file only through this call; Unity also writes them when the
            // application quits.
            File.WriteAllLines(path, prefs().Select(pair => pair.Key + "\t" + pair.Value));
        }
    }
}

namespace UnityEngine.UI {

    //====================================================================================================
    public class Text : MonoBehaviour {

        //-----------------------------------------------------------------------------------------
        public String text { get; set; }
    }
}
