// Stand-in for Anti-Cheat Toolkit's obscured types (CodeStage.AntiCheat.ObscuredTypes), a paid
// Unity asset that no registry serves: only the members this project calls. It hides nothing in
// memory; ObscuredPrefs hands on to PlayerPrefs.
using System;

using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes {

    //====================================================================================================
    public static class ObscuredPrefs {

        //----------------------------------------------------------------------------------------------------
        public static void SetInt(String _key, Int32 _value) {
            // Stores the key and value as given; the toolkit's ObscuredPrefs writes them to
            // PlayerPrefs in encrypted form.
            PlayerPrefs.SetInt(_key, _value);
        }

        //----------------------------------------------------------------------------------------------------
        public static void Save() {
            PlayerPrefs.Save();
        }
    }

    //====================================================================================================
    [Serializable]
    public class ObscuredString {

        //-----------------------------------------------------------------------------------------
        private String m_value;

        //----------------------------------------------------------------------------------------------------
        public ObscuredString(String _value) {
            m_value = _value;
        }

        //----------------------------------------------------------------------------------------------------
        public static implicit operator ObscuredString(String _value) {
            return new ObscuredString(_value);
        }

        //----------------------------------------------------------------------------------------------------
        public static implicit operator String(ObscuredString _value) {
            return _value.m_value;
        }
    }
}
