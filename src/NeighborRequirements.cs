/*
 * Stores a tile pattern: the required tile codes for a 3x3 grid around a center cell, plus one
 * code for the cell above and one for the cell below, kept as short fields that Unity can
 * serialize. A pattern is filled in one of two ways: from a named preset through initPreset, or
 * straight from nine values through the second constructor. The three rotation methods then turn
 * an existing grid by a quarter or half turn in place. For six preset families,
 * bindDirectionalPresets maps each _NORTH member to its _SOUTH, _EAST and _WEST siblings, and each
 * sibling's grid equals the north grid after the matching rotation. initPreset clears
 * patternRotated and each rotation sets it.
 */
using UnityEngine;

/// <summary>
/// Unity stores only instance fields of a serializable class, so the grid, flag and preset fields
/// travel with saved data. The static sentinel codes are never written out and always come from
/// this code.
/// </summary>
[System.Serializable]
public class NeighborRequirements : System.ICloneable {
    /// <summary>
    /// Each grid slot holds either a TileType value or one of the four sentinel codes below. A slot
    /// that nothing assigns keeps the short default of 0, which is what CustomPreset and the
    /// nine-value constructor leave in above and below.
    /// </summary>
    [SerializeField]
	public short north;
	[SerializeField]
	public short northeast;
	[SerializeField]
	public short northwest;
	[SerializeField]
	public short south;
	[SerializeField]
	public short southeast;
	[SerializeField]
	public short southwest;
	[SerializeField]
	public short east;
	[SerializeField]
	public short west;
	/// <summary>
	/// center is the pivot of every rotation, and no rotation method moves it.
	/// </summary>
	[SerializeField]
	public short center;
	/// <summary>
	/// above and below sit outside the 3x3 grid, and the rotation methods never move them. Only the
	/// stairwell presets give them anything other than NOREQUIREMENT.
	/// </summary>
	[SerializeField]
	public short above;
	[SerializeField]
	public short below;

	/// <summary>
	/// False after initPreset and true after any rotation method. It records only that some turn
	/// happened, not which turn or how many, so an east turn followed by a west turn leaves it true
	/// with an unchanged grid.
	/// </summary>
	[SerializeField]
	public bool patternRotated;


    /// <summary>
    /// Four distinct sentinel codes that presets write where a slot should not name a single
    /// TileType value. They are static fields read at the moment initPreset runs, so a pattern that
    /// is already built keeps the codes it copied then.
    /// </summary>
    public static short NOREQUIREMENT = 9999;
    public static short ANYROOM = 9990;
    public static short ANYENTRANCE = 9909;
    public static short NONEMPTY = 9099;

    /// <summary>
    /// NorthboundPreset names the preset the grid was last built from. The other three are set only
    /// by bindDirectionalPresets and otherwise keep their enum default. No rotation method updates
    /// any of the four, so after a turn they still describe the unrotated source.
    /// </summary>
    [SerializeField]
	public NeighborRequirementPreset NorthboundPreset;
	[SerializeField]
	public NeighborRequirementPreset SouthboundPreset;
	[SerializeField]
	public NeighborRequirementPreset EastboundPreset;
	[SerializeField]
	public NeighborRequirementPreset WestboundPreset;

   /// <summary>
   /// Builds from a preset: it records the preset, looks up the preset's rotated siblings, then
   /// fills the grid through initPreset. The result is unrotated. If the preset is CustomPreset, or
   /// has no case in initPreset, every slot stays 0.
   /// </summary>
   public NeighborRequirements(NeighborRequirementPreset preset)
    {
        this.NorthboundPreset = preset;
        // Both calls read only the preset, so their order does not change the result.
        // bindDirectionalPresets fills the three sibling fields, and initPreset fills the slots.
        bindDirectionalPresets(preset);
        initPreset(NorthboundPreset);
    }

    /// <summary>
    /// Parameters run row by row from the north-west corner to the south-east corner, like a 3x3
    /// grid read left to right and top to bottom. The instance is marked CustomPreset, the preset
    /// for which initPreset keeps the current values. above, below, patternRotated and the three
    /// sibling presets stay at their defaults unless the caller sets them afterwards, as Clone does
    /// with an object initializer.
    /// </summary>
    public NeighborRequirements(short northwest, short north, short northeast, short west, short center, short east, short southwest, short south, short southeast)
    {
        this.NorthboundPreset = NeighborRequirementPreset.CustomPreset;
        this.northwest = northwest;
        this.north = north;
        this.northeast = northeast;
        this.west = west;
        this.center = center;
        this.east = east;
        this.southwest = southwest;
        this.south = south;
        this.southeast = southeast;
    }

