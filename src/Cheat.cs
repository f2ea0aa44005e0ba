/*
 * Draws an on-screen IMGUI button every GUI pass; pressing it adds a fixed large amount of coins
 * through GameManager.
 */
using UnityEngine;

public class Cheat : MonoBehaviour
{
    GameManager GM;
    private void Awake()
    {
        GM = GameManager.Instance;
    }
    private void OnGUI()
    {
        GUIStyle guiS = new GUIStyle("button");
        guiS.fontSize = 30;

        if (GUI.Button(new Rect(10, 70, 200, 100), "Money", guiS))
        {
            GM.AddCoin(10000000000);
        }
    }
}
