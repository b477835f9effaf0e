/*
 * Builds a matchstick body as a procedural mesh with a square cross-section and draws it every
 * frame from the object's transform. Init is the entry point: it resets position and rotation
 * state, frees any previous mesh, rebuilds the mesh through BuildBoisBody with a length set by
 * Type, and picks the head and body materials from TheColorType. Update needs Init to have run
 * first, because it draws BoisBodyMesh with TheBoisMat. Kill and OnDestroy both release the mesh,
 * and Kill also deactivates the object so that a later Init can reuse it.
 */
using UnityEngine;

public class AllumetteInTheBoxScript : MonoBehaviour {
    private Vector3 Pos;
    private Vector3 PosDest;
    private Quaternion Rot;
    private Quaternion RotOriginal;
    private bool ProcessBrule;
    private Mesh BoisBodyMesh;

    /// <summary>
    /// Holds one color per ring of vertices along the stick, copied into TheColor for both vertices
    /// of that ring on every face.
    /// </summary>
    private Color[] SegmentColor;
    private int[] SegmentColorInt;
    private Color[] TheColor;
    private Vector3[] TheVertex;

    private float[] AjoutX;

    /// <summary>
    /// Set by BuildBoisBody to the number of vertex rings, so each rebuild overwrites any value
    /// assigned from outside.
    /// </summary>
    public int NbSegment;
    private float SizeSegment;

    private float RougeIncandescence;

    private int TheColorType;
    private Material TheBoisMat;

    private int ThePhase;
    private bool OkDest;
    private Vector3 PosToFire;
    private int IndexObjFire;

    /// <summary>
    /// Chooses the stick length in BuildBoisBody: 2 and 3 give longer sticks, and any other value
    /// gives the 6-square length. Values of 4 or more also skip the material setup in Init.
    /// </summary>
    public int Type = 1;

    private Vector3[] PosShadow = new Vector3[4];


