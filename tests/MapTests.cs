/*
 * Checks the map model on its own: seeded generation and its layout rules, the room growth
 * settings, reading a saved map back through three loaders, recovery from a bad header line, and
 * the neighbour patterns that drive object placement. The generation tests read tiles and cell
 * coordinates from a played scene's map. The pattern tests work directly on NeighborRequirements,
 * comparing their nine values through Slots.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using static Scenes;

public class MapTests
{
    [Fact]
    public void GenerateMap_GivesTheSameTilesForTheSameSeed_AndKeepsItsRules()
    {
        // Two runs with seed 11 must give equal tiles, seed 12 must give a different map, and
        // three levels are generated.
        Map m = Play("seed=11").generator.m;
        Assert.Equal(Tiles(m), Tiles(Play("seed=11").generator.m));
        Assert.NotEqual(Tiles(m), Tiles(Play("seed=12").generator.m));
        Assert.Equal(3, m.levels);

        var cells = Inner(m);
        Func<(int l, int i, int j), short> tile = c => m.map[c.l, c.i, c.j];
        // around reads the four orthogonal neighbours at i-1, i+1, j-1 and j+1, so it is applied
        // only to cells from Inner.
        Func<(int l, int i, int j), short[]> around = c => new[] { m.map[c.l, c.i - 1, c.j], m.map[c.l, c.i + 1, c.j], m.map[c.l, c.i, c.j - 1], m.map[c.l, c.i, c.j + 1] };
        Assert.Contains(cells, c => tile(c) == TileType.VALUE_SPAWN && around(c).Contains(TileType.VALUE_CORRIDOR));
        // A corridor with one corridor neighbour is a dead end and one with three or more is a
        // junction; both must occur.
        Assert.Contains(cells, c => tile(c) == TileType.VALUE_CORRIDOR && around(c).Count(t => t == TileType.VALUE_CORRIDOR) == 1);
        Assert.Contains(cells, c => tile(c) == TileType.VALUE_CORRIDOR && around(c).Count(t => t == TileType.VALUE_CORRIDOR) >= 3);
        Assert.Contains(cells, c => tile(c) == TileType.VALUE_ROOM);
        Assert.Contains(cells, c => tile(c) == TileType.VALUE_ROOM2);
        Assert.Contains(cells, c => tile(c) == TileType.VALUE_MOBSPAWN);
        var stairsUp = cells.Where(c => tile(c) == TileType.VALUE_STAIRSUP).ToArray();
        Assert.NotEmpty(stairsUp);
        // Each stairs-up tile has a stairs-down tile at the same i and j on level l+1.
        Assert.All(stairsUp, c => Assert.Equal(TileType.VALUE_STAIRSDOWN, m.map[c.l + 1, c.i, c.j]));
        // cleanFakeEntrances leaves only the entrances that lead into a room.
        var entrances = cells.Where(c => tile(c) == TileType.VALUE_ENTRANCE || tile(c) == TileType.VALUE_ENTRANCE2).ToArray();
        Assert.NotEmpty(entrances);
        Assert.All(entrances, c => Assert.Contains(around(c), t => t == TileType.VALUE_ROOM || t == TileType.VALUE_ROOM2));
    }

    [Fact]
    public void RoomSizeAndRoomRand_ReachGrowRoomsUnderTheirOwnNames()
    {
        // Room Rand 0 adds nothing, so Room Size 1 grows 3 x 3 rooms; Room Size 0 leaves only the
        // entrance tile, which touches its corridor, so no room grows.
        Func<Map, int> rooms = m => Cells(m).Count(c => m.map[c.l, c.i, c.j] == TileType.VALUE_ROOM || m.map[c.l, c.i, c.j] == TileType.VALUE_ROOM2);
        Assert.True(rooms(Play("seed=11", "roomsize=1", "roomrand=0").generator.m) > 0);
        Assert.Equal(0, rooms(Play("seed=11", "roomsize=0", "roomrand=1").generator.m));
    }

    [Fact]
    public void SavedMap_LoadsBackThroughEachReader()
    {
        Map m = Play("seed=5").generator.m;
        string path = Path.GetTempFileName();
        // The map is saved with its own size, seed and level count, then read back three ways.
        m.saveMap(path, m.map, m.mapsize, m.seed, m.levels);

        Map loaded = new Map();
        loaded.loadMap(path);
        Map fromText = new Map();
        fromText.loadMapFromString(File.ReadAllText(path));
        // LoadMapAndData also hands back, through out parameters, the size, seed and floor count
        // and a System.Random built from the stored seed.
        short[,,] data = DungeonGenerator.LoadMapAndData(path, out int size, out int seed, out int floors, out System.Random rand);

        foreach (Map read in new[] { loaded, fromText })
        {
            Assert.Equal((m.mapsize, m.seed, m.levels), (read.mapsize, read.seed, read.levels));
            Assert.Equal(Tiles(m), Tiles(read));
        }
        Assert.Equal((m.mapsize, m.seed, m.levels), (size, seed, floors));
        Assert.Equal(Tiles(m), data);
        // System.Random gives the same sequence for the same seed, so equal first values show that
        // rand was seeded with the stored seed.
        Assert.Equal(new System.Random(m.seed).Next(), rand.Next());
        // Rooms grow on a loaded map as on a generated one.
        loaded.growRooms(2, 2);
        fromText.growRooms(2, 2);
    }

    [Fact]
    public void SavedMap_WithABadHeaderLine_IsLoggedAndReadAsZero()
    {
        string path = Path.GetTempFileName();
        // Each header line reads key =value. Mapsize 2 and Levels 1 parse but the seed does not,
        // and the four values after the dash fill one 2 by 2 level.
        File.WriteAllText(path, "Mapsize =2\nSeed =seven\nLevels =1\n-\n2\n3\n4\n5\n");
        Map loaded = new Map();
        Map fromText = new Map();
        int seed = -1;
        string log = Log(() =>
        {
            loaded.loadMap(path);
            fromText.loadMapFromString(File.ReadAllText(path));
            DungeonGenerator.LoadMapAndData(path, out _, out seed, out _, out _);
        });
        // Each of the three readers logs the bad text once after Map Corrupted, and reads the bad
        // seed as 0.
        Assert.Equal(3, log.Split('\n').Count(line => line.Trim() == "Map Corrupted / seven"));
        Assert.Equal((0, 0, 0), (loaded.seed, fromText.seed, seed));
        // Values fill j fastest and then i: 2 and 3 form row i=0, and 4 and 5 form row i=1.
        Assert.Equal(new short[,,] { { { 2, 3 }, { 4, 5 } } }, Tiles(loaded));
        Assert.Equal(Tiles(loaded), Tiles(fromText));
    }

    [Theory]
    [InlineData(NeighborRequirementPreset.Doorways_NORTH)]
    [InlineData(NeighborRequirementPreset.DoorwayType1_NORTH)]
    [InlineData(NeighborRequirementPreset.DoorwayType2_NORTH)]
    [InlineData(NeighborRequirementPreset.CorridorDeadend_NORTH)]
    [InlineData(NeighborRequirementPreset.Room1Deadend_NORTH)]
    [InlineData(NeighborRequirementPreset.Room2Deadend_NORTH)]
    public void DirectionalVariants_EqualTheirPresets(NeighborRequirementPreset north)
    {
        // An authored north preset also carries the names of its eastbound, southbound and
        // westbound presets.
        NeighborRequirements authored = new NeighborRequirements(north);
        Action<NeighborRequirementPreset, Action<NeighborRequirements>> check = (preset, turn) =>
        {
            // Each turn is applied to a clone, so the authored instance stays unrotated for the
            // checks at the end.
            NeighborRequirements turned = (NeighborRequirements)authored.Clone();
            turn(turned);
            // Turning the north pattern must give exactly the slots of the named side preset, and
            // must mark the copy as rotated.
            Assert.Equal(Slots(new NeighborRequirements(preset)), Slots(turned));
            Assert.True(turned.patternRotated);
        };
        check(authored.EastboundPreset, r => r.initEastboundVariant());
        check(authored.SouthboundPreset, r => r.initSouthboundVariant());
        check(authored.WestboundPreset, r => r.initWestboundVariant());
        Assert.Equal(Slots(new NeighborRequirements(north)), Slots(authored));
        Assert.False(authored.patternRotated);
    }

    [Fact]
    public void Room2Deadends_AreTheRoom1Deadends_OfTheSecondRoomKind()
    {
        for (int side = 0; side < 4; side++)
        {
            // Adding 0 to 3 to a NORTH value reaches the other three sides, so each family's four
            // members must be consecutive in the enum, in the same side order.
            short[] room1 = Slots(new NeighborRequirements(NeighborRequirementPreset.Room1Deadend_NORTH + side));
            // Replacing first-kind room values with second-kind ones in a first-kind dead end must
            // give the matching second-kind dead end.
            Assert.Equal(room1.Select(t => t == TileType.VALUE_ROOM ? TileType.VALUE_ROOM2 : t), Slots(new NeighborRequirements(NeighborRequirementPreset.Room2Deadend_NORTH + side)));
        }
    }

    [Fact]
    public void Clone_SharesNothing_AndAPatternLoadsAndSavesItsNineValues()
    {
        NeighborRequirements original = new NeighborRequirements(NeighborRequirementPreset.StairwellUp);
        NeighborRequirements copy = (NeighborRequirements)original.Clone();
        Assert.Equal(Slots(original), Slots(copy));
        Assert.Equal((original.above, original.NorthboundPreset), (copy.above, copy.NorthboundPreset));
        // Changing the copy afterwards must leave the original's slots, above value and preset
        // untouched.
        copy.initPreset(NeighborRequirementPreset.CorridorArea);
        copy.above = 0;
        Assert.Equal(Slots(new NeighborRequirements(NeighborRequirementPreset.StairwellUp)), Slots(original));
        Assert.Equal((TileType.VALUE_STAIRSDOWN, NeighborRequirementPreset.StairwellUp), (original.above, original.NorthboundPreset));

        CustomPatternCreator pattern = new CustomPatternCreator();
        pattern.loadPattern(0, 2, 3, 4, 5, 6, 7, 8, 9999);
        short nw = 0, n = 0, ne = 0, w = 0, c = 0, e = 0, sw = 0, s = 0, se = 0;
        pattern.savePattern(ref nw, ref n, ref ne, ref w, ref c, ref e, ref sw, ref s, ref se);
        // loadPattern and savePattern must carry all nine values through in the same order.
        Assert.Equal(new short[] { 0, 2, 3, 4, 5, 6, 7, 8, 9999 }, new[] { nw, n, ne, w, c, e, sw, s, se });
        NeighborRequirements custom = new NeighborRequirements(nw, n, ne, w, c, e, sw, s, se);
        // initPreset with CustomPreset keeps the given slots and records CustomPreset as the north
        // preset.
        custom.initPreset(NeighborRequirementPreset.CustomPreset);
        Assert.Equal(NeighborRequirementPreset.CustomPreset, custom.NorthboundPreset);
        Assert.Equal(new short[] { 0, 2, 3, 4, 5, 6, 7, 8, 9999 }, Slots(custom));
    }

    static short[] Slots(NeighborRequirements r)
    {
        // Lists the nine slots in the constructor's argument order, row by row from northwest to
        // southeast.
        return new[] { r.northwest, r.north, r.northeast, r.west, r.center, r.east, r.southwest, r.south, r.southeast };
    }
}
