/*
 * Builds pools of short display names from two newline-separated text blocks and hands out random
 * name records.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class PlayerNamesAndIcon {
    public Sprite icon;
    public string[] names;

}
[System.Serializable]
public class PlayerNameAndIcon {
    public Sprite icon;
    public string name;
}
public class PlayerNameAndIconsList : MonoBehaviour {

    [TextArea(3, 10)]
    public string indianGirlsNamesString;
    [TextArea(3, 10)]
    public string indianBoysNamesString;

    internal static PlayerNameAndIconsList Instance { get; set; }

    public List<PlayerNamesAndIcon> playerNameList;
    internal List<string> indianGirlsNamesList;
    internal List<string> indianBoysNamesList;
    private void Awake() {
        Instance = this;
        // Keeps only lines without commas and with at most 8 characters. The index advances only
        // when nothing was removed, so the line that slides into place is still checked.
        indianGirlsNamesList = new List<string>(indianGirlsNamesString.Split('\n'));
        int i = 0;
        while (i < indianGirlsNamesList.Count) {
            if (indianGirlsNamesList[i].Contains(",") || indianGirlsNamesList[i].Length > 8) {
                indianGirlsNamesList.RemoveAt(i);
            } else {
                i++;
            }
        }
        indianBoysNamesList = new List<string>(indianBoysNamesString.Split('\n'));
        int j = 0;
        while (j < indianBoysNamesList.Count) {
            if (indianBoysNamesList[j].Contains(",") || indianBoysNamesList[j].Length > 8) {
                indianBoysNamesList.RemoveAt(j);
            } else {
                j++;
            }
        }
    }

    /// <summary>
    /// Each name comes from one of the two lists with even odds and may repeat, so both lists must
    /// be non-empty. The icon is left unset here, and ParentController.InitValues fills it from the
    /// skin.
    /// </summary>
    internal List<PlayerNameAndIcon> GetRandomPlayerNameAndIcons(int num) {
        var list = new List<PlayerNameAndIcon>();
        for (int i = 0; i < num; i++) {
            var obj = new PlayerNameAndIcon();
            if (Random.Range(0,2) == 0) {
                obj.name = indianGirlsNamesList[Random.Range(0, indianGirlsNamesList.Count)];
            } else {
                obj.name = indianBoysNamesList[Random.Range(0, indianBoysNamesList.Count)];
            }
            list.Add(obj);
        }
        return list;
    }
}
