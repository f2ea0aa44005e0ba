/*
 * Holds the game's fixed settings as static read-only values and reports whether a game id has
 * been set.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
namespace Percent
{
    public class Config
    {

        internal static Boolean didCrossPromotionIDSet()
        {
            // A GAME_ID of -1 means no id is set; with the stored 47068362 this check fails, so
            // the method returns true.
            if (GAME_ID.Equals(-1))
            {
                return false;
            }
            return true;
        }

        internal static readonly int GAME_ID = 47068362;

        internal static readonly string VERSION = "v3.0.3p1";

        internal static readonly int VALUE_SHOW_POPUP_AFTER_RETENSION = -1;

        internal static readonly int VALUE_TARGET_FRAME_RATE = 60;

        internal static readonly int VALUE_DEFAULT_INTERSTITIAL_INTERVAL_SEC = 111;
    }
}
