/*
 * Tile kind codes; Empty is 0, and members from Corridor onward run 2 to 12.
 */
using UnityEngine;

public enum TileTypeEnum
{
	Empty,
	Corridor=2,
	Entrance,
	Entrance2,
	Goal,
	Spawn,
	Room,
	Room2,
	StairsUp,
	StairsDown,
	Staircase,
	MobSpawn,
	/// <summary>
	/// These four codes are set far above the 0 to 12 tile range.
	/// </summary>
	NOREQUIREMENT=9999,
	ANYROOM = 9990,
	ANYENTRANCE=9909,
	NONEMPTY=9099
}
