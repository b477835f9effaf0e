/*
 * Writes one textured quad per call into the per-texture vertex, UV and color arrays of the active
 * render-parameter row, for the 3D camera types. Most overloads first move a universe position
 * into camera-local space with the cached camera matrix and position. They drop the quad when that
 * point lies behind the camera, then build four corners around the sprite's reference pixel and
 * add them to it. Every overload reserves four vertices through GetVertexIndex and clears
 * vertexDataSet so DrawLists re-uploads the mesh. Corners pass through the shared boxCorners
 * scratch array, so calls must not overlap.
 */
using UnityEngine;

public partial class SpriteRenderer : MonoBehaviour {

	/// <summary>
	/// Places an unscaled, white, camera-facing quad whose reference pixel sits at
	/// universePosition. It returns false when the point is behind the camera or the mesh has no
	/// free quad, and in both cases nothing is written.
	/// </summary>
	public bool Insert3DSprite32(Vector3 universePosition, int spriteIndex) {
		// MultiplyVector ignores translation, so the camera position is subtracted first. The
		// result is the point in the camera's local axes, with +z in front of the camera.
		Vector3 cameraRelPos = cachedCameraMatrix.MultiplyVector(universePosition - cachedCameraPos);
		// Only a negative z rejects the sprite; a point exactly on the camera plane is still
		// drawn.
		if (cameraRelPos.z < 0)
			return false;
		// meshIndex is the first mesh slot created by the AddInfo call that registered this
		// sprite, and sprInfo.textureIndex is added as an offset among the textures of that call.
		// For example, meshIndex 3 and textureIndex 1 select mesh 4.
		int atlas = drawData[spriteIndex].meshIndex + drawData[spriteIndex].sprInfo.textureIndex;
		// Reserves four consecutive vertices. The culling test runs before this, so a rejected
		// sprite does not use up capacity.
		int vertIdx = GetVertexIndex(atlas);
		if (vertIdx < 0) return false;
		// Corners are offsets from the reference pixel, with y pointing up. For referencePixel (8,
		// 16), width 32 and height 24 the corners are (-8,16), (-8,-8), (24,-8) and (24,16), so
		// the reference pixel lands exactly on the projected position.
		boxCorners[0] = new Vector3(-drawData[spriteIndex].sprInfo.referencePixel.x, drawData[spriteIndex].sprInfo.referencePixel.y, 0);
		boxCorners[1] = boxCorners[0]; boxCorners[1].y -= drawData[spriteIndex].sprInfo.height;
		boxCorners[2] = boxCorners[0]; boxCorners[2].x += drawData[spriteIndex].sprInfo.width; boxCorners[2].y -= drawData[spriteIndex].sprInfo.height;
		boxCorners[3] = boxCorners[0]; boxCorners[3].x += drawData[spriteIndex].sprInfo.width;


		// The shared triangle list treats slot 0 as top-left, 1 as bottom-left, 2 as top-right and
		// 3 as bottom-right. That is why corner 2 (bottom-right) goes to slot 3 and corner 3
		// (top-right) to slot 2. startUV ends up at the top-left and endUV at the bottom-right.
		meshList[renderParamsIdx][atlas].uv[vertIdx] = drawData[spriteIndex].sprInfo.startUV;
		meshList[renderParamsIdx][atlas].verts[vertIdx] = cameraRelPos + boxCorners[0];
		meshList[renderParamsIdx][atlas].colors32[vertIdx] = whiteColor;
		
		meshList[renderParamsIdx][atlas].uv[vertIdx + 1].x = drawData[spriteIndex].sprInfo.startUV.x;
		meshList[renderParamsIdx][atlas].uv[vertIdx + 1].y = drawData[spriteIndex].sprInfo.endUV.y;
		meshList[renderParamsIdx][atlas].verts[vertIdx + 1] = cameraRelPos + boxCorners[1];
		meshList[renderParamsIdx][atlas].colors32[vertIdx + 1] = whiteColor;
		
		meshList[renderParamsIdx][atlas].uv[vertIdx + 3] = drawData [spriteIndex].sprInfo.endUV;
		meshList[renderParamsIdx][atlas].verts[vertIdx + 3] = cameraRelPos + boxCorners[2];
		meshList[renderParamsIdx][atlas].colors32[vertIdx + 3] = whiteColor;
		
		meshList[renderParamsIdx][atlas].uv[vertIdx + 2].x = drawData [spriteIndex].sprInfo.endUV.x;
		meshList[renderParamsIdx][atlas].uv[vertIdx + 2].y = drawData[spriteIndex].sprInfo.startUV.y;
		meshList[renderParamsIdx][atlas].verts[vertIdx + 2] = cameraRelPos + boxCorners[3];
		meshList[renderParamsIdx][atlas].colors32[vertIdx + 2] = whiteColor;
		
		// Tells DrawLists that the CPU-side arrays changed, so it pushes them to the Mesh before
		// drawing.
		meshList[renderParamsIdx][atlas].vertexDataSet = false;
		
		return true;
	}

