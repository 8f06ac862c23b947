/*
 * Awake registers the most recently woken lobby object as the shared instance. update_ui reads the
 * four Globals values and writes them into that object's Text fields.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

// the lobby's script: its labels show the current gold, gems, stars and trophies
public class SceneLobby : MonoBehaviour {

    //-----------------------------------------------------------------------------------------
    private static SceneLobby s_instance = null;

    //-----------------------------------------------------------------------------------------
    public Text m_textGold = null;
    public Text m_textGems = null;
    public Text m_textStar = null;
    public Text m_textTrophy = null;

    //====================================================================================================
    public static SceneLobby instance() {
        // Returns null until some object's Awake has run; a later Awake replaces the earlier
        // object.
        return s_instance;
    }

    //----------------------------------------------------------------------------------------------------
    private void Awake() {
        s_instance = this;
    }

    //----------------------------------------------------------------------------------------------------
    public void update_ui(Boolean _all) {
        // Each label gets the decimal text of its Globals value, so 1500 gold shows as 1500. A
        // label left null throws NullReferenceException.
        m_textGold.text = Globals.instance().Get_curGold().ToString();
        m_textGems.text = Globals.instance().Get_curGems().ToString();
        m_textStar.text = Globals.instance().Get_curStar().ToString();
        m_textTrophy.text = Globals.instance().Get_curTrophy().ToString();
    }
}
