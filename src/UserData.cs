/*
 * Defines the serializable records of a player's save, and UserData, which holds the units, items,
 * upgrades, cleared stages and the seure and coupon strings. Its lookups can create a missing
 * entry on request. Each method that adds or changes an entry sets the dirty flag of that part.
 * clear empties every collection but leaves the flags as they are.
 */
using System;
using System.Collections.Generic;

using CodeStage.AntiCheat.ObscuredTypes;

//====================================================================================================
[Serializable]
public class UserSecureData {

    //-----------------------------------------------------------------------------------------
    public Int32 version = 0;

    //-----------------------------------------------------------------------------------------
    public Int32 secureKey = 0;

    //-----------------------------------------------------------------------------------------
    public Int32 randomS = 0;

    //-----------------------------------------------------------------------------------------
    public UInt32 randomM = 0;

    //-----------------------------------------------------------------------------------------
    public UInt32 randomK = 0;

    //-----------------------------------------------------------------------------------------
    public String name = "";

    //-----------------------------------------------------------------------------------------
    public String name2 = "";
}

//====================================================================================================
[Serializable]
public class UserBaseData {

    //-----------------------------------------------------------------------------------------
    public Int32 gold = 0;
    /// <summary>
    /// Each field is written by a Globals setter, for example gem by Set_curGems and trophyOpen by
    /// Set_curTrophyOpenCount. The defaults equal the values Globals.init_data sets.
    /// </summary>
    public Int32 gem = 0;
    public Int32 star = 0;
    public Int32 trophy = 0;
    public Int32 trophyOpen = 0;
    public Int32 tutorialStep = 0;
    public Int32 firstHero = 0;
    public Int32 secondHero = 0;
    public Int32 firstPet = 0;
    public Int32 firstHon = 0;
    public Int32 secondHon = 0;
    public Int32 thirdHon = 0;
    public Int32 firstMercenary = 0;

    //-----------------------------------------------------------------------------------------
    public Boolean soundOn = true;
    public Boolean musicOn = true;
}

//====================================================================================================
[Serializable]
public struct _DataIC {

    //-----------------------------------------------------------------------------------------
    public Int32 id;

    //-----------------------------------------------------------------------------------------
    public Int32 cnt;

    //----------------------------------------------------------------------------------------------------
    public _DataIC(Int32 _id, Int32 _cnt) {
        // As a struct, an element read from m_listClearedStage is a copy, so changing its id or
        // cnt alters nothing in the list until it is written back by index.
        id = _id;
        cnt = _cnt;
    }
}

//====================================================================================================
[Serializable]
public class UnitUserData {

    //-----------------------------------------------------------------------------------------
    public Int32 id;
    public String type;
    public Int32 level;
    public Int32 count;

    //----------------------------------------------------------------------------------------------------
    public UnitUserData(Int32 _id, String _type, Int32 _level = 1, Int32 _count = 0) {
        // level defaults to 1 and count to 0; these are the values get_unit_user_data gives a unit
        // it adds.
        id = _id;
        type = _type;
        level = _level;
        count = _count;
    }
}

//====================================================================================================
[Serializable]
public class ItemUserData {

    //-----------------------------------------------------------------------------------------
    public Int32 id;
    public String type;

    //----------------------------------------------------------------------------------------------------
    public ItemUserData(Int32 _id, String _type) {
        // Holds only id and type; get_item_user_data finds an item by id within the list for its
        // type.
        id = _id;
        type = _type;
    }
}

//====================================================================================================
[Serializable]
public class UpgradeUserData {

    //-----------------------------------------------------------------------------------------
    public Int32 id;
    public String type;
    public Int32 level;

    //----------------------------------------------------------------------------------------------------
    public UpgradeUserData(Int32 _id, String _type, Int32 _level) {
        id = _id;
        type = _type;
        level = _level;
    }
}

//====================================================================================================
public class UserData {

    //-----------------------------------------------------------------------------------------
    public Dictionary<String, List<ItemUserData>> m_itemUserData = new Dictionary<String, List<ItemUserData>>();

    //-----------------------------------------------------------------------------------------
    public List<_DataIC> m_listClearedStage = new List<_DataIC>();

