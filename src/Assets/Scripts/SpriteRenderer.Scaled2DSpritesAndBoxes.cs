/*
 * Appends quads to the renderer's per-texture-page meshes: textured sprites, with optional tint,
 * horizontal flip or rotation, and untextured boxes and rings. Each insert asks GetVertexIndex for
 * a four-vertex slot in a mesh of meshList[renderParamsIdx] and returns without drawing when the
 * index is negative. Otherwise it writes positions, Color32 values and, for sprites only, UVs into
 * that slot, then clears vertexDataSet on that mesh. Sprites find their mesh through
 * drawData[spriteIndex]; boxes and rings use the mesh of drawData[drawBoxDataIdx]. The rectangle
 * overloads fill the shared boxCorners array and pass it to the corner-array overloads.
 */
using UnityEngine;

public partial class SpriteRenderer : MonoBehaviour 
{
	// ----------------------------------------------------------------------------------------
	public void Insert2DSprite32(Vector3 universePosition, Vector3 scale, int spriteIndex)
	{		// each sprite has a vertex that is at the bottom left

		// Draws an untinted, unrotated sprite. The mesh slot is the sprite's meshIndex plus its
		// texture page, so sprites on different pages of one set land in different meshes. Which
		// set is used depends on renderParamsIdx at the time of the call.
		int texturePageIndex = drawData[spriteIndex].meshIndex+drawData[spriteIndex].sprInfo.textureIndex;

		// A negative index means the mesh has no free slot. The method then returns before
		// touching any array, so no partial quad is left and vertexDataSet keeps its old value.
		int vertexIndex = GetVertexIndex(texturePageIndex);
		if (vertexIndex < 0)
		{	// out of memory, bail out
			return;
		}

		// Shifts the anchor so the sprite's reference pixel, not its corner, sits at
		// universePosition. Example: position (100,200), scale (2,2), referencePixel (8,4), width
		// 16, height 10 gives pos (84,192) and posBR (116,212). Only x and y are scaled; z passes
		// through unchanged.
		Vector3 pos = universePosition;
		pos.x -= drawData[spriteIndex].sprInfo.referencePixel.x * scale.x; 
		pos.y -= drawData[spriteIndex].sprInfo.referencePixel.y * scale.y;
	
		Vector3 posBR = pos;
		posBR.x += drawData[spriteIndex].sprInfo.width*scale.x; 
		posBR.y += drawData[spriteIndex].sprInfo.height*scale.y;


		// Slot layout used by every sprite insert: vertex 0 is (min x, min y) with startUV, 1 is
		// (min x, max y), 2 is (max x, min y), and 3 is (max x, max y) with endUV. The UV corners
		// track the same pattern, so the texture is not mirrored.
		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex] = drawData[spriteIndex].sprInfo.startUV;
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex] = pos;
		// This overload always writes whiteColor to all four vertices, so no tint is applied.
		meshList[renderParamsIdx][texturePageIndex].colors32[vertexIndex] = whiteColor;
		
		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex+1].x = drawData[spriteIndex].sprInfo.startUV.x; 
		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex+1].y = drawData[spriteIndex].sprInfo.endUV.y; 
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+1].x = pos.x;
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+1].y = posBR.y;
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+1].z = pos.z;
		meshList[renderParamsIdx][texturePageIndex].colors32[vertexIndex+1] = whiteColor;
			
		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex+3] = drawData[spriteIndex].sprInfo.endUV;
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+3] = posBR;
		meshList[renderParamsIdx][texturePageIndex].colors32[vertexIndex+3] = whiteColor;
		
		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex+2].x = drawData[spriteIndex].sprInfo.endUV.x; 
		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex+2].y = drawData[spriteIndex].sprInfo.startUV.y; 
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+2].x = posBR.x;
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+2].y = pos.y;
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+2].z = pos.z;
		meshList[renderParamsIdx][texturePageIndex].colors32[vertexIndex+2] = whiteColor;
	
		
		meshList[renderParamsIdx][texturePageIndex].vertexDataSet = false;	// mark mesh as dirty
	}
	// ----------------------------------------------------------------------------------------
	public void Insert2DSprite32(Vector3 universePosition, Vector3 scale, Color32 c32, int spriteIndex)
	{		// each sprite has a vertex that is at the bottom left

		// Same geometry as the untinted overload, but all four vertex colours are set to the given
		// Color32 before the positions are written.
		int texturePageIndex = drawData[spriteIndex].meshIndex+drawData[spriteIndex].sprInfo.textureIndex;

		int vertexIndex = GetVertexIndex(texturePageIndex);
		if (vertexIndex < 0)
		{	// out of memory, bail out
			return;
		}

		Vector3 pos = universePosition;
		pos.x -= drawData[spriteIndex].sprInfo.referencePixel.x * scale.x; 
		pos.y -= drawData[spriteIndex].sprInfo.referencePixel.y * scale.y;
	
		Vector3 posBR = pos;
		posBR.x += drawData[spriteIndex].sprInfo.width*scale.x; 
		posBR.y += drawData[spriteIndex].sprInfo.height*scale.y;

		for (int i=0; i<4; i++)
		{
			meshList[renderParamsIdx][texturePageIndex].colors32[vertexIndex+i] = c32;
		}

		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex] = drawData[spriteIndex].sprInfo.startUV;
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex] = pos;
		
		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex+1].x = drawData[spriteIndex].sprInfo.startUV.x; 
		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex+1].y = drawData[spriteIndex].sprInfo.endUV.y; 
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+1].x = pos.x;
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+1].y = posBR.y;
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+1].z = pos.z;
			
		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex+3] = drawData[spriteIndex].sprInfo.endUV;
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+3] = posBR;
		
		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex+2].x = drawData[spriteIndex].sprInfo.endUV.x; 
		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex+2].y = drawData[spriteIndex].sprInfo.startUV.y; 
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+2].x = posBR.x;
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+2].y = pos.y;
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+2].z = pos.z;
	
		
		meshList[renderParamsIdx][texturePageIndex].vertexDataSet = false;	// mark mesh as dirty
	}
	// ----------------------------------------------------------------------------------------
	public void Insert2DSprite(Vector3 universePosition, Vector3 scale, Color c, int spriteIndex)
	{		// each sprite has a vertex that is at the bottom left

		// Same as the Color32 overload except for the Color parameter, which is converted once and
		// reused for all four vertices.
		int texturePageIndex = drawData[spriteIndex].meshIndex+drawData[spriteIndex].sprInfo.textureIndex;

		int vertexIndex = GetVertexIndex(texturePageIndex);
		if (vertexIndex < 0)
		{	// out of memory, bail out
			return;
		}

		Vector3 pos = universePosition;
		pos.x -= drawData[spriteIndex].sprInfo.referencePixel.x * scale.x; 
		pos.y -= drawData[spriteIndex].sprInfo.referencePixel.y * scale.y;
	
		Vector3 posBR = pos;
		posBR.x += drawData[spriteIndex].sprInfo.width*scale.x; 
		posBR.y += drawData[spriteIndex].sprInfo.height*scale.y;

		// Unity's implicit Color to Color32 conversion clamps each channel to 0..1 and scales it
		// to 0..255.
		Color32 c32 = c;

		for (int i=0; i<4; i++)
		{
			meshList[renderParamsIdx][texturePageIndex].colors32[vertexIndex+i] = c32;
		}

		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex] = drawData[spriteIndex].sprInfo.startUV;
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex] = pos;
		
		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex+1].x = drawData[spriteIndex].sprInfo.startUV.x; 
		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex+1].y = drawData[spriteIndex].sprInfo.endUV.y; 
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+1].x = pos.x;
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+1].y = posBR.y;
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+1].z = pos.z;
			
		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex+3] = drawData[spriteIndex].sprInfo.endUV;
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+3] = posBR;
		
		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex+2].x = drawData[spriteIndex].sprInfo.endUV.x; 
		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex+2].y = drawData[spriteIndex].sprInfo.startUV.y; 
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+2].x = posBR.x;
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+2].y = pos.y;
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+2].z = pos.z;
	
		
		meshList[renderParamsIdx][texturePageIndex].vertexDataSet = false;	// mark mesh as dirty
	}
	// ----------------------------------------------------------------------------------------
	public void Insert2DSpriteOverscanY(Vector3 universePosition, Vector3 scale, Color c, int spriteIndex)
	{		// each sprite has a vertex that is at the bottom left

		// Uses the sprite's UVs but ignores its height and universePosition.y for the vertical
		// extent. The quad's y range is fixed, and its x range is the sprite's own range widened
		// by the overscan offset on both sides.
		int texturePageIndex = drawData[spriteIndex].meshIndex+drawData[spriteIndex].sprInfo.textureIndex;

		int vertexIndex = GetVertexIndex(texturePageIndex);
		if (vertexIndex < 0)
		{	// out of memory, bail out
			return;
		}

		Vector3 pos = universePosition;
		pos.x -= drawData[spriteIndex].sprInfo.referencePixel.x * scale.x; 
		pos.y -= drawData[spriteIndex].sprInfo.referencePixel.y * scale.y;
	
		Vector3 posBR = pos;
		posBR.x += drawData[spriteIndex].sprInfo.width*scale.x; 
		posBR.y += drawData[spriteIndex].sprInfo.height*scale.y;

		// The y bounds come from fixed values pushed outward by the overscan offset. Example: an
		// offset of 20 gives y from -28 to 1308.
		pos.y = -8-GameController.AndroidTVOverscanOffsetPixelY;
		posBR.y = 1288+GameController.AndroidTVOverscanOffsetPixelY;

		// Example: an x offset of 10 on a sprite spanning 84..116 gives 74..126.
		pos.x -= GameController.AndroidTVOverscanOffsetPixelX;
		posBR.x += GameController.AndroidTVOverscanOffsetPixelX;

		Color32 c32 = c;

		for (int i=0; i<4; i++)
		{
			meshList[renderParamsIdx][texturePageIndex].colors32[vertexIndex+i] = c32;
		}

		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex] = drawData[spriteIndex].sprInfo.startUV;
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex] = pos;
		
		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex+1].x = drawData[spriteIndex].sprInfo.startUV.x; 
		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex+1].y = drawData[spriteIndex].sprInfo.endUV.y; 
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+1].x = pos.x;
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+1].y = posBR.y;
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+1].z = pos.z;
			
		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex+3] = drawData[spriteIndex].sprInfo.endUV;
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+3] = posBR;
		
		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex+2].x = drawData[spriteIndex].sprInfo.endUV.x; 
		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex+2].y = drawData[spriteIndex].sprInfo.startUV.y; 
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+2].x = posBR.x;
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+2].y = pos.y;
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+2].z = pos.z;
	
		
		meshList[renderParamsIdx][texturePageIndex].vertexDataSet = false;	// mark mesh as dirty
	}
	// ----------------------------------------------------------------------------------------
	public void Insert2DSprite32(Vector3 universePosition, Vector3 scale, Color32 c32, 
			float zRot, int spriteIndex, bool flipped)
	{		// each sprite has a vertex that is at the bottom left
		
		// Draws a tinted sprite rotated by zRot about its reference pixel, with an optional
		// horizontal mirror. The corners are built relative to the reference pixel, rotated, and
		// then offset by universePosition.
		int texturePageIndex = drawData[spriteIndex].meshIndex+drawData[spriteIndex].sprInfo.textureIndex;
		
		int vertexIndex = GetVertexIndex(texturePageIndex);
		if (vertexIndex < 0)
		{	// out of memory, bail out
			return;
		}

		// Overwrites the shared rotationQuat field on every call. AngleAxis takes its angle in
		// degrees.
		rotationQuat = Quaternion.AngleAxis(zRot, forwardVector);
		if (!flipped)
		{
			// Corner 0 is the reference pixel's offset from the sprite's minimum corner. Because
			// the corners are relative to the reference pixel, that pixel sits at the origin and
			// rotation pivots around it.
			boxCorners[0].x = -drawData[spriteIndex].sprInfo.referencePixel.x*scale.x;
			boxCorners[0].y = -drawData[spriteIndex].sprInfo.referencePixel.y*scale.y;
			boxCorners[0].z = 0;
			boxCorners[1] = boxCorners[0]; 
			boxCorners[1].y += drawData[spriteIndex].sprInfo.height*scale.y;
			boxCorners[2] = boxCorners[0]; 
			boxCorners[2].x += drawData[spriteIndex].sprInfo.width*scale.x; 
			boxCorners[2].y += drawData[spriteIndex].sprInfo.height*scale.y;
			boxCorners[3] = boxCorners[0]; 
			boxCorners[3].x += drawData[spriteIndex].sprInfo.width*scale.x;
		}
		else
		{
			// Mirrors the x offsets around the reference pixel: corner 0 moves to +refX*scale.x
			// and the width runs toward negative x. The UVs are not swapped, so the texture
			// appears flipped. Example: refX 8, width 16, scale 1 gives x from 8 to -8.
			boxCorners[0].x = drawData[spriteIndex].sprInfo.referencePixel.x*scale.x;
			boxCorners[0].y = -drawData[spriteIndex].sprInfo.referencePixel.y*scale.y;
			boxCorners[0].z = 0;
			boxCorners[1] = boxCorners[0]; 
			boxCorners[1].y += drawData[spriteIndex].sprInfo.height*scale.y;
			boxCorners[2] = boxCorners[0]; 
			boxCorners[2].x -= drawData[spriteIndex].sprInfo.width*scale.x; 
			boxCorners[2].y += drawData[spriteIndex].sprInfo.height*scale.y;
			boxCorners[3] = boxCorners[0]; 
			boxCorners[3].x -= drawData[spriteIndex].sprInfo.width*scale.x;
		}

		// Rotates each corner in place around the origin. This must happen before universePosition
		// is added, or the sprite would orbit the world origin.
		boxCorners[0] = rotationQuat * boxCorners[0];
		boxCorners[1] = rotationQuat * boxCorners[1];
		boxCorners[2] = rotationQuat * boxCorners[2];
		boxCorners[3] = rotationQuat * boxCorners[3];

		for (int i=0; i<4; i++)
		{
			meshList[renderParamsIdx][texturePageIndex].colors32[vertexIndex+i] = c32;
		}
		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex] = drawData[spriteIndex].sprInfo.startUV;
		// boxCorners[2] (max x, max y) goes to vertex 3 and boxCorners[3] goes to vertex 2. This
		// keeps the same slot layout as the unrotated inserts.
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex] = universePosition+boxCorners[0];
		
		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex+1].x = drawData[spriteIndex].sprInfo.startUV.x; 
		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex+1].y = drawData[spriteIndex].sprInfo.endUV.y; 
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+1] = universePosition+boxCorners[1];

		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex+3] = drawData[spriteIndex].sprInfo.endUV;
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+3] = universePosition+boxCorners[2];
		
		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex+2].x = drawData[spriteIndex].sprInfo.endUV.x; 
		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex+2].y = drawData[spriteIndex].sprInfo.startUV.y; 
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+2] = universePosition+boxCorners[3];
	
		
		meshList[renderParamsIdx][texturePageIndex].vertexDataSet = false;	// mark mesh as dirty
	}
	// ----------------------------------------------------------------------------------------
	public void Insert2DSprite32(Vector3 universePosition, Vector3 scale, Color32 c32, 
			Quaternion rotationQuat, int spriteIndex)
	{		// each sprite has a vertex that is at the bottom left
		// Used when we're using a quaternion, like with characters
		// card detail windows.
		
		int texturePageIndex = drawData[spriteIndex].meshIndex+drawData[spriteIndex].sprInfo.textureIndex;
		
		// Draws a tinted sprite oriented by a caller-supplied quaternion. The parameter hides the
		// rotationQuat field, so this overload leaves the field unchanged.
		int vertexIndex = GetVertexIndex(texturePageIndex);
		if (vertexIndex < 0)
		{	// out of memory, bail out
			return;
		}
		// Builds the quad in the x-z plane, with the sprite's height along z, so that the
		// quaternion acts on it as on the upright sprites it is meant for.
		boxCorners[0].x = -drawData[spriteIndex].sprInfo.referencePixel.x*scale.x;
		boxCorners[0].z = -drawData[spriteIndex].sprInfo.referencePixel.y*scale.y;
		boxCorners[0].y = 0;
		boxCorners[1] = boxCorners[0]; 
		boxCorners[1].z += drawData[spriteIndex].sprInfo.height*scale.y;
		boxCorners[2] = boxCorners[0]; 
		boxCorners[2].x += drawData[spriteIndex].sprInfo.width*scale.x; 
		boxCorners[2].z += drawData[spriteIndex].sprInfo.height*scale.y;
		boxCorners[3] = boxCorners[0]; 
		boxCorners[3].x += drawData[spriteIndex].sprInfo.width*scale.x;

		boxCorners[0] = rotationQuat * boxCorners[0];
		boxCorners[1] = rotationQuat * boxCorners[1];
		boxCorners[2] = rotationQuat * boxCorners[2];
		boxCorners[3] = rotationQuat * boxCorners[3];

		// Since the quat is orienting
		// the characters in a "facing camera"
		// mode, that use z and x rather than 
		// y and x. However, the UI's viewport
		// is oriented differently, so we have
		// to convert the sprite back so the vertices
		// are along the x-y axes.
		// We lose no generality, since
		// if we needed to put a healthbar in
		// the custData window, for example, we can
		// do the offset in SetBattleDataSprite.
		boxCorners[0].y = boxCorners[0].z;
		// Copies z into y and zeroes z after rotation. Any y component the rotation produced is
		// discarded, so every vertex ends at universePosition.z.
		boxCorners[0].z = 0;
		boxCorners[1].y = boxCorners[1].z;
		boxCorners[1].z = 0;
		boxCorners[2].y = boxCorners[2].z;
		boxCorners[2].z = 0;
		boxCorners[3].y = boxCorners[3].z;
		boxCorners[3].z = 0;

		for (int i=0; i<4; i++)
		{
			meshList[renderParamsIdx][texturePageIndex].colors32[vertexIndex+i] = c32;
		}
		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex] = drawData[spriteIndex].sprInfo.startUV;
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex] = universePosition+boxCorners[0];
		
		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex+1].x = drawData[spriteIndex].sprInfo.startUV.x; 
		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex+1].y = drawData[spriteIndex].sprInfo.endUV.y; 
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+1] = universePosition+boxCorners[1];

		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex+3] = drawData[spriteIndex].sprInfo.endUV;
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+3] = universePosition+boxCorners[2];
		
		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex+2].x = drawData[spriteIndex].sprInfo.endUV.x; 
		meshList[renderParamsIdx][texturePageIndex].uv[vertexIndex+2].y = drawData[spriteIndex].sprInfo.startUV.y; 
		meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+2] = universePosition+boxCorners[3];
	
		
		meshList[renderParamsIdx][texturePageIndex].vertexDataSet = false;	// mark mesh as dirty
	}
	// ----------------------------------------------------------------------------------------
	public void Insert2DBox32(Vector3[] corners, Color32 c32)
	{
		// Writes corners[i] straight to vertex i with a single colour. The corners must already
		// follow the slot layout and the array needs at least four entries. No UVs are written, so
		// the slot keeps whatever UV values it already held.
		int vertexIndex = GetVertexIndex(drawData[drawBoxDataIdx].meshIndex);
		if (vertexIndex < 0)
		{	// out of memory, bail out
			return;
		}
		
		int texturePageIndex = drawData[drawBoxDataIdx].meshIndex;
		for (int i=0; i<4; i++)
		{
			meshList[renderParamsIdx][texturePageIndex].colors32[vertexIndex+i] = c32;
			meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+i] = corners[i];
		}
		
		meshList[renderParamsIdx][texturePageIndex].vertexDataSet = false;	// mark mesh as dirty
	}
	// ----------------------------------------------------------------------------------------
	public void Insert2DBox(Vector3[] corners, Color c)
	{
		// Same as the Color32 version; the Color is converted once before the loop.
		int vertexIndex = GetVertexIndex(drawData[drawBoxDataIdx].meshIndex);
		if (vertexIndex < 0)
		{	// out of memory, bail out
			return;
		}
		
		int texturePageIndex = drawData[drawBoxDataIdx].meshIndex;
		Color32 c32 = c;
		for (int i=0; i<4; i++)
		{
			meshList[renderParamsIdx][texturePageIndex].colors32[vertexIndex+i] = c32;
			meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+i] = corners[i];
		}
		
		meshList[renderParamsIdx][texturePageIndex].vertexDataSet = false;	// mark mesh as dirty
	}

	// ----------------------------------------------------------------------------------------
	public void Insert2DBox32(Vector3[] corners, Color32[] colors)
	{
		// Gives each corner its own colour: colors[i] goes to vertex i, so a colour array of four
		// or more entries lets the box shade between corners.
		int vertexIndex = GetVertexIndex(drawData[drawBoxDataIdx].meshIndex);
		if (vertexIndex < 0)
		{	// out of memory, bail out
			return;
		}
		
		int texturePageIndex = drawData[drawBoxDataIdx].meshIndex;
		for (int i=0; i<4; i++)
		{
			meshList[renderParamsIdx][texturePageIndex].colors32[vertexIndex+i] = colors[i];
			meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+i] = corners[i];
		}
		
		meshList[renderParamsIdx][texturePageIndex].vertexDataSet = false;	// mark mesh as dirty
	}
	// ----------------------------------------------------------------------------------------
	public void Insert2DBox(Vector3[] corners, Color[] colors)
	{
		int vertexIndex = GetVertexIndex(drawData[drawBoxDataIdx].meshIndex);
		if (vertexIndex < 0)
		{	// out of memory, bail out
			return;
		}
		
		int texturePageIndex = drawData[drawBoxDataIdx].meshIndex;
		for (int i=0; i<4; i++)
		{
			// Each Color element goes through Unity's implicit conversion to Color32 as it is
			// stored.
			meshList[renderParamsIdx][texturePageIndex].colors32[vertexIndex+i] = colors[i];
			meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+i] = corners[i];
		}
		
		meshList[renderParamsIdx][texturePageIndex].vertexDataSet = false;	// mark mesh as dirty
	}
	// ----------------------------------------------------------------------------------------
	public void Insert2DRing32(Vector3 center, ref Vector3[] offset, ref Color32[] colors, int nb)
	{
		// Draws a strip of nb quads around center, such as a ring. c steps by two per quad, so
		// neighbouring quads share an edge pair of offsets.
		int c = 0;
		int texturePageIndex = drawData[drawBoxDataIdx].meshIndex;

		// Quad i uses offsets 2i to 2i+3 and colours i and i+1, so offset needs 2*nb+2 entries and
		// colors needs nb+1. Example: nb=2 uses offsets 0..5 and colours 0..2.
		for (int i=0; i<nb; i++)
		{
			int vertexIndex = GetVertexIndex(texturePageIndex);
			if (vertexIndex < 0)
			{	// out of memory, bail out
				// Stops at the first failed slot. Quads already written stay in the mesh and the
				// mesh is still flagged below.
				break;
			}
			meshList[renderParamsIdx][texturePageIndex].colors32[vertexIndex] = colors[i];
			meshList[renderParamsIdx][texturePageIndex].colors32[vertexIndex+1] = colors[i+1];
			meshList[renderParamsIdx][texturePageIndex].colors32[vertexIndex+2] = colors[i];
			meshList[renderParamsIdx][texturePageIndex].colors32[vertexIndex+3] = colors[i+1];
			// Offsets c and c+1 form one edge and get colors[i]; offsets c+2 and c+3 form the next
			// edge and get colors[i+1], so colour blends along the strip. The pair's second point
			// goes to vertex 2, not vertex 1.
			meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex] = center+offset[c];
			meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+1] = center+offset[c+2];
			meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+2] = center+offset[c+1];
			meshList[renderParamsIdx][texturePageIndex].verts[vertexIndex+3] = center+offset[c+3];
			c += 2;
		}
		
		// Runs even when nb is zero or the first slot fails, so vertexDataSet is cleared without
		// any new quad.
		meshList[renderParamsIdx][texturePageIndex].vertexDataSet = false;	// mark mesh as dirty
	}
	// ----------------------------------------------------------------------------------------
	public void Insert2DBox32(float x, float y, float z, float width, float height, Color32 c32)
	{
		// Builds an axis-aligned rectangle in the shared boxCorners array. (x,y) becomes corner 2
		// at minimum x and y, height is added along +y, and width along +x. Example: (10,20) with
		// width 5 and height 3 gives corners 0 (10,23), 1 (15,23), 2 (10,20) and 3 (15,20). All
		// four corners share z.
		boxCorners[2].x = x;
		boxCorners[2].y = y;
		boxCorners[2].z = z; 
		boxCorners[0] = boxCorners[2]; 
		boxCorners[0].y += height;
		boxCorners[1] = boxCorners[0]; 
		boxCorners[1].x += width; 
		boxCorners[3] = boxCorners[2]; 
		boxCorners[3].x += width;
		
		Insert2DBox32(boxCorners, c32);
	}
	// ----------------------------------------------------------------------------------------
	public void Insert2DBox32(Vector3 upperLeftCorner, float width, float height, Color32 color)
	{
		// The given point is stored as corner 2, the minimum-x, minimum-y corner, and the
		// rectangle grows toward +x and +y from it. Its z is copied to all four corners.
		boxCorners[2] = upperLeftCorner; 
		boxCorners[0] = boxCorners[2]; 
		boxCorners[0].y += height;
		boxCorners[1] = boxCorners[0]; 
		boxCorners[1].x += width; 
		boxCorners[3] = boxCorners[2]; 
		boxCorners[3].x += width;
		
		Insert2DBox32(boxCorners, color);
	}

	// ----------------------------------------------------------------------------------------
	public void Insert2DBox32FullScreen(Vector3 upperLeftCorner, float width, float height, Color32 color)
	{
		// Grows the rectangle by the local overscan on every side before building the corners.
		// Example: corner (0,0), width 100 and overscan X 10 gives x from -10 to 110.
		upperLeftCorner.x -= LocalOverscanPixelX;
		upperLeftCorner.y -= LocalOverscanPixelY;
		
		width += LocalOverscanPixelX * 2;
		height += LocalOverscanPixelY * 2;
		
		boxCorners[2] = upperLeftCorner; 
		boxCorners[0] = boxCorners[2]; 
		boxCorners[0].y += height;
		boxCorners[1] = boxCorners[0]; 
		boxCorners[1].x += width; 
		boxCorners[3] = boxCorners[2]; 
		boxCorners[3].x += width;
		
		Insert2DBox32(boxCorners, color);
	}

	// ----------------------------------------------------------------------------------------
	public void Insert2DBox(Vector3 upperLeftCorner, float width, float height, Color color)
	{
		// Same layout as the Color32 rectangle overload; the Color is converted inside the
		// corner-array overload.
		boxCorners[2] = upperLeftCorner; 
		boxCorners[0] = boxCorners[2]; 
		boxCorners[0].y += height;
		boxCorners[1] = boxCorners[0]; 
		boxCorners[1].x += width; 
		boxCorners[3] = boxCorners[2]; 
		boxCorners[3].x += width;
		
		Insert2DBox(boxCorners, color);
	}
	// ----------------------------------------------------------------------------------------
	public void Insert2DBox32(float x, float y, float z, float width, float height, Color32 [] colors)
	{
		// Same corner layout as the single-colour version. colors[i] follows corner i, so
		// colors[2] shades (x,y) and colors[1] shades the opposite corner.
		boxCorners[2].x = x;
		boxCorners[2].y = y;
		boxCorners[2].z = z; 
		boxCorners[0] = boxCorners[2]; 
		boxCorners[0].y += height;
		boxCorners[1] = boxCorners[0]; 
		boxCorners[1].x += width; 
		boxCorners[3] = boxCorners[2]; 
		boxCorners[3].x += width;
		
		Insert2DBox32(boxCorners, colors);
	}
	// ----------------------------------------------------------------------------------------
	public void Insert2DBox32(Vector3 upperLeftCorner, float width, float height, Color32 [] colors)
	{
		// Point-based version of the per-corner colour rectangle; the given point becomes corner 2
		// and takes colors[2].
		boxCorners[2] = upperLeftCorner; 
		boxCorners[0] = boxCorners[2]; 
		boxCorners[0].y += height;
		boxCorners[1] = boxCorners[0]; 
		boxCorners[1].x += width; 
		boxCorners[3] = boxCorners[2]; 
		boxCorners[3].x += width;
		
		Insert2DBox32(boxCorners, colors);
	}
	// ----------------------------------------------------------------------------------------
}
