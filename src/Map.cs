/*
 * Builds and stores a multi-level tile grid, map[level, x, y], two cells larger than mapsize on x
 * and y so that reads of neighbouring cells near the edges stay in bounds. generateMap carves four
 * corridors from the last goal position and marks the spawn there. It then grows rooms from the
 * entrance tiles the corridors left, repeats until a corridor tile exists, and finally blanks
 * entrances that touch no room. Corridors recurse into branches, and their staircases carve
 * corridors on neighbouring levels through generateAt. All randomness comes from one System.Random
 * seeded with seed, and the save and load methods share one plain text format.
 */
using System;
using System.Linq;
using System.IO;
using UnityEngine;

[Serializable]
public class Map
{
	public short[,,] map = null;
	[SerializeField]
	private short[,] roommap = null;
	public int[] genmap = null;
	
	private System.Random r = null;
	
	public int levels;
	public int currentLevel;
	
	public int mapsize;
	public int corridors = 0;
	public int seed;
	
	public float endchance;
	public float branchchance;
	public float stairchance;
	
	public float roomchance;
	
	public int nextSpnX;
	public int nextSpnY;
	
	public int lastgoalx;
	public int lastgoaly;
	
	public Map(int size, int seed, int levels, float endchance, float branchchance, float stairchance, float roomchance)
	{
		this.mapsize = size;
		this.levels = levels;
		
		this.endchance = endchance;
		this.branchchance = branchchance;
		this.stairchance = stairchance;
		
		this.roomchance = roomchance;
		
		map = new short[levels, size + 2, size + 2];
		genmap = new int[levels];
		
		this.seed = seed;
		
		r = new System.Random(seed);
		
		// clear runs while currentLevel is still 0, so it writes the empty value into level 0
		// only; the other levels keep the array's default zeros.
		clear();
		
		lastgoalx = mapsize / 2;
		lastgoaly = mapsize / 2;
		currentLevel = (levels / 2);
	}
	
	public Map()
	{
		
	}
	
	public void clear()
	{
		// Only the current level is blanked, within the unpadded mapsize square. The flag resets
		// sit inside the loop, so when mapsize is 0 they are not reset.
		for (int y = 0; y < mapsize; y++)
		{
			for (int x = 0; x < mapsize; x++)
			{
				map[currentLevel, x, y] = TileType.VALUE_EMPTY;
				goalplaced = false;
				
				wait = false;
				
				corridors = 0;
			}
		}
		
		for (int i = 0; i < levels; i++)
		{
			genmap[i] = 0;
		}
		
		lastgoalx = mapsize / 2;
		lastgoaly = mapsize / 2;
	}
	
	/// <summary>
	/// goalplaced turns true once a goal tile is written, and only clear resets it; wait records
	/// whether the most recent corridor step, in any recursive call, branched.
	/// </summary>
	public bool wait = false;
	public bool goalplaced = false;

	
	public void generateMap(int roomrand, int roomsize)
	{	
		//Generate a map with a valid output.
		do{
		//Start from the last goal location.
		
			int gx = lastgoalx;
			// Corridor length grows with the level: mapsize 50 on level 2 gives 50 + 50·8 = 450
			// steps, although the edge checks stop a straight run before mapsize.
			int gy = lastgoaly;
			
			//Set corridors.
			generateCorridor(gx, gy, mapsize + mapsize * (currentLevel * 4), 1, 0, currentLevel);
			generateCorridor(gx, gy, mapsize + mapsize * (currentLevel * 4), -1, 0, currentLevel);
			generateCorridor(gx, gy, mapsize + mapsize * (currentLevel * 4), 0, 1, currentLevel);
			generateCorridor(gx, gy, mapsize + mapsize * (currentLevel * 4), 0, -1, currentLevel);
			
			//Generate spawn.
			map[currentLevel, gx, gy] = TileType.VALUE_SPAWN;
			
			//Generate rooms
			growRooms(roomsize, roomrand);
			
		}while(!confirmGeneration());
		
		//Remove entrances that do not lead to a room.
		cleanFakeEntrances();
	}
	
