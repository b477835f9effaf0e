/*
 * Builds sprite and box quads in camera space and writes them into the vertex, UV and color arrays
 * of meshList entries for the current renderParamsIdx. Insert methods reserve four new vertices
 * through GetVertexIndex and stop without writing when it returns a negative index. Update methods
 * rewrite a quad that is already placed, found at quadId * 4, and nothing here checks that index.
 * World positions reach camera space by subtracting the camera position and rotating with
 * worldToLocalMatrix; the CameraSpace variants take positions that are already camera-relative and
 * turn the quad with LookRotation toward that point. Most methods build corners in the shared
 * scratch fields boxCorners and rotationQuat, so those hold nothing useful between calls, and each
 * path that writes clears vertexDataSet on the mesh entry it changed.
 */
using UnityEngine;

public partial class SpriteRenderer: MonoBehaviour
{
    /// <summary>
    /// Adds a new sprite quad at a camera-space position, scaled per axis, tinted with one color
    /// and rotated by zRot degrees about forwardVector. It returns false, with nothing written,
    /// when no vertex slot is available, and true once the four vertices, UVs and colors are
    /// written.
    /// </summary>
    public bool Insert3DSpriteCameraSpace32(Vector3 universePosition,
        Vector3 scale, Color32 c32, float zRot, int spriteIndex)
    {
        // The mesh entry is the sprite's base meshIndex offset by its textureIndex; for example
        // meshIndex 4 with textureIndex 2 writes into entry 6. The Update methods use the same
        // sum, so they must get the same spriteIndex that was used here.
        int spriteMeshIndex = this.drawData[spriteIndex].meshIndex + 
        this.drawData[spriteIndex].sprInfo.textureIndex;
        // GetVertexIndex supplies the first of four consecutive vertex slots; a negative result
        // means the quad cannot be added.
        int vertexId = GetVertexIndex(spriteMeshIndex);
        if (vertexId < 0)
            return false;
        // LookRotation turns the quad's local z axis to point along the line from the camera-space
        // origin to the sprite, so the quad faces the camera wherever it sits on screen.
        this.rotationQuat = Quaternion.LookRotation(universePosition);
        // The in-plane spin is multiplied on the right, so it is applied in the quad's own plane
        // before the facing rotation. Skipping it at zero changes nothing but the work done, since
        // a zero angle gives the identity rotation.
        if (zRot != 0.0f)
        {
            Quaternion zQRotationQuat = Quaternion.
            AngleAxis(zRot, this.forwardVector);
            rotationQuat *= zQRotationQuat;
        }
        // The corners are offsets from the sprite's reference pixel, so that pixel lands exactly
        // on universePosition. For example, referencePixel (8,16), width 16, height 32 and scale
        // (1,1) give corner 0 (-8,16), corner 1 (-8,-16), corner 2 (8,-16) and corner 3 (8,16),
        // which are upper-left, lower-left, lower-right and upper-right.
        this.boxCorners[0].x = -this.drawData[spriteIndex].
        sprInfo.referencePixel.x * scale.x;
        this.boxCorners[0].y = this.drawData[spriteIndex].
        sprInfo.referencePixel.y * scale.y;
        this.boxCorners[0].z = 0.0f;
        this.boxCorners[1] = this.boxCorners[0];
        this.boxCorners[1].y -= (this.drawData[spriteIndex].
        sprInfo.height * scale.y);
        this.boxCorners[2] = this.boxCorners[0];
        this.boxCorners[2].x += (this.drawData[spriteIndex].
        sprInfo.width * scale.x);
        this.boxCorners[2].y -= (this.drawData[spriteIndex].
        sprInfo.height * scale.y);
        this.boxCorners[3] = this.boxCorners[0];
        this.boxCorners[3].x += (this.drawData[spriteIndex].
        sprInfo.width * scale.x);
        // The corners are rotated while they are still relative to the reference pixel, so the
        // sprite turns about that pixel rather than about the camera origin.
        this.boxCorners[0] = this.rotationQuat * this.boxCorners[0];
        this.boxCorners[1] = this.rotationQuat * this.boxCorners[1];
        this.boxCorners[2] = this.rotationQuat * this.boxCorners[2];
        this.boxCorners[3] = this.rotationQuat * this.boxCorners[3];
        // All four vertices get the same color, which gives the quad a flat tint.
        for (int i = 0; i < 4; i++)
            this.meshList[renderParamsIdx][spriteMeshIndex].colors32[vertexId + i] = c32;
        // The mesh stores the quad as upper-left, lower-left, upper-right, lower-right, so
        // boxCorners 2 goes to slot +3 and boxCorners 3 goes to slot +2. Each UV pair follows its
        // vertex: startUV at upper-left, endUV at lower-right, and the mixed pairs at the other
        // two corners.
        this.meshList[renderParamsIdx][spriteMeshIndex].uv[vertexId] = this.drawData[spriteIndex].sprInfo.startUV;
        this.meshList[this.renderParamsIdx][spriteMeshIndex].verts[vertexId] = 
        universePosition + this.boxCorners[0];
        this.meshList[renderParamsIdx][spriteMeshIndex].uv[vertexId + 1].x =
        this.drawData[spriteIndex].sprInfo.startUV.x;
        this.meshList[renderParamsIdx][spriteMeshIndex].uv[vertexId + 1].y =
        this.drawData[spriteIndex].sprInfo.endUV.y;
        this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId + 1] =
        universePosition + this.boxCorners[1];
        this.meshList[renderParamsIdx][spriteMeshIndex].uv[vertexId + 3] =
        this.drawData[spriteIndex].sprInfo.endUV;
        this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId + 3] =
        universePosition + this.boxCorners[2];
        this.meshList[renderParamsIdx][spriteMeshIndex].uv[vertexId + 2].x =
        this.drawData[spriteIndex].sprInfo.endUV.x;
        this.meshList[renderParamsIdx][spriteMeshIndex].uv[vertexId + 2].y =
        this.drawData[spriteIndex].sprInfo.startUV.y;
        this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId + 2] =
        universePosition + this.boxCorners[3];
        // Clearing the flag marks this mesh entry's arrays as changed; every writing path in this
        // file ends this way.
        this.meshList[renderParamsIdx][spriteMeshIndex].vertexDataSet = false;
        return true;
    }

    /// <summary>
    /// Adds an untextured quad from four given corners, all in one color, into the mesh named by
    /// drawBoxDataIdx. That mesh is not offset by a texture index, and no UVs are written. corners
    /// must hold at least four points, and each point goes to the vertex slot with the same index,
    /// with no reordering.
    /// </summary>
    public void Insert3DBox32 (Vector3[] corners, Color32 c32)
    {
        // Boxes always go into the mesh of the drawBoxDataIdx entry, whatever sprite was drawn
        // last.
        int spriteMeshIndex = this.drawData[this.drawBoxDataIdx].meshIndex;
        int vertexId = GetVertexIndex(spriteMeshIndex);
        if (vertexId < 0)
            return;
        for (int i = 0; i < 4; i++)
        {
            this.meshList[renderParamsIdx][spriteMeshIndex].colors32[vertexId + i] = c32;
            // worldToLocalMatrix.MultiplyVector rotates and scales but ignores translation, so the
            // camera position is subtracted first. In any other camera mode the corners are taken
            // to be in camera space already and are copied as they are.
            if (this.cameraType == SpriteRenderer.CameraType.CameraType3DUniverseSpace)
                //vertices should be in camera space
                this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId + i] =
                this.renderCamera.transform.worldToLocalMatrix.MultiplyVector(corners[i] - this.renderCamera.transform.position);
            else
                //when vertices are already in camerapsace
                this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId + i] = corners[i];
        }
        this.meshList[renderParamsIdx][spriteMeshIndex].vertexDataSet = false;
        return;
    }

    /// <summary>
    /// Same as the single-color overload, except that each corner gets its own color from colors,
    /// which allows a gradient across the box. colors must hold at least four entries.
    /// </summary>
    public void Insert3DBox32(Vector3[] corners, Color32[] colors)
    {
        int spriteMeshIndex = this.drawData[this.drawBoxDataIdx].meshIndex;
        int vertexId = GetVertexIndex(spriteMeshIndex);
        if (vertexId < 0)
            return;
        for (int i = 0; i < 4; i++)
        {
            this.meshList[renderParamsIdx][spriteMeshIndex].colors32[vertexId + i] = colors[i];
            if (this.cameraType == SpriteRenderer.CameraType.CameraType3DUniverseSpace)
                //vertices should be in camera space
                this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId + i] =
                this.renderCamera.transform.worldToLocalMatrix.MultiplyVector(corners[i] - this.renderCamera.transform.position);
            else
                //when vertices are already in camerapsace
                this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId + i] = corners[i];
        }
        this.meshList[renderParamsIdx][spriteMeshIndex].vertexDataSet = false;
        return;
    }

    /// <summary>
    /// Builds an axis-aligned box from its upper-left corner and size, then adds it with one color.
    /// With upperLeftCorner (0,10,5), width 4 and height 2, the slots are 0 = (0,8,5) lower-left, 1
    /// = (4,8,5) lower-right, 2 = (0,10,5) upper-left and 3 = (4,10,5) upper-right.
    /// </summary>
    public void Insert3DBox32(Vector3 upperLeftCorner, float width, float height, Color32 color)
    {
        this.boxCorners[2] = upperLeftCorner;
        this.boxCorners[0] = this.boxCorners[2];
        this.boxCorners[0].y -= height;
        this.boxCorners[1] = this.boxCorners[0];
        this.boxCorners[1].x += width;
        this.boxCorners[3] = this.boxCorners[2];
        this.boxCorners[3].x += width;
        // In camera-space mode the box is turned about its upper-left corner so that it faces
        // along the line from the camera-space origin to that corner, matching the facing that
        // sprites get. In universe-space mode it stays axis-aligned in world space, and the called
        // overload converts it to camera space.
        if (cameraType == SpriteRenderer.CameraType.CameraType3DCameraSpace)
        {
            this.rotationQuat = Quaternion.LookRotation(upperLeftCorner);
            this.boxCorners[0] = upperLeftCorner + this.rotationQuat * (this.boxCorners[0] - upperLeftCorner);
            this.boxCorners[1] = upperLeftCorner + this.rotationQuat * (this.boxCorners[1] - upperLeftCorner);
            this.boxCorners[2] = upperLeftCorner + this.rotationQuat * (this.boxCorners[2] - upperLeftCorner);
            this.boxCorners[3] = upperLeftCorner + this.rotationQuat * (this.boxCorners[3] - upperLeftCorner);
        }
        // this.boxCorners is passed directly to the called overload, which only reads it, so these
        // corners are used before any later call overwrites the scratch array.
        Insert3DBox32 (this.boxCorners, color);
        return;
    }

    /// <summary>
    /// Same construction as the single-color box, with one color per slot in the order lower-left,
    /// lower-right, upper-left, upper-right.
    /// </summary>
    public void Insert3DBox32(Vector3 upperLeftCorner, float width, float height, Color32[] colors)
    {
        this.boxCorners[2] = upperLeftCorner;
        this.boxCorners[0] = this.boxCorners[2];
        this.boxCorners[0].y -= height;
        this.boxCorners[1] = this.boxCorners[0];
        this.boxCorners[1].x += width;
        this.boxCorners[3] = this.boxCorners[2];
        this.boxCorners[3].x += width;
        if (cameraType == SpriteRenderer.CameraType.CameraType3DCameraSpace)
        {
            this.rotationQuat = Quaternion.LookRotation(upperLeftCorner);
            this.boxCorners[0] = upperLeftCorner + this.rotationQuat * (this.boxCorners[0] - upperLeftCorner);
            this.boxCorners[1] = upperLeftCorner + this.rotationQuat * (this.boxCorners[1] - upperLeftCorner);
            this.boxCorners[2] = upperLeftCorner + this.rotationQuat * (this.boxCorners[2] - upperLeftCorner);
            this.boxCorners[3] = upperLeftCorner + this.rotationQuat * (this.boxCorners[3] - upperLeftCorner);
        }
        Insert3DBox32(this.boxCorners, colors);
        return;
    }

    /// <summary>
    /// Moves an existing sprite quad to a new world position and rewrites only its vertex
    /// positions; its UVs and colors stay as they were. The quad is neither scaled, rotated nor
    /// turned toward the camera.
    /// </summary>
    public void Update3DSprite32(int quadId, Vector3 universePosition, int spriteIndex)
    {
        // A world point reaches camera space by taking it relative to the camera and then rotating
        // it with worldToLocalMatrix, because MultiplyVector drops the matrix's translation.
        Vector3 relativePos = universePosition - this.renderCamera.transform.position;
        Vector3 cameraSpacePos = this.renderCamera.transform.worldToLocalMatrix.MultiplyVector(relativePos);
        // Each quad owns four consecutive vertices, so quadId 3 covers vertices 12 to 15.
        int vertexId = quadId * 4;
        // These are the same reference-pixel-relative corners that the Insert methods build, but
        // at scale 1.
        this.boxCorners[0].x = -this.drawData[spriteIndex].sprInfo.referencePixel.x;
        this.boxCorners[0].y = this.drawData[spriteIndex].sprInfo.referencePixel.y;
        this.boxCorners[0].z = 0.0f;
        this.boxCorners[1] = this.boxCorners[0];
        this.boxCorners[1].y -= this.drawData[spriteIndex].sprInfo.height;
        this.boxCorners[2] = this.boxCorners[0];
        this.boxCorners[2].x += this.drawData[spriteIndex].sprInfo.width;
        this.boxCorners[2].y -= this.drawData[spriteIndex].sprInfo.height;
        this.boxCorners[3] = this.boxCorners[0];
        this.boxCorners[3].x += this.drawData[spriteIndex].sprInfo.width;
        int spriteMeshIndex = this.drawData[spriteIndex].meshIndex + this.drawData[spriteIndex].sprInfo.textureIndex;
        // The upper-right and lower-right corners swap slots here, giving the same vertex order
        // the Insert methods use.
        this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId] =
        cameraSpacePos + this.boxCorners[0];
        this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId + 1] =
        cameraSpacePos + this.boxCorners[1];
        this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId + 3] =
        cameraSpacePos + this.boxCorners[2];
        this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId + 2] =
        cameraSpacePos + this.boxCorners[3];
        this.meshList[renderParamsIdx][spriteMeshIndex].vertexDataSet = false;
    }
    /// <summary>
    /// Moves an existing quad and rotates it by zRot degrees about forwardVector, rewriting its
    /// positions and UVs but not its colors. The quad keeps the camera's orientation and is not
    /// turned toward its position.
    /// </summary>
    public void Update3DSprite32(int quadId, Vector3 universePosition, float zRot, int spriteIndex)
    {
        Vector3 relativePosition = universePosition - this.renderCamera.transform.position;
        Vector3 cameraSpacePos = this.renderCamera.transform.worldToLocalMatrix.MultiplyVector(relativePosition);
        int meshIndex = this.drawData[spriteIndex].meshIndex + this.drawData[spriteIndex].sprInfo.textureIndex;
        int vertexId = quadId * 4;
        this.boxCorners[0].x = -this.drawData[spriteIndex].sprInfo.referencePixel.x;
        this.boxCorners[0].y = this.drawData[spriteIndex].sprInfo.referencePixel.y;
        this.boxCorners[0].z = 0.0f;
        this.boxCorners[1] = this.boxCorners[0];
        this.boxCorners[1].y -= this.drawData[spriteIndex].sprInfo.height;
        this.boxCorners[2] = this.boxCorners[0];
        this.boxCorners[2].x += this.drawData[spriteIndex].sprInfo.width;
        this.boxCorners[2].y -= this.drawData[spriteIndex].sprInfo.height;
        this.boxCorners[3] = this.boxCorners[0];
        this.boxCorners[3].x += this.drawData[spriteIndex].sprInfo.width;
        // The rotation is applied around the reference pixel, before the quad is offset to its
        // camera-space position.
        if (zRot != 0.0f)
        {
            //rotate the sprite
            this.rotationQuat = Quaternion.AngleAxis(zRot, this.forwardVector);
            this.boxCorners[0] = this.rotationQuat * this.boxCorners[0];
            this.boxCorners[1] = this.rotationQuat * this.boxCorners[1];
            this.boxCorners[2] = this.rotationQuat * this.boxCorners[2];
            this.boxCorners[3] = this.rotationQuat * this.boxCorners[3];
        }
        // The UVs are rewritten along with the positions, so this overload can also switch the
        // quad to another spriteIndex, provided that sprite resolves to the same mesh entry.
        this.meshList[renderParamsIdx][meshIndex].uv[vertexId] =
        this.drawData[spriteIndex].sprInfo.startUV;
        this.meshList[renderParamsIdx][meshIndex].verts[vertexId] =
        cameraSpacePos + this.boxCorners[0];
        this.meshList[renderParamsIdx][meshIndex].uv[vertexId + 1].x =
        this.drawData[spriteIndex].sprInfo.startUV.x;
        this.meshList[renderParamsIdx][meshIndex].uv[vertexId + 1].y =
        this.drawData[spriteIndex].sprInfo.endUV.y;
        this.meshList[renderParamsIdx][meshIndex].verts[vertexId + 1] = 
        cameraSpacePos + this.boxCorners[1];
        this.meshList[renderParamsIdx][meshIndex].uv[vertexId + 3] =
        this.drawData[spriteIndex].sprInfo.endUV;
        this.meshList[renderParamsIdx][meshIndex].verts[vertexId + 3] =
        cameraSpacePos + this.boxCorners[2];
        this.meshList[renderParamsIdx][meshIndex].uv[vertexId + 2].x =
        this.drawData[spriteIndex].sprInfo.endUV.x;
        this.meshList[renderParamsIdx][meshIndex].uv[vertexId + 2].y =
        this.drawData[spriteIndex].sprInfo.startUV.y;
        this.meshList[renderParamsIdx][meshIndex].verts[vertexId + 2] =
        cameraSpacePos + this.boxCorners[3];
        this.meshList[renderParamsIdx][meshIndex].vertexDataSet = false;
    }
    /// <summary>
    /// Moves an existing quad and recolors it with one color. Its UVs are left as they were, and
    /// there is no scaling or rotation.
    /// </summary>
    public void Update3DSprite32(int quadId, Vector3 universePosition, Color32 c32,
    int spriteIndex)
    {
        Vector3 displace = universePosition - this.renderCamera.transform.position;
        Vector3 relativePosition = this.renderCamera.transform.worldToLocalMatrix.MultiplyVector(displace);
        int vertexId = quadId * 4;
        this.boxCorners[0].x = -this.drawData[spriteIndex].sprInfo.referencePixel.x;
        this.boxCorners[0].y = this.drawData[spriteIndex].sprInfo.referencePixel.y;
        this.boxCorners[0].z = 0.0f;
        this.boxCorners[1] = this.boxCorners[0];
        this.boxCorners[1].y -= this.drawData[spriteIndex].sprInfo.height;
        this.boxCorners[2] = this.boxCorners[0];
        this.boxCorners[2].x += this.drawData[spriteIndex].sprInfo.width;
        this.boxCorners[2].y -= this.drawData[spriteIndex].sprInfo.height;
        this.boxCorners[3] = this.boxCorners[0];
        this.boxCorners[3].x += this.drawData[spriteIndex].sprInfo.width;
        int spriteMeshIndex = this.drawData[spriteIndex].meshIndex + this.drawData[spriteIndex].sprInfo.textureIndex;
        int i;
        for (i = 0; i < 4; i++)
            this.meshList[renderParamsIdx][spriteMeshIndex].colors32[vertexId + i] = c32;
        this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId] =
        relativePosition + this.boxCorners[0];
        this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId + 1] =
        relativePosition + this.boxCorners[1];
        this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId + 3] =
        relativePosition + this.boxCorners[2];
        this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId + 2] =
        relativePosition + this.boxCorners[3];
        this.meshList[renderParamsIdx][spriteMeshIndex].vertexDataSet = false;
    }

    /// <summary>
    /// Places an existing quad's four vertices exactly at the points in box and colors them. The
    /// points are written as given, with no camera-space conversion and no reordering, so they must
    /// already be in camera space and in the mesh's slot order. The UVs are not touched.
    /// </summary>
    public void Update3DSprite32(int quadId, Vector3[] box, Color32 c32, int spriteIndex)
    {
        int vertexId = quadId * 4;
        int spriteMeshIndex =
        this.drawData[spriteIndex].meshIndex + this.drawData[spriteIndex].sprInfo.textureIndex;
        int i;
        for (i = 0; i < 4; i++)
        {
            this.meshList[renderParamsIdx][spriteMeshIndex].colors32[vertexId + i] = c32;
            this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId + i] = box[i];
        }
        this.meshList[renderParamsIdx][spriteMeshIndex].vertexDataSet = false;
    }
    /// <summary>
    /// Changes only the color of an existing quad. spriteIndex is used only to find which mesh
    /// entry holds it.
    /// </summary>
    public void Update3DSprite32(int quadId, Color32 c32, int spriteIndex)
    {
        int spriteMeshIndex =
        this.drawData[spriteIndex].meshIndex + 
        this.drawData[spriteIndex].sprInfo.textureIndex;
        int vertexId = quadId * 4;
        int i;
        for(i = 0 ; i < 4; i++)
            this.meshList[renderParamsIdx][spriteMeshIndex].colors32[vertexId + i] = c32;
        this.meshList[renderParamsIdx][spriteMeshIndex].vertexDataSet = false;
    }

    /// <summary>
    /// Moves and scales an existing quad and rewrites its UVs. Its colors stay as they were, and
    /// there is no rotation.
    /// </summary>
    public void Update3DSprite32 (int quadId, Vector3 universePosition, Vector3 scale,
    int spriteIndex)
    {
        Vector3 displace =  universePosition - this.renderCamera.transform.position;
        Vector3 cameraSpacePos = this.renderCamera.transform.worldToLocalMatrix.MultiplyVector(displace);
        int spriteMeshIndex = this.drawData[spriteIndex].meshIndex + this.drawData[spriteIndex].sprInfo.textureIndex;
        int vertexId = quadId * 4;
        // Scale multiplies both the reference offset and the size, so the reference pixel stays on
        // the position. For example, referencePixel (8,16) at scale (2,2) puts corner 0 at
        // (-16,32).
        this.boxCorners[0].x = -this.drawData[spriteIndex].sprInfo.referencePixel.x * scale.x;
        this.boxCorners[0].y = this.drawData[spriteIndex].sprInfo.referencePixel.y * scale.y;
        this.boxCorners[0].z = 0.0f;
        this.boxCorners[1] = this.boxCorners[0];
        this.boxCorners[1].y -= this.drawData[spriteIndex].sprInfo.height * scale.y;
        this.boxCorners[2] = this.boxCorners[0];
        this.boxCorners[2].x += this.drawData[spriteIndex].sprInfo.width * scale.x;
        this.boxCorners[2].y -= this.drawData[spriteIndex].sprInfo.height * scale.y;
        this.boxCorners[3] = this.boxCorners[0];
        this.boxCorners[3].x += this.drawData[spriteIndex].sprInfo.width * scale.x;
        this.meshList[renderParamsIdx][spriteMeshIndex].uv[vertexId] =
        this.drawData[spriteIndex].sprInfo.startUV;
        this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId] =
        cameraSpacePos + this.boxCorners[0];
        this.meshList[renderParamsIdx][spriteMeshIndex].uv[vertexId + 1].x =
        this.drawData[spriteIndex].sprInfo.startUV.x;
        this.meshList[renderParamsIdx][spriteMeshIndex].uv[vertexId + 1].y =
        this.drawData[spriteIndex].sprInfo.endUV.y;
        this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId + 1] =
        cameraSpacePos + this.boxCorners[1];
        this.meshList[renderParamsIdx][spriteMeshIndex].uv[vertexId + 3] =
        this.drawData[spriteIndex].sprInfo.endUV;
        this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId + 3] =
        cameraSpacePos + this.boxCorners[2];
        this.meshList[renderParamsIdx][spriteMeshIndex].uv[vertexId + 2].x =
        this.drawData[spriteIndex].sprInfo.endUV.x;
        this.meshList[renderParamsIdx][spriteMeshIndex].uv[vertexId + 2].y =
        this.drawData[spriteIndex].sprInfo.startUV.y;
        this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId + 2] =
        cameraSpacePos + this.boxCorners[3];
        this.meshList[renderParamsIdx][spriteMeshIndex].vertexDataSet = false;
    }

    /// <summary>
    /// Fully rewrites an existing quad: camera-space position, per-axis scale, one flat color and
    /// the UVs, with no rotation.
    /// </summary>
    public void Update3DSprite32(int quadId, Vector3 universePosition, Vector3 scale,
        Color32 c32, int spriteIndex)
        {
            Vector3 displace = universePosition - this.renderCamera.transform.position;
            Vector3 cameraSpacePos = this.renderCamera.transform.worldToLocalMatrix.MultiplyVector(displace);
            int spriteMeshIndex = this.drawData[spriteIndex].meshIndex + this.drawData[spriteIndex].sprInfo.textureIndex;
            int vertexId = quadId * 4;
            this.boxCorners[0].x = -this.drawData[spriteIndex].sprInfo.referencePixel.x * scale.x;
            this.boxCorners[0].y = this.drawData[spriteIndex].sprInfo.referencePixel.y * scale.y;
            this.boxCorners[0].z = 0.0f;
            this.boxCorners[1] = this.boxCorners[0];
            this.boxCorners[1].y -= this.drawData[spriteIndex].sprInfo.height * scale.y;
            this.boxCorners[2] = this.boxCorners[0];
            this.boxCorners[2].x += this.drawData[spriteIndex].sprInfo.width * scale.x;
            this.boxCorners[2].y -= this.drawData[spriteIndex].sprInfo.height * scale.y;
            this.boxCorners[3] = this.boxCorners[0];
            this.boxCorners[3].x += this.drawData[spriteIndex].sprInfo.width * scale.x;
            for (int i = 0; i < 4; i++)
                this.meshList[renderParamsIdx][spriteMeshIndex].colors32[vertexId + i] = c32;
            this.meshList[renderParamsIdx][spriteMeshIndex].uv[vertexId] =
            this.drawData[spriteIndex].sprInfo.startUV;
            this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId] =
            cameraSpacePos + this.boxCorners[0];
            this.meshList[renderParamsIdx][spriteMeshIndex].uv[vertexId + 1].x =
            this.drawData[spriteIndex].sprInfo.startUV.x;
            this.meshList[renderParamsIdx][spriteMeshIndex].uv[vertexId + 1].y =
            this.drawData[spriteIndex].sprInfo.endUV.y;
            this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId + 1] =
            cameraSpacePos + this.boxCorners[1];
            this.meshList[renderParamsIdx][spriteMeshIndex].uv[vertexId + 3] =
            this.drawData[spriteIndex].sprInfo.endUV;
            this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId + 3] =
            cameraSpacePos + this.boxCorners[2];
            this.meshList[renderParamsIdx][spriteMeshIndex].uv[vertexId + 2].x =
            this.drawData[spriteIndex].sprInfo.endUV.x;
            this.meshList[renderParamsIdx][spriteMeshIndex].uv[vertexId + 2].y =
            this.drawData[spriteIndex].sprInfo.startUV.y;
            this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId + 2] =
            cameraSpacePos + this.boxCorners[3];
            this.meshList[renderParamsIdx][spriteMeshIndex].vertexDataSet = false;
    }
    /// <summary>
    /// The most complete update: it rewrites position, scale, a zRot rotation in degrees about
    /// forwardVector, color and UVs. Unlike the Insert method, it does not turn the quad toward its
    /// position.
    /// </summary>
    public void Update3DSprite32 (int quadId, Vector3 universePosition, Vector3 scale,
        Color32 c32, float zRot, int spriteIndex)
    {
        Vector3 displace = universePosition - this.renderCamera.transform.position;
        Vector3 cameraSpacePos = this.renderCamera.transform.worldToLocalMatrix.MultiplyVector(displace);
        int spriteMeshIndex = this.drawData[spriteIndex].meshIndex + this.drawData[spriteIndex].sprInfo.textureIndex;
        int vertexId = quadId * 4;
        this.boxCorners[0].x = -this.drawData[spriteIndex].sprInfo.referencePixel.x * scale.x;
        this.boxCorners[0].y = this.drawData[spriteIndex].sprInfo.referencePixel.y * scale.y;
        this.boxCorners[0].z = 0.0f;
        this.boxCorners[1] = this.boxCorners[0];
        this.boxCorners[1].y -= this.drawData[spriteIndex].sprInfo.height * scale.y;
        this.boxCorners[2] = this.boxCorners[0];
        this.boxCorners[2].x += this.drawData[spriteIndex].sprInfo.width * scale.x;
        this.boxCorners[2].y -= this.drawData[spriteIndex].sprInfo.height * scale.y;
        this.boxCorners[3] = this.boxCorners[0];
        this.boxCorners[3].x += this.drawData[spriteIndex].sprInfo.width * scale.x;
        // Scaling happens before rotation, so a non-uniform scale stretches the sprite along its
        // own axes, which then turn together.
        if (zRot != 0.0f)
        {
            //rotate the sprite
            this.rotationQuat = Quaternion.AngleAxis(zRot, this.forwardVector);
            this.boxCorners[0] = this.rotationQuat * this.boxCorners[0];
            this.boxCorners[1] = this.rotationQuat * this.boxCorners[1];
            this.boxCorners[2] = this.rotationQuat * this.boxCorners[2];
            this.boxCorners[3] = this.rotationQuat * this.boxCorners[3];
        }
        for (int i = 0; i < 4; i++)
            this.meshList[renderParamsIdx][spriteMeshIndex].colors32[vertexId + i] = c32;
        this.meshList[renderParamsIdx][spriteMeshIndex].uv[vertexId] =
        this.drawData[spriteIndex].sprInfo.startUV;
        this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId] =
        cameraSpacePos + this.boxCorners[0];
        this.meshList[renderParamsIdx][spriteMeshIndex].uv[vertexId + 1].x =
        this.drawData[spriteIndex].sprInfo.startUV.x;
        this.meshList[renderParamsIdx][spriteMeshIndex].uv[vertexId + 1].y =
        this.drawData[spriteIndex].sprInfo.endUV.y;
        this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId + 1] =
        cameraSpacePos + this.boxCorners[1];
        this.meshList[renderParamsIdx][spriteMeshIndex].uv[vertexId + 3] =
        this.drawData[spriteIndex].sprInfo.endUV;
        this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId + 3] =
        cameraSpacePos + this.boxCorners[2];
        this.meshList[renderParamsIdx][spriteMeshIndex].uv[vertexId + 2].x =
        this.drawData[spriteIndex].sprInfo.endUV.x;
        this.meshList[renderParamsIdx][spriteMeshIndex].uv[vertexId + 2].y =
        this.drawData[spriteIndex].sprInfo.startUV.y;
        this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId + 2] =
        cameraSpacePos + this.boxCorners[3];
        this.meshList[renderParamsIdx][spriteMeshIndex].vertexDataSet = false;
    }
    
    /// <summary>
    /// Repositions an existing quad from a position that is already in camera space, turning it to
    /// face the camera-space origin as the Insert method does. Only the vertex positions are
    /// rewritten, at scale 1 and with no zRot.
    /// </summary>
    public void Update3DSpriteCameraSpace32(int quadId, Vector3 universePosition,
    int spriteIndex)
    {
        int vertexId = quadId * 4;
        this.boxCorners[0].x = -this.drawData[spriteIndex].sprInfo.referencePixel.x;
        this.boxCorners[0].y = this.drawData[spriteIndex].sprInfo.referencePixel.y;
        this.boxCorners[0].z = 0.0f;
        this.boxCorners[1] = this.boxCorners[0];
        this.boxCorners[1].y -= this.drawData[spriteIndex].sprInfo.height;
        this.boxCorners[2] = this.boxCorners[0];
        this.boxCorners[2].x += this.drawData[spriteIndex].sprInfo.width;
        this.boxCorners[2].y -= this.drawData[spriteIndex].sprInfo.height;
        this.boxCorners[3] = this.boxCorners[0];
        this.boxCorners[3].x += this.drawData[spriteIndex].sprInfo.width;
        // The facing rotation is taken from the position itself, so moving the quad also changes
        // which way it faces.
        this.rotationQuat = Quaternion.LookRotation(universePosition);
        this.boxCorners[0] = this.rotationQuat * this.boxCorners[0];
        this.boxCorners[1] = this.rotationQuat * this.boxCorners[1];
        this.boxCorners[2] = this.rotationQuat * this.boxCorners[2];
        this.boxCorners[3] = this.rotationQuat * this.boxCorners[3];
        int spriteMeshIndex = this.drawData[spriteIndex].meshIndex + 
        this.drawData[spriteIndex].sprInfo.textureIndex;
        // universePosition is added without any conversion, because in this variant it is already
        // a camera-space point.
        this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId] =
        universePosition + this.boxCorners[0];
        this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId + 1] =
        universePosition + this.boxCorners[1];
        this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId + 3] =
        universePosition + this.boxCorners[2];
        this.meshList[renderParamsIdx][spriteMeshIndex].verts[vertexId + 2] =
        universePosition + this.boxCorners[3];
        this.meshList[renderParamsIdx][spriteMeshIndex].vertexDataSet = false;
    }
}
