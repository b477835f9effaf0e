using UnityEngine;

/// <summary>
/// Creates a renderer used for drawing 2D sprites from either a 2D perspective or 3D as if it were a billboard
/// </summary>
/// \addtogroup Vk_Sprites
/// @{
public partial class SpriteRenderer : MonoBehaviour
{
    /// <summary>
    /// Wrapper struct to setup/track meshes, used internally by SpriteRenderer
    /// </summary>
    private struct MeshListMesh
    {
        public Texture2D texture;//texture being drawn

        public Material material;//internal material used to draw with

        public Mesh mesh;//mesh holding the vertex data that will be rendered

        public int currFrameQuadIndex;//current index for the vertex data for "preparing" a frame

        public int prevFrameQuadIndex;//current index for previous frame data

        public int maxVertexCount;//number of vertexs allowed in mesh

        public Vector3[] verts;//Vertex locations; max of 4 independent verts/quad

        public Vector2[] uv;//Texture coordinates; max of 4 independent UVs/quad
        
        public Color32[] colors32;//max of 4 independent colors/quad

        /// <summary>
        /// Six indices per quad, for example 100 quads need 400 vertices and 600 indices.
        /// </summary>
        public int[] triangleIndices;//Triangle defs (i.e. elements 0-2 define tri 1, elements 3-5 define tri 2), 2 triangles/quad

        /// <summary>
        /// Triangles only need setting once per layout, while vertex data is resubmitted whenever a
        /// quad changes.
        /// </summary>
        public bool trianglesSet;//whether or not the triangles have been setup yet

        public bool vertexDataSet;//whether or not the vertex data has been submitted to the mesh yet
    }

    /// <summary>
    /// Specifies the type of blending used to draw the sprite.
    /// </summary>
    public enum Blending
    {
        None,//no blending is used, it's a hard cut
        Additive,//additive alpha blending with texture
        Subtractive,//subtractive blending with texture
        Alpha,//alpha blending with texture
        NoTextureAlpha,//alpha blending, no texture
        NoTextureAdditive,//additive blneding, no texture
        AlphaLit//alpha blending with lighting
    }

    /// <summary>
    /// Specifies the camera being used to draw the sprite.
    /// </summary>
    public enum CameraType
    { 
        CameraType2D,//2D camera, rendered after Unity camera
        CameraType2DBefore,//2D camera, rendered before unity camera (should be only used for things like backdrops)
        CameraType3DUniverseSpace,//rendered using a 3D camera (i.e. as if it were a billboard); x, y, z are in universe space
        CameraType3DCameraSpace//rendered using a 3D camera (i.e. as if it were a billboard); x, y, z are in camera space
    }

    /// <summary>
    /// Used to hold data for drawing 
    /// </summary>
    public struct DrawData
    {
        public SPRSpriteInfo sprInfo;//sprite info setup externally (i.e. in a level controller or object)

        public SCRTextureFile scrInfo;//texture info setup externally (i.e. in a level controller or object)

        /// <summary>
        /// Added to the sprite's texture index to pick the mesh, so sprites with different textures
        /// land in different meshes.
        /// </summary>
        public int meshIndex;//mesh to use for drawing (only really needed for backdrops)
    }

    /// <summary>
    /// Struct used to hold rendering parameters
    /// </summary>
    public struct RenderingParameters
    {
        public Blending blending;//blend mode to use

        public int renderQueue;//material render queue (see Unity docs)

        public bool autoResetList;//reset the meshes on update

        /// <summary>
        /// Each quad takes four entries in verts, uv and colors32.
        /// </summary>
        public int quadCount;//quad count for this set
    }

