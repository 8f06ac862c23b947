/*
 * Checks starting up. The first start must build and save a new profile. A later start after
 * restart() must load that profile and its values. Damaged files must make every loader throw
 * without blocking a later save.
 */
using System;
using System.IO;
using System.Linq;

using Xunit;

public class StartTests : GameTest {

    //----------------------------------------------------------------------------------------------------
    [Fact]
    public void first_start_makes_a_new_profile_and_saves_it() {
        // These values are set before the first start, and the new profile is expected to reset
        // them to gold 0 and sound on.
        Globals.instance().Set_curGold(7);
        Globals.instance().Set_soundOn(false);

        DataManager dataManager = start();

        Assert.NotEqual(0, dataManager.m_secureData.secureKey);
        Assert.False(String.IsNullOrEmpty(dataManager.m_secureData.name));
        // The new profile has Hero 1, Hon 1 to 26 and one Mercenary record, which unit_count sums
        // to 1 + 26 + 1 = 28.
        Assert.Equal(new[] { 1 }, dataManager.m_userData.m_units["Hero"].Select(u => u.id));
        Assert.Equal(Enumerable.Range(1, 26), dataManager.m_userData.m_units["Hon"].Select(u => u.id));
        Assert.Equal(1, dataManager.m_userData.m_units["Mercenary"].Single().count);
        Assert.Equal(28, unit_count(dataManager));

        Assert.Equal(0, Globals.instance().Get_curGold());
        Assert.True(dataManager.m_baseData.soundOn);

        String folder = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
        foreach(String file in new[] { "userData", "userData1", "userEtcData1", "userEtcData2", "userEtcData3", "userEtcData4", "userEtcData5", "userEtcData6" }) {
            Assert.True(File.Exists(Path.Combine(folder, file + ".dat")), file);
        }
        Assert.Contains("versionDate\t20180520", File.ReadAllLines(Path.Combine(folder, "PlayerPrefs.txt")));
    }

    //----------------------------------------------------------------------------------------------------
    [Fact]
    public void later_start_loads_the_profile_and_its_saved_values() {
        DataManager first = start();
        Globals.instance().Set_curGold(1234);
        Globals.instance().Set_curTrophy(5);
        first.save();

        restart();
        DataManager later = start();

        // A different instance with the same name, key and values shows they came from the files,
        // not from a surviving static.
        Assert.NotSame(first, later);
        Assert.Equal(first.m_secureData.name, later.m_secureData.name);
        Assert.Equal(first.m_secureData.secureKey, later.m_secureData.secureKey);
        Assert.Equal(28, unit_count(later));
        Assert.Equal(1234, Globals.instance().Get_curGold());
        Assert.Equal(5, Globals.instance().Get_curTrophy());
    }

    //----------------------------------------------------------------------------------------------------
    [Fact]
    public void a_damaged_file_fails_its_load_and_stays_free_to_be_saved_again() {
        DataManager dataManager = start();
        foreach(String path in Directory.GetFiles(Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH"), "*.dat")) {
            // Every .dat file is overwritten with 32 zero bytes, so none of the eight loaders can
            // read its part.
            File.WriteAllBytes(path, new Byte[32]);
        }

        foreach(Action load in new Action[] { dataManager.load_user_data, dataManager.load_user_data1, dataManager.load_etc_data1, dataManager.load_etc_data2,
                dataManager.load_etc_data3, dataManager.load_etc_data4, dataManager.load_etc_data5, dataManager.load_etc_data6 }) {
            Assert.ThrowsAny<Exception>(load);
        }
        // This save must not throw, which shows a failed load leaves its file free to be written
        // again.
        dataManager.save();
    }
}