	/// <summary>
	/// Same as the plain overload, but spins the quad by zRot degrees about the camera's view axis,
	/// pivoting on the reference pixel.
	/// </summary>
	public bool Insert3DSprite32(Vector3 universePosition, float zRot, int spriteIndex) {
		Vector3 cameraRelPos = cachedCameraMatrix.MultiplyVector(universePosition - cachedCameraPos);
		if (cameraRelPos.z < 0)
			return false;
		int atlas = drawData[spriteIndex].meshIndex + drawData[spriteIndex].sprInfo.textureIndex;
		int vertIdx = GetVertexIndex(atlas);
		if (vertIdx < 0) return false;
		boxCorners[0] = new Vector3(-drawData[spriteIndex].sprInfo.referencePixel.x, drawData[spriteIndex].sprInfo.referencePixel.y, 0);
		boxCorners[1] = boxCorners[0]; boxCorners[1].y -= drawData[spriteIndex].sprInfo.height;
		boxCorners[2] = boxCorners[0]; boxCorners[2].x += drawData[spriteIndex].sprInfo.width; boxCorners[2].y -= drawData[spriteIndex].sprInfo.height;
		boxCorners[3] = boxCorners[0]; boxCorners[3].x += drawData[spriteIndex].sprInfo.width;
		// The rotation is applied to the offsets before cameraRelPos is added, so the quad turns
		// around its anchor point. A zero angle skips the quaternion work, and rotationQuat is a
		// shared field overwritten on each call.
		if (zRot != 0) {
			rotationQuat = Quaternion.AngleAxis(zRot, forwardVector);
			boxCorners[0] = rotationQuat * boxCorners[0];
			boxCorners[1] = rotationQuat * boxCorners[1];
			boxCorners[2] = rotationQuat * boxCorners[2];
			boxCorners[3] = rotationQuat * boxCorners[3];
		}

		meshList[renderParamsIdx][atlas].uv[vertIdx] = drawData[spriteIndex].sprInfo.startUV;
		meshList[renderParamsIdx][atlas].verts[vertIdx] = cameraRelPos + boxCorners[0];
		meshList[renderParamsIdx][atlas].colors32[vertIdx] = whiteColor;
		
		meshList[renderParamsIdx][atlas].uv[vertIdx + 1].x = drawData[spriteIndex].sprInfo.startUV.x;
		meshList[renderParamsIdx][atlas].uv[vertIdx + 1].y = drawData[spriteIndex].sprInfo.endUV.y;
		meshList[renderParamsIdx][atlas].verts[vertIdx + 1] = cameraRelPos + boxCorners[1];
		meshList[renderParamsIdx][atlas].colors32[vertIdx + 1] = whiteColor;
		
		meshList[renderParamsIdx][atlas].uv[vertIdx + 3] = drawData [spriteIndex].sprInfo.endUV;
		meshList[renderParamsIdx][atlas].verts[vertIdx + 3] = cameraRelPos + boxCorners[2];
		meshList[renderParamsIdx][atlas].colors32[vertIdx + 3] = whiteColor;
		
		meshList[renderParamsIdx][atlas].uv[vertIdx + 2].x = drawData [spriteIndex].sprInfo.endUV.x;
		meshList[renderParamsIdx][atlas].uv[vertIdx + 2].y = drawData[spriteIndex].sprInfo.startUV.y;
		meshList[renderParamsIdx][atlas].verts[vertIdx + 2] = cameraRelPos + boxCorners[3];
		meshList[renderParamsIdx][atlas].colors32[vertIdx + 2] = whiteColor;
		
		meshList[renderParamsIdx][atlas].vertexDataSet = false;
		
		return true;
	}

