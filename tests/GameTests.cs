/*
 * Checks the dungeon's play-time behaviour: item spawn points and pickups, the oil lamp, torch
 * flicker, locked and animated doors, and mobs that chase or wander. Each test drives a seeded
 * scene frame by frame. Messages such as OnTriggerEnter are sent directly to stand in for the
 * player touching an object. SpawnPoint searches for an item seed whose roll lands in a wanted
 * band and places a drawer beside the player. Counts reads keys, coins and oil tanks in a fixed
 * order, so a theory row can name by index the counter it expects to rise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using static Scenes;

public class GameTests
{
    /// <summary>A spawn point of that kind, new in the scene, whose roll lands in lo..hi.</summary>
    static Transform SpawnPoint(DungeonScene scene, int lo, int hi, SpawnType type)
    {
        // Start reseeds with itemSeed and rolls once; Update rolls the one that counts.
        scene.generator.itemSeed = Enumerable.Range(0, 100000).First(seed =>
        {
            // Range(0, 1000) returns 0 to 999, so the theory's bands together cover every roll;
            // First throws if no seed below 100000 lands in the band.
            UnityEngine.Random.seed = seed;
            UnityEngine.Random.Range(0, 1000);
            int n = UnityEngine.Random.Range(0, 1000);
            return n >= lo && n <= hi;
        });
        // The drawer sits one unit along x from the player, and its SpawnPoint gets the wanted
        // type before the Step that lets it roll.
        GameObject drawer = UnityEngine.Object.Instantiate(scene.generator.drawer);
        drawer.transform.position = scene.player.transform.position + new Vector3(1, 0, 0);
        Transform point = drawer.transform.Find("SpawnPoint");
        point.GetComponent<ItemManager>().type = type;
        scene.Step();
        // When the roll spawns nothing, the returned transform has been destroyed by this point.
        return point;
    }

    /// <summary>
    /// Index 0 is keys, 1 coins and 2 oil tanks, matching the last column of the theory.
    /// </summary>
    static int[] Counts(DungeonScene scene)
    {
        PlayerInventory inventory = scene.player.GetComponent<PlayerInventory>();
        return new[] { inventory.keys, inventory.coins, inventory.oiltanks };
    }

    /// <summary>
    /// Each row gives a roll band, a spawn point kind, the item expected under the drawer (null for
    /// none) and the Counts index that should rise by one (-1 for none). For example, 751 to 800 in
    /// a drawer gives a Coin counted at index 1, while 401 to 750 gives a Candle on a table and
    /// nothing in a drawer.
    /// </summary>
    [Theory]
    [InlineData(901, 999, SpawnType.DRAWER, "Key", 0)]
    [InlineData(801, 900, SpawnType.BOX, "Bottle", 2)]
    [InlineData(751, 800, SpawnType.DRAWER, "Coin", 1)]
    [InlineData(401, 750, SpawnType.TABLE, "Candle", -1)]
    [InlineData(401, 750, SpawnType.DRAWER, null, -1)]
    [InlineData(0, 399, SpawnType.TABLE, null, -1)]
    public void SpawnPoint_RollsItsItem_WhichFliesToThePlayerAndIsCounted(int lo, int hi, SpawnType type, string item, int counted)
    {
        DungeonScene scene = Play("seed=3");
        Transform point = SpawnPoint(scene, lo, hi, type);
        Transform drawer = point.parent;
        // Unity names an instantiated copy with a (Clone) suffix, so the item is found under that
        // name; a destroyed parent compares equal to null here.
        Transform spawned = drawer == null ? null : drawer.Find(item + "(Clone)");
        if (item == null)
        {
            // Unity's == treats a destroyed object as null, so this shows that the spawn point
            // removed itself when its roll gave nothing.
            Assert.True(point == null);
            return;
        }
        Assert.NotNull(spawned);
        Vector3 start = spawned.position;
        int[] before = Counts(scene);
        point.gameObject.SendMessage("OnTriggerEnter", scene.player.GetComponent<Collider>());
        // 80 steps give the item time to fly to the player and be counted.
        scene.Step(80);
        int[] after = Counts(scene);
        for (int k = 0; k < 3; k++)
        { Assert.Equal(before[k] + (k == counted ? 1 : 0), after[k]); }
        // A candle stays where it was; the others are taken.
        Assert.Equal(counted < 0, spawned != null && point != null);
        if (counted < 0)
        { Assert.Equal(start, spawned.position); }
    }

    [Fact]
    public void Lamp_FollowsTheOil_RefillsFromATank_AndGoesOutWithNone()
    {
        DungeonScene scene = Play("seed=3");
        PlayerInventory inventory = scene.player.GetComponent<PlayerInventory>();
        Light lamp = inventory.lamp;
        Assert.Equal((0.9f, 25f), (lamp.intensity, lamp.range));
        // The lamp starts at 0.9 and 25. Oil 51 drops to 50 over 21 steps, and at 50 the lamp
        // reads 0.7 and 22.5, so each 50 oil moves the intensity by 0.2 and the range by 2.5.
        inventory.oil = 51;
        scene.Step(21);
        Assert.Equal(50, inventory.oil);
        Assert.Equal(0.7f, lamp.intensity, 4);
        Assert.Equal(22.5f, lamp.range, 4);

        // With 1 oil left, the next drop empties the lamp and a tank refills it to 100, which uses
        // up the last tank while the lamp stays lit.
        inventory.oil = 1;
        scene.Step(21);
        Assert.Equal((100, 0, true), (inventory.oil, inventory.oiltanks, lamp.enabled));
        // With no tanks left, the drop to 0 switches the lamp off, and the intensity falls to 0.5,
        // the value the 0.2-per-50-oil steps give at zero.
        inventory.oil = 1;
        scene.Step(21);
        Assert.Equal((0, 0, false), (inventory.oil, inventory.oiltanks, lamp.enabled));
        Assert.Equal(0.5f, lamp.intensity, 4);
    }

    [Fact]
    public void TorchClone_FlickersItsOwnLight_WithinItsDefaultPlusOrMinusMaxChange()
    {
        DungeonScene scene = Play("seed=3");
        // The clone's LightFlicker must point at the clone's own Light, not at the prefab's.
        GameObject torch = UnityEngine.Object.Instantiate(scene.generator.torch);
        Light light = torch.GetComponent<Light>();
        Assert.Same(light, torch.GetComponent<LightFlicker>().light);
        List<float> seen = new List<float>();
        for (int i = 0; i < 40; i++)
        {
            scene.Step();
            seen.Add(light.intensity);
        }
        // More than three distinct values over 40 steps shows that the intensity really moves;
        // every value stays within 1 plus or minus 0.3, with a small float tolerance.
        Assert.True(seen.Distinct().Count() > 3);
        Assert.All(seen, v => Assert.InRange(v, 0.7f - 1e-4f, 1.3f + 1e-4f));
        // The prefab's light stays at 1, so the flicker writes only to the clone.
        Assert.Equal(1f, scene.generator.torch.GetComponent<Light>().intensity);
    }

    [Fact]
    public void LockedDoor_TakesAKeySlidesUpAndBackDown_AndStaysShutWithoutOne()
    {
        DungeonScene scene = Play("seed=3");
        PlayerInventory inventory = scene.player.GetComponent<PlayerInventory>();
        Collider player = scene.player.GetComponent<Collider>();
        // About three doors in ten keep their lock when they start.
        GameObject[] doors = Enumerable.Range(0, 60).Select(i => UnityEngine.Object.Instantiate(scene.generator.door)).ToArray();
        foreach (GameObject door in doors)
        { door.transform.position = new Vector3(30, -3, 12); }
        scene.Step();
        // At least two locked doors are needed; with 60 copies at about three in ten, roughly 18
        // are expected.
        GameObject[] locked = doors.Where(d => d.transform.Find("lock") != null).Take(2).ToArray();
        Assert.Equal(2, locked.Length);

        inventory.keys = 1;
        // The key is spent, the lock child is removed and the door rises 2.4, from -3 to -0.6;
        // leaving the trigger lowers it back to -3.
        locked[0].SendMessage("OnTriggerEnter", player);
        scene.Step(200);
        Assert.Equal(0, inventory.keys);
        Assert.Null(locked[0].transform.Find("lock"));
        Assert.Equal(-0.6f, locked[0].transform.position.y, 1);
        locked[0].SendMessage("OnTriggerExit", player);
        scene.Step(200);
        Assert.Equal(-3f, locked[0].transform.position.y, 1);

        // With no key left, the second locked door neither moves nor loses its lock.
        locked[1].SendMessage("OnTriggerEnter", player);
        scene.Step(50);
        Assert.Equal(0, inventory.keys);
        Assert.NotNull(locked[1].transform.Find("lock"));
        Assert.Equal(-3f, locked[1].transform.position.y);

        // A door with no lock child opens and keeps the key.
        GameObject plain = UnityEngine.Object.Instantiate(scene.generator.door);
        // Detaching the lock before the next Step leaves this door with no lock, so it opens
        // without spending the key and rises the same 2.4 from its default height.
        plain.transform.Find("lock").parent = null;
        scene.Step();
        inventory.keys = 1;
        plain.SendMessage("OnTriggerEnter", player);
        scene.Step(200);
        Assert.Equal(1, inventory.keys);
        Assert.Equal(2.4f, plain.transform.position.y, 1);
    }

    [Fact]
    public void AnimatedDoor_PlaysOpenOnEnterAndCloseOnExit_OnceEach()
    {
        DungeonScene scene = Play("seed=3");
        GameObject cell = UnityEngine.Object.Instantiate(scene.generator.cell2);
        scene.Step();
        Collider player = scene.player.GetComponent<Collider>();
        // Two enters and two exits must play Open and Close once each, so a repeated message in
        // the same state is ignored.
        foreach (string message in new[] { "OnTriggerEnter", "OnTriggerEnter", "OnTriggerExit", "OnTriggerExit" })
        { cell.SendMessage(message, player); }
        Assert.Equal(new[] { "Open", "Close" }, cell.GetComponent<Animation>().played);

        // A cell that keeps its lock opens only for a key, which it takes.
        new GameObject("lock").transform.parent = scene.generator.cell2.transform;
        GameObject[] cells = Enumerable.Range(0, 60).Select(i => UnityEngine.Object.Instantiate(scene.generator.cell2)).ToArray();
        scene.Step();
        GameObject locked = cells.First(c => c.transform.Find("lock") != null);
        PlayerInventory inventory = scene.player.GetComponent<PlayerInventory>();
        inventory.keys = 0;
        locked.SendMessage("OnTriggerEnter", player);
        // With no key nothing plays; once a key is given, the same trigger plays Open and takes
        // the key.
        Assert.Empty(locked.GetComponent<Animation>().played);
        inventory.keys = 1;
        locked.SendMessage("OnTriggerEnter", player);
        Assert.Equal(new[] { "Open" }, locked.GetComponent<Animation>().played);
        Assert.Equal(0, inventory.keys);
    }

    [Fact]
    public void Mobs_AreSpawnedOnTheNavMap_AndOneThatSeesThePlayerChasesHim()
    {
        DungeonScene scene = Play("seed=3");
        Map m = scene.generator.m;
        var mobTiles = Cells(m).Where(c => m.map[c.l, c.i, c.j] == TileType.VALUE_MOBSPAWN).ToArray();
        List<GameObject> mobs = scene.generator.spawnedMobs;
        Assert.Equal(mobTiles.Length, mobs.Count);
        // Every mob hangs under the global nav map object with SpawnableMob enabled.
        Assert.All(mobs, mob => Assert.True(mob.transform.parent == scene.generator.GlobalNavmap.transform && mob.GetComponent<SpawnableMob>().enabled));
        // Positions are compared as sorted formatted strings, so mob order does not matter, and
        // each mob must sit on the centre of its own spawn tile.
        Assert.Equal(mobTiles.Select(c => Center(scene, c.l, c.i, c.j).ToString()).OrderBy(p => p), mobs.Select(mob => mob.transform.position.ToString()).OrderBy(p => p));

        // A mob with two open, mob-free tiles beside it sees the player standing on the second.
        Func<int, int, int, bool> open = (l, i, j) => m.map[l, i, j] != TileType.VALUE_EMPTY && m.map[l, i, j] != TileType.VALUE_MOBSPAWN;
        // Tries each mob tile looking along +i and then -i; di keeps the direction whose next two
        // tiles are open, so the player can stand two tiles away in clear view.
        var (tile, di) = mobTiles.SelectMany(c => new[] { (c, 1), (c, -1) }).First(t => open(t.c.l, t.c.i + t.Item2, t.c.j) && open(t.c.l, t.c.i + 2 * t.Item2, t.c.j));
        GameObject chaser = mobs.First(mob => mob.transform.position.ToString() == Center(scene, tile.l, tile.i, tile.j).ToString());
        scene.player.transform.position = Center(scene, tile.l, tile.i + 2 * di, tile.j);
        scene.Step(15);
        // A destination equal to the player's position shows that the mob saw him and is chasing
        // where he stands.
        Assert.Equal(scene.player.transform.position.ToString(), chaser.GetComponent<NavMeshAgent>().destination.ToString());
        Assert.True(Vector3.Distance(chaser.transform.position, scene.player.transform.position) < 5.9f);

        // A mob at its last sighting that sees only a wall wanders off to a random point.
        new GameObject("Target").transform.position = new Vector3(1000, 0, 0);
        // The wall at z 1 stands between the wanderer at z 2 and its target at z 0, so the mob
        // cannot see what it follows.
        new GameObject("Wall").AddComponent<Collider>().transform.position = new Vector3(1000, 0, 1);
        SpawnableMob wanderer = new GameObject("Wanderer").AddComponent<SpawnableMob>();
        wanderer.gameObject.AddComponent<NavMeshAgent>();
        wanderer.transform.position = new Vector3(1000, 0, 2);
        wanderer.followName = "Target";
        // Spawn is called by hand because this mob was built here, not by the generator.
        wanderer.Spawn();
        scene.Step(25);
        Vector3 wander = wanderer.GetComponent<NavMeshAgent>().destination;
        // The random point lies within -100 to 99 on x and z, far from x 1000, so a destination
        // left over from the chase would fail these checks.
        Assert.InRange(wander.x, -100, 99);
        Assert.InRange(wander.z, -100, 99);
    }
}
