// Stand-ins for the ad networks: the rewarded video ad and the cross-promotion of other games.
using System;
using UnityEngine;

// A rewarded video ad; it always plays to the end.
public static class VideoAd
{
    public static void Show(Action<bool> onFinished)
    {
        Debug.Log("[video ad] played to the end");
        if (onFinished != null) onFinished(true);
    }
}

namespace Percent
{
    public static class CrossPromotion
    {
        public static void showAds()
        {
            Debug.Log("[cross promotion] showing the promoted games");
        }
    }
}
