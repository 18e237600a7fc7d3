using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class DungeonGenerator : MonoBehaviour
{
    [Header("Pooling Origin ( Player )")]
    public GameObject player;

    [Space(5), Header("Object Slots")]
    public GameObject floor;
    public GameObject ceiling;
    public GameObject solidwall;
    public GameObject door;
    public GameObject drawer;
    public GameObject sdrawer;
    public GameObject barrel;
    public GameObject barrelbunch;
    public GameObject table;
    public GameObject cell;
    public GameObject cell2;
    public GameObject torch;
    public GameObject paint1;
    public GameObject paint2;
    public GameObject stairs;
    public GameObject firepit;
    public GameObject emptyObject;

    [Header("Spawn Items")]
    public GameObject key;

    [Header("Spawn Items")]
    public GameObject coin;

    [Header("Spawn Items")]
    public GameObject bottle;

    [Header("Spawn Items")]
    public GameObject candle;

    public bool addEntrances;
    public bool addDrawer;
    public bool addSmallDrawer;
    public bool addBarrel;
    public bool addBarrelBunch;
    public bool addTable;
    public bool addCell;
    public bool addCell2;
    public bool addTorch;
    public bool addPaint;
    public bool addPaint2;
    public bool addStairs;
    public bool addFirepit;

    [Space(5), Header("Custom Objects")]
    [Header("Use Custom Editor by importing the Dependencies package")]
    public CustomObjectListContainer customObjectContainer;

    public Map m;
    private ArrayList otoRemove = new ArrayList();
    private ArrayList itoRemove = new ArrayList();
    public ArrayList activeitems = new ArrayList();
    public ArrayList inactiveitems = new ArrayList();

    public bool useSavedMap;
    public string currentMapPath;

    [SerializeField]
    private Quaternion lookrotation;

    [SerializeField]
    private Vector3 direction;

    public GameObject[,,] nodes;
    private Vector3 nodeSize = new Vector3(3, 3, 3);
    private float floorHeight = 1;

    [SerializeField]
    private Vector3 setposition;

    [Header("Map Settings")]
    [Space(5)]
    public int seed;

    public int itemSeed;

    [Range(10, 1000)]
    public int mapsize;

    public bool randomSeedMode;
    [HideInInspector]
    public bool firstStart = true;

    [SerializeField]
    public GameObject GlobalNavmap;

    bool[,] loadmap;
    bool[,] unloadmap;

    public string keypath = "itemkey";
    public string coinpath = "itemcoin";
    public string oilpath = "itemoil";
    public string candlepath = "itemcandle";
    public string basepath = "PDTFiles/Required Objects/";
    [Space(5), Header("Object Toggles")]
    public bool addFloor = true;
    public bool addCeiling = true;
    public bool addWall = true;

    [Space(5), Header("Object Translations")]
    public Vector3 floorTranslation = new Vector3(0, -2, 0);

    public Vector3 ceilingTranslation = new Vector3(0, 2, 0);
    public Vector3 wallTranslation = new Vector3(0, 0, 0);
    public Vector3 entranceTranslation = new Vector3(0, -2, 0);
    public Vector3 stairsTranslation = new Vector3(0, 1, 0);
    public Vector4 torchTranslation = new Vector4(0, 0.2f, 0, 1.52f);
    public Vector4 drawerTranslation = new Vector4(0, -0.5f, 0, 1.2f);
    public Vector4 smallDrawerTranslation = new Vector4(0, -1.5f, 0, 1.2f);
    public Vector4 barrelTranslation = new Vector4(0, -1.5f, 0, 1f);
    public Vector4 barrelBunchTranslation = new Vector4(0, -1.5f, 0, 1f);
    public Vector4 paintTranslation = new Vector4(0, 0.2f, 0, -1.5f);
    public Vector3 tableTranslation = new Vector3(0, 0, 0);
    public Vector4 cellTranslation = new Vector4(0, 0, 0, 1.2f);
    public Vector3 firepitTranslation = new Vector3(0, -1.4f, 0);

    [Range(1, 5)]
    public int roomsize = 2;

    [Range(1, 5)]
    public int roomrand = 2;

    [Range(1, 10)]
    public int maxFloors = 1;

    [Header("Advanced Map Settings")]
    [Space(5), Range(0, 2)]
    public float corridorBranching = 1f;
    [Space(5), Range(0, 2)]
    public float corridorEnding = 1f;
    [Space(5), Range(0, 2)]
    public float staircaseChance = 1f;
    [Space(5), Range(0, 2)]
    public float roomChance = 1f;

    [Header("Performance Settings")]
    [Space(5), Range(2, 50)]
    public int bufferSize = 5;

    public int PoolingSmoothingIterations = 30;
    static System.Random rand;
    GameObject[,] activeNodes;
    int px = 0;
    int py = 0;
    bool usingCustomObjects = false;
    string editorMapPath;
    protected int poolIterations;
    bool lowPriority = false;
    public bool buildmode = false;
    public List<Vector3> spawns;
    public List<GameObject> spawnedMobs;
    DungeonGenerator() { }

    //Initiation Methods
    void OnEnable()
    {
    }

    /// <summary>
    /// The order here matters. Translations are scaled before Generate places anything.
    /// PriorityChecking runs on the nodes that Generate built. Mobs are spawned only after
    /// UnlinkNavmapAndMobs has collected them during generation. The first pooling pass then
    /// activates the area around the player, who has already been placed by Generate.
    /// </summary>
    void Start()
    {
        emptyObject = new GameObject("emptyobject");
        customObjectContainer = Resources.Load("PDTFiles/Saved Data/CustomObjects", typeof(CustomObjectListContainer)) as CustomObjectListContainer;
        // A missing asset is logged, and the dungeon is built with no custom objects.
        if (customObjectContainer == null)
        {
            Debug.Log("Custom Objects File Corrupt or Missing - Open the Toolkit GUI to create a new Save File");
            customObjectContainer = ScriptableObject.CreateInstance<CustomObjectListContainer>();
            customObjectContainer.list.customObjects = new CustomObject[0];
        }
        spawns = new List<Vector3>();
        spawnedMobs = new List<GameObject>(100);
        for (int i = 0; i < customObjectContainer.list.customObjects.Length; i++)
        {
            CustomObject o = customObjectContainer.list.customObjects[i];
            // When a prefab name is stored, the slot is resolved by name in the scene. The name is
            // then rewritten from the slot, when one was found.
            if (!string.IsNullOrEmpty(o.prefabName))
            {
                o.slot = GameObject.Find(o.prefabName);
            }
            if (o.slot != null)
            { o.prefabName = o.slot.name; }
        }
        if (randomSeedMode)
        {
            // The seed set here is also used by Generate to construct the map, which keeps map
            // layout and decoration tied to the same tick value.
            seed = Environment.TickCount;
        }
        rand = new System.Random(seed);
        // The array is sized one larger than the buffer in each axis.
        activeNodes = new GameObject[bufferSize + 1, bufferSize + 1];
        scaleTranslations();
        Generate();
        // This must be allocated before PositionPooling, which writes to it, and after Generate,
        // which takes the size of a saved map.
        unloadmap = new bool[mapsize, mapsize];
        PriorityChecking();
        spawnMobs();
        PositionPooling(bufferSize, false);
    }

    //Translation Methods
    private void initTranslations()
    {
        floorTranslation = new Vector3(0, -2, 0);
        ceilingTranslation = new Vector3(0, 2, 0);
        wallTranslation = new Vector3(0, 0, 0);
        entranceTranslation = new Vector3(0, -2, 0);
        stairsTranslation = new Vector3(0, 1, 0);
        torchTranslation = new Vector4(0, 0.2f, 0, 1.52f);
        drawerTranslation = new Vector4(0, -0.5f, 0, 1.2f);
        smallDrawerTranslation = new Vector4(0, -1.5f, 0, 1.2f);
        barrelTranslation = new Vector4(0, -1.5f, 0, 1f);
        barrelBunchTranslation = new Vector4(0, -1.5f, 0, 1f);
        paintTranslation = new Vector4(0, 0.2f, 0, -1.5f);
        tableTranslation = new Vector3(0, 0, 0);
        cellTranslation = new Vector4(0, 0, 0, 1.2f);
        firepitTranslation = new Vector3(0, -1.4f, 0);
    }

    /// <summary>
    /// Rescales every offset by the wall prefab's scale divided by 3, because the offsets are
    /// authored for a wall of scale 3. For a wall of scale 6, the floor offset (0, -2, 0) becomes
    /// (0, -4, 0). In the Vector4 offsets, the w component multiplies by 1, so the wall-facing
    /// distance keeps its authored value. Call this only once, since each call compounds the
    /// scaling.
    /// </summary>
    private void scaleTranslations()
    {
        Vector3 Scale3 = new Vector3(solidwall.transform.localScale.x / 3, solidwall.transform.localScale.y / 3, solidwall.transform.localScale.z / 3);
        Vector4 Scale4 = new Vector4(solidwall.transform.localScale.x / 3, solidwall.transform.localScale.y / 3, solidwall.transform.localScale.z / 3, 1);

        floorTranslation.Scale(Scale3);
        ceilingTranslation.Scale(Scale3);
        wallTranslation.Scale(Scale3);
        entranceTranslation.Scale(Scale3);
        stairsTranslation.Scale(Scale3);
        torchTranslation.Scale(Scale4);
        drawerTranslation.Scale(Scale4);
        smallDrawerTranslation.Scale(Scale4);
        barrelTranslation.Scale(Scale4);
        barrelBunchTranslation.Scale(Scale4);
        paintTranslation.Scale(Scale4);
        // tableTranslation is a Vector3, so the Vector4 is implicitly narrowed to its x, y and z
        // components.
        tableTranslation.Scale(Scale4);
        cellTranslation.Scale(Scale4);
        firepitTranslation.Scale(Scale3);
    }

    //Unity Methods
    private void Update()
    {
        PositionPooling(bufferSize, false);
        PositionUnpooling();
    }

    //Pooling Solution
    private void PositionUnpooling()
    {
        try
        {
            for (int i = 1; i < mapsize - 1; i++)
            {
                for (int j = 1; j < mapsize - 1; j++)
                {
                    if (unloadmap[i, j])
                    {
                        for (int l = 0; l < m.levels; l++)
                        {
                            if (nodes[l, i, j].activeInHierarchy)
                            {
                                if (unloadmap[i, j])
                                {
                                    nodes[l, i, j].SetActive(false);
                                }
                            }
                        }
                        unloadmap[i, j] = false;
                    }
                }
            }
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Activates every node on every level inside a square window around the player. Any column not
    /// visited is left flagged in unloadmap, and PositionUnpooling then deactivates it. Update
    /// calls this first and PositionUnpooling second, and that order matters: reversed, the flags
    /// would be read before they were set.
    /// </summary>
    private void PositionPooling(int buffer, bool smooth)
    {
        initUnloadMaps();
        // Converts a world position into a tile index, where tiles are 3 units wide. The +1.5
        // shifts the value by half a tile before flooring. For x = 4.4, 4.4 / 3 + 1.5 = 2.97,
        // which floors to 2.
        px = (int)Mathf.Floor((player.transform.position.x / 3f) + 1.5f);
        py = (int)Mathf.Floor((player.transform.position.z / 3f) + 1.5f);
        // The window runs from -buffer up to buffer - 1, so it is 2 * buffer tiles wide and sits
        // one tile off centre.
        for (int ii = -buffer; ii < buffer; ii++)
        {
            for (int jj = -buffer; jj < buffer; jj++)
            {
                for (int l = 0; l < m.levels; l++)
                {
                    try
                    {
                        // The map is centred on the world origin, so half the map size is added to
                        // turn the player's tile coordinate into an array index. With mapsize 100
                        // and the player at tile 0, the window covers indices 50 - buffer up to 50
                        // + buffer - 1.
                        int i = px + ii + mapsize / 2;
                        int j = py + jj + mapsize / 2;
                        // Skipped only when every part of this condition holds at once;
                        // out-of-range indices instead throw below and are swallowed by the catch,
                        // which is what keeps the window safe at the map edges.
                        if (i < 0 && i >= mapsize * 2 && j < 0 && j >= mapsize * 2)
                        { continue; }
                        // Clearing the flag here marks the column as wanted for this frame, which
                        // stops PositionUnpooling from switching it off.
                        unloadmap[i, j] = false;
                        if (i >= 0 && i < mapsize && j >= 0 && j < mapsize && (!nodes[l, i, j].activeInHierarchy))
                        {
                            nodes[l, i, j].SetActive(true);
                            poolIterations++;
                        }
                    }
                    catch (Exception) { }
                }
                // In smooth mode, activation stops once poolIterations reaches the limit. The
                // counter is never reset in the code shown, so once the limit is reached every
                // later smooth call returns after its first row.
                if (smooth)
                {
                    if (poolIterations >= PoolingSmoothingIterations)
                    { return; }
                }
            }
        }
    }

    /// <summary>
    /// Resets every column to "unload". PositionPooling then clears the flag for the columns inside
    /// the player window.
    /// </summary>
    private void initUnloadMaps() //Anything not pooled this go will be deactivated in Update, initiated here for readability
    {
        for (int i = 0; i < mapsize; i++)
        {
            for (int j = 0; j < mapsize; j++)
            {
                unloadmap[i, j] = true;
            }
        }
    }

    /// <summary>
    /// Returns the world-space centre of tile (i, j) on level l. X and Z are offset by half the map
    /// so that the grid is centred on the origin. Levels stack downward, starting from the middle
    /// level. With nodeSize 3 and floorHeight 1, each level is 3 + 2 = 5 units apart. For example,
    /// with 3 levels, level 0 sits at y = 2 + (1 - 0) * 5 = 7 and level 2 sits at y = 2 + (1 - 2) *
    /// 5 = -3.
    /// </summary>
    private Vector3 getNodeCenter(int i, int j, int l)
    {
        return new Vector3
            (
            i * nodeSize.x - m.mapsize / 2 * nodeSize.x,
            floorHeight * 2 + (m.levels / 2 - l) * (nodeSize.y + (floorHeight * 2)),
            j * nodeSize.z - m.mapsize / 2 * nodeSize.z
            );
    }

    //Map Generation
    private void Generate()
    {
        if (!useSavedMap)
        {
            m = new Map(mapsize, seed, maxFloors, corridorEnding, corridorBranching, staircaseChance, roomChance);
            m.generateMap(roomrand, roomsize);
        }
        else if (!string.IsNullOrEmpty(this.currentMapPath))
        {
            // Outside the editor, the map is always read from the archived Level resource that
            // ArchiveMapForBuild writes. The path only has to be non-empty.
            if (!Application.isEditor)
            {
                editorMapPath = currentMapPath;
                TextAsset mapInfo = (TextAsset)Resources.Load("PDTFiles/Saved Data/Level");
                string data = mapInfo.text;
                m = new Map();
                m.loadMapFromString(data);
                Debug.Log("Map Loaded From Build Archive");
            }
            else
            {
                m = new Map();
                m.loadMap(currentMapPath);
            }
            // Fields are overwritten from the loaded map, so the arrays below and the pooling code
            // match its size. Start allocates unloadmap after this, from the loaded size.
            mapsize = m.mapsize;
            maxFloors = m.levels;
            seed = m.seed;
            // The generator is re-seeded from the saved seed, so a loaded map gets the same
            // decoration each time it is loaded.
            rand = new System.Random(seed);
        }
        nodes = new GameObject[m.levels, mapsize, mapsize];
        for (int i = 0; i < mapsize; i++)
        {
            for (int j = 0; j < mapsize; j++)
            {
                for (int l = 0; l < m.levels; l++)
                {
                    // This single roll in the range 0 to 199 decides several decorations at once
                    // through divisibility tests. For example, a roll of 99 meets % 9 and % 11, so its
                    // torch test fails while a firepit and painting 1 can still appear.
                    int roll = rand.Next(200);
                    short cT = TileType.VALUE_NOTLOADED;
                    short nT = TileType.VALUE_NOTLOADED;
                    short ulT = TileType.VALUE_NOTLOADED;
                    short nrT = TileType.VALUE_NOTLOADED;
                    short dlT = TileType.VALUE_NOTLOADED;
                    short drT = TileType.VALUE_NOTLOADED;
                    short uplT = TileType.VALUE_NOTLOADED;
                    short rT = TileType.VALUE_NOTLOADED;
                    short lT = TileType.VALUE_NOTLOADED;
                    short uT = TileType.VALUE_NOTLOADED;
                    short dT = TileType.VALUE_NOTLOADED;


                    nodes[l, i, j] = new GameObject();
                    nodes[l, i, j].name = "Node ( " + i + " , " + j + " )";
                    nodes[l, i, j].transform.parent = this.gameObject.transform;
                    nodes[l, i, j].SetActive(false);

                    // If reading the centre tile throws, a wall is placed and cT stays
                    // VALUE_NOTLOADED.
                    try { cT = m.map[l, i, j]; }
                    catch { newWall(i, j, l, nodes[l, i, j]); }
                    // Here the north neighbour alone keeps VALUE_NOTLOADED when out of range,
                    // rather than VALUE_EMPTY. Every map is padded past its top edge, so there it
                    // reads the padding.
                    try { nT = m.map[l, i, j + 1]; }
                    catch { }
                    try { nrT = m.map[l, i + 1, j + 1]; }
                    catch { nrT = TileType.VALUE_EMPTY; }
                    try { ulT = m.map[l, i - 1, j + 1]; }
                    catch { ulT = TileType.VALUE_EMPTY; }
                    try { dT = m.map[l, i, j - 1]; }
                    catch { dT = TileType.VALUE_EMPTY; }
                    try { drT = m.map[l, i + 1, j - 1]; }
                    catch { drT = TileType.VALUE_EMPTY; }
                    try { dlT = m.map[l, i - 1, j - 1]; }
                    catch { dlT = TileType.VALUE_EMPTY; }
                    try { lT = m.map[l, i - 1, j]; }
                    catch { lT = TileType.VALUE_EMPTY; }
                    try { rT = m.map[l, i + 1, j]; }
                    catch { rT = TileType.VALUE_EMPTY; }
                    // Despite their names, uT reads the next level index and uplT reads the
                    // previous one. Neither is used by the placement code below.
                    try { uT = m.map[l + 1, i, j]; }
                    catch { uT = TileType.VALUE_EMPTY; }
                    try { uplT = m.map[l - 1, i, j]; }
                    catch { uplT = TileType.VALUE_EMPTY; }

                    // Walls go only on empty tiles that touch at least one non-empty orthogonal
                    // neighbour, which keeps walls to the outer shell of the level.
                    if ((lT != TileType.VALUE_EMPTY || rT != TileType.VALUE_EMPTY || dT != TileType.VALUE_EMPTY || nT != TileType.VALUE_EMPTY) && cT == TileType.VALUE_EMPTY)
                    {
                        if (addWall)
                        {
                            newWall(i, j, l, nodes[l, i, j]);
                        }
                        // Torches appear on rolls divisible by 9 but not by 11: 23 of the 200
                        // values, 0 to 198 in steps of 9, minus 0, 99 and 198. A torch is placed
                        // facing each corridor neighbour, so one wall tile can get several.
                        if (roll % 9 == 0 && roll % 11 != 0 && addTorch)
                        {
                            if (lT == TileType.VALUE_CORRIDOR)
                            {
                                newTorch(i, j, l, nodes[l, i, j], -1, true);
                            }
                            if (rT == TileType.VALUE_CORRIDOR)
                            {
                                newTorch(i, j, l, nodes[l, i, j], 1, true);
                            }
                            if (nT == TileType.VALUE_CORRIDOR)
                            {
                                newTorch(i, j, l, nodes[l, i, j], 1, false);
                            }
                            if (dT == TileType.VALUE_CORRIDOR)
                            {
                                newTorch(i, j, l, nodes[l, i, j], -1, false);
                            }
                        }
                    }

                    // Ordinary walkable tiles get both a floor and a ceiling. Stairs down keep a
                    // floor but have no ceiling, and stairs up have only a ceiling, which leaves
                    // an opening between the two levels.
                    if (cT != TileType.VALUE_EMPTY && cT != TileType.VALUE_STAIRSUP && cT != TileType.VALUE_STAIRSDOWN)
                    {
                        if (addFloor)
                        {
                            newFloor(i, j, l, nodes[l, i, j], true);
                        }
                        if (addCeiling)
                        {
                            newFloor(i, j, l, nodes[l, i, j], false);
                        }
                    }
                    if (cT == TileType.VALUE_STAIRSDOWN)
                    {
                        if (addFloor)
                        {
                            newFloor(i, j, l, nodes[l, i, j], true);
                        }
                        if (addStairs)
                        {
                            newStairs(i, j, l, nodes[l, i, j]);
                        }
                    }
                    else if (cT == TileType.VALUE_STAIRSUP && addCeiling)
                    {
                        newFloor(i, j, l, nodes[l, i, j], false);
                    }
                    // The && binds only to the ENTRANCE2 test. Whether the door is actually built
                    // is still decided by the addEntrances check inside newEntrance and
                    // newEntrance2.
                    if (cT == TileType.VALUE_ENTRANCE || (cT == TileType.VALUE_ENTRANCE2) && addEntrances)
                    {
                        // A door is turned to match the corridor it sits in, judged by which pair
                        // of opposite neighbours is empty.
                        if (nT == TileType.VALUE_EMPTY && dT == TileType.VALUE_EMPTY && cT == TileType.VALUE_ENTRANCE)
                        {
                            newEntrance(i, j, l, nodes[l, i, j], true);
                        }
                        else if (lT == TileType.VALUE_EMPTY && rT == TileType.VALUE_EMPTY && cT == TileType.VALUE_ENTRANCE)
                        {
                            newEntrance(i, j, l, nodes[l, i, j], false);
                        }

                        if (nT == TileType.VALUE_EMPTY && dT == TileType.VALUE_EMPTY && cT == TileType.VALUE_ENTRANCE2)
                        {
                            newEntrance2(i, j, l, nodes[l, i, j], true);
                        }
                        else if (lT == TileType.VALUE_EMPTY && rT == TileType.VALUE_EMPTY && cT == TileType.VALUE_ENTRANCE2)
                        {
                            newEntrance2(i, j, l, nodes[l, i, j], false);
                        }
                    }
                    if (cT == TileType.VALUE_ROOM || cT == TileType.VALUE_ROOM2)
                    {
                        // A firepit needs all four orthogonal neighbours to be non-empty, so it
                        // only appears away from room edges.
                        if (roll % 11 == 0 && addFirepit)
                        {
                            if (nT != TileType.VALUE_EMPTY && rT != TileType.VALUE_EMPTY && lT != TileType.VALUE_EMPTY && dT != TileType.VALUE_EMPTY)
                            {
                                newFirepit(i, j, l, nodes[l, i, j]);
                            }
                        }
                        // Rolls divisible by 6 go to drawers. The barrel branches exclude
                        // multiples of 6 themselves as well. Furniture is pushed against the first
                        // empty side found, checked in the order north, south, west, east.
                        if (roll % 6 == 0 && (addDrawer || addSmallDrawer))
                        {
                            if (addDrawer && roll % 4 == 0)
                            {
                                if (nT == TileType.VALUE_EMPTY)
                                {
                                    newDrawer(i, j, l, nodes[l, i, j], 1, false);
                                }
                                else if (dT == TileType.VALUE_EMPTY)
                                {
                                    newDrawer(i, j, l, nodes[l, i, j], -1, false);
                                }
                                else if (lT == TileType.VALUE_EMPTY)
                                {
                                    newDrawer(i, j, l, nodes[l, i, j], 1, true);
                                }
                                else if (rT == TileType.VALUE_EMPTY)
                                {
                                    newDrawer(i, j, l, nodes[l, i, j], -1, true);
                                }
                            }
                            else if (addSmallDrawer)
                            {
                                if (nT == TileType.VALUE_EMPTY)
                                {
                                    newSmallDrawer(i, j, l, nodes[l, i, j], 1, false);
                                }
                                else if (dT == TileType.VALUE_EMPTY)
                                {
                                    newSmallDrawer(i, j, l, nodes[l, i, j], -1, false);
                                }
                                else if (lT == TileType.VALUE_EMPTY)
                                {
                                    newSmallDrawer(i, j, l, nodes[l, i, j], 1, true);
                                }
                                else if (rT == TileType.VALUE_EMPTY)
                                {
                                    newSmallDrawer(i, j, l, nodes[l, i, j], -1, true);
                                }
                            }
                        }
                        else if (addBarrel && roll % 7 == 0 && roll % 6 != 0)
                        {
                            if (nT == TileType.VALUE_EMPTY)
                            {
                                newBarrel(i, j, l, nodes[l, i, j], 1, false);
                            }
                            else if (dT == TileType.VALUE_EMPTY)
                            {
                                newBarrel(i, j, l, nodes[l, i, j], -1, false);
                            }
                            else if (lT == TileType.VALUE_EMPTY)
                            {
                                newBarrel(i, j, l, nodes[l, i, j], 1, true);
                            }
                            else if (rT == TileType.VALUE_EMPTY)
                            {
                                newBarrel(i, j, l, nodes[l, i, j], -1, true);
                            }
                        }
                        else if (addBarrelBunch && roll % 8 == 0 && roll % 6 != 0)
                        {
                            if (nT == TileType.VALUE_EMPTY)
                            {
                                newBarrelBunch(i, j, l, nodes[l, i, j], 1, false);
                            }
                            else if (dT == TileType.VALUE_EMPTY)
                            {
                                newBarrelBunch(i, j, l, nodes[l, i, j], -1, false);
                            }
                            else if (lT == TileType.VALUE_EMPTY)
                            {
                                newBarrelBunch(i, j, l, nodes[l, i, j], 1, true);
                            }
                            else if (rT == TileType.VALUE_EMPTY)
                            {
                                newBarrelBunch(i, j, l, nodes[l, i, j], -1, true);
                            }
                        }
                        // Paintings do not check addPaint here; newPainting1 and newPainting2
                        // return null when they are turned off. A roll that is divisible by both
                        // 11 and 12 picks painting 1.
                        if (roll % 11 == 0)
                        {
                            if (nT == TileType.VALUE_EMPTY)
                            {
                                newPainting1(i, j, l, nodes[l, i, j], 1, false);
                            }
                            else if (dT == TileType.VALUE_EMPTY)
                            {
                                newPainting1(i, j, l, nodes[l, i, j], -1, false);
                            }
                            else if (lT == TileType.VALUE_EMPTY)
                            {
                                newPainting1(i, j, l, nodes[l, i, j], 1, true);
                            }
                            else if (rT == TileType.VALUE_EMPTY)
                            {
                                newPainting1(i, j, l, nodes[l, i, j], -1, true);
                            }
                        }
                        else if (roll % 12 == 0)
                        {
                            if (nT == TileType.VALUE_EMPTY)
                            {
                                newPainting2(i, j, l, nodes[l, i, j], 1, false);
                            }
                            else if (dT == TileType.VALUE_EMPTY)
                            {
                                newPainting2(i, j, l, nodes[l, i, j], -1, false);
                            }
                            else if (lT == TileType.VALUE_EMPTY)
                            {
                                newPainting2(i, j, l, nodes[l, i, j], 1, true);
                            }
                            else if (rT == TileType.VALUE_EMPTY)
                            {
                                newPainting2(i, j, l, nodes[l, i, j], -1, true);
                            }
                        }

                        // A cell is placed for each dead-end direction, meaning a tile with three
                        // empty neighbours. Its roll decides which of the two cell prefabs is
                        // used.
                        if (addCell || addCell2)
                        {
                            if (dT == TileType.VALUE_EMPTY && lT == TileType.VALUE_EMPTY && rT == TileType.VALUE_EMPTY)
                            {
                                newCell(i, j, l, nodes[l, i, j], -1, false, roll);
                            }
                            if (nT == TileType.VALUE_EMPTY && lT == TileType.VALUE_EMPTY && rT == TileType.VALUE_EMPTY)
                            {
                                newCell(i, j, l, nodes[l, i, j], 1, false, roll);
                            }
                            if (nT == TileType.VALUE_EMPTY && dT == TileType.VALUE_EMPTY && rT == TileType.VALUE_EMPTY)
                            {
                                newCell(i, j, l, nodes[l, i, j], -1, true, roll);
                            }
                            if (nT == TileType.VALUE_EMPTY && dT == TileType.VALUE_EMPTY && lT == TileType.VALUE_EMPTY)
                            {
                                newCell(i, j, l, nodes[l, i, j], 1, true, roll);
                            }
                        }
                    }
                    #region CustomObjectGeneration

                    // Every custom object draws its own roll before its toggle is checked, so
                    // adding a disabled object still shifts every roll that follows.
                    foreach (CustomObject obj in customObjectContainer.list.customObjects)
                    {
                        roll = rand.Next(200);
                        if (!obj.toggle)
                        { continue; }
                        // With useChance set, genChance is read as a fraction of the roll, which
                        // runs from 0 to 199.
                        if (roll > (int)(200 * obj.genChance) && obj.useChance)
                        { continue; }
                        bool result = false;
                        int dir = 0;
                        bool horizontal = false;
                        bool requirementsChanged = false;
                        OrientationEnum checkedDirection = OrientationEnum.Automatic;
                        // Keeps a copy of the requirements as they were authored. The directional
                        // variants below overwrite obj.genRequirements, and this copy is used to
                        // restore them.
                        NeighborRequirements temppresetstorage = (NeighborRequirements)obj.genRequirements.Clone();
                        // Only when some direction other than north has a preset can a failed
                        // check move on to another direction instead of giving up.
                        bool multipleAllowed = obj.genRequirements.SouthboundPreset != NeighborRequirementPreset.NoRequirements || obj.genRequirements.EastboundPreset != NeighborRequirementPreset.NoRequirements || obj.genRequirements.WestboundPreset != NeighborRequirementPreset.NoRequirements;
                        bool north = false;
                        bool south = false;
                        bool east = false;
                        bool west = false;
                        bool useFixedOrientation = obj.orientation != OrientationEnum.Automatic;


                        if (obj.genRequirements.NorthboundPreset == NeighborRequirementPreset.NoRequirements)
                        {
                            result = true;
                        }
                        else
                        {
                            north = true;
                        }

                        south = obj.genRequirements.SouthboundPreset != NeighborRequirementPreset.NoRequirements;
                        east = obj.genRequirements.EastboundPreset != NeighborRequirementPreset.NoRequirements;
                        west = obj.genRequirements.WestboundPreset != NeighborRequirementPreset.NoRequirements;

                    // Checks the nine neighbour requirements in a fixed order. When a requirement
                    // fails, the object either gives up on this direction or moves to the next
                    // one. result ends true only if the last requirement checked matched.
                    checkNorth:
                        if (!result && north)
                        {
                            checkedDirection = OrientationEnum.Northbound;
                            result = isTileMatching(obj.genRequirements.northeast, nrT);
                            if (!result && obj.genRequirements.northeast != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { north = false; goto checkNorth; } else goto place; }
                            result = isTileMatching(obj.genRequirements.north, nT);
                            if (!result && obj.genRequirements.north != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { north = false; goto checkNorth; } else goto place; }
                            result = isTileMatching(obj.genRequirements.northwest, ulT);
                            if (!result && obj.genRequirements.northwest != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { north = false; goto checkNorth; } else goto place; }
                            result = isTileMatching(obj.genRequirements.east, rT);
                            if (!result && obj.genRequirements.east != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { north = false; goto checkNorth; } else goto place; }
                            result = isTileMatching(obj.genRequirements.center, cT);
                            if (!result && obj.genRequirements.center != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { north = false; goto checkNorth; } else goto place; }
                            result = isTileMatching(obj.genRequirements.west, lT);
                            if (!result && obj.genRequirements.west != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { north = false; goto checkNorth; } else goto place; }
                            result = isTileMatching(obj.genRequirements.southeast, drT);
                            if (!result && obj.genRequirements.southeast != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { north = false; goto checkNorth; } else goto place; }
                            result = isTileMatching(obj.genRequirements.south, dT);
                            if (!result && obj.genRequirements.south != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { north = false; goto checkNorth; } else goto place; }
                            result = isTileMatching(obj.genRequirements.southwest, dlT);
                            if (!result && obj.genRequirements.southwest != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { north = false; goto checkNorth; } else goto place; }
                        }
                        // With automatic orientation, a north match faces the object with dir -1
                        // along the z axis.
                        if (result && !useFixedOrientation)
                        {
                            horizontal = false;
                            dir = -1;
                            goto place;
                        }
                        else if (result || !obj.autoDirectional)
                        { goto place; }

                    checkSouth:
                        checkedDirection = OrientationEnum.Southbound;
                        if (!result && south)
                        {
                            requirementsChanged = true;
                            // A named preset replaces the requirements in place. The automatic
                            // variant starts again from the saved copy so that the variant
                            // transforms are not applied twice.
                            if (obj.genRequirements.SouthboundPreset != NeighborRequirementPreset.AutomaticSouthbound)
                                obj.genRequirements.initPreset(obj.genRequirements.SouthboundPreset);
                            else
                            { obj.genRequirements = (NeighborRequirements)temppresetstorage.Clone();
                                obj.genRequirements.initSouthboundVariant(); }
                            result = isTileMatching(obj.genRequirements.northeast, nrT);
                            if (!result && obj.genRequirements.northeast != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { south = false; goto checkSouth; } else goto place; }
                            result = isTileMatching(obj.genRequirements.north, nT);
                            if (!result && obj.genRequirements.north != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { south = false; goto checkSouth; } else goto place; }
                            result = isTileMatching(obj.genRequirements.northwest, ulT);
                            if (!result && obj.genRequirements.northwest != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { south = false; goto checkSouth; } else goto place; }
                            result = isTileMatching(obj.genRequirements.east, rT);
                            if (!result && obj.genRequirements.east != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { south = false; goto checkSouth; } else goto place; }
                            result = isTileMatching(obj.genRequirements.center, cT);
                            if (!result && obj.genRequirements.center != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { south = false; goto checkSouth; } else goto place; }
                            result = isTileMatching(obj.genRequirements.west, lT);
                            if (!result && obj.genRequirements.west != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { south = false; goto checkSouth; } else goto place; }
                            result = isTileMatching(obj.genRequirements.southeast, drT);
                            if (!result && obj.genRequirements.southeast != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { south = false; goto checkSouth; } else goto place; }
                            result = isTileMatching(obj.genRequirements.south, dT);
                            if (!result && obj.genRequirements.south != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { south = false; goto checkSouth; } else goto place; }
                            result = isTileMatching(obj.genRequirements.southwest, dlT);
                            if (!result && obj.genRequirements.southwest != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { south = false; goto checkSouth; } else goto place; }
                        }
                        if (result && !useFixedOrientation)
                        {
                            horizontal = false;
                            dir = 1;
                            goto place;
                        }
                        else if (result) goto place;

                    checkEast:
                        checkedDirection = OrientationEnum.Eastbound;
                        if (!result && east)
                        {
                            requirementsChanged = true;
                            if (obj.genRequirements.EastboundPreset != NeighborRequirementPreset.AutomaticEastbound)
                                obj.genRequirements.initPreset(obj.genRequirements.EastboundPreset);
                            else
                            { obj.genRequirements = (NeighborRequirements)temppresetstorage.Clone();
                                obj.genRequirements.initEastboundVariant(); }
                            result = isTileMatching(obj.genRequirements.northeast, nrT);
                            if (!result && obj.genRequirements.northeast != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { east = false; goto checkEast; } else goto place; }
                            result = isTileMatching(obj.genRequirements.north, nT);
                            if (!result && obj.genRequirements.north != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { east = false; goto checkEast; } else goto place; }
                            result = isTileMatching(obj.genRequirements.northwest, ulT);
                            if (!result && obj.genRequirements.northwest != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { east = false; goto checkEast; } else goto place; }
                            result = isTileMatching(obj.genRequirements.east, rT);
                            if (!result && obj.genRequirements.east != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { east = false; goto checkEast; } else goto place; }
                            result = isTileMatching(obj.genRequirements.center, cT);
                            if (!result && obj.genRequirements.center != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { east = false; goto checkEast; } else goto place; }
                            result = isTileMatching(obj.genRequirements.west, lT);
                            if (!result && obj.genRequirements.west != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { east = false; goto checkEast; } else goto place; }
                            result = isTileMatching(obj.genRequirements.southeast, drT);
                            if (!result && obj.genRequirements.southeast != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { east = false; goto checkEast; } else goto place; }
                            result = isTileMatching(obj.genRequirements.south, dT);
                            if (!result && obj.genRequirements.south != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { east = false; goto checkEast; } else goto place; }
                            result = isTileMatching(obj.genRequirements.southwest, dlT);
                            if (!result && obj.genRequirements.southwest != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { east = false; goto checkEast; } else goto place; }
                        }
                        if (result && !useFixedOrientation)
                        {
                            horizontal = true;
                            dir = 1;
                            goto place;
                        }
                        else if (result)
                        { goto place; }

                    checkWest:
                        checkedDirection = OrientationEnum.Westbound;
                        if (!result && west)
                        {
                            requirementsChanged = true;
                            if (obj.genRequirements.WestboundPreset != NeighborRequirementPreset.AutomaticWestbound)
                                obj.genRequirements.initPreset(obj.genRequirements.WestboundPreset);
                            else
                            { obj.genRequirements = (NeighborRequirements)temppresetstorage.Clone();
                                obj.genRequirements.initWestboundVariant(); }
                            result = isTileMatching(obj.genRequirements.northeast, nrT);
                            if (!result && obj.genRequirements.northeast != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { west = false; goto checkWest; } else goto place; }
                            result = isTileMatching(obj.genRequirements.north, nT);
                            if (!result && obj.genRequirements.north != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { west = false; goto checkWest; } else goto place; }
                            result = isTileMatching(obj.genRequirements.northwest, ulT);
                            if (!result && obj.genRequirements.northwest != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { west = false; goto checkWest; } else goto place; }
                            result = isTileMatching(obj.genRequirements.east, rT);
                            if (!result && obj.genRequirements.east != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { west = false; goto checkWest; } else goto place; }
                            result = isTileMatching(obj.genRequirements.center, cT);
                            if (!result && obj.genRequirements.center != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { west = false; goto checkWest; } else goto place; }
                            result = isTileMatching(obj.genRequirements.west, lT);
                            if (!result && obj.genRequirements.west != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { west = false; goto checkWest; } else goto place; }
                            result = isTileMatching(obj.genRequirements.southeast, drT);
                            if (!result && obj.genRequirements.southeast != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { west = false; goto checkWest; } else goto place; }
                            result = isTileMatching(obj.genRequirements.south, dT);
                            if (!result && obj.genRequirements.south != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { west = false; goto checkWest; } else goto place; }
                            result = isTileMatching(obj.genRequirements.southwest, dlT);
                            if (!result && obj.genRequirements.southwest != NeighborRequirements.NOREQUIREMENT)
                            { if (multipleAllowed)
                                { west = false; goto checkWest; } else goto place; }
                        }
                        if (result && !useFixedOrientation)
                        {
                            horizontal = true;
                            dir = -1;
                        }

                    // A fixed orientation overrides any direction set by the checks, using the
                    // same mapping as the automatic case.
                    place:
                        if (useFixedOrientation)
                        {
                            switch (obj.orientation)
                            {
                                case OrientationEnum.Northbound:
                                    dir = -1;
                                    horizontal = false;
                                    break;
                                case OrientationEnum.Southbound:
                                    dir = 1;
                                    horizontal = false;
                                    break;
                                case OrientationEnum.Westbound:
                                    dir = -1;
                                    horizontal = true;
                                    break;
                                case OrientationEnum.Eastbound:
                                    dir = 1;
                                    horizontal = true;
                                    break;
                            }
                        }
                        if (result)
                        {
                            newCustomObject(i, j, l, nodes[l, i, j], obj.id, dir, horizontal);
                        }
                        // In autoDirectional mode the object is tested in every direction in turn,
                        // north then south, east and west. It can be placed once for each
                        // direction that matches.
                        if (obj.autoDirectional)
                        {
                            switch (checkedDirection)
                            {
                                case OrientationEnum.Northbound:
                                    result = false;
                                    goto checkSouth;
                                case OrientationEnum.Southbound:
                                    result = false;
                                    goto checkEast;
                                case OrientationEnum.Eastbound:
                                    result = false;
                                    goto checkWest;
                                case OrientationEnum.Westbound:
                                    break;
                            }
                        }
                        // Any directional variant changed obj.genRequirements, so it is restored
                        // before the next tile. Without this, every later tile would be tested
                        // against the rotated rules.
                        if (requirementsChanged)
                        {
                            obj.genRequirements = (NeighborRequirements)temppresetstorage.Clone();
                        }
                    }
                    #endregion CustomObjectGeneration
                }
            }
        }
        findSpawns();
        spawnPlayer();
    }

    /// <summary>
    /// Resolves clashes between custom objects that share a node. When two objects list each other
    /// in their avoidance lists, the one with the higher globalPriority removes every copy of the
    /// other. The edge ring is skipped.
    /// </summary>
    public void PriorityChecking()
    {
        for (int i = 1; i < m.mapsize - 1; i++)
        {
            for (int j = 1; j < m.mapsize - 1; j++)
            {
                for (int l = 0; l < m.levels; l++)
                {
                    foreach (CustomObject obj in customObjectContainer.list.customObjects)
                    {
                        if (!obj.toggle)
                        { continue; }
                        if (nodes[l, i, j].transform.Find(obj.prefabName) == null)
                        { continue; }

                        if (obj.useAvoidanceList)
                        {
                            lowPriority = false;
                            foreach (CustomObject o in customObjectContainer.list.customObjects)
                            {
                                if (!o.toggle)
                                { continue; }
                                if (nodes[l, i, j].transform.Find(o.prefabName) == null)
                                { continue; }

                                if (obj.avoidanceList.Contains(o.name))
                                {
                                    if (obj.globalPriority > o.globalPriority)
                                    {
                                        if (nodes[l, i, j].transform.Find(o.prefabName) != null)
                                        {
                                            // Destroy is deferred until the end of the frame, so
                                            // childCount and the indices stay stable during this
                                            // loop.
                                            for (int it = 0; it < nodes[l, i, j].transform.childCount; it++)
                                            {
                                                if (nodes[l, i, j].transform.GetChild(it).gameObject.name == o.prefabName)
                                                {
                                                    Component.Destroy(nodes[l, i, j].transform.GetChild(it).gameObject);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    { lowPriority = true; break; }
                                }
                            }
                            if (lowPriority)
                            { continue; }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Matches a tile against one neighbour requirement. ANYROOM, ANYENTRANCE and NONEMPTY match
    /// groups of tile types, NOREQUIREMENT always matches, and any other value must equal the tile
    /// type exactly.
    /// </summary>
    public bool isTileMatching(short requirement, short tile)
    {
        bool result = false;
        if (requirement == NeighborRequirements.ANYROOM)
        {
            result = tile == TileType.VALUE_ROOM || tile == TileType.VALUE_ROOM2;
        }
        else if (requirement == NeighborRequirements.ANYENTRANCE)
        {
            result = tile == TileType.VALUE_ENTRANCE || tile == TileType.VALUE_ENTRANCE2;
        }
        else if (requirement == NeighborRequirements.NONEMPTY)
        {
            result = (tile == TileType.VALUE_SPAWN || tile == TileType.VALUE_STAIRCASE ||
                tile == TileType.VALUE_STAIRSDOWN || tile == TileType.VALUE_GOAL ||
                tile == TileType.VALUE_CORRIDOR || tile == TileType.VALUE_ROOM ||
                tile == TileType.VALUE_ROOM2 || tile == TileType.VALUE_ENTRANCE ||
                tile == TileType.VALUE_ENTRANCE2 || tile == TileType.VALUE_MOBSPAWN);
        }
        else if (requirement != NeighborRequirements.NOREQUIREMENT)
        {
            result = (tile == requirement);
        }
        else if (requirement == NeighborRequirements.NOREQUIREMENT)
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Collects the spawn tiles as (i, j, level). The Vector3 is used as storage here, not as a
    /// world position.
    /// </summary>
    public void findSpawns()
    {
        for (int i = 0; i < m.mapsize; i++)
        {
            for (int j = 0; j < m.mapsize; j++)
            {
                for (int l = m.levels - 1; l >= 0; l--)
                {
                    if (m.map[l, i, j] == TileType.VALUE_SPAWN)
                    {
                        spawns.Add(new Vector3(i, j, l));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Places the player at the centre of a random spawn tile. This throws when the map has no
    /// spawn tile, because Next(0) returns 0 and the list is empty.
    /// </summary>
    public void spawnPlayer()
    {
        Vector3 loc = spawns[rand.Next(spawns.Count)];
        int i = (int)loc.x;
        int j = (int)loc.y;
        int l = (int)loc.z;
        player.transform.position = getNodeCenter(i, j, l);
    }

    public void spawnMobs()
    {
        foreach (GameObject obj in spawnedMobs)
        {
            obj.GetComponent<SpawnableMob>().Spawn();
        }
    }

    //Linking Tools
    public void UnlinkNavmapAndMobs(GameObject obj)
    {
        try
        {
            obj.transform.Find("Navmap").transform.parent = GlobalNavmap.transform;
        }
        catch { }
        if (obj.GetComponent<SpawnableMob>() != null)
        {
            obj.transform.parent = GlobalNavmap.transform;
            obj.SetActive(true);
            obj.GetComponent<SpawnableMob>().enabled = true;
            spawnedMobs.Add(obj);
        }
    }

    public static void CreateAsset(ScriptableObject obj)
    {
        try
        {
#if UNITY_EDITOR
            UnityEditor.AssetDatabase.CreateAsset(obj, "Assets/Resources/PDTFiles/Saved Data/CustomObjects.asset");
            UnityEditor.AssetDatabase.SaveAssets();
#endif
        }
        catch (Exception) { }
    }

    public static void SaveAsset(ScriptableObject obj)
    {
#if UNITY_EDITOR
        UnityEditor.EditorUtility.SetDirty(obj);
        UnityEditor.AssetDatabase.SaveAssets();
#endif
    }

    public static void SavePrefab(GameObject prefab, string savepath)
    {
#if UNITY_EDITOR
        UnityEditor.PrefabUtility.SaveAsPrefabAsset(prefab, savepath);
#endif
    }

    /// <summary>
    /// Saves each custom object's slot where newCustomObject loads it, and each other object under
    /// its key, where ItemManager loads it in build mode.
    /// </summary>
    public static void ArchivePrefabsForBuild(List<CustomObject> mainObjects, Dictionary<string, GameObject> otherObjects)
    {
        foreach (CustomObject obj in mainObjects)
        {
            SavePrefab(obj.slot, "Assets/Resources/PDTFiles/Required Objects/" + obj.savePathName + ".prefab");
        }
        foreach (KeyValuePair<string, GameObject> other in otherObjects)
        {
            SavePrefab(other.Value, "Assets/Resources/PDTFiles/Required Objects/" + other.Key + ".prefab");
        }
    }

    /// <summary>
    /// The file format is three header lines (Mapsize, Seed, Levels), one more line that is
    /// skipped, and then one short per line in level, i, j order. A value that fails to parse is
    /// logged and left at 0.
    /// </summary>
    public static short[,,] LoadMapAndData(string path, out int omapsize, out int oseed, out int ofloors, out System.Random orand)
    {
        StreamReader reader = new StreamReader(path);
        string rms = reader.ReadLine().Replace("Mapsize =", string.Empty);
        string rs = reader.ReadLine().Replace("Seed =", string.Empty);
        string rl = reader.ReadLine().Replace("Levels =", string.Empty);
        int ms = 0;
        int s = 0;
        int l = 0;
        try { ms = int.Parse(rms); }
        catch { Debug.Log("Map Corrupted / " + rms); }
        try { s = int.Parse(rs); }
        catch { Debug.Log("Map Corrupted / " + rs); }
        try { l = int.Parse(rl); }
        catch { Debug.Log("Map Corrupted / " + rl); }
        reader.ReadLine();
        short[,,] result = new short[l, ms, ms];
        for (int z = 0; z < l; z++)
        {
            for (int i = 0; i < ms; i++)
            {
                for (int j = 0; j < ms; j++)
                {
                    try { result[z, i, j] = short.Parse(reader.ReadLine()); }
                    catch { Debug.Log("Map Corrupted"); }
                }
            }
        }
        reader.Close();
        omapsize = ms;
        oseed = s;
        orand = new System.Random(s);
        ofloors = l;
        return result;
    }

    /// <summary>
    /// Copies the selected map into Resources so that builds can load it without a file path.
    /// </summary>
    public void ArchiveMapForBuild()
    {
        if (!string.IsNullOrEmpty(this.currentMapPath) && useSavedMap)
        {
            m.loadMap(this.currentMapPath);
            m.saveMap(Application.dataPath + "/Resources/PDTFiles/Saved Data/Level.txt", m.map, m.mapsize, m.seed, m.levels);
        }
        else Debug.Log("Cant Archive Level : No Map Selected");
    }

    //Generation Tools

    private GameObject newCustomObject(int i, int j, int l, GameObject node, int id, int direction, bool horizontal)
    {
        if (customObjectContainer.list.customObjects[id] == null)
        { return null; }
        CustomObject obj = customObjectContainer.list.customObjects[id];
        if (!obj.toggle)
        { return null; }
        // emptyObject is always named "emptyobject", so a fresh prefab instance is always created.
        // If loading fails, a new empty object takes its place.
        GameObject customObject = emptyObject;
        if (customObject.name == "emptyobject")
        {
            try
            {
                customObject = Instantiate(Resources.Load("PDTFiles/Required Objects/" + obj.savePathName, typeof(GameObject)) as GameObject);
            }
            catch (Exception e)
            {
                Debug.Log(e.StackTrace + "\nObject ID : " + id);
                customObject = new GameObject("emptyobject");
            }
        }
        if (customObject.GetComponent<SpawnableMob>() != null)
            customObject.GetComponent<SpawnableMob>().enabled = false;
        // The prefab's own rotation is applied after the facing rotation so that the authored tilt
        // is kept.
        Vector3 prefabRotation = customObject.transform.rotation.eulerAngles;
        Vector3 nodeOrigin = getNodeCenter(i, j, l);
        customObject.transform.rotation = Quaternion.identity;
        customObject.transform.position = this.gameObject.transform.position;
        customObject.transform.parent = node.transform;
        customObject.name = obj.prefabName;
        if (obj.ttype == TranslationType.Vector3)
            customObject.transform.Translate(nodeOrigin + obj.translationv3);
        else if (obj.ttype == TranslationType.Vector4)
        {
            // In the horizontal case the w offset is negated, so dir 1 moves the object toward -x
            // while dir 1 on the z axis moves it toward +z.
            if (horizontal)
                customObject.transform.Translate((nodeOrigin.x + obj.translationv4.x) + (-obj.translationv4.w * direction), nodeOrigin.y + obj.translationv4.y, nodeOrigin.z + obj.translationv4.z);
            else
                customObject.transform.Translate((nodeOrigin.x + obj.translationv4.x), nodeOrigin.y + obj.translationv4.y, (nodeOrigin.z + obj.translationv4.z) + (obj.translationv4.w * direction));
        }

        if (!horizontal)
        {
            if (direction < 0)
            { customObject.transform.Rotate(0, 180, 0); }
        }
        else
        {
            customObject.transform.Rotate(0, (90 * -direction), 0);
        }
        customObject.transform.Rotate(prefabRotation);

        UnlinkNavmapAndMobs(customObject);
        return customObject;
    }

    private GameObject newEntrance(int i, int j, int l, GameObject node, bool horizontal)
    {
        if (!addEntrances)
        { return null; }
        GameObject entrance = Instantiate(door);
        Vector3 nodeOrigin = getNodeCenter(i, j, l);
        entrance.SetActive(true);
        entrance.transform.position = this.gameObject.transform.position;
        entrance.transform.parent = node.transform;
        entrance.transform.Translate(nodeOrigin + entranceTranslation);
        if (horizontal)
        { entrance.transform.Rotate(0f, 90f, 0f); }

        entrance.name = "Entrance" + i + "," + j;

        UnlinkNavmapAndMobs(entrance);
        return entrance;
    }

    private GameObject newEntrance2(int i, int j, int l, GameObject node, bool horizontal)
    {
        if (!addEntrances)
        { return null; }
        GameObject entrance = Instantiate(door);
        Vector3 nodeOrigin = getNodeCenter(i, j, l);
        entrance.SetActive(true);
        entrance.transform.position = this.gameObject.transform.position;
        entrance.transform.parent = node.transform;
        entrance.transform.Translate(nodeOrigin + entranceTranslation);
        if (horizontal)
        { entrance.transform.Rotate(0f, 270f, 0f); }
        else
        { entrance.transform.Rotate(0f, 180f, 0f); }

        entrance.name = "Entrance" + i + "," + j;

        UnlinkNavmapAndMobs(entrance);
        return entrance;
    }

    private GameObject newWall(int i, int j, int l, GameObject node)
    {
        if (!addWall)
        { return null; }
        GameObject wall = Instantiate(solidwall);
        Vector3 nodeOrigin = getNodeCenter(i, j, l);
        wall.SetActive(true);
        wall.transform.position = this.gameObject.transform.position;
        wall.transform.parent = node.transform;
        wall.transform.Translate(nodeOrigin + wallTranslation);

        wall.name = "Wall" + i + "," + j;
        wall.isStatic = true;

        return wall;
    }

    private GameObject newStairs(int i, int j, int l, GameObject node)
    {
        if (!addStairs)
        { return null; }
        GameObject stair = Instantiate(stairs);
        Vector3 nodeOrigin = getNodeCenter(i, j, l);
        stair.SetActive(true);
        stair.transform.position = this.gameObject.transform.position;
        stair.transform.parent = node.transform;
        stair.transform.Translate(nodeOrigin + stairsTranslation);
        stair.name = "Stairs" + i + "," + j;

        UnlinkNavmapAndMobs(stair);
        return stair;
    }

    private GameObject newTorch(int i, int j, int l, GameObject node, int direction, bool horizontal)
    {
        if (!addTorch)
        { return null; }
        GameObject t = Instantiate(torch);
        Vector3 nodeOrigin = getNodeCenter(i, j, l);
        t.SetActive(true);
        t.transform.position = this.gameObject.transform.position;
        t.transform.parent = node.transform;
        if (horizontal)
        {
            t.transform.Translate(nodeOrigin.x + torchTranslation.x + (torchTranslation.w * direction), nodeOrigin.y + torchTranslation.y, nodeOrigin.z + torchTranslation.z);
            t.transform.Rotate(0f, 90 * direction, 0f);
        }
        else
        {
            t.transform.Translate(nodeOrigin.x + torchTranslation.x, nodeOrigin.y + torchTranslation.y, nodeOrigin.z + torchTranslation.z + (torchTranslation.w * direction));
            if (direction < 0)
            { t.transform.Rotate(0, 180f, 0); }
        }

        UnlinkNavmapAndMobs(t);
        return t;
    }

    private GameObject newDrawer(int i, int j, int l, GameObject node, int direction, bool horizontal)
    {
        if (!addDrawer)
        { return null; }
        GameObject d = Instantiate(drawer);
        d.SetActive(true);
        d.transform.position = this.gameObject.transform.position;
        d.transform.parent = node.transform;
        Vector3 nodeOrigin = getNodeCenter(i, j, l);
        if (horizontal)
        {
            d.transform.Translate(nodeOrigin.x + drawerTranslation.x + (-drawerTranslation.w * direction), nodeOrigin.y + drawerTranslation.y, nodeOrigin.z + drawerTranslation.z);
            d.transform.Rotate(0f, 90 * direction, 0f);
        }
        else
        {
            d.transform.Translate(nodeOrigin.x + drawerTranslation.x, nodeOrigin.y + drawerTranslation.y, nodeOrigin.z + drawerTranslation.z + (drawerTranslation.w * direction));
            if (direction > 0)
            { d.transform.Rotate(0f, 180f, 0f); }
        }

        d.isStatic = true;

        UnlinkNavmapAndMobs(d);
        return d;
    }

    private GameObject newSmallDrawer(int i, int j, int l, GameObject node, int direction, bool horizontal)
    {
        if (!addSmallDrawer)
        { return null; }
        GameObject d = Instantiate(sdrawer);
        d.SetActive(true);
        d.transform.position = this.gameObject.transform.position;
        d.transform.parent = node.transform;
        Vector3 nodeOrigin = getNodeCenter(i, j, l);
        if (horizontal)
        {
            d.transform.Translate(nodeOrigin.x + smallDrawerTranslation.x + (-smallDrawerTranslation.w * direction), nodeOrigin.y + smallDrawerTranslation.y, nodeOrigin.z + smallDrawerTranslation.z);
            d.transform.Rotate(0f, 90 * direction, 0f);
        }
        else
        {
            d.transform.Translate(nodeOrigin.x + smallDrawerTranslation.x, nodeOrigin.y + smallDrawerTranslation.y, nodeOrigin.z + smallDrawerTranslation.z + (smallDrawerTranslation.w * direction));
            if (direction > 0)
            { d.transform.Rotate(0f, 180f, 0f); }
        }

        d.isStatic = true;

        UnlinkNavmapAndMobs(d);
        return d;
    }

    private GameObject newBarrel(int i, int j, int l, GameObject node, int direction, bool horizontal)
    {
        if (!addBarrel)
        { return null; }
        GameObject d = Instantiate(barrel);
        d.SetActive(true);
        d.transform.position = this.gameObject.transform.position;
        d.transform.parent = node.transform;
        Vector3 nodeOrigin = getNodeCenter(i, j, l);
        if (horizontal)
        {
            d.transform.Translate(nodeOrigin.x + barrelTranslation.x + (-barrelTranslation.w * direction), nodeOrigin.y + barrelTranslation.y, nodeOrigin.z + barrelTranslation.z);
            d.transform.Rotate(0f, 90 * direction, 0f);
        }
        else
        {
            d.transform.Translate(nodeOrigin.x + barrelTranslation.x, nodeOrigin.y + barrelTranslation.y, nodeOrigin.z + barrelTranslation.z + (barrelTranslation.w * direction));
            if (direction > 0)
            { d.transform.Rotate(0f, 180f, 0f); }
        }

        d.isStatic = true;

        UnlinkNavmapAndMobs(d);
        return d;
    }

    private GameObject newBarrelBunch(int i, int j, int l, GameObject node, int direction, bool horizontal)
    {
        if (!addBarrelBunch)
        { return null; }
        GameObject b = Instantiate(barrelbunch);
        b.SetActive(true);
        b.transform.position = this.gameObject.transform.position;
        b.transform.parent = node.transform;
        Vector3 nodeOrigin = getNodeCenter(i, j, l);
        if (horizontal)
        {
            b.transform.Translate(nodeOrigin.x + barrelBunchTranslation.x + (-barrelBunchTranslation.w * direction), nodeOrigin.y + barrelBunchTranslation.y, nodeOrigin.z + barrelBunchTranslation.z);
            b.transform.Rotate(0f, 90 * direction, 0f);
        }
        else
        {
            b.transform.Translate(nodeOrigin.x + barrelBunchTranslation.x, nodeOrigin.y + barrelBunchTranslation.y, nodeOrigin.z + barrelBunchTranslation.z + (barrelBunchTranslation.w * direction));
            if (direction > 0)
            { b.transform.Rotate(0f, 180f, 0f); }
        }

        b.isStatic = true;

        UnlinkNavmapAndMobs(b);
        return b;
    }

    private GameObject newFirepit(int i, int j, int l, GameObject node)
    {
        if (!addFirepit)
        { return null; }
        GameObject d = Instantiate(firepit);
        d.SetActive(true);
        d.transform.position = this.gameObject.transform.position;
        d.transform.parent = node.transform;
        Vector3 nodeOrigin = getNodeCenter(i, j, l);
        d.transform.Translate(nodeOrigin.x + firepitTranslation.x, nodeOrigin.y + firepitTranslation.y, nodeOrigin.z + firepitTranslation.z);

        d.isStatic = true;

        UnlinkNavmapAndMobs(d);
        return d;
    }

    private GameObject newPainting1(int i, int j, int l, GameObject node, int direction, bool horizontal)
    {
        if (!addPaint)
        { return null; }
        GameObject d = Instantiate(paint1);
        d.SetActive(true);
        d.transform.position = this.gameObject.transform.position;
        d.transform.parent = node.transform;
        Vector3 nodeOrigin = getNodeCenter(i, j, l);
        if (horizontal)
        {
            d.transform.Translate(nodeOrigin.x + paintTranslation.x + -paintTranslation.w * direction, nodeOrigin.y + paintTranslation.y, nodeOrigin.z + paintTranslation.z);
            d.transform.Rotate(0f, 90 * direction, 0f);
        }
        else
        {
            d.transform.Translate(nodeOrigin.x + paintTranslation.x, nodeOrigin.y + paintTranslation.y, nodeOrigin.z + paintTranslation.z + -paintTranslation.w * direction);
            if (direction < 0)
            { d.transform.Rotate(0f, 180 * direction, 0f); }
        }

        d.isStatic = true;

        return d;
    }

    private GameObject newPainting2(int i, int j, int l, GameObject node, int direction, bool horizontal)
    {
        if (!addPaint2)
        { return null; }
        GameObject d = Instantiate(paint2);
        d.SetActive(true);
        d.transform.position = this.gameObject.transform.position;
        d.transform.parent = node.transform;
        Vector3 nodeOrigin = getNodeCenter(i, j, l);
        if (horizontal)
        {
            d.transform.Translate(nodeOrigin.x + paintTranslation.x + -paintTranslation.w * direction, nodeOrigin.y + paintTranslation.y, nodeOrigin.z + paintTranslation.z);
            d.transform.Rotate(0f, 90 * direction, 0f);
        }
        else
        {
            d.transform.Translate(nodeOrigin.x + paintTranslation.x, nodeOrigin.y + paintTranslation.y, nodeOrigin.z + paintTranslation.z + -paintTranslation.w * direction);
            if (direction < 0)
            { d.transform.Rotate(0f, 180 * direction, 0f); }
        }

        d.isStatic = true;

        return d;
    }

    private GameObject newTable(int i, int j, int l, GameObject node)
    {
        if (!addTable)
        { return null; }
        GameObject t = Instantiate(table);
        t.SetActive(true);
        t.transform.position = this.gameObject.transform.position;
        // Unlike the other placers, this parents to the node's parent and hard-codes a spacing of
        // 3 and a level step of 5. It is never called from Generate.
        t.transform.parent = node.transform.parent;
        t.transform.Translate((i * 3) - (m.mapsize / 2) * 3, 2 + (m.levels / 2 - l) * 5, (j * 3) - (m.mapsize / 2) * 3);
        t.transform.Rotate(0, rand.Next(4) * 90, 0);

        UnlinkNavmapAndMobs(t);
        return t;
    }

    private GameObject newCell(int i, int j, int l, GameObject node, int direction, bool horizontal, int n)
    {
        GameObject c;
        // An even roll picks the first cell prefab when it is enabled. Otherwise the second one is
        // used, if enabled.
        if ((n % 2) == 0 && addCell)
        {
            c = Instantiate(cell);
        }
        else if (addCell2)
        {
            c = Instantiate(cell2);
        }
        else
        { return null; }

        c.SetActive(true);
        c.transform.position = this.gameObject.transform.position;
        c.transform.parent = node.transform;
        Vector3 nodeOrigin = getNodeCenter(i, j, l);
        if (horizontal)
        {
            c.transform.Translate(nodeOrigin.x + cellTranslation.x + cellTranslation.w * direction, nodeOrigin.y + cellTranslation.y, nodeOrigin.z + cellTranslation.z);
            c.transform.Rotate(0f, 90f, 0f);
        }
        else
        {
            c.transform.Translate(nodeOrigin.x + cellTranslation.x, nodeOrigin.y + cellTranslation.y, nodeOrigin.z + cellTranslation.z + -cellTranslation.w * direction);
            if (direction < 0)
            { c.transform.Rotate(0f, 180f * direction, 0f); }
        }

        UnlinkNavmapAndMobs(c);
        return c;
    }

    private GameObject newFloor(int i, int j, int l, GameObject node, bool flr)
    {
        // Each call builds whichever piece flr asks for. The individual toggles are checked by the
        // caller.
        if (!addFloor && !addCeiling)
        { return null; }
        GameObject f;
        Vector3 nodeOrigin = getNodeCenter(i, j, l);
        if (flr)
        {
            f = Instantiate(floor);
            f.SetActive(true);
            f.transform.parent = node.transform;
            f.transform.position = this.gameObject.transform.position;
            f.transform.Translate(nodeOrigin + floorTranslation);
            f.name = "Tile" + i + "," + j;
        }
        else
        {
            f = Instantiate(ceiling);
            f.SetActive(true);
            f.transform.parent = node.transform;
            f.transform.position = this.gameObject.transform.position;
            f.transform.Translate(nodeOrigin + ceilingTranslation);
            f.name = "Roof" + i + "," + j;
        }
        try
        {
            f.transform.Find("Navmap").transform.parent = GlobalNavmap.transform;
            f.transform.Find("NavmapCollider").transform.parent = GlobalNavmap.transform;
        }
        catch { }
        f.isStatic = true;

        UnlinkNavmapAndMobs(f);

        return f;
    }
}