	/// <summary>
	/// Same as the plain overload, but all four vertices are tinted with c32 instead of white.
	/// </summary>
	public bool Insert3DSprite32(Vector3 universePosition, Color32 c32, int spriteIndex) {
		Vector3 cameraRelPos = cachedCameraMatrix.MultiplyVector(universePosition - cachedCameraPos);
		if (cameraRelPos.z < 0)
			return false;
		int atlas = drawData[spriteIndex].meshIndex + drawData[spriteIndex].sprInfo.textureIndex;
		int vertIdx = GetVertexIndex(atlas);
		if (vertIdx < 0) return false;
		
		// The four reserved slots are contiguous, so one loop colors the whole quad.
		for(int i = 0; i < 4; i++)
			meshList[renderParamsIdx][atlas].colors32[vertIdx + i] = c32;
		boxCorners[0] = new Vector3(-drawData[spriteIndex].sprInfo.referencePixel.x, drawData[spriteIndex].sprInfo.referencePixel.y, 0);
		boxCorners[1] = boxCorners[0]; boxCorners[1].y -= drawData[spriteIndex].sprInfo.height;
		boxCorners[2] = boxCorners[0]; boxCorners[2].x += drawData[spriteIndex].sprInfo.width; boxCorners[2].y -= drawData[spriteIndex].sprInfo.height;
		boxCorners[3] = boxCorners[0]; boxCorners[3].x += drawData[spriteIndex].sprInfo.width;
		
		meshList[renderParamsIdx][atlas].uv[vertIdx] = drawData[spriteIndex].sprInfo.startUV;
		meshList[renderParamsIdx][atlas].verts[vertIdx] = cameraRelPos + boxCorners[0];
		
		meshList[renderParamsIdx][atlas].uv[vertIdx + 1].x = drawData[spriteIndex].sprInfo.startUV.x;
		meshList[renderParamsIdx][atlas].uv[vertIdx + 1].y = drawData[spriteIndex].sprInfo.endUV.y;
		meshList[renderParamsIdx][atlas].verts[vertIdx + 1] = cameraRelPos + boxCorners[1];
		
		meshList[renderParamsIdx][atlas].uv[vertIdx + 3] = drawData [spriteIndex].sprInfo.endUV;
		meshList[renderParamsIdx][atlas].verts[vertIdx + 3] = cameraRelPos + boxCorners[2];
		
		meshList[renderParamsIdx][atlas].uv[vertIdx + 2].x = drawData [spriteIndex].sprInfo.endUV.x;
		meshList[renderParamsIdx][atlas].uv[vertIdx + 2].y = drawData[spriteIndex].sprInfo.startUV.y;
		meshList[renderParamsIdx][atlas].verts[vertIdx + 2] = cameraRelPos + boxCorners[3];
		
		meshList[renderParamsIdx][atlas].vertexDataSet = false;
		return true;
	}

