/*
 * Owns batched quad meshes, one per texture and per rendering-parameter row, plus a separate
 * fixed-size icon mesh, and submits them with Graphics.DrawMesh each frame. Setup runs Initialize
 * or InitializeLoader, which load shaders and set the camera matrices, followed by AddInfo calls
 * that register sprite data and grow the mesh rows. During a frame, the Insert methods reserve
 * vertices through GetVertexIndex and fill the arrays. LateUpdate then uploads changed arrays,
 * blanks quads left over from the previous frame, draws, and resets the counters of rows marked
 * autoResetList. Update refreshes the cached camera transform that the Insert methods use for 3D
 * camera types.
 */
using UnityEngine;

public partial class SpriteRenderer : MonoBehaviour
{

	/// <summary>
	/// These constants define a virtual 2D space that SetCamera maps onto the orthographic view:
	/// 0..800 across and 0..1280 downward. The aspect constant equals 800 / 1280.
	/// </summary>
	public const float PROJECTION_SCREEN_SIZE_WIDTH = 800;
	public const float PROJECTION_SCREEN_SIZE_HEIGHT = 1280;
	public const float PROJECTION_SCREEN_ASPECT_RATIO = 0.625f;

	/// <summary>
	/// These three values are passed as the layer argument of Graphics.DrawMesh, and Initialize
	/// picks one from the camera type.
	/// </summary>
	public const int CAMERA_2DBEFORE_LAYER_MASK = 21;

	public const int CAMERA_2D_LAYER_MASK = 8;

	public const int CAMERA_3D_LAYER_MASK = 9;

	private const int MAX_TEXTURES = 9;

	private const float FADE_OVERLAY_SLIGHTLY_LARGER_WIDTH = 10f;

	private const float FADE_OVERLAY_SLIGHTLY_LARGER_HEIGHT = 10f;

	/// <summary>
	/// Set only by InitializeLoader, before Initialize runs; it decides where
	/// InitializeShaderAndGeometry gets its shaders.
	/// </summary>
	private bool IsLoader;

	/// <summary>
	/// heat to Engine mesh
	/// </summary>
	private Mesh HeatEngineMesh;

	/// <summary>
	/// to be used as Icons
	/// </summary>
	private Vector3[] HeatEngineVertices;

	/// <summary>
	/// to be used as Icons
	/// </summary>
	private Color[] HeatEngineColor;

	/// <summary>
	/// to be used as Icons
	/// </summary>
	private Vector2[] HeatEngineUV;

	/// <summary>
	/// to be used as Icons
	/// </summary>
	public int NbHeatEngine;

	/// <summary>
	/// to be used as Icons
	/// </summary>
	private int LastNbHeatEngine;

	/// <summary>
	/// material of the HeatEngine, once created, just needs to be replaced
	/// </summary>
	private Material HeatEngineMaterial;

	/// <summary>
	/// to be used as Icons
	/// </summary>
	private Vector2 HeatEngineOffsetUV = Vector2.zero;

	/// <summary>
	/// to be used as Icons
	/// </summary>
	private Vector3 ClearVertex = new Vector3(0f, 0f, -1f);

	/// <summary>
	/// Overscan factor and pixel offsets are copied here by SetCamera for orthographic cameras.
	/// </summary>
	private float LocalOverscan = 1f;

	private float LocalOverscanPixelX = 0f;

	private float LocalOverscanPixelY = 0f;

	private Camera renderCamera;

	private CameraType cameraType;

	private Vector2 screenSize;

	/// <summary>
	/// This is the matrix handed to Graphics.DrawMesh. For orthographic cameras it maps the virtual
	/// pixel space, scaled by the overscan factor, into world units; DrawLists replaces or patches
	/// it for the 3D camera types.
	/// </summary>
	private Matrix4x4 universeToCameraCoordMatrix;

	private Matrix4x4 universeToCameraCoordMatrixNoOverscan;

	/// <summary>
	/// Maps a point in the virtual pixel space without overscan to the pixel-space point that lands
	/// on the same spot once overscan is applied.
	/// </summary>
	private Matrix4x4 NoOverscantoOverscan;

	public Vector3 RelCameraPosOffset = Vector3.zero;

	/// <summary>
	/// worldToLocal of the camera, read together with cachedCameraPos by every Insert method.
	/// cachedCameraMatrix2 is the matching localToWorld matrix that DrawLists uses to bring
	/// camera-local quads back to world space.
	/// </summary>
	private Matrix4x4 cachedCameraMatrix;

	private Matrix4x4 cachedCameraMatrix2;

	private Vector3 cachedCameraPos;

	private Quaternion identityQuaternion = Quaternion.identity;

	private Vector3 forwardVector = Vector3.forward;

	private Quaternion rotationQuat = Quaternion.identity;

	private Color32 whiteColor = Color.white;

	/// <summary>
	/// Countdown in frames until LateUpdate reapplies SetCamera; zero means no refresh is pending.
	/// </summary>
	private int updateCameraAfterFrames;

	public int cameraUpdateAfterFrames {
		get {
			return updateCameraAfterFrames;
		}
		set {
			updateCameraAfterFrames = value;
		}
	}

