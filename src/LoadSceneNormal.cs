/*
 * Loads the scene named by SceneName, replacing the current scene, as soon as this component
 * starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSceneNormal : MonoBehaviour {
    public string SceneName;
    // Use this for initialization
    void Start () {
        SceneManager.LoadScene(SceneName);
    }

}
