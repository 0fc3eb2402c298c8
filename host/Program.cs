using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: does Unity's part. It registers the scenes in build order, loads the Main Menu and reads
/// one command a line (see Commands) until the end of input, then saves PlayerPrefs as Unity does on quit.
/// </summary>
public static class Program
{
    public static readonly string[] Scenes = { "Main Menu", "Stage 1", "Stage 2", "Stage 3", "Stage 4", "Tutorial Stage" };

    /// <summary>A fresh player: every object, the clock and the scenes anew, then the Main Menu.</summary>
    public static void Boot()
    {
        PlayerLoop.Reset();
        SceneManager.AddScene("Main Menu", MainMenuScene.Build);
        for (int i = 1; i <= 4; i++)
        {
            int stage = i;
            SceneManager.AddScene("Stage " + stage, () => StageScene.Build(stage));
        }
        SceneManager.AddScene("Tutorial Stage", StageScene.BuildTutorial);
        SceneManager.LoadScene("Main Menu");
        // Unity runs the scene's first frame before any touch can reach it.
        PlayerLoop.Step();
    }

    public static void Main()
    {
        Boot();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string output = Commands.Run(line);
            if (output.Length > 0) Console.Write(output);
        }
        PlayerPrefs.Save();
    }
}
