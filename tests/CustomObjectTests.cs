/*
 * Checks where the dungeon generator places its custom objects and how it turns them, how chance,
 * avoidance and priority thin those placements, and how a bad saved list or prefab is handled.
 * Each test builds a seeded scene and, where it needs other settings, changes an entry of
 * scene.customObjects before the first Step. It then compares the children found on each cell with
 * the tile map in scene.generator.m. The last test saves a generated map and replays it in a
 * player build.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using static Scenes;

public class CustomObjectTests
{
    [Fact]
    public void TilePreset_PlacesTheObjectOnEveryNodeOfThatTileKindAndNoOther()
    {
        // seed=3 fixes the layout, so the same tiles and placements come out on every run.
        DungeonScene scene = Play("seed=3");
        Map m = scene.generator.m;
        foreach (var c in Cells(m))
        {
            short t = m.map[c.l, c.i, c.j];
            Transform[] lanterns = Children(scene, c, "Lantern");
            // Each entrance tile of either kind holds exactly one Lantern and every other tile
            // none; a lantern stands one unit above its cell's centre, compared to three decimals.
            Assert.Equal(t == TileType.VALUE_ENTRANCE || t == TileType.VALUE_ENTRANCE2 ? 1 : 0, lanterns.Length);
            if (lanterns.Length == 1)
            { Assert.Equal(Center(scene, c.l, c.i, c.j).y + 1, lanterns[0].position.y, 3); }
        }
        // Needs at least one lantern, so that the loop above cannot pass on a map with no
        // entrances.
        Assert.Contains(Cells(m), c => Children(scene, c, "Lantern").Length == 1);
    }

    [Fact]
    public void CustomPattern_PlacesTheObjectWhereThePatternMatches()
    {
        DungeonScene scene = new DungeonScene("seed=3");
        CustomPatternCreator pattern = new CustomPatternCreator();
        // The nine values run row by row from northwest to southeast, and the north, centre and
        // south slots ask for a corridor.
        pattern.loadPattern(9999, (short)TileTypeEnum.Corridor, 9999, 0, (short)TileTypeEnum.Corridor, 0, 9999, (short)TileTypeEnum.Corridor, 9999);
        short nw = 0, n = 0, ne = 0, w = 0, c = 0, e = 0, sw = 0, s = 0, se = 0;
        // The requirements are built from what savePattern hands back, so the creator's round trip
        // is part of what is checked.
        pattern.savePattern(ref nw, ref n, ref ne, ref w, ref c, ref e, ref sw, ref s, ref se);
        NeighborRequirements corridorNorthSouth = new NeighborRequirements(nw, n, ne, w, c, e, sw, s, se);
        // Set before the first Step, so generation reads these requirements instead of the
        // authored preset.
        scene.customObjects[0].genRequirements = corridorNorthSouth;
        scene.Step();
        var placed = Inner(scene.generator.m).Where(cell => Children(scene, cell, "Lantern").Length == 1).ToArray();
        Assert.NotEmpty(placed);
        // The cells that hold a lantern must be exactly the cells the pattern matches, in the
        // order Inner yields them.
        Assert.Equal(Inner(scene.generator.m).Where(cell => Matches(scene, corridorNorthSouth, cell)), placed);
    }

    [Fact]
    public async Task AutoDirectional_PlacesOneObjectPerMatchingSide_TurnedToFaceIt()
    {
        DungeonScene scene = Play("seed=3");
        // A match of the north preset turns the object round; east and west turn it a quarter.
        var sides = new[] { (NeighborRequirementPreset.CorridorDeadend_NORTH, 180), (NeighborRequirementPreset.CorridorDeadend_SOUTH, 0),
            (NeighborRequirementPreset.CorridorDeadend_EAST, 270), (NeighborRequirementPreset.CorridorDeadend_WEST, 90) };
        int placed = 0;
        foreach (var c in Inner(scene.generator.m))
        {
            // Collects the turn of every side whose preset matches this cell, in the order north,
            // south, east, west; that must equal the order Children returns the statues, so one
            // cell can hold up to four.
            int[] expected = sides.Where(side => Matches(scene, new NeighborRequirements(side.Item1), c)).Select(side => side.Item2).ToArray();
            // Angles are rounded and then taken modulo 360, so a yaw read back as 359.7 rounds to
            // 360 and compares as 0.
            int[] facing = Children(scene, c, "Statue").Select(t => (int)Math.Round(t.rotation.eulerAngles.y) % 360).ToArray();
            Assert.Equal(expected, facing);
            placed += facing.Length;
        }
        Assert.True(placed > 0);
        NeighborRequirements after = scene.customObjects[1].genRequirements;
        NeighborRequirements authored = new NeighborRequirements(NeighborRequirementPreset.CorridorDeadend_NORTH);
        // After generation the object's requirements must still read as the authored north preset
        // and be unrotated, so no per-side turn is left on them.
        Assert.Equal((authored.NorthboundPreset, authored.south, authored.west, authored.patternRotated), (after.NorthboundPreset, after.south, after.west, after.patternRotated));

        // With the north preset alone, the other sides are passed over and each match placed once.
        scene = new DungeonScene("seed=3");
        NeighborRequirements northOnly = scene.customObjects[1].genRequirements;
        // Only the north side keeps a preset, so generation should skip the other three and place
        // at most one statue per cell.
        northOnly.SouthboundPreset = northOnly.EastboundPreset = northOnly.WestboundPreset = NeighborRequirementPreset.NoRequirements;
        // Step runs on a worker under a 20 second limit, so a generation loop that never ends
        // fails with a timeout instead of hanging the run.
        await Task.Run(() => scene.Step()).WaitAsync(TimeSpan.FromSeconds(20));
        Assert.All(Inner(scene.generator.m), c => Assert.Equal(Matches(scene, northOnly, c) ? 1 : 0, Children(scene, c, "Statue").Length));
        Assert.Contains(Inner(scene.generator.m), c => Children(scene, c, "Statue").Length == 1);
    }

    [Fact]
    public void FixedOrientation_SetsTheFacing()
    {
        DungeonScene scene = new DungeonScene("seed=3");
        // Eastbound gives a yaw of 270 degrees, the same turn the east dead-end side gets in the
        // auto-directional test.
        scene.customObjects[0].orientation = OrientationEnum.Eastbound;
        scene.Step();
        Transform[] lanterns = Cells(scene.generator.m).SelectMany(c => Children(scene, c, "Lantern")).ToArray();
        Assert.NotEmpty(lanterns);
        Assert.All(lanterns, t => Assert.Equal(270, Math.Round(t.rotation.eulerAngles.y)));
    }

    [Fact]
    public void Chance_OfZeroPassesOnlyTheZeroRoll_AndWithoutUseChanceEveryMatchIsPlaced()
    {
        DungeonScene scene = new DungeonScene("seed=3");
        scene.customObjects[2].genChance = 0;
        // With useChance off the crate object skips its roll, so every tile it matches gets a
        // crate.
        scene.customObjects[3].useChance = false;
        // With avoidance off on both objects, neither removes the other, so each count depends
        // only on that object's own rule.
        scene.customObjects[2].useAvoidanceList = scene.customObjects[3].useAvoidanceList = false;
        scene.Step();
        Map m = scene.generator.m;
        int rooms = Cells(m).Count(c => m.map[c.l, c.i, c.j] == TileType.VALUE_ROOM);
        int chests = Cells(m).Count(c => Children(scene, c, "Chest").Length == 1);
        // A roll runs from 0 to 199, and only 0 is not over 200 * 0.
        Assert.InRange(chests, 0, rooms / 50);
        // Crates must sit on exactly the tiles of either room kind.
        Assert.Equal(Cells(m).Where(c => m.map[c.l, c.i, c.j] == TileType.VALUE_ROOM || m.map[c.l, c.i, c.j] == TileType.VALUE_ROOM2),
            Cells(m).Where(c => Children(scene, c, "Crate").Length == 1));
    }

    [Fact]
    public void PriorityChecking_RemovesTheLowerPriorityOfTwoObjectsThatAvoidEachOther()
    {
        DungeonScene scene = new DungeonScene("seed=3");
        // Both rolls are off but avoidance stays on, so the only step that can remove a placement
        // is the priority check between chest and crate.
        scene.customObjects[2].useChance = scene.customObjects[3].useChance = false;
        scene.Step();
        Map m = scene.generator.m;
        foreach (var c in Inner(m))
        {
            short t = m.map[c.l, c.i, c.j];
            // Chests keep every first-kind room tile, and crates appear only on second-kind room
            // tiles, so the crate is the object removed where the two meet.
            Assert.Equal(t == TileType.VALUE_ROOM, Children(scene, c, "Chest").Length == 1);
            Assert.Equal(t == TileType.VALUE_ROOM2, Children(scene, c, "Crate").Length == 1);
        }
        Assert.Contains(Inner(m), c => m.map[c.l, c.i, c.j] == TileType.VALUE_ROOM);
    }

    [Fact]
    public void MissingListSlotOrPrefab_IsPassedOver_AndTheRestIsBuilt()
    {
        // Without the saved list, the dungeon is built with no custom objects.
        DungeonScene scene = new DungeonScene("seed=3");
        UnityEditor.AssetDatabase.CreateAsset(new TextAsset(""), "Assets/Resources/PDTFiles/Saved Data/CustomObjects.asset");
        // Loading the empty list shows up as this log line, and the build carries on.
        Assert.Contains("Custom Objects File Corrupt or Missing", Log(() => scene.Step(2)));
        // 300 active nodes is the full pooling window, 10 by 10 tiles on each of 3 levels, so
        // every node in the window was still built.
        Assert.Equal(300, scene.generator.nodes.Cast<GameObject>().Count(n => n.activeSelf));

        // A slot missing from the scene keeps its stored name. A prefab missing from Resources
        // leaves an empty object of its own, and the objects after it are still made.
        scene = new DungeonScene("seed=3");
        scene.customObjects[0].savePathName = "NotArchived";
        scene.customObjects[1].prefabName = "NotInTheScene";
        scene.Step();
        Map m = scene.generator.m;
        // The lantern total must equal the number of entrance tiles of either kind, so the renamed
        // slot still places exactly one lantern per entrance.
        Assert.Equal(Cells(m).Count(c => m.map[c.l, c.i, c.j] == TileType.VALUE_ENTRANCE || m.map[c.l, c.i, c.j] == TileType.VALUE_ENTRANCE2),
            Cells(m).Sum(c => Children(scene, c, "Lantern").Length));
        // The unknown prefab still yields a child named after it on some inner cell.
        Assert.Contains(Inner(m), c => Children(scene, c, "NotInTheScene").Length == 1);
    }

    [Fact]
    public void IsTileMatching_ReadsTheWildcards()
    {
        DungeonGenerator generator = new DungeonScene().generator;
        // A default scene is enough, because isTileMatching is called directly without stepping.
        Func<short, short, bool> match = generator.isTileMatching;
        // The first argument is the requirement and the second the tile found; each wildcard
        // constant accepts a family of tiles.
        Assert.True(match(NeighborRequirements.ANYROOM, TileType.VALUE_ROOM2) && match(NeighborRequirements.ANYROOM, TileType.VALUE_ROOM));
        Assert.False(match(NeighborRequirements.ANYROOM, TileType.VALUE_MOBSPAWN));
        Assert.True(match(NeighborRequirements.ANYENTRANCE, TileType.VALUE_ENTRANCE2) && match(NeighborRequirements.ANYENTRANCE, TileType.VALUE_ENTRANCE));
        Assert.False(match(NeighborRequirements.ANYENTRANCE, TileType.VALUE_CORRIDOR));
        Assert.True(match(NeighborRequirements.NONEMPTY, TileType.VALUE_CORRIDOR) && match(NeighborRequirements.NONEMPTY, TileType.VALUE_MOBSPAWN));
        Assert.False(match(NeighborRequirements.NONEMPTY, TileType.VALUE_EMPTY));
        Assert.True(match(NeighborRequirements.NOREQUIREMENT, TileType.VALUE_EMPTY));
        Assert.True(match(TileType.VALUE_EMPTY, TileType.VALUE_EMPTY));
        // Outside the wildcards the two values must be equal, so empty matches empty but the two
        // room kinds do not match each other.
        Assert.False(match(TileType.VALUE_ROOM, TileType.VALUE_ROOM2));
    }

    [Fact]
    public void BuiltPlayer_PlaysTheArchivedMap_AndLoadsItsItemsFromResources()
    {
        // The map from a normal run is written out and then replayed by a scene built with
        // useSavedMap and the player flag.
        Map saved = Play("seed=8").generator.m;
        string path = Path.GetTempFileName();
        saved.saveMap(path, saved.map, saved.mapsize, saved.seed, saved.levels);

        DungeonScene scene = new DungeonScene("useSavedMap=true", "currentMapPath=" + path, "player");
        File.Delete(path);
        // A drawer is instantiated before stepping, so an ItemManager is present when the scene
        // runs.
        UnityEngine.Object.Instantiate(scene.generator.drawer);
        string log = Log(() => scene.Step(2));
        Assert.Contains("Map Loaded From Build Archive", log);
        Assert.Equal(Tiles(saved), Tiles(scene.generator.m));

        // The static ItemManager.key and candle must be the exact assets under Resources and not
        // the generator's own key. NotNull rules out both Loads returning null, which would let
        // Same pass trivially.
        Assert.Same(Resources.Load("PDTFiles/Required Objects/itemkey"), ItemManager.key);
        Assert.Same(Resources.Load("PDTFiles/Required Objects/itemcandle"), ItemManager.candle);
        Assert.NotNull(ItemManager.key);
        Assert.NotSame(scene.generator.key, ItemManager.key);
        // Custom objects are placed again on the replayed map.
        Assert.Contains(Cells(saved), c => Children(scene, c, "Lantern").Length == 1);
    }
}