	/// <summary>
	/// Indexed as [render-parameter row][mesh slot]. The rebuild methods grow every row by the same
	/// number of slots, so slot k in each row uses the same texture with that row's blending and
	/// render queue.
	/// </summary>
	private MeshListMesh[][] meshList;

	private RenderingParameters[] renderParams;

	/// <summary>
	/// Selects the row that the Insert methods, GetVertexIndex and the AddInfo meshIndex
	/// calculation work on.
	/// </summary>
	private int renderParamsIdx;

	public DrawData[] drawData;

	/// <summary>
	/// Index of the entry most recently added by the parameterless AddInfo.
	/// </summary>
	private int drawBoxDataIdx;

	private Shader blendingNoneShader;

	private Shader blendingAdditiveShader;

	private Shader blendingSubtractiveShader;

	private Shader blendingAlphaShader;

	private Shader blendingNoTextureAlphaShader;

	private Shader blendingNoTextureAdditiveShader;

	private Shader blendingAlphaLitShader;

	/// <summary>
	/// Scratch corners shared by the Insert methods and allocated in Initialize; their contents are
	/// only meaningful within one call.
	/// </summary>
	private Vector3[] boxCorners;

	private static SpriteRenderer singletonInstance;

	/// <summary>
	/// Layer index passed to DrawMesh, chosen in Initialize.
	/// </summary>
	private int currentLayerMask;

	public Color fadeOverlayColor;

	public float fadeOverlayAlphaIncrement;

	public int fadeOverlayIndex;

	/// <summary>
	/// Caches the camera transform early, so the Insert methods have a matrix even before the first
	/// Update. For 2D camera types, PreUpdateCachedMatrix never refreshes these values.
	/// </summary>
	void Awake()
	{
		cachedCameraMatrix = gameObject.camera.transform.worldToLocalMatrix;
		cachedCameraPos = gameObject.camera.transform.position;
	}

	/// <summary>
	///  To be used as Icons
	/// </summary>
	/// <param name="tex"></param>
	public void SetIcon2DMaterial(Texture2D tex)
	{
		// Each call builds a new material from the alpha shader, so the shaders must already be
		// loaded by Initialize.
		HeatEngineMaterial = new Material(blendingAlphaShader);
		HeatEngineMaterial.mainTexture = tex;
		HeatEngineMaterial.renderQueue = 4001;
	}

	/// <summary>
	/// Just do it once at the beginning of the level, to initialize
	/// </summary>
	public void BuildIcon2D()
	{
		// Allocates capacity for 25 icons (100 vertices, 150 indices) once. After that,
		// Insert2DIcon and DrawIcon2D only rewrite the vertex, UV and color arrays.
		HeatEngineMesh = new Mesh();
		HeatEngineMesh.Clear();
		NbHeatEngine = 0;
		LastNbHeatEngine = 0;

		//Max init
		const int MaxGFXParticle = 25;

		int MaxVertex = MaxGFXParticle * 4;
		int MaxTri = MaxGFXParticle * 6;

		HeatEngineVertices = new Vector3[MaxVertex];
		int[] HeatEngineTriangles = new int[MaxTri];
		HeatEngineUV = new Vector2[MaxVertex];
		HeatEngineColor = new Color[MaxVertex];

		int i2 = 0;

		// Each icon uses vertex 0 as top-left, 1 as top-right, 2 as bottom-left and 3 as
		// bottom-right, split into triangles (0,1,2) and (2,1,3).
		for (int i = 0; i < MaxTri; i += 6) {
			HeatEngineTriangles[i + 0] = i2 + 0;
			HeatEngineTriangles[i + 1] = i2 + 1;
			HeatEngineTriangles[i + 2] = i2 + 2;
			HeatEngineTriangles[i + 3] = i2 + 2;
			HeatEngineTriangles[i + 4] = i2 + 1;
			HeatEngineTriangles[i + 5] = i2 + 3;

			i2 += 4;
		}

		// Default UVs cover the whole texture and colors are white; Insert2DIcon overwrites both
		// for every icon it places.
		for (int i = 0; i < MaxVertex - 3; i += 4) {
			HeatEngineUV[i + 0] = new Vector2(0.0f, 1.0f);
			HeatEngineUV[i + 1] = new Vector2(1.0f, 1.0f);
			HeatEngineUV[i + 2] = new Vector2(0.0f, 0.0f);
			HeatEngineUV[i + 3] = new Vector2(1.0f, 0.0f);
			HeatEngineColor[i + 0] = Color.white;
			HeatEngineColor[i + 1] = Color.white;
			HeatEngineColor[i + 2] = Color.white;
			HeatEngineColor[i + 3] = Color.white;
		}

		for (int i = 0; i < MaxVertex; i++) {
			HeatEngineVertices[i] = Vector3.zero;
		}

		HeatEngineMesh.vertices = HeatEngineVertices;
		HeatEngineMesh.uv = HeatEngineUV;
		HeatEngineMesh.triangles = HeatEngineTriangles;
		HeatEngineMesh.colors = HeatEngineColor;
		HeatEngineMesh.Optimize();
		HeatEngineMesh.RecalculateBounds();

		// Force infinite bounds
		Bounds newBounds = HeatEngineMesh.bounds;
		// Bounds far larger than any view keep the mesh from being frustum-culled, since the
		// vertices move every frame without a bounds recalculation.
		newBounds.SetMinMax(new Vector3(-10000000, -10000000, -10000000), new Vector3(10000000, 10000000, 10000000));
		HeatEngineMesh.bounds = newBounds;
	}

