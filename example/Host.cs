// The typed commands of shared/JOBS.md, one a line, each answered with what it did.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Runs one typed command line against the running game and returns a one-line reply: Do splits the
/// line into a verb and its rest, and the private Do dispatches the verb to EngineHost calls or to
/// the helpers below. Tap and Inspect use Find to locate components by "Type" or "Name/Type". Tap
/// checks the OnClick markers that Scenes attaches to buttons before it fires pointer events and
/// calls the method by reflection. Show and Inspect only read the scene. Open plays a menu button
/// registered in Scenes.MenuButtons. Input errors come back as "wrong command" text instead of
/// escaping.
/// </summary>
public static class Host
{
    public static string Do(string line)
    {
        // The line is split once, at its first space, so the rest keeps its inner spaces; for
        // example "tap UIManager.ShowRewardPanel True" gives "tap" and "UIManager.ShowRewardPanel
        // True".
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with "#" get an empty reply, which Program does not
        // print.
        if (words.Length == 0 || words[0].StartsWith("#")) return string.Empty;
        // The rest is trimmed, so extra spaces after the verb do not matter.
        string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
        // The filter catches only parse and argument errors, such as a bad number, an unknown
        // KeyCode or a malformed tap target; any other exception goes on to the caller.
        try { return Do(words[0], rest); }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
        {
            return "wrong command: " + line.Trim() + " (" + e.Message + ")";
        }
    }

