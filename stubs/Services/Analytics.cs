// Stand-in for the Google Analytics plug-in (Stan's Assets): each event hit is written to the log.
using UnityEngine;

namespace SA.Analytics.Google
{
    public static class Manager
    {
        public static Client Client { get; } = new Client();
    }

    public class Client
    {
        // A value below zero means the hit carries none.
        public void SendEventHit(string category, string action, string label = null, int value = -1, bool interactionHit = true)
        {
            string line = "[analytics] " + category + " / " + action;
            if (label != null) line += " / " + label;
            if (value >= 0) line += " / " + value;
            if (!interactionHit) line += " (non-interaction)";
            Debug.Log(line);
        }
    }
}