	public void FreeIcon2D()
	{
		if (HeatEngineMesh != null) {
			// The mesh is destroyed at once while the material goes through the deferred Destroy.
			// BuildIcon2D has to run again before icons can be inserted.
			DestroyImmediate(HeatEngineMesh);

			HeatEngineMesh = null;
			HeatEngineVertices = null;
			HeatEngineColor = null;
			HeatEngineUV = null;
			NbHeatEngine = 0;
			LastNbHeatEngine = 0;

			Destroy(HeatEngineMaterial);

			HeatEngineMaterial = null;
		}
	}

	/// <summary>
	/// Queues one square icon centered at pos, with side 96 * scale and the given alpha, picked
	/// from a texture grid with five cells per row. NbHeatEngine counts vertices and rises by 4 per
	/// icon, so the arrays from BuildIcon2D hold 25 icons between draws.
	/// </summary>
	public void Insert2DIcon(Vector3 pos, int n, float scale, float alpha)
	{
		// Example: n = 7 gives column 2 and row 1, because the division is done on integers before
		// the float conversion. The UVs then span x 0.375 to 0.5625 and y 0.1875 to 0.375.
		float X = n % 5;
		float Y = n / 5;
		float cellSize = 0.1875f;

		float HalfSide = 48 * scale;

		HeatEngineVertices[NbHeatEngine] = pos + new Vector3(-HalfSide, HalfSide, 0);
		HeatEngineVertices[NbHeatEngine + 1] = pos + new Vector3(HalfSide, HalfSide, 0);
		HeatEngineVertices[NbHeatEngine + 2] = pos + new Vector3(-HalfSide, -HalfSide, 0);
		HeatEngineVertices[NbHeatEngine + 3] = pos + new Vector3(HalfSide, -HalfSide, 0);

		HeatEngineUV[NbHeatEngine] = new Vector2(X * cellSize, Y * cellSize + cellSize);
		HeatEngineUV[NbHeatEngine + 1] = new Vector2(X * cellSize + cellSize, Y * cellSize + cellSize);
		HeatEngineUV[NbHeatEngine + 2] = new Vector2(X * cellSize, Y * cellSize);
		HeatEngineUV[NbHeatEngine + 3] = new Vector2(X * cellSize + cellSize, Y * cellSize);

		Color temp = new Color(1.0f, 1.0f, 1.0f, alpha);

		HeatEngineColor[NbHeatEngine] = temp;
		HeatEngineColor[NbHeatEngine + 1] = temp;
		HeatEngineColor[NbHeatEngine + 2] = temp;
		HeatEngineColor[NbHeatEngine + 3] = temp;

		NbHeatEngine += 4;
	}

	public void InitializeLoader(CameraType type, int maxQuads, RenderingParameters[] renderingParams, int updateCamAfter = 2)
	{
		// IsLoader must be set before Initialize, because InitializeShaderAndGeometry, called from
		// inside it, reads the flag.
		IsLoader = true;
		Initialize(type, maxQuads, renderingParams, updateCamAfter);
	}

	public void Initialize(CameraType type, int maxQuads, RenderingParameters[] renderingParams, int updateCamAfter = 2)
	{
		// Resets sprite data and mesh rows to empty, one row per entry of renderingParams. It then
		// loads the shaders, configures the camera and picks the DrawMesh layer; meshes only exist
		// after later AddInfo calls.
		updateCameraAfterFrames = updateCamAfter;

		renderParams = renderingParams;
		renderParamsIdx = 0;

		// empty arrays by default, to be resized as necessary later.
		drawData = new DrawData[0];
		meshList = new MeshListMesh[renderingParams.Length][];
		for (int i = 0; i < renderingParams.Length; i++) {
			meshList[i] = new MeshListMesh[0];
		}

		// we only need 4 for the stuff we will do
		boxCorners = new Vector3[4];

		// Shaders must be loaded before any AddInfo call, since RebuildMeshLists builds materials
		// from them.
		InitializeShaderAndGeometry();

		SetCamera(gameObject.camera, type);

		// CameraType2D and CameraType2DBefore get their own layers; every other type uses the 3D
		// layer.
		if (type == CameraType.CameraType2D) {
			currentLayerMask = CAMERA_2D_LAYER_MASK;
		} else if (type == CameraType.CameraType2DBefore) {
			currentLayerMask = CAMERA_2DBEFORE_LAYER_MASK;
		} else {
			currentLayerMask = CAMERA_3D_LAYER_MASK;
		}
	}

	public void GetSpriteInfoSize(ref Vector4 data, int spr)
	{
		// Packs the reference pixel into x and y and the sprite size into z and w.
		data.x = drawData[spr].sprInfo.referencePixel.x;
		data.y = drawData[spr].sprInfo.referencePixel.y;
		data.z = drawData[spr].sprInfo.width;
		data.w = drawData[spr].sprInfo.height;
	}