    /// <summary>
    /// For six families it maps a _NORTH preset to its _SOUTH, _EAST and _WEST siblings. Each
    /// sibling's grid equals the _NORTH grid after initSouthboundVariant, initEastboundVariant or
    /// initWestboundVariant respectively. Any other argument, including a _SOUTH, _EAST or _WEST
    /// member itself, leaves the three fields as they were. Neither the grid nor NorthboundPreset
    /// is touched.
    /// </summary>
    public void bindDirectionalPresets(NeighborRequirementPreset preset)
    {
        // Example: CorridorDeadend_NORTH requires a corridor to the south. Its _EAST sibling
        // requires one to the west, which is where a clockwise quarter turn carries the south
        // cell.
        if (preset == NeighborRequirementPreset.CorridorDeadend_NORTH)
        {
            this.SouthboundPreset = NeighborRequirementPreset.CorridorDeadend_SOUTH;
            this.EastboundPreset = NeighborRequirementPreset.CorridorDeadend_EAST;
            this.WestboundPreset = NeighborRequirementPreset.CorridorDeadend_WEST;
        }
        else if (preset == NeighborRequirementPreset.Doorways_NORTH)
        {
            this.SouthboundPreset = NeighborRequirementPreset.Doorways_SOUTH;
            this.EastboundPreset = NeighborRequirementPreset.Doorways_EAST;
            this.WestboundPreset = NeighborRequirementPreset.Doorways_WEST;
        }
        else if (preset == NeighborRequirementPreset.DoorwayType1_NORTH)
        {
            this.SouthboundPreset = NeighborRequirementPreset.DoorwayType1_SOUTH;
            this.EastboundPreset = NeighborRequirementPreset.DoorwayType1_EAST;
            this.WestboundPreset = NeighborRequirementPreset.DoorwayType1_WEST;
        }
        else if (preset == NeighborRequirementPreset.DoorwayType2_NORTH)
        {
            this.SouthboundPreset = NeighborRequirementPreset.DoorwayType2_SOUTH;
            this.EastboundPreset = NeighborRequirementPreset.DoorwayType2_EAST;
            this.WestboundPreset = NeighborRequirementPreset.DoorwayType2_WEST;
        }
        else if (preset == NeighborRequirementPreset.Room1Deadend_NORTH)
        {
            this.SouthboundPreset = NeighborRequirementPreset.Room1Deadend_SOUTH;
            this.EastboundPreset = NeighborRequirementPreset.Room1Deadend_EAST;
            this.WestboundPreset = NeighborRequirementPreset.Room1Deadend_WEST;
        }
        else if (preset == NeighborRequirementPreset.Room2Deadend_NORTH)
        {
            this.SouthboundPreset = NeighborRequirementPreset.Room2Deadend_SOUTH;
            this.EastboundPreset = NeighborRequirementPreset.Room2Deadend_EAST;
            this.WestboundPreset = NeighborRequirementPreset.Room2Deadend_WEST;
        }
    }

