/*
 * Holds the text table, read in Awake from Resources/Localization.json, whose Items are Words:
 * lang[0] is the id and lang[1] its English text. It sits on GameManager's persistent object in
 * the Intro scene, so the table is ready before the game scene's Awakes. When Intro reloads, the
 * duplicate object's copy leaves Instance alone and is destroyed with its object.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalizeManager : MonoBehaviour
{
    public static LocalizeManager Instance = null;
    public Dictionary<string, string> localized = new Dictionary<string, string>();

    void Awake()
    {
        Word[] words = JsonHelper.FromJson<Word>(Resources.Load<TextAsset>("Localization").text);
        for (int i = 0; i < words.Length; i++)
        {
            localized[words[i].lang[0]] = words[i].lang[1];
        }

        if (Instance == null)
        {
            Instance = this;
        }
    }

    /// <summary>
    /// Returns the text of id, or null when the table has no such id.
    /// </summary>
    public string translate(string id)
    {
        string str;
        localized.TryGetValue(id, out str);
        return str;
    }
}
