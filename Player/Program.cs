// The start: builds the scene, runs the frame loop at 60 frames a second, and turns typed commands (one a line, from
// standard input) into clicks, keys and mouse moves. Everything the scripts log is printed.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using SimpleFileBrowser;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Returns 0 only when a "quit" line arrives or standard input ends with every queued line run;
    /// otherwise the loop never exits.
    /// </summary>
    public static int Main()
    {
        // UTF-8 output lets non-ASCII text from labels and script logs print without being
        // replaced.
        Console.OutputEncoding = Encoding.UTF8;
        Scene.Build();
        var lines = new BlockingCollection<string>();
        // Standard input is read on its own thread so a blocking ReadLine never stalls frames. The
        // BlockingCollection hands lines to the loop. IsBackground lets the process end from Main
        // while ReadLine still waits.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            // Marking the end of input makes IsCompleted true once the queue is also empty, so
            // lines still waiting are run before Main returns.
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        var clock = Stopwatch.StartNew();
        long frame = 0;
        int framesLeft = 1; // the first frame (every Awake and Start) runs before the first command
        while (true)
        {
            // A new command is taken only after the previous one's frames are spent. With no line
            // waiting, framesLeft stays 0 and frames keep running at the normal rate.
            if (framesLeft == 0)
            {
                if (lines.IsCompleted) return 0;
                if (lines.TryTake(out var line))
                {
                    // "quit" is checked before Execute, so it is neither echoed nor delayed.
                    if (line.Trim() == "quit") return 0;
                    framesLeft = Commands.Execute(line);
                }
            }
            Engine.Frame();
            // The command's own iteration counts as one of its frames. After Execute returns 6,
            // this frame and five more run before the next line is read.
            if (framesLeft > 0) framesLeft--;
            frame++;
            // Frame n is due n*1000/60 ms after start, for example frame 60 at 1000 ms. At 950 ms
            // elapsed the loop sleeps 50 ms. When it runs late it does not sleep, so it catches up
            // instead of skipping frames.
            var ahead = frame * 1000 / 60 - clock.ElapsedMilliseconds;
            if (ahead > 0) Thread.Sleep((int)ahead);
        }
    }
}

/// <summary>The typed commands; each returns how many frames run before the next one.</summary>
public static class Commands
{
    /// <summary>
    /// Every echoed command, including unknown verbs and ones that end in an error, lets 6 frames
    /// (about 0.1 s) run before the next line.
    /// </summary>
    const int FramesAfter = 6;