    /// <summary>
    /// Updates the data for a sprite using CameraType3DCameraSpace
    /// </summary>
    /// <param name="quadId">The ID of the quad in the list.</param>
    /// <param name="universePosition">Position of the sprite.</param>
    /// <param name="zRot">Z rot.</param>
    /// <param name="spriteIndex">Index of the sprite (i.e. drawData)</param>
    public void Update3DSpriteCameraSpace32(int quadId, Vector3 universePosition, float zRot, int spriteIndex)
    {
        // Each texture has its own mesh, offset from the draw data's base mesh index by the
        // sprite's texture index. Example: meshIndex 2 and textureIndex 1 write to mesh 3 of the
        // current render parameter set.
        int meshIndex = (drawData[spriteIndex].meshIndex + drawData[spriteIndex].sprInfo.textureIndex);
        // Four vertices per quad, so quadId 3 uses array slots 12 to 15. quadId must stay below
        // maxVertexCount / 4.
        int startIndex = (quadId * 4);
        
        // The position is relative to the camera, so it is also the direction from the camera to
        // the sprite. Looking along it turns the quad's local XY plane square to that ray, so the
        // sprite faces the camera wherever it sits on screen.
        rotationQuat = Quaternion.LookRotation(universePosition);
        // A zero angle is skipped because its rotation would change nothing. Right-multiplying
        // applies zRotQuat in the quad's own frame before the look rotation, so the sprite spins
        // within its facing plane.
        if (zRot != 0.0f)
        {
            Quaternion zRotQuat = Quaternion.AngleAxis(zRot, forwardVector);
            rotationQuat *= zRotQuat;
        }

        // Corners are built flat (z = 0) around the pivot, then rotated. referencePixel is the
        // pivot measured from the top-left, x to the right and y downward. Example: referencePixel
        // (8,4), width 16, height 8 gives topLeft (-8,4), botLeft (-8,-4), botRight (8,-4),
        // topRight (8,4).
        boxCorners[0].x = -drawData[spriteIndex].sprInfo.referencePixel.x;//topLeft
        boxCorners[0].y = drawData[spriteIndex].sprInfo.referencePixel.y;
        boxCorners[0].z = 0.0f;



        boxCorners[1] = boxCorners[0]; boxCorners[1].y -= drawData[spriteIndex].sprInfo.height;//botLeft

        boxCorners[2] = boxCorners[0]; boxCorners[2].x += drawData[spriteIndex].sprInfo.width; boxCorners[2].y -= drawData[spriteIndex].sprInfo.height;//botRight

        boxCorners[3] = boxCorners[0]; boxCorners[3].x += drawData[spriteIndex].sprInfo.width;//topRight

        boxCorners[0] = rotationQuat * boxCorners[0];
        boxCorners[1] = rotationQuat * boxCorners[1];
        boxCorners[2] = rotationQuat * boxCorners[2];
        boxCorners[3] = rotationQuat * boxCorners[3];

        // Slots within a quad are topLeft 0, botLeft 1, topRight 2, botRight 3. botRight goes to
        // slot 3 and topRight to slot 2, not in corner-array order. Each vertex slot must keep its
        // matching UV slot, and both must agree with the order triangleIndices was built for.
        meshList[renderParamsIdx][meshIndex].uv[startIndex] = drawData[spriteIndex].sprInfo.startUV;
        meshList[renderParamsIdx][meshIndex].verts[startIndex] = universePosition + boxCorners[0];

        // Bottom-left takes the left edge of the texture rect (startUV.x) with the bottom edge
        // (endUV.y). startUV is the top-left and endUV the bottom-right.
        meshList[renderParamsIdx][meshIndex].uv[startIndex + 1].x = drawData[spriteIndex].sprInfo.startUV.x;
        meshList[renderParamsIdx][meshIndex].uv[startIndex + 1].y = drawData[spriteIndex].sprInfo.endUV.y;
        meshList[renderParamsIdx][meshIndex].verts[startIndex + 1] = universePosition + boxCorners[1];

        meshList[renderParamsIdx][meshIndex].uv[startIndex + 3] = drawData[spriteIndex].sprInfo.endUV;
        meshList[renderParamsIdx][meshIndex].verts[startIndex + 3] = universePosition + boxCorners[2];

        meshList[renderParamsIdx][meshIndex].uv[startIndex + 2].x = drawData[spriteIndex].sprInfo.endUV.x;
        meshList[renderParamsIdx][meshIndex].uv[startIndex + 2].y = drawData[spriteIndex].sprInfo.startUV.y;
        meshList[renderParamsIdx][meshIndex].verts[startIndex + 2] = universePosition + boxCorners[3];

        // Marks the arrays as not yet submitted so the mesh picks up the new data. Without it the
        // edited quad keeps its old vertices.
        meshList[renderParamsIdx][meshIndex].vertexDataSet = false;
    }