	/// <summary>
	/// Writes a quad whose corners the caller already has, copying box[i] into slot i unchanged.
	/// Following the shared triangle order, box[0] is top-left, box[1] bottom-left, box[2]
	/// top-right and box[3] bottom-right. No camera transform or behind-camera test is applied, so
	/// box must already be in the space DrawLists draws with and must hold at least four points.
	/// </summary>
	public bool Insert3DSprite32(Vector3[] box, Color32 c32, int spriteIndex) {
		int idx = drawData[spriteIndex].meshIndex + drawData[spriteIndex].sprInfo.textureIndex;
		int vertexIndex = GetVertexIndex(idx);
		if (vertexIndex < 0) return false;
		for (int i = 0; i < 4; i++) {
			meshList[renderParamsIdx][idx].colors32[vertexIndex + i] = c32;
			meshList[renderParamsIdx][idx].verts[vertexIndex + i] = box[i];
		}
		
		meshList[renderParamsIdx][idx].uv[vertexIndex] = drawData[spriteIndex].sprInfo.startUV;
		
		meshList[renderParamsIdx][idx].uv[vertexIndex + 1].x = drawData[spriteIndex].sprInfo.startUV.x;
		meshList[renderParamsIdx][idx].uv[vertexIndex + 1].y = drawData[spriteIndex].sprInfo.endUV.y;
		
		meshList[renderParamsIdx][idx].uv[vertexIndex + 3] = drawData [spriteIndex].sprInfo.endUV;
		
		meshList[renderParamsIdx][idx].uv[vertexIndex + 2].x = drawData [spriteIndex].sprInfo.endUV.x;
		meshList[renderParamsIdx][idx].uv[vertexIndex + 2].y = drawData[spriteIndex].sprInfo.startUV.y;
		
		meshList[renderParamsIdx][idx].vertexDataSet = false;
		return true;
	}

	/// <summary>
	/// Draws a grey quad (brightness l in all three channels, opaque) from four world-space points
	/// shifted by Offset. The quad is dropped only when all four corners are behind the camera, so
	/// partly visible quads still render.
	/// </summary>
	public bool Insert3DSpriteShadow(Vector3[] WorldPos, Vector3 Offset, int spriteIndex, byte l) {
		// Folding the camera position into Offset once lets each corner become camera-relative
		// with a single addition before MultiplyVector.
		Offset -= cachedCameraPos;
		
		Vector3 camera_bl	= cachedCameraMatrix.MultiplyVector(WorldPos[0] + Offset);
		Vector3 camera_tl	= cachedCameraMatrix.MultiplyVector(WorldPos[1] + Offset);
		Vector3 camera_br	= cachedCameraMatrix.MultiplyVector(WorldPos[2] + Offset);
		Vector3 camera_tr	= cachedCameraMatrix.MultiplyVector(WorldPos[3] + Offset);
		if (camera_bl.z < 0 && camera_tl.z < 0 && camera_br.z < 0 && camera_tr.z < 0)
			return false;
		
		int idx = drawData[spriteIndex].meshIndex + drawData[spriteIndex].sprInfo.textureIndex;
		int vertexIndex = GetVertexIndex(idx);
		if (vertexIndex < 0) return false;
		
		Color32 renderColor = new Color32(l, l, l, 0xFF);

		// Corners map to slots as WorldPos[0] to 0, WorldPos[3] to 1, WorldPos[2] to 3 and
		// WorldPos[1] to 2. As a result, WorldPos[0] receives startUV and WorldPos[2] receives
		// endUV.
		meshList[renderParamsIdx][idx].uv[vertexIndex] = drawData[spriteIndex].sprInfo.startUV;
		meshList[renderParamsIdx][idx].verts[vertexIndex] = camera_bl;
		meshList[renderParamsIdx][idx].colors32[vertexIndex] = renderColor;
		
		meshList[renderParamsIdx][idx].uv[vertexIndex + 1].x = drawData[spriteIndex].sprInfo.startUV.x;
		meshList[renderParamsIdx][idx].uv[vertexIndex + 1].y = drawData[spriteIndex].sprInfo.endUV.y;
		meshList[renderParamsIdx][idx].verts[vertexIndex + 1] = camera_tr;
		meshList[renderParamsIdx][idx].colors32[vertexIndex + 1] = renderColor;
		
		meshList[renderParamsIdx][idx].uv[vertexIndex + 3] = drawData[spriteIndex].sprInfo.endUV;
		meshList[renderParamsIdx][idx].verts[vertexIndex + 3] = camera_br;
		meshList[renderParamsIdx][idx].colors32[vertexIndex + 3] = renderColor;
		
		meshList[renderParamsIdx][idx].uv[vertexIndex + 2].x = drawData[spriteIndex].sprInfo.endUV.x;
		meshList[renderParamsIdx][idx].uv[vertexIndex + 2].y = drawData[spriteIndex].sprInfo.startUV.y;
		meshList[renderParamsIdx][idx].verts[vertexIndex + 2] = camera_tl;
		meshList[renderParamsIdx][idx].colors32[vertexIndex + 2] = renderColor;
		
		meshList[renderParamsIdx][idx].vertexDataSet = false;
		return true;
	}

