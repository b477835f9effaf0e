/*
 * Writes textured quads into per-mesh vertex buffers. Each method that writes vertices looks up a
 * mesh entry from drawData and asks GetVertexIndex for a run of four vertex slots in
 * meshList[renderParamsIdx][mesh]. It fills their positions, UVs and Color32 values, then clears
 * that entry's vertexDataSet flag. The SCR methods place whole images from scrInfo's UV range and
 * texture size, and the 2D sprite methods use sprInfo's start and end UVs, size and reference
 * pixel; the Center variants only shift the position and then call an Insert2DSprite32 overload.
 * Before any rotation the slots share one layout: the base slot is the low-x, low-y corner, +1 is
 * low-x high-y, +3 is high-x high-y and +2 is high-x low-y.
 */
using UnityEngine;

public partial class SpriteRenderer : MonoBehaviour
{
	public void InsertSCRFullScreen(int scrIndex)
	{
		// The SCR image's mesh entry comes straight from drawData; unlike the sprite methods, no
		// texture index is added to it.
		int num = this.drawData[scrIndex].meshIndex;
		int vertexIndex = this.GetVertexIndex(num);
		// A negative vertex index means no slot was handed out, so the image is dropped without
		// error and the mesh's vertexDataSet flag is left as it was.
		if (vertexIndex < 0)
		{
			return;
		}
		// V is inverted against screen y: the lowest-y corner gets maxUV.y and the highest-y
		// corners get minUV.y, while U runs from minUV.x at low x to maxUV.x at high x.
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex].x = this.drawData[scrIndex].scrInfo.minUV.x;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex].y = this.drawData[scrIndex].scrInfo.maxUV.y;
		// The quad spans x from -8 to 808 and y from -8 to 1288, with each edge pushed further out
		// by LocalOverscanPixel; with zero overscan that is 816 by 1296 units, all at z 1.
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex] = new Vector3(-8f - this.LocalOverscanPixelX, -8f - this.LocalOverscanPixelY, 1f);
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex] = this.whiteColor;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 1] = this.drawData[scrIndex].scrInfo.minUV;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 1] = new Vector3(-8f - this.LocalOverscanPixelX, 1288f + this.LocalOverscanPixelY, 1f);
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex + 1] = this.whiteColor;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 3].x = this.drawData[scrIndex].scrInfo.maxUV.x;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 3].y = this.drawData[scrIndex].scrInfo.minUV.y;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 3] = new Vector3(808f + this.LocalOverscanPixelX, 1288f + this.LocalOverscanPixelY, 1f);
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex + 3] = this.whiteColor;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 2] = this.drawData[scrIndex].scrInfo.maxUV;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 2] = new Vector3(808f + this.LocalOverscanPixelX, -8f - this.LocalOverscanPixelY, 1f);
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex + 2] = this.whiteColor;
		// The flag is cleared only on this path after all four corners are written; every insert
		// method in this file ends the same way.
		this.meshList[this.renderParamsIdx][num].vertexDataSet = false;
	}

	/// <summary>
	/// Builds the same inverted-V quad as InsertSCRFullScreen, but it takes the margin from safe
	/// and the far edges from PROJECTION_SCREEN_SIZE_WIDTH and PROJECTION_SCREEN_SIZE_HEIGHT
	/// instead of fixed numbers.
	/// </summary>
	public void InsertSCRFullScreenOverscan(int scrIndex, float safe)
	{
		int num = this.drawData[scrIndex].meshIndex;
		int vertexIndex = this.GetVertexIndex(num);
		if (vertexIndex < 0)
		{
			return;
		}
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex].x = this.drawData[scrIndex].scrInfo.minUV.x;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex].y = this.drawData[scrIndex].scrInfo.maxUV.y;
		// With safe 4 and zero overscan, x runs from -4 to PROJECTION_SCREEN_SIZE_WIDTH + 4; a
		// negative safe pulls the edges inward instead.
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex] = new Vector3(-safe - this.LocalOverscanPixelX, -safe - this.LocalOverscanPixelY, 1f);
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex] = this.whiteColor;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 1] = this.drawData[scrIndex].scrInfo.minUV;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 1] = new Vector3(-safe - this.LocalOverscanPixelX, SpriteRenderer.PROJECTION_SCREEN_SIZE_HEIGHT + safe + this.LocalOverscanPixelY, 1f);
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex + 1] = this.whiteColor;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 3].x = this.drawData[scrIndex].scrInfo.maxUV.x;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 3].y = this.drawData[scrIndex].scrInfo.minUV.y;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 3] = new Vector3(SpriteRenderer.PROJECTION_SCREEN_SIZE_WIDTH + safe + this.LocalOverscanPixelX, SpriteRenderer.PROJECTION_SCREEN_SIZE_HEIGHT + safe + this.LocalOverscanPixelY, 1f);
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex + 3] = this.whiteColor;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 2] = this.drawData[scrIndex].scrInfo.maxUV;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 2] = new Vector3(SpriteRenderer.PROJECTION_SCREEN_SIZE_WIDTH + safe + this.LocalOverscanPixelX, -safe - this.LocalOverscanPixelY, 1f);
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex + 2] = this.whiteColor;
		this.meshList[this.renderParamsIdx][num].vertexDataSet = false;
	}

	/// <summary>
	/// Anchors the quad at (x, y) and sizes it to the projection screen scaled by zoom, adding a
	/// fixed 8-unit border on every side plus LocalOverscanPixel.
	/// </summary>
	public void InsertSCRFullScreenZoomRGB(float x, float y, int scrIndex, float zoom, Color col)
	{
		int num = this.drawData[scrIndex].meshIndex;
		int vertexIndex = this.GetVertexIndex(num);
		if (vertexIndex < 0)
		{
			return;
		}
		// Example: zoom 0.5, x 0 and zero overscan give a left edge of -8 and a right edge of -8 +
		// 0.5 * PROJECTION_SCREEN_SIZE_WIDTH + 16.
		float width = SpriteRenderer.PROJECTION_SCREEN_SIZE_WIDTH * zoom;
		float height = SpriteRenderer.PROJECTION_SCREEN_SIZE_HEIGHT * zoom;
		// Unity's implicit Color to Color32 conversion clamps each channel to 0..1 and scales it
		// to 0..255; this tint takes the place of the white used by the other SCR methods.
		Color32 color = col;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex].x = this.drawData[scrIndex].scrInfo.minUV.x;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex].y = this.drawData[scrIndex].scrInfo.maxUV.y;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex] = new Vector3(x - 8f - this.LocalOverscanPixelX, y - 8f - this.LocalOverscanPixelY, 1f);
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex] = color;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 1] = this.drawData[scrIndex].scrInfo.minUV;
		// The +16 cancels the -8 at the start and adds 8 beyond the scaled height, so the border
		// is the same on both sides.
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 1] = new Vector3(x - 8f - this.LocalOverscanPixelX, y - 8f + height + 16f + this.LocalOverscanPixelY, 1f);
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex + 1] = color;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 3].x = this.drawData[scrIndex].scrInfo.maxUV.x;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 3].y = this.drawData[scrIndex].scrInfo.minUV.y;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 3] = new Vector3(x - 8f + width + 16f + this.LocalOverscanPixelX, y - 8f + height + 16f + this.LocalOverscanPixelY, 1f);
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex + 3] = color;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 2] = this.drawData[scrIndex].scrInfo.maxUV;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 2] = new Vector3(x - 8f + width + 16f + this.LocalOverscanPixelX, y - 8f - this.LocalOverscanPixelY, 1f);
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex + 2] = color;
		this.meshList[this.renderParamsIdx][num].vertexDataSet = false;
	}

	/// <summary>
	/// Works like the single-zoom overload, but width and height scale separately so the image can
	/// stretch unevenly; the 8-unit border is never scaled.
	/// </summary>
	public void InsertSCRFullScreenZoomRGB(float x, float y, int scrIndex, float zoomx, float zoomy, Color col)
	{
		int num = this.drawData[scrIndex].meshIndex;
		int vertexIndex = this.GetVertexIndex(num);
		if (vertexIndex < 0)
		{
			return;
		}
		float width = SpriteRenderer.PROJECTION_SCREEN_SIZE_WIDTH * zoomx;
		float height = SpriteRenderer.PROJECTION_SCREEN_SIZE_HEIGHT * zoomy;
		Color32 color = col;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex].x = this.drawData[scrIndex].scrInfo.minUV.x;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex].y = this.drawData[scrIndex].scrInfo.maxUV.y;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex] = new Vector3(x - 8f - this.LocalOverscanPixelX, y - 8f - this.LocalOverscanPixelY, 1f);
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex] = color;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 1] = this.drawData[scrIndex].scrInfo.minUV;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 1] = new Vector3(x - 8f - this.LocalOverscanPixelX, y - 8f + height + 16f + this.LocalOverscanPixelY, 1f);
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex + 1] = color;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 3].x = this.drawData[scrIndex].scrInfo.maxUV.x;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 3].y = this.drawData[scrIndex].scrInfo.minUV.y;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 3] = new Vector3(x - 8f + width + 16f + this.LocalOverscanPixelX, y - 8f + height + 16f + this.LocalOverscanPixelY, 1f);
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex + 3] = color;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 2] = this.drawData[scrIndex].scrInfo.maxUV;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 2] = new Vector3(x - 8f + width + 16f + this.LocalOverscanPixelX, y - 8f - this.LocalOverscanPixelY, 1f);
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex + 2] = color;
		this.meshList[this.renderParamsIdx][num].vertexDataSet = false;
	}

	/// <summary>
	/// Draws a fixed 257 by 129 unit quad at universePosition. Its UV origin (u, v) and UV size
	/// (tu, tv) come from the caller, not from scrInfo's UV range.
	/// </summary>
	public void InsertSCRLOGOPARTNER(Vector3 universePosition, int scrIndex, Color32 col, float u, float v, float tu, float tv)
	{
		int num = this.drawData[scrIndex].meshIndex;
		int vertexIndex = this.GetVertexIndex(num);
		if (vertexIndex < 0)
		{
			return;
		}
		// v is mirrored before use. For example, v 0.25 and tv 0.5 become row 0.75 at the base
		// corners and 0.25 at the +129 corners.
		v = 1f - v;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex].x = u;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex].y = v;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex] = universePosition;
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex] = col;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 1].x = u;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 1].y = v - tv;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 1] = universePosition;
		// verts holds Vector3 structs, so the array element's y can be raised in place after the
		// whole position is copied.
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 1].y = this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 1].y + 129f;
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex + 1] = col;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 2].x = u + tu;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 2].y = v;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 2] = universePosition;
		// Only x moves here, so this corner keeps universePosition's y and z.
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 2].x = this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 2].x + 257f;
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex + 2] = col;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 3].x = u + tu;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 3].y = v - tv;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 3] = universePosition;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 3].x = this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 3].x + 257f;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 3].y = this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 3].y + 129f;
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex + 3] = col;
		this.meshList[this.renderParamsIdx][num].vertexDataSet = false;
	}

	/// <summary>
	/// Puts the image's low-x, low-y corner at universePosition and sizes it textureWidth * zoomx
	/// by textureHeight * zoomy, with no border or overscan. For example, textureWidth 256 and
	/// zoomx 2 give a quad 512 units wide; all corners keep universePosition.z.
	/// </summary>
	public void InsertSCR(Vector3 universePosition, float zoomx, float zoomy, int scrIndex)
	{
		int num = this.drawData[scrIndex].meshIndex;
		int vertexIndex = this.GetVertexIndex(num);
		if (vertexIndex < 0)
		{
			return;
		}
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex].x = this.drawData[scrIndex].scrInfo.minUV.x;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex].y = this.drawData[scrIndex].scrInfo.maxUV.y;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex] = universePosition;
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex] = this.whiteColor;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 1] = this.drawData[scrIndex].scrInfo.minUV;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 1] = universePosition;
		// The corner is copied from universePosition first, then only its y is raised, so x and z
		// stay at the origin's values.
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 1].y += this.drawData[scrIndex].scrInfo.textureHeight * zoomy;
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex + 1] = this.whiteColor;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 3].x = this.drawData[scrIndex].scrInfo.maxUV.x;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 3].y = this.drawData[scrIndex].scrInfo.minUV.y;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 3] = universePosition;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 3].x += this.drawData[scrIndex].scrInfo.textureWidth * zoomx;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 3].y += this.drawData[scrIndex].scrInfo.textureHeight * zoomy;
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex + 3] = this.whiteColor;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 2] = this.drawData[scrIndex].scrInfo.maxUV;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 2] = universePosition;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 2].x += this.drawData[scrIndex].scrInfo.textureWidth * zoomx;
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex + 2] = this.whiteColor;
		this.meshList[this.renderParamsIdx][num].vertexDataSet = false;
	}

	/// <summary>
	/// Builds the same quad as InsertSCR, but first moves the origin back by 8 units plus
	/// GameController's AndroidTVOverscanOffsetPixel values; LocalOverscanPixel is not used here.
	/// </summary>
	public void InsertSCRSky(Vector3 universePosition, float zoomx, float zoomy, int scrIndex)
	{
		int num = this.drawData[scrIndex].meshIndex;
		int vertexIndex = this.GetVertexIndex(num);
		if (vertexIndex < 0)
		{
			return;
		}
		// universePosition is a struct parameter, so this shift changes only the local copy and
		// never the caller's value.
		universePosition.x -= 8f + GameController.AndroidTVOverscanOffsetPixelX;
		universePosition.y -= 8f + GameController.AndroidTVOverscanOffsetPixelY;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex].x = this.drawData[scrIndex].scrInfo.minUV.x;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex].y = this.drawData[scrIndex].scrInfo.maxUV.y;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex] = universePosition;
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex] = this.whiteColor;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 1] = this.drawData[scrIndex].scrInfo.minUV;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 1] = universePosition;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 1].y += this.drawData[scrIndex].scrInfo.textureHeight * zoomy;
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex + 1] = this.whiteColor;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 3].x = this.drawData[scrIndex].scrInfo.maxUV.x;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 3].y = this.drawData[scrIndex].scrInfo.minUV.y;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 3] = universePosition;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 3].x += this.drawData[scrIndex].scrInfo.textureWidth * zoomx;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 3].y += this.drawData[scrIndex].scrInfo.textureHeight * zoomy;
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex + 3] = this.whiteColor;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 2] = this.drawData[scrIndex].scrInfo.maxUV;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 2] = universePosition;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 2].x += this.drawData[scrIndex].scrInfo.textureWidth * zoomx;
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex + 2] = this.whiteColor;
		this.meshList[this.renderParamsIdx][num].vertexDataSet = false;
	}

	/// <summary>
	/// Moves the position back by half of the z and w components that GetSpriteInfoSize reports for
	/// the sprite, then passes it to the plain insert, which still subtracts the reference pixel.
	/// </summary>
	public void Insert2DSprite32Center(Vector3 universePosition, int spriteIndex)
	{
		// size starts at zero, so if GetSpriteInfoSize leaves it unchanged, no shift is applied.
		Vector4 size = Vector4.zero;
		this.GetSpriteInfoSize(ref size, spriteIndex);
		universePosition.x -= size.z * 0.5f;
		universePosition.y -= size.w * 0.5f;
		this.Insert2DSprite32(universePosition, spriteIndex);
	}

	/// <summary>
	/// The shift is scaled by zoom: size.z 64 with zoom 2 moves x back by 64. The zoom itself is
	/// passed on to the Insert2DSprite32 overload as (zoom, zoom, 1).
	/// </summary>
	public void Insert2DSprite32CenterScale(Vector3 universePosition, float zoom, int spriteIndex)
	{
		Vector4 size = Vector4.zero;
		this.GetSpriteInfoSize(ref size, spriteIndex);
		universePosition.x -= size.z * 0.5f * zoom;
		universePosition.y -= size.w * 0.5f * zoom;
		Vector3 dimensionRatio = new Vector3(zoom, zoom, 1f);
		this.Insert2DSprite32(universePosition, dimensionRatio, spriteIndex);
	}

	/// <summary>
	/// Uses the same uniform shift as Insert2DSprite32CenterScale and also passes a Color32 tint to
	/// the overload that takes both a scale and a color.
	/// </summary>
	public void Insert2DSprite32CenterScaleColor(Vector3 universePosition, float zoom, Color32 col, int spriteIndex)
	{
		Vector4 size = Vector4.zero;
		this.GetSpriteInfoSize(ref size, spriteIndex);
		universePosition.x -= size.z * 0.5f * zoom;
		universePosition.y -= size.w * 0.5f * zoom;
		Vector3 dimensionRatio = new Vector3(zoom, zoom, 1f);
		this.Insert2DSprite32(universePosition, dimensionRatio, col, spriteIndex);
	}

	/// <summary>
	/// Each axis is shifted by its own factor; for example, size.z 40 with zoomx 0.5 moves x back
	/// by 10, while y uses zoomy.
	/// </summary>
	public void Insert2DSprite32CenterScale(Vector3 universePosition, float zoomx, float zoomy, int spriteIndex)
	{
		Vector4 size = Vector4.zero;
		this.GetSpriteInfoSize(ref size, spriteIndex);
		universePosition.x -= size.z * 0.5f * zoomx;
		universePosition.y -= size.w * 0.5f * zoomy;
		Vector3 dimensionRatio = new Vector3(zoomx, zoomy, 1f);
		this.Insert2DSprite32(universePosition, dimensionRatio, spriteIndex);
	}

	/// <summary>
	/// Per-axis shift as in the overload above, with the tint passed on together with the (zoomx,
	/// zoomy, 1) ratio.
	/// </summary>
	public void Insert2DSprite32CenterScaleColor(Vector3 universePosition, float zoomx, float zoomy, Color32 col, int spriteIndex)
	{
		Vector4 size = Vector4.zero;
		this.GetSpriteInfoSize(ref size, spriteIndex);
		universePosition.x -= size.z * 0.5f * zoomx;
		universePosition.y -= size.w * 0.5f * zoomy;
		Vector3 dimensionRatio = new Vector3(zoomx, zoomy, 1f);
		this.Insert2DSprite32(universePosition, dimensionRatio, col, spriteIndex);
	}

	/// <summary>
	/// Draws the sprite unscaled and white, with its reference pixel placed at universePosition.
	/// </summary>
	public void Insert2DSprite32(Vector3 universePosition, int spriteIndex)
	{
		// The sprite's textureIndex is added to the base meshIndex, so sprites on different
		// textures land in different mesh entries.
		int num = this.drawData[spriteIndex].meshIndex + this.drawData[spriteIndex].sprInfo.textureIndex;
		int vertexIndex = this.GetVertexIndex(num);
		if (vertexIndex < 0)
		{
			return;
		}
		Vector3 pos = universePosition;
		// Example: universePosition (100, 200), referencePixel (16, 8), width 32 and height 24
		// give pos (84, 192) and posBR (116, 216).
		pos.x -= this.drawData[spriteIndex].sprInfo.referencePixel.x;
		pos.y -= this.drawData[spriteIndex].sprInfo.referencePixel.y;
		Vector3 posBR = pos;
		posBR.x += this.drawData[spriteIndex].sprInfo.width;
		posBR.y += this.drawData[spriteIndex].sprInfo.height;
		// Sprites map startUV to pos and endUV to posBR directly, without the V inversion the SCR
		// methods apply.
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex] = this.drawData[spriteIndex].sprInfo.startUV;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex] = pos;
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex] = this.whiteColor;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 1].x = this.drawData[spriteIndex].sprInfo.startUV.x;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 1].y = this.drawData[spriteIndex].sprInfo.endUV.y;
		// Each component is written into the existing element, so this corner is built from pos.x,
		// posBR.y and pos.z.
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 1].x = pos.x;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 1].y = posBR.y;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 1].z = pos.z;
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex + 1] = this.whiteColor;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 3] = this.drawData[spriteIndex].sprInfo.endUV;
		// posBR was copied from pos with only x and y changed, so this far corner keeps pos.z.
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 3] = posBR;
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex + 3] = this.whiteColor;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 2].x = this.drawData[spriteIndex].sprInfo.endUV.x;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 2].y = this.drawData[spriteIndex].sprInfo.startUV.y;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 2].x = posBR.x;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 2].y = pos.y;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 2].z = pos.z;
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex + 2] = this.whiteColor;
		this.meshList[this.renderParamsIdx][num].vertexDataSet = false;
	}

	/// <summary>
	/// Colored version of Insert2DSprite32Center: the position is shifted back by half of size.z
	/// and size.w in the same way before the tinted insert is called.
	/// </summary>
	public void Insert2DSprite32Center(Vector3 universePosition, Color32 c32, int spriteIndex)
	{
		Vector4 size = Vector4.zero;
		this.GetSpriteInfoSize(ref size, spriteIndex);
		universePosition.x -= size.z * 0.5f;
		universePosition.y -= size.w * 0.5f;
		this.Insert2DSprite32(universePosition, c32, spriteIndex);
	}

	/// <summary>
	/// Places the sprite exactly as the white overload does, but gives all four corners the
	/// caller's Color32.
	/// </summary>
	public void Insert2DSprite32(Vector3 universePosition, Color32 c32, int spriteIndex)
	{
		int num = this.drawData[spriteIndex].meshIndex + this.drawData[spriteIndex].sprInfo.textureIndex;
		int vertexIndex = this.GetVertexIndex(num);
		if (vertexIndex < 0)
		{
			return;
		}
		Vector3 pos = universePosition;
		pos.x -= this.drawData[spriteIndex].sprInfo.referencePixel.x;
		pos.y -= this.drawData[spriteIndex].sprInfo.referencePixel.y;
		Vector3 posBR = pos;
		posBR.x += this.drawData[spriteIndex].sprInfo.width;
		posBR.y += this.drawData[spriteIndex].sprInfo.height;
		// All four vertices get the tint up front in one loop; positions and UVs are then written
		// in the same slot layout as the white overload.
		for (int i = 0; i < 4; i++)
		{
			this.meshList[this.renderParamsIdx][num].colors32[vertexIndex + i] = c32;
		}
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex] = this.drawData[spriteIndex].sprInfo.startUV;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex] = pos;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 1].x = this.drawData[spriteIndex].sprInfo.startUV.x;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 1].y = this.drawData[spriteIndex].sprInfo.endUV.y;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 1].x = pos.x;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 1].y = posBR.y;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 1].z = pos.z;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 3] = this.drawData[spriteIndex].sprInfo.endUV;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 3] = posBR;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 2].x = this.drawData[spriteIndex].sprInfo.endUV.x;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 2].y = this.drawData[spriteIndex].sprInfo.startUV.y;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 2].x = posBR.x;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 2].y = pos.y;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 2].z = pos.z;
		this.meshList[this.renderParamsIdx][num].vertexDataSet = false;
	}

	/// <summary>
	/// Rotates the unscaled, white sprite by zRot around its reference pixel, which ends up at
	/// universePosition.
	/// </summary>
	public void Insert2DSprite32(Vector3 universePosition, float zRot, int spriteIndex)
	{
		int num = this.drawData[spriteIndex].meshIndex + this.drawData[spriteIndex].sprInfo.textureIndex;
		int vertexIndex = this.GetVertexIndex(num);
		if (vertexIndex < 0)
		{
			return;
		}
		// Quaternion.AngleAxis takes the angle in degrees; the rotation axis is the forwardVector
		// field.
		this.rotationQuat = Quaternion.AngleAxis(zRot, this.forwardVector);
		// boxCorners and rotationQuat are shared scratch fields that are overwritten on every
		// call. The corners are relative to the reference pixel, which makes it the pivot:
		// referencePixel (16, 8), width 32 and height 16 give (-16, -8), (-16, 8), (16, 8) and
		// (16, -8) before rotation.
		this.boxCorners[0].x = -this.drawData[spriteIndex].sprInfo.referencePixel.x;
		this.boxCorners[0].y = -this.drawData[spriteIndex].sprInfo.referencePixel.y;
		this.boxCorners[0].z = 0f;
		this.boxCorners[1] = this.boxCorners[0];
		this.boxCorners[1].y = this.boxCorners[1].y + this.drawData[spriteIndex].sprInfo.height;
		this.boxCorners[2] = this.boxCorners[0];
		this.boxCorners[2].x = this.boxCorners[2].x + this.drawData[spriteIndex].sprInfo.width;
		this.boxCorners[2].y = this.boxCorners[2].y + this.drawData[spriteIndex].sprInfo.height;
		this.boxCorners[3] = this.boxCorners[0];
		this.boxCorners[3].x = this.boxCorners[3].x + this.drawData[spriteIndex].sprInfo.width;
		// Rotation has to wait until all four corners are built, because corners 1 to 3 are copied
		// from the unrotated corner 0.
		this.boxCorners[0] = this.rotationQuat * this.boxCorners[0];
		this.boxCorners[1] = this.rotationQuat * this.boxCorners[1];
		this.boxCorners[2] = this.rotationQuat * this.boxCorners[2];
		this.boxCorners[3] = this.rotationQuat * this.boxCorners[3];
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex] = this.drawData[spriteIndex].sprInfo.startUV;
		// Each rotated corner offset is added to universePosition, so the reference pixel stays at
		// that point whatever the angle.
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex] = universePosition + this.boxCorners[0];
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex] = this.whiteColor;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 1].x = this.drawData[spriteIndex].sprInfo.startUV.x;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 1].y = this.drawData[spriteIndex].sprInfo.endUV.y;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 1] = universePosition + this.boxCorners[1];
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex + 1] = this.whiteColor;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 3] = this.drawData[spriteIndex].sprInfo.endUV;
		// boxCorners[2], the far corner, goes to slot +3 and boxCorners[3] to slot +2, matching
		// the slot layout the other methods use and the endUV and mixed UVs set here.
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 3] = universePosition + this.boxCorners[2];
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex + 3] = this.whiteColor;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 2].x = this.drawData[spriteIndex].sprInfo.endUV.x;
		this.meshList[this.renderParamsIdx][num].uv[vertexIndex + 2].y = this.drawData[spriteIndex].sprInfo.startUV.y;
		this.meshList[this.renderParamsIdx][num].verts[vertexIndex + 2] = universePosition + this.boxCorners[3];
		this.meshList[this.renderParamsIdx][num].colors32[vertexIndex + 2] = this.whiteColor;
		this.meshList[this.renderParamsIdx][num].vertexDataSet = false;
	}
}