    /// <summary>
    /// Updates the data for a sprite using CameraType3DCameraSpace; with a Color32 color set for each vertex.
    /// </summary>
    /// <param name="quadId">The ID of the quad in the list.</param>
    /// <param name="universePosition">Position of the sprite.</param>
    /// <param name="c32">Color of the vertices in Color32 format.</param>
    /// <param name="spriteIndex">Index of the sprite (i.e. drawData)</param>
    public void Update3DSpriteCameraSpace32(int quadId, Vector3 universePosition, Color32 c32, int spriteIndex)
    {
        int startIndex = (quadId * 4);

        boxCorners[0].x = -drawData[spriteIndex].sprInfo.referencePixel.x;//topLeft
        boxCorners[0].y = drawData[spriteIndex].sprInfo.referencePixel.y;
        boxCorners[0].z = 0.0f;



        boxCorners[1] = boxCorners[0]; boxCorners[1].y -= drawData[spriteIndex].sprInfo.height;//botLeft

        boxCorners[2] = boxCorners[0]; boxCorners[2].x += drawData[spriteIndex].sprInfo.width; boxCorners[2].y -= drawData[spriteIndex].sprInfo.height;//botRight

        boxCorners[3] = boxCorners[0]; boxCorners[3].x += drawData[spriteIndex].sprInfo.width;//topRight


        // boxCorners and rotationQuat are shared fields that every call overwrites. Corners must
        // be fully built and rotated within one call before they are written out.
        rotationQuat = Quaternion.LookRotation(universePosition);

        boxCorners[0] = rotationQuat * boxCorners[0];
        boxCorners[1] = rotationQuat * boxCorners[1];
        boxCorners[2] = rotationQuat * boxCorners[2];
        boxCorners[3] = rotationQuat * boxCorners[3];

        // This overload writes only colors and positions. UVs stay as last written for this quad.
        int meshIndex = (drawData[spriteIndex].meshIndex + drawData[spriteIndex].sprInfo.textureIndex);

        // One color for all four vertices gives the quad a flat tint.
        for (int i = 0; i < 4; i++)
        {
            meshList[renderParamsIdx][meshIndex].colors32[startIndex + i] = c32;
        }

        meshList[renderParamsIdx][meshIndex].verts[startIndex] = universePosition + boxCorners[0];
        meshList[renderParamsIdx][meshIndex].verts[startIndex + 1] = universePosition + boxCorners[1];

        meshList[renderParamsIdx][meshIndex].verts[startIndex + 3] = universePosition + boxCorners[2];

        meshList[renderParamsIdx][meshIndex].verts[startIndex + 2] = universePosition + boxCorners[3];

        meshList[renderParamsIdx][meshIndex].vertexDataSet = false;
    }

    /// <summary>
    /// Updates the data for a sprite using CameraType3DCameraSpace; with a Color32 color set for each vertex.
    /// </summary>
    /// <param name="quadId">The ID of the quad in the list.</param>
    /// <param name="c32">Color of the vertices in Color32 format.</param>
    /// <param name="spriteIndex">Index of the sprite (i.e. drawData)</param>
    public void Update3DSpriteCameraSpace32(int quadId, Color32 c32, int spriteIndex)
    {
        // Only the colors change. Positions and UVs for this quad stay as last written.
        int meshIndex = (drawData[spriteIndex].meshIndex + drawData[spriteIndex].sprInfo.textureIndex);
        int startIndex = (quadId * 4);

        for(int i=0; i<4; i++)
        {
            meshList[renderParamsIdx][meshIndex].colors32[startIndex+i] = c32;
        }
        meshList[renderParamsIdx][meshIndex].vertexDataSet = false;
    }

