// The French atlas is missing art: the English table, drawn over the blank frlang textures.
public class frlangSpriteInfo {
	/// <summary>
	/// Same array instance as the English table, so changes show in both.
	/// </summary>
	public static SPRSpriteInfo[] spriteInfo = enlangSpriteInfo.spriteInfo;
}
