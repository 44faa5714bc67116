/*
 * Shared UI colours used for calendar cells, cards and the freeze background.
 */
using UnityEngine;

public static class Constants
{
    /// <summary>
    /// Color32 channels range 0–255 and convert implicitly to Color. The float constructors take
    /// values from 0 to 1 and default alpha to 1.
    /// </summary>
    public static readonly Color COLOR_TAXES             = new Color32(239, 74, 74, 255);    // #ef4a4a
    public static readonly Color COLOR_HOUSE_BUILDING    = new Color(0.992f, 0.847f, 0.553f);  // #fdd88d
    public static readonly Color COLOR_ACTION            = new Color(0.643f, 0.933f, 0.62f);  // #a4ee9e
    public static readonly Color COLOR_RESOURCE_BUILDING = new Color32(227, 227, 227, 255); // #e3e3e3
    public static readonly Color COLOR_REWARD            = new Color32(247, 215, 116, 255);  // #f7d774
    /// <summary>
    /// 65f/255 uses float division, giving about 0.255 per channel.
    /// </summary>
    public static readonly Color COLOR_BACK_CARD         = new Color(65f/255, 65f/255, 65f/255);     // #414141
    
    public static readonly Color FREEZE_BG_COLOR         = new Color(0.8f, 0.9529f, 1f, 1f);    // #ccf3ff
}