    /// <summary>
    /// Makes four flat side strips and one end cap, each with its own vertices, so normals stay
    /// per-face and the edges stay sharp. The vertex, color and per-segment arrays are kept as
    /// fields after the build.
    /// </summary>
    void BuildBoisBody()
    {
        BoisBodyMesh = new Mesh();
        BoisBodyMesh.Clear();



        int NbSquare = 6;

        if (Type == 2)
        {
            NbSquare = 14;
        }

        if (Type == 3)
        {
            NbSquare = 22;
        }

        // Worked for NbSquare 6: taille_bois = 6/2+1 = 4, lenght_bois = 8, the spacing becomes 8/5
        // = 1.6, then taille_bois = 5 rings. Both SizeSegment and the mesh spacing are 1.6.
        float division_segment = 2.0f;
        int taille_bois = NbSquare / (int)division_segment + 1;
        float lenght_bois = taille_bois * division_segment;
        division_segment = lenght_bois / (taille_bois + 1);
        taille_bois += 1;
        SizeSegment = division_segment;

        // Each of the 4 sides has 2 vertices per ring, and the cap adds 4. For 5 rings that is 44
        // vertices. Each side has 4 quads of 6 indices, plus 6 for the cap, giving 102 indices.
        int nb_vertices = (taille_bois * 8) + 4;
        int nb_triangle = (taille_bois - 1) * 6 * 4 + 6;

        NbSegment = taille_bois;
        int[] triangle = new int[nb_triangle];
        TheVertex = new Vector3[nb_vertices];
        Vector3[] normals = new Vector3[nb_vertices];
        TheColor = new Color[nb_vertices];
        Vector2[] texture = new Vector2[nb_vertices];

        SegmentColor = new Color[taille_bois];
        SegmentColorInt = new int[taille_bois];
        AjoutX = new float[taille_bois];

        // Every ring starts opaque black, with a counter of 10000 and a random offset in 0 to 0.1.
        for (int i = 0; i < taille_bois; i++)
        {
            Color mycolor = new Color(0, 0, 0, 1);

            SegmentColor[i] = mycolor;
            SegmentColorInt[i] = 10000;
            AjoutX[i] = Random.Range(0.0f, 0.1f);
        }




        int ind_vertex = 0;
        int ind = 0;


        // For NbSquare 6, start_x = 3 - 1.15 = 1.85, so the rings run along z from 1.85 down to
        // 1.85 - 4*1.6 = -4.55.
        float start_x = NbSquare;
        start_x *= 0.5f;
        start_x -= 1.15f;

        // Builds the top face (y = 0.4). The last ring adds vertices but no quad, because each
        // quad joins ring i to ring i+1.
        for (int i = 0; i < taille_bois; i++)
        {
            if (i < taille_bois - 1)
            {
                // The quad uses this ring's pair (v, v+1) and the next ring's pair (v+2, v+3). The
                // order of the two vertices in each pair sets the winding, so swapping them turns
                // the face inward.
                triangle[ind] = ind_vertex;
                triangle[ind + 1] = ind_vertex + 1;
                triangle[ind + 2] = ind_vertex + 2;
                triangle[ind + 3] = ind_vertex + 2;
                triangle[ind + 4] = ind_vertex + 1;
                triangle[ind + 5] = ind_vertex + 3;
                ind += 6;
            }



            TheColor[ind_vertex] = SegmentColor[i];
            TheColor[ind_vertex + 1] = SegmentColor[i];

            normals[ind_vertex] = new Vector3(0, 1, 0);
            normals[ind_vertex + 1] = new Vector3(0, 1, 0);

            texture[ind_vertex] = new Vector2(0, (float)i / (float)taille_bois);
            texture[ind_vertex + 1] = new Vector2(1, (float)i / (float)taille_bois);


            TheVertex[ind_vertex] = new Vector3(-0.4f, 0.4f, start_x - i * division_segment);
            TheVertex[ind_vertex + 1] = new Vector3(0.4f, 0.4f, start_x - i * division_segment);

            ind_vertex += 2;

        }


        // Builds the bottom face. The x order is reversed compared with the top face, so the same
        // index pattern winds outward facing down.
        for (int i = 0; i < taille_bois; i++)
        {
            if (i < taille_bois - 1)
            {
                triangle[ind] = ind_vertex;
                triangle[ind + 1] = ind_vertex + 1;
                triangle[ind + 2] = ind_vertex + 2;
                triangle[ind + 3] = ind_vertex + 2;
                triangle[ind + 4] = ind_vertex + 1;
                triangle[ind + 5] = ind_vertex + 3;
                ind += 6;
            }



            TheColor[ind_vertex] = SegmentColor[i];
            TheColor[ind_vertex + 1] = SegmentColor[i];

            normals[ind_vertex] = new Vector3(0, -1, 0);
            normals[ind_vertex + 1] = new Vector3(0, -1, 0);

            texture[ind_vertex] = new Vector2(0, (float)i / (float)taille_bois);
            texture[ind_vertex + 1] = new Vector2(1, (float)i / (float)taille_bois);


            TheVertex[ind_vertex] = new Vector3(0.4f, -0.4f, start_x - i * division_segment);
            TheVertex[ind_vertex + 1] = new Vector3(-0.4f, -0.4f, start_x - i * division_segment);

            ind_vertex += 2;

        }


        // Builds the side at x = -0.4, going from bottom to top.
        for (int i = 0; i < taille_bois; i++)
        {
            if (i < taille_bois - 1)
            {
                triangle[ind] = ind_vertex;
                triangle[ind + 1] = ind_vertex + 1;
                triangle[ind + 2] = ind_vertex + 2;
                triangle[ind + 3] = ind_vertex + 2;
                triangle[ind + 4] = ind_vertex + 1;
                triangle[ind + 5] = ind_vertex + 3;
                ind += 6;
            }

            TheColor[ind_vertex] = SegmentColor[i];
            TheColor[ind_vertex + 1] = SegmentColor[i];

            normals[ind_vertex] = new Vector3(-1, 0, 0);
            normals[ind_vertex + 1] = new Vector3(-1, 0, 0);

            texture[ind_vertex] = new Vector2(0, (float)i / (float)taille_bois);
            texture[ind_vertex + 1] = new Vector2(1, (float)i / (float)taille_bois);


            TheVertex[ind_vertex] = new Vector3(-0.4f, -0.4f, start_x - i * division_segment);
            TheVertex[ind_vertex + 1] = new Vector3(-0.4f, 0.4f, start_x - i * division_segment);

            ind_vertex += 2;

        }


        // Builds the side at x = 0.4, going from top to bottom, which mirrors the other side's
        // winding.
        for (int i = 0; i < taille_bois; i++)
        {
            if (i < taille_bois - 1)
            {
                triangle[ind] = ind_vertex;
                triangle[ind + 1] = ind_vertex + 1;
                triangle[ind + 2] = ind_vertex + 2;
                triangle[ind + 3] = ind_vertex + 2;
                triangle[ind + 4] = ind_vertex + 1;
                triangle[ind + 5] = ind_vertex + 3;
                ind += 6;
            }

            TheColor[ind_vertex] = SegmentColor[i];
            TheColor[ind_vertex + 1] = SegmentColor[i];

            normals[ind_vertex] = new Vector3(1, 0, 0);
            normals[ind_vertex + 1] = new Vector3(1, 0, 0);

            texture[ind_vertex] = new Vector2(0, (float)i / (float)taille_bois);
            texture[ind_vertex + 1] = new Vector2(1, (float)i / (float)taille_bois);


            TheVertex[ind_vertex] = new Vector3(0.4f, 0.4f, start_x - i * division_segment);
            TheVertex[ind_vertex + 1] = new Vector3(0.4f, -0.4f, start_x - i * division_segment);

            ind_vertex += 2;

        }

        // Caps only the far end (the last ring), using four new vertices that face -z. The near
        // end stays open.
        triangle[ind] = ind_vertex;
        triangle[ind + 1] = ind_vertex + 1;
        triangle[ind + 2] = ind_vertex + 2;
        triangle[ind + 3] = ind_vertex + 2;
        triangle[ind + 4] = ind_vertex + 1;
        triangle[ind + 5] = ind_vertex + 3;
        ind += 6;


        TheColor[ind_vertex] = SegmentColor[taille_bois - 1];
        TheColor[ind_vertex + 1] = SegmentColor[taille_bois - 1];
        TheColor[ind_vertex + 2] = SegmentColor[taille_bois - 1];
        TheColor[ind_vertex + 3] = SegmentColor[taille_bois - 1];



        normals[ind_vertex] = new Vector3(0, 0, -1);
        normals[ind_vertex + 1] = new Vector3(0, 0, -1);
        normals[ind_vertex + 2] = new Vector3(0, 0, -1);
        normals[ind_vertex + 3] = new Vector3(0, 0, -1);

        texture[ind_vertex] = new Vector2(0, 1);
        texture[ind_vertex + 1] = new Vector2(0, 1);
        texture[ind_vertex + 2] = new Vector2(1, 1);
        texture[ind_vertex + 3] = new Vector2(1, 1);


        TheVertex[ind_vertex] = new Vector3(-0.4f, -0.4f, start_x - (taille_bois - 1) * division_segment);
        TheVertex[ind_vertex + 1] = new Vector3(-0.4f, 0.4f, start_x - (taille_bois - 1) * division_segment);
        TheVertex[ind_vertex + 2] = new Vector3(0.4f, -0.4f, start_x - (taille_bois - 1) * division_segment);
        TheVertex[ind_vertex + 3] = new Vector3(0.4f, 0.4f, start_x - (taille_bois - 1) * division_segment);

        ind_vertex += 4;





        // Vertices must be assigned before triangles, because Unity checks triangle indices
        // against the current vertex count.
        BoisBodyMesh.vertices = TheVertex;
        BoisBodyMesh.colors = TheColor;
        BoisBodyMesh.uv = texture;
        BoisBodyMesh.normals = normals;
        BoisBodyMesh.triangles = triangle;
        BoisBodyMesh.RecalculateBounds();



    }



