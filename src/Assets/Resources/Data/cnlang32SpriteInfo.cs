/*
 * Holds a table of fifteen sprite records as a public static array. Each record is built from two
 * zeros, two Vector2 values with components between 0 and 1, two integers and a trailing
 * Vector2(1,1). The records carry no names, so an entry is identified only by its position in the
 * array.
 */
using UnityEngine;

public class cnlang32SpriteInfo{
	/// <summary>
	/// The field is not readonly, so any code can replace the array or its entries at runtime. In
	/// every entry the first Vector2 has the smaller x and the larger y. Each integer equals 1024
	/// times the span between the two Vectors' matching components. For the first entry, (0.890625
	/// − 0.7304688) × 1024 ≈ 164 and (0.9960938 − 0.8056641) × 1024 ≈ 195.
	/// </summary>
	public static SPRSpriteInfo[] spriteInfo = {
		new SPRSpriteInfo( 0, 0, new Vector2(0.7304688f,0.9960938f), new Vector2(0.890625f,0.8056641f), 164, 195, new Vector2( 1,1) ),
		new SPRSpriteInfo( 0, 0, new Vector2(0.3125f,0.6601563f), new Vector2(0.4599609f,0.5009766f), 151, 163, new Vector2( 1,1) ),
		new SPRSpriteInfo( 0, 0, new Vector2(0.1601563f,0.6132813f), new Vector2(0.2783203f,0.4570313f), 121, 160, new Vector2( 1,1) ),
		new SPRSpriteInfo( 0, 0, new Vector2(0.4648438f,0.5039063f), new Vector2(0.5820313f,0.3466797f), 120, 161, new Vector2( 1,1) ),
		new SPRSpriteInfo( 0, 0, new Vector2(0.3125f,0.9960938f), new Vector2(0.7236328f,0.7851563f), 421, 216, new Vector2( 1,1) ),
		new SPRSpriteInfo( 0, 0, new Vector2(0.2851563f,0.4960938f), new Vector2(0.4013672f,0.3789063f), 119, 120, new Vector2( 1,1) ),
		new SPRSpriteInfo( 0, 0, new Vector2(0.7070313f,0.4960938f), new Vector2(0.8232422f,0.3798828f), 119, 119, new Vector2( 1,1) ),
		new SPRSpriteInfo( 0, 0, new Vector2(0.5859375f,0.4960938f), new Vector2(0.7021484f,0.3789063f), 119, 120, new Vector2( 1,1) ),
		new SPRSpriteInfo( 0, 0, new Vector2(0.4648438f,0.6601563f), new Vector2(0.6152344f,0.5097656f), 154, 154, new Vector2( 1,1) ),
		new SPRSpriteInfo( 0, 0, new Vector2(0.7773438f,0.6523438f), new Vector2(0.9267578f,0.5029297f), 153, 153, new Vector2( 1,1) ),
		new SPRSpriteInfo( 0, 0, new Vector2(0.3125f,0.78125f), new Vector2(0.6347656f,0.6669922f), 330, 117, new Vector2( 1,1) ),
		new SPRSpriteInfo( 0, 0, new Vector2(0.7304688f,0.8007813f), new Vector2(0.8964844f,0.6582031f), 170, 146, new Vector2( 1,1) ),
		new SPRSpriteInfo( 0, 0, new Vector2(0.0078125f,0.6132813f), new Vector2(0.15625f,0.4628906f), 152, 154, new Vector2( 1,1) ),
		new SPRSpriteInfo( 0, 0, new Vector2(0.6210938f,0.6523438f), new Vector2(0.7714844f,0.5019531f), 154, 154, new Vector2( 1,1) ),
		new SPRSpriteInfo( 0, 0, new Vector2(0.00390625f,0.9960938f), new Vector2(0.3076172f,0.6171875f), 311, 388, new Vector2( 1,1) )
	};
}
