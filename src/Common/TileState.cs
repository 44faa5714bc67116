/*
 * Lists a tile's condition (normal, empowered or cursed), with Idle as the default.
 */
using UnityEngine;

public enum TileState
{
    Idle,
    Empowered,
    Cursed
}
