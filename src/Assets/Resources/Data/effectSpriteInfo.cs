/*
 * Holds two unnamed sprite records in a public static array, told apart only by index.
 */
using UnityEngine;

public class effectSpriteInfo{
	/// <summary>
	/// Here the integers equal the component spans times 256, for example (0.6992188 − 0.546875) ×
	/// 256 ≈ 39.
	/// </summary>
	public static SPRSpriteInfo[] spriteInfo = {
		new SPRSpriteInfo( 0, 0, new Vector2(0.546875f,0.984375f), new Vector2(0.6992188f,0.2890625f), 39, 178, new Vector2(1,1) ),
		new SPRSpriteInfo( 0, 0, new Vector2(0.015625f,0.984375f), new Vector2(0.5234375f,0.4765625f), 130, 130, new Vector2(1,1) )
	};
}
