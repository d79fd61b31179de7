// The start (host/): does the engine's part for the game's scripts. It names the layers, registers the
// scenes of the build settings, starts the leaderboard stand-in, loads the first scene and then plays it
// by typed commands, one a line, from standard input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

internal static class Program
{
    internal const float FrameTime = 1f / 60f;

    private static LeaderboardService.LeaderboardServer server;

    private static int Main(string[] args)
    {
        Launch(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SAVE_DIR") ?? "save");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!Run(line))
                break;
        }
        server.Stop();
        return 0;
    }

    /// <summary>
    /// A fresh launch of the game with its saves in saveDir: the engine starts empty and loads the
    /// first scene of the build settings.
    /// </summary>
    internal static void Launch(string saveDir)
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset();
        Directory.CreateDirectory(saveDir);
        Application.persistentDataPath = Path.GetFullPath(saveDir);
        if (server == null)
        {
            server = LeaderboardService.LeaderboardServer.Start();
            Scenes.Register(server.BaseUrl);
        }
        SceneManager.LoadScene("Splash");
    }

    /// <summary>
    /// Runs one typed command; false once the game quits.
    /// </summary>
    internal static bool Run(string line)
    {
        var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
            return true;
        var arg = words.Length > 1 ? words[1].Trim() : "";
        Console.WriteLine("> " + line.Trim());
        switch (words[0])
        {
            case "wait":
                Wait(float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "click":
                Click(arg);
                break;
            case "stick":
                var xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                var joystick = UnityEngine.Object.FindObjectOfType<FloatingJoystick>();
                if (joystick != null)
                    joystick.Direction = new Vector2(xy[0], xy[1]);
                else
                    Console.WriteLine("no joystick in this scene");
                break;
            case "hold":
            case "release":
                Input.SetButton(arg, words[0] == "hold");
                break;
            case "back":
                Input.PressKey(KeyCode.Escape);
                Wait(FrameTime);
                break;
            case "pause":
            case "resume":
                Engine.SendApplicationPause(words[0] == "pause");
                break;
            case "quit":
                Engine.SendApplicationQuit();
                return false;
            case "scene":
                SceneManager.LoadScene(arg);
                break;
            case "show":
                Show();
                break;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                break;
        }
        return true;
    }

    internal static void Wait(float seconds)
    {
        for (int i = Mathf.RoundToInt(seconds / FrameTime); i > 0; i--)
            Engine.Step(FrameTime);
    }

    /// <summary>
    /// Clicks the active, interactable Button on the object named name; a Toggle flips.
    /// </summary>
    internal static bool Click(string name)
    {
        var go = GameObject.Find(name);
        var button = go == null ? null : go.GetComponent<Button>();
        var toggle = go == null ? null : go.GetComponent<Toggle>();
        if (button != null && button.enabled && button.interactable)
            button.onClick.Invoke();
        else if (toggle != null && toggle.enabled && toggle.interactable)
            toggle.isOn = !toggle.isOn;
        else
        {
            Console.WriteLine("no active, interactable button named " + name);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Prints the GameState and every active text.
    /// </summary>
    internal static void Show()
    {
        Console.WriteLine("GameState: " + (GameState.Instance != null ? GameState.Instance.GetState().ToString() : "none"));
        foreach (var go in Engine.AllGameObjects().Where(g => g.activeInHierarchy))
        {
            var text = go.GetComponent<TMP_Text>();
            if (text != null && text.enabled)
                Console.WriteLine(go.name + ": " + text.text.Replace("\n", " / "));
        }
        if (GUI.lastText != null)
            Console.WriteLine("GUI: " + GUI.lastText.Replace("\n", " / "));
    }
}
