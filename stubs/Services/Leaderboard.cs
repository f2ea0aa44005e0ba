// Stand-in for the game services' leaderboards: each board keeps its ten best distinct scores in
// Application.persistentDataPath/leaderboards/<id>.json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public static class Leaderboard
{
    private const int Size = 10;

    public static void Submit(string id, long score)
    {
        List<long> scores = Read(id);
        if (scores.Contains(score)) return;
        scores.Add(score);
        scores.Sort((a, b) => b.CompareTo(a));
        if (scores.Count > Size) scores.RemoveRange(Size, scores.Count - Size);

        Directory.CreateDirectory(Folder);
        File.WriteAllText(PathOf(id), JsonConvert.SerializeObject(scores));
        Debug.Log("[leaderboard] " + id + ": submitted " + score);
    }

    // Lists the board, best first.
    public static void Show(string id)
    {
        List<long> scores = Read(id);
        if (scores.Count == 0)
        {
            Debug.Log("[leaderboard] " + id + ": no scores yet");
            return;
        }
        Debug.Log("[leaderboard] " + id);
        for (int i = 0; i < scores.Count; i++)
        {
            Debug.Log("[leaderboard] " + id + " #" + (i + 1) + " " + scores[i]);
        }
    }

    private static string Folder
    {
        get { return Path.Combine(Application.persistentDataPath, "leaderboards"); }
    }

    private static string PathOf(string id)
    {
        return Path.Combine(Folder, id + ".json");
    }

    private static List<long> Read(string id)
    {
        string path = PathOf(id);
        if (!File.Exists(path)) return new List<long>();
        List<long> scores = JsonConvert.DeserializeObject<List<long>>(File.ReadAllText(path)) ?? new List<long>();
        scores.Sort((a, b) => b.CompareTo(a));
        return scores;
    }
}
