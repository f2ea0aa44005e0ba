// Stand-in for the Google Play games services plug-in (Stan's Assets): sign-in and saved games.
// The player is signed out until Connect is called; saved games are kept as files under
// Application.persistentDataPath/cloud, one <name>.json per snapshot.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using SA.Common.Models;
using SA.Common.Pattern;
using UnityEngine;

namespace SA.Common.Pattern
{
    // One instance of T, created on first use.
    public abstract class Singleton<T> where T : class, new()
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null) instance = new T();
                return instance;
            }
        }

        internal static void ClearStatics()
        {
            instance = null;
        }
    }
}

namespace SA.Common.Models
{
    public class Result
    {
        public bool IsSucceeded { get; private set; }
        public string Message { get; private set; }

        public Result(bool succeeded, string message)
        {
            IsSucceeded = succeeded;
            Message = message;
        }
    }
}

public enum GPConnectionState
{
    STATE_DISCONNECTED,
    STATE_CONNECTING,
    STATE_CONNECTED
}

public class GooglePlayConnection : Singleton<GooglePlayConnection>
{
    public static GPConnectionState State { get; private set; }

    // Signs the player in.
    public void Connect()
    {
        if (State == GPConnectionState.STATE_CONNECTED) return;
        State = GPConnectionState.STATE_CONNECTED;
        Debug.Log("[google play] signed in");
    }

    internal static new void ClearStatics()
    {
        State = GPConnectionState.STATE_DISCONNECTED;
    }
}

public class GP_SnapshotMeta
{
    public string Title { get; private set; }
    public string Description { get; private set; }
    // Milliseconds since 1970-01-01 on the machine clock.
    public long LastModifiedTimestamp { get; private set; }

    internal GP_SnapshotMeta(string title, string description, long lastModifiedTimestamp)
    {
        Title = title;
        Description = description;
        LastModifiedTimestamp = lastModifiedTimestamp;
    }
}

public class GP_Snapshot
{
    public GP_SnapshotMeta meta { get; private set; }
    public string stringData { get; private set; }

    internal GP_Snapshot(GP_SnapshotMeta meta, string stringData)
    {
        this.meta = meta;
        this.stringData = stringData;
    }
}

public class GP_SpanshotLoadResult : Result
{
    public GP_Snapshot Snapshot { get; private set; }

    internal GP_SpanshotLoadResult(GP_Snapshot snapshot, string message) : base(snapshot != null, message)
    {
        Snapshot = snapshot;
    }
}

// Two versions of one saved game; the one chosen replaces both.
public class GP_SnapshotConflict
{
    public GP_Snapshot Snapshot { get; private set; }
    public GP_Snapshot ConflictingSnapshot { get; private set; }

    internal GP_SnapshotConflict(GP_Snapshot snapshot, GP_Snapshot conflictingSnapshot)
    {
        Snapshot = snapshot;
        ConflictingSnapshot = conflictingSnapshot;
    }

    public void Resolve(GP_Snapshot snapshot)
    {
        GooglePlaySavedGamesManager.Write(snapshot);
        Debug.Log("[google play] conflict resolved: kept the snapshot of " + snapshot.meta.LastModifiedTimestamp);
    }
}

public class GooglePlaySavedGamesManager : Singleton<GooglePlaySavedGamesManager>
{
    // Raised by the saved-games list's add button, which the stand-in's list does not have.
#pragma warning disable 0067, 0414
    public static event Action ActionNewGameSaveRequest;
#pragma warning restore 0067, 0414
    public static event Action<GP_SpanshotLoadResult> ActionGameSaveResult;
    public static event Action<GP_SpanshotLoadResult> ActionGameSaveLoaded;
    public static event Action ActionGameSaveUIClosed;

    private static string Folder
    {
        get { return Path.Combine(Application.persistentDataPath, "cloud"); }
    }

    private static bool SignedIn
    {
        get { return GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED; }
    }

