/*
 * Tile terrains as bit flags, so one value can combine several types.
 */
using UnityEngine;
using System;

[Flags]
public enum TileType
{
    None = 0,
    Prairie = 1 << 0,
    Water = 1 << 1,
    CropField = 1 << 2,
    Grapes = 1 << 3,
    Mountain = 1 << 4,
    Forest = 1 << 5,
    SugarCane = 1 << 6,
    All = ~0
}