    /// <summary>
    /// Overwrites the slots with the preset's fixed pattern and clears patternRotated. Calling it
    /// on a rotated instance therefore yields that preset's own layout, with no turn applied. Every
    /// case except CustomPreset assigns all eleven slots, so nothing from the previous pattern
    /// survives. CustomPreset, and any value without a case, leaves every slot as it was.
    /// </summary>
    public void initPreset(NeighborRequirementPreset preset)
    {
        // Cleared before the switch so the flag matches the freshly written, unturned values.
        this.patternRotated = false;
        // NorthboundPreset follows the argument even when it is a _SOUTH, _EAST or _WEST preset.
        // The sibling fields are not rebound here, so they can still name the previous preset's
        // family.
        this.NorthboundPreset = preset;
        switch (preset)
        {
            // Slots keep whatever the nine-value constructor or an earlier preset wrote. On an
            // instance built from the preset constructor with CustomPreset, that is 0 in every
            // slot.
            case NeighborRequirementPreset.CustomPreset:
                //leave the values as initialized
                break;
            // All eleven slots get NOREQUIREMENT. The single-cell presets after it, up to
            // EntranceType2Tile, repeat this layout and change only center.
            case NeighborRequirementPreset.NoRequirements:
                this.northwest = NOREQUIREMENT;
                this.north = NOREQUIREMENT;
                this.northeast = NOREQUIREMENT;
                this.west = NOREQUIREMENT;
                this.center = NOREQUIREMENT;
                this.east = NOREQUIREMENT;
                this.southwest = NOREQUIREMENT;
                this.south = NOREQUIREMENT;
                this.southeast = NOREQUIREMENT;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            // Constrains only the center, and to the concrete corridor code. RoomTiles and
            // EntranceTiles below use the ANYROOM and ANYENTRANCE sentinels instead.
            case NeighborRequirementPreset.CorridorTile:
                this.northwest = NOREQUIREMENT;
                this.north = NOREQUIREMENT;
                this.northeast = NOREQUIREMENT;
                this.west = NOREQUIREMENT;
                this.center = TileType.VALUE_CORRIDOR;
                this.east = NOREQUIREMENT;
                this.southwest = NOREQUIREMENT;
                this.south = NOREQUIREMENT;
                this.southeast = NOREQUIREMENT;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            case NeighborRequirementPreset.RoomTiles:
                this.northwest = NOREQUIREMENT;
                this.north = NOREQUIREMENT;
                this.northeast = NOREQUIREMENT;
                this.west = NOREQUIREMENT;
                this.center = ANYROOM;
                this.east = NOREQUIREMENT;
                this.southwest = NOREQUIREMENT;
                this.south = NOREQUIREMENT;
                this.southeast = NOREQUIREMENT;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            case NeighborRequirementPreset.EntranceTiles:
                this.northwest = NOREQUIREMENT;
                this.north = NOREQUIREMENT;
                this.northeast = NOREQUIREMENT;
                this.west = NOREQUIREMENT;
                this.center = ANYENTRANCE;
                this.east = NOREQUIREMENT;
                this.southwest = NOREQUIREMENT;
                this.south = NOREQUIREMENT;
                this.southeast = NOREQUIREMENT;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            // RoomType1Tile and RoomType2Tile pin the center to one concrete room code, which is
            // narrower than RoomTiles' ANYROOM. EntranceType1Tile and EntranceType2Tile do the
            // same for the entrance codes.
            case NeighborRequirementPreset.RoomType1Tile:
                this.northwest = NOREQUIREMENT;
                this.north = NOREQUIREMENT;
                this.northeast = NOREQUIREMENT;
                this.west = NOREQUIREMENT;
                this.center = TileType.VALUE_ROOM;
                this.east = NOREQUIREMENT;
                this.southwest = NOREQUIREMENT;
                this.south = NOREQUIREMENT;
                this.southeast = NOREQUIREMENT;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            case NeighborRequirementPreset.RoomType2Tile:
                this.northwest = NOREQUIREMENT;
                this.north = NOREQUIREMENT;
                this.northeast = NOREQUIREMENT;
                this.west = NOREQUIREMENT;
                this.center = TileType.VALUE_ROOM2;
                this.east = NOREQUIREMENT;
                this.southwest = NOREQUIREMENT;
                this.south = NOREQUIREMENT;
                this.southeast = NOREQUIREMENT;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            case NeighborRequirementPreset.EntranceType1Tile:
                this.northwest = NOREQUIREMENT;
                this.north = NOREQUIREMENT;
                this.northeast = NOREQUIREMENT;
                this.west = NOREQUIREMENT;
                this.center = TileType.VALUE_ENTRANCE;
                this.east = NOREQUIREMENT;
                this.southwest = NOREQUIREMENT;
                this.south = NOREQUIREMENT;
                this.southeast = NOREQUIREMENT;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            case NeighborRequirementPreset.EntranceType2Tile:
                this.northwest = NOREQUIREMENT;
                this.north = NOREQUIREMENT;
                this.northeast = NOREQUIREMENT;
                this.west = NOREQUIREMENT;
                this.center = TileType.VALUE_ENTRANCE2;
                this.east = NOREQUIREMENT;
                this.southwest = NOREQUIREMENT;
                this.south = NOREQUIREMENT;
                this.southeast = NOREQUIREMENT;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            // Corridor at the center and on all four edges, empty on all four corners. The layout
            // is unchanged by every quarter turn, so rotating it changes no slot, though
            // patternRotated still becomes true.
            case NeighborRequirementPreset.FourWayCorridor:
                this.northwest = TileType.VALUE_EMPTY;
                this.north = TileType.VALUE_CORRIDOR;
                this.northeast = TileType.VALUE_EMPTY;
                this.west = TileType.VALUE_CORRIDOR;
                this.center = TileType.VALUE_CORRIDOR;
                this.east = TileType.VALUE_CORRIDOR;
                this.southwest = TileType.VALUE_EMPTY;
                this.south = TileType.VALUE_CORRIDOR;
                this.southeast = TileType.VALUE_EMPTY;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            // Area presets require all nine grid cells to share one code. The Pillar preset that
            // follows keeps the eight neighbours but requires the center to be empty. Both are
            // unchanged by rotation.
            case NeighborRequirementPreset.CorridorArea:
                this.northwest = TileType.VALUE_CORRIDOR;
                this.north = TileType.VALUE_CORRIDOR;
                this.northeast = TileType.VALUE_CORRIDOR;
                this.west = TileType.VALUE_CORRIDOR;
                this.center = TileType.VALUE_CORRIDOR;
                this.east = TileType.VALUE_CORRIDOR;
                this.southwest = TileType.VALUE_CORRIDOR;
                this.south = TileType.VALUE_CORRIDOR;
                this.southeast = TileType.VALUE_CORRIDOR;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            case NeighborRequirementPreset.CorridorPillar:
                this.northwest = TileType.VALUE_CORRIDOR;
                this.north = TileType.VALUE_CORRIDOR;
                this.northeast = TileType.VALUE_CORRIDOR;
                this.west = TileType.VALUE_CORRIDOR;
                this.center = TileType.VALUE_EMPTY;
                this.east = TileType.VALUE_CORRIDOR;
                this.southwest = TileType.VALUE_CORRIDOR;
                this.south = TileType.VALUE_CORRIDOR;
                this.southeast = TileType.VALUE_CORRIDOR;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            // The same Area and Pillar pair, first with the ROOM code and then with the ROOM2
            // code.
            case NeighborRequirementPreset.RoomType1Area:
                this.northwest = TileType.VALUE_ROOM;
                this.north = TileType.VALUE_ROOM;
                this.northeast = TileType.VALUE_ROOM;
                this.west = TileType.VALUE_ROOM;
                this.center = TileType.VALUE_ROOM;
                this.east = TileType.VALUE_ROOM;
                this.southwest = TileType.VALUE_ROOM;
                this.south = TileType.VALUE_ROOM;
                this.southeast = TileType.VALUE_ROOM;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            case NeighborRequirementPreset.RoomType1Pillar:
                this.northwest = TileType.VALUE_ROOM;
                this.north = TileType.VALUE_ROOM;
                this.northeast = TileType.VALUE_ROOM;
                this.west = TileType.VALUE_ROOM;
                this.center = TileType.VALUE_EMPTY;
                this.east = TileType.VALUE_ROOM;
                this.southwest = TileType.VALUE_ROOM;
                this.south = TileType.VALUE_ROOM;
                this.southeast = TileType.VALUE_ROOM;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            case NeighborRequirementPreset.RoomType2Area:
                this.northwest = TileType.VALUE_ROOM2;
                this.north = TileType.VALUE_ROOM2;
                this.northeast = TileType.VALUE_ROOM2;
                this.west = TileType.VALUE_ROOM2;
                this.center = TileType.VALUE_ROOM2;
                this.east = TileType.VALUE_ROOM2;
                this.southwest = TileType.VALUE_ROOM2;
                this.south = TileType.VALUE_ROOM2;
                this.southeast = TileType.VALUE_ROOM2;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            case NeighborRequirementPreset.RoomType2Pillar:
                this.northwest = TileType.VALUE_ROOM2;
                this.north = TileType.VALUE_ROOM2;
                this.northeast = TileType.VALUE_ROOM2;
                this.west = TileType.VALUE_ROOM2;
                this.center = TileType.VALUE_EMPTY;
                this.east = TileType.VALUE_ROOM2;
                this.southwest = TileType.VALUE_ROOM2;
                this.south = TileType.VALUE_ROOM2;
                this.southeast = TileType.VALUE_ROOM2;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;

            // Doorway shape: ANYENTRANCE at the center, ANYROOM on one edge, corridor on the
            // opposite edge, empty on the two remaining edges, and free corners. The four cases
            // differ only in which edge holds the room. Example: initPreset(Doorways_NORTH)
            // followed by initEastboundVariant gives the same eleven slots as
            // initPreset(Doorways_EAST); only patternRotated and NorthboundPreset differ.
            case NeighborRequirementPreset.Doorways_NORTH:
                this.northwest = NOREQUIREMENT;
                this.north = ANYROOM;
                this.northeast = NOREQUIREMENT;
                this.west =  TileType.VALUE_EMPTY;
                this.center = ANYENTRANCE;
                this.east = TileType.VALUE_EMPTY;
                this.southwest = NOREQUIREMENT;
                this.south = TileType.VALUE_CORRIDOR;
                this.southeast = NOREQUIREMENT;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            // Room and corridor are swapped relative to the north case, which is the half turn
            // initSouthboundVariant performs.
            case NeighborRequirementPreset.Doorways_SOUTH:
                this.northwest = NOREQUIREMENT;
                this.north = TileType.VALUE_CORRIDOR;
                this.northeast = NOREQUIREMENT;
                this.west = TileType.VALUE_EMPTY;
                this.center = ANYENTRANCE;
                this.east = TileType.VALUE_EMPTY;
                this.southwest = NOREQUIREMENT;
                this.south = ANYROOM;
                this.southeast = NOREQUIREMENT;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            // Room on the east and corridor on the west. North and south must be empty.
            case NeighborRequirementPreset.Doorways_EAST:
                this.northwest = NOREQUIREMENT;
                this.north = TileType.VALUE_EMPTY;
                this.northeast = NOREQUIREMENT;
                this.west = TileType.VALUE_CORRIDOR;
                this.center = ANYENTRANCE;
                this.east = ANYROOM;
                this.southwest = NOREQUIREMENT;
                this.south = TileType.VALUE_EMPTY;
                this.southeast = NOREQUIREMENT;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            // Room on the west and corridor on the east, the north case after an anticlockwise
            // quarter turn.
            case NeighborRequirementPreset.Doorways_WEST:
                this.northwest = NOREQUIREMENT;
                this.north = TileType.VALUE_EMPTY;
                this.northeast = NOREQUIREMENT;
                this.west = ANYROOM;
                this.center = ANYENTRANCE;
                this.east = TileType.VALUE_CORRIDOR;
                this.southwest = NOREQUIREMENT;
                this.south = TileType.VALUE_EMPTY;
                this.southeast = NOREQUIREMENT;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;

            // The same doorway shape, but with the concrete VALUE_ENTRANCE and VALUE_ROOM codes in
            // place of the sentinels. DoorwayType2 below uses VALUE_ENTRANCE2 and VALUE_ROOM2.
            case NeighborRequirementPreset.DoorwayType1_NORTH:
                this.northwest = NOREQUIREMENT;
                this.north = TileType.VALUE_ROOM;
                this.northeast = NOREQUIREMENT;
                this.west = TileType.VALUE_EMPTY;
                this.center = TileType.VALUE_ENTRANCE;
                this.east = TileType.VALUE_EMPTY;
                this.southwest = NOREQUIREMENT;
                this.south = TileType.VALUE_CORRIDOR;
                this.southeast = NOREQUIREMENT;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            case NeighborRequirementPreset.DoorwayType1_SOUTH:
                this.northwest = NOREQUIREMENT;
                this.north = TileType.VALUE_CORRIDOR;
                this.northeast = NOREQUIREMENT;
                this.west = TileType.VALUE_EMPTY;
                this.center = TileType.VALUE_ENTRANCE;
                this.east = TileType.VALUE_EMPTY;
                this.southwest = NOREQUIREMENT;
                this.south = TileType.VALUE_ROOM;
                this.southeast = NOREQUIREMENT;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            case NeighborRequirementPreset.DoorwayType1_EAST:
                this.northwest = NOREQUIREMENT;
                this.north = TileType.VALUE_EMPTY;
                this.northeast = NOREQUIREMENT;
                this.west = TileType.VALUE_CORRIDOR;
                this.center = TileType.VALUE_ENTRANCE;
                this.east = TileType.VALUE_ROOM;
                this.southwest = NOREQUIREMENT;
                this.south = TileType.VALUE_EMPTY;
                this.southeast = NOREQUIREMENT;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            case NeighborRequirementPreset.DoorwayType1_WEST:
                this.northwest = NOREQUIREMENT;
                this.north = TileType.VALUE_EMPTY;
                this.northeast = NOREQUIREMENT;
                this.west = TileType.VALUE_ROOM;
                this.center = TileType.VALUE_ENTRANCE;
                this.east = TileType.VALUE_CORRIDOR;
                this.southwest = NOREQUIREMENT;
                this.south = TileType.VALUE_EMPTY;
                this.southeast = NOREQUIREMENT;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;

            case NeighborRequirementPreset.DoorwayType2_NORTH:
                this.northwest = NOREQUIREMENT;
                this.north = TileType.VALUE_ROOM2;
                this.northeast = NOREQUIREMENT;
                this.west = TileType.VALUE_EMPTY;
                this.center = TileType.VALUE_ENTRANCE2;
                this.east = TileType.VALUE_EMPTY;
                this.southwest = NOREQUIREMENT;
                this.south = TileType.VALUE_CORRIDOR;
                this.southeast = NOREQUIREMENT;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            case NeighborRequirementPreset.DoorwayType2_SOUTH:
                this.northwest = NOREQUIREMENT;
                this.north = TileType.VALUE_CORRIDOR;
                this.northeast = NOREQUIREMENT;
                this.west = TileType.VALUE_EMPTY;
                this.center = TileType.VALUE_ENTRANCE2;
                this.east = TileType.VALUE_EMPTY;
                this.southwest = NOREQUIREMENT;
                this.south = TileType.VALUE_ROOM2;
                this.southeast = NOREQUIREMENT;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            case NeighborRequirementPreset.DoorwayType2_EAST:
                this.northwest = NOREQUIREMENT;
                this.north = TileType.VALUE_EMPTY;
                this.northeast = NOREQUIREMENT;
                this.west = TileType.VALUE_CORRIDOR;
                this.center = TileType.VALUE_ENTRANCE2;
                this.east = TileType.VALUE_ROOM2;
                this.southwest = NOREQUIREMENT;
                this.south = TileType.VALUE_EMPTY;
                this.southeast = NOREQUIREMENT;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            case NeighborRequirementPreset.DoorwayType2_WEST:
                this.northwest = NOREQUIREMENT;
                this.north = TileType.VALUE_EMPTY;
                this.northeast = NOREQUIREMENT;
                this.west = TileType.VALUE_ROOM2;
                this.center = TileType.VALUE_ENTRANCE2;
                this.east = TileType.VALUE_CORRIDOR;
                this.southwest = NOREQUIREMENT;
                this.south = TileType.VALUE_EMPTY;
                this.southeast = NOREQUIREMENT;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;

            // Dead-end shape: the center and one edge neighbour carry the code, and the other
            // seven grid cells must be empty. The open neighbour is south in the _NORTH case,
            // north in _SOUTH, west in _EAST and east in _WEST.
            case NeighborRequirementPreset.CorridorDeadend_NORTH:
                this.northwest = TileType.VALUE_EMPTY;
                this.north = TileType.VALUE_EMPTY;
                this.northeast = TileType.VALUE_EMPTY;
                this.west = TileType.VALUE_EMPTY;
                this.center = TileType.VALUE_CORRIDOR;
                this.east = TileType.VALUE_EMPTY;
                this.southwest = TileType.VALUE_EMPTY;
                this.south = TileType.VALUE_CORRIDOR;
                this.southeast = TileType.VALUE_EMPTY;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            case NeighborRequirementPreset.CorridorDeadend_SOUTH:
                this.northwest = TileType.VALUE_EMPTY;
                this.north = TileType.VALUE_CORRIDOR;
                this.northeast = TileType.VALUE_EMPTY;
                this.west = TileType.VALUE_EMPTY;
                this.center = TileType.VALUE_CORRIDOR;
                this.east = TileType.VALUE_EMPTY;
                this.southwest = TileType.VALUE_EMPTY;
                this.south = TileType.VALUE_EMPTY;
                this.southeast = TileType.VALUE_EMPTY;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            case NeighborRequirementPreset.CorridorDeadend_EAST:
                this.northwest = TileType.VALUE_EMPTY;
                this.north = TileType.VALUE_EMPTY;
                this.northeast = TileType.VALUE_EMPTY;
                this.west = TileType.VALUE_CORRIDOR;
                this.center = TileType.VALUE_CORRIDOR;
                this.east = TileType.VALUE_EMPTY;
                this.southwest = TileType.VALUE_EMPTY;
                this.south = TileType.VALUE_EMPTY;
                this.southeast = TileType.VALUE_EMPTY;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            case NeighborRequirementPreset.CorridorDeadend_WEST:
                this.northwest = TileType.VALUE_EMPTY;
                this.north = TileType.VALUE_EMPTY;
                this.northeast = TileType.VALUE_EMPTY;
                this.west = TileType.VALUE_EMPTY;
                this.center = TileType.VALUE_CORRIDOR;
                this.east = TileType.VALUE_CORRIDOR;
                this.southwest = TileType.VALUE_EMPTY;
                this.south = TileType.VALUE_EMPTY;
                this.southeast = TileType.VALUE_EMPTY;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;

            // The same dead-end shapes with ANYROOM at the center and at the open edge.
            // Room1Deadend and Room2Deadend below use the concrete ROOM and ROOM2 codes.
            case NeighborRequirementPreset.RoomsDeadend_NORTH:
                this.northwest = TileType.VALUE_EMPTY;
                this.north = TileType.VALUE_EMPTY;
                this.northeast = TileType.VALUE_EMPTY;
                this.west = TileType.VALUE_EMPTY;
                this.center = ANYROOM;
                this.east = TileType.VALUE_EMPTY;
                this.southwest = TileType.VALUE_EMPTY;
                this.south = ANYROOM;
                this.southeast = TileType.VALUE_EMPTY;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            case NeighborRequirementPreset.RoomsDeadend_SOUTH:
                this.northwest = TileType.VALUE_EMPTY;
                this.north = ANYROOM;
                this.northeast = TileType.VALUE_EMPTY;
                this.west = TileType.VALUE_EMPTY;
                this.center = ANYROOM;
                this.east = TileType.VALUE_EMPTY;
                this.southwest = TileType.VALUE_EMPTY;
                this.south = TileType.VALUE_EMPTY;
                this.southeast = TileType.VALUE_EMPTY;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            case NeighborRequirementPreset.RoomsDeadend_EAST:
                this.northwest = TileType.VALUE_EMPTY;
                this.north = TileType.VALUE_EMPTY;
                this.northeast = TileType.VALUE_EMPTY;
                this.west = ANYROOM;
                this.center = ANYROOM;
                this.east = TileType.VALUE_EMPTY;
                this.southwest = TileType.VALUE_EMPTY;
                this.south = TileType.VALUE_EMPTY;
                this.southeast = TileType.VALUE_EMPTY;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            case NeighborRequirementPreset.RoomsDeadend_WEST:
                this.northwest = TileType.VALUE_EMPTY;
                this.north = TileType.VALUE_EMPTY;
                this.northeast = TileType.VALUE_EMPTY;
                this.west = TileType.VALUE_EMPTY;
                this.center = ANYROOM;
                this.east = ANYROOM;
                this.southwest = TileType.VALUE_EMPTY;
                this.south = TileType.VALUE_EMPTY;
                this.southeast = TileType.VALUE_EMPTY;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;

            case NeighborRequirementPreset.Room1Deadend_NORTH:
                this.northwest = TileType.VALUE_EMPTY;
                this.north = TileType.VALUE_EMPTY;
                this.northeast = TileType.VALUE_EMPTY;
                this.west = TileType.VALUE_EMPTY;
                this.center = TileType.VALUE_ROOM;
                this.east = TileType.VALUE_EMPTY;
                this.southwest = TileType.VALUE_EMPTY;
                this.south = TileType.VALUE_ROOM;
                this.southeast = TileType.VALUE_EMPTY;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            case NeighborRequirementPreset.Room1Deadend_SOUTH:
                this.northwest = TileType.VALUE_EMPTY;
                this.north = TileType.VALUE_ROOM;
                this.northeast = TileType.VALUE_EMPTY;
                this.west = TileType.VALUE_EMPTY;
                this.center = TileType.VALUE_ROOM;
                this.east = TileType.VALUE_EMPTY;
                this.southwest = TileType.VALUE_EMPTY;
                this.south = TileType.VALUE_EMPTY;
                this.southeast = TileType.VALUE_EMPTY;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            case NeighborRequirementPreset.Room1Deadend_EAST:
                this.northwest = TileType.VALUE_EMPTY;
                this.north = TileType.VALUE_EMPTY;
                this.northeast = TileType.VALUE_EMPTY;
                this.west = TileType.VALUE_ROOM;
                this.center = TileType.VALUE_ROOM;
                this.east = TileType.VALUE_EMPTY;
                this.southwest = TileType.VALUE_EMPTY;
                this.south = TileType.VALUE_EMPTY;
                this.southeast = TileType.VALUE_EMPTY;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            case NeighborRequirementPreset.Room1Deadend_WEST:
                this.northwest = TileType.VALUE_EMPTY;
                this.north = TileType.VALUE_EMPTY;
                this.northeast = TileType.VALUE_EMPTY;
                this.west = TileType.VALUE_EMPTY;
                this.center = TileType.VALUE_ROOM;
                this.east = TileType.VALUE_ROOM;
                this.southwest = TileType.VALUE_EMPTY;
                this.south = TileType.VALUE_EMPTY;
                this.southeast = TileType.VALUE_EMPTY;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;

            case NeighborRequirementPreset.Room2Deadend_NORTH:
                this.northwest = TileType.VALUE_EMPTY;
                this.north = TileType.VALUE_EMPTY;
                this.northeast = TileType.VALUE_EMPTY;
                this.west = TileType.VALUE_EMPTY;
                this.center = TileType.VALUE_ROOM2;
                this.east = TileType.VALUE_EMPTY;
                this.southwest = TileType.VALUE_EMPTY;
                this.south = TileType.VALUE_ROOM2;
                this.southeast = TileType.VALUE_EMPTY;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            case NeighborRequirementPreset.Room2Deadend_SOUTH:
                this.northwest = TileType.VALUE_EMPTY;
                this.north = TileType.VALUE_ROOM2;
                this.northeast = TileType.VALUE_EMPTY;
                this.west = TileType.VALUE_EMPTY;
                this.center = TileType.VALUE_ROOM2;
                this.east = TileType.VALUE_EMPTY;
                this.southwest = TileType.VALUE_EMPTY;
                this.south = TileType.VALUE_EMPTY;
                this.southeast = TileType.VALUE_EMPTY;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            case NeighborRequirementPreset.Room2Deadend_EAST:
                this.northwest = TileType.VALUE_EMPTY;
                this.north = TileType.VALUE_EMPTY;
                this.northeast = TileType.VALUE_EMPTY;
                this.west = TileType.VALUE_ROOM2;
                this.center = TileType.VALUE_ROOM2;
                this.east = TileType.VALUE_EMPTY;
                this.southwest = TileType.VALUE_EMPTY;
                this.south = TileType.VALUE_EMPTY;
                this.southeast = TileType.VALUE_EMPTY;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            case NeighborRequirementPreset.Room2Deadend_WEST:
                this.northwest = TileType.VALUE_EMPTY;
                this.north = TileType.VALUE_EMPTY;
                this.northeast = TileType.VALUE_EMPTY;
                this.west = TileType.VALUE_EMPTY;
                this.center = TileType.VALUE_ROOM2;
                this.east = TileType.VALUE_ROOM2;
                this.southwest = TileType.VALUE_EMPTY;
                this.south = TileType.VALUE_EMPTY;
                this.southeast = TileType.VALUE_EMPTY;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
            // The stairs-up code sits at the center, ringed by eight staircase cells, and the cell
            // above must hold the stairs-down code. StairwellDown mirrors this with below
            // requiring stairs-up. These are the only presets that give above or below a real
            // requirement. The ring is unchanged by rotation.
            case NeighborRequirementPreset.StairwellUp:
                this.northwest = TileType.VALUE_STAIRCASE;
                this.north = TileType.VALUE_STAIRCASE;
                this.northeast = TileType.VALUE_STAIRCASE;
                this.west = TileType.VALUE_STAIRCASE;
                this.center = TileType.VALUE_STAIRSUP;
                this.east = TileType.VALUE_STAIRCASE;
                this.southwest = TileType.VALUE_STAIRCASE;
                this.south = TileType.VALUE_STAIRCASE;
                this.southeast = TileType.VALUE_STAIRCASE;
                this.above = TileType.VALUE_STAIRSDOWN;
                this.below = NOREQUIREMENT;
                break;
            case NeighborRequirementPreset.StairwellDown:
                this.northwest = TileType.VALUE_STAIRCASE;
                this.north = TileType.VALUE_STAIRCASE;
                this.northeast = TileType.VALUE_STAIRCASE;
                this.west = TileType.VALUE_STAIRCASE;
                this.center = TileType.VALUE_STAIRSDOWN;
                this.east = TileType.VALUE_STAIRCASE;
                this.southwest = TileType.VALUE_STAIRCASE;
                this.south = TileType.VALUE_STAIRCASE;
                this.southeast = TileType.VALUE_STAIRCASE;
                this.above = NOREQUIREMENT;
                this.below = TileType.VALUE_STAIRSUP;
                break;
            // Only the center is constrained, with the NONEMPTY sentinel. Every other slot,
            // including above and below, is NOREQUIREMENT.
            case NeighborRequirementPreset.NotEmptyTile:
                this.northwest = NOREQUIREMENT;
                this.north = NOREQUIREMENT;
                this.northeast = NOREQUIREMENT;
                this.west = NOREQUIREMENT;
                this.center = NONEMPTY;
                this.east = NOREQUIREMENT;
                this.southwest = NOREQUIREMENT;
                this.south = NOREQUIREMENT;
                this.southeast = NOREQUIREMENT;
                this.above = NOREQUIREMENT;
                this.below = NOREQUIREMENT;
                break;
        }
    }