	private void RebuildDrawDataArray(SPRSpriteInfo[] sprs)
	{
		// Appends one entry per sprite while existing entries keep their indices. Example: with 5
		// entries and 3 sprites the array grows to 8, and the new sprites sit at 5, 6 and 7.
		DrawData[] temp = drawData;
		drawData = new DrawData[temp.Length + sprs.Length];
		int i = 0;

		for (i = 0; i < temp.Length; i++) {
			drawData[i] = temp[i];
		}

		for (int j = 0; j < sprs.Length; j++) {
			// Every new entry gets the current mesh count as meshIndex. Because AddInfo rebuilds
			// drawData before the mesh lists, that count is the slot where this call's textures
			// begin.
			drawData[j + i] = new DrawData();
			drawData[j + i].sprInfo = sprs[j];

			// hack for not adding renderlayer support to spriteanims
			// spriteanims do not use meshindex
			drawData[j + i].meshIndex = meshList[renderParamsIdx].Length;
		}
	}

	private void RebuildDrawDataArray(SCRTextureFile scr)
	{
		// Same append for a single texture-file entry, stored in scrInfo.
		DrawData[] temp = drawData;
		drawData = new DrawData[temp.Length + 1];
		int i = 0;

		for (i = 0; i < temp.Length; i++) {
			drawData[i] = temp[i];
		}

		drawData[i] = new DrawData();
		drawData[i].scrInfo = scr;

		// hack for not adding renderlayer support to spriteanims
		// spriteanims do not use meshindex
		drawData[i].meshIndex = meshList[renderParamsIdx].Length;
	}

	private void RebuildDrawDataArray(int resizeTo)
	{
		// Grows drawData to resizeTo, which must be at least the current length because the copy
		// loop reads every old entry.
		DrawData[] temp = drawData;
		drawData = new DrawData[resizeTo];

		for (int i = 0; i < temp.Length; i++) {
			drawData[i] = temp[i];
		}

		for (int i = temp.Length; i < resizeTo; i++) {
			drawData[i] = new DrawData();
			// this index should not do anything
			drawData[i].meshIndex = meshList[renderParamsIdx].Length;
		}
	}

	private void RebuildMeshLists(Texture2D[] textureArray)
	{
		// Adds one mesh slot per non-null texture to every render-parameter row. Each slot gets
		// its own material, arrays preallocated for quadCount quads, and a fixed triangle list.
		int count = 0;

		for (int itex = 0; itex < textureArray.Length; itex++) {
			if (textureArray[itex] != null) {
				count++;
			}
		}

		// These checks run only in the editor. New slots take textureArray entries in order up to
		// the non-null count, so a null followed by a texture shifts that texture out. For [A,
		// null, B] the count is 2, the slots get A and null, and B is never used.
		if (Application.isEditor) {
			if (count == 0) {
				Debug.LogError("all textures are null.");
			}

			bool nonnull = false;
			bool shouldnotbenonnullerror = false;

			for (int iTex = textureArray.Length - 1; iTex >= 0; iTex--) {
				if (textureArray[iTex] != null) {
					nonnull = true;
				} else {
					if (nonnull) {
						shouldnotbenonnullerror = true;
					}
				}
			}

			if (shouldnotbenonnullerror) {
				Debug.LogError("null textures exist before non-null textures.");
			}
		}

		for (int i = 0; i < renderParams.Length; i++) {
			MeshListMesh[] temp = meshList[i];

			meshList[i] = new MeshListMesh[temp.Length + count];

			int iTexArr = 0;

			for (int j = 0; j < meshList[i].Length; j++) {
				if (j < temp.Length) {
					// if this index was already in the array before,
					// simply copy the old info over to the new list.
					meshList[i][j] = temp[j];
				} else {
					meshList[i][j] = new MeshListMesh();

					meshList[i][j].texture = textureArray[iTexArr];
					iTexArr++;

					Shader shader = null;
					// The row's blending mode picks the shader, so the same texture is drawn
					// differently in each row.
					switch (renderParams[i].blending) {
						case Blending.None:
							shader = blendingNoneShader;
							break;
						case Blending.Additive:
							shader = blendingAdditiveShader;
							break;
						case Blending.Subtractive:
							shader = blendingSubtractiveShader;
							break;
						case Blending.Alpha:
							shader = blendingAlphaShader;
							break;
						case Blending.NoTextureAlpha:
							shader = blendingNoTextureAlphaShader;
							break;
						case Blending.NoTextureAdditive:
							shader = blendingNoTextureAdditiveShader;
							break;
						case Blending.AlphaLit:
							shader = blendingAlphaLitShader;
							break;
					}

					meshList[i][j].material = new Material(shader);
					meshList[i][j].material.mainTexture = meshList[i][j].texture;
					meshList[i][j].material.renderQueue = renderParams[i].renderQueue;

					int maxQuads = renderParams[i].quadCount;

					// maxVertexCount caps GetVertexIndex; for example, quadCount 100 allows 400
					// vertices.
					meshList[i][j].maxVertexCount = maxQuads * 4;
					meshList[i][j].verts = new Vector3[4 * maxQuads];
					meshList[i][j].uv = new Vector2[4 * maxQuads];
					meshList[i][j].colors32 = new Color32[4 * maxQuads];

					// Vertices start at (0, 0, -1) with zero UV, the same state DrawLists uses to
					// blank unused quads.
					for (int k = 0; k < 4 * maxQuads; k++) {
						meshList[i][j].verts[k].x = 0f;
						meshList[i][j].verts[k].y = 0f;
						meshList[i][j].verts[k].z = -1f;
						meshList[i][j].uv[k].x = 0f;
						meshList[i][j].uv[k].y = 0f;
						meshList[i][j].colors32[k].r = 255;
						meshList[i][j].colors32[k].g = 255;
						meshList[i][j].colors32[k].b = 255;
						meshList[i][j].colors32[k].a = 255;
					}

					meshList[i][j].triangleIndices = new int[6 * maxQuads];
					int index = 0;
					// Triangles (2,1,0) and (3,1,2) per quad fix the slot layout the Insert
					// methods rely on: 0 top-left, 1 bottom-left, 2 top-right, 3 bottom-right.
					for (int k = 0; k < maxQuads * 6; k += 6) {
						meshList[i][j].triangleIndices[k] = index + 2;
						meshList[i][j].triangleIndices[k + 1] = index + 1;
						meshList[i][j].triangleIndices[k + 2] = index + 0;
						meshList[i][j].triangleIndices[k + 3] = index + 3;
						meshList[i][j].triangleIndices[k + 4] = index + 1;
						meshList[i][j].triangleIndices[k + 5] = index + 2;
						index += 4;
					}

					meshList[i][j].mesh = new Mesh();
					meshList[i][j].trianglesSet = false;
					meshList[i][j].vertexDataSet = false;

					// MarkDynamic hints that the buffers change often; it is skipped when
					// GameController.AndroidTV is set.
					if (!GameController.AndroidTV) {
						meshList[i][j].mesh.MarkDynamic();
					}

					meshList[i][j].mesh.Clear();
				}
			}
		}
	}