	/// <summary>
	/// Builds a quad from four offsets given in the frame of qcar. Each offset is rotated by qcar,
	/// placed at poscenter and made camera-relative before the camera matrix is applied. Culling
	/// and the grey color l work as in Insert3DSpriteShadow.
	/// </summary>
	public bool Insert3DSpark(Vector3 poscenter, Quaternion qcar, Vector3 of1, Vector3 of2, Vector3 of3, Vector3 of4, int spriteIndex, byte l) {
		// Only the offset is rotated and poscenter is added afterwards, so the quad turns around
		// poscenter.
		of1 = poscenter + qcar * of1 - cachedCameraPos;
		of2 = poscenter + qcar * of2 - cachedCameraPos;
		of3 = poscenter + qcar * of3 - cachedCameraPos;
		of4 = poscenter + qcar * of4 - cachedCameraPos;
		
		Vector3 camera_bl	= cachedCameraMatrix.MultiplyVector(of1);
		Vector3 camera_tl	= cachedCameraMatrix.MultiplyVector(of2);
		Vector3 camera_br	= cachedCameraMatrix.MultiplyVector(of3);
		Vector3 camera_tr	= cachedCameraMatrix.MultiplyVector(of4);
		if (camera_bl.z < 0 && camera_tl.z < 0 && camera_br.z < 0 && camera_tr.z < 0)
			return false;
		
		int idx = drawData[spriteIndex].meshIndex + drawData[spriteIndex].sprInfo.textureIndex;
		int vertexIndex = GetVertexIndex(idx);
		if (vertexIndex < 0) return false;
		
		Color32 renderColor = new Color32(l, l, l, 0xFF);
		
		// The slot mapping differs from the shadow quad: of1 goes to slot 0 (startUV), of3 to slot
		// 1, of4 to slot 3 (endUV) and of2 to slot 2.
		meshList[renderParamsIdx][idx].uv[vertexIndex] = drawData[spriteIndex].sprInfo.startUV;
		meshList[renderParamsIdx][idx].verts[vertexIndex] = camera_bl;
		meshList[renderParamsIdx][idx].colors32[vertexIndex] = renderColor;
		
		meshList[renderParamsIdx][idx].uv[vertexIndex + 1].x = drawData[spriteIndex].sprInfo.startUV.x;
		meshList[renderParamsIdx][idx].uv[vertexIndex + 1].y = drawData[spriteIndex].sprInfo.endUV.y;
		meshList[renderParamsIdx][idx].verts[vertexIndex + 1] = camera_br;
		meshList[renderParamsIdx][idx].colors32[vertexIndex + 1] = renderColor;
		
		meshList[renderParamsIdx][idx].uv[vertexIndex + 3] = drawData[spriteIndex].sprInfo.endUV;
		meshList[renderParamsIdx][idx].verts[vertexIndex + 3] = camera_tr;
		meshList[renderParamsIdx][idx].colors32[vertexIndex + 3] = renderColor;
		
		meshList[renderParamsIdx][idx].uv[vertexIndex + 2].x = drawData[spriteIndex].sprInfo.endUV.x;
		meshList[renderParamsIdx][idx].uv[vertexIndex + 2].y = drawData[spriteIndex].sprInfo.startUV.y;
		meshList[renderParamsIdx][idx].verts[vertexIndex + 2] = camera_tl;
		meshList[renderParamsIdx][idx].colors32[vertexIndex + 2] = renderColor;
		
		meshList[renderParamsIdx][idx].vertexDataSet = false;
		return true;
	}