    public void CreateNewSnapshot(string name, string description, Texture2D coverImage, string data, long playedTime)
    {
        GP_SpanshotLoadResult result;
        if (!SignedIn)
        {
            result = new GP_SpanshotLoadResult(null, "Not signed in to Google Play");
        }
        else
        {
            // coverImage and playedTime are ignored here, while the real saved-games service
            // stores a cover image and played time with each snapshot.
            long now = (long)(EngineHost.Now - new DateTime(1970, 1, 1)).TotalMilliseconds;
            GP_Snapshot snapshot = new GP_Snapshot(new GP_SnapshotMeta(name, description, now), data);
            Write(snapshot);
            result = new GP_SpanshotLoadResult(snapshot, "Saved " + name);
        }
        Debug.Log("[google play] save " + name + ": " + result.Message);

        Action<GP_SpanshotLoadResult> handler = ActionGameSaveResult;
        if (handler != null) handler(result);
    }

    // Shows the player's saved games; the newest one is picked.
    public void ShowSavedGamesUI(string title, int maxNumberOfSavedGamesToShow, bool allowAddButton, bool allowDelete)
    {
        // No list is shown and the player makes no choice: maxNumberOfSavedGamesToShow,
        // allowAddButton and allowDelete are ignored, and the loaded and closed events are raised
        // straight away.
        GP_SpanshotLoadResult result;
        if (!SignedIn)
        {
            result = new GP_SpanshotLoadResult(null, "Not signed in to Google Play");
        }
        else
        {
            GP_Snapshot newest = null;
            foreach (GP_Snapshot snapshot in ReadAll())
            {
                if (newest == null || snapshot.meta.LastModifiedTimestamp > newest.meta.LastModifiedTimestamp)
                    newest = snapshot;
            }
            result = newest == null
                ? new GP_SpanshotLoadResult(null, "No saved games")
                : new GP_SpanshotLoadResult(newest, "Loaded " + newest.meta.Title);
        }
        Debug.Log("[google play] " + title + ": " + result.Message);

        Action<GP_SpanshotLoadResult> loaded = ActionGameSaveLoaded;
        if (loaded != null) loaded(result);
        Action closed = ActionGameSaveUIClosed;
        if (closed != null) closed();
    }

    internal static void Write(GP_Snapshot snapshot)
    {
        Directory.CreateDirectory(Folder);
        JObject file = new JObject();
        file["title"] = snapshot.meta.Title;
        file["description"] = snapshot.meta.Description;
        file["time"] = snapshot.meta.LastModifiedTimestamp;
        file["data"] = snapshot.stringData;
        File.WriteAllText(Path.Combine(Folder, FileName(snapshot.meta.Title)), file.ToString());
    }

    private static List<GP_Snapshot> ReadAll()
    {
        List<GP_Snapshot> snapshots = new List<GP_Snapshot>();
        if (!Directory.Exists(Folder)) return snapshots;
        foreach (string path in Directory.GetFiles(Folder, "*.json"))
        {
            try
            {
                JObject file = JObject.Parse(File.ReadAllText(path));
                GP_SnapshotMeta meta = new GP_SnapshotMeta((string)file["title"], (string)file["description"], (long)file["time"]);
                snapshots.Add(new GP_Snapshot(meta, (string)file["data"]));
            }
            catch (Exception e)
            {
                Debug.Log("[google play] unreadable snapshot " + Path.GetFileName(path) + ": " + e.Message);
            }
        }
        return snapshots;
    }

    private static string FileName(string title)
    {
        char[] name = (title ?? string.Empty).ToCharArray();
        char[] invalid = Path.GetInvalidFileNameChars();
        for (int i = 0; i < name.Length; i++)
        {
            if (Array.IndexOf(invalid, name[i]) >= 0) name[i] = '_';
        }
        return new string(name) + ".json";
    }

    internal static new void ClearStatics()
    {
        ActionNewGameSaveRequest = null;
        ActionGameSaveResult = null;
        ActionGameSaveLoaded = null;
        ActionGameSaveUIClosed = null;
    }
}
