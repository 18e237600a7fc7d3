/*
 * Each frame, looks up the Player's PlayerInventory and rewrites three TextMesh labels found by
 * name: the keys, the coins, and the oil count over the tank count.
 */
using UnityEngine;

public class HUD : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Every value looks up the Player object again with GameObject.Find; if that object or a
		// label is missing, the call chain throws.
		int keyCount		= GameObject.Find("Player").GetComponent<PlayerInventory>().keys;
		GameObject.Find("KeyCount").GetComponent<TextMesh>().text = "Keys : " + keyCount;

		
		int coinCount	= GameObject.Find("Player").GetComponent<PlayerInventory>().coins;
		GameObject.Find("CoinCount").GetComponent<TextMesh>().text = "Coins : " + coinCount;
		
		
		int oilCount		= GameObject.Find("Player").GetComponent<PlayerInventory>().oil;
		int oilTanks		= GameObject.Find("Player").GetComponent<PlayerInventory>().oiltanks;
		
		GameObject.Find("OilCount").GetComponent<TextMesh>().text = "Oil : " + oilCount + " / " + oilTanks;	
	}
}