	/// <summary>
	/// Scaled variant: every distance from the reference pixel, including the reference pixel
	/// itself, is multiplied by scale, so the anchor stays on universePosition.
	/// </summary>
	public bool Insert3DSprite32(Vector3 universePosition, Vector3 scale, int spriteIndex) {
		Vector3 cameraRelPos = cachedCameraMatrix.MultiplyVector(universePosition - cachedCameraPos);
		if (cameraRelPos.z < 0)
			return false;
		int atlas = drawData[spriteIndex].meshIndex + drawData[spriteIndex].sprInfo.textureIndex;
		int vertIdx = GetVertexIndex(atlas);
		if (vertIdx < 0) return false;
		// Example: referencePixel (8, 16), width 32, height 24 and scale (2, 0.5) give corners
		// (-16,8), (-16,-4), (48,-4) and (48,8).
		boxCorners[0] = new Vector3(-drawData[spriteIndex].sprInfo.referencePixel.x * scale.x, drawData[spriteIndex].sprInfo.referencePixel.y * scale.y,  0);
		boxCorners[1] = boxCorners[0]; boxCorners[1].y -= drawData[spriteIndex].sprInfo.height * scale.y;
		boxCorners[2] = boxCorners[0]; boxCorners[2].x += drawData[spriteIndex].sprInfo.width * scale.x; boxCorners[2].y -= drawData[spriteIndex].sprInfo.height * scale.y;
		boxCorners[3] = boxCorners[0]; boxCorners[3].x += drawData[spriteIndex].sprInfo.width * scale.x;


		meshList[renderParamsIdx][atlas].uv[vertIdx] = drawData[spriteIndex].sprInfo.startUV;
		meshList[renderParamsIdx][atlas].verts[vertIdx] = cameraRelPos + boxCorners[0];
		meshList[renderParamsIdx][atlas].colors32[vertIdx] = whiteColor;
		
		meshList[renderParamsIdx][atlas].uv[vertIdx + 1].x = drawData[spriteIndex].sprInfo.startUV.x;
		meshList[renderParamsIdx][atlas].uv[vertIdx + 1].y = drawData[spriteIndex].sprInfo.endUV.y;
		meshList[renderParamsIdx][atlas].verts[vertIdx + 1] = cameraRelPos + boxCorners[1];
		meshList[renderParamsIdx][atlas].colors32[vertIdx + 1] = whiteColor;
		
		meshList[renderParamsIdx][atlas].uv[vertIdx + 3] = drawData [spriteIndex].sprInfo.endUV;
		meshList[renderParamsIdx][atlas].verts[vertIdx + 3] = cameraRelPos + boxCorners[2];
		meshList[renderParamsIdx][atlas].colors32[vertIdx + 3] = whiteColor;
		
		meshList[renderParamsIdx][atlas].uv[vertIdx + 2].x = drawData [spriteIndex].sprInfo.endUV.x;
		meshList[renderParamsIdx][atlas].uv[vertIdx + 2].y = drawData[spriteIndex].sprInfo.startUV.y;
		meshList[renderParamsIdx][atlas].verts[vertIdx + 2] = cameraRelPos + boxCorners[3];
		meshList[renderParamsIdx][atlas].colors32[vertIdx + 2] = whiteColor;
		
		meshList[renderParamsIdx][atlas].vertexDataSet = false;
		
		return true;
	}


