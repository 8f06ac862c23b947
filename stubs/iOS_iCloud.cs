// Stand-in for iCloud (iOS_iCloud), a server that can't be had here: each save is kept as a file
// named after it, in icloud/ under the folder that CLOUD_DATA_PATH names (else CloudData under
// the working folder). Calls finish at once; m_isWorking is true only while one runs.
using System;
using System.IO;

//====================================================================================================
public class iOS_iCloud {

    //-----------------------------------------------------------------------------------------
    private static iOS_iCloud s_instance = null;

    //-----------------------------------------------------------------------------------------
    public bool m_isWorking = false;

    //----------------------------------------------------------------------------------------------------
    public static iOS_iCloud instance() {
        if(null == s_instance) {
            s_instance = new iOS_iCloud();
        }
        return s_instance;
    }

    //----------------------------------------------------------------------------------------------------
    public void save_data(String _name, byte[] _data) {
        m_isWorking = true;
        File.WriteAllBytes(CloudFolder.file("icloud", _name), _data);
        m_isWorking = false;
    }

    //----------------------------------------------------------------------------------------------------
    // calls back with the saved bytes, or with null where nothing is saved under that name
    public void load_data(String _name, Action<byte[]> _callback) {
        m_isWorking = true;
        String path = CloudFolder.file("icloud", _name);
        byte[] data = File.Exists(path) ? File.ReadAllBytes(path) : null;
        m_isWorking = false;
        _callback(data);
    }
}
