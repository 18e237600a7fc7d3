using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The scene and the stand-in's engine are shared by all: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Scenes
{
    /// <summary>The example's scene after its first two frames: the dungeon is built, the pooled parts have started.</summary>
    public static DungeonScene Play(params string[] args)
    {
        DungeonScene scene = new DungeonScene(args);
        scene.Step(2);
        return scene;
    }

    public static short[,,] Tiles(Map m)
    {
        short[,,] tiles = new short[m.levels, m.mapsize, m.mapsize];
        foreach (var (l, i, j) in Cells(m))
        { tiles[l, i, j] = m.map[l, i, j]; }
        return tiles;
    }

    public static (int l, int i, int j)[] Cells(Map m)
    {
        return (from l in Enumerable.Range(0, m.levels) from i in Enumerable.Range(0, m.mapsize) from j in Enumerable.Range(0, m.mapsize) select (l, i, j)).ToArray();
    }

    /// <summary>The cells away from the map's edge, whose neighbours all lie in the map.</summary>
    public static (int l, int i, int j)[] Inner(Map m)
    {
        return Cells(m).Where(c => c.i > 0 && c.j > 0 && c.i < m.mapsize - 1 && c.j < m.mapsize - 1).ToArray();
    }

    public static Vector3 Center(DungeonScene scene, int l, int i, int j)
    {
        Map m = scene.generator.m;
        return new Vector3((i - m.mapsize / 2) * 3, 2 + (m.levels / 2 - l) * 5, (j - m.mapsize / 2) * 3);
    }

    public static Transform[] Children(DungeonScene scene, (int l, int i, int j) c, string name)
    {
        Transform node = scene.generator.nodes[c.l, c.i, c.j].transform;
        return Enumerable.Range(0, node.childCount).Select(node.GetChild).Where(t => t.name == name).ToArray();
    }

    /// <summary>Whether the nine requirements hold around the cell, read as Generate reads them.</summary>
    public static bool Matches(DungeonScene scene, NeighborRequirements r, (int l, int i, int j) c)
    {
        short[,,] m = scene.generator.m.map;
        Func<short, int, int, bool> at = (req, di, dj) => scene.generator.isTileMatching(req, m[c.l, c.i + di, c.j + dj]);
        return at(r.northwest, -1, 1) && at(r.north, 0, 1) && at(r.northeast, 1, 1) && at(r.west, -1, 0) && at(r.center, 0, 0)
            && at(r.east, 1, 0) && at(r.southwest, -1, -1) && at(r.south, 0, -1) && at(r.southeast, 1, -1);
    }

    /// <summary>What Debug.Log writes while the action runs.</summary>
    public static string Log(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        { action(); }
        finally
        { Console.SetOut(console); }
        return log.ToString();
    }
}
