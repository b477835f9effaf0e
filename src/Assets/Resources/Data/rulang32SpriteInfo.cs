/*
 * Holds a fixed table of fifteen sprite records in one static array, built once when the class is
 * first used. Each record gives a UV rectangle on texture 0, a size in virtual pixels and a pivot
 * of (1, 1), and its flags are 0.
 */
using UnityEngine;

public class rulang32SpriteInfo
{
    /// <summary>
    /// Array position is the only thing that identifies an entry, so inserting or reordering
    /// entries shifts every later index. Start V is larger than end V because start is the top-left
    /// corner. Sizes match the UV spans at 1024 pixels per unit. For the first entry, U runs from
    /// 0.375 to 0.5966797, and 0.2216797 times 1024 gives width 227. V runs from 0.7890625 down to
    /// 0.5791016, and 0.2099609 times 1024 gives height 215.
    /// </summary>
    public static SPRSpriteInfo[] spriteInfo = new SPRSpriteInfo[]
    {
        new SPRSpriteInfo(0, 0, new Vector2(0.375f, 0.7890625f), new Vector2(0.5966797f, 0.5791016f), 227, 215, new Vector2(1f, 1f)),
        new SPRSpriteInfo(0, 0, new Vector2(0.796875f, 0.9960938f), new Vector2(0.9824219f, 0.8369141f), 190, 163, new Vector2(1f, 1f)),
        new SPRSpriteInfo(0, 0, new Vector2(0f, 0.3974609f), new Vector2(0.1445313f, 0.2412109f), 148, 160, new Vector2(1f, 1f)),
        new SPRSpriteInfo(0, 0, new Vector2(0.6015625f, 0.6679688f), new Vector2(0.7519531f, 0.5097656f), 154, 162, new Vector2(1f, 1f)),
        new SPRSpriteInfo(0, 0, new Vector2(0.00390625f, 0.9960938f), new Vector2(0.7910156f, 0.7929688f), 806, 208, new Vector2(1f, 1f)),
        new SPRSpriteInfo(0, 0, new Vector2(0.6875f, 0.3632813f), new Vector2(0.8056641f, 0.2460938f), 121, 120, new Vector2(1f, 1f)),
        new SPRSpriteInfo(0, 0, new Vector2(0.8125f, 0.3632813f), new Vector2(0.9306641f, 0.2460938f), 121, 120, new Vector2(1f, 1f)),
        new SPRSpriteInfo(0, 0, new Vector2(0.1484375f, 0.3945313f), new Vector2(0.2666016f, 0.2763672f), 121, 121, new Vector2(1f, 1f)),
        new SPRSpriteInfo(0, 0, new Vector2(0.375f, 0.5742188f), new Vector2(0.5253906f, 0.4238281f), 154, 154, new Vector2(1f, 1f)),
        new SPRSpriteInfo(0, 0, new Vector2(0.7578125f, 0.5195313f), new Vector2(0.9082031f, 0.3691406f), 154, 154, new Vector2(1f, 1f)),
        new SPRSpriteInfo(0, 0, new Vector2(0.6015625f, 0.7890625f), new Vector2(0.9248047f, 0.6728516f), 331, 119, new Vector2(1f, 1f)),
        new SPRSpriteInfo(0, 0, new Vector2(0.7578125f, 0.6679688f), new Vector2(0.9179688f, 0.5244141f), 164, 147, new Vector2(1f, 1f)),
        new SPRSpriteInfo(0, 0, new Vector2(0.53125f, 0.5039063f), new Vector2(0.6816406f, 0.3535156f), 154, 154, new Vector2(1f, 1f)),
        new SPRSpriteInfo(0, 0, new Vector2(0.375f, 0.4179688f), new Vector2(0.5253906f, 0.2675781f), 154, 154, new Vector2(1f, 1f)),
        new SPRSpriteInfo(0, 0, new Vector2(0.0078125f, 0.7890625f), new Vector2(0.3691406f, 0.4013672f), 370, 397, new Vector2(1f, 1f))
    };
}
