// Stand-in for the Mobile Native Popups plug-in: the phone's own dialogs and its loading spinner.
// A popup stays up from Show until one of its buttons is pressed; the host reads the popups up
// through MNPopup.Shown and presses a button with MNPopup.Answer.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class MNPopup
{
    public delegate void MNPopupAction();

    private static readonly List<MNPopup> shown = new List<MNPopup>();

    private readonly List<string> labels = new List<string>();
    private readonly List<Action> actions = new List<Action>();
    private Action dismissed;

    // The popups up now, oldest first.
    public static IReadOnlyList<MNPopup> Shown
    {
        get { return shown.AsReadOnly(); }
    }

    public string Title { get; private set; }
    public string Message { get; private set; }

    // The button labels in order.
    public IReadOnlyList<string> Labels
    {
        get { return labels.AsReadOnly(); }
    }

    public MNPopup(string title, string message)
    {
        Title = title;
        Message = message;
    }

    public void AddAction(string label, Action action)
    {
        labels.Add(label);
        actions.Add(action);
    }

    // Called when the popup is taken down.
    public void AddDismissListener(Action listener)
    {
        dismissed += listener;
    }

    public void Show()
    {
        if (shown.Contains(this)) return;
        shown.Add(this);

        StringBuilder line = new StringBuilder("[popup] ").Append(Title).Append(": ").Append(Message);
        foreach (string label in labels) line.Append(" [").Append(label).Append(']');
        Debug.Log(line.ToString());
    }

    // Presses the button with this label on the newest popup that has it.
    public static bool Answer(string label)
    {
        for (int i = shown.Count - 1; i >= 0; i--)
        {
            MNPopup popup = shown[i];
            int index = popup.labels.IndexOf(label);
            if (index < 0) continue;

            shown.RemoveAt(i);
            Debug.Log("[popup] " + popup.Title + ": pressed [" + label + "]");
            Action action = popup.actions[index];
            if (action != null) Engine.Safe(action);
            if (popup.dismissed != null) Engine.Safe(popup.dismissed);
            return true;
        }
        return false;
    }

    internal static void ClearStatics()
    {
        shown.Clear();
    }
}

// The loading spinner.
public static class MNP
{
    // "title: message" while shown, else null.
    public static string Preloader { get; private set; }

    public static void ShowPreloader(string title, string message)
    {
        Preloader = title + ": " + message;
        Debug.Log("[preloader] " + Preloader);
    }

    public static void HidePreloader()
    {
        if (Preloader == null) return;
        Preloader = null;
        Debug.Log("[preloader] hidden");
    }

    internal static void ClearStatics()
    {
        Preloader = null;
    }
}
