using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as the host does, on a save file of its own, and drives it with the host's
/// typed commands; no callback may throw.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly string prefs = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".json");

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_PLAYERPREFS", prefs);
        Program.Boot();
    }

    /// <summary>Runs host commands and returns what they printed.</summary>
    protected static string Do(params string[] lines)
    {
        var sb = new StringBuilder();
        foreach (string line in lines) sb.Append(Commands.Run(line));
        return sb.ToString();
    }

    protected static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    public void Dispose()
    {
        string errors = string.Join("\n", PlayerLoop.Errors.Select(e => e.ToString()));
        File.Delete(prefs);
        Assert.True(PlayerLoop.Errors.Count == 0, "exceptions logged:\n" + errors);
    }
}
