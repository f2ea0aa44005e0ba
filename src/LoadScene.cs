/*
 * Loads SceneName in the background and holds activation back while the gage fills. The scene
 * switches only after the bar reaches 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadScene : MonoBehaviour
{
    public string SceneName;
    public Image gage;
    AsyncOperation async;

    void Start()
    {
        async = SceneManager.LoadSceneAsync(SceneName);
        async.allowSceneActivation = false;
        StartCoroutine(Load());
    }

    IEnumerator Load()
    {
        float gageValue = 0f;
        // While allowSceneActivation is false, Unity's progress stops at 0.9, so this loop waits
        // for just below that value.
        while (async.progress < 0.89f)
        {
            // The bar gains at most 0.01 per frame and only while it is not ahead of the real
            // progress, so it never jumps.
            if (async.progress >= gageValue)
            {
                gageValue += 0.01f;
            }
            
            if (gage != null)
            {
                gage.fillAmount = gageValue;
            }
                
            yield return null;
        }

        // Finishes the bar at 0.01 per frame, about 11 frames from 0.89, before allowing
        // activation.
        while (gageValue < 1f)
        {
            gageValue += 0.01f;
            
            if (gage != null)
            {
                gage.fillAmount = gageValue;
            }
                
            yield return null;
        }
        
        System.GC.Collect();
        async.allowSceneActivation = true;

    }
}