	/// <summary>
	/// Scans every level and succeeds on the first corridor tile found. The spawn overwrites the
	/// corridors' shared start tile, so at least one more corridor tile is needed. Failed passes
	/// are not cleared; the next pass draws on top of them with later random numbers.
	/// </summary>
	public bool confirmGeneration()
	{
		for (int y = 0; y < mapsize; y++)
		{
			for (int x = 0; x < mapsize; x++)
			{
				for (int l = 0; l < levels; l++)
				{
					if(map[l, x, y] == TileType.VALUE_CORRIDOR)
					{
						return true;
					}
				}
			}
		}
		
		return false;
	}
	
	public void nextLevel()
	{
		currentLevel++;
		
		if(currentLevel >= levels)
		{
			currentLevel = 0;
		}
	}
	
	public bool generateAt(int spawnx, int spawny, int level)
	{
		// Rejects an out-of-range level or start. A valid call carves four corridors of length
		// mapsize on that level and returns true; an invalid call changes nothing and returns
		// false.
		bool fail = (level < 0 || level >= levels || spawnx < 0 || spawnx >= mapsize || spawny < 0 || spawny > mapsize);
		
		if(!fail)
		{
			generateCorridor(spawnx, spawny, mapsize, 1, 0, level);
			generateCorridor(spawnx, spawny, mapsize, -1, 0, level);
			generateCorridor(spawnx, spawny, mapsize, 0, 1, level);
			generateCorridor(spawnx, spawny, mapsize, 0, -1, level);
		}
		
		return !fail;
	}
	
