using System;
using System.IO;
using Parse;
using UnityEngine;

// The game shares static state (the scene, GameData.Shared, the singletons), so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Plays the game through the player from a fresh start screen, with its own save folder and server store.
public class Play
{
    public readonly Player player = new Player(TextWriter.Null);
    public readonly string saves = Path.Combine(Path.GetTempPath(), "play-" + Guid.NewGuid().ToString("N"));

    public Play(string store = null)
    {
        FrameLoop.Clear(true);
        Application.persistentDataPath = saves;
        ParseClient.StorePath = store ?? saves + "-store";
        player.Start();
    }

    // Runs the commands, one a line, then answers what show prints.
    public string Run(string commands, string show = null)
    {
        foreach (string line in commands.Split('\n'))
            player.Run(line);
        return Player.Show(show);
    }
}
