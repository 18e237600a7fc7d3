/*
 * Three spawn kinds, numbered 0 to 2 in declaration order.
 */
using UnityEngine;

public enum SpawnType
{
	TABLE,
	DRAWER,
	BOX
}
