/*
 * Holds the frame rate aimed at (fps) and the measured average (currentAverageFps), which moves a
 * tenth of the way toward each frame's rate. UIManager seeds both when the battery setting changes.
 */
using UnityEngine;

public class Fps : MonoBehaviour
{
    public float fps;
    public float currentAverageFps;

    void Update()
    {
        if (Time.unscaledDeltaTime > 0)
        {
            currentAverageFps = Mathf.Lerp(currentAverageFps, 1f / Time.unscaledDeltaTime, 0.1f);
        }
    }
}
