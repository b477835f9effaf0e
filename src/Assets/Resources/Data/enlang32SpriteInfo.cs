/// <summary>
/// Holds a fixed table of fifteen sprite records for one texture, built once when the class is
/// first used and exposed as a public static array. Each record pairs two corner points in
/// normalized texture coordinates with a pixel width and height, then a unit scale vector. The two
/// leading zero values are the same in every entry. For every entry, the pixel sizes equal the
/// corner spans times 1024, so editing a corner without its size puts the two out of step.
/// </summary>
public class enlang32SpriteInfo {
	/// <summary>
	/// An entry is identified by its position in the array, so inserting or reordering entries
	/// shifts every later index. In each entry the first corner has the smaller x and the larger y.
	/// For the first entry, (0.8701172 − 0.6835938) × 1024 ≈ 191 wide and (0.7929688 − 0.6044922) ×
	/// 1024 ≈ 193 high.
	/// </summary>
	public static SPRSpriteInfo[] spriteInfo = new SPRSpriteInfo[] {
		new SPRSpriteInfo(0, 0u, new UnityEngine.Vector2( 0.6835938f, 0.7929688f ), new UnityEngine.Vector2( 0.8701172f, 0.6044922f ), 191, 193, new UnityEngine.Vector2( 1, 1 )),
		new SPRSpriteInfo(0, 0u, new UnityEngine.Vector2( 0.3554688f, 0.671875f ), new UnityEngine.Vector2( 0.5322266f, 0.515625f ), 181, 160, new UnityEngine.Vector2( 1, 1 )),
		new SPRSpriteInfo(0, 0u, new UnityEngine.Vector2( 0.8515625f, 0.5976563f ), new UnityEngine.Vector2( 0.9824219f, 0.4443359f ), 134, 157, new UnityEngine.Vector2( 1, 1 )),
		new SPRSpriteInfo(0, 0u, new UnityEngine.Vector2( 0f, 0.6123047f ), new UnityEngine.Vector2( 0.1484375f, 0.4589844f ), 152, 157, new UnityEngine.Vector2( 1, 1 )),
		new SPRSpriteInfo(0, 0u, new UnityEngine.Vector2( 0.3554688f, 0.9960938f ), new UnityEngine.Vector2( 0.8837891f, 0.796875f ), 541, 204, new UnityEngine.Vector2( 1, 1 )),
		new SPRSpriteInfo(0, 0u, new UnityEngine.Vector2( 0.875f, 0.7929688f ), new UnityEngine.Vector2( 0.9931641f, 0.6748047f ), 121, 121, new UnityEngine.Vector2( 1, 1 )),
		new SPRSpriteInfo(0, 0u, new UnityEngine.Vector2( 0.1523438f, 0.453125f ), new UnityEngine.Vector2( 0.2705078f, 0.3349609f ), 121, 121, new UnityEngine.Vector2( 1, 1 )),
		new SPRSpriteInfo(0, 0u, new UnityEngine.Vector2( 0.4609375f, 0.4414063f ), new UnityEngine.Vector2( 0.5791016f, 0.3232422f ), 121, 121, new UnityEngine.Vector2( 1, 1 )),
		new SPRSpriteInfo(0, 0u, new UnityEngine.Vector2( 0.1523438f, 0.609375f ), new UnityEngine.Vector2( 0.3027344f, 0.4589844f ), 154, 154, new UnityEngine.Vector2( 1, 1 )),
		new SPRSpriteInfo(0, 0u, new UnityEngine.Vector2( 0.5390625f, 0.5976563f ), new UnityEngine.Vector2( 0.6894531f, 0.4472656f ), 154, 154, new UnityEngine.Vector2( 1, 1 )),
		new SPRSpriteInfo(0, 0u, new UnityEngine.Vector2( 0.3554688f, 0.7929688f ), new UnityEngine.Vector2( 0.6787109f, 0.6787109f ), 331, 117, new UnityEngine.Vector2( 1, 1 )),
		new SPRSpriteInfo(0, 0u, new UnityEngine.Vector2( 0.0078125f, 0.453125f ), new UnityEngine.Vector2( 0.1484375f, 0.3134766f ), 144, 143, new UnityEngine.Vector2( 1, 1 )),
		new SPRSpriteInfo(0, 0u, new UnityEngine.Vector2( 0.6953125f, 0.5976563f ), new UnityEngine.Vector2( 0.8457031f, 0.4472656f ), 154, 154, new UnityEngine.Vector2( 1, 1 )),
		new SPRSpriteInfo(0, 0u, new UnityEngine.Vector2( 0.3085938f, 0.5117188f ), new UnityEngine.Vector2( 0.4570313f, 0.3632813f ), 152, 152, new UnityEngine.Vector2( 1, 1 )),
		new SPRSpriteInfo(0, 0u, new UnityEngine.Vector2( 0.00390625f, 0.9960938f ), new UnityEngine.Vector2( 0.3515625f, 0.6162109f ), 356, 389, new UnityEngine.Vector2( 1, 1 )),

	};
}
