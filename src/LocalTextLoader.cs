/*
 * Reads one language's column of a tab-separated table into a key-to-text dictionary and answers
 * lookups from it. Until set_language has run, or for a key the table lacks, get_text returns the
 * key itself.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

// the texts of the selected language, from StreamingAssets/LocalText.txt:
// tab-separated, a header "key" then one column per language, a row per key
public class LocalTextLoader {

    //-----------------------------------------------------------------------------------------
    private static LocalTextLoader s_instance = null;

    //-----------------------------------------------------------------------------------------
    private Dictionary<String, String> m_texts = new Dictionary<String, String>();

    //====================================================================================================
    public static LocalTextLoader instance() {
        if(null == s_instance) {
            s_instance = new LocalTextLoader();
        }
        return s_instance;
    }

    //----------------------------------------------------------------------------------------------------
    public void set_language(SystemLanguage _language) {
        String[] lines = File.ReadAllLines(Application.streamingAssetsPath + "/LocalText.txt");
        // Finds the header cell equal to the enum name, for example "English". A missing column
        // gives -1, and the first row then throws IndexOutOfRangeException.
        Int32 column = Array.IndexOf(lines[0].Split('\t'), _language.ToString());

        m_texts.Clear();
        for(Int32 i = 1; i < lines.Length; i++) {
            String[] cells = lines[i].Split('\t');
            // A repeated key keeps its last row. A row with too few cells, such as an empty line,
            // throws.
            m_texts[cells[0]] = cells[column];
        }
    }

    //----------------------------------------------------------------------------------------------------
    public String get_text(String _key) {
        String text;
        return m_texts.TryGetValue(_key, out text) ? text : _key;
    }
}
