/*
 * Writes textured quads for sprites into the vertex, UV and color arrays of the meshes in
 * meshList[renderParamsIdx], picking the mesh by adding the sprite's drawData meshIndex to its
 * textureIndex. The Insert methods take four vertex slots through GetVertexIndex and return false
 * when it hands out none, while Update3DSpriteRelCameraStreched32 writes into slots the caller
 * already holds. Each call first builds the sprite's four corners in the shared scratch array
 * boxCorners from its reference pixel, width, height and scale. It may then rotate them using the
 * shared rotationQuat and offsets them by the sprite's position. Every call that writes vertices
 * ends by clearing vertexDataSet on the mesh it touched.
 */
using UnityEngine;

public partial class SpriteRenderer : MonoBehaviour
{
	/// <summary>
	/// Places a quad tinted with c32 at universePosition, measured from the origin of the space the
	/// verts live in, and turns it so its plane is perpendicular to the line from that origin to
	/// the point; returns false without writing anything when no slot is free.
	/// </summary>
	public bool Insert3DSpriteCameraSpace32(Vector3 universePosition, Color32 c32, int spriteIndex)
	{
		// The target mesh is offset by the sprite's texture, so a drawData meshIndex of 3 with
		// textureIndex 2 writes into mesh 5 of the current list.
		int meshIndex = this.drawData[spriteIndex].meshIndex + this.drawData[spriteIndex].sprInfo.textureIndex;
		int vertexIndex = this.GetVertexIndex(meshIndex);
		// A negative index means no slot was handed out, and returning here leaves every array of
		// the mesh untouched.
		if (vertexIndex < 0)
		{
			return false;
		}
		// All four vertices get the same tint, using the same slot numbers as verts and uv.
		for (int i = 0; i < 4; i++)
		{
			this.meshList[this.renderParamsIdx][meshIndex].colors32[vertexIndex + i] = c32;
		}
		// The reference pixel becomes the local origin: with referencePixel (4, 6), width 10 and
		// height 12, corners 0 to 3 come out as (-4, 6), (-4, -6), (6, -6) and (6, 6), which are
		// top-left, bottom-left, bottom-right and top-right with y growing upward.
		this.boxCorners[0].x = -this.drawData[spriteIndex].sprInfo.referencePixel.x;
		this.boxCorners[0].y = this.drawData[spriteIndex].sprInfo.referencePixel.y;
		this.boxCorners[0].z = 0f;
		this.boxCorners[1] = this.boxCorners[0];
		this.boxCorners[1].y = this.boxCorners[1].y - this.drawData[spriteIndex].sprInfo.height;
		this.boxCorners[2] = this.boxCorners[0];
		this.boxCorners[2].x = this.boxCorners[2].x + this.drawData[spriteIndex].sprInfo.width;
		this.boxCorners[2].y = this.boxCorners[2].y - this.drawData[spriteIndex].sprInfo.height;
		this.boxCorners[3] = this.boxCorners[0];
		this.boxCorners[3].x = this.boxCorners[3].x + this.drawData[spriteIndex].sprInfo.width;
		// LookRotation maps local +z onto the direction of universePosition, so only its direction
		// matters, not its length, and the corners, built with z = 0, end up flat in the plane
		// facing that direction.
		this.rotationQuat = Quaternion.LookRotation(universePosition);
		this.boxCorners[0] = this.rotationQuat * this.boxCorners[0];
		this.boxCorners[1] = this.rotationQuat * this.boxCorners[1];
		this.boxCorners[2] = this.rotationQuat * this.boxCorners[2];
		this.boxCorners[3] = this.rotationQuat * this.boxCorners[3];
		// Slots are filled top-left, bottom-left, top-right, bottom-right: corner 2 (bottom-right)
		// goes to slot 3 and corner 3 (top-right) to slot 2, and each UV takes x from startUV on
		// the left edge or endUV on the right, and y from startUV on the top edge or endUV on the
		// bottom.
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex] = this.drawData[spriteIndex].sprInfo.startUV;
		this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex] = universePosition + this.boxCorners[0];
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 1].x = this.drawData[spriteIndex].sprInfo.startUV.x;
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 1].y = this.drawData[spriteIndex].sprInfo.endUV.y;
		this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex + 1] = universePosition + this.boxCorners[1];
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 3] = this.drawData[spriteIndex].sprInfo.endUV;
		this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex + 3] = universePosition + this.boxCorners[2];
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 2].x = this.drawData[spriteIndex].sprInfo.endUV.x;
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 2].y = this.drawData[spriteIndex].sprInfo.startUV.y;
		this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex + 2] = universePosition + this.boxCorners[3];
		// The flag is cleared only after all four slots are written; the early return above leaves
		// it as it was.
		this.meshList[this.renderParamsIdx][meshIndex].vertexDataSet = false;
		return true;
	}

	/// <summary>
	/// Same facing placement as the tinted overload, but with an extra spin of zRot degrees about
	/// forwardVector, and every vertex colored whiteColor instead of a caller tint.
	/// </summary>
	public bool Insert3DSpriteCameraSpace32(Vector3 universePosition, float zRot, int spriteIndex)
	{
		int meshIndex = this.drawData[spriteIndex].meshIndex + this.drawData[spriteIndex].sprInfo.textureIndex;
		int vertexIndex = this.GetVertexIndex(meshIndex);
		if (vertexIndex < 0)
		{
			return false;
		}
		this.rotationQuat = Quaternion.LookRotation(universePosition);
		// In rotationQuat * zRotQuat the right factor acts first, so the corners are spun about
		// forwardVector before the look rotation turns them; a zero angle skips the extra multiply
		// and leaves the plain look rotation.
		if (zRot != 0f)
		{
			Quaternion zRotQuat = Quaternion.AngleAxis(zRot, this.forwardVector);
			this.rotationQuat *= zRotQuat;
		}
		this.boxCorners[0].x = -this.drawData[spriteIndex].sprInfo.referencePixel.x;
		this.boxCorners[0].y = this.drawData[spriteIndex].sprInfo.referencePixel.y;
		this.boxCorners[0].z = 0f;
		this.boxCorners[1] = this.boxCorners[0];
		this.boxCorners[1].y = this.boxCorners[1].y - this.drawData[spriteIndex].sprInfo.height;
		this.boxCorners[2] = this.boxCorners[0];
		this.boxCorners[2].x = this.boxCorners[2].x + this.drawData[spriteIndex].sprInfo.width;
		this.boxCorners[2].y = this.boxCorners[2].y - this.drawData[spriteIndex].sprInfo.height;
		this.boxCorners[3] = this.boxCorners[0];
		this.boxCorners[3].x = this.boxCorners[3].x + this.drawData[spriteIndex].sprInfo.width;
		this.boxCorners[0] = this.rotationQuat * this.boxCorners[0];
		this.boxCorners[1] = this.rotationQuat * this.boxCorners[1];
		this.boxCorners[2] = this.rotationQuat * this.boxCorners[2];
		this.boxCorners[3] = this.rotationQuat * this.boxCorners[3];
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex] = this.drawData[spriteIndex].sprInfo.startUV;
		this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex] = universePosition + this.boxCorners[0];
		// Each slot is colored as it is positioned, so any tint left in these slots from earlier
		// use is replaced by whiteColor.
		this.meshList[this.renderParamsIdx][meshIndex].colors32[vertexIndex] = this.whiteColor;
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 1].x = this.drawData[spriteIndex].sprInfo.startUV.x;
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 1].y = this.drawData[spriteIndex].sprInfo.endUV.y;
		this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex + 1] = universePosition + this.boxCorners[1];
		this.meshList[this.renderParamsIdx][meshIndex].colors32[vertexIndex + 1] = this.whiteColor;
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 3] = this.drawData[spriteIndex].sprInfo.endUV;
		this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex + 3] = universePosition + this.boxCorners[2];
		this.meshList[this.renderParamsIdx][meshIndex].colors32[vertexIndex + 3] = this.whiteColor;
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 2].x = this.drawData[spriteIndex].sprInfo.endUV.x;
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 2].y = this.drawData[spriteIndex].sprInfo.startUV.y;
		this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex + 2] = universePosition + this.boxCorners[3];
		this.meshList[this.renderParamsIdx][meshIndex].colors32[vertexIndex + 2] = this.whiteColor;
		this.meshList[this.renderParamsIdx][meshIndex].vertexDataSet = false;
		return true;
	}

	/// <summary>
	/// Plain variant: no tint, scale or spin, only the reference-pixel corners, the look rotation
	/// toward universePosition and whiteColor on all four vertices.
	/// </summary>
	public bool Insert3DSpriteCameraSpace32(Vector3 universePosition, int spriteIndex)
	{
		int meshIndex = this.drawData[spriteIndex].meshIndex + this.drawData[spriteIndex].sprInfo.textureIndex;
		int vertexIndex = this.GetVertexIndex(meshIndex);
		if (vertexIndex < 0)
		{
			return false;
		}
		this.boxCorners[0].x = -this.drawData[spriteIndex].sprInfo.referencePixel.x;
		this.boxCorners[0].y = this.drawData[spriteIndex].sprInfo.referencePixel.y;
		this.boxCorners[0].z = 0f;
		this.boxCorners[1] = this.boxCorners[0];
		this.boxCorners[1].y = this.boxCorners[1].y - this.drawData[spriteIndex].sprInfo.height;
		this.boxCorners[2] = this.boxCorners[0];
		this.boxCorners[2].x = this.boxCorners[2].x + this.drawData[spriteIndex].sprInfo.width;
		this.boxCorners[2].y = this.boxCorners[2].y - this.drawData[spriteIndex].sprInfo.height;
		this.boxCorners[3] = this.boxCorners[0];
		this.boxCorners[3].x = this.boxCorners[3].x + this.drawData[spriteIndex].sprInfo.width;
		this.rotationQuat = Quaternion.LookRotation(universePosition);
		this.boxCorners[0] = this.rotationQuat * this.boxCorners[0];
		this.boxCorners[1] = this.rotationQuat * this.boxCorners[1];
		this.boxCorners[2] = this.rotationQuat * this.boxCorners[2];
		this.boxCorners[3] = this.rotationQuat * this.boxCorners[3];
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex] = this.drawData[spriteIndex].sprInfo.startUV;
		this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex] = universePosition + this.boxCorners[0];
		this.meshList[this.renderParamsIdx][meshIndex].colors32[vertexIndex] = this.whiteColor;
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 1].x = this.drawData[spriteIndex].sprInfo.startUV.x;
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 1].y = this.drawData[spriteIndex].sprInfo.endUV.y;
		this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex + 1] = universePosition + this.boxCorners[1];
		this.meshList[this.renderParamsIdx][meshIndex].colors32[vertexIndex + 1] = this.whiteColor;
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 3] = this.drawData[spriteIndex].sprInfo.endUV;
		this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex + 3] = universePosition + this.boxCorners[2];
		this.meshList[this.renderParamsIdx][meshIndex].colors32[vertexIndex + 3] = this.whiteColor;
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 2].x = this.drawData[spriteIndex].sprInfo.endUV.x;
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 2].y = this.drawData[spriteIndex].sprInfo.startUV.y;
		this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex + 2] = universePosition + this.boxCorners[3];
		this.meshList[this.renderParamsIdx][meshIndex].colors32[vertexIndex + 2] = this.whiteColor;
		this.meshList[this.renderParamsIdx][meshIndex].vertexDataSet = false;
		return true;
	}

	/// <summary>
	/// Scaled variant: scale.x stretches the quad horizontally and scale.y vertically, reference
	/// pixel included, so the anchor stays on universePosition; scale.z is never read.
	/// </summary>
	public bool Insert3DSpriteCameraSpace32(Vector3 universePosition, Vector3 scale, int spriteIndex)
	{
		int meshIndex = this.drawData[spriteIndex].meshIndex + this.drawData[spriteIndex].sprInfo.textureIndex;
		int vertexIndex = this.GetVertexIndex(meshIndex);
		if (vertexIndex < 0)
		{
			return false;
		}
		// With referencePixel (4, 6), width 10, height 12 and scale (2, 0.5), the corners become
		// (-8, 3), (-8, -3), (12, -3) and (12, 3) before rotation.
		this.boxCorners[0].x = -this.drawData[spriteIndex].sprInfo.referencePixel.x * scale.x;
		this.boxCorners[0].y = this.drawData[spriteIndex].sprInfo.referencePixel.y * scale.y;
		this.boxCorners[0].z = 0f;
		this.boxCorners[1] = this.boxCorners[0];
		this.boxCorners[1].y = this.boxCorners[1].y - this.drawData[spriteIndex].sprInfo.height * scale.y;
		this.boxCorners[2] = this.boxCorners[0];
		this.boxCorners[2].x = this.boxCorners[2].x + this.drawData[spriteIndex].sprInfo.width * scale.x;
		this.boxCorners[2].y = this.boxCorners[2].y - this.drawData[spriteIndex].sprInfo.height * scale.y;
		this.boxCorners[3] = this.boxCorners[0];
		this.boxCorners[3].x = this.boxCorners[3].x + this.drawData[spriteIndex].sprInfo.width * scale.x;
		this.rotationQuat = Quaternion.LookRotation(universePosition);
		this.boxCorners[0] = this.rotationQuat * this.boxCorners[0];
		this.boxCorners[1] = this.rotationQuat * this.boxCorners[1];
		this.boxCorners[2] = this.rotationQuat * this.boxCorners[2];
		this.boxCorners[3] = this.rotationQuat * this.boxCorners[3];
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex] = this.drawData[spriteIndex].sprInfo.startUV;
		this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex] = universePosition + this.boxCorners[0];
		this.meshList[this.renderParamsIdx][meshIndex].colors32[vertexIndex] = this.whiteColor;
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 1].x = this.drawData[spriteIndex].sprInfo.startUV.x;
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 1].y = this.drawData[spriteIndex].sprInfo.endUV.y;
		this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex + 1] = universePosition + this.boxCorners[1];
		this.meshList[this.renderParamsIdx][meshIndex].colors32[vertexIndex + 1] = this.whiteColor;
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 3] = this.drawData[spriteIndex].sprInfo.endUV;
		this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex + 3] = universePosition + this.boxCorners[2];
		this.meshList[this.renderParamsIdx][meshIndex].colors32[vertexIndex + 3] = this.whiteColor;
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 2].x = this.drawData[spriteIndex].sprInfo.endUV.x;
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 2].y = this.drawData[spriteIndex].sprInfo.startUV.y;
		this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex + 2] = universePosition + this.boxCorners[3];
		this.meshList[this.renderParamsIdx][meshIndex].colors32[vertexIndex + 2] = this.whiteColor;
		this.meshList[this.renderParamsIdx][meshIndex].vertexDataSet = false;
		return true;
	}

	/// <summary>
	/// Combines the scaled and tinted variants: per-axis scaled corners, the look rotation toward
	/// universePosition, and c32 on all four slots.
	/// </summary>
	public bool Insert3DSpriteCameraSpace32(Vector3 universePosition, Vector3 scale, Color32 c32, int spriteIndex)
	{
		int meshIndex = this.drawData[spriteIndex].meshIndex + this.drawData[spriteIndex].sprInfo.textureIndex;
		int vertexIndex = this.GetVertexIndex(meshIndex);
		if (vertexIndex < 0)
		{
			return false;
		}
		this.boxCorners[0].x = -this.drawData[spriteIndex].sprInfo.referencePixel.x * scale.x;
		this.boxCorners[0].y = this.drawData[spriteIndex].sprInfo.referencePixel.y * scale.y;
		this.boxCorners[0].z = 0f;
		this.boxCorners[1] = this.boxCorners[0];
		this.boxCorners[1].y = this.boxCorners[1].y - this.drawData[spriteIndex].sprInfo.height * scale.y;
		this.boxCorners[2] = this.boxCorners[0];
		this.boxCorners[2].x = this.boxCorners[2].x + this.drawData[spriteIndex].sprInfo.width * scale.x;
		this.boxCorners[2].y = this.boxCorners[2].y - this.drawData[spriteIndex].sprInfo.height * scale.y;
		this.boxCorners[3] = this.boxCorners[0];
		this.boxCorners[3].x = this.boxCorners[3].x + this.drawData[spriteIndex].sprInfo.width * scale.x;
		this.rotationQuat = Quaternion.LookRotation(universePosition);
		this.boxCorners[0] = this.rotationQuat * this.boxCorners[0];
		this.boxCorners[1] = this.rotationQuat * this.boxCorners[1];
		this.boxCorners[2] = this.rotationQuat * this.boxCorners[2];
		this.boxCorners[3] = this.rotationQuat * this.boxCorners[3];
		for (int i = 0; i < 4; i++)
		{
			this.meshList[this.renderParamsIdx][meshIndex].colors32[vertexIndex + i] = c32;
		}
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex] = this.drawData[spriteIndex].sprInfo.startUV;
		this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex] = universePosition + this.boxCorners[0];
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 1].x = this.drawData[spriteIndex].sprInfo.startUV.x;
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 1].y = this.drawData[spriteIndex].sprInfo.endUV.y;
		this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex + 1] = universePosition + this.boxCorners[1];
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 3] = this.drawData[spriteIndex].sprInfo.endUV;
		this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex + 3] = universePosition + this.boxCorners[2];
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 2].x = this.drawData[spriteIndex].sprInfo.endUV.x;
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 2].y = this.drawData[spriteIndex].sprInfo.startUV.y;
		this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex + 2] = universePosition + this.boxCorners[3];
		this.meshList[this.renderParamsIdx][meshIndex].vertexDataSet = false;
		return true;
	}

	/// <summary>
	/// Rewrites only the positions of a run of quads the caller already holds, one quad per
	/// consecutive pair of points, with the left edge hanging off the first point and the right
	/// edge off the second. GetVertexIndex is not called, so vertexIndex must be the first of four
	/// held slots per pair. UVs and colors in those slots keep their earlier values, and the result
	/// is always true.
	/// </summary>
	public bool Update3DSpriteRelCameraStreched32(Vector3[] positionCameraSpaceList, Vector3 scale, Color32 c32, int spriteIndex, int vertexIndex, float zforw)
	{
		int meshIndex = this.drawData[spriteIndex].meshIndex + this.drawData[spriteIndex].sprInfo.textureIndex;
		// These corners are never rotated, so each stretched quad stays aligned with the axes of
		// the space the points are transformed into.
		this.boxCorners[0].x = -this.drawData[spriteIndex].sprInfo.referencePixel.x * scale.x;
		this.boxCorners[0].y = this.drawData[spriteIndex].sprInfo.referencePixel.y * scale.y;
		this.boxCorners[0].z = 0f;
		this.boxCorners[1] = this.boxCorners[0];
		this.boxCorners[1].y = this.boxCorners[1].y - this.drawData[spriteIndex].sprInfo.height * scale.y;
		this.boxCorners[2] = this.boxCorners[0];
		this.boxCorners[2].x = this.boxCorners[2].x + this.drawData[spriteIndex].sprInfo.width * scale.x;
		this.boxCorners[2].y = this.boxCorners[2].y - this.drawData[spriteIndex].sprInfo.height * scale.y;
		this.boxCorners[3] = this.boxCorners[0];
		this.boxCorners[3].x = this.boxCorners[3].x + this.drawData[spriteIndex].sprInfo.width * scale.x;
		// Points are read two at a time, so the list needs an even length; with four points and
		// vertexIndex 8, slots 8 to 15 are written and vertexIndex ends at 16.
		for (int i = 0; i < positionCameraSpaceList.Length; i += 2)
		{
			// MultiplyVector applies only the matrix's rotation and scale, not its translation, so
			// each entry is used as an offset already relative to the camera.
			Vector3 start = this.cachedCameraMatrix.MultiplyVector(positionCameraSpaceList[i]);
			Vector3 end = this.cachedCameraMatrix.MultiplyVector(positionCameraSpaceList[i + 1]);
			// Both ends are pushed forward by zforw only when both lie at negative z, so a segment
			// never moves at one end alone; for example, z values -1 and -3 with zforw 5 become 4
			// and 2.
			if (start.z < 0f && end.z < 0f)
			{
				start.z += zforw;
				end.z += zforw;
			}
			// Start carries corners 0 and 1 and end carries corners 2 and 3, in the slot order the
			// Insert methods use, so the quad runs from start to end, widened by the sprite's own
			// box.
			this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex] = start + this.boxCorners[0];
			this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex + 1] = start + this.boxCorners[1];
			this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex + 3] = end + this.boxCorners[2];
			this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex + 2] = end + this.boxCorners[3];
			vertexIndex += 4;
		}
		this.meshList[this.renderParamsIdx][meshIndex].vertexDataSet = false;
		// Stored as the slot just past the last quad written in this call.
		this.meshList[this.renderParamsIdx][meshIndex].currFrameQuadIndex = vertexIndex;
		return true;
	}

	/// <summary>
	/// Places a quad tinted with c32 at a position given in the same space as cachedCameraPos,
	/// moved into the frame of cachedCameraMatrix with uniform scale and an optional spin. Unlike
	/// the CameraSpace overloads it does not turn the quad toward the point, so the quad stays in
	/// the x/y plane of that frame.
	/// </summary>
	public bool Insert3DSprite32(Vector3 universePosition, float scale, Color32 c32, float zRot, int spriteIndex)
	{
		// Subtracting cachedCameraPos first supplies the translation that MultiplyVector leaves
		// out.
		Vector3 cameraRelPos = this.cachedCameraMatrix.MultiplyVector(universePosition - this.cachedCameraPos);
		// Positions at negative z are rejected before GetVertexIndex runs, so a rejected sprite
		// takes no slot; z exactly 0 still passes.
		if (cameraRelPos.z < 0f)
		{
			return false;
		}
		int meshIndex = this.drawData[spriteIndex].meshIndex + this.drawData[spriteIndex].sprInfo.textureIndex;
		int vertexIndex = this.GetVertexIndex(meshIndex);
		if (vertexIndex < 0)
		{
			return false;
		}
		this.boxCorners[0].x = -this.drawData[spriteIndex].sprInfo.referencePixel.x * scale;
		this.boxCorners[0].y = this.drawData[spriteIndex].sprInfo.referencePixel.y * scale;
		this.boxCorners[0].z = 0f;
		this.boxCorners[1] = this.boxCorners[0];
		this.boxCorners[1].y = this.boxCorners[1].y - this.drawData[spriteIndex].sprInfo.height * scale;
		this.boxCorners[2] = this.boxCorners[0];
		this.boxCorners[2].x = this.boxCorners[2].x + this.drawData[spriteIndex].sprInfo.width * scale;
		this.boxCorners[2].y = this.boxCorners[2].y - this.drawData[spriteIndex].sprInfo.height * scale;
		this.boxCorners[3] = this.boxCorners[0];
		this.boxCorners[3].x = this.boxCorners[3].x + this.drawData[spriteIndex].sprInfo.width * scale;
		// For a nonzero zRot the corners spin that many degrees about forwardVector and
		// rotationQuat is overwritten; for zero, rotationQuat keeps what an earlier call left and
		// is not read here.
		if (zRot != 0f)
		{
			this.rotationQuat = Quaternion.AngleAxis(zRot, this.forwardVector);
			this.boxCorners[0] = this.rotationQuat * this.boxCorners[0];
			this.boxCorners[1] = this.rotationQuat * this.boxCorners[1];
			this.boxCorners[2] = this.rotationQuat * this.boxCorners[2];
			this.boxCorners[3] = this.rotationQuat * this.boxCorners[3];
		}
		for (int i = 0; i < 4; i++)
		{
			this.meshList[this.renderParamsIdx][meshIndex].colors32[vertexIndex + i] = c32;
		}
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex] = this.drawData[spriteIndex].sprInfo.startUV;
		// Every corner is offset from cameraRelPos, so the reference pixel lands exactly on the
		// transformed position.
		this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex] = cameraRelPos + this.boxCorners[0];
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 1].x = this.drawData[spriteIndex].sprInfo.startUV.x;
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 1].y = this.drawData[spriteIndex].sprInfo.endUV.y;
		this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex + 1] = cameraRelPos + this.boxCorners[1];
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 3] = this.drawData[spriteIndex].sprInfo.endUV;
		this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex + 3] = cameraRelPos + this.boxCorners[2];
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 2].x = this.drawData[spriteIndex].sprInfo.endUV.x;
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 2].y = this.drawData[spriteIndex].sprInfo.startUV.y;
		this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex + 2] = cameraRelPos + this.boxCorners[3];
		this.meshList[this.renderParamsIdx][meshIndex].vertexDataSet = false;
		return true;
	}

	/// <summary>
	/// Same as the uniform-scale overload except that x and y scale separately; scale.z is not
	/// read, and the same negative-z rejection comes before any slot is taken.
	/// </summary>
	public bool Insert3DSprite32(Vector3 universePosition, Vector3 scale, Color32 c32, float zRot, int spriteIndex)
	{
		Vector3 cameraRelPos = this.cachedCameraMatrix.MultiplyVector(universePosition - this.cachedCameraPos);
		if (cameraRelPos.z < 0f)
		{
			return false;
		}
		int meshIndex = this.drawData[spriteIndex].meshIndex + this.drawData[spriteIndex].sprInfo.textureIndex;
		int vertexIndex = this.GetVertexIndex(meshIndex);
		if (vertexIndex < 0)
		{
			return false;
		}
		this.boxCorners[0].x = -this.drawData[spriteIndex].sprInfo.referencePixel.x * scale.x;
		this.boxCorners[0].y = this.drawData[spriteIndex].sprInfo.referencePixel.y * scale.y;
		this.boxCorners[0].z = 0f;
		this.boxCorners[1] = this.boxCorners[0];
		this.boxCorners[1].y = this.boxCorners[1].y - this.drawData[spriteIndex].sprInfo.height * scale.y;
		this.boxCorners[2] = this.boxCorners[0];
		this.boxCorners[2].x = this.boxCorners[2].x + this.drawData[spriteIndex].sprInfo.width * scale.x;
		this.boxCorners[2].y = this.boxCorners[2].y - this.drawData[spriteIndex].sprInfo.height * scale.y;
		this.boxCorners[3] = this.boxCorners[0];
		this.boxCorners[3].x = this.boxCorners[3].x + this.drawData[spriteIndex].sprInfo.width * scale.x;
		if (zRot != 0f)
		{
			this.rotationQuat = Quaternion.AngleAxis(zRot, this.forwardVector);
			this.boxCorners[0] = this.rotationQuat * this.boxCorners[0];
			this.boxCorners[1] = this.rotationQuat * this.boxCorners[1];
			this.boxCorners[2] = this.rotationQuat * this.boxCorners[2];
			this.boxCorners[3] = this.rotationQuat * this.boxCorners[3];
		}
		for (int i = 0; i < 4; i++)
		{
			this.meshList[this.renderParamsIdx][meshIndex].colors32[vertexIndex + i] = c32;
		}
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex] = this.drawData[spriteIndex].sprInfo.startUV;
		this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex] = cameraRelPos + this.boxCorners[0];
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 1].x = this.drawData[spriteIndex].sprInfo.startUV.x;
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 1].y = this.drawData[spriteIndex].sprInfo.endUV.y;
		this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex + 1] = cameraRelPos + this.boxCorners[1];
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 3] = this.drawData[spriteIndex].sprInfo.endUV;
		this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex + 3] = cameraRelPos + this.boxCorners[2];
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 2].x = this.drawData[spriteIndex].sprInfo.endUV.x;
		this.meshList[this.renderParamsIdx][meshIndex].uv[vertexIndex + 2].y = this.drawData[spriteIndex].sprInfo.startUV.y;
		this.meshList[this.renderParamsIdx][meshIndex].verts[vertexIndex + 2] = cameraRelPos + this.boxCorners[3];
		this.meshList[this.renderParamsIdx][meshIndex].vertexDataSet = false;
		return true;
	}
}
