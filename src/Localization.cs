/*
 * On each enable, looks up id in LocalizeManager's table and writes the result into the attached
 * Text. A missing id leaves str null, so the label is set to null.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Localization : MonoBehaviour
{
    public string id;
    private Text label;
    LocalizeManager LM;

    string str;
    void Awake()
    {
        label = GetComponent<Text>();
        LM = LocalizeManager.Instance;
    }

    //Start might read text table, so do this after start
    private void OnEnable()
    {
        LM.localized.TryGetValue(id, out str);
        label.text = str;
    }
}


/// <summary>
/// Holds one entry's text for each language.
/// </summary>
[System.Serializable]
public class Word
{
    public string[] lang;
}
