// The French atlas is missing art: the English table, drawn over the blank frlang32 texture.
public class frlang32SpriteInfo {
	/// <summary>
	/// Same array instance as the English table, so changes show in both.
	/// </summary>
	public static SPRSpriteInfo[] spriteInfo = enlang32SpriteInfo.spriteInfo;
}
