using System;
using System.IO;
using UnityEngine;

/// <summary>
/// A launch of the game through the start (host/) in a new save folder, played by typed commands,
/// with what it prints kept for the test to read.
/// </summary>
internal sealed class GamePlay : IDisposable
{
    internal readonly string SaveDir;
    private readonly StringWriter output = new StringWriter();
    private readonly TextWriter console = Console.Out;

    /// <summary>
    /// With toMenu, the legal agreement is already accepted and the tutorial watched, and the Main
    /// scene is loaded straight away.
    /// </summary>
    internal GamePlay(bool toMenu = true, string saveDir = null)
    {
        SaveDir = saveDir ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Console.SetOut(output);
        Program.Launch(SaveDir);
        UnityEngine.Random.InitState(7);
        if (toMenu)
        {
            PlayerPrefs.SetInt("LegalAgreementAccepted", 1);
            PlayerPrefs.SetInt("watchedGameTutorial", 1);
            Do("scene Main", "wait 0.5");
        }
    }

    /// <summary>
    /// Quits and launches again with the same saves.
    /// </summary>
    internal GamePlay Relaunch(bool toMenu = true)
    {
        Do("quit");
        Dispose();
        return new GamePlay(toMenu, SaveDir);
    }

    internal void Do(params string[] commands)
    {
        foreach (var command in commands)
            Program.Run(command);
    }

    internal string Output => output.ToString();

    internal static bool Active(string name) => GameObject.Find(name) != null;

    internal static string Text(string name) => GameObject.Find(name).GetComponent<TMPro.TMP_Text>().text;

    internal static LevelManager Level => LevelManager.Instance;

    internal static ParentController Player => LevelManager.Instance.parents[0];

    public void Dispose()
    {
        Console.SetOut(console);
    }
}