    public static int Execute(string line)
    {
        line = line.Trim();
        // Blank lines and lines starting with '#' are not echoed. Returning 0 lets the next line
        // be taken after a single loop frame.
        if (line == "" || line.StartsWith("#")) return 0;
        Console.WriteLine("> " + line);
        // The verb is the first word. rest keeps its inner spaces, so click and show can name
        // labels like "LOCAL FOLDER". args splits rest for verbs that take several words.
        var verb = line.Split(' ')[0];
        var rest = line.Substring(verb.Length).Trim();
        var args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (verb)
            {
                case "click": Click(rest); break;
                // The object name is one word and the text is everything after it. For example,
                // "type inputNameTxt My Blocks" sets "My Blocks".
                case "type": Type(args[0], rest.Substring(args[0].Length).Trim()); break;
                case "set": SetValue(args[0], args[1]); break;
                // The key stays down for one extra frame run here, so scripts polling in that
                // frame see it pressed. The release is seen in the frames that follow.
                case "key": Input.PressKey(Key(rest)); Engine.Frame(); Input.ReleaseKey(Key(rest)); break;
                case "hold": Input.PressKey(Key(rest)); break;
                case "release": Input.ReleaseKey(Key(rest)); break;
                case "mouse": Input.mousePosition = new Vector3(F(args[0]), F(args[1]), 0); break;
                case "press": Input.PressMouse(0); break;
                case "up": Input.ReleaseMouse(0); break;
                case "scroll": Input.Scroll(F(rest)); break;
                case "file": AnswerFile(args); break;
                case "cancel": ToScripts(FileBrowser.Cancel); break;
                // Seconds become frames: "wait 0.5" gives 30 and "wait 0" gives 1. This returns
                // directly instead of FramesAfter.
                case "wait": return Math.Max(1, (int)(F(rest) * 60));
                // If Find has no match, an exact name match among what
                // Resources.FindObjectsOfTypeAll returns is tried. With neither, an
                // ArgumentException is thrown.
                case "show": Show(Find(rest) ?? Resources.FindObjectsOfTypeAll<GameObject>().FirstOrDefault(g => g.name == rest) ?? throw new ArgumentException("no object " + rest)); break;
                default: Console.WriteLine("unknown command: " + verb); break;
            }
        }
        catch (Exception e) when (e is ArgumentException or IndexOutOfRangeException or FormatException)
        {
            Console.WriteLine("error: " + e.Message);
        }
        return FramesAfter;
    }

    /// <summary>Hands input to the scripts as Unity's event system does: a script's exception is logged and play goes on.</summary>
    static void ToScripts(Action call)
    {
        // A reflection-wrapped call is unwrapped so the script's own exception is the one logged.
        try { call(); }
        catch (Exception e) { UnityEngine.Debug.LogException(e is TargetInvocationException { InnerException: { } inner } ? inner : e); }
    }

    /// <summary>
    /// Invariant culture makes "0.5" parse the same whatever the system locale.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    /// <summary>
    /// Matching ignores case, so "key space" gives KeyCode.Space.
    /// </summary>
    static KeyCode Key(string s) => Enum.Parse<KeyCode>(s, true);

    /// <summary>An active object by its name, else an active button by its label.</summary>
    public static GameObject Find(string name) => GameObject.Find(name)
        ?? UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.GetComponentInChildren<Text>()?.text == name || b.GetComponentInChildren<TMP_Text>()?.text == name)?.gameObject;

    /// <summary>
    /// Buttons are invoked only when interactable, and toggles are flipped. Then every
    /// pointer-click handler on the object is called too, each in its own ToScripts so one that
    /// throws does not stop the rest.
    /// </summary>
    static void Click(string name)
    {
        var go = Find(name);
        // With no matching object or button label, the name is handed to GUI.Click and nothing
        // below runs.
        if (go == null) { GUI.Click(name); return; }
        if (go.GetComponent<Button>() is Button button)
        {
            if (button.interactable) ToScripts(button.onClick.Invoke);
            else Console.WriteLine(name + " is not clickable");
        }
        else if (go.GetComponent<Toggle>() is Toggle toggle) ToScripts(() => toggle.isOn = !toggle.isOn);
        foreach (var handler in go.GetComponents<IPointerClickHandler>())
            ToScripts(() => handler.OnPointerClick(new PointerEventData(EventSystem.current)));
    }

    /// <summary>
    /// Input fields get their text and then onEndEdit, as when a user finishes typing. A plain Text
    /// such as inputNameTxt only has its text replaced, with no event.
    /// </summary>
    static void Type(string name, string text)
    {
        var go = Find(name) ?? throw new ArgumentException("no active object " + name);
        if (go.GetComponent<InputField>() is InputField field) { field.text = text; ToScripts(() => field.onEndEdit.Invoke(text)); }
        else if (go.GetComponent<TMP_InputField>() is TMP_InputField tmp) { tmp.text = text; ToScripts(() => tmp.onEndEdit.Invoke(text)); }
        else if (go.GetComponent<Text>() is Text label) label.text = text;
        else throw new ArgumentException(name + " takes no text");
    }

    /// <summary>
    /// The number is parsed outside ToScripts, so a bad value reaches Execute as a FormatException
    /// instead of being logged as a script error. For toggles, "1", "on" and "true" (in any case)
    /// mean on; any other word means off.
    /// </summary>
    static void SetValue(string name, string value)
    {
        var go = Find(name) ?? throw new ArgumentException("no active object " + name);
        if (go.GetComponent<Slider>() is Slider slider) { var v = F(value); ToScripts(() => slider.value = v); }
        else if (go.GetComponent<Dropdown>() is Dropdown dropdown) dropdown.value = int.Parse(value);
        else if (go.GetComponent<Toggle>() is Toggle toggle) ToScripts(() => toggle.isOn = value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase) || value == "on");
        else throw new ArgumentException(name + " has no value");
    }

    /// <summary>file PATH [db] [category N]: answers the open dialog.</summary>
    static void AnswerFile(string[] args)
    {
        // For example, "file saves/a.xml db category 2" gives Answer("saves/a.xml", true, 2). The
        // path is a single word, and "category" as the last word makes args[c + 1] out of range.
        if (!FileBrowser.IsOpen) throw new ArgumentException("no dialog is open");
        int c = Array.IndexOf(args, "category");
        var category = c >= 0 ? int.Parse(args[c + 1]) : 0;
        ToScripts(() => FileBrowser.Answer(args[0], args.Contains("db"), category));
    }

    /// <summary>
    /// Prints one line per object, indented two spaces per depth, then recurses into every child,
    /// active or not.
    /// </summary>
    public static void Show(GameObject go, int depth = 0)
    {
        var t = go.transform;
        var info = new StringBuilder(new string(' ', depth * 2) + go.name);
        if (!go.activeSelf) info.Append(" (inactive)");
        // Local values decide whether a part is printed, but the printed values are the world
        // position and angles.
        if (t.localPosition != Vector3.zero) info.Append(" pos=" + t.position);
        if (t.localRotation != Quaternion.identity) info.Append(" rot=" + t.eulerAngles);
        if (go.tag != "Untagged") info.Append(" tag=" + go.tag);
        // Each component adds at most one detail, chosen by the first matching case.
        foreach (var c in go.GetComponents<Component>())
            info.Append(c switch
            {
                Text x => $" text=\"{x.text}\"",
                TMP_Text x => $" text=\"{x.text}\"",
                InputField x => $" input=\"{x.text}\"",
                TMP_InputField x => $" input=\"{x.text}\"",
                Slider x => $" value={x.value.ToString(CultureInfo.InvariantCulture)}",
                Toggle x => $" isOn={x.isOn}",
                Dropdown x => $" value={x.value}",
                Button x when !x.interactable => " (not clickable)",
                Renderer x when x.sharedMaterial != null => $" material={x.sharedMaterial.name}",
                _ => "",
            });
        Console.WriteLine(info);
        foreach (Transform child in t) Show(child.gameObject, depth + 1);
    }
}
