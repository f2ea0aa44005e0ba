// Stand-in for the Anti-Cheat Toolkit plug-in (CodeStage.AntiCheat): the obscured value types,
// ObscuredPrefs and the speed-hack detector. The stand-ins hide nothing: values are kept plainly.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        [SerializeField] private int value;

        private ObscuredInt(int value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt obscured) { return obscured.value; }

        public static ObscuredInt operator ++(ObscuredInt obscured) { return new ObscuredInt(obscured.value + 1); }
        public static ObscuredInt operator --(ObscuredInt obscured) { return new ObscuredInt(obscured.value - 1); }

        public static bool operator ==(ObscuredInt a, ObscuredInt b) { return a.value == b.value; }
        public static bool operator !=(ObscuredInt a, ObscuredInt b) { return a.value != b.value; }

        public bool Equals(ObscuredInt other) { return value == other.value; }
        public bool Equals(int other) { return value == other; }
        public override bool Equals(object obj) { return obj is ObscuredInt && Equals((ObscuredInt)obj); }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
    }

    [Serializable]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>
    {
        [SerializeField] private float value;

        private ObscuredFloat(float value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
        public static implicit operator float(ObscuredFloat obscured) { return obscured.value; }

        public static bool operator ==(ObscuredFloat a, ObscuredFloat b) { return a.value == b.value; }
        public static bool operator !=(ObscuredFloat a, ObscuredFloat b) { return a.value != b.value; }

        public bool Equals(ObscuredFloat other) { return value.Equals(other.value); }
        public override bool Equals(object obj) { return obj is ObscuredFloat && Equals((ObscuredFloat)obj); }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
    }

    [Serializable]
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        [SerializeField] private bool value;

        private ObscuredBool(bool value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
        public static implicit operator bool(ObscuredBool obscured) { return obscured.value; }

        public static bool operator ==(ObscuredBool a, ObscuredBool b) { return a.value == b.value; }
        public static bool operator !=(ObscuredBool a, ObscuredBool b) { return a.value != b.value; }

        public bool Equals(ObscuredBool other) { return value == other.value; }
        public override bool Equals(object obj) { return obj is ObscuredBool && Equals((ObscuredBool)obj); }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
    }

    [Serializable]
    public sealed class ObscuredString : IEquatable<ObscuredString>
    {
        [SerializeField] private string value;

        // For deserializers, which build the object before filling its fields.
        public ObscuredString() { }

        private ObscuredString(string value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredString(string value)
        {
            if (value == null) return null;
            return new ObscuredString(value);
        }

        public static implicit operator string(ObscuredString obscured)
        {
            if (ReferenceEquals(obscured, null)) return null;
            return obscured.value;
        }

        public static bool operator ==(ObscuredString a, ObscuredString b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
            return string.Equals(a.value, b.value);
        }

        public static bool operator !=(ObscuredString a, ObscuredString b) { return !(a == b); }

        public bool Equals(ObscuredString other) { return this == other; }
        public override bool Equals(object obj) { return Equals(obj as ObscuredString); }
        public override int GetHashCode() { return value == null ? 0 : value.GetHashCode(); }
        public override string ToString() { return value; }
    }

    // Hands everything on to PlayerPrefs as it is.
    public static class ObscuredPrefs
    {
        public static void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
        }

        public static string GetString(string key, string defaultValue)
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }

        public static void DeleteAll()
        {
            PlayerPrefs.DeleteAll();
        }
    }
}

namespace CodeStage.AntiCheat.Detectors
{
    // Compares how far the game's clock (Time.realtimeSinceStartup) moved with how far the
    // machine clock (EngineHost.Now) moved, once a second; a gap of more than a second is a hack.
    public class SpeedHackDetector : MonoBehaviour
    {
        private const float CheckInterval = 1f;
        private const double Threshold = 1.0;

        private static SpeedHackDetector instance;

        private Action detected;
        private float lastGameTime;
        private DateTime lastHostTime;

        public static void StartDetection(Action callback)
        {
            if (instance == null)
            {
                GameObject go = new GameObject("Speed Hack Detector");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<SpeedHackDetector>();
            }
            instance.detected = callback;
            instance.Rebase();
        }

        private void Rebase()
        {
            lastGameTime = Time.realtimeSinceStartup;
            lastHostTime = EngineHost.Now;
        }

        private void Update()
        {
            float gameNow = Time.realtimeSinceStartup;
            if (gameNow - lastGameTime < CheckInterval) return;

            double gameMoved = gameNow - lastGameTime;
            double hostMoved = (EngineHost.Now - lastHostTime).TotalSeconds;
            Rebase();

            if (Math.Abs(gameMoved - hostMoved) > Threshold)
            {
                Debug.Log("[anti-cheat] speed hack detected: game clock moved " + gameMoved.ToString("0.##")
                    + " s, machine clock " + hostMoved.ToString("0.##") + " s");
                // The callback fires at the first check whose gap passes a second, and again at
                // any later such check. The plug-in's detector instead waits for several such
                // checks (its maxFalsePositives) before reporting.
                if (detected != null) detected();
            }
        }

        // Time spent in the background is not a speed hack.
        private void OnApplicationPause(bool paused)
        {
            if (!paused) Rebase();
        }

        internal static void ClearStatics()
        {
            instance = null;
        }
    }
}