	/// <summary>
	/// Links currentLevel to currentLevel + lvld with a 3×3 block. The centre is shifted d cells
	/// along x (or along y when horizontal). It holds STAIRSUP on the lower level and STAIRSDOWN on
	/// the upper one, and its eight neighbours become STAIRCASE on both levels. Keeping x and y
	/// more than 4 cells from each edge keeps the block inside the grid.
	/// </summary>
	public void generateStaircase(int x, int y, int currentLevel, int d, int lvld, bool horizontal)
	{
		//Check for invalid placements.
		if((currentLevel == 0 && lvld < 0) || (currentLevel == levels - 1 && lvld > 0))
		{
			return;
		}
		else if(x <= 4 || y <= 4 || x >= mapsize - 4 || y >= mapsize - 4)
		{
			return;
		}
		
		// The target level's corridors start at the unshifted cell, which lies inside the block
		// and is then overwritten. For example, x 10, y 10, d -1, not horizontal gives centre (9,
		// 10) and a block covering x 8..10, y 9..11.
		generateAt(x, y, currentLevel + lvld);
		
		if(horizontal)
		{
			y += d;
		}
		else
		{
			x += d;
		}
		
		if (lvld > 0)
		{
		
			map[currentLevel, x, y] = TileType.VALUE_STAIRSUP;
			map[currentLevel + lvld, x, y] = TileType.VALUE_STAIRSDOWN;
		}
		else
		{
			
			map[currentLevel, x, y] = TileType.VALUE_STAIRSDOWN;
			map[currentLevel + lvld, x, y] = TileType.VALUE_STAIRSUP;
		}
		map[currentLevel, x + 1, y] = TileType.VALUE_STAIRCASE;
		map[currentLevel + lvld, x + 1, y] = TileType.VALUE_STAIRCASE;
		
		map[currentLevel, x - 1, y] = TileType.VALUE_STAIRCASE;
		map[currentLevel + lvld, x - 1, y] = TileType.VALUE_STAIRCASE;
			
		map[currentLevel, x + 1, y + 1] = TileType.VALUE_STAIRCASE;
		map[currentLevel + lvld, x + 1, y + 1] = TileType.VALUE_STAIRCASE;
		
		map[currentLevel, x, y + 1] = TileType.VALUE_STAIRCASE;
		map[currentLevel + lvld, x, y + 1] = TileType.VALUE_STAIRCASE;
		
		map[currentLevel, x - 1, y + 1] = TileType.VALUE_STAIRCASE;
		map[currentLevel + lvld, x - 1, y + 1] = TileType.VALUE_STAIRCASE;
		
		
		map[currentLevel, x + 1, y - 1] = TileType.VALUE_STAIRCASE;
		map[currentLevel + lvld, x + 1, y - 1] = TileType.VALUE_STAIRCASE;
		
		map[currentLevel, x, y - 1] = TileType.VALUE_STAIRCASE;
		map[currentLevel + lvld, x, y - 1] = TileType.VALUE_STAIRCASE;
		
		map[currentLevel, x - 1, y - 1] = TileType.VALUE_STAIRCASE;
		map[currentLevel + lvld, x - 1, y - 1] = TileType.VALUE_STAIRCASE;
	}
	
	
	/// <summary>
	/// Walks up to length - 1 cells from (sx, sy) in the given direction. It stops at the border
	/// band, at any non-empty cell, on a random dead end, or when it places a goal. Apart from the
	/// start cell, corridor cells are only written onto empty tiles. Each cell may also add
	/// branches, an entrance beside it and a staircase.
	/// </summary>
	public void generateCorridor(int sx, int sy, int length, int horizontal, int vertical, int currentLevel)
	{
		//Initialize some variables.
		int x = sx;
		int y = sy;
		
		//Check for overrun and end procedure if found true.
		if(sx < 0 || sx >= mapsize || sy < 0 || sy >= mapsize)
		{
			return;
		}
		
		//Set starting block as corridor.
		map[currentLevel, x, y] = TileType.VALUE_CORRIDOR;
		
		//Loop until the end or overrun.
		for(int i = 1; i < length; i++)
		{
			
			// With mapsize 50, a run east from x 20 lays corridor up to x 47, blanks x 48 and
			// stops, so stepped cells stay within 2..mapsize-3.
			x = (sx + i * horizontal);
			y = (sy + i * vertical);
			
			//First overrun check. Will allow corridors to end exactly one block before end of the map.
			if(x <= 0 || x >= mapsize - 1 || y <= 0 || y >= mapsize - 1)
			{
				return;
			}
			//Second overrun check. Will change the last block of a corridor into an empty one.
			else if(x <= 1 || x >= mapsize - 2 || y <= 1 || y >= mapsize - 2)
			{
				//Overrun check success. Set corridor as empty and end procedure.
				map[currentLevel, x, y] = TileType.VALUE_EMPTY;
				return;
			}
			
			//Confirm that the current block is empty.
			else if(map[currentLevel, x, y] != TileType.VALUE_EMPTY)
			{
				return;
			}
			
			//Randomly remove section of corridors to create dead ends.
			else if(r.Next(1000) % (int)(18f / endchance) == 0)
			{
				//Set current block as empty and end procedure.
				map[currentLevel, x, y] = TileType.VALUE_EMPTY;
				// For endchance 0.5 the divisor is 36, which matches 28 of the 1000 values, about
				// 2.8% per cell. An endchance above 18 truncates the divisor to 0, and the modulo
				// throws DivideByZeroException.
				return;
			}
			
			//Set current block as corridor if it's an empty block and not dead end.
			map[currentLevel, x, y] = TileType.VALUE_CORRIDOR;
			corridors++;
			
			//Randomly create an intersection.
			if(r.Next(1000) % (r.Next((int)(12f /  branchchance)) + 4) == 0){
			
				// The branch divisor is a random 4..(int)(12 / branchchance) + 3, so the odds
				// change per cell. A branch starts at the neighbouring cell on a random side with
				// half the length, halving again at each nesting level until only its start cell
				// is laid.
				int hoz = 0;
			
				if(r.Next(10) % 2 == 0)
					hoz = 1;
				else
					hoz = -1;
				
				if(horizontal != 0)
				{
					//Create new corridors.
					generateCorridor(x, y + hoz, length / 2, 0, hoz, currentLevel);
				
					// This float modulo uses 20 when branchchance is 0.5, which matches 50 of 1000
					// values, so an opposite branch appears 5% of the time.
					if(r.Next(1000) % (10f / branchchance) == 0f)
					generateCorridor(x, y - hoz, length / 2, 0, -hoz, currentLevel);
				}
				else
				{
					//Create new corridors.
					generateCorridor(x + hoz, y, length / 2, hoz, 0, currentLevel);
				
					if(r.Next(1000) % (10f / branchchance) == 0f)
					generateCorridor(x - hoz, y, length / 2, -hoz, 0, currentLevel);
				}
				
				wait = true;
			}
			else
			{
				wait = false;
			}
			
			//Randomly create an entrance to a new room.
			if(r.Next(1000) % (int)(4f / roomchance) == 0)
			{
				// With roomchance 0.1 the divisor is 40, which matches 25 of 1000 values, 2.5% per
				// cell. The entrance goes on a random side across the corridor and overwrites
				// whatever is there.
				int yi = 0;
				
				if(r.Next(100) % 2 == 0)
					yi = 1;
				else
					yi = -1;
				
				//Generate both types of entrances. 
				if(horizontal != 0){
					if(r.Next(100) % 2 == 0)
						map[currentLevel, x, y + yi] = TileType.VALUE_ENTRANCE;
					else
						map[currentLevel, x, y + yi] = TileType.VALUE_ENTRANCE2;
				}
				else{
					if(r.Next(100) % 2 == 0)
						map[currentLevel, x + yi, y] = TileType.VALUE_ENTRANCE;
					else
						map[currentLevel, x + yi, y] = TileType.VALUE_ENTRANCE2;
				}
			}
			
			//Randomly generate a staircase between levels.
			if(r.Next(1000) % (int)(150f / stairchance) == 0)
			{
				// dc shifts the staircase centre along x; dd picks the level above or below.
				int dc = r.Next(10) % 2 == 0? 1 : -1;
				int dd = r.Next(10) % 2 == 0? 1 : -1;
				
				generateStaircase(x, y, currentLevel, dc, dd, false);
			}
			
			//Generate a random number and generate a goal if it's the lucky number.
			if (r.Next(10000) % 710 == 0)
			{
				//Generate goal.
					map[currentLevel, x, y] = TileType.VALUE_GOAL;
					
					// The goal test matches 15 of 10000 values, 0.15% per cell. A goal ends only
					// this corridor, and its cell becomes the start of the next generateMap.
					lastgoalx = x;
					lastgoaly = y;
					
					goalplaced = true;
					
					return;
			}
		}	
	}
	
