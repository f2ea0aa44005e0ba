// Test helper: a fresh launch of the game as the start makes it, on its own data folder, driven
// by the start's typed commands.
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    public static readonly StringBuilder Log = new StringBuilder();
    public static string DataDir;

    /// <summary>A new install (empty data folder, clock as it is) unless a folder is given, then the game scene.</summary>
    public static void Launch(string dataDir = null, int seed = 1)
    {
        if (dataDir == null) EngineHost.ClockShift = TimeSpan.Zero;
        DataDir = dataDir ?? Directory.CreateTempSubdirectory("game").FullName;
        Log.Clear();
        Scenes.Launch(DataDir, seed);
        EngineHost.Log = s => Log.AppendLine(s);
        EngineHost.Run(3);
    }

    public static GameManager GM => GameManager.Instance;
    public static MyCharacter MC => UnityEngine.Object.FindObjectOfType<MyCharacter>();
    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
    /// <summary>The component, shown or hidden.</summary>
    public static T Any<T>() where T : MonoBehaviour => EngineHost.Behaviours.OfType<T>().First();

    public static string Do(params string[] commands) => string.Join("\n", commands.Select(Host.Do));

    public static void Wait(float seconds) => EngineHost.Run(seconds);

    /// <summary>Runs frames until the condition holds, failing after the given game seconds.</summary>
    public static void Until(Func<bool> condition, float seconds = 60)
    {
        for (int i = 0; i < seconds * 60 && !condition(); i++) EngineHost.Frame();
        Assert.True(condition(), "timed out");
    }

    /// <summary>Past the tutorial, so that it does not wait on the player, and the hero out of the lift.</summary>
    public static void SkipTutorial()
    {
        GM.TutoComplete = true;
        GM.Tutoprogress = 15;
        Until(() => !MC.isLifting, 5);
    }

    /// <summary>No fighting: the hero waits and the wave is gone, so that only the tested coins come in.</summary>
    public static void Calm()
    {
        MC.isWait = true;
        Find<Generator>().off();
    }

    /// <summary>A hero strong enough to clear floors on its own.</summary>
    public static void Strong(int level = 60)
    {
        GM.Lv_Weapon = level; GM.Lv_Armor = level;
        GM.statusInit();
        GM.FullHP();
    }

    public static void NoErrors() => Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));
}
