// The example's scene, held in code as the Unity editor would hold it: the "Map" object with the
// DungeonGenerator and its blank placeholder prefabs, the player, the HUD and the minimap. It runs
// the stand-in's frame loop and moves the player as typed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.AI;

public class DungeonScene
{
    /// <summary>
    /// Seconds of game time passed to Engine.Step for every frame, so Step(10) advances the scene
    /// by one second.
    /// </summary>
    public const float FrameTime = 0.1f;
    /// <summary>
    /// Indexed by the raw tile value in generator.m.map, so value 0 prints a space, 2 prints '+'
    /// and 12 prints 'M'. There are 13 characters, so MapText would throw on a value above 12.
    /// </summary>
    const string TileChars = " ?+DdGSrR^v=M";

    public readonly DungeonGenerator generator;
    public readonly GameObject player;
    public readonly GameObject minimap;
    public readonly List<CustomObject> customObjects = new List<CustomObject>();
    public readonly string savePath;
    /// <summary>
    /// Counts the frames played through Step, including the one each Move plays, and starts the
    /// header line of Screen.
    /// </summary>
    public int frame;
    /// <summary>
    /// Parent of every blank prefab. It is made inactive below so that FindObjectsOfType and
    /// GameObject.Find, which only see objects active in the hierarchy, skip the prefabs
    /// themselves.
    /// </summary>
    readonly Transform prefabs;
    /// <summary>
    /// The trigger colliders that were within reach after the last Move. Each Move compares its new
    /// set with this one to decide which triggers get OnTriggerEnter and which get OnTriggerExit.
    /// </summary>
    HashSet<Collider> touching = new HashSet<Collider>();