	/// <summary>
	/// Scaled and tinted: corners are built as in the scaled overload and all four vertices are
	/// colored c32.
	/// </summary>
	public bool Insert3DSprite32(Vector3 universePosition, Vector3 scale, Color32 c32, int spriteIndex) {
		Vector3 cameraRelPos = cachedCameraMatrix.MultiplyVector(universePosition - cachedCameraPos);
		if (cameraRelPos.z < 0)
			return false;
		int atlas = drawData[spriteIndex].meshIndex + drawData[spriteIndex].sprInfo.textureIndex;
		int vertIdx = GetVertexIndex(atlas);
		if (vertIdx < 0) return false;
		boxCorners[0] = new Vector3(-drawData[spriteIndex].sprInfo.referencePixel.x * scale.x, drawData[spriteIndex].sprInfo.referencePixel.y * scale.y,  0);
		boxCorners[1] = boxCorners[0]; boxCorners[1].y -= drawData[spriteIndex].sprInfo.height * scale.y;
		boxCorners[2] = boxCorners[0]; boxCorners[2].x += drawData[spriteIndex].sprInfo.width * scale.x; boxCorners[2].y -= drawData[spriteIndex].sprInfo.height * scale.y;
		boxCorners[3] = boxCorners[0]; boxCorners[3].x += drawData[spriteIndex].sprInfo.width * scale.x;
		
		for (int i = 0; i < 4; i++)
			meshList[renderParamsIdx][atlas].colors32[vertIdx + i] = c32;
		
		meshList[renderParamsIdx][atlas].uv[vertIdx] = drawData[spriteIndex].sprInfo.startUV;
		meshList[renderParamsIdx][atlas].verts[vertIdx] = cameraRelPos + boxCorners[0];
		
		meshList[renderParamsIdx][atlas].uv[vertIdx + 1].x = drawData[spriteIndex].sprInfo.startUV.x;
		meshList[renderParamsIdx][atlas].uv[vertIdx + 1].y = drawData[spriteIndex].sprInfo.endUV.y;
		meshList[renderParamsIdx][atlas].verts[vertIdx + 1] = cameraRelPos + boxCorners[1];
		
		meshList[renderParamsIdx][atlas].uv[vertIdx + 3] = drawData [spriteIndex].sprInfo.endUV;
		meshList[renderParamsIdx][atlas].verts[vertIdx + 3] = cameraRelPos + boxCorners[2];
		
		meshList[renderParamsIdx][atlas].uv[vertIdx + 2].x = drawData [spriteIndex].sprInfo.endUV.x;
		meshList[renderParamsIdx][atlas].uv[vertIdx + 2].y = drawData[spriteIndex].sprInfo.startUV.y;
		meshList[renderParamsIdx][atlas].verts[vertIdx + 2] = cameraRelPos + boxCorners[3];
		
		meshList[renderParamsIdx][atlas].vertexDataSet = false;
		
		return true;
	}

	/// <summary>
	/// Mirrors the sprite horizontally around its anchor. The quad is shifted so the reference
	/// pixel sits as far from the right edge as it normally does from the left, and the U
	/// coordinates are swapped.
	/// </summary>
	public bool Insert3DSpriteFlipped32(Vector3 universePosition, Vector3 scale, Color32 c32, int spriteIndex) {
		Vector3 cameraRelPos = cachedCameraMatrix.MultiplyVector(universePosition - cachedCameraPos);
		if (cameraRelPos.z < 0)
			return false;
		int atlas = drawData[spriteIndex].meshIndex + drawData[spriteIndex].sprInfo.textureIndex;
		int vertIdx = GetVertexIndex(atlas);
		if (vertIdx < 0) return false;
		// With referencePixel.x 8, width 32 and scale.x 1, corner 0 starts at x = -24 and corner 2
		// ends at x = 8. This mirrors the unflipped span of -8 to 24.
		boxCorners[0] = new Vector3((drawData[spriteIndex].sprInfo.referencePixel.x - drawData[spriteIndex].sprInfo.width) * scale.x, drawData[spriteIndex].sprInfo.referencePixel.y * scale.y,  0);
		boxCorners[1] = boxCorners[0]; boxCorners[1].y -= drawData[spriteIndex].sprInfo.height * scale.y;
		boxCorners[2] = boxCorners[0]; boxCorners[2].x += drawData[spriteIndex].sprInfo.width * scale.x; boxCorners[2].y -= drawData[spriteIndex].sprInfo.height * scale.y;
		boxCorners[3] = boxCorners[0]; boxCorners[3].x += drawData[spriteIndex].sprInfo.width * scale.x;
		
		for (int i = 0; i < 4; i++)
			meshList[renderParamsIdx][atlas].colors32[vertIdx + i] = c32;
		

		// Slots 0 and 1 (left side) take endUV.x and slots 2 and 3 (right side) take startUV.x.
		// This reverses the texture left to right while V stays as in the unflipped quad.
		meshList[renderParamsIdx][atlas].uv[vertIdx].x = drawData[spriteIndex].sprInfo.endUV.x;
		meshList[renderParamsIdx][atlas].uv[vertIdx].y = drawData[spriteIndex].sprInfo.startUV.y;
		meshList[renderParamsIdx][atlas].verts[vertIdx] = cameraRelPos + boxCorners[0];
		
		meshList[renderParamsIdx][atlas].uv[vertIdx + 1].x = drawData[spriteIndex].sprInfo.endUV.x;
		meshList[renderParamsIdx][atlas].uv[vertIdx + 1].y = drawData[spriteIndex].sprInfo.endUV.y;
		meshList[renderParamsIdx][atlas].verts[vertIdx + 1] = cameraRelPos + boxCorners[1];
		
		meshList[renderParamsIdx][atlas].uv[vertIdx + 3].x = drawData [spriteIndex].sprInfo.startUV.x;
		meshList[renderParamsIdx][atlas].uv[vertIdx + 3].y = drawData [spriteIndex].sprInfo.endUV.y;
		meshList[renderParamsIdx][atlas].verts[vertIdx + 3] = cameraRelPos + boxCorners[2];
		
		meshList[renderParamsIdx][atlas].uv[vertIdx + 2].x = drawData [spriteIndex].sprInfo.startUV.x;
		meshList[renderParamsIdx][atlas].uv[vertIdx + 2].y = drawData[spriteIndex].sprInfo.startUV.y;
		meshList[renderParamsIdx][atlas].verts[vertIdx + 2] = cameraRelPos + boxCorners[3];
		
		meshList[renderParamsIdx][atlas].vertexDataSet = false;
		
		return true;
	}