    /// <summary>
    /// Scaled and faced toward the camera, with no z rotation. colors32 is left unchanged.
    /// </summary>
    public void Update3DSpriteCameraSpace32(int quadId, Vector3 universePosition, Vector3 scale, int spriteIndex)
    {
        int meshIndex = (drawData[spriteIndex].meshIndex + drawData[spriteIndex].sprInfo.textureIndex);
        int startIndex = (quadId * 4);

        // Scale multiplies the pivot as well as the size, so the sprite grows about its reference
        // pixel. Only x and y of scale are used because the quad is flat. Example: referencePixel
        // (8,4), width 16, height 8, scale (2,0.5) gives topLeft (-16,2) and botRight (16,-2).
        boxCorners[0].x = -drawData[spriteIndex].sprInfo.referencePixel.x * scale.x;//topLeft
        boxCorners[0].y = drawData[spriteIndex].sprInfo.referencePixel.y * scale.y;
        boxCorners[0].z = 0.0f;



        boxCorners[1] = boxCorners[0]; boxCorners[1].y -= drawData[spriteIndex].sprInfo.height * scale.y;//botLeft

        boxCorners[2] = boxCorners[0]; boxCorners[2].x += drawData[spriteIndex].sprInfo.width * scale.x; boxCorners[2].y -= drawData[spriteIndex].sprInfo.height * scale.y;//botRight

        boxCorners[3] = boxCorners[0]; boxCorners[3].x += drawData[spriteIndex].sprInfo.width * scale.x;//topRight

        rotationQuat = Quaternion.LookRotation(universePosition);

        boxCorners[0] = rotationQuat * boxCorners[0];
        boxCorners[1] = rotationQuat * boxCorners[1];
        boxCorners[2] = rotationQuat * boxCorners[2];
        boxCorners[3] = rotationQuat * boxCorners[3];

        meshList[renderParamsIdx][meshIndex].uv[startIndex] = drawData[spriteIndex].sprInfo.startUV;
        meshList[renderParamsIdx][meshIndex].verts[startIndex] = universePosition + boxCorners[0];

        meshList[renderParamsIdx][meshIndex].uv[startIndex + 1].x = drawData[spriteIndex].sprInfo.startUV.x;
        meshList[renderParamsIdx][meshIndex].uv[startIndex + 1].y = drawData[spriteIndex].sprInfo.endUV.y;
        meshList[renderParamsIdx][meshIndex].verts[startIndex + 1] = universePosition + boxCorners[1];

        meshList[renderParamsIdx][meshIndex].uv[startIndex + 3] = drawData[spriteIndex].sprInfo.endUV;
        meshList[renderParamsIdx][meshIndex].verts[startIndex + 3] = universePosition + boxCorners[2];

        meshList[renderParamsIdx][meshIndex].uv[startIndex + 2].x = drawData[spriteIndex].sprInfo.endUV.x;
        meshList[renderParamsIdx][meshIndex].uv[startIndex + 2].y = drawData[spriteIndex].sprInfo.startUV.y;
        meshList[renderParamsIdx][meshIndex].verts[startIndex + 2] = universePosition + boxCorners[3];

        meshList[renderParamsIdx][meshIndex].vertexDataSet = false;
    }

