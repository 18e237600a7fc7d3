// The start: builds the example scene, prints the dungeon, then reads typed moves and prints the
// HUD and the minimap after each.
using System;
using ControlFreak2;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Returns 2 when the scene rejects an argument, and 0 when the input ends or q is typed.
    /// </summary>
    public static int Main(string[] args)
    {
        DungeonScene scene;
        try
        { scene = new DungeonScene(args); }
        catch (ArgumentException e)
        {
            Console.Error.WriteLine(e.Message);
            return 2;
        }
        // One frame is played before the map is read and printed, so the scene's scripts have run
        // once.
        scene.Step();
        Map m = scene.generator.m;
        // The map is written only when a save=PATH argument was given.
        if (scene.savePath != null)
        {
            m.saveMap(scene.savePath, m.map, m.mapsize, m.seed, m.levels);
            Console.WriteLine("Map saved to " + scene.savePath);
        }
        for (int l = 0; l < m.levels; l++)
        { Console.Write($"Level {l} (+ corridor, D d doors, r R rooms, S spawn, G goal, ^ v = stairs, M mobs):\n{scene.MapText(l)}"); }
        Console.Write(scene.Screen());
        string line;
        // Stops at the end of input, or at a line that is q after trimming spaces.
        while ((line = Console.ReadLine()) != null && line.Trim() != "q")
        {
            switch (line.Trim())
            {
                case "w": scene.Move(0, 1, 0); break;
                case "a": scene.Move(-1, 0, 0); break;
                case "s": scene.Move(0, -1, 0); break;
                case "d": scene.Move(1, 0, 0); break;
                case "u": scene.Move(0, 0, 1); break;
                case "n": scene.Move(0, 0, -1); break;
                case "m":
                    // The press is followed by one frame so that scripts can read it.
                    CF2Input.Press(KeyCode.M);
                    scene.Step();
                    break;
                default:
                    // A whole number N of 0 or more plays N frames, so 0 just reprints the screen.
                    // Anything else, a negative number included, prints the help and skips the
                    // screen.
                    if (!int.TryParse(line, out int frames) || frames < 0)
                    {
                        Console.WriteLine("w a s d: move a tile, u n: a level up or down, m: the map key, N: N frames, q: quit");
                        continue;
                    }
                    scene.Step(frames);
                    break;
            }
            Console.Write(scene.Screen());
        }
        return 0;
    }
}