	/// <summary>
	/// Turns the grid a quarter turn clockwise in place. Each edge value moves one edge clockwise
	/// (north to east, east to south, south to west, west to north), and each corner does the same
	/// (north-west to north-east, and so on). Turns build on the current values: two calls equal
	/// initSouthboundVariant, and four calls restore the grid. Center, above, below and the preset
	/// fields stay as they are.
	/// </summary>
	public void initEastboundVariant()
    {
        this.patternRotated = true;

        //NW-SW-SE-NE-EastReq-NorthReq-WestReq-SouthReq-NorthEast

        short savedNortheast = this.northeast;
        this.northeast = this.northwest;
        this.northwest = this.southwest;
        this.southwest = this.southeast;
        this.southeast = savedNortheast;

        // Edge cycle in the same order. For Doorways_NORTH, ANYROOM leaves north for east and the
        // corridor code leaves south for west.
        short savedEast = this.east;
        this.east = this.north;
        this.north = this.west;
        this.west = this.south;
        this.south = savedEast;
    }

    /// <summary>
    /// Half turn done as four independent swaps of opposite cells (northwest with southeast, north
    /// with south, southwest with northeast, east with west). Each swap undoes itself, so calling
    /// this twice restores the grid. Unlike in the quarter turns, the order of the swaps does not
    /// matter.
    /// </summary>
    public void initSouthboundVariant()
    {
        this.patternRotated = true;

        short savedSoutheast = this.southeast;
        this.southeast = this.northwest;
        this.northwest = savedSoutheast;

        short savedSouth = this.south;
        this.south = this.north;
        this.north = savedSouth;

        short savedSouthwest = this.southwest;
        this.southwest = this.northeast;
        this.northeast = savedSouthwest;

        short savedEast = this.east;
        this.east = this.west;
        this.west = savedEast;
    }

