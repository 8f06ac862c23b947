/*
 * Keeps the player's current gold, gems, stars, trophies, trophy-open count, sound and music
 * switches, tutorial step and chosen hero, pet, Hon and mercenary indexes in one instance made on
 * first use. Every setter updates its private field and then copies the value into the matching
 * field of DataManager.instance().m_baseData, so a setter needs DataManager.instance() to give an
 * object whose m_baseData is set. Only gold, gems, stars and trophies have getters; the other
 * fields change only through their setters. init_data resets everything through those setters, so
 * the base data is reset along with the fields.
 */
using System;

using UnityEngine;

// the current values of the game; each Set_ keeps its value in DataManager's base data, so the next save holds it
public class Globals {

    //-----------------------------------------------------------------------------------------
    private static Globals s_instance = null;

    //-----------------------------------------------------------------------------------------
    // the key of the cloud copies, the same on every device
    public String prefsKey2 = "Globals.prefsKey2";

    //-----------------------------------------------------------------------------------------
    public Int32 selectedLanguage = (Int32)SystemLanguage.English;

    //-----------------------------------------------------------------------------------------
    private Int32 m_curGold = 0;
    /// <summary>
    /// Like m_curGold, each field pairs with one field of m_baseData: m_curTrophyOpenCount with
    /// trophyOpen, and the Index fields with firstHero, secondHero, firstPet and so on. The two
    /// stay equal only while every change goes through a Set_ method.
    /// </summary>
    private Int32 m_curGems = 0;
    private Int32 m_curStar = 0;
    private Int32 m_curTrophy = 0;
    private Int32 m_curTrophyOpenCount = 0;
    private Boolean m_soundOn = true;
    private Boolean m_musicOn = true;
    private Int32 m_tutorialStep = 0;
    private Int32 m_firstHeroIndex = 0;
    private Int32 m_secondHeroIndex = 0;
    private Int32 m_firstPetIndex = 0;
    private Int32 m_firstHonIndex = 0;
    private Int32 m_secondHonIndex = 0;
    private Int32 m_thirdHonIndex = 0;
    private Int32 m_firstMercenaryIndex = 0;

    //====================================================================================================
    public static Globals instance() {
        // The instance is created on the first call, and every later call returns that same
        // object.
        if(null == s_instance) {
            s_instance = new Globals();
        }
        return s_instance;
    }

    //----------------------------------------------------------------------------------------------------
    // the starting values of a new game
    public void init_data() {
        // Uses the setters rather than the fields so that m_baseData takes the same starting
        // values. These match UserBaseData's own defaults: zero for each number and true for both
        // switches.
        Set_curGold(0);
        Set_curGems(0);
        Set_curStar(0);
        Set_curTrophy(0);
        Set_curTrophyOpenCount(0);
        Set_soundOn(true);
        Set_musicOn(true);
        Set_tutorialStep(0);
        Set_firstHeroIndex(0);
        Set_secondHeroIndex(0);
        Set_firstPetIndex(0);
        Set_firstHonIndex(0);
        Set_secondHonIndex(0);
        Set_thirdHonIndex(0);
        Set_firstMercenaryIndex(0);
    }

    //----------------------------------------------------------------------------------------------------
    public Int32 Get_curGold() {
        // Returns the cached field, not m_baseData.gold, so a value written straight into
        // m_baseData shows here only after Set_curGold is called with it.
        return m_curGold;
    }

    //----------------------------------------------------------------------------------------------------
    public Int32 Get_curGems() {
        return m_curGems;
    }

    //----------------------------------------------------------------------------------------------------
    public Int32 Get_curStar() {
        return m_curStar;
    }

    //----------------------------------------------------------------------------------------------------
    public Int32 Get_curTrophy() {
        return m_curTrophy;
    }

    //----------------------------------------------------------------------------------------------------
    public void Set_curGold(Int32 _value) {
        // There is no range check, so a negative or any other value is stored as given in both
        // places. The field is set first, so if DataManager.instance() or its m_baseData is null,
        // m_curGold still changes before the NullReferenceException.
        m_curGold = _value;
        DataManager.instance().m_baseData.gold = _value;
    }

    //----------------------------------------------------------------------------------------------------
    public void Set_curGems(Int32 _value) {
        m_curGems = _value;
        DataManager.instance().m_baseData.gem = _value;
    }

    //----------------------------------------------------------------------------------------------------
    public void Set_curStar(Int32 _value) {
        m_curStar = _value;
        DataManager.instance().m_baseData.star = _value;
    }

    //----------------------------------------------------------------------------------------------------
    public void Set_curTrophy(Int32 _value) {
        m_curTrophy = _value;
        // No setter raises an event, so SceneLobby's labels show a new gold, gem, star or trophy
        // value only after its update_ui runs again.
        DataManager.instance().m_baseData.trophy = _value;
    }

    //----------------------------------------------------------------------------------------------------
    public void Set_curTrophyOpenCount(Int32 _value) {
        m_curTrophyOpenCount = _value;
        // The value goes to the base data field named trophyOpen.
        DataManager.instance().m_baseData.trophyOpen = _value;
    }

    //----------------------------------------------------------------------------------------------------
    public void Set_soundOn(Boolean _value) {
        // Only records the switch; nothing in this class starts or stops any sound.
        m_soundOn = _value;
        DataManager.instance().m_baseData.soundOn = _value;
    }

    //----------------------------------------------------------------------------------------------------
    public void Set_musicOn(Boolean _value) {
        m_musicOn = _value;
        DataManager.instance().m_baseData.musicOn = _value;
    }

    //----------------------------------------------------------------------------------------------------
    public void Set_tutorialStep(Int32 _value) {
        m_tutorialStep = _value;
        DataManager.instance().m_baseData.tutorialStep = _value;
    }

    //----------------------------------------------------------------------------------------------------
    public void Set_firstHeroIndex(Int32 _value) {
        m_firstHeroIndex = _value;
        // The index goes to firstHero, without the Index suffix; the pet, Hon and mercenary
        // setters below follow the same naming.
        DataManager.instance().m_baseData.firstHero = _value;
    }

    //----------------------------------------------------------------------------------------------------
    public void Set_secondHeroIndex(Int32 _value) {
        m_secondHeroIndex = _value;
        DataManager.instance().m_baseData.secondHero = _value;
    }

    //----------------------------------------------------------------------------------------------------
    public void Set_firstPetIndex(Int32 _value) {
        m_firstPetIndex = _value;
        DataManager.instance().m_baseData.firstPet = _value;
    }

    //----------------------------------------------------------------------------------------------------
    public void Set_firstHonIndex(Int32 _value) {
        m_firstHonIndex = _value;
        DataManager.instance().m_baseData.firstHon = _value;
    }

    //----------------------------------------------------------------------------------------------------
    public void Set_secondHonIndex(Int32 _value) {
        m_secondHonIndex = _value;
        DataManager.instance().m_baseData.secondHon = _value;
    }

    //----------------------------------------------------------------------------------------------------
    public void Set_thirdHonIndex(Int32 _value) {
        m_thirdHonIndex = _value;
        DataManager.instance().m_baseData.thirdHon = _value;
    }

    //----------------------------------------------------------------------------------------------------
    public void Set_firstMercenaryIndex(Int32 _value) {
        m_firstMercenaryIndex = _value;
        DataManager.instance().m_baseData.firstMercenary = _value;
    }
}