	// This is a hack to allow us to disable renderlayer support for specific sprites
	// specifically, alpha blending and necessary renderqueue on 3d SpriteInfo
	// this method passes null textures to the pool. all null textures must come
	// after non-null textures in the overall list.
	private void RebuildMeshLists(int resizeTo)
	{
		// Grows every row to resizeTo slots with textureless meshes. resizeTo must not be smaller
		// than any row's current length, since the copy reads every old slot.
		for (int i = 0; i < renderParams.Length; i++) {
			MeshListMesh[] temp = meshList[i];
			meshList[i] = new MeshListMesh[resizeTo];

			for (int j = 0; j < meshList[i].Length; j++) {
				if (j < temp.Length) {
					// if this index was already in the array before,
					// simply copy the old info over to the new list.
					meshList[i][j] = temp[j];
				} else {
					meshList[i][j] = new MeshListMesh();

					// there should be no texture at this index during the game
					// the whole point of this resize method is to allow us to
					// not support renderlayer stuffs.
					meshList[i][j].texture = null;

					Shader shader = null;
					switch (renderParams[i].blending) {
						case Blending.None:
							shader = blendingNoneShader;
							break;
						case Blending.Additive:
							shader = blendingAdditiveShader;
							break;
						case Blending.Subtractive:
							shader = blendingSubtractiveShader;
							break;
						case Blending.Alpha:
							shader = blendingAlphaShader;
							break;
						case Blending.NoTextureAlpha:
							shader = blendingNoTextureAlphaShader;
							break;
						case Blending.NoTextureAdditive:
							shader = blendingNoTextureAdditiveShader;
							break;
						case Blending.AlphaLit:
							shader = blendingAlphaLitShader;
							break;
					}

					meshList[i][j].material = new Material(shader);
					meshList[i][j].material.mainTexture = meshList[i][j].texture;
					meshList[i][j].material.renderQueue = renderParams[i].renderQueue;

					int maxQuads = renderParams[i].quadCount;

					meshList[i][j].maxVertexCount = maxQuads * 4;
					meshList[i][j].verts = new Vector3[4 * maxQuads];
					meshList[i][j].uv = new Vector2[4 * maxQuads];
					meshList[i][j].colors32 = new Color32[4 * maxQuads];

					for (int k = 0; k < 4 * maxQuads; k++) {
						meshList[i][j].verts[k].x = 0f;
						meshList[i][j].verts[k].y = 0f;
						meshList[i][j].verts[k].z = -1f;
						meshList[i][j].uv[k].x = 0f;
						meshList[i][j].uv[k].y = 0f;
						meshList[i][j].colors32[k].r = 255;
						meshList[i][j].colors32[k].g = 255;
						meshList[i][j].colors32[k].b = 255;
						meshList[i][j].colors32[k].a = 255;
					}

					meshList[i][j].triangleIndices = new int[6 * maxQuads];
					int index = 0;
					for (int k = 0; k < maxQuads * 6; k += 6) {
						meshList[i][j].triangleIndices[k] = index + 2;
						meshList[i][j].triangleIndices[k + 1] = index + 1;
						meshList[i][j].triangleIndices[k + 2] = index + 0;
						meshList[i][j].triangleIndices[k + 3] = index + 3;
						meshList[i][j].triangleIndices[k + 4] = index + 1;
						meshList[i][j].triangleIndices[k + 5] = index + 2;
						index += 4;
					}

					meshList[i][j].mesh = new Mesh();
					meshList[i][j].trianglesSet = false;
					meshList[i][j].vertexDataSet = false;

					if (!GameController.AndroidTV) {
						meshList[i][j].mesh.MarkDynamic();
					}

					meshList[i][j].mesh.Clear();
				}
			}
		}
	}