    /// <summary>
    /// Updates the data for a sprite using CameraType3DCameraSpace; with a Color32 color set for each vertex (no z rotation).
    /// </summary>
    /// <param name="quadId">The ID of the quad in the list.</param>
    /// <param name="universePosition">Position of the sprite.</param>
    /// <param name="scale">Scale of the sprite.</param>
    /// <param name="c32">Color of the vertices in Color32 format.</param>
    /// <param name="spriteIndex">Index of the sprite (i.e. drawData)</param>
    public void Update3DSpriteCameraSpace32(int quadId, Vector3 universePosition, Vector3 scale, Color32 c32, int spriteIndex)
    {
        // Same as the scaled overload, but it also writes one color to all four vertices.
        int meshIndex = (drawData[spriteIndex].meshIndex + drawData[spriteIndex].sprInfo.textureIndex);
        int startIndex = (quadId * 4);

        boxCorners[0].x = -drawData[spriteIndex].sprInfo.referencePixel.x * scale.x;//topLeft
        boxCorners[0].y = drawData[spriteIndex].sprInfo.referencePixel.y * scale.y;
        boxCorners[0].z = 0.0f;



        boxCorners[1] = boxCorners[0]; boxCorners[1].y -= drawData[spriteIndex].sprInfo.height * scale.y;//botLeft

        boxCorners[2] = boxCorners[0]; boxCorners[2].x += drawData[spriteIndex].sprInfo.width * scale.x; boxCorners[2].y -= drawData[spriteIndex].sprInfo.height * scale.y;//botRight

        boxCorners[3] = boxCorners[0]; boxCorners[3].x += drawData[spriteIndex].sprInfo.width * scale.x;//topRight

        rotationQuat = Quaternion.LookRotation(universePosition);

        boxCorners[0] = rotationQuat * boxCorners[0];
        boxCorners[1] = rotationQuat * boxCorners[1];
        boxCorners[2] = rotationQuat * boxCorners[2];
        boxCorners[3] = rotationQuat * boxCorners[3];

        for (int i = 0; i < 4; i++)
        {
            meshList[renderParamsIdx][meshIndex].colors32[startIndex + i] = c32;
        }

        meshList[renderParamsIdx][meshIndex].uv[startIndex] = drawData[spriteIndex].sprInfo.startUV;
        meshList[renderParamsIdx][meshIndex].verts[startIndex] = universePosition + boxCorners[0];

        meshList[renderParamsIdx][meshIndex].uv[startIndex + 1].x = drawData[spriteIndex].sprInfo.startUV.x;
        meshList[renderParamsIdx][meshIndex].uv[startIndex + 1].y = drawData[spriteIndex].sprInfo.endUV.y;
        meshList[renderParamsIdx][meshIndex].verts[startIndex + 1] = universePosition + boxCorners[1];

        meshList[renderParamsIdx][meshIndex].uv[startIndex + 3] = drawData[spriteIndex].sprInfo.endUV;
        meshList[renderParamsIdx][meshIndex].verts[startIndex + 3] = universePosition + boxCorners[2];

        meshList[renderParamsIdx][meshIndex].uv[startIndex + 2].x = drawData[spriteIndex].sprInfo.endUV.x;
        meshList[renderParamsIdx][meshIndex].uv[startIndex + 2].y = drawData[spriteIndex].sprInfo.startUV.y;
        meshList[renderParamsIdx][meshIndex].verts[startIndex + 2] = universePosition + boxCorners[3];

        meshList[renderParamsIdx][meshIndex].vertexDataSet = false;
    }