    /// <summary>
    /// A mesh made with new Mesh() is not freed along with its GameObject, so it is destroyed here.
    /// </summary>
    void OnDestroy()
    {
        if (BoisBodyMesh != null)
        {
            DestroyImmediate(BoisBodyMesh);
            BoisBodyMesh = null;
        }
    }

    /// <summary>
    /// Frees the mesh and deactivates the object. The object stays intact, so a later Init builds a
    /// fresh mesh.
    /// </summary>
    public void Kill()
    {
        if (BoisBodyMesh != null)
        {
            DestroyImmediate(BoisBodyMesh);
            BoisBodyMesh = null;
        }

        gameObject.SetActive(false);
    }



    /// <summary>
    /// Position and destination both start at p, and Rot and RotOriginal both start at r. The phase
    /// is reset to 0 at the end.
    /// </summary>
    public void Init(Vector3 p, Quaternion r, int t, int ct)
    {
        Type = t;
        TheColorType = ct;
        Pos = p;
        PosDest = p;
        Rot = r;
        RotOriginal = r;
        RougeIncandescence = 0;

        ProcessBrule = false;
        OkDest = false;


        // Frees the mesh from an earlier Init so that reusing the object does not leak the old
        // one.
        if (BoisBodyMesh != null)
        {
            DestroyImmediate(BoisBodyMesh);
            BoisBodyMesh = null;
        }



        BuildBoisBody();


        // A color type outside 0 to 4 leaves the "Souffre" material unchanged, and TheBoisMat
        // keeps its previous value (null on the first Init).
        if (Type < 4)
        {
            GameObject g = GameController.GetChild(gameObject, "Souffre");

            if (TheColorType == 0)
            {
                g.renderer.material = GameController.GCO.SouffreRedMat;
                TheBoisMat = GameController.GCO.BoisMat;
            }


            if (TheColorType == 1)
            {
                g.renderer.material = GameController.GCO.SouffrePinkMat;
                TheBoisMat = GameController.GCO.BoisRedMat;
            }

            if (TheColorType == 2)
            {
                g.renderer.material = GameController.GCO.SouffreBlueMat;
                TheBoisMat = GameController.GCO.BoisYellowMat;
            }

            if (TheColorType == 3)
            {
                g.renderer.material = GameController.GCO.SouffreGreenMat;
                TheBoisMat = GameController.GCO.BoisVioletMat;
            }


            // Color types 2 and 4 share the same body material and differ only in the head
            // material.
            if (TheColorType == 4)
            {
                g.renderer.material = GameController.GCO.SouffreOrangeMat;
                TheBoisMat = GameController.GCO.BoisYellowMat;
            }





        }




        ThePhase = 0;

    }
    // Update is called once per frame
    void Update()
    {
        float dt = GameController.DeltaTimeFloat;

        float c = 0;

        // With c at 0, the lerp returns Pos unchanged.
        Pos = Vector3.Lerp(Pos, PosDest, c);


        Matrix4x4 mat;

        switch (ThePhase)
        {
            case 0:




                break;
        }





        // The matrix comes from the transform, not from Pos or Rot, so moving the GameObject is
        // what moves the drawn stick.
        mat = Matrix4x4.TRS(transform.position, transform.rotation, transform.localScale);


        // Graphics.DrawMesh draws for the current frame only, so this call must run in every
        // Update for the stick to stay visible. It draws on layer 0.
        Graphics.DrawMesh(BoisBodyMesh, mat, TheBoisMat, 0);


    }

}
