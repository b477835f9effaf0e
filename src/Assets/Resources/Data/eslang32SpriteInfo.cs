/// <summary>
/// Holds a fixed table of fifteen sprite records, built once as a public static array, each from
/// two zero integers, two coordinate pairs in the 0 to 1 range, two integer sizes and a (1, 1)
/// vector; no code here reads or changes the table.
/// </summary>
public class eslang32SpriteInfo
{
/// <summary>
/// In each entry, the first vector has the smaller x and the larger y of the two, and the two
/// integers equal the x and y gaps between the vectors times 1024. For example, in the first entry,
/// (0.9355469 - 0.7421875) × 1024 = 198 and (0.7890625 - 0.5996094) × 1024 = 194. Editing one
/// vector without the matching integer breaks that agreement.
/// </summary>
public static SPRSpriteInfo[] spriteInfo = {new SPRSpriteInfo(0, 0, new UnityEngine.Vector2(0.7421875f, 0.7890625f), new UnityEngine.Vector2(0.9355469f, 0.5996094f), 198, 194, new UnityEngine.Vector2(1f, 1f)),
new SPRSpriteInfo(0, 0, new UnityEngine.Vector2(0.1875f, 0.6015625f), new UnityEngine.Vector2(0.3613281f, 0.4433594f), 178, 162, new UnityEngine.Vector2(1f, 1f)),
new SPRSpriteInfo(0, 0, new UnityEngine.Vector2(0f, 0.6044922f), new UnityEngine.Vector2(0.1806641f, 0.4472656f), 185, 161, new UnityEngine.Vector2(1f, 1f)),
new SPRSpriteInfo(0, 0, new UnityEngine.Vector2(0.4140625f, 0.6679688f), new UnityEngine.Vector2(0.5986328f, 0.5107422f), 189, 161, new UnityEngine.Vector2(1f, 1f)),
new SPRSpriteInfo(0, 0, new UnityEngine.Vector2(0.4140625f, 0.9960938f), new UnityEngine.Vector2(0.9394531f, 0.7939453f), 538, 207, new UnityEngine.Vector2(1f, 1f)),
new SPRSpriteInfo(0, 0, new UnityEngine.Vector2(0.8046875f, 0.4375f), new UnityEngine.Vector2(0.921875f, 0.3203125f), 120, 120, new UnityEngine.Vector2(1f, 1f)),
new SPRSpriteInfo(0, 0, new UnityEngine.Vector2(0.1640625f, 0.4375f), new UnityEngine.Vector2(0.2822266f, 0.3193359f), 121, 121, new UnityEngine.Vector2(1f, 1f)),
new SPRSpriteInfo(0, 0, new UnityEngine.Vector2(0.6796875f, 0.4375f), new UnityEngine.Vector2(0.7978516f, 0.3203125f), 121, 120, new UnityEngine.Vector2(1f, 1f)),
new SPRSpriteInfo(0, 0, new UnityEngine.Vector2(0.5234375f, 0.4453125f), new UnityEngine.Vector2(0.6738281f, 0.2949219f), 154, 154, new UnityEngine.Vector2(1f, 1f)),
new SPRSpriteInfo(0, 0, new UnityEngine.Vector2(0.0078125f, 0.4414063f), new UnityEngine.Vector2(0.1582031f, 0.2910156f), 154, 154, new UnityEngine.Vector2(1f, 1f)),
new SPRSpriteInfo(0, 0, new UnityEngine.Vector2(0.4140625f, 0.7890625f), new UnityEngine.Vector2(0.7373047f, 0.6728516f), 331, 119, new UnityEngine.Vector2(1f, 1f)),
new SPRSpriteInfo(0, 0, new UnityEngine.Vector2(0.6054688f, 0.59375f), new UnityEngine.Vector2(0.7773438f, 0.4492188f), 176, 148, new UnityEngine.Vector2(1f, 1f)),
new SPRSpriteInfo(0, 0, new UnityEngine.Vector2(0.78125f, 0.59375f), new UnityEngine.Vector2(0.9326172f, 0.4433594f), 155, 154, new UnityEngine.Vector2(1f, 1f)),
new SPRSpriteInfo(0, 0, new UnityEngine.Vector2(0.3671875f, 0.5039063f), new UnityEngine.Vector2(0.5185547f, 0.3535156f), 155, 154, new UnityEngine.Vector2(1f, 1f)),
new SPRSpriteInfo(0, 0, new UnityEngine.Vector2(0.00390625f, 0.9960938f), new UnityEngine.Vector2(0.4082031f, 0.6083984f), 414, 397, new UnityEngine.Vector2(1f, 1f))};
}
