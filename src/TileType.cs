/*
 * Names short codes for grid cell kinds, from 0 for empty to 12 for a mob spawn, with 1 marking a
 * cell not yet loaded. The fields are static but not read-only, so any code can reassign them.
 */
using System;
using UnityEngine;

[Serializable]
public class TileType
{
    public static short VALUE_NOTLOADED = 1;
    public static short VALUE_EMPTY = 0;
    public static short VALUE_CORRIDOR = 2;
    public static short VALUE_ENTRANCE = 3;
    public static short VALUE_ENTRANCE2 = 4;
    public static short VALUE_GOAL = 5;
    public static short VALUE_SPAWN = 6;
    public static short VALUE_ROOM = 7;
    public static short VALUE_ROOM2 = 8;
    public static short VALUE_STAIRSUP = 9;
    public static short VALUE_STAIRSDOWN = 10;
    public static short VALUE_STAIRCASE = 11;
    public static short VALUE_MOBSPAWN = 12;
}