	public int AddInfo(SPRSpriteInfo[] sprs, params Texture2D[] textures)
	{
		// Returns the index of the first new drawData entry. drawData has to be rebuilt before the
		// mesh lists, so the recorded meshIndex equals the old slot count, which is where the new
		// textures' slots begin.
		int index = drawData.Length;
		RebuildDrawDataArray(sprs);
		RebuildMeshLists(textures);
		return index;
	}

	public int AddInfo(SCRTextureFile scr, params Texture2D[] textures)
	{
		int index = drawData.Length;
		RebuildDrawDataArray(scr);
		RebuildMeshLists(textures);
		return index;
	}

	public int AddInfo()
	{
		// Adds one blank drawData entry and one textureless mesh slot per row. Both use the old
		// slot count, so the entry's meshIndex points at the new slot, and the active row's length
		// sets the new size for all rows.
		int index = drawData.Length;
		RebuildDrawDataArray(index + 1);
		RebuildMeshLists(meshList[renderParamsIdx].Length + 1);
		drawBoxDataIdx = index;
		return index;
	}

	public void SetRenderingParametersIndex(int index)
	{
		// Switches the row that later Insert calls fill and that AddInfo reads meshIndex from.
		renderParamsIdx = index;
	}

	public void PreUpdateCachedMatrix()
	{
		// 2D cameras keep the matrices cached in Awake. The 3D types refresh all three here, and
		// Update calls this every frame.
		if (cameraType != CameraType.CameraType2D && cameraType != CameraType.CameraType2DBefore) {
			cachedCameraMatrix = renderCamera.transform.worldToLocalMatrix;
			cachedCameraPos = renderCamera.transform.position;
			cachedCameraMatrix2 = renderCamera.transform.localToWorldMatrix;
		}
	}

	void Update()
	{
		PreUpdateCachedMatrix();
	}

	void LateUpdate()
	{
		// Each frame in which GameController.ScreenResolutionChanged is nonzero consumes one count
		// and recomputes the camera matrices.
		if (GameController.ScreenResolutionChanged > 0) {
			GameController.ScreenResolutionChanged--;
			SetCamera(renderCamera, cameraType);
		}

		// Counts down to a one-time SetCamera. With the default of 2, the matrices are recomputed
		// during the second LateUpdate after Initialize.
		if (updateCameraAfterFrames > 0) {
			updateCameraAfterFrames--;
			if (updateCameraAfterFrames == 0) {
				SetCamera(renderCamera, cameraType);
			}
		}

		DrawLists();

		if (NbHeatEngine > 0) {
			DrawIcon2D();
		}
	}

	public void DrawIcon2D()
	{
		// Vertices used in the previous draw but not in this one are moved to ClearVertex; for
		// example, 12 last time and 8 now clears vertices 8 to 11. Their UVs and colors are left
		// unchanged.
		if (NbHeatEngine < LastNbHeatEngine)
			for (int i = NbHeatEngine; i < LastNbHeatEngine; i++) {
				HeatEngineVertices[i] = ClearVertex;
			}

		if (NbHeatEngine > 0) {
			HeatEngineMesh.vertices = HeatEngineVertices;
			HeatEngineMesh.colors = HeatEngineColor;
			HeatEngineMesh.uv = HeatEngineUV;
			// Icons are drawn with universeToCameraCoordMatrix, so pos in Insert2DIcon is in the
			// same space as this renderer's quads.
			Graphics.DrawMesh(HeatEngineMesh, universeToCameraCoordMatrix, HeatEngineMaterial, currentLayerMask);
		}

		// Emptying the queue after drawing means icons must be inserted again for every frame they
		// should appear.
		LastNbHeatEngine = NbHeatEngine;
		NbHeatEngine = 0;
	}