    /// <summary>
    /// Each case makes its own engine calls; the commands that act on the UI let a frame pass so
    /// the reply reflects the frame's effects.
    /// </summary>
    static string Do(string command, string rest)
    {
        switch (command)
        {
            case "wait":
                // Invariant culture makes "0.5" mean half a second whatever the machine's locale.
                EngineHost.Run(float.Parse(rest, CultureInfo.InvariantCulture));
                return "waited " + rest + " s";
            case "tap":
                string tapped = Tap(rest);
                EngineHost.Frame();   // the touch is handled within a frame
                return tapped;
            case "open": return Open(rest);
            case "show": return Show();
            case "inspect": return Inspect(rest);
            case "answer":
                // The reply depends on whether MNPopup.Answer found a shown popup with that button
                // label.
                return MNPopup.Answer(rest) ? "pressed " + rest : "no popup has a button " + rest;
            case "key":
                // The key name is parsed case-insensitively, so "escape" and "Escape" both work;
                // an unknown name throws ArgumentException and becomes a "wrong command" reply.
                EngineHost.KeyUp((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
                EngineHost.Frame();
                return "released " + rest;
            case "gui":
                EngineHost.ClickGui(rest);
                EngineHost.Frame();
                return "clicked " + rest;
            case "pause":
                EngineHost.Pause(true);
                return "paused";
            case "resume":
                EngineHost.Pause(false);
                return "resumed";
            case "quit":
                EngineHost.Quit();
                return "quit";
            case "battery":
                EngineHost.BatteryLevel = float.Parse(rest, CultureInfo.InvariantCulture);
                return "battery at " + rest;
            case "clock":
                // The shift adds up across commands: "clock 3600" twice moves the clock two hours,
                // and a negative value moves it back.
                EngineHost.ClockShift += TimeSpan.FromSeconds(double.Parse(rest, CultureInfo.InvariantCulture));
                return "the clock moved " + rest + " s";
            default:
                return "unknown command: " + command;
        }
    }

    /// <summary>The components that "Type" or "Name/Type" names, Name being their object's name.</summary>
    static Component[] Find(string target)
    {
        // LastIndexOf splits off only the type after the last slash; "UI/UIManager" gives the
        // object "UI" and the type "UIManager", while "UIManager" gives -1, no object name and the
        // whole string as the type.
        int slash = target.LastIndexOf('/');
        string objName = slash < 0 ? null : target.Substring(0, slash), typeName = target.Substring(slash + 1);
        // Matching uses the short type name and ignores whether objects are active; each caller
        // picks among the results.
        return EngineHost.Objects.SelectMany(g => g.GetComponents<Component>())
            .Where(c => c.GetType().Name == typeName && (objName == null || c.name == objName)).ToArray();
    }

    /// <summary>Presses the on-screen button that calls Method(arg) on the component, then makes the call.</summary>
    static string Tap(string rest)
    {
        string[] parts = rest.Split(' ', 2);
        string target = parts[0], arg = parts.Length > 1 ? parts[1].Trim() : null;
        // A target with more or fewer than one dot throws and comes back as "wrong command".
        string[] typeAndMethod = target.Split('.');
        if (typeAndMethod.Length != 2) throw new ArgumentException("tap takes [Name/]Type.Method");
        // Only a component that is active and enabled can be tapped; hidden copies are passed
        // over.
        MonoBehaviour comp = Find(typeAndMethod[0]).OfType<MonoBehaviour>().FirstOrDefault(b => b.isActiveAndEnabled);
        if (comp == null) return "refused: " + typeAndMethod[0] + " is not on screen";
        string method = typeAndMethod[1];

        // The OnClick markers for this component and method decide whether a visible button is
        // needed; a method that has no marker is called directly, with no on-screen check.
        var buttons = EngineHost.Behaviours.OfType<OnClick>().Where(b => b.target == comp && b.method == method).ToList();
        GameObject button = null;
        if (buttons.Count > 0)
        {
            // A marker with a null arg matches any argument, and otherwise the argument must match
            // ignoring case, so "true" matches "True". The button must be active and interactable,
            // and none of its covers may be shown.
            button = buttons.FirstOrDefault(b => (b.arg == null || string.Equals(b.arg, arg, StringComparison.OrdinalIgnoreCase))
                && b.gameObject.activeInHierarchy && b.GetComponent<Button>().interactable && !b.covers.Any(c => c.activeInHierarchy))?.gameObject;
            if (button == null) return "refused: the button for " + target + (arg == null ? string.Empty : " " + arg) + " is not on screen or is covered";
        }

        // The overload is picked by parameter count alone: zero without an argument, one with it,
        // taking the first match.
        MethodInfo mi = comp.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == (arg == null ? 0 : 1));
        if (mi == null) return "no method " + method + (arg == null ? "()" : "(arg)") + " on " + typeAndMethod[0];

        if (button != null)
        {
            // Down, up and click are sent in the order a real touch produces them, to every
            // handler on the button's object.
            var data = new PointerEventData();
            foreach (var h in button.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
            foreach (var h in button.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
            foreach (var h in button.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
        }
        // The argument is converted to the parameter's type only after the method has been found.
        object[] args = arg == null ? null : new[] { Convert(arg, mi.GetParameters()[0].ParameterType) };
        try { mi.Invoke(comp, args); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return "tapped " + target + ", which threw " + e.InnerException.GetType().Name; }
        return "tapped " + target + (arg == null ? string.Empty : " " + arg);
    }

    static object Convert(string arg, Type type)
    {
        // Enums parse case-insensitively, and bool.Parse accepts "True" or "false". Everything
        // else goes through ChangeType with invariant culture, so "3" becomes an int 3 for an int
        // parameter.
        if (type.IsEnum) return Enum.Parse(type, arg, true);
        if (type == typeof(bool)) return bool.Parse(arg);
        return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
    }

    static string Open(string typeName)
    {
        // The full type name is looked up in the game's assembly; only panels registered through
        // Scenes.Menu or the upgrade entry have an action.
        Type type = typeof(GameManager).Assembly.GetType(typeName);
        if (type == null || !Scenes.MenuButtons.TryGetValue(type, out Action press)) return "no menu button opens " + typeName;
        press();
        // A frame passes after the press so the reply follows the panel's first update.
        EngineHost.Frame();
        return "opened " + typeName;
    }

    /// <summary>Every active text with its object path, and the native popups that are up.</summary>
    public static string Show()
    {
        var sb = new StringBuilder();
        foreach (GameObject go in EngineHost.Objects.Where(g => g.activeInHierarchy))
        {
            Graphic label = go.GetComponent<Text>() ?? (Graphic)go.GetComponent<TMPro.TMP_Text>();
            // Labels that are disabled or nearly transparent (alpha below 0.01) are left out.
            if (label == null || !label.enabled || label.color.a < 0.01f) continue;   // faded out: not on screen
            string text = label is Text t ? t.text : ((TMPro.TMP_Text)label).text;
            // Newlines become spaces so each label prints as one line, such as
            // "Canvas/UI/bossType: ...".
            if (!string.IsNullOrEmpty(text)) sb.AppendLine(Path(go.transform) + ": " + text.Replace("\n", " "));
        }
        foreach (MNPopup p in MNPopup.Shown)
            sb.AppendLine("[popup] " + p.Title + ": " + p.Message + string.Concat(p.Labels.Select(l => " [" + l + "]")));
        if (MNP.Preloader != null) sb.AppendLine("[preloader] " + MNP.Preloader);
        // TrimEnd drops the last newline, so an empty screen gives an empty string.
        return sb.ToString().TrimEnd();
    }

    /// <summary>
    /// Builds the path from the root down by recursion, such as "Canvas/UI/BossHP".
    /// </summary>
    static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

    /// <summary>The public fields of the component ("Type" or "Name/Type"), as an inspector shows them.</summary>
    static string Inspect(string target)
    {
        Component[] found = Find(target);
        // An active match is preferred; otherwise a hidden one is shown and marked "(hidden)".
        Component comp = found.FirstOrDefault(c => c.gameObject.activeInHierarchy) ?? found.FirstOrDefault();
        if (comp == null) return "no " + target + " in the scene";
        var sb = new StringBuilder(comp.GetType().Name + " on " + Path(comp.transform) + (comp.gameObject.activeInHierarchy ? string.Empty : " (hidden)"));
        // Only public instance fields are listed, inherited ones included.
        foreach (FieldInfo f in comp.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            sb.Append("\n  " + f.Name + " = " + Value(f.GetValue(comp)));
        return sb.ToString();
    }

    static string Value(object v)
    {
        // A destroyed Unity object compares as false, so it prints "None" just as a null does.
        if (v == null || (v is UnityEngine.Object o && !o)) return "None";
        // Strings are handled before IEnumerable because a string would otherwise print as a list
        // of characters.
        if (v is string s) return s;
        if (v is UnityEngine.Object obj) return obj.name;
        // Collections print recursively, so an int array {0, 1} gives "[0, 1]".
        if (v is IEnumerable e) return "[" + string.Join(", ", e.Cast<object>().Select(Value)) + "]";
        return v.ToString();
    }
}
