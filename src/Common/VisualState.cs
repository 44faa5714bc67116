/*
 * Display sides: face up, face down, or face down and selectable.
 */
using UnityEngine;

public enum VisualState
{
    FaceUp,
    FaceDown,
    FaceDownSelectable
}