    /// <summary>Builds the scene; args are DungeonGenerator field=value pairs, save=PATH and player.</summary>
    public DungeonScene(params string[] args)
    {
        Engine.Reset();
        Application.dataPath = Path.Combine(AppContext.BaseDirectory, "Assets");
        Directory.CreateDirectory(Application.dataPath + "/Resources/PDTFiles/Saved Data");
        generator = new GameObject("Map").AddComponent<DungeonGenerator>();
        player = new GameObject("Player");
        prefabs = new GameObject("Prefabs").transform;
        // Instantiate copies the prefab's own active flag, which stays true, and gives the copy no
        // parent. Copies are therefore active and can be found by Move, while the originals under
        // this object cannot.
        prefabs.gameObject.SetActive(false);

        generator.player = player;
        generator.GlobalNavmap = new GameObject("GlobalNavmap");
        // These are defaults. An argument such as mapsize=60 can override them, because the
        // arguments are applied further down, after every field here is set.
        generator.mapsize = 40;
        generator.maxFloors = 3;
        generator.floor = Prefab("Floor");
        generator.ceiling = Prefab("Ceiling");
        generator.solidwall = Prefab("Wall");
        // Scaled to 3, the same number of units that Move steps for one tile.
        generator.solidwall.transform.localScale = new Vector3(3, 3, 3);
        // A solid collider. Move only looks at triggers, so walls send the player no messages.
        generator.solidwall.AddComponent<Collider>();
        generator.door = Prefab("Door");
        // A trigger, so Move sends OnTriggerEnter to the door's scripts, OpenDoor among them, when
        // the player comes within a tile of it.
        generator.door.AddComponent<Collider>().isTrigger = true;
        generator.door.AddComponent<OpenDoor>();
        new GameObject("lock").transform.parent = generator.door.transform;
        // SpawnPoint hands back the furniture itself, now holding its spawn point child, so the
        // result can go straight into the generator field.
        generator.drawer = SpawnPoint(Prefab("Drawer"), SpawnType.DRAWER);
        generator.sdrawer = SpawnPoint(Prefab("SmallDrawer"), SpawnType.DRAWER);
        generator.barrel = SpawnPoint(Prefab("Barrel"), SpawnType.BOX);
        generator.barrelbunch = SpawnPoint(Prefab("BarrelBunch"), SpawnType.BOX);
        generator.table = Prefab("Table");
        generator.cell = Prefab("Cell");
        generator.cell2 = Prefab("Cell2");
        generator.cell2.AddComponent<Animation>();
        generator.cell2.AddComponent<Collider>().isTrigger = true;
        generator.cell2.AddComponent<OpenDoorAnimated>();
        generator.torch = Prefab("Torch");
        LightFlicker flicker = generator.torch.AddComponent<LightFlicker>();
        flicker.light = generator.torch.AddComponent<Light>();
        flicker.max = 5;
        flicker.intensity = 2;
        flicker.maxChange = 0.3f;
        flicker.flickdelay = 0.1f;
        generator.paint1 = Prefab("Painting1");
        generator.paint2 = Prefab("Painting2");
        generator.stairs = Prefab("Stairs");
        generator.firepit = Prefab("Firepit");
        generator.key = Prefab("Key");
        generator.coin = Prefab("Coin");
        generator.bottle = Prefab("Bottle");
        generator.candle = Prefab("Candle");
        generator.addEntrances = generator.addDrawer = generator.addSmallDrawer = generator.addBarrel = generator.addBarrelBunch = true;
        generator.addTable = generator.addCell = generator.addCell2 = generator.addTorch = generator.addPaint = true;
        generator.addPaint2 = generator.addStairs = generator.addFirepit = true;

        PlayerInventory inventory = player.AddComponent<PlayerInventory>();
        GameObject lamp = new GameObject("Lamp");
        lamp.transform.parent = player.transform;
        inventory.lamp = lamp.AddComponent<Light>();
        // Not a trigger, so the player's own collider is never among those Move finds near him. It
        // is only passed as the argument of the trigger messages.
        player.AddComponent<Collider>().size = new Vector3(1, 2, 1);
        // Screen looks these three text objects up by name with GameObject.Find, so renaming one
        // makes Screen fail on a null result.
        new GameObject("HUD").AddComponent<HUD>();
        new GameObject("KeyCount").AddComponent<TextMesh>();
        new GameObject("CoinCount").AddComponent<TextMesh>();
        new GameObject("OilCount").AddComponent<TextMesh>();
        minimap = new GameObject("Minimap");
        minimap.AddComponent<MeshRenderer>();
        minimap.AddComponent<DrawMap>();

        bool builtPlayer = false;
        // Each argument is tried in turn: exactly "player", then save=PATH, then any public
        // DungeonGenerator field. For mapsize=60, GetField finds the field and Convert.ChangeType
        // turns "60" into the field's type. The invariant culture makes a value like 0.5 parse
        // with a dot on any machine.
        foreach (string arg in args)
        {
            // Splitting with a limit of two keeps any later '=' inside the value, so save=a=b
            // saves to the path a=b.
            string[] pair = arg.Split('=', 2);
            if (arg == "player")
            { builtPlayer = true; }
            else if (pair[0] == "save" && pair.Length == 2)
            { savePath = pair[1]; }
            else
            {
                // GetField with one argument only sees public fields. A private field, a misspelt
                // name or a name with no '=' all end in the ArgumentException below, which Main
                // reports with exit code 2.
                var field = typeof(DungeonGenerator).GetField(pair[0]);
                if (field == null || pair.Length < 2)
                { throw new ArgumentException("not a DungeonGenerator field=value: " + arg); }
                field.SetValue(generator, Convert.ChangeType(pair[1], field.FieldType, CultureInfo.InvariantCulture));
            }
        }

        // The list must be complete before the container below copies it into an array; objects
        // added after that would not be in the container.
        AddCustomObjects();
        CustomObjectListContainer container = ScriptableObject.CreateInstance<CustomObjectListContainer>();
        container.list.customObjects = customObjects.ToArray();
        DungeonGenerator.CreateAsset(container);
        // Maps the generator's item path fields to the blank item prefabs. With the indexer form,
        // two equal paths do not throw; the later entry wins.
        var items = new Dictionary<string, GameObject>
        {
            [generator.keypath] = generator.key,
            [generator.coinpath] = generator.coin,
            [generator.oilpath] = generator.bottle,
            [generator.candlepath] = generator.candle,
        };
        DungeonGenerator.ArchivePrefabsForBuild(customObjects, items);
        // With the player argument, the map is archived while Application.isEditor is still true.
        // Only then is the scene switched to build mode, so from the first frame any code reading
        // isEditor takes its non-editor branch.
        if (builtPlayer)
        {
            generator.ArchiveMapForBuild();
            generator.buildmode = true;
            Application.isEditor = false;
        }
    }

