/*
 * Neighbor requirement presets, which Unity stores as their integer positions because no member
 * has an explicit value, so inserting or reordering members shifts every later number. Single-tile
 * and area presets come first, then seven directional groups, then automatic orientations and
 * stairwells.
 */
using UnityEngine;

[System.Serializable]
public enum NeighborRequirementPreset
{
   NoRequirements,
   CustomPreset,
   SavedCustom,
   NotEmptyTile,
   CorridorTile,
   RoomTiles,
   RoomType1Tile,
   RoomType2Tile,
   EntranceTiles,
   EntranceType1Tile,
   EntranceType2Tile,
   FourWayCorridor,
   CorridorArea,
   CorridorPillar,
   RoomType1Area,
   RoomType1Pillar,
   RoomType2Area,
   RoomType2Pillar,
   /// <summary>
   /// Each directional group is four consecutive values in NORTH, SOUTH, EAST, WEST order, for
   /// example Doorways_NORTH 18 to Doorways_WEST 21; only NORTH lacks HideInInspector.
   /// </summary>
   Doorways_NORTH,
   [HideInInspector] Doorways_SOUTH,
   [HideInInspector] Doorways_EAST,
   [HideInInspector] Doorways_WEST,
   DoorwayType1_NORTH,
   [HideInInspector] DoorwayType1_SOUTH,
   [HideInInspector] DoorwayType1_EAST,
   [HideInInspector] DoorwayType1_WEST,
   DoorwayType2_NORTH,
   [HideInInspector] DoorwayType2_SOUTH,
   [HideInInspector] DoorwayType2_EAST,
   [HideInInspector] DoorwayType2_WEST,
   CorridorDeadend_NORTH,
   [HideInInspector] CorridorDeadend_SOUTH,
   [HideInInspector] CorridorDeadend_EAST,
   [HideInInspector] CorridorDeadend_WEST,
   RoomsDeadend_NORTH,
   [HideInInspector] RoomsDeadend_SOUTH,
   [HideInInspector] RoomsDeadend_EAST,
   [HideInInspector] RoomsDeadend_WEST,
   Room1Deadend_NORTH,
   [HideInInspector] Room1Deadend_SOUTH,
   [HideInInspector] Room1Deadend_EAST,
   [HideInInspector] Room1Deadend_WEST,
   Room2Deadend_NORTH,
   [HideInInspector] Room2Deadend_SOUTH,
   [HideInInspector] Room2Deadend_EAST,
   [HideInInspector] Room2Deadend_WEST,
   AutomaticEastbound,
   AutomaticSouthbound,
   AutomaticWestbound,
   StairwellUp,
   StairwellDown
}
