// Stand-in for the Google Play Games saved-games service (GpgsCloud and _CloudSaveData), a server
// that can't be had here: each save is kept as a file named after it, in gpgs/ under the folder
// that CLOUD_DATA_PATH names (else CloudData under the working folder).
using System;
using System.IO;

//====================================================================================================
public struct _CloudSaveData {

    //-----------------------------------------------------------------------------------------
    public String name;

    //-----------------------------------------------------------------------------------------
    public byte[] data;

    //----------------------------------------------------------------------------------------------------
    public _CloudSaveData(String _name, byte[] _data) {
        name = _name;
        data = _data;
    }
}

//====================================================================================================
internal static class CloudFolder {

    //----------------------------------------------------------------------------------------------------
    public static String file(String _service, String _name) {
        String path = Environment.GetEnvironmentVariable("CLOUD_DATA_PATH");
        if(String.IsNullOrEmpty(path)) {
            path = Path.Combine(Directory.GetCurrentDirectory(), "CloudData");
        }
        path = Path.Combine(path, _service);
        Directory.CreateDirectory(path);
        return Path.Combine(path, _name);
    }
}

//====================================================================================================
public class GpgsCloud {

    //-----------------------------------------------------------------------------------------
    private static GpgsCloud s_instance = null;

    //----------------------------------------------------------------------------------------------------
    public static GpgsCloud instance() {
        if(null == s_instance) {
            s_instance = new GpgsCloud();
        }
        return s_instance;
    }

    //----------------------------------------------------------------------------------------------------
    public void Save(ref _CloudSaveData _data) {
        File.WriteAllBytes(CloudFolder.file("gpgs", _data.name), _data.data);
    }

    //----------------------------------------------------------------------------------------------------
    // calls back with the saved bytes; where nothing is saved under that name, it does not call back
    public void Load(String _name, Action<byte[]> _callback) {
        String path = CloudFolder.file("gpgs", _name);
        if(File.Exists(path)) {
            _callback(File.ReadAllBytes(path));
        }
    }
}
