/*
 * Holds a 3x3 pattern of tile requirements: a center cell and its eight neighbors, each starting
 * at NOREQUIREMENT. loadPattern and savePattern turn the pattern into nine shorts and back. Both
 * take them in the same order, row by row from the top-left, so values round-trip when callers
 * keep that order.
 */
using UnityEngine;

public class CustomPatternCreator {

	public TileTypeEnum north 		= TileTypeEnum.NOREQUIREMENT;
	public TileTypeEnum northeast 	= TileTypeEnum.NOREQUIREMENT;
	public TileTypeEnum northwest 	= TileTypeEnum.NOREQUIREMENT;
	public TileTypeEnum center 		= TileTypeEnum.NOREQUIREMENT;
	public TileTypeEnum east 		= TileTypeEnum.NOREQUIREMENT;
	public TileTypeEnum west 		= TileTypeEnum.NOREQUIREMENT;
	public TileTypeEnum south 		= TileTypeEnum.NOREQUIREMENT;
	public TileTypeEnum southeast 	= TileTypeEnum.NOREQUIREMENT;
	public TileTypeEnum southwest 	= TileTypeEnum.NOREQUIREMENT;

	
	public CustomPatternCreator()
	{
		this.resetPattern();
	}

	/// <summary>
	/// Clearing every cell to NOREQUIREMENT leaves a pattern that places no constraint on the
	/// center or any neighbor.
	/// </summary>
	public void resetPattern()
	{
		this.northwest 	= TileTypeEnum.NOREQUIREMENT;
		this.north 		= TileTypeEnum.NOREQUIREMENT;
		this.northeast 	= TileTypeEnum.NOREQUIREMENT;
		this.west 		= TileTypeEnum.NOREQUIREMENT;
		this.center 	= TileTypeEnum.NOREQUIREMENT;
		this.east 		= TileTypeEnum.NOREQUIREMENT;
		this.southwest 	= TileTypeEnum.NOREQUIREMENT;
		this.south 		= TileTypeEnum.NOREQUIREMENT;
		this.southeast  = TileTypeEnum.NOREQUIREMENT;
	}

	/// <summary>
	/// Each short is cast straight into TileTypeEnum, so the numbers must match the enum's
	/// underlying values.
	/// </summary>
	public void loadPattern( short northwest, short north, short northeast, short west, short center, short east, short southwest, short south, short southeast )
	{
		this.northwest 	= (TileTypeEnum) northwest;
		this.north 		= (TileTypeEnum) north;
		this.northeast 	= (TileTypeEnum) northeast;
		this.west 		= (TileTypeEnum) west;
		this.center 	= (TileTypeEnum) center;
		this.east 		= (TileTypeEnum) east;
		this.southwest 	= (TileTypeEnum) southwest;
		this.south 		= (TileTypeEnum) south;
		this.southeast  = (TileTypeEnum) southeast;
	}
	
	/// <summary>
	/// Does the reverse of loadPattern, in the same order, and overwrites all nine of the caller's
	/// variables.
	/// </summary>
	public void savePattern(ref short northwest, ref short north, ref short northeast, ref short west, ref short center, ref short east, ref short southwest, ref short south, ref short southeast)
	{
		northwest 	= (short) this.northwest;
		north 		= (short) this.north;
		northeast 	= (short) this.northeast;
		west 		= (short) this.west;
		center 		= (short) this.center;
		east 		= (short) this.east;
		southwest 	= (short) this.southwest;
		south 		= (short) this.south;
		southeast   = (short) this.southeast;
	}
}