    /// <summary>
    /// The custom objects, as the toolkit's editor would save them: a lantern on every entrance, a
    /// statue facing each corridor dead end, a chest and a crate that avoid each other in rooms, and
    /// a ghoul on the mob spawn tiles.
    /// </summary>
    void AddCustomObjects()
    {
        CustomObject lantern = Custom("Lantern", TranslationType.Vector3);
        lantern.genRequirements = new NeighborRequirements(NeighborRequirementPreset.EntranceTiles);
        lantern.translationv3 = new Vector3(0, 1, 0);

        CustomObject statue = Custom("Statue", TranslationType.Vector4);
        statue.genRequirements = new NeighborRequirements(NeighborRequirementPreset.CorridorDeadend_NORTH);
        statue.autoDirectional = true;
        statue.translationv4 = new Vector4(0, -1, 0, 1);

        CustomObject chest = Custom("Chest", TranslationType.Vector3);
        CustomObject crate = Custom("Crate", TranslationType.Vector3);
        chest.genRequirements = new NeighborRequirements(NeighborRequirementPreset.RoomType1Tile);
        crate.genRequirements = new NeighborRequirements(NeighborRequirementPreset.RoomTiles);
        chest.useChance = crate.useChance = true;
        chest.genChance = crate.genChance = 0.2f;
        chest.useAvoidanceList = crate.useAvoidanceList = true;
        chest.avoidanceList = new List<string> { "Crate" };
        crate.avoidanceList = new List<string> { "Chest" };
        chest.globalPriority = 2;
        crate.globalPriority = 1;

        CustomObject ghoul = Custom("Ghoul", TranslationType.Vector3);
        CustomPatternCreator pattern = new CustomPatternCreator();
        pattern.center = TileTypeEnum.MobSpawn;
        // The nine neighbour values start at zero and are filled by savePattern through ref. They
        // are then handed to NeighborRequirements in the same nw-to-se order.
        short nw = 0, n = 0, ne = 0, w = 0, c = 0, e = 0, sw = 0, s = 0, se = 0;
        pattern.savePattern(ref nw, ref n, ref ne, ref w, ref c, ref e, ref sw, ref s, ref se);
        ghoul.genRequirements = new NeighborRequirements(nw, n, ne, w, c, e, sw, s, se);
        SpawnableMob mob = ghoul.slot.AddComponent<SpawnableMob>();
        // Matches the name the constructor gives the player object.
        mob.followName = "Player";
        mob.enabled = false;
        ghoul.slot.AddComponent<NavMeshAgent>();
        ghoul.slot.AddComponent<Collider>();
    }

    /// <summary>A custom object whose slot is a blank object of the scene, found there by its name.</summary>
    CustomObject Custom(string name, TranslationType translation)
    {
        // Created in the scene, not under the inactive prefabs object, so the slots stay active
        // and visible to FindObjectsOfType and GameObject.Find.
        GameObject slot = new GameObject(name);
        slot.transform.position = new Vector3(0, -100, 0);
        // The id is the list's count before the add, so ids follow creation order: Lantern 0,
        // Statue 1, Chest 2, Crate 3, Ghoul 4.
        CustomObject obj = new CustomObject(customObjects.Count, name, slot, translation);
        obj.savePathName = name;
        obj.toggle = true;
        customObjects.Add(obj);
        return obj;
    }

    /// <summary>
    /// A blank object under the inactive prefabs parent, which keeps it out of the scene's searches
    /// until it is copied.
    /// </summary>
    GameObject Prefab(string name)
    {
        GameObject prefab = new GameObject(name);
        prefab.transform.parent = prefabs;
        return prefab;
    }

    /// <summary>Furniture with an item spawn point inside.</summary>
    static GameObject SpawnPoint(GameObject furniture, SpawnType type)
    {
        GameObject point = new GameObject("SpawnPoint");
        point.transform.parent = furniture.transform;
        // A trigger at the furniture's origin, so Move delivers OnTriggerEnter to the ItemManager
        // when the player comes within a tile of the furniture.
        point.AddComponent<Collider>().isTrigger = true;
        point.AddComponent<ItemManager>().type = type;
        return furniture;
    }