	public void InitializeShaderAndGeometry()
	{
		// Loader instances look shaders up by name, while others take the references held by
		// GameController.GCO. Either way this must run before any mesh slot is created.
		if (IsLoader) {
			blendingNoneShader = Shader.Find("ZalleVo/BlendingNone");
			blendingAdditiveShader = Shader.Find("ZalleVo/BlendingAdditive");
			blendingSubtractiveShader = Shader.Find("ZalleVo/BlendingSubtractive");
			blendingAlphaShader = Shader.Find("ZalleVo/BlendingAlpha");
			blendingNoTextureAdditiveShader = Shader.Find("ZalleVo/BlendingNoTextureAdditive");
			blendingNoTextureAlphaShader = Shader.Find("ZalleVo/BlendingNoTextureAlpha");
			blendingAlphaLitShader = Shader.Find("ZalleVo/BlendingAlphaLit");
		} else {
			blendingNoneShader = GameController.GCO.BlendingNone_shader;
			blendingAdditiveShader = GameController.GCO.BlendingAdditive_shader;
			blendingSubtractiveShader = GameController.GCO.BlendingSubstractive_shader;
			blendingAlphaShader = GameController.GCO.BlendingAlpha_shader;
			blendingNoTextureAdditiveShader = GameController.GCO.BlendingNoTextureAdditive_shader;
			blendingNoTextureAlphaShader = GameController.GCO.BlendingNoTextureAlpha_shader;
			blendingAlphaLitShader = GameController.GCO.BlendingAlphaLit_shader;
		}
	}

	public void FromNormalToOverscan(ref Vector3 input)
	{
		// Converts a point from the virtual pixel space without overscan into the overscanned
		// pixel space, using only the affine part of the matrix. For perspective cameras the
		// matrix is the identity.
		input = NoOverscantoOverscan.MultiplyPoint3x4(input);
	}

	public void SetCamera(Camera cam, CameraType type)
	{
		renderCamera = cam;
		cameraType = type;

		// For orthographic cameras, screenSize holds the half width and half height of the view in
		// world units, and this first matrix scales them by the overscan factor.
		if (cam.orthographic) {
			screenSize.x = cam.orthographicSize * cam.aspect;
			screenSize.y = cam.orthographicSize;
			screenSize *= GameController.AndroidTVOverscan;
			LocalOverscan = GameController.AndroidTVOverscan;
			LocalOverscanPixelX = GameController.AndroidTVOverscanOffsetPixelX;
			LocalOverscanPixelY = GameController.AndroidTVOverscanOffsetPixelY;

			float sw = PROJECTION_SCREEN_SIZE_WIDTH;
			float sh = PROJECTION_SCREEN_SIZE_HEIGHT;
			float sw2 = screenSize.x * 2f;
			float sh2 = screenSize.y * 2f;

			universeToCameraCoordMatrix = Matrix4x4.identity;

			// Translate then scale maps pixel (x, y) to (-halfW + x * 2halfW / 800, halfH - y *
			// 2halfH / 1280). With orthographicSize 5, aspect 0.625 and overscan 1, pixel (0, 0)
			// becomes (-3.125, 5) and pixel (400, 640) the view center (0, 0).
			Vector3 translate = new Vector3(-screenSize.x, screenSize.y, 0);
			Vector3 scale = new Vector3(sw2 / sw, (sh2 / sh) * -1, 1f);

			universeToCameraCoordMatrix.SetTRS(translate, identityQuaternion, scale);

			// The same mapping is rebuilt without the overscan factor, for use in
			// NoOverscantoOverscan.
			screenSize.x = cam.orthographicSize * cam.aspect;
			screenSize.y = cam.orthographicSize;

			sw = PROJECTION_SCREEN_SIZE_WIDTH;
			sh = PROJECTION_SCREEN_SIZE_HEIGHT;
			sw2 = screenSize.x * 2f;
			sh2 = screenSize.y * 2f;

			universeToCameraCoordMatrixNoOverscan = Matrix4x4.identity;

			translate = new Vector3(-screenSize.x, screenSize.y, 0);
			scale = new Vector3(sw2 / sw, (sh2 / sh) * -1, 1f);

			universeToCameraCoordMatrixNoOverscan.SetTRS(translate, identityQuaternion, scale);

			// Taking a no-overscan pixel to world space and back through the inverse of the
			// overscan mapping gives the overscan pixel that hits the same world point.
			NoOverscantoOverscan = universeToCameraCoordMatrix.inverse * universeToCameraCoordMatrixNoOverscan;
		} else {
			// Perspective cameras get the identity here; DrawLists supplies the matrix for the 3D
			// types.
			universeToCameraCoordMatrix = Matrix4x4.identity;
			universeToCameraCoordMatrixNoOverscan = Matrix4x4.identity;
			NoOverscantoOverscan = Matrix4x4.identity;
		}
	}

	private int GetVertexIndex(int meshIdx)
	{
		// Returns the first of four reserved vertices in the active row's mesh and advances the
		// counter by 4, or returns -1 when the mesh is full. currFrameQuadIndex counts vertices,
		// not quads: with quadCount 2 the calls return 0 and 4, then -1.
		int quadIndex = meshList[renderParamsIdx][meshIdx].currFrameQuadIndex;

		if (quadIndex >= meshList[renderParamsIdx][meshIdx].maxVertexCount) {
			return -1;
		}

		meshList[renderParamsIdx][meshIdx].currFrameQuadIndex += 4;

		return quadIndex;
	}

