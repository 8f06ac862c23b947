/*
 * Checks that a profile moves between devices through either cloud service. Each test builds known
 * progress with DataManager and saves it to the gpgs or icloud folder under CLOUD_DATA_PATH. It
 * then points PERSISTENT_DATA_PATH at a second device, clears the statics with restart() and loads
 * the saves back. A separate empty cloud folder covers loading when nothing was saved.
 */
using System;
using System.IO;

using UnityEngine;
using UnityEngine.UI;

using Xunit;

public class CloudTests : GameTest {

    //-----------------------------------------------------------------------------------------
    private static readonly String[] s_cloudSaves = { "userDatas", "userData", "userData1", "userData2", "userData3", "userData4", "userData5", "userData6" };

    //----------------------------------------------------------------------------------------------------
    // progress on a first device, copied to the cloud by _save
    private DataManager progress_on_first_device(Action<DataManager> _save) {
        // Both load tests expect these exact values: gold 700, gems 8, star 9, trophy 3, stage 1
        // cleared with 3, and upgrade 1 "Attack" at level 2.
        DataManager dataManager = start();
        Globals.instance().Set_curGold(700);
        Globals.instance().Set_curGems(8);
        Globals.instance().Set_curStar(9);
        Globals.instance().Set_curTrophy(3);
        dataManager.clear_stage(1, 3);
        dataManager.add_upgrade_user_data(1, "Attack", 2);
        // _save picks the service, and the first device's DataManager is returned so its name can
        // be compared after loading.
        _save(dataManager);
        return dataManager;
    }

    //----------------------------------------------------------------------------------------------------
    private DataManager start_on_new_device() {
        // The device folder must change before restart(), so start() finds an empty folder and
        // makes a fresh profile, while the cloud folder still holds the first device's saves.
        use_device("new-device");
        restart();
        return start();
    }

    //----------------------------------------------------------------------------------------------------
    private static void assert_progress_of(DataManager _first, DataManager _dataManager) {
        // A matching name shows the loaded profile replaced the one the new device made at start.
        Assert.Equal(_first.m_secureData.name, _dataManager.m_secureData.name);
        Assert.Equal(new[] { new _DataIC(1, 3) }, _dataManager.m_userData.m_listClearedStage);
        Assert.Equal(2, _dataManager.get_upgrade_user_data(1, "Attack").level);
        // A new profile holds 28 unit records, so this count shows loading neither lost nor
        // doubled them.
        Assert.Equal(28, unit_count(_dataManager));
    }

    //----------------------------------------------------------------------------------------------------
    private static Text label() {
        return (Text)new GameObject().AddComponent(typeof(Text));
    }

    //----------------------------------------------------------------------------------------------------
    [Fact]
    public void save_to_cloud_keeps_eight_saves_all_but_the_secure_data_encrypted() {
        DataManager dataManager = start();
        dataManager.save_to_cloud();

        String folder = Path.Combine(Environment.GetEnvironmentVariable("CLOUD_DATA_PATH"), "gpgs");
        // Only userDatas reads back as plain serialized data. s_cloudSaves[1..] skips it, and each
        // of the other seven must fail to deserialize, which shows they are stored encrypted.
        Assert.Equal(dataManager.m_secureData.name, Helper.Deserialize<UserSecureData>(File.ReadAllBytes(Path.Combine(folder, "userDatas"))).name);
        foreach(String name in s_cloudSaves[1..]) {
            Assert.ThrowsAny<Exception>(() => Helper.Deserialize<System.Object>(File.ReadAllBytes(Path.Combine(folder, name))));
        }
    }

    //----------------------------------------------------------------------------------------------------
    [Fact]
    public void load_from_cloud_brings_the_progress_to_a_new_device() {
        DataManager first = progress_on_first_device(d => d.save_to_cloud());

        DataManager dataManager = start_on_new_device();
        dataManager.load_from_cloud();
        assert_progress_of(first, dataManager);
        Assert.Equal(700, Globals.instance().Get_curGold());
        Assert.Equal(8, Globals.instance().Get_curGems());

        // With an empty cloud folder, loading must keep the name the new device made and leave
        // gold at 0.
        use_cloud("empty-cloud");
        dataManager = start_on_new_device();
        String name = dataManager.m_secureData.name;
        dataManager.load_from_cloud();
        Assert.Equal(name, dataManager.m_secureData.name);
        Assert.Equal(0, Globals.instance().Get_curGold());
    }

    //----------------------------------------------------------------------------------------------------
    [Fact]
    public void save_to_icloud_keeps_eight_saves_and_reports_success() {
        DataManager dataManager = start();
        dataManager.save_to_icloud();

        String folder = Path.Combine(Environment.GetEnvironmentVariable("CLOUD_DATA_PATH"), "icloud");
        foreach(String name in s_cloudSaves) {
            Assert.True(File.Exists(Path.Combine(folder, name)), name);
        }
        // The stub finishes at once, so success is already set and isSaveCloudData is false again.
        Assert.True(dataManager.isCloudSuccess);
        Assert.False(dataManager.isSaveCloudData);
    }

    //----------------------------------------------------------------------------------------------------
    [Fact]
    public void load_from_icloud_restores_saves_and_refreshes_texts_and_lobby_on_a_new_device() {
        DataManager first = progress_on_first_device(d => d.save_to_icloud());

        DataManager dataManager = start_on_new_device();
        // The language, the TranslateText and the lobby labels are set up before loading so the
        // test can see that loading refreshes them.
        Globals.instance().selectedLanguage = (Int32)SystemLanguage.Korean;
        GameObject textObject = new GameObject();
        Text text = (Text)textObject.AddComponent(typeof(Text));
        ((TranslateText)textObject.AddComponent(typeof(TranslateText))).m_key = "lobby_title";
        SceneLobby lobby = (SceneLobby)new GameObject().AddComponent(typeof(SceneLobby));
        lobby.m_textGold = label();
        lobby.m_textGems = label();
        lobby.m_textStar = label();
        lobby.m_textTrophy = label();

        dataManager.load_from_icloud();

        assert_progress_of(first, dataManager);
        Assert.True(dataManager.isCloudSuccess);
        Assert.Equal("로비", text.text);
        // The order is gold, gems, star, trophy, matching 700, 8, 9 and 3.
        Assert.Equal(new[] { "700", "8", "9", "3" }, new[] { lobby.m_textGold.text, lobby.m_textGems.text, lobby.m_textStar.text, lobby.m_textTrophy.text });

        // The progress must survive a restart on the new device, so loading from iCloud also
        // writes the local files.
        restart();
        assert_progress_of(first, start());
    }

    //----------------------------------------------------------------------------------------------------
    [Fact]
    public void load_from_icloud_with_nothing_saved_changes_nothing() {
        DataManager dataManager = start();
        String name = dataManager.m_secureData.name;

        dataManager.load_from_icloud();

        Assert.Equal(name, dataManager.m_secureData.name);
        Assert.False(dataManager.isLoadCloudData);
        Assert.False(dataManager.isCloudSuccess);
    }
}