    public void Step(int frames = 1)
    {
        // frame advances together with i, so Step(3) from frame 10 leaves it at 13, and Step(0)
        // plays nothing.
        for (int i = 0; i < frames; i++, frame++)
        { Engine.Step(FrameTime); }
    }

    /// <summary>
    /// Moves the player by tiles and levels, then plays a frame. As Unity's physics would, the
    /// trigger colliders that the player comes within a tile of get OnTriggerEnter, and those he
    /// leaves OnTriggerExit.
    /// </summary>
    public void Move(int east, int north, int up)
    {
        // A tile is 3 units along x (east) or z (north), and a level is 5 units along y. For
        // example, Move(1, 0, -1) from (0, 0, 0) ends at (3, -5, 0).
        player.transform.position += new Vector3(east * 3, up * 5, north * 3);
        Collider own = player.GetComponent<Collider>();
        // Only triggers on active objects that are strictly under 3 units away count. One on the
        // player's new tile, at distance 0, counts; one a whole tile off, at exactly 3, does not.
        HashSet<Collider> near = UnityEngine.Object.FindObjectsOfType<Collider>().Where(c => c.isTrigger && Vector3.Distance(c.transform.position, player.transform.position) < 3f).ToHashSet();
        foreach (Collider c in near.Except(touching))
        { c.gameObject.SendMessage("OnTriggerEnter", own); }
        // Object's bool conversion is false for a destroyed collider, so a collider destroyed
        // since the last move gets no OnTriggerExit.
        foreach (Collider c in touching.Except(near).Where(c => c))
        { c.gameObject.SendMessage("OnTriggerExit", own); }
        // The whole set is replaced, so a trigger that stays near gets no second OnTriggerEnter.
        touching = near;
        // The frame is played after the messages, so the changes their handlers make show in the
        // next Screen.
        Step();
    }

    /// <summary>One character a tile, north up: the legend is TileChars, in TileType order.</summary>
    public string MapText(int level)
    {
        StringBuilder text = new StringBuilder();
        // Rows run from the highest j down, so north prints at the top, and i runs west to east
        // along each row. A 40-tile map gives 40 lines of 40 characters.
        for (int j = generator.m.mapsize - 1; j >= 0; j--)
        {
            for (int i = 0; i < generator.m.mapsize; i++)
            { text.Append(TileChars[generator.m.map[level, i, j]]); }
            text.AppendLine();
        }
        return text.ToString();
    }

    /// <summary>The frame, the HUD, the active nodes and the minimap: @ player, = stairs, r rooms, . walkable.</summary>
    public string Screen()
    {
        StringBuilder text = new StringBuilder();
        // Counts nodes whose own active flag is set, whatever the state of their parents.
        int active = generator.nodes.Cast<GameObject>().Count(n => n.activeSelf);
        string[] hud = { "KeyCount", "CoinCount", "OilCount" };
        // The three HUD texts follow the frame number in key, coin, oil order, then comes the
        // active node count.
        text.AppendLine($"frame {frame} | " + string.Join(" | ", hud.Select(h => GameObject.Find(h).GetComponent<TextMesh>().text)) + $" | active nodes {active}");
        // When the minimap's texture is not a Texture2D, a null texture included, the screen is
        // just the header line.
        if (minimap.GetComponent<MeshRenderer>().material.mainTexture is Texture2D texture)
        {
            // Row y = height - 1 prints first, so the top of the texture is at the top of the
            // text.
            for (int y = texture.height - 1; y >= 0; y--)
            {
                for (int x = 0; x < texture.width; x++)
                { text.Append(Pixel(texture.GetPixel(x, y))); }
                text.AppendLine();
            }
        }
        return text.ToString();
    }

    static char Pixel(Color c)
    {
        // Transparent pixels print blank whatever their colour. Otherwise the colour must equal
        // red, blue or gray exactly, field by field, and every other colour prints '.'.
        return c.a == 0 ? ' ' : c.Equals(Color.red) ? '@' : c.Equals(Color.blue) ? '=' : c.Equals(Color.gray) ? 'r' : '.';
    }
}
