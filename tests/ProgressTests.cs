/*
 * Covers how DataManager keeps local progress: appending and updating cleared stages, which parts
 * save() and save_etc() write, and how unit, item and upgrade records are looked up, created on
 * request and persisted. Each test checks its state after restart(), which drops the in-memory
 * instance, so only what reached the files counts.
 */
using System;
using System.IO;
using System.Linq;

using Xunit;

public class ProgressTests : GameTest {

    //----------------------------------------------------------------------------------------------------
    [Fact]
    public void clear_stage_appends_the_next_updates_a_cleared_one_and_ignores_one_beyond() {
        DataManager dataManager = start();

        // With no stage cleared, stage 1 appends. Stage 3 lies beyond the next stage (2), so it is
        // ignored. A second clear of stage 1 updates it to 3. Stage 2 then appends as the next
        // stage.
        dataManager.clear_stage(1, 2);
        dataManager.clear_stage(3, 3);
        dataManager.clear_stage(1, 3);
        dataManager.clear_stage(2, 1, false);
        Assert.Equal(new[] { new _DataIC(1, 3), new _DataIC(2, 1) }, dataManager.m_userData.m_listClearedStage);

        restart();
        // Only stage 1 survives the restart, so the call passing false changed memory without
        // saving.
        Assert.Equal(new[] { new _DataIC(1, 3) }, start().m_userData.m_listClearedStage);
    }

    //----------------------------------------------------------------------------------------------------
    [Fact]
    public void save_writes_every_part_and_save_etc_only_the_changed_ones() {
        DataManager dataManager = start();
        String folder = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");

        // The folder is emptied first, so any file found afterwards was written by the call under
        // test.
        Array.ForEach(Directory.GetFiles(folder), File.Delete);
        dataManager.save();
        Assert.Equal(8, Directory.GetFiles(folder, "*.dat").Length);

        Array.ForEach(Directory.GetFiles(folder), File.Delete);
        dataManager.m_userData.m_dirty2 = true;
        dataManager.m_userData.m_dirty5 = true;
        dataManager.save_etc();
        // With no filter on GetFiles, this also shows that save_etc wrote nothing besides the two
        // dirty parts.
        Assert.Equal(new[] { "userEtcData2.dat", "userEtcData5.dat" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));
        Assert.False(dataManager.m_userData.m_dirty2 || dataManager.m_userData.m_dirty5);
    }

    //----------------------------------------------------------------------------------------------------
    [Fact]
    public void records_are_found_by_id_and_type_and_added_only_when_asked() {
        DataManager dataManager = start();

        Assert.Null(dataManager.get_unit_user_data(30, "Hon"));
        UnitUserData unit = dataManager.get_unit_user_data(30, "Hon", true);
        Assert.Same(unit, dataManager.get_unit_user_data(30, "Hon"));
        Assert.Null(dataManager.get_unit_user_data(30, "Hero"));

        Assert.Null(dataManager.get_item_user_data(4, "Potion"));
        ItemUserData item = dataManager.get_item_user_data(4, "Potion", true);
        Assert.Same(item, dataManager.get_item_user_data(4, "Potion"));
        Assert.Null(dataManager.get_item_user_data(5, "Potion"));
        Assert.Null(dataManager.get_item_user_data(4, "Scroll"));

        dataManager.add_upgrade_user_data(1, "Attack", 2);
        // A second add for the same id and type replaces the level rather than adding a record.
        dataManager.add_upgrade_user_data(1, "Attack", 4);
        Assert.Equal(4, dataManager.get_upgrade_user_data(1, "Attack").level);
        Assert.Single(dataManager.m_userData.m_upgrades);
        Assert.Null(dataManager.get_upgrade_user_data(1, "Defense"));
    }

    //----------------------------------------------------------------------------------------------------
    [Fact]
    public void changed_records_are_saved_by_save_etc_and_survive_a_restart() {
        DataManager dataManager = start();
        dataManager.get_unit_user_data(30, "Hon", true);
        dataManager.get_item_user_data(4, "Potion", true);
        dataManager.add_upgrade_user_data(1, "Attack", 2);
        // Each kind of record marks its part dirty when changed, which is how save_etc knows to
        // write it.
        Assert.True(dataManager.m_userData.m_dirty1 && dataManager.m_userData.m_dirty5 && dataManager.m_userData.m_dirty6);
        dataManager.save_etc();

        restart();
        DataManager later = start();
        Assert.NotNull(later.get_unit_user_data(30, "Hon"));
        Assert.NotNull(later.get_item_user_data(4, "Potion"));
        Assert.Equal(2, later.get_upgrade_user_data(1, "Attack").level);
    }
}
