/*
 * Holds a fixed table of thirteen sprite records split across two textures, with seven entries on
 * texture 0 and six on texture 1; all flags are 0.
 */
using UnityEngine;

public class stickerSpriteInfo
{
    /// <summary>
    /// Entries on different textures can share a UV rectangle: the texture 1 entry at index 4 and
    /// the texture 0 entry at index 7 both start at (0.00390625, 0.9960938). The last entry stands
    /// apart at 355 by 195 with a pivot of (319, 60), where every other entry uses (1, 1). For the
    /// first entry, (0.6279297 - 0.3203125) times 1024 gives width 315.
    /// </summary>
    public static SPRSpriteInfo[] spriteInfo = new SPRSpriteInfo[]
    {
        new SPRSpriteInfo(0, 0, new Vector2(0.3203125f, 0.6054688f), new Vector2(0.6279297f, 0.2207031f), 315, 394, new Vector2(1f, 1f)),
        new SPRSpriteInfo(0, 0, new Vector2(0.6328125f, 0.6054688f), new Vector2(0.9404297f, 0.2207031f), 315, 394, new Vector2(1f, 1f)),
        new SPRSpriteInfo(0, 0, new Vector2(0.3164063f, 0.9960938f), new Vector2(0.6240234f, 0.6103516f), 315, 395, new Vector2(1f, 1f)),
        new SPRSpriteInfo(1, 0, new Vector2(0.6289063f, 0.9960938f), new Vector2(0.9355469f, 0.6113281f), 314, 394, new Vector2(1f, 1f)),
        new SPRSpriteInfo(1, 0, new Vector2(0.00390625f, 0.9960938f), new Vector2(0.3115234f, 0.6113281f), 315, 394, new Vector2(1f, 1f)),
        new SPRSpriteInfo(1, 0, new Vector2(0.6289063f, 0.6054688f), new Vector2(0.9345703f, 0.2207031f), 313, 394, new Vector2(1f, 1f)),
        new SPRSpriteInfo(0, 0, new Vector2(0.0078125f, 0.6054688f), new Vector2(0.3144531f, 0.21875f), 314, 396, new Vector2(1f, 1f)),
        new SPRSpriteInfo(0, 0, new Vector2(0.00390625f, 0.9960938f), new Vector2(0.3125f, 0.6103516f), 316, 395, new Vector2(1f, 1f)),
        new SPRSpriteInfo(1, 0, new Vector2(0.3164063f, 0.9960938f), new Vector2(0.6230469f, 0.6103516f), 314, 395, new Vector2(1f, 1f)),
        new SPRSpriteInfo(1, 0, new Vector2(0.3164063f, 0.6054688f), new Vector2(0.6220703f, 0.2197266f), 313, 395, new Vector2(1f, 1f)),
        new SPRSpriteInfo(0, 0, new Vector2(0.6289063f, 0.9960938f), new Vector2(0.9365234f, 0.6103516f), 315, 395, new Vector2(1f, 1f)),
        new SPRSpriteInfo(1, 0, new Vector2(0.00390625f, 0.6054688f), new Vector2(0.3105469f, 0.2207031f), 314, 394, new Vector2(1f, 1f)),
        new SPRSpriteInfo(0, 0, new Vector2(0.0078125f, 0.2148438f), new Vector2(0.3544922f, 0.02441406f), 355, 195, new Vector2(319f, 60f))
    };
}
