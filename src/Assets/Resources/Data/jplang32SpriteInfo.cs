/*
 * Holds a fixed table of fifteen sprite records, each built from two points in the 0–1 range, a
 * pair of integers that match the gaps between those points, and a unit scale vector.
 */
using UnityEngine;
/// <summary>
/// The class has no instance members; its only content is the static array, which is built once
/// when the type is first used.
/// </summary>
public class jplang32SpriteInfo
{
	/// <summary>
	/// In every entry the first point has the smaller x and the larger y, and each integer equals
	/// the gap times 1024. For example, (0.5419922 − 0.3828125) × 1024 ≈ 163 and (0.875 −
	/// 0.6923828) × 1024 ≈ 187, so a point and its integer must be edited together. The array is
	/// public and writable, so a change made by any caller is seen by all callers.
	/// </summary>
	public static SPRSpriteInfo[] spriteInfo = new SPRSpriteInfo[]
	{
		new SPRSpriteInfo(0,0,new Vector2(0.3828125f, 0.875f), new Vector2(0.5419922f, 0.6923828f), 163, 187, new Vector2(1f, 1f)),
		new SPRSpriteInfo(0,0,new Vector2(0.7109375f, 0.9960938f), new Vector2(0.8974609f, 0.8359375f), 191, 164, new Vector2(1f, 1f)),
		new SPRSpriteInfo(0,0,new Vector2(0.7265625f, 0.8320313f), new Vector2(0.8847656f, 0.6757813f), 162, 160, new Vector2(1f, 1f)),
		new SPRSpriteInfo(0,0,new Vector2(0.546875f, 0.8320313f), new Vector2(0.7226563f, 0.6728516f), 180, 163, new Vector2(1f, 1f)),
		new SPRSpriteInfo(0,0,new Vector2(0.0078125f, 0.609375f), new Vector2(0.6230469f, 0.4101563f), 630, 204, new Vector2(1f, 1f)),
		new SPRSpriteInfo(0,0,new Vector2(0.3242188f, 0.40625f), new Vector2(0.4423828f, 0.2880859f), 121, 121, new Vector2(1f, 1f)),
		new SPRSpriteInfo(0,0,new Vector2(0.4492188f, 0.40625f), new Vector2(0.5673828f, 0.2880859f), 121, 121, new Vector2(1f, 1f)),
		new SPRSpriteInfo(0,0,new Vector2(0.5742188f, 0.359375f), new Vector2(0.6923828f, 0.2412109f), 121, 121, new Vector2(1f, 1f)),
		new SPRSpriteInfo(0,0,new Vector2(0.7265625f, 0.671875f), new Vector2(0.8769531f, 0.5214844f), 154, 154, new Vector2(1f, 1f)),
		new SPRSpriteInfo(0,0,new Vector2(0.6289063f, 0.515625f), new Vector2(0.7792969f, 0.3652344f), 154, 154, new Vector2(1f, 1f)),
		new SPRSpriteInfo(0,0,new Vector2(0.3828125f, 0.9960938f), new Vector2(0.7060547f, 0.8798828f), 331, 119, new Vector2(1f, 1f)),
		new SPRSpriteInfo(0,0,new Vector2(0.1640625f, 0.40625f), new Vector2(0.3193359f, 0.2626953f), 159, 147, new Vector2(1f, 1f)),
		new SPRSpriteInfo(0,0,new Vector2(0.7851563f, 0.515625f), new Vector2(0.9355469f, 0.3652344f), 154, 154, new Vector2(1f, 1f)),
		new SPRSpriteInfo(0,0,new Vector2(0.0078125f, 0.40625f), new Vector2(0.1582031f, 0.2558594f), 154, 154, new Vector2(1f, 1f)),
		new SPRSpriteInfo(0,0,new Vector2(0.00390625f, 0.9960938f), new Vector2(0.3759766f, 0.6152344f), 381, 390, new Vector2(1f, 1f)),
	};
}
