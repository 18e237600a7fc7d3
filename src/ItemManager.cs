/*
 * Turns a spawn point into at most one pickup. On its first Update it rolls a number, then either
 * instantiates a key, oil or coin prefab (or a candle on TABLE spawns) at its own position and
 * rotation, or destroys itself on an empty roll. Start fills the prefab fields, loading them from
 * Resources paths in build mode or copying them from the DungeonGenerator otherwise. After the
 * player enters the trigger, the pickup glides to the Player. On arrival it raises a
 * PlayerInventory counter, leaves the generator's item lists and destroys both objects.
 */
using UnityEngine;
using System;

[Serializable]
public class ItemManager : MonoBehaviour
{
	[SerializeField]
	public static GameObject key = null;
	[SerializeField]
	public static GameObject coin = null;
	[SerializeField]
	public static GameObject oil = null;
	[SerializeField]
	public static GameObject candle = null;
	
	private int n = 0;
	
	private GameObject obj = null;
	
	[SerializeField]
	public SpawnType type;
	
	private bool triggered = false;
	
	private bool spawned = false;
	
	private DungeonGenerator gen;
	
	private int item = ItemType.NULL;
	
	private bool buildmode = false;
	
	private static bool archived = false;
	
	// Use this for initialization
	void Start () {
		gen = GameObject.Find("Map").GetComponent<DungeonGenerator>();
	
		// Every instance reseeds Unity's global generator with the same itemSeed, so the roll
		// sequence starts over from that seed each time an ItemManager starts.
		UnityEngine.Random.seed = gen.itemSeed;
	
		n = UnityEngine.Random.Range(0, 1000);
	
		buildmode = gen.buildmode;
		
		if(buildmode)
		{
			key = (GameObject) Resources.Load(gen.basepath + gen.keypath);
			coin = (GameObject) Resources.Load(gen.basepath + gen.coinpath);
			oil = (GameObject) Resources.Load(gen.basepath + gen.oilpath);
			candle = (GameObject) Resources.Load(gen.basepath + gen.candlepath);
		}
		else 
		{
			key = gen.key;
			coin = gen.coin;
			oil = gen.bottle;
			candle = gen.candle;
		}
	}
	
	// Update is called once per frame
	void Update () {		
		while(!spawned)
		{
			// The roll covers 0..999. Values 901 to 999 give a key (99 values), 801 to 900 oil
			// (100), 751 to 800 a coin (50), and 401 to 750 a candle, but only on TABLE spawns.
			// Any other value, including exactly 400, leaves item at its initial NULL.
			n = UnityEngine.Random.Range(0, 1000);
			
			if (n > 900)
			{
				item = ItemType.KEY;
				
				obj = Instantiate(key);
				obj.transform.position = gameObject.transform.position;
				obj.transform.rotation = gameObject.transform.rotation;
			}
			else if (n > 800)
			{
				item = ItemType.OIL;
				
				obj = Instantiate(oil);
				obj.transform.position = gameObject.transform.position;
				obj.transform.rotation = gameObject.transform.rotation;
			}
			else if (n > 750)
			{
				item = ItemType.COIN;
				
				obj = Instantiate(coin);
				obj.transform.position = gameObject.transform.position;
				obj.transform.rotation = gameObject.transform.rotation;
			}
			else if (n > 400 && type == SpawnType.TABLE)
			{
				item = ItemType.CANDLE;	
				
				obj = Instantiate(candle);
				obj.transform.position = gameObject.transform.position;
				obj.transform.rotation = gameObject.transform.rotation;
			}
			else if(n < 400)
			{
				item = ItemType.NULL;
			}
			
			// Both branches set spawned, so the loop body runs once. The spawner itself, not the
			// copy, goes into activeitems, and the copy is moved under the spawner's parent.
			if(item != ItemType.NULL && gameObject != null)
			{			
				GameObject.Find("Map").GetComponent<DungeonGenerator>().activeitems.Add(gameObject);
				obj.transform.parent = gameObject.transform.parent;
				spawned = true;
			}
			else
			{
				Destroy(gameObject);
				spawned = true;
			}
		}

		// This check runs on every frame after spawning. Destroy takes effect at the end of the
		// frame, so the rest of this Update still runs.
		if(item == ItemType.NULL)
		{
			Destroy(gameObject);
		}
		
		
		
		// Candles and empty rolls never fly to the player. Other items lerp 4% of the remaining
		// distance each frame and are collected within 0.3 units.
		if(triggered && item != ItemType.CANDLE && item != ItemType.NULL)
		{
			obj.transform.position = Vector3.Lerp(obj.transform.position, GameObject.Find("Player").transform.position, 0.04f);
		
			if(Vector3.Distance(obj.transform.position, GameObject.Find("Player").transform.position) < 0.3f)
			{

				if(item == ItemType.KEY)
				{
					PlayerInventory inv = GameObject.Find("Player").GetComponent<PlayerInventory>();
					inv.keys++;
					
					triggered = false;

					GameObject.Find("Map").GetComponent<DungeonGenerator>().activeitems.Remove(gameObject);
					GameObject.Find("Map").GetComponent<DungeonGenerator>().inactiveitems.Remove(gameObject);
                    Destroy(gameObject);
					Destroy(obj);
				}
				
				if(item == ItemType.COIN)
				{
					PlayerInventory inv = GameObject.Find("Player").GetComponent<PlayerInventory>();
					inv.coins++;
					
					triggered = false;	
					GameObject.Find("Map").GetComponent<DungeonGenerator>().activeitems.Remove(gameObject);
					
					GameObject.Find("Map").GetComponent<DungeonGenerator>().inactiveitems.Remove(gameObject);
                    Destroy(gameObject);
					Destroy(obj);
				}
				
				if(item == ItemType.OIL)
				{
					PlayerInventory inv = GameObject.Find("Player").GetComponent<PlayerInventory>();
					// Oil pickups raise oiltanks, not the oil counter.
					inv.oiltanks++;
					
					triggered = false;
					
					GameObject.Find("Map").GetComponent<DungeonGenerator>().activeitems.Remove(gameObject);
					GameObject.Find("Map").GetComponent<DungeonGenerator>().inactiveitems.Remove(gameObject);
                    Destroy(gameObject);
					Destroy(obj);
				}
			}
		}
	}
	
	
	void OnTriggerEnter(Collider col)
	{
		// Only the player's collider sets this.
		if(col.gameObject.name == "Player")
			triggered = true;	
	}
}

class ItemType
{
	public static int NULL = 0;
	public static int KEY = 1;
	public static int COIN = 2;
	public static int OIL = 3;
	public static int CANDLE = 4;
}
