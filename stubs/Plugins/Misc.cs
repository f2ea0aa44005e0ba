// Stand-ins for small plug-ins: More Effective Coroutines (MEC, only its namespace is used),
// Super Tilemap Editor (a tilemap showing one tileset) and Unbiased Time (the device clock).
using System;
using UnityEngine;

namespace MEC
{
    public static class Timing
    {
    }
}

namespace CreativeSpore.SuperTilemapEditor
{
    // A tileset asset.
    public class Tileset : UnityEngine.Object
    {
    }

    public class STETilemap : MonoBehaviour
    {
        public Tileset Tileset;
    }
}

// The clock as the machine reports it.
public class UnbiasedTime
{
    public static readonly UnbiasedTime Instance = new UnbiasedTime();

    private UnbiasedTime() { }

    public DateTime Now()
    {
        return EngineHost.Now;
    }
}
