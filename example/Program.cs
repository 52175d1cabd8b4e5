using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text;
using System.Threading;
using GraphoGame;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays the Unity player's part: starts the first scene, runs 60 frames a second and reads typed commands.
/// </summary>
public static class Host
{
    // Runs N frames: at once when tests call Command, at 60 a second of real time when Main runs.
    static Action<int> runFrames = EngineHost.Frames;

    public static void Main(string[] args)
    {
        var gameID = GameID.Ekapeli;
        int i = Array.IndexOf(args, "-gameID");
        if (i >= 0) gameID = Enum.Parse<GameID>(args[i + 1]);
        Scenes.Register();
        Scenes.Start(gameID, Array.IndexOf(args, "-robot") >= 0);
        var clock = Stopwatch.StartNew();
        double next = 0;
        runFrames = n =>
        {
            for (int f = 0; f < n && !EngineHost.HasQuit; f++)
            {
                EngineHost.Frame();
                // A late frame is not made up for: the next one comes a frame's time after it.
                next = Math.Max(next + 1000 / 60.0, clock.Elapsed.TotalMilliseconds);
                double ahead = next - clock.Elapsed.TotalMilliseconds;
                if (ahead > 0) Thread.Sleep(TimeSpan.FromMilliseconds(ahead));
            }
        };
        runFrames(10);

        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string typed;
            while ((typed = Console.ReadLine()) != null) lines.Add(typed);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        while (!EngineHost.HasQuit && !lines.IsCompleted)
        {
            if (!lines.TryTake(out string line))
            {
                runFrames(1);
                continue;
            }
            Console.WriteLine("> " + line);
            Command(line);
        }
        if (!EngineHost.HasQuit) Application.Quit();
    }

    /// <summary>
    /// Runs one typed command, then a few frames.
    /// </summary>
    public static void Command(string line)
    {
        string[] word = line.Trim().Split(' ', 3);
        string rest = line.Trim().Substring(word[0].Length).Trim();
        switch (word[0])
        {
            case "load":
                SceneManager.LoadScene(rest);
                break;
            case "type":
                var field = Find(word[1])?.GetComponent<InputField>();
                if (field == null) break;
                field.text = word.Length > 2 ? word[2] : "";
                field.onEndEdit.Invoke(field.text);
                break;
            case "click":
                var target = Find(rest);
                if (target) ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
                break;
            case "key":
                EngineHost.PressKey(KeyCode.Escape);
                break;
            case "wait":
                runFrames(int.Parse(rest));
                break;
            case "show":
                Console.Write(Show());
                break;
            case "quit":
                Application.Quit();
                return;
            default:
                Console.WriteLine("Commands: load SCENE, type PATH TEXT, click PATH, key escape, wait N, show, quit");
                break;
        }
        runFrames(5);
    }

    static GameObject Find(string path)
    {
        var go = GameObject.Find(path);
        if (!go) Console.WriteLine("No active object " + path);
        return go;
    }

    /// <summary>
    /// The active scene and each active object that shows something: texts, inputs, toggles,
    /// buttons (and whether they can be clicked), images and colours.
    /// </summary>
    public static string Show()
    {
        var sb = new StringBuilder("Scene " + SceneManager.GetActiveScene().name + "\n");
        foreach (var root in EngineHost.RootObjects) Show(root.transform, root.name, sb);
        return sb.ToString();
    }

    static void Show(Transform t, string path, StringBuilder sb)
    {
        if (!t.gameObject.activeInHierarchy) return;
        var line = new StringBuilder();
        foreach (var c in t.GetComponents<Component>())
        {
            if (c is InputField input) line.Append(" input \"" + input.text + "\"" + Colour(input.textComponent));
            if (c is Toggle toggle) line.Append((toggle.isOn ? " [x]" : " [ ]") + Label(t));
            if (c is Button button) line.Append((button.interactable ? " button" : " button (off)") + Label(t));
            if (c is not Graphic g || t.name == "Label" || t.parent && t.parent.GetComponent<InputField>()) continue;
            if (g is TMP_Text tmp) line.Append(" \"" + tmp.text + "\"");
            if (g is Text text) line.Append(" \"" + text.text + "\"");
            if (g is Image image && image.sprite) line.Append(" image " + image.sprite.name);
            line.Append(Colour(g));
        }
        if (line.Length > 0) sb.AppendLine(path + ":" + line);
        foreach (Transform child in t) Show(child, path + "/" + child.name, sb);
    }

    static string Label(Transform t)
    {
        var label = t.Find("Label");
        return label ? " \"" + label.GetComponent<TMP_Text>().text + "\"" : "";
    }

    // A colour other than white, by name where it has one; the alpha shows when below 1.
    static string Colour(Graphic g)
    {
        var c = g.color;
        return c.Equals(Color.white) ? "" : c.Equals(Color.red) ? " red" : c.Equals(Color.black) ? " black" : " colour " + c;
    }
}