	/// <summary>
	/// An entrance survives only if one of its four direct neighbours is a ROOM or ROOM2 tile; a
	/// MOBSPAWN neighbour alone does not keep it.
	/// </summary>
	public void cleanFakeEntrances()
	{
		for(int y = 0; y < mapsize; y++)
		{
			for(int x = 0; x < mapsize; x++)	
			{
				for(int l = 0; l < levels; l++)
				{
					if(map[l, x, y] == TileType.VALUE_ENTRANCE || map[l, x, y] == TileType.VALUE_ENTRANCE2)
					{
						if(map[l, x - 1, y] == TileType.VALUE_ROOM || map[l, x + 1, y] == TileType.VALUE_ROOM || 
							map[l, x, y + 1] == TileType.VALUE_ROOM || map[l, x, y - 1] == TileType.VALUE_ROOM ||
							map[l, x - 1, y] == TileType.VALUE_ROOM2 || map[l, x + 1, y] == TileType.VALUE_ROOM2 ||
							map[l, x, y + 1] == TileType.VALUE_ROOM2 || map[l, x, y - 1] == TileType.VALUE_ROOM2)
						{
						
						}
						else
						{
							map[l, x, y] = TileType.VALUE_EMPTY;
						}
						
					}
				}
			}
		}
	}
	
