/*
 * Checks what the generator builds in the scene from the tile map: the pieces on each node, the
 * add toggles, a larger saved map, pooling of nodes around the player, the minimap and the HUD.
 * Each test builds a seeded scene and then inspects the named children of generator.nodes, the
 * player and minimap transforms, or the HUD's text meshes. Pieces are named after their kind and
 * tile, as in Tile{i},{j}.
 */
using System.IO;
using System.Linq;
using ControlFreak2;
using UnityEngine;
using Xunit;
using static Scenes;

public class SceneTests
{
    [Fact]
    public void Start_BuildsEachNodeByItsTile_AndPutsThePlayerOnASpawn()
    {
        DungeonScene scene = new DungeonScene("seed=3");
        // The wall scale is set before the first Step, so the piece offsets are scaled from it
        // when the nodes are built.
        scene.generator.solidwall.transform.localScale = new Vector3(6, 6, 6);
        scene.Step();
        Map m = scene.generator.m;
        foreach (var c in Inner(m))
        {
            short t = m.map[c.l, c.i, c.j];
            short[] around = { m.map[c.l, c.i - 1, c.j], m.map[c.l, c.i + 1, c.j], m.map[c.l, c.i, c.j - 1], m.map[c.l, c.i, c.j + 1] };
            bool walkable = t != TileType.VALUE_EMPTY;
            // A wall stands only on an empty tile with a non-empty neighbour. Floors are left off
            // stairs-up tiles, roofs are left off stairs-down tiles, and only stairs-down tiles
            // get a Stairs piece.
            Assert.Equal(!walkable && around.Any(n => n != TileType.VALUE_EMPTY), Children(scene, c, $"Wall{c.i},{c.j}").Length == 1);
            Assert.Equal(walkable && t != TileType.VALUE_STAIRSUP, Children(scene, c, $"Tile{c.i},{c.j}").Length == 1);
            Assert.Equal(walkable && t != TileType.VALUE_STAIRSDOWN, Children(scene, c, $"Roof{c.i},{c.j}").Length == 1);
            Assert.Equal(t == TileType.VALUE_STAIRSDOWN, Children(scene, c, $"Stairs{c.i},{c.j}").Length == 1);
            // An entrance piece appears only where an entrance tile has empty tiles on both sides
            // along one axis.
            bool doorway = (around[0] == TileType.VALUE_EMPTY && around[1] == TileType.VALUE_EMPTY) || (around[2] == TileType.VALUE_EMPTY && around[3] == TileType.VALUE_EMPTY);
            Assert.Equal((t == TileType.VALUE_ENTRANCE || t == TileType.VALUE_ENTRANCE2) && doorway, Children(scene, c, $"Entrance{c.i},{c.j}").Length == 1);
        }
        // The translations are authored for a wall of scale 3: with 6 they double.
        var room = Inner(m).First(c => m.map[c.l, c.i, c.j] == TileType.VALUE_CORRIDOR);
        // At scale 6 the floor sits 4 below a corridor cell's centre and the roof 4 above it,
        // twice the 2 on each side at scale 3.
        Assert.Equal(Center(scene, room.l, room.i, room.j).y - 4, Children(scene, room, $"Tile{room.i},{room.j}")[0].position.y, 3);
        Assert.Equal(Center(scene, room.l, room.i, room.j).y + 4, Children(scene, room, $"Roof{room.i},{room.j}")[0].position.y, 3);

        var spawn = Cells(m).Where(c => m.map[c.l, c.i, c.j] == TileType.VALUE_SPAWN).Select(c => Center(scene, c.l, c.i, c.j));
        // The player starts on the centre of a spawn tile.
        Assert.Contains(scene.player.transform.position, spawn);
    }

    [Fact]
    public void Start_WithAddToggles_Off_BuildsNoneOfThosePieces()
    {
        DungeonScene scene = Play("seed=3", "addWall=false", "addCeiling=false", "addTorch=false", "addEntrances=false");
        string[] names = scene.generator.nodes.Cast<GameObject>().SelectMany(n => Enumerable.Range(0, n.transform.childCount).Select(i => n.transform.GetChild(i).name)).ToArray();
        Assert.Contains(names, n => n.StartsWith("Tile"));
        // With all four toggles off, no wall, roof, torch or entrance piece is built, but floor
        // tiles still are.
        Assert.DoesNotContain(names, n => n.StartsWith("Wall") || n.StartsWith("Roof") || n.StartsWith("Torch") || n.StartsWith("Entrance"));
    }

    [Fact]
    public void SavedMap_LargerThanTheInspectorsMapsize_LoadsAndPools()
    {
        Map big = Play("seed=4", "mapsize=50").generator.m;
        string path = Path.GetTempFileName();
        big.saveMap(path, big.map, big.mapsize, big.seed, big.levels);

        // The inspector asks for 20 but the saved map is 50 wide; the loaded size wins, and
        // pooling still keeps 300 nodes active.
        DungeonScene scene = Play("mapsize=20", "useSavedMap=true", "currentMapPath=" + path);
        Assert.Equal(50, scene.generator.mapsize);
        Assert.Equal(Tiles(big), Tiles(scene.generator.m));
        Assert.Equal(300, scene.generator.nodes.Cast<GameObject>().Count(n => n.activeSelf));
    }

