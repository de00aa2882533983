// Runs a play script: one command a line, "SECONDS COMMAND ARGS", each when the unscaled game
// time reaches SECONDS.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ScriptRunner
{
    readonly List<(float at, string[] words)> commands = new List<(float, string[])>();
    readonly List<(float until, Action release)> releases = new List<(float, Action)>();
    readonly TextWriter output;

    public ScriptRunner(IEnumerable<string> lines, TextWriter output)
    {
        this.output = output;
        foreach (string line in lines)
        {
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length < 2 || words[0].StartsWith("#")) continue;
            commands.Add((float.Parse(words[0], CultureInfo.InvariantCulture), words.Skip(1).ToArray()));
        }
        commands.Sort((a, b) => a.at.CompareTo(b.at));
    }

    /// <summary>Runs frames until the given unscaled time or Application.Quit, running the
    /// commands as their times come.</summary>
    public void RunUntil(float seconds)
    {
        while (Time.unscaledTime < seconds - Host.frameLength / 2 && !Host.quitRequested)
        {
            while (commands.Count > 0 && commands[0].at <= Time.unscaledTime + 1e-4f)
            {
                string[] words = commands[0].words;
                commands.RemoveAt(0);
                Run(words);
            }
            Host.Frame();
            foreach (var r in releases.ToArray())
            {
                if (Time.unscaledTime < r.until - 1e-4f) continue;
                releases.Remove(r);
                r.release();
            }
        }
    }

    void Run(string[] words)
    {
        float now = Time.unscaledTime;
        switch (words[0])
        {
            case "click": Click(words[1], output); break;
            case "key": Hold(Key(words[1]), 0); break;
            case "hold": Hold(Key(words[1]), Seconds(words[2])); break;
            case "mouse": Input.mousePosition = new Vector3(Seconds(words[1]), Seconds(words[2]), 0); break;
            case "mousebutton":
                int button = int.Parse(words[1]);
                Input.SetMouseButton(button, true);
                releases.Add((now + Seconds(words[2]), () => Input.SetMouseButton(button, false)));
                break;
            case "show": output.WriteLine(ScreenPrinter.Print()); break;
            default: throw new ArgumentException("unknown script command: " + words[0]);
        }
    }

    void Hold(KeyCode key, float seconds)
    {
        Input.SetKey(key, true);
        releases.Add((Time.unscaledTime + seconds, () => Input.SetKey(key, false)));
    }

    static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }

    static float Seconds(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

    static readonly Type[] windows = { typeof(GenericModalWindow), typeof(InfoModalWindow) };
    static readonly Type[] gearWindows = { typeof(WeaponModalWindow), typeof(ShieldModalWindow), typeof(SkillModalWindow), typeof(SkinModalWindow) };

    /// <summary>Invokes onClick of the one active Button on an object of that name, or flips the
    /// isOn of such a Toggle and invokes its onValueChanged, as a player's click would. While a
    /// window is open, the one in front (last in hierarchy order) takes a click on a button behind
    /// it (earlier in hierarchy order), as its full-screen panel does; a gear item window is open
    /// only while the menu camera is at the gear menu.</summary>
    public static void Click(string name, TextWriter output = null)
    {
        List<Selectable> found = new List<Selectable>();
        List<string> names = new List<string>();
        foreach (GameObject go in Host.Live())
        {
            Selectable button = (Selectable)go.GetComponent<Button>() ?? go.GetComponent<Toggle>();
            if (button == null || !go.activeInHierarchy) continue;
            names.Add(go.name);
            if (go.name == name) found.Add(button);
        }
        if (found.Count != 1)
            throw new InvalidOperationException((found.Count == 0 ? "no active button named " : "several active buttons named ") + name
                + "; active buttons: " + string.Join(", ", names));
        List<Transform> order = Host.Live().Where(go => go.transform.parent == null)
            .SelectMany(go => go.transform.GetComponentsInChildren<Transform>()).ToList();
        Transform window = order.LastOrDefault(IsOpenWindow);
        if (window != null && order.IndexOf(found[0].transform) < order.IndexOf(window))
        {
            (output ?? Console.Out).WriteLine("click " + name + ": taken by the open window " + window.name);
            return;
        }
        if (!found[0].interactable) return;
        if (found[0] is Toggle toggle)
        {
            toggle.isOn = !toggle.isOn;
            toggle.onValueChanged.Invoke(toggle.isOn);
        }
        else ((Button)found[0]).onClick.Invoke();
    }

    static bool IsOpenWindow(Transform t)
    {
        Type[] kinds = t.GetComponents<MonoBehaviour>().Select(c => c.GetType()).ToArray();
        return kinds.Any(windows.Contains) || kinds.Any(gearWindows.Contains)
            && t.GetComponentInParent<GearMenuController>().cameraMenu.CameraLocation == CameraMenuController.CameraMenuLocation.GearMenu;
    }
}
