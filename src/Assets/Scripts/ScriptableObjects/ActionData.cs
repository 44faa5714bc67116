/*
 * Asset holding an action's display name, technical name, description and icon, created from the
 * Data menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Action", menuName = "Data/Action Data")]
public class ActionData : ScriptableObject
{
    [Header("Action Data")]
    public string actionName;
    public string actionTechnicalName;
    public string actionDescription;
    public Sprite actionIcon;
}
