/*
 * Paints the current dungeon level onto this object's texture each frame, one pixel per tile, with
 * the player, stairs and rooms in distinct colors. Update converts the player's world position
 * into grid coordinates and marks a square around it as explored. It then recolors every pixel
 * from DungeonGenerator's map. The exploration map and texture are created lazily on the first
 * update. M toggles drawing.
 */
using UnityEngine;

public class DrawMap : MonoBehaviour 
{
	/**
	 *	Draws the 2d map.
	 */
	
	private		bool            drawmap;
	
	private     MeshRenderer    rend;
	private     Texture2D       texture;
	
	private     int             mapsize;
	private     int             levels;
	private     int             px;
	private     int             py;
	private     int             pz;
	private     int             range;

/// <summary>
/// When true, tiles not yet marked explored are drawn transparent.
/// </summary>
public bool explorable = true;
private bool[,,] explorationmap;
private bool expInit;

private Quaternion startRotation;
/// <summary>
/// When true, rotation is reset to its starting value every frame.
/// </summary>
public bool compassMode = true;


	Vector3     player;
	short[,,]   dungeon;
	Color       c;
	
	void Start()
	{
		drawmap = true;
expInit = false;

startRotation = gameObject.transform.localRotation;
	}

public void initExplorationMap(int mapsize, int levels)
{
// Sized mapsize + 2 on each side to match the texture.
explorationmap = new bool[levels, mapsize + 2, mapsize + 2];
for(int x = 0; x < mapsize; x++)
		{
			for(int y = 0; y < mapsize; y++)
			{
for(int h = 0; h < levels; h++)
{
				explorationmap[h, x, y] = false;
}
			}
		}

expInit = true;
// Update draws into this texture, so it relies on updateExplorationMap having run first.
texture = new Texture2D(mapsize + 2, mapsize + 2);
}

public void updateExplorationMap(int x, int y, int range, int level, int mapsize)
{
if(!expInit)
{
// Uses the levels field, which Update sets before calling.
initExplorationMap(mapsize, levels);
}
	// Offsets run from -range to range - 1. For example, range 3 marks a 6x6 square from offset -3
	// through 2.
	for(int i = -range; i < range; i++)
	{
		for(int j = -range; j < range; j++)
		{
			int _x = x + i;
			int _y = y + j;

			if(level >= levels || level < 0)
			{
				continue;
			}
			// Accepts indices 0 to mapsize, all of which fit the mapsize + 2 array.
			if(_x < 0 || _x > mapsize || _y < 0 || _y > mapsize)
			{
			continue;
			}
			if(!explorationmap[level, _x, _y])
			{
			explorationmap[level, _x, _y] = true;
			}
		}
	}
}

	void Update()
	{
		if(drawmap)
		{
			// Drawing still finishes this frame with drawmap false, so every pixel turns
			// transparent and the map clears.
			if(ControlFreak2.CF2Input.GetKeyDown(KeyCode.M))
			{
				drawmap = false;
			}
			
			rend        = GetComponent<MeshRenderer>();			
			mapsize     = GameObject.Find("Map").GetComponent<DungeonGenerator>().mapsize;
			levels      = GameObject.Find("Map").GetComponent<DungeonGenerator>().m.levels;
			player      = GameObject.Find("Player").transform.position;

if(compassMode)
	{
gameObject.transform.rotation = startRotation;
	}
			
			range       = GameObject.Find("Map").GetComponent<DungeonGenerator>().bufferSize;
			
			// Tiles are 3 units wide and offset by 1.5. For example, x = 4.4 gives floor(5.9 / 3)
			// = 1.
			px          = (int)Mathf.Floor((player.x + 1.5f) / 3.0f);
			// Levels sit 5 units apart going down, and levels / 2 is integer division. For
			// example, with 4 levels, y = 0 gives level 3.
			py          = (int)Mathf.Floor((player.y / -5.0f) + levels / 2 + 1);
			pz          = (int)Mathf.Floor((player.z + 1.5f) / 3.0f);
			
// Adding mapsize / 2 moves the world origin to the center of the grid.
updateExplorationMap( px + (mapsize / 2), pz + (mapsize / 2), range, py, mapsize );

			dungeon     = GameObject.Find("Map").GetComponent<DungeonGenerator>().m.map;
			
			for(int x = 0; x < texture.width; x++)
			{
				for(int y = 0; y < texture.height; y++)
				{

				// An index outside dungeon or explorationmap falls to the catch and leaves a
				// transparent pixel.
				try
				{

					// Checks run in order: empty, not drawing, or unexplored is transparent; the
					// player's cell is red; stairs are blue; rooms are gray; anything else is
					// white.
					c       = dungeon[py, x, y] == TileType.VALUE_EMPTY || !drawmap || (!explorationmap[py, x, y] && explorable) ? new Color(1.0f, 1.0f, 1.0f, 0.0f) :
                            px + mapsize / 2 == x && pz + mapsize / 2 == y ? Color.red :
                            dungeon[py, x, y] == TileType.VALUE_STAIRSUP || dungeon[py, x, y] == TileType.VALUE_STAIRSDOWN || dungeon[py, x, y] == TileType.VALUE_STAIRCASE ? Color.blue :
                            dungeon[py, x, y] == TileType.VALUE_ROOM || dungeon[py, x, y] == TileType.VALUE_ROOM2 ? Color.gray : Color.white;
				}
				catch
				{
					c = new Color(0,0,0,0);
				}
					texture.SetPixel(x, y, c);
				}
			}
			
			// Point filtering keeps each tile a sharp square.
			texture.filterMode 	= FilterMode.Point;
			texture.Apply();
			rend.material.mainTexture 	= texture;
		}
		else
		{
			if(ControlFreak2.CF2Input.GetKeyDown(KeyCode.M))
			{
				drawmap 	= true;
			}
		}
	}
}