	public void growRooms(int roomsize, int roomrand)
	{
		for(int y = 0; y <= mapsize; y++)
		{
			for(int x = 0; x <= mapsize; x++)	
			{
				for(int l = levels; l >= 0; l--)
				{
					bool collide = false;
					
					//Make sure the room doesn't start generation near edge.
					if(x >= roomsize + roomrand && x <= mapsize - (roomsize + roomrand) && y >= roomsize + roomrand && y <= mapsize - (roomsize + roomrand))
					{
						if(l >= 0 && l <= levels - 1)
						{
				
							//Check for entrance type 1.
							if(map[l, x, y] == TileType.VALUE_ENTRANCE)
							{
								//Make sure empty blocks are behind entrance.
								if(map[l, x - 1, y] == TileType.VALUE_EMPTY || map[l, x + 1, y] == TileType.VALUE_EMPTY || map[l, x, y + 1] == TileType.VALUE_EMPTY || map[l, x, y - 1] == TileType.VALUE_EMPTY)
								{
									//Check for a corridor or entrance in every direction of the generation shape.
									for(int ix = -(r.Next(roomrand) + roomsize); ix <= r.Next(roomrand) + roomsize; ix++)
									{
										// Each loop bound calls r.Next: the lower bound is drawn
										// once, but the upper bound is drawn again at every check.
										// Each loop ends at the first offset that exceeds a fresh
										// draw, so room shapes vary.
										for(int iy = -(r.Next(roomrand) + roomsize); iy <= r.Next(roomrand) + roomsize; iy++)
										{	
											collide = false;
											
											//Make sure not to collide with anything but air. Also check around for diagonal collision.
											for(int i = -1; i <= 1; i++)
											{
												for(int j = -1; j <= 1; j++)
												{
													if(map[l, x + ix + i, y + iy + j] == TileType.VALUE_CORRIDOR ||
														map[l, x + ix + i, y + iy + j] == TileType.VALUE_ROOM2 ||
														map[l, x + ix + i, y + iy + j] == TileType.VALUE_ENTRANCE2 ||
														map[l, x + ix + i, y + iy + j] == TileType.VALUE_STAIRCASE)
													{
														collide = true;
													}
												}
											}
											
											// A cell is skipped if its 3×3 neighbourhood holds a
											// corridor, a staircase or tiles of the other room
											// type. The entrance cell touches its corridor, so it
											// normally stays an entrance. One cell in 20 (50 of
											// 1000 values) becomes MOBSPAWN.
											if(!collide)
											{
												//Draw room.
												map[l, x + ix, y + iy] = (r.Next(1000) % 20 != 0)? TileType.VALUE_ROOM : TileType.VALUE_MOBSPAWN;
											}
										}
									}
								}
								else
								{
									map[l, x, y] = TileType.VALUE_EMPTY;
								}
							}
							
							//Check for entrance type 2.
							if(map[l, x, y] == TileType.VALUE_ENTRANCE2)
							{
								//Make sure empty blocks are behind entrance.
								if(map[l, x - 1, y] == TileType.VALUE_EMPTY || map[l, x + 1, y] == TileType.VALUE_EMPTY || map[l, x, y + 1] == TileType.VALUE_EMPTY || map[l, x, y - 1] == TileType.VALUE_EMPTY)
								{
									//Check for a corridor or entrance in every direction of the generation shape.
									for(int ix = -(r.Next(roomrand) + roomsize); ix <= r.Next(roomrand) + roomsize; ix++)
									{
										// The second entrance type avoids ROOM and ENTRANCE tiles
										// instead, so ROOM and ROOM2 cells are not drawn next to
										// each other, while rooms of one type may merge.
										for(int iy = -(r.Next(roomrand) + roomsize); iy <= r.Next(roomrand) + roomsize; iy++)
										{	
											collide = false;
											
											//Make sure not to collide with anything but air. Also check around for diagonal collision.
											for(int i = -1; i <= 1; i++)
											{
												for(int j = -1; j <= 1; j++)
												{
													if(map[l, x + ix + i, y + iy + j] == TileType.VALUE_CORRIDOR ||
														map[l, x + ix + i, y + iy + j] == TileType.VALUE_ROOM ||
														map[l, x + ix + i, y + iy + j] == TileType.VALUE_ENTRANCE ||
														map[l, x + ix + i, y + iy + j] == TileType.VALUE_STAIRCASE)
													{
														collide = true;
													}
												}
											}
											
											if(!collide)
											{
												//Draw room.
												map[l, x + ix, y + iy] = (r.Next(1000) % 20 != 0)? TileType.VALUE_ROOM2 : TileType.VALUE_MOBSPAWN;
											}
										}
									}
								}
								else
								{
									map[l, x, y] = TileType.VALUE_EMPTY;
								}
							}
						}
					}
				}
			}
		}
	}
	