	/// <summary>
	/// Like the scaled tinted overload, but universePosition is taken as already relative to the
	/// camera position, so only the camera rotation is applied. There is no behind-camera test, and
	/// the result is the first reserved vertex index, or -1 when the mesh is full.
	/// </summary>
	public int Insert3DSpriteRelCamera32(Vector3 universePosition, Vector3 scale, Color32 c32, int spriteIndex) {
		Vector3 cameraRelPos = cachedCameraMatrix.MultiplyVector(universePosition);
		int atlas = drawData[spriteIndex].meshIndex + drawData[spriteIndex].sprInfo.textureIndex;
		int vertIdx = GetVertexIndex(atlas);
		if (vertIdx < 0) return vertIdx;
		boxCorners[0] = new Vector3(-drawData[spriteIndex].sprInfo.referencePixel.x * scale.x, drawData[spriteIndex].sprInfo.referencePixel.y * scale.y,  0);
		boxCorners[1] = boxCorners[0]; boxCorners[1].y -= drawData[spriteIndex].sprInfo.height * scale.y;
		boxCorners[2] = boxCorners[0]; boxCorners[2].x += drawData[spriteIndex].sprInfo.width * scale.x; boxCorners[2].y -= drawData[spriteIndex].sprInfo.height * scale.y;
		boxCorners[3] = boxCorners[0]; boxCorners[3].x += drawData[spriteIndex].sprInfo.width * scale.x;
		
		for (int i = 0; i < 4; i++)
			meshList[renderParamsIdx][atlas].colors32[vertIdx + i] = c32;
		
		meshList[renderParamsIdx][atlas].uv[vertIdx] = drawData[spriteIndex].sprInfo.startUV;
		meshList[renderParamsIdx][atlas].verts[vertIdx] = cameraRelPos + boxCorners[0];
		
		meshList[renderParamsIdx][atlas].uv[vertIdx + 1].x = drawData[spriteIndex].sprInfo.startUV.x;
		meshList[renderParamsIdx][atlas].uv[vertIdx + 1].y = drawData[spriteIndex].sprInfo.endUV.y;
		meshList[renderParamsIdx][atlas].verts[vertIdx + 1] = cameraRelPos + boxCorners[1];
		
		meshList[renderParamsIdx][atlas].uv[vertIdx + 3] = drawData [spriteIndex].sprInfo.endUV;
		meshList[renderParamsIdx][atlas].verts[vertIdx + 3] = cameraRelPos + boxCorners[2];
		
		meshList[renderParamsIdx][atlas].uv[vertIdx + 2].x = drawData [spriteIndex].sprInfo.endUV.x;
		meshList[renderParamsIdx][atlas].uv[vertIdx + 2].y = drawData[spriteIndex].sprInfo.startUV.y;
		meshList[renderParamsIdx][atlas].verts[vertIdx + 2] = cameraRelPos + boxCorners[3];
		
		meshList[renderParamsIdx][atlas].vertexDataSet = false;
		return vertIdx;
	}
}
