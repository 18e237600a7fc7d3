/*
 * Stores one CustomObjectList as a Unity asset.
 */
using UnityEngine;


public class CustomObjectListContainer : ScriptableObject 	
{
	[SerializeField]
	public CustomObjectList list;
}
