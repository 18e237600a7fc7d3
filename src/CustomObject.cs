/*
 * Serializable description of one placeable object: its prefab and save path, whether and how
 * likely it is generated, the neighbor requirements and avoidance list that limit where it goes,
 * its priority, and its orientation and translation. CustomObjectList wraps an array of these so
 * the whole set can be serialized as one value.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CustomObject
{
	[SerializeField]
	public int id;

	[SerializeField]
	public string name;

	[SerializeField]
	public GameObject slot;

	[SerializeField]
	public string prefabName;

	[SerializeField]
	public string savePathName;

	[SerializeField]
	public bool useChance;

	[SerializeField]
	public bool autoDirectional;

	[SerializeField]
	public float genChance;

	[SerializeField]
	public NeighborRequirements genRequirements;

	[SerializeField]
	public bool useAvoidanceList;

	[SerializeField]
	public List<string> avoidanceList;

	[SerializeField]
	public int globalPriority;

	[SerializeField]
	public TranslationType ttype;

	[SerializeField]
	public OrientationEnum orientation;

	[SerializeField]
	public Vector3 translationv3;

	[SerializeField]
	public Vector4 translationv4;

	[SerializeField]
	public bool toggle;


	/// <summary>
	/// Reads obj.name for prefabName, so obj must not be null. It zeroes both translations and
	/// starts with no neighbor requirements; genChance, useChance and the other unset fields keep
	/// their defaults.
	/// </summary>
	public CustomObject( int id, string name, GameObject obj, TranslationType ttype )
	{
		this.id 				= id;
		this.name 				= name; 
		this.slot 				= obj;
		this.ttype              = ttype;
		this.prefabName 		= obj.name;
		this.translationv3		= Vector3.zero;
		this.translationv4		= Vector4.zero;
		this.genRequirements 	= new NeighborRequirements( NeighborRequirementPreset.NoRequirements );
	}

	/// <summary>
	/// Every field keeps its default, so genRequirements and avoidanceList stay null until set.
	/// </summary>
	public CustomObject()
	{

	}

	public void setTranslationV3( Vector3 v )
	{
		this.translationv3 = v;
	}

	public void setTranslationV4( Vector4 v )
	{
		this.translationv4 = v;
	}

	public int getID()
	{
		return id;
	}
}

[System.Serializable]
public class CustomObjectList 
{

	[SerializeField]
	public CustomObject[] customObjects;

}
