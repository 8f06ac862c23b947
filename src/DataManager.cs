/*
 * Keeps the player's save state in a lazily created singleton component that reads and writes it
 * on disk and in the cloud. One unencrypted record holds a per-install secureKey, and seven other
 * blobs (base data plus six user-data collections) are each stored in their own file, encrypted
 * with a key string built from that secureKey. On Start the secure record is read first, and a
 * zero secureKey is treated as a first run, which seeds random values, derives a new key, builds a
 * starting roster and saves everything. Otherwise load reads every file and copies base values
 * into Globals. The cloud methods move the same eight blobs through GpgsCloud or iOS_iCloud, but
 * encrypt them with a key built from Globals.prefsKey2 instead of secureKey, so the secure record
 * must always be loaded before anything that decrypts with secureKey.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

using Core.Crypto;

public class DataManager : StaticObject {

	//====================================================================================================
	public static int SL_VERSION = 1;

    //-----------------------------------------------------------------------------------------
    private static bool s_appIsQuitting = false;

    //-----------------------------------------------------------------------------------------
    private static DataManager s_instance = null;

	//-----------------------------------------------------------------------------------------
	[HideInInspector]
	public bool m_isLoaded = false;

    //-----------------------------------------------------------------------------------------
	[HideInInspector]
	public bool m_isNeedLoad = false;

	//-----------------------------------------------------------------------------------------
	[HideInInspector]
	public OTP m_otp = new OTP();

    //-----------------------------------------------------------------------------------------
    [HideInInspector]
    public RandomDewdney m_rand = new RandomDewdney();

    //-----------------------------------------------------------------------------------------
    [HideInInspector]
    public UserSecureData m_secureData = new UserSecureData();

	//-----------------------------------------------------------------------------------------
	[HideInInspector]
	public UserBaseData m_baseData = new UserBaseData();

	//-----------------------------------------------------------------------------------------
	[HideInInspector]
	public UserData m_userData = new UserData();

    //-----------------------------------------------------------------------------------------
    public bool isSaveCloudData = false;

    //-----------------------------------------------------------------------------------------
    public bool isCloudSuccess = false;

    //-----------------------------------------------------------------------------------------
    public bool isLoadCloudData = false;

    //====================================================================================================
	public static DataManager instance() {
		// Once OnDestroy has set this flag, instance returns null instead of creating a fresh
		// object, so every caller must cope with a null result during shutdown.
		if (s_appIsQuitting) {
			return null;
		}
		
		// The first call builds a GameObject named DataManager and attaches this component. Unity
		// runs Awake during AddComponent, but Start runs later, so the data is not loaded yet and
		// m_isLoaded stays false until then.
		if (null == s_instance) {
			GameObject go = new GameObject();
			go.name = "DataManager";
			s_instance = go.AddComponent(typeof(DataManager)) as DataManager;
        }
		
		return s_instance;
	}

	//----------------------------------------------------------------------------------------------------
	private void Awake() {
		_Awake ();
    }

    //----------------------------------------------------------------------------------------------------
    private void Start() {
        // Start clears the flag and the user data before reading anything, so a file that does not
        // exist leaves an empty collection rather than stale contents.
        m_isLoaded = false;
		m_userData.clear();

		bool isFirst = false;

		// Only the secure record is read here, because its secureKey both decides which branch
		// runs and forms part of the key for every encrypted file.
		load_user_data();
		
		// When userData.dat did not exist, m_secureData is still the freshly constructed record,
		// so first-run detection relies on that record's default secureKey.
		if(m_secureData.secureKey == 0) {
			isFirst = true;
		}

		if(isFirst) {
			// Wipes every PlayerPrefs entry, so values left by an earlier install are not mixed
			// with the new key.
			PlayerPrefs.DeleteAll();
            
            // Stored in ObscuredPrefs and flushed by the Save call further down this branch.
            ObscuredPrefs.SetInt("versionDate", 20180520);

            // The seed comes from the current tick count truncated to int. Range's upper bound is
            // exclusive for ints, so randomS and randomK fall in 1001–65534 and randomM in
            // 1001–32766; all three are kept in the secure record and saved with it.
            UnityEngine.Random.InitState((int)System.DateTime.Now.Ticks);
            m_secureData.randomS = UnityEngine.Random.Range(1001, 65535);
            m_secureData.randomM = (uint)UnityEngine.Random.Range(1001, 32767);
            m_secureData.randomK = (uint)UnityEngine.Random.Range(1001, 65535);

            // Seeds m_rand from the three values just stored.
            m_rand.init(instance().m_secureData.randomS, instance().m_secureData.randomM, instance().m_secureData.randomK, 1000000);
            // A key of 0 would make the next launch treat this install as new again, so the key
            // must not be 0. Adding 1 guarantees that whenever rand() returns a non-negative
            // value.
            m_secureData.secureKey = m_rand.rand() + 1;

            // A default GUID string has 36 characters in 8-4-4-4-12 form. Substring(20) keeps the
            // last 16 (three hex digits, a dash, then twelve), and Substring(0, 20) keeps the
            // first 20, so name2 followed by name rebuilds the whole GUID.
            string strId = System.Guid.NewGuid().ToString();
            m_secureData.name = strId.Substring(20);
            m_secureData.name2 = strId.Substring(0, 20);

            // The starting roster is one Hero with id 1, Hon ids 1 through 26 in order, and one
            // Mercenary with id 1 built with the extra arguments 0 and 1.
            m_userData.add_unit(new UnitUserData(1, "Hero"));
            m_userData.add_unit(new UnitUserData(1, "Hon"));
            m_userData.add_unit(new UnitUserData(2, "Hon"));
            m_userData.add_unit(new UnitUserData(3, "Hon"));
            m_userData.add_unit(new UnitUserData(4, "Hon"));
            m_userData.add_unit(new UnitUserData(5, "Hon"));
            m_userData.add_unit(new UnitUserData(6, "Hon"));
            m_userData.add_unit(new UnitUserData(7, "Hon"));
            m_userData.add_unit(new UnitUserData(8, "Hon"));
            m_userData.add_unit(new UnitUserData(9, "Hon"));
            m_userData.add_unit(new UnitUserData(10, "Hon"));
            m_userData.add_unit(new UnitUserData(11, "Hon"));
            m_userData.add_unit(new UnitUserData(12, "Hon"));
            m_userData.add_unit(new UnitUserData(13, "Hon"));
            m_userData.add_unit(new UnitUserData(14, "Hon"));
            m_userData.add_unit(new UnitUserData(15, "Hon"));
            m_userData.add_unit(new UnitUserData(16, "Hon"));
            m_userData.add_unit(new UnitUserData(17, "Hon"));
            m_userData.add_unit(new UnitUserData(18, "Hon"));
            m_userData.add_unit(new UnitUserData(19, "Hon"));
            m_userData.add_unit(new UnitUserData(20, "Hon"));
            m_userData.add_unit(new UnitUserData(21, "Hon"));
            m_userData.add_unit(new UnitUserData(22, "Hon"));
            m_userData.add_unit(new UnitUserData(23, "Hon"));
            m_userData.add_unit(new UnitUserData(24, "Hon"));
            m_userData.add_unit(new UnitUserData(25, "Hon"));
            m_userData.add_unit(new UnitUserData(26, "Hon"));
            m_userData.add_unit(new UnitUserData(1, "Mercenary", 0, 1));
            
            ObscuredPrefs.Save();

            // On this path Globals takes its values from init_data, not from m_baseData as in the
            // load branch below.
            Globals.instance().init_data();

            // Writes all eight files under the new key, so the next launch finds a nonzero
            // secureKey and takes the load branch.
            save();
			m_isLoaded = true;
		} else {
            // load reads userData.dat a second time and then every encrypted file.
            load();
            
            // The same fifteen setters run in on_load_data_from_cloud, so a new base-data field
            // has to be copied in both places.
            Globals.instance().Set_curGold(m_baseData.gold);
            Globals.instance().Set_curGems(m_baseData.gem);
            Globals.instance().Set_curStar(m_baseData.star);
            Globals.instance().Set_curTrophy(m_baseData.trophy);
            Globals.instance().Set_curTrophyOpenCount(m_baseData.trophyOpen);
            Globals.instance().Set_soundOn(m_baseData.soundOn);
            Globals.instance().Set_musicOn(m_baseData.musicOn);
            Globals.instance().Set_tutorialStep(m_baseData.tutorialStep);
            Globals.instance().Set_firstHeroIndex(m_baseData.firstHero);
            Globals.instance().Set_secondHeroIndex(m_baseData.secondHero);
            Globals.instance().Set_firstPetIndex(m_baseData.firstPet);
            Globals.instance().Set_firstHonIndex(m_baseData.firstHon);
            Globals.instance().Set_secondHonIndex(m_baseData.secondHon);
            Globals.instance().Set_thirdHonIndex(m_baseData.thirdHon);
            Globals.instance().Set_firstMercenaryIndex(m_baseData.firstMercenary);
        }
    }

    //----------------------------------------------------------------------------------------------------
    void OnDestroy() {
        // This runs whenever the instance is destroyed, not only when the app quits, and
        // afterwards instance() never recreates the object.
        s_appIsQuitting = true;
    }

    //----------------------------------------------------------------------------------------------------
    void OnApplicationQuit() {
    }

    //----------------------------------------------------------------------------------------------------
    void OnApplicationPause(bool pause) {
    }

    //----------------------------------------------------------------------------------------------------
    public void clear_stage(Int32 _id, Int32 _star, Boolean _save = true) {
        // Stages are stored by position, with index _id - 1 holding stage _id, and this check
        // keeps the list free of gaps. With 3 entries, _id 5 is ignored (3 + 1 < 5), _id 4 is
        // appended, and _id 2 overwrites index 1. An _id below 1 passes both checks and reaches
        // the indexer with a negative index, which List throws on.
        if(m_userData.m_listClearedStage.Count + 1 < _id) {
            return;
        }

        if(m_userData.m_listClearedStage.Count < _id) {
            m_userData.m_listClearedStage.Add(new _DataIC(_id, _star));
            if(_save) {
                // Rewrites only the stage file, which also clears m_dirty2.
                save_etc_data2();
            }
            return;
        }

        // An existing entry takes the new star count even when that count is lower. The value is
        // read, changed and stored back, so the update also takes effect if _DataIC is a struct.
        _DataIC data = m_userData.m_listClearedStage[_id - 1];
        data.cnt = _star;
        m_userData.m_listClearedStage[_id - 1] = data;
        if(_save) {
            save_etc_data2();
        }
    }

    //----------------------------------------------------------------------------------------------------
    public void connect_to_server() {
    }

    //----------------------------------------------------------------------------------------------------
    public void send_chat(String _message) {
    }

    //----------------------------------------------------------------------------------------------------
    public void disconnect() {
    }

    //----------------------------------------------------------------------------------------------------
    public void load() {
		// userData.dat has to come first, because every later file is decrypted with a key that
		// contains m_secureData.secureKey. Each loader skips a missing file and leaves its field
		// as it was.
		load_user_data();
		load_user_data1();
		load_etc_data1();
		load_etc_data2();
        load_etc_data3();
        load_etc_data4();
        load_etc_data5();
        load_etc_data6();

        // A record whose stored version differs from SL_VERSION triggers a full save, and
        // save_user_data stamps the current version. For example, a record holding 0 while
        // SL_VERSION is 1 rewrites all eight files once.
        if(m_secureData.version != SL_VERSION) {
            save();
        }

        m_isLoaded = true;
        m_isNeedLoad = false;
    }

	//----------------------------------------------------------------------------------------------------
	public void load_user_data() {
		// persistentDataPath is Unity's per-application writable directory, and all eight save
		// files sit directly in it.
		String _path = Application.persistentDataPath + "/userData.dat";

		if(!File.Exists(_path)) {
            return;
        }

		// This record is serialized without encryption, because the key for the other files is
		// read from it.
		BinaryFormatter bf = new BinaryFormatter();
		using FileStream file = File.Open(_path, FileMode.Open);

        m_secureData = (UserSecureData)bf.Deserialize(file);
		file.Close();
	}

    //----------------------------------------------------------------------------------------------------
    public void load_user_data1() {
        String _path = Application.persistentDataPath + "/userData1.dat";

        if(!File.Exists(_path)) {
            return;
        }

        using FileStream file = File.Open(_path, FileMode.Open);
        // The buffer is sized to the whole file and filled with a single Read, and the length is
        // cast to Int32.
        Byte[] _bytes = new Byte[file.Length];
        file.Read(_bytes, 0, (Int32)file.Length);

        // The key string is a prefix carrying the file's number (1 to 7), then the decimal
        // secureKey, then a suffix. For example, a secureKey of 4321 puts "4321" between them. A
        // file written under one secureKey cannot be read after the key changes, and this string
        // must match the one in save_user_data1 exactly.
        m_baseData = Helper.Deserialize<UserBaseData>( Helper.Decrypt( _bytes, "SAVE_KEY_PREFIX.1" + m_secureData.secureKey + "SAVE_KEY_SUFFIX" ) );

        file.Close();
    }

    //----------------------------------------------------------------------------------------------------
    public void load_etc_data1() {
        String _path = Application.persistentDataPath + "/userEtcData1.dat";

        if(!File.Exists(_path)) {
            return;
        }

        using FileStream file = File.Open(_path, FileMode.Open);
        Byte[] _bytes = new Byte[file.Length];
        file.Read(_bytes, 0, (Int32)file.Length);
        // Replaces the whole item dictionary with the decrypted one, using key number 2.
        m_userData.m_itemUserData = Helper.Deserialize<Dictionary<String, List<ItemUserData>>>(Helper.Decrypt(_bytes, "SAVE_KEY_PREFIX.2" + m_secureData.secureKey + "SAVE_KEY_SUFFIX"));

        file.Close();
    }

    //----------------------------------------------------------------------------------------------------
    public void load_etc_data2() {
        String _path = Application.persistentDataPath + "/userEtcData2.dat";

        if(!File.Exists(_path)) {
            return;
        }

        using FileStream file = File.Open(_path, FileMode.Open);
        Byte[] _bytes = new Byte[file.Length];
        file.Read(_bytes, 0, (Int32)file.Length);
        // Replaces the cleared-stage list, whose positions are the stage ids that clear_stage
        // relies on.
        m_userData.m_listClearedStage = Helper.Deserialize<List<_DataIC>>(Helper.Decrypt(_bytes, "SAVE_KEY_PREFIX.3" + m_secureData.secureKey + "SAVE_KEY_SUFFIX"));

        file.Close();
    }

    //----------------------------------------------------------------------------------------------------
    public void load_etc_data3() {
        String _path = Application.persistentDataPath + "/userEtcData3.dat";

        if(!File.Exists(_path)) {
            return;
        }

        using FileStream file = File.Open(_path, FileMode.Open);
        Byte[] _bytes = new Byte[file.Length];
        file.Read(_bytes, 0, (Int32)file.Length);
        // Replaces m_seure wholesale, using key number 4.
        m_userData.m_seure = Helper.Deserialize<Dictionary<String, ObscuredString>>(Helper.Decrypt(_bytes, "SAVE_KEY_PREFIX.4" + m_secureData.secureKey + "SAVE_KEY_SUFFIX"));

        file.Close();
    }

    //----------------------------------------------------------------------------------------------------
    public void load_etc_data4() {
        String _path = Application.persistentDataPath + "/userEtcData4.dat";

        if(!File.Exists(_path)) {
            return;
        }

        using FileStream file = File.Open(_path, FileMode.Open);
        Byte[] _bytes = new Byte[file.Length];
        file.Read(_bytes, 0, (Int32)file.Length);
        // Replaces the coupon dictionary, using key number 5.
        m_userData.m_coupon = Helper.Deserialize<Dictionary<String, ObscuredString>>(Helper.Decrypt(_bytes, "SAVE_KEY_PREFIX.5" + m_secureData.secureKey + "SAVE_KEY_SUFFIX"));

        file.Close();
    }

    //----------------------------------------------------------------------------------------------------
    public void load_etc_data5() {
        String _path = Application.persistentDataPath + "/userEtcData5.dat";

        if(!File.Exists(_path)) {
            return;
        }

        using FileStream file = File.Open(_path, FileMode.Open);
        Byte[] _bytes = new Byte[file.Length];
        file.Read(_bytes, 0, (Int32)file.Length);
        // Replaces the unit dictionary, including the roster built on the first run.
        m_userData.m_units = Helper.Deserialize<Dictionary<String, List<UnitUserData>>>(Helper.Decrypt(_bytes, "SAVE_KEY_PREFIX.6" + m_secureData.secureKey + "SAVE_KEY_SUFFIX"));

        file.Close();
    }

    //----------------------------------------------------------------------------------------------------
    public void load_etc_data6() {
        String _path = Application.persistentDataPath + "/userEtcData6.dat";

        if(!File.Exists(_path)) {
            return;
        }

        using FileStream file = File.Open(_path, FileMode.Open);
        Byte[] _bytes = new Byte[file.Length];
        file.Read(_bytes, 0, (Int32)file.Length);
        // Replaces the upgrade list, using key number 7.
        m_userData.m_upgrades = Helper.Deserialize<List<UpgradeUserData>>(Helper.Decrypt(_bytes, "SAVE_KEY_PREFIX.7" + m_secureData.secureKey + "SAVE_KEY_SUFFIX"));

        file.Close();
    }

    //----------------------------------------------------------------------------------------------------
    public void save() {
        // Writes in the same order that load reads. The log line below is reached only if none of
        // these calls throws.
        save_user_data();
        save_user_data1();
        save_etc_data1();
        save_etc_data2();
        save_etc_data3();
        save_etc_data4();
        save_etc_data5();
        save_etc_data6();

        Debug.Log(">>> data saved succssfully.");
    }

    //----------------------------------------------------------------------------------------------------
    public void save_etc() {
        // Writes only the collections whose dirty flag is set, and each save_etc_dataN clears its
        // own flag. Base data and the secure record are never written from here.
        if(m_userData.m_dirty1) {
            save_etc_data1();
        }
        if(m_userData.m_dirty2) {
            save_etc_data2();
        }
        if(m_userData.m_dirty3) {
            save_etc_data3();
        }
        if(m_userData.m_dirty4) {
            save_etc_data4();
        }
        if(m_userData.m_dirty5) {
            save_etc_data5();
        }
        if(m_userData.m_dirty6) {
            save_etc_data6();
        }
    }

    //----------------------------------------------------------------------------------------------------
    public void save_user_data() {
        String filePath = Application.persistentDataPath + "/userData.dat";

        BinaryFormatter bf = new BinaryFormatter();
        // File.Create truncates an existing file, so the old contents are gone before the new
        // bytes are written.
        FileStream file = File.Create(filePath);

        // The version is stamped at write time, which is what lets load's version check settle
        // after one save.
        m_secureData.version = SL_VERSION;
        bf.Serialize(file, m_secureData);
        file.Close();
    }

    //----------------------------------------------------------------------------------------------------
    public void save_user_data1() {
        String filePath = Application.persistentDataPath + "/userData1.dat";
        FileStream file = File.Create(filePath);
        // The key string must stay identical to the one in load_user_data1, or the base data
        // becomes unreadable.
        Byte[] _bytes = Helper.Encrypt(Helper.SerializeToByteArray(m_baseData), "SAVE_KEY_PREFIX.1" + m_secureData.secureKey + "SAVE_KEY_SUFFIX");
        file.Write(_bytes, 0, _bytes.Length);
        file.Close();
    }

    //----------------------------------------------------------------------------------------------------
    public void save_etc_data1() {
        // The flag is cleared before the write, so it reads false even if the write below throws.
        m_userData.m_dirty1 = false;

        String filePath = Application.persistentDataPath + "/userEtcData1.dat";
        FileStream file = File.Create(filePath);
        Byte[] _bytes = Helper.Encrypt(Helper.SerializeToByteArray(m_userData.m_itemUserData), "SAVE_KEY_PREFIX.2" + m_secureData.secureKey + "SAVE_KEY_SUFFIX");
        file.Write(_bytes, 0, _bytes.Length);
        file.Close();
    }

    //----------------------------------------------------------------------------------------------------
    public void save_etc_data2() {
        m_userData.m_dirty2 = false;

        String filePath = Application.persistentDataPath + "/userEtcData2.dat";
        FileStream file = File.Create(filePath);
        // Serializes the whole cleared-stage list. clear_stage calls this directly after each
        // change when _save is true.
        Byte[] _bytes = Helper.Encrypt(Helper.SerializeToByteArray(m_userData.m_listClearedStage), "SAVE_KEY_PREFIX.3" + m_secureData.secureKey + "SAVE_KEY_SUFFIX");
        file.Write(_bytes, 0, _bytes.Length);
        file.Close();
    }

    //----------------------------------------------------------------------------------------------------
    public void save_etc_data3() {
        m_userData.m_dirty3 = false;

        String filePath = Application.persistentDataPath + "/userEtcData3.dat";
        FileStream file = File.Create(filePath);
        // Uses key number 4, matching load_etc_data3.
        Byte[] _bytes = Helper.Encrypt(Helper.SerializeToByteArray(m_userData.m_seure), "SAVE_KEY_PREFIX.4" + m_secureData.secureKey + "SAVE_KEY_SUFFIX");
        file.Write(_bytes, 0, _bytes.Length);
        file.Close();
    }

    //----------------------------------------------------------------------------------------------------
    public void save_etc_data4() {
        m_userData.m_dirty4 = false;

        String filePath = Application.persistentDataPath + "/userEtcData4.dat";
        FileStream file = File.Create(filePath);
        // Uses key number 5, matching load_etc_data4.
        Byte[] _bytes = Helper.Encrypt(Helper.SerializeToByteArray(m_userData.m_coupon), "SAVE_KEY_PREFIX.5" + m_secureData.secureKey + "SAVE_KEY_SUFFIX");
        file.Write(_bytes, 0, _bytes.Length);
        file.Close();
    }

    //----------------------------------------------------------------------------------------------------
    public void save_etc_data5() {
        m_userData.m_dirty5 = false;

        String filePath = Application.persistentDataPath + "/userEtcData5.dat";
        FileStream file = File.Create(filePath);
        // Uses key number 6, matching load_etc_data5.
        Byte[] _bytes = Helper.Encrypt(Helper.SerializeToByteArray(m_userData.m_units), "SAVE_KEY_PREFIX.6" + m_secureData.secureKey + "SAVE_KEY_SUFFIX");
        file.Write(_bytes, 0, _bytes.Length);
        file.Close();
    }

    //----------------------------------------------------------------------------------------------------
    public void save_etc_data6() {
        m_userData.m_dirty6 = false;

        String filePath = Application.persistentDataPath + "/userEtcData6.dat";
        FileStream file = File.Create(filePath);
        // Uses key number 7, matching load_etc_data6.
        Byte[] _bytes = Helper.Encrypt(Helper.SerializeToByteArray(m_userData.m_upgrades), "SAVE_KEY_PREFIX.7" + m_secureData.secureKey + "SAVE_KEY_SUFFIX");
        file.Write(_bytes, 0, _bytes.Length);
        file.Close();
    }

	//----------------------------------------------------------------------------------------------------
	public void save_to_cloud() {
        // The secure record goes up serialized but unencrypted. The other seven blobs are
        // encrypted with a key built from Globals.prefsKey2, so reading them back does not depend
        // on the local secureKey.
        _CloudSaveData _data = new _CloudSaveData("userDatas", Helper.SerializeToByteArray(m_secureData));
        GpgsCloud.instance().Save(ref _data);

        // Cloud names are shifted from the local file names: cloud userData holds base data (local
        // userData1.dat), and cloud userData1 through userData6 hold what locally sits in
        // userEtcData1 through userEtcData6.
        _CloudSaveData _data1 = new _CloudSaveData("userData", Helper.Encrypt(Helper.SerializeToByteArray(m_baseData), "1CLOUD_KEY_PREFIX" + Globals.instance().prefsKey2 + "CLOUD_KEY_SUFFIX"));
        GpgsCloud.instance().Save(ref _data1);

        _CloudSaveData _data2 = new _CloudSaveData("userData1", Helper.Encrypt(Helper.SerializeToByteArray(m_userData.m_itemUserData), "2CLOUD_KEY_PREFIX" + Globals.instance().prefsKey2 + "CLOUD_KEY_SUFFIX"));
        GpgsCloud.instance().Save(ref _data2);

        _CloudSaveData _data3 = new _CloudSaveData("userData2", Helper.Encrypt(Helper.SerializeToByteArray(m_userData.m_listClearedStage), "3CLOUD_KEY_PREFIX" + Globals.instance().prefsKey2 + "CLOUD_KEY_SUFFIX"));
        GpgsCloud.instance().Save(ref _data3);

        _CloudSaveData _data4 = new _CloudSaveData("userData3", Helper.Encrypt(Helper.SerializeToByteArray(m_userData.m_seure), "4CLOUD_KEY_PREFIX" + Globals.instance().prefsKey2 + "CLOUD_KEY_SUFFIX"));
        GpgsCloud.instance().Save(ref _data4);

        _CloudSaveData _data5 = new _CloudSaveData("userData4", Helper.Encrypt(Helper.SerializeToByteArray(m_userData.m_coupon), "5CLOUD_KEY_PREFIX" + Globals.instance().prefsKey2 + "CLOUD_KEY_SUFFIX"));
        GpgsCloud.instance().Save(ref _data5);

        _CloudSaveData _data6 = new _CloudSaveData("userData5", Helper.Encrypt(Helper.SerializeToByteArray(m_userData.m_units), "6CLOUD_KEY_PREFIX" + Globals.instance().prefsKey2 + "CLOUD_KEY_SUFFIX"));
        GpgsCloud.instance().Save(ref _data6);

        _CloudSaveData _data7 = new _CloudSaveData("userData6", Helper.Encrypt(Helper.SerializeToByteArray(m_userData.m_upgrades), "7CLOUD_KEY_PREFIX" + Globals.instance().prefsKey2 + "CLOUD_KEY_SUFFIX"));
        GpgsCloud.instance().Save(ref _data7);
	}

    //----------------------------------------------------------------------------------------------------
    public void save_to_icloud() {
        // Saving to iCloud runs as a coroutine, and callers watch isSaveCloudData and
        // isCloudSuccess to learn when it has finished.
        StartCoroutine(co_save_cloud_data());
    }

    //----------------------------------------------------------------------------------------------------
    IEnumerator co_save_cloud_data(){
        // isCloudSuccess stays false until all eight writes have been issued.
        isSaveCloudData = true;
        isCloudSuccess = false;

        // Waits for earlier iCloud work to finish only once. After that, each write is followed by
        // a single frame's yield rather than another wait on m_isWorking.
        while(iOS_iCloud.instance().m_isWorking) {
            yield return null;
        }

        iOS_iCloud.instance().save_data("userDatas", Helper.SerializeToByteArray(m_secureData));
        yield return null;

        iOS_iCloud.instance().save_data("userData", Helper.Encrypt(Helper.SerializeToByteArray(m_baseData), "1CLOUD_KEY_PREFIX" + Globals.instance().prefsKey2 + "CLOUD_KEY_SUFFIX"));
        yield return null;

        iOS_iCloud.instance().save_data("userData1", Helper.Encrypt(Helper.SerializeToByteArray(m_userData.m_itemUserData), "2CLOUD_KEY_PREFIX" + Globals.instance().prefsKey2 + "CLOUD_KEY_SUFFIX"));
        yield return null;

        iOS_iCloud.instance().save_data("userData2", Helper.Encrypt(Helper.SerializeToByteArray(m_userData.m_listClearedStage), "3CLOUD_KEY_PREFIX" + Globals.instance().prefsKey2 + "CLOUD_KEY_SUFFIX"));
        yield return null;

        iOS_iCloud.instance().save_data("userData3", Helper.Encrypt(Helper.SerializeToByteArray(m_userData.m_seure), "4CLOUD_KEY_PREFIX" + Globals.instance().prefsKey2 + "CLOUD_KEY_SUFFIX"));
        yield return null;

        iOS_iCloud.instance().save_data("userData4", Helper.Encrypt(Helper.SerializeToByteArray(m_userData.m_coupon), "5CLOUD_KEY_PREFIX" + Globals.instance().prefsKey2 + "CLOUD_KEY_SUFFIX"));
        yield return null;

        iOS_iCloud.instance().save_data("userData5", Helper.Encrypt(Helper.SerializeToByteArray(m_userData.m_units), "6CLOUD_KEY_PREFIX" + Globals.instance().prefsKey2 + "CLOUD_KEY_SUFFIX"));
        yield return null;

        iOS_iCloud.instance().save_data("userData6", Helper.Encrypt(Helper.SerializeToByteArray(m_userData.m_upgrades), "7CLOUD_KEY_PREFIX" + Globals.instance().prefsKey2 + "CLOUD_KEY_SUFFIX"));
        yield return null;

        // Success here means every save_data call was made; it reflects nothing that iOS_iCloud
        // reports back.
        isCloudSuccess = true;
        isSaveCloudData = false;
    }

    //----------------------------------------------------------------------------------------------------
    public void load_from_cloud() {
        // The eight requests are independent, so each callback applies its blob as it arrives, in
        // whatever order GpgsCloud delivers them. Unlike the iCloud path, nothing here writes the
        // result to local files.
        GpgsCloud.instance().Load("userDatas", on_load_datas_from_cloud);
        GpgsCloud.instance().Load("userData", on_load_data_from_cloud);
        GpgsCloud.instance().Load("userData1", on_load_data1_from_cloud);
        GpgsCloud.instance().Load("userData2", on_load_data2_from_cloud);
        GpgsCloud.instance().Load("userData3", on_load_data3_from_cloud);
        GpgsCloud.instance().Load("userData4", on_load_data4_from_cloud);
        GpgsCloud.instance().Load("userData5", on_load_data5_from_cloud);
        GpgsCloud.instance().Load("userData6", on_load_data6_from_cloud);
    }

    //----------------------------------------------------------------------------------------------------
    public void load_from_icloud() {
        StartCoroutine(co_load_cloud_data());
    }

    //----------------------------------------------------------------------------------------------------
    IEnumerator co_load_cloud_data(){
        // isLoadCloudData is cleared on every exit path, while isCloudSuccess becomes true only
        // when all blobs have been applied.
        isLoadCloudData = true;
        isCloudSuccess = false;
        
        while(iOS_iCloud.instance().m_isWorking) {
            yield return null;
        }
        
        // Each blob is requested in turn, and the loop waits for m_isWorking to clear before
        // checking the value the callback captured. A null or empty result at any step stops the
        // coroutine before anything is applied, so an incomplete cloud set never replaces local
        // data.
        byte[] userDatas = null;
        iOS_iCloud.instance().load_data("userDatas", delegate (byte[] data) { userDatas = data; });
        while(iOS_iCloud.instance().m_isWorking) {
            yield return null;
        }
        if(userDatas == null || userDatas.Length == 0) {
            isLoadCloudData = false;
            yield break;
        }

        byte[] userData = null;
        iOS_iCloud.instance().load_data("userData", delegate (byte[] data) { userData = data; });
        while(iOS_iCloud.instance().m_isWorking) {
            yield return null;
        }
        if(userData == null || userData.Length == 0) {
            isLoadCloudData = false;
            yield break;
        }

        byte[] userData1 = null;
        iOS_iCloud.instance().load_data("userData1", delegate (byte[] data) { userData1 = data; });
        while(iOS_iCloud.instance().m_isWorking) {
            yield return null;
        }
        if(userData1 == null || userData1.Length == 0) {
            isLoadCloudData = false;
            yield break;
        }

        byte[] userData2 = null;
        iOS_iCloud.instance().load_data("userData2", delegate (byte[] data) { userData2 = data; });
        while(iOS_iCloud.instance().m_isWorking) {
            yield return null;
        }
        if(userData2 == null || userData2.Length == 0) {
            isLoadCloudData = false;
            yield break;
        }

        byte[] userData3 = null;
        iOS_iCloud.instance().load_data("userData3", delegate (byte[] data) { userData3 = data; });
        while(iOS_iCloud.instance().m_isWorking) {
            yield return null;
        }
        if(userData3 == null || userData3.Length == 0) {
            isLoadCloudData = false;
            yield break;
        }

        byte[] userData4 = null;
        iOS_iCloud.instance().load_data("userData4", delegate (byte[] data) { userData4 = data; });
        while(iOS_iCloud.instance().m_isWorking) {
            yield return null;
        }
        if(userData4 == null || userData4.Length == 0) {
            isLoadCloudData = false;
            yield break;
        }

        byte[] userData5 = null;
        iOS_iCloud.instance().load_data("userData5", delegate (byte[] data) { userData5 = data; });
        while(iOS_iCloud.instance().m_isWorking) {
            yield return null;
        }
        if(userData5 == null || userData5.Length == 0) {
            isLoadCloudData = false;
            yield break;
        }

        byte[] userData6 = null;
        iOS_iCloud.instance().load_data("userData6", delegate (byte[] data) { userData6 = data; });
        while(iOS_iCloud.instance().m_isWorking) {
            yield return null;
        }
        if(userData6 == null || userData6.Length == 0) {
            isLoadCloudData = false;
            yield break;
        }

        // The secure record is applied first. The other blobs use prefsKey2, so this order does
        // not affect their decryption, but it does decide the secureKey that the save below
        // encrypts with.
        on_load_datas_from_cloud(userDatas);
        on_load_data_from_cloud(userData);
        on_load_data1_from_cloud(userData1);
        on_load_data2_from_cloud(userData2);
        on_load_data3_from_cloud(userData3);
        on_load_data4_from_cloud(userData4);
        on_load_data5_from_cloud(userData5);
        on_load_data6_from_cloud(userData6);

        yield return null;
        // The local files are rewritten under the secureKey that came from the cloud, and
        // userData.dat is rewritten with it too, so the next launch can decrypt them.
        instance().save();

        // Reapplies the language stored in Globals.selectedLanguage, cast to SystemLanguage, then
        // waits a frame before refreshing the UI.
        LocalTextLoader.instance().set_language((SystemLanguage)Globals.instance().selectedLanguage);
        yield return null;

        // Refreshes every TranslateText found in the loaded scenes, then the lobby, so the
        // restored language and values are shown.
        TranslateText[] texts = FindObjectsOfType<TranslateText>();
        for(int i = 0; i < texts.Length; i++) texts[i].update_ui();

        SceneLobby.instance().update_ui(true);

        isCloudSuccess = true;
        isLoadCloudData = false;
    }

    //----------------------------------------------------------------------------------------------------
    public void on_load_datas_from_cloud(byte[] byteArray) {
        Debug.Log("on_load_datas_from_cloud");
        // Replaces the whole secure record, including secureKey, so every later local save
        // encrypts under the cloud's key.
        m_secureData = Helper.Deserialize<UserSecureData>(byteArray);
    }

    //----------------------------------------------------------------------------------------------------
    public void on_load_data_from_cloud(byte[] byteArray) {
        Debug.Log("on_load_data_from_cloud");
        // Decrypts with key number 1 and copies every base value into Globals, the same way the
        // load branch of Start does.
        m_baseData = Helper.Deserialize<UserBaseData>(Helper.Decrypt(byteArray, "1CLOUD_KEY_PREFIX" + Globals.instance().prefsKey2 + "CLOUD_KEY_SUFFIX"));
        
        Globals.instance().Set_curGold(m_baseData.gold);
        Globals.instance().Set_curGems(m_baseData.gem);
        Globals.instance().Set_curStar(m_baseData.star);
        Globals.instance().Set_curTrophy(m_baseData.trophy);
        Globals.instance().Set_curTrophyOpenCount(m_baseData.trophyOpen);
        Globals.instance().Set_soundOn(m_baseData.soundOn);
        Globals.instance().Set_musicOn(m_baseData.musicOn);
        Globals.instance().Set_tutorialStep(m_baseData.tutorialStep);
        Globals.instance().Set_firstHeroIndex(m_baseData.firstHero);
        Globals.instance().Set_secondHeroIndex(m_baseData.secondHero);
        Globals.instance().Set_firstPetIndex(m_baseData.firstPet);
        Globals.instance().Set_firstHonIndex(m_baseData.firstHon);
        Globals.instance().Set_secondHonIndex(m_baseData.secondHon);
        Globals.instance().Set_thirdHonIndex(m_baseData.thirdHon);
        Globals.instance().Set_firstMercenaryIndex(m_baseData.firstMercenary);
    }

    //----------------------------------------------------------------------------------------------------
    public void on_load_data1_from_cloud(byte[] byteArray) {
        Debug.Log("on_load_data1_from_cloud");
        // Replaces the item dictionary with the cloud copy, using cloud key number 2.
        m_userData.m_itemUserData = Helper.Deserialize<Dictionary<String, List<ItemUserData>>>(Helper.Decrypt(byteArray, "2CLOUD_KEY_PREFIX" + Globals.instance().prefsKey2 + "CLOUD_KEY_SUFFIX"));
    }

    //----------------------------------------------------------------------------------------------------
    public void on_load_data2_from_cloud(byte[] byteArray) {
        Debug.Log("on_load_data2_from_cloud");
        // Replaces the cleared-stage list; positions still map to stage ids as clear_stage
        // expects.
        m_userData.m_listClearedStage = Helper.Deserialize<List<_DataIC>>(Helper.Decrypt(byteArray, "3CLOUD_KEY_PREFIX" + Globals.instance().prefsKey2 + "CLOUD_KEY_SUFFIX"));
    }

    //----------------------------------------------------------------------------------------------------
    public void on_load_data3_from_cloud(byte[] byteArray) {
        Debug.Log("on_load_data3_from_cloud");
        // Replaces m_seure with the cloud copy, using cloud key number 4.
        m_userData.m_seure = Helper.Deserialize<Dictionary<String, ObscuredString>>(Helper.Decrypt(byteArray, "4CLOUD_KEY_PREFIX" + Globals.instance().prefsKey2 + "CLOUD_KEY_SUFFIX"));
    }

    //----------------------------------------------------------------------------------------------------
    public void on_load_data4_from_cloud(byte[] byteArray) {
        Debug.Log("on_load_data4_from_cloud");
        // Replaces the coupon dictionary, using cloud key number 5.
        m_userData.m_coupon = Helper.Deserialize<Dictionary<String, ObscuredString>>(Helper.Decrypt(byteArray, "5CLOUD_KEY_PREFIX" + Globals.instance().prefsKey2 + "CLOUD_KEY_SUFFIX"));
    }

    //----------------------------------------------------------------------------------------------------
    public void on_load_data5_from_cloud(byte[] byteArray) {
        Debug.Log("on_load_data5_from_cloud");
        // Replaces the unit dictionary, using cloud key number 6.
        m_userData.m_units = Helper.Deserialize<Dictionary<String, List<UnitUserData>>>(Helper.Decrypt(byteArray, "6CLOUD_KEY_PREFIX" + Globals.instance().prefsKey2 + "CLOUD_KEY_SUFFIX"));
    }

    //----------------------------------------------------------------------------------------------------
    public void on_load_data6_from_cloud(byte[] byteArray) {
        Debug.Log("on_load_data6_from_cloud");
        // Replaces the upgrade list, using cloud key number 7.
        m_userData.m_upgrades = Helper.Deserialize<List<UpgradeUserData>>(Helper.Decrypt(byteArray, "7CLOUD_KEY_PREFIX" + Globals.instance().prefsKey2 + "CLOUD_KEY_SUFFIX"));
    }

    //----------------------------------------------------------------------------------------------------
    public UnitUserData get_unit_user_data(Int32 _id, String _type, Boolean _add = false) {
        // Forwards straight to m_userData with the _add flag unchanged; this layer makes no save
        // call of its own.
        return m_userData.get_unit_user_data(_id, _type, _add);
    }

    //----------------------------------------------------------------------------------------------------
    public UpgradeUserData get_upgrade_user_data(Int32 _id, String _type) {
        return m_userData.get_upgrade_user_data(_id, _type);
    }

    //----------------------------------------------------------------------------------------------------
    public void add_upgrade_user_data(Int32 _id, String _type, Int32 _level) {
        // Forwards to m_userData; nothing is written to disk here.
        m_userData.add_upgrade_user_data(_id, _type, _level);
    }

    //----------------------------------------------------------------------------------------------------
    public ItemUserData get_item_user_data(Int32 _id, String _type, Boolean _add = false) {
        return m_userData.get_item_user_data(_id, _type, _add);
    }
}
