/*
 * Hands the inspector-set url to Application.OpenURL whenever openurl is called.
 */
using UnityEngine;

public class OpenURL : MonoBehaviour
{

    public string url;
    void Start()
    {

    }

    public void openurl()
    {
        Application.OpenURL(url);

    }
}