    //-----------------------------------------------------------------------------------------
    public Dictionary<String, ObscuredString> m_seure = new Dictionary<String, ObscuredString>();

    //-----------------------------------------------------------------------------------------
    public Dictionary<String, ObscuredString> m_coupon = new Dictionary<String, ObscuredString>();

    //-----------------------------------------------------------------------------------------
    public Dictionary<String, List<UnitUserData>> m_units = new Dictionary<String, List<UnitUserData>>();

    //-----------------------------------------------------------------------------------------
    public List<UpgradeUserData> m_upgrades = new List<UpgradeUserData>();

    //-----------------------------------------------------------------------------------------
    // a part whose flag is set is written by DataManager.save_etc()
    public Boolean m_dirty1 = false;    // items
    public Boolean m_dirty2 = false;    // cleared stages
    public Boolean m_dirty3 = false;    // seure
    public Boolean m_dirty4 = false;    // coupon
    public Boolean m_dirty5 = false;    // units
    public Boolean m_dirty6 = false;    // upgrades

    //----------------------------------------------------------------------------------------------------
    public void clear() {
        // The dirty flags are left untouched, so clearing does not by itself mark any part for
        // writing.
        m_itemUserData.Clear();
        m_listClearedStage.Clear();
        m_seure.Clear();
        m_coupon.Clear();
        m_units.Clear();
        m_upgrades.Clear();
    }

    //----------------------------------------------------------------------------------------------------
    public void add_unit(UnitUserData _unit) {
        // Units are grouped by type, and the list for a type is made with its first unit. There is
        // no check for an existing id, so adding a unit whose id and type are already present
        // gives two entries, and lookups then return the first. m_dirty5 is set on every add.
        if(!m_units.ContainsKey(_unit.type)) {
            m_units[_unit.type] = new List<UnitUserData>();
        }
        m_units[_unit.type].Add(_unit);
        m_dirty5 = true;
    }

    //----------------------------------------------------------------------------------------------------
    public UnitUserData get_unit_user_data(Int32 _id, String _type, Boolean _add) {
        // With _add false, a missing unit gives null and nothing changes. With _add true, a
        // missing id 7 of type "x" becomes a new unit at level 1 with count 0; it goes through
        // add_unit, which makes the "x" list if needed and sets m_dirty5.
        if(m_units.ContainsKey(_type)) {
            UnitUserData unit = m_units[_type].Find(u => u.id == _id);
            if(unit != null) {
                return unit;
            }
        }

        if(!_add) {
            return null;
        }

        UnitUserData added = new UnitUserData(_id, _type);
        add_unit(added);
        return added;
    }

    //----------------------------------------------------------------------------------------------------
    public ItemUserData get_item_user_data(Int32 _id, String _type, Boolean _add) {
        // Unlike units, the list for a new type is created before the search, and only when _add
        // is true.
        if(!m_itemUserData.ContainsKey(_type)) {
            if(!_add) {
                return null;
            }
            m_itemUserData[_type] = new List<ItemUserData>();
        }

        ItemUserData item = m_itemUserData[_type].Find(i => i.id == _id);
        // m_dirty1 is set only when an item is added; finding an existing item leaves the flag
        // alone.
        if(item == null && _add) {
            item = new ItemUserData(_id, _type);
            m_itemUserData[_type].Add(item);
            m_dirty1 = true;
        }
        return item;
    }

    //----------------------------------------------------------------------------------------------------
    public UpgradeUserData get_upgrade_user_data(Int32 _id, String _type) {
        // A linear search over all upgrades. A match needs both id and type, so one id can have
        // one upgrade per type.
        return m_upgrades.Find(u => u.id == _id && u.type == _type);
    }

    //----------------------------------------------------------------------------------------------------
    public void add_upgrade_user_data(Int32 _id, String _type, Int32 _level) {
        // Adds or overwrites: an existing upgrade keeps its entry and takes the new level, so this
        // method never creates two entries with the same id and type.
        UpgradeUserData upgrade = get_upgrade_user_data(_id, _type);
        if(upgrade == null) {
            m_upgrades.Add(new UpgradeUserData(_id, _type, _level));
        } else {
            upgrade.level = _level;
        }
        // Set even when the given level equals the stored one.
        m_dirty6 = true;
    }
}
