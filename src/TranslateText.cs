using System;

using UnityEngine;
using UnityEngine.UI;

// shows the text of m_key, in the selected language, on its object's Text
public class TranslateText : MonoBehaviour {

    //-----------------------------------------------------------------------------------------
    public String m_key = "";

    //----------------------------------------------------------------------------------------------------
    public void update_ui() {
        GetComponent<Text>().text = LocalTextLoader.instance().get_text(m_key);
    }
}
