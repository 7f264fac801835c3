// Starts the game headless and reads the player's commands from standard input, one a line.
// Usage: dotnet run --project player [SAVE_FOLDER]
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        if (args.Length > 0)
            Application.persistentDataPath = Path.GetFullPath(args[0]);
        Player player = new Player(Console.Out);
        player.Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            try
            {
                if (!player.Run(line))
                    break;
            }
            catch (ArgumentException ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