	public void ManualResetList(int index)
	{
		// Resets one row's counters by hand, for rows whose autoResetList is false. Keeping the
		// old count in prevFrameQuadIndex lets DrawLists blank the quads that are not written
		// again.
		for (int i = 0; i < meshList[index].Length; i++) {
			meshList[index][i].prevFrameQuadIndex = meshList[index][i].currFrameQuadIndex;
			meshList[index][i].currFrameQuadIndex = 0;
		}
	}

	public void DrawLists()
	{
		// The Insert methods write camera-local vertices, so the camera's localToWorld matrix puts
		// them back in world space.
		if (cameraType == CameraType.CameraType3DUniverseSpace) {
			universeToCameraCoordMatrix = cachedCameraMatrix2;
		}

		if (cameraType == CameraType.CameraType3DCameraSpace) {
			// Only the translation column is replaced, placing camera-space quads at the camera
			// position plus RelCameraPosOffset. The other columns stay as SetCamera left them.
			Vector4 translate = RelCameraPosOffset + renderCamera.transform.position;
			translate.w = 1;

			universeToCameraCoordMatrix.SetColumn(3, translate);
		}

		for (int i = 0; i < renderParams.Length; i++) {
			bool resetAfterThisFrame = renderParams[i].autoResetList;

			for (int nm = 0; nm < meshList[i].Length; nm++) {
				// A mesh with no quads this frame and triangles already uploaded is skipped
				// entirely, including the counter reset below.
				if (meshList[i][nm].currFrameQuadIndex == 0 && meshList[i][nm].trianglesSet) {
					continue;
				}

				int startIndex = meshList[i][nm].currFrameQuadIndex;
				int endIndex = meshList[i][nm].prevFrameQuadIndex;

				// Vertices written last frame but not this one are collapsed to (0, 0, -1) with
				// zero UV. For example, prev 12 and current 4 blanks vertices 4 to 11, so the old
				// quads become degenerate; nothing happens when the current count is not smaller.
				for (int j = startIndex; j < endIndex; j++) {
					meshList[i][nm].verts[j].x = 0f;
					meshList[i][nm].verts[j].y = 0f;
					meshList[i][nm].verts[j].z = -1f;
					meshList[i][nm].uv[j].x = 0f;
					meshList[i][nm].uv[j].y = 0f;

					meshList[i][nm].vertexDataSet = false;
				}

				if (meshList[i][nm].vertexDataSet == false) {
					// Whole arrays are uploaded, not just the used part, because the fixed
					// triangle list indexes every slot.
					meshList[i][nm].mesh.vertices = meshList[i][nm].verts;
					meshList[i][nm].mesh.uv = meshList[i][nm].uv;
					meshList[i][nm].mesh.colors32 = meshList[i][nm].colors32;

					// Triangles and bounds are set once per mesh, and the bounds are widened so
					// the mesh is never culled. For 2D cameras they span (-1280, -1280, 0) to
					// (2560, 2560, 1000) in pixel space; otherwise they form a huge cube.
					if (meshList[i][nm].trianglesSet == false) {
						meshList[i][nm].mesh.triangles = meshList[i][nm].triangleIndices;
						meshList[i][nm].trianglesSet = true;

						if (cameraType == CameraType.CameraType2D) {
							meshList[i][nm].mesh.RecalculateBounds();
							Bounds newBounds = meshList[i][nm].mesh.bounds;
							newBounds.SetMinMax(new Vector3(-PROJECTION_SCREEN_SIZE_HEIGHT, -PROJECTION_SCREEN_SIZE_HEIGHT, 0),
								new Vector3(PROJECTION_SCREEN_SIZE_HEIGHT * 2f, PROJECTION_SCREEN_SIZE_HEIGHT * 2f, 1000));
							meshList[i][nm].mesh.bounds = newBounds;
						} else {
							meshList[i][nm].mesh.RecalculateBounds();
							Bounds newBounds = meshList[i][nm].mesh.bounds;
							newBounds.SetMinMax(new Vector3(-10000000, -10000000, -10000000), new Vector3(10000000, 10000000, 10000000));
							meshList[i][nm].mesh.bounds = newBounds;
						}
					}

					meshList[i][nm].vertexDataSet = true;
				}

				// A mesh that received no quads this frame is still uploaded but not drawn.
				if (meshList[i][nm].currFrameQuadIndex != 0) {
					Graphics.DrawMesh(meshList[i][nm].mesh, universeToCameraCoordMatrix, meshList[i][nm].material,
						currentLayerMask);
				}

				// Rows with autoResetList start the next frame from vertex 0. The stored old count
				// lets the next DrawLists blank the leftovers.
				if (resetAfterThisFrame) {
					meshList[i][nm].prevFrameQuadIndex = meshList[i][nm].currFrameQuadIndex;
					meshList[i][nm].currFrameQuadIndex = 0;
				}
			}
		}
	}

	public void Release()
	{
		// Destroys the mesh and material of every slot in every row and drops the texture
		// references. The slot arrays and their counters are left in place.
		for (int i = 0; i < renderParams.Length; i++) {
			for (int nm = 0; nm < meshList[i].Length; nm++) {
				Destroy(meshList[i][nm].material);
				Destroy(meshList[i][nm].mesh);
				meshList[i][nm].material = null;
				meshList[i][nm].texture = null;
			}
		}
	}
}