    /// <summary>
    /// Updates the data for a sprite using CameraType3DCameraSpace; with a Color32 color set for each vertex.
    /// </summary>
    /// <param name="quadId">The ID of the quad in the list.</param>
    /// <param name="universePosition">Position of the sprite.</param>
    /// <param name="scale">Scale of the sprite.</param>
    /// <param name="c32">Color of the vertices in Color32 format.</param>
    /// <param name="zRot">Z rot.</param>
    /// <param name="spriteIndex">Index of the sprite (i.e. drawData)</param>
    public void Update3DSpriteCameraSpace32(int quadId, Vector3 universePosition, Vector3 scale, Color32 c32, float zRot, int spriteIndex)
    {
        int meshIndex = (drawData[spriteIndex].meshIndex + drawData[spriteIndex].sprInfo.textureIndex);
        int startIndex = quadId * 4;

        // The look rotation is built first so the z rotation can be composed onto it in the quad's
        // local frame.
        rotationQuat = Quaternion.LookRotation(universePosition);
        if (zRot != 0.0f)
        {
            Quaternion zRotQuat = Quaternion.AngleAxis(zRot, forwardVector);
            rotationQuat *= zRotQuat;
        }

        boxCorners[0].x = -drawData[spriteIndex].sprInfo.referencePixel.x * scale.x;//topLeft
        boxCorners[0].y = drawData[spriteIndex].sprInfo.referencePixel.y * scale.y;
        boxCorners[0].z = 0.0f;

        boxCorners[1] = boxCorners[0]; boxCorners[1].y -= drawData[spriteIndex].sprInfo.height * scale.y;//botLeft

        boxCorners[2] = boxCorners[0]; boxCorners[2].x += drawData[spriteIndex].sprInfo.width * scale.x; boxCorners[2].y -= drawData[spriteIndex].sprInfo.height * scale.y;//botRight

        boxCorners[3] = boxCorners[0]; boxCorners[3].x += drawData[spriteIndex].sprInfo.width * scale.x;//topRight

        boxCorners[0] = rotationQuat * boxCorners[0];
        boxCorners[1] = rotationQuat * boxCorners[1];
        boxCorners[2] = rotationQuat * boxCorners[2];
        boxCorners[3] = rotationQuat * boxCorners[3];

        for (int i = 0; i < 4; i++)
        {
            meshList[renderParamsIdx][meshIndex].colors32[startIndex + i] = c32;
        }

        meshList[renderParamsIdx][meshIndex].uv[startIndex] = drawData[spriteIndex].sprInfo.startUV;
        meshList[renderParamsIdx][meshIndex].verts[startIndex] = universePosition + boxCorners[0];

        meshList[renderParamsIdx][meshIndex].uv[startIndex + 1].x = drawData[spriteIndex].sprInfo.startUV.x;
        meshList[renderParamsIdx][meshIndex].uv[startIndex + 1].y = drawData[spriteIndex].sprInfo.endUV.y;
        meshList[renderParamsIdx][meshIndex].verts[startIndex + 1] = universePosition + boxCorners[1];

        meshList[renderParamsIdx][meshIndex].uv[startIndex + 3] = drawData[spriteIndex].sprInfo.endUV;
        meshList[renderParamsIdx][meshIndex].verts[startIndex + 3] = universePosition + boxCorners[2];

        meshList[renderParamsIdx][meshIndex].uv[startIndex + 2].x = drawData[spriteIndex].sprInfo.endUV.x;
        meshList[renderParamsIdx][meshIndex].uv[startIndex + 2].y = drawData[spriteIndex].sprInfo.startUV.y;
        meshList[renderParamsIdx][meshIndex].verts[startIndex + 2] = universePosition + boxCorners[3];

        meshList[renderParamsIdx][meshIndex].vertexDataSet = false;
    }

    /// <summary>
    /// Sets the fade overlay variables.
    /// </summary>
    /// <param name="fadeColor">Color of fade.</param>
    /// <param name="alphaIncrement">Alpha increment of the fade overlay.</param>
    /// <param name="renderParamsIndex">Index of render parameters to use.</param>
    public void SetFadeOverlay(Color fadeColor, float alphaIncrement, int renderParamsIndex)
    {
        // Only stores the values. renderParamsIndex picks which render parameter set the overlay
        // belongs to.
        fadeOverlayColor = fadeColor;
        fadeOverlayAlphaIncrement = alphaIncrement;
        fadeOverlayIndex = renderParamsIndex;
    }
}
/// @}