	//Saving maps.
	public void saveMap(string path, short[,,] data, int mapsize, int seed, int levels)
	{
		// Writes three header lines, a '-' line, then one value per line in level, x, y order over
		// the unpadded square; for example, 3 levels at mapsize 50 give 7500 value lines. The
		// padding is not written, and the arguments, not the fields, decide what is saved.
		StreamWriter w = new StreamWriter(path);
		
		w.WriteLine("Mapsize =" + mapsize);
		w.WriteLine("Seed =" + seed);
		w.WriteLine("Levels =" + levels);
		w.WriteLine("-");
		
		for(int l = 0; l < levels; l++)
		{
			for(int i = 0; i < mapsize; i++)
			{
				for(int j = 0; j < mapsize; j++)
				{
					w.WriteLine(data[l, i, j].ToString());
				}
			}
		}
		
		w.Close();
	}
	
	public void loadMap(string path)
	{
		StreamReader reader = new StreamReader(path);
		
		
		// With fewer than three lines, ReadLine returns null and Replace throws. A header value
		// that fails to parse is logged and left at 0, and a size or level count of 0 yields an
		// empty grid.
		string msize = reader.ReadLine().Replace("Mapsize =", string.Empty);
		string seed = reader.ReadLine().Replace("Seed =", string.Empty);
		string levels = reader.ReadLine().Replace("Levels =", string.Empty);
		
		int msizei = 0;
		int seedi = 0;
		int leveli = 0;
		
		try
		{
			msizei = int.Parse(msize);
		}
		catch
		{
			Debug.Log("Map Corrupted / " + msize);
		}
		try
		{
			seedi = int.Parse(seed);
		}
		catch
		{
			Debug.Log("Map Corrupted / " + seed);
		}
		try
		{
			leveli = int.Parse(levels);
		}
		catch
		{
			Debug.Log("Map Corrupted / " + levels);
		}
		
		reader.ReadLine();
		
		// Padded as the constructor pads it, so the generators' neighbour reads stay inside.
		short[,,] newMap = new short[leveli, msizei + 2, msizei + 2];
		
		for(int l = 0; l < leveli; l++)
		{
			for(int i = 0; i < msizei; i++)
			{
				for(int j = 0; j < msizei; j++)
				{
					try
					{
						// A bad value is logged and leaves the cell at 0. Past the end of the file
						// ReadLine returns null and the parse throws, so a short file logs once
						// per missing cell.
						newMap[l, i, j] = short.Parse(reader.ReadLine());
					}
					catch
					{
						Debug.Log("Map Corrupted");
					}
				}
			}
		}
		
		reader.Close();
		// Only the size, seed, generator, level count and tiles change; currentLevel, genmap and
		// the last goal position keep their previous values.
		mapsize = msizei;
		this.seed = seedi;
		this.r = new System.Random(seedi);
		this.levels = leveli;
		map = newMap;
	}
	
	public void loadMapFromString(string text)
	{
		StringReader reader = new StringReader(text);
		
		
		string msize = reader.ReadLine().Replace("Mapsize =", string.Empty);
		string seed = reader.ReadLine().Replace("Seed =", string.Empty);
		string levels = reader.ReadLine().Replace("Levels =", string.Empty);
		
		int msizei = 0;
		int seedi = 0;
		int leveli = 0;
		
		try
		{
			msizei = int.Parse(msize);
		}
		catch
		{
			Debug.Log("Map Corrupted / " + msize);
		}
		try
		{
			seedi = int.Parse(seed);
		}
		catch
		{
			Debug.Log("Map Corrupted / " + seed);
		}
		try
		{
			leveli = int.Parse(levels);
		}
		catch
		{
			Debug.Log("Map Corrupted / " + levels);
		}
		
		reader.ReadLine();
		
		short[,,] newMap = new short[leveli, msizei + 2, msizei + 2];
		
		for(int l = 0; l < leveli; l++)
		{
			for(int i = 0; i < msizei; i++)
			{
				for(int j = 0; j < msizei; j++)
				{
					try
					{
						newMap[l, i, j] = short.Parse(reader.ReadLine());
					}
					catch
					{
						Debug.Log("Map Corrupted");
					}
				}
			}
		}
		
		mapsize = msizei;
		this.seed = seedi;
		this.r = new System.Random(seedi);
		this.levels = leveli;
		map = newMap;
	}
}
