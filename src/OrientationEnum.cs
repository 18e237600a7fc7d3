/*
 * Orientation choices: Automatic is zero, followed by four compass headings.
 */
using UnityEngine;

[System.Serializable]
public enum OrientationEnum
{
	Automatic,
	Northbound,
	Southbound,
	Eastbound,
	Westbound
}
