using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;

using Xunit;

// the tests share the process's settings (PERSISTENT_DATA_PATH, CLOUD_DATA_PATH), so they run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// each test has its own device and cloud folders; restart() stands for a new run of the program
public abstract class GameTest : IDisposable {

    //-----------------------------------------------------------------------------------------
    private String m_root = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid());

    //----------------------------------------------------------------------------------------------------
    protected GameTest() {
        use_device("device");
        use_cloud("cloud");
        restart();
    }

    //----------------------------------------------------------------------------------------------------
    public void Dispose() {
        Directory.Delete(m_root, true);
    }

    //----------------------------------------------------------------------------------------------------
    protected String use_device(String _name) {
        String path = Path.Combine(m_root, _name);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", path);
        return path;
    }

    //----------------------------------------------------------------------------------------------------
    protected String use_cloud(String _name) {
        String path = Path.Combine(m_root, _name);
        Environment.SetEnvironmentVariable("CLOUD_DATA_PATH", path);
        return path;
    }

    //----------------------------------------------------------------------------------------------------
    // a new process: the statics that the engine and the game keep start over
    protected static void restart() {
        reset(typeof(DataManager), "s_instance");
        reset(typeof(Globals), "s_instance");
        reset(typeof(LocalTextLoader), "s_instance");
        reset(typeof(SceneLobby), "s_instance");
        reset(typeof(UnityEngine.PlayerPrefs), "s_prefs");
        ((IList)typeof(UnityEngine.Object).GetField("s_objects", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
    }

    //----------------------------------------------------------------------------------------------------
    private static void reset(Type _type, String _field) {
        _type.GetField(_field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }

    //----------------------------------------------------------------------------------------------------
    // as the example starts it: the object and its Awake, then Start
    protected static DataManager start() {
        DataManager dataManager = DataManager.instance();
        dataManager.gameObject.SendMessage("Start");
        return dataManager;
    }

    //----------------------------------------------------------------------------------------------------
    protected static Int32 unit_count(DataManager _dataManager) {
        return _dataManager.m_userData.m_units.Values.Sum(list => list.Count);
    }
}
