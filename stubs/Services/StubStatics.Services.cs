// Part of the stand-ins' reset between launches: puts the static state of the plug-in and
// service stand-ins back as at process start.
using CodeStage.AntiCheat.Detectors;
using SA.Common.Pattern;

namespace UnityEngine
{
    internal static partial class StubStatics
    {
        static partial void ClearServices()
        {
            SpeedHackDetector.ClearStatics();
            Singleton<GooglePlayConnection>.ClearStatics();
            Singleton<GooglePlaySavedGamesManager>.ClearStatics();
            GooglePlayConnection.ClearStatics();
            GooglePlaySavedGamesManager.ClearStatics();
            MNPopup.ClearStatics();
            MNP.ClearStatics();
            Billing.ClearStatics();
        }
    }
}