    /// <summary>
    /// Quarter turn anticlockwise, the inverse of initEastboundVariant: north moves to west, west
    /// to south, south to east, east to north, and the corners follow. Calling it right after
    /// initEastboundVariant puts every slot back, though patternRotated stays true.
    /// </summary>
    public void initWestboundVariant()
    {
        this.patternRotated = true;

        // southwest is saved before northwest overwrites it, and the saved value ends the cycle in
        // southeast.
        short savedSouthwest = this.southwest;
        this.southwest = this.northwest;
        this.northwest = this.northeast;
        this.northeast = this.southeast;
        this.southeast = savedSouthwest;

        // Edge cycle. For CorridorDeadend_NORTH the south corridor moves to east, which gives
        // exactly the CorridorDeadend_WEST layout.
        short savedWest = this.west;
        this.west = this.north;
        this.north = this.east;
        this.east = this.south;
        this.south = savedWest;
    }


    #region ICloneable implementation

    /// <summary>
    /// Copies through the nine-value constructor, whose body sets NorthboundPreset to CustomPreset
    /// and leaves the other fields at defaults. The object initializer runs after that body and
    /// overwrites them with this instance's values. Every copied field is a short, bool or enum
    /// value, so a later rotation or initPreset on either object leaves the other unchanged.
    /// Callers receive an object and must cast it back.
    /// </summary>
    public object Clone()
    {
        return new NeighborRequirements(this.northwest, this.north, this.northeast, this.west, this.center, this.east, this.southwest, this.south, this.southeast)
        {
            above = this.above,
            below = this.below,
            NorthboundPreset = this.NorthboundPreset,
            SouthboundPreset = this.SouthboundPreset,
            EastboundPreset = this.EastboundPreset,
            WestboundPreset = this.WestboundPreset,
            patternRotated = this.patternRotated
        };
    }

    #endregion
}
