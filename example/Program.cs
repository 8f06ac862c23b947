// The start: does only the engine's part. It creates DataManager (its object and Awake), sends
// Start to its object as the engine does, then prints what the start left.
using System;
using System.Linq;

public static class Program {

    //----------------------------------------------------------------------------------------------------
    public static void Main() {
        DataManager dataManager = DataManager.instance();
        dataManager.gameObject.SendMessage("Start");

        Console.WriteLine("profile: " + dataManager.m_secureData.name);
        Console.WriteLine("units: " + dataManager.m_userData.m_units.Values.Sum(list => list.Count));
        Console.WriteLine("cleared stages: " + dataManager.m_userData.m_listClearedStage.Count);
        Console.WriteLine("gold: " + Globals.instance().Get_curGold());
    }
}