    [Fact]
    public void Pooling_KeepsOnlyTheNodesAroundThePlayerActive()
    {
        DungeonScene scene = Play("seed=3");
        Vector3 p = scene.player.transform.position;
        // Converts the player's world position to node indices by dividing by 3 and adding 20, so
        // x 15 gives i 25.
        int i = (int)p.x / 3 + 20, j = (int)p.z / 3 + 20;
        GameObject[,,] nodes = scene.generator.nodes;
        // The window runs from 4 tiles before the player to 5 after, on every level.
        for (int l = 0; l < 3; l++)
        {
            Assert.True(nodes[l, i - 4, j + 5].activeSelf && nodes[l, i, j].activeSelf);
            // i-4 and j+5 lie inside the window and i-5 and j+6 just outside it, on all three
            // levels.
            Assert.False(nodes[l, i - 5, j].activeSelf || nodes[l, i, j + 6].activeSelf);
        }
        // After the move the old node leaves the window, a node 12 further along i enters it, and
        // the active total stays at 300.
        scene.Move(12, 0, 0);
        Assert.False(nodes[1, i, j].activeSelf);
        Assert.True(nodes[1, i + 12, j].activeSelf);
        Assert.Equal(300, nodes.Cast<GameObject>().Count(n => n.activeSelf));
    }

    [Fact]
    public void Minimap_DrawsTheExploredLevel_AndMHidesAndShowsIt()
    {
        DungeonScene scene = Play("seed=4");
        Map m = scene.generator.m;
        // Stairs on a level that the player has not yet seen from the spawn.
        var stairs = Inner(m).First(c => (m.map[c.l, c.i, c.j] == TileType.VALUE_STAIRSDOWN || m.map[c.l, c.i, c.j] == TileType.VALUE_STAIRSUP) && Center(scene, c.l, 0, 0).y != scene.player.transform.position.y);
        scene.player.transform.position = Center(scene, stairs.l, stairs.i, stairs.j);
        // Parenting the minimap to the player and turning the player 90 degrees sets up the
        // compass check below.
        scene.minimap.transform.parent = scene.player.transform;
        scene.player.transform.Rotate(0, 90, 0);
        scene.Step();
        Texture2D texture = (Texture2D)scene.minimap.GetComponent<MeshRenderer>().material.mainTexture;
        var drawn = new System.Collections.Generic.HashSet<Color>();
        foreach (var c in Cells(m).Where(c => c.l == stairs.l))
        {
            short t = m.map[c.l, c.i, c.j];
            // On this level only tiles within i-5 to i+4 and j-5 to j+4 of the player count as
            // seen.
            bool seen = c.i >= stairs.i - 5 && c.i <= stairs.i + 4 && c.j >= stairs.j - 5 && c.j <= stairs.j + 4;
            // The colours are clear for unseen or empty tiles, red for the player's tile, blue for
            // any stairs, gray for rooms and white for other floor.
            Color want = !seen || t == TileType.VALUE_EMPTY ? new Color(1, 1, 1, 0) : c.i == stairs.i && c.j == stairs.j ? Color.red
                : t == TileType.VALUE_STAIRSUP || t == TileType.VALUE_STAIRSDOWN || t == TileType.VALUE_STAIRCASE ? Color.blue
                : t == TileType.VALUE_ROOM || t == TileType.VALUE_ROOM2 ? Color.gray : Color.white;
            Assert.Equal(want, texture.GetPixel(c.i, c.j));
            drawn.Add(want);
        }
        // All five colours must occur, so every branch of the colour choice is exercised.
        Assert.Equal(5, drawn.Count);
        // Compass mode keeps the minimap's rotation while its parent turns.
        Assert.Equal(1f, System.Math.Abs(scene.minimap.transform.rotation.w), 4);

        // The first press of M hides the map within 3 steps and leaves the player's pixel
        // transparent; a second press redraws it within 2.
        CF2Input.Press(KeyCode.M);
        scene.Step(3);
        Assert.Equal(0, texture.GetPixel(stairs.i, stairs.j).a);
        CF2Input.Press(KeyCode.M);
        scene.Step(2);
        Assert.Equal(Color.red, texture.GetPixel(stairs.i, stairs.j));
    }

    [Fact]
    public void Hud_WritesTheInventorysCounts()
    {
        DungeonScene scene = Play("seed=3");
        PlayerInventory inventory = scene.player.GetComponent<PlayerInventory>();
        (inventory.keys, inventory.coins, inventory.oil, inventory.oiltanks) = (7, 3, 50, 2);
        scene.Step();
        string[] texts = new[] { "KeyCount", "CoinCount", "OilCount" }.Select(n => GameObject.Find(n).GetComponent<TextMesh>().text).ToArray();
        // Oil shows as the oil level over the tank count, here 50 / 2.
        Assert.Equal(new[] { "Keys : 7", "Coins : 3", "Oil : 50 / 2" }, texts);
    }
}
