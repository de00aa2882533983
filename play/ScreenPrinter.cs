// Prints the screen: the scene's name, every active Text in hierarchy order as
// "Path/To/Object: text", then each active object tagged Player or Enemy with its position.
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class ScreenPrinter
{
    public static string Print()
    {
        StringBuilder screen = new StringBuilder();
        screen.AppendLine("== " + Host.activeScene);
        List<GameObject> tagged = new List<GameObject>();
        foreach (GameObject go in Host.Live())
        {
            if (go.transform.parent != null) continue;
            Walk(go.transform, go.name, screen, tagged);
        }
        foreach (GameObject go in tagged) screen.AppendLine(go.tag + " " + go.name + " at " + go.transform.position);
        return screen.ToString();
    }

    /// <summary>The texts on screen, as lines "Path/To/Object: text".</summary>
    public static IEnumerable<string> Texts()
    {
        foreach (string line in Print().Split('\n'))
            if (line.Contains(": ")) yield return line.TrimEnd('\r');
    }

    static void Walk(Transform t, string path, StringBuilder screen, List<GameObject> tagged)
    {
        if (!t.gameObject.activeSelf) return;
        Text text = t.GetComponent<Text>();
        if (text != null && text.enabled) screen.AppendLine(path + ": " + text.text);
        if (t.CompareTag("Player") || t.CompareTag("Enemy")) tagged.Add(t.gameObject);
        for (int i = 0; i < t.childCount; i++) Walk(t.GetChild(i), path + "/" + t.GetChild(i).name, screen, tagged);
    }
}
