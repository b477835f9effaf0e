/*
 * Animates one collectible match: Init places it, builds its box-shaped wood mesh and picks its
 * materials, and each Update moves it, draws its shadow and draws the mesh through
 * Graphics.DrawMesh rather than a MeshRenderer. Motion runs in two phases held in ThePhase. First
 * comes a ballistic flight that slows near the camera zoom point. Then a slide toward z = 60
 * credits a red match and deactivates the object once it passes z = 30. While paused, or while the
 * match-box manager is active, Update hides the child named Souffre and draws nothing. Init must
 * run before the first Update, because the mesh and material come from it.
 */
using UnityEngine;

public class AllumetteBonusScript : MonoBehaviour
{
	
	Vector3 Pos;
	Quaternion Rot;
	bool ProcessBrule;

	Mesh BoisBodyMesh;
	Color[] SegmentColor;
	int[] SegmentColorInt;
	Color[] TheColor;
	Vector3[] TheVertex;
	float[] AjoutX;
	/// <summary>
	/// Number of rings in the current mesh: 5 for Type 1 or 4, 9 for Type 2.
	/// </summary>
	public int NbSegment;
	float SizeSegment;
	float RougeIncandescence;
	int TheColorType;
	Material TheBoisMat;
	Vector3 Deplacement;
	/// <summary>
	/// 0 while flying, 1 while sliding away; Init resets it to 0.
	/// </summary>
	int ThePhase;
	Vector3 PosToFire;
	int IndexObjFire;
	/// <summary>
	/// Starts at 0 and grows by 4 per second in phase 0, so it also times the ejector blend in
	/// Update.
	/// </summary>
	float Gravity;
	float RotSpeed;
	/// <summary>
	/// Corner buffer reused every frame; only the Type &lt; 4 branch of DrawShadow writes it.
	/// </summary>
	Vector3 [] PosShadow = new Vector3[4];
	bool Visible = true;

	/// <summary>
	/// Start point of the ejector blend; it drifts by DirectionCoffre in phase 0.
	/// </summary>
	Vector3 PosCoffre;
	Vector3 DirectionCoffre;
	bool UseEjector;

	public int Type = 1; // 1=Normal 2=Big 3=Allumette 4=Bois

	/// <summary>
	/// Builds a square rod 0.8 wide along local z from four separate side strips plus one end cap,
	/// so each face keeps its own flat normals. For Type 1, lon 6 gives TotSeg (int)(6/2)+1 = 4, a
	/// total of 8, spacing 8/5 = 1.6 and then 5 rings, which makes 44 vertices and 102 triangle
	/// indices. Type 4 takes the Type 1 size.
	/// </summary>
	void BuildBoisBody ()
	{
		BoisBodyMesh = new Mesh();
		BoisBodyMesh.Clear();

		int lon = 6;
		if (Type==2) lon = 14;
		if (Type==3) lon = 22;

		float SizeSeg = 2.0f;
		int TotSeg = ((int)(lon/SizeSeg))+1;
		float TotLon = (TotSeg*SizeSeg);
		SizeSeg = TotLon/(TotSeg+1);
		TotSeg++;
		SizeSegment = SizeSeg;

		// Each of the four strips has two vertices per ring, plus the 4 cap vertices; each strip
		// has TotSeg-1 quads of 6 indices, plus 6 for the cap.
		int MaxVertex = ((TotSeg*2)*4)+(4*1);
		int MaxTriangles = (((TotSeg-1)*6)*4)+(6*1);

		NbSegment = TotSeg;

		int[] MyTriangles = new int[MaxTriangles];
		TheVertex = new Vector3[MaxVertex];
		Vector3[] TheNormals = new Vector3[MaxVertex];
		TheColor = new Color[MaxVertex];
		Vector2[] TheUv = new Vector2[MaxVertex];

		SegmentColor = new Color[TotSeg];
		SegmentColorInt = new int[TotSeg];
		AjoutX = new float[TotSeg];
		int N;
		for(N=0;N<TotSeg;++N)
		{
			// Every vertex colour is opaque black.
			Color c = new Color(0,0,0,1f);
			SegmentColor[N] = c;
			SegmentColorInt[N]=10000;
			AjoutX[N] = Random.Range(0f,0.1f);
		}

		int Cpt = 0;
		int Cpt2=0;

		// z of the first ring; for Type 1 the rings run from 1.85 down to 1.85 - 4*1.6 = -4.55.
		float Off = lon;
		Off *= 0.5f;
		Off -= 1.15f;

		for(int i=0;i<TotSeg;++i)
		{
			if (i<TotSeg-1)
			{
				// Joins the pair at ring i to the pair at ring i+1 as triangles (0,1,2) and
				// (2,1,3); the last ring has no successor, so it gets no quad.
				MyTriangles[Cpt2+0] = Cpt+0;
				MyTriangles[Cpt2+1] = Cpt+1;
				MyTriangles[Cpt2+2] = Cpt+2;
				MyTriangles[Cpt2+3] = Cpt+2;
				MyTriangles[Cpt2+4] = Cpt+1;
				MyTriangles[Cpt2+5] = Cpt+3;
				Cpt2 += 6;
			}
			TheColor[Cpt+0] = SegmentColor[i];
			TheColor[Cpt+1] = SegmentColor[i];
			TheNormals[Cpt+0] = new Vector3(0,1,0);
			TheNormals[Cpt+1] = new Vector3(0,1,0);
			// v is i/TotSeg, so a strip reaches only (TotSeg-1)/TotSeg, 0.8 for five rings; the
			// cap uses v = 1.
			TheUv[Cpt+0] = new Vector2(0,((float)i)/((float)TotSeg));
			TheUv[Cpt+1] = new Vector2(1,((float)i)/((float)TotSeg));
			TheVertex[Cpt+0] = new Vector3(-0.4f,+0.4f,Off-(i*SizeSeg));
			TheVertex[Cpt+1] = new Vector3(+0.4f,+0.4f,Off-(i*SizeSeg));
			Cpt += 2;
		}

		// Lists +x before -x, the reverse of the top strip, so the same index pattern winds the
		// other way.
		for(int i=0;i<TotSeg;++i)
		{
			if (i<TotSeg-1)
			{
				MyTriangles[Cpt2+0] = Cpt+0;
				MyTriangles[Cpt2+1] = Cpt+1;
				MyTriangles[Cpt2+2] = Cpt+2;
				MyTriangles[Cpt2+3] = Cpt+2;
				MyTriangles[Cpt2+4] = Cpt+1;
				MyTriangles[Cpt2+5] = Cpt+3;
				Cpt2 += 6;
			}
			TheColor[Cpt+0] = SegmentColor[i];
			TheColor[Cpt+1] = SegmentColor[i];
			TheNormals[Cpt+0] = new Vector3(0,-1,0);
			TheNormals[Cpt+1] = new Vector3(0,-1,0);
			TheUv[Cpt+0] = new Vector2(0,((float)i)/((float)TotSeg));
			TheUv[Cpt+1] = new Vector2(1,((float)i)/((float)TotSeg));
			TheVertex[Cpt+0] = new Vector3(+0.4f,-0.4f,Off-(i*SizeSeg));
			TheVertex[Cpt+1] = new Vector3(-0.4f,-0.4f,Off-(i*SizeSeg));
			Cpt += 2;
		}

		for(int i=0;i<TotSeg;++i)
		{
			if (i<TotSeg-1)
			{
				MyTriangles[Cpt2+0] = Cpt+0;
				MyTriangles[Cpt2+1] = Cpt+1;
				MyTriangles[Cpt2+2] = Cpt+2;
				MyTriangles[Cpt2+3] = Cpt+2;
				MyTriangles[Cpt2+4] = Cpt+1;
				MyTriangles[Cpt2+5] = Cpt+3;
				Cpt2 += 6;
			}
			TheColor[Cpt+0] = SegmentColor[i];
			TheColor[Cpt+1] = SegmentColor[i];
			TheNormals[Cpt+0] = new Vector3(-1,0,0);
			TheNormals[Cpt+1] = new Vector3(-1,0,0);
			TheUv[Cpt+0] = new Vector2(0,((float)i)/((float)TotSeg));
			TheUv[Cpt+1] = new Vector2(1,((float)i)/((float)TotSeg));
			TheVertex[Cpt+0] = new Vector3(-0.4f,-0.4f,Off-(i*SizeSeg));
			TheVertex[Cpt+1] = new Vector3(-0.4f,+0.4f,Off-(i*SizeSeg));
			Cpt += 2;
		}

		for(int i=0;i<TotSeg;++i)
		{
			if (i<TotSeg-1)
			{
				MyTriangles[Cpt2+0] = Cpt+0;
				MyTriangles[Cpt2+1] = Cpt+1;
				MyTriangles[Cpt2+2] = Cpt+2;
				MyTriangles[Cpt2+3] = Cpt+2;
				MyTriangles[Cpt2+4] = Cpt+1;
				MyTriangles[Cpt2+5] = Cpt+3;
				Cpt2 += 6;
			}
			TheColor[Cpt+0] = SegmentColor[i];
			TheColor[Cpt+1] = SegmentColor[i];
			TheNormals[Cpt+0] = new Vector3(+1,0,0);
			TheNormals[Cpt+1] = new Vector3(+1,0,0);
			TheUv[Cpt+0] = new Vector2(0,((float)i)/((float)TotSeg));
			TheUv[Cpt+1] = new Vector2(1,((float)i)/((float)TotSeg));
			TheVertex[Cpt+0] = new Vector3(0.4f,+0.4f,Off-(i*SizeSeg));
			TheVertex[Cpt+1] = new Vector3(0.4f,-0.4f,Off-(i*SizeSeg));
			Cpt += 2;
		}

		// The one cap closes the last ring at the -z end; the +z end of this mesh stays open.
		MyTriangles[Cpt2+0] = Cpt+0;
		MyTriangles[Cpt2+1] = Cpt+1;
		MyTriangles[Cpt2+2] = Cpt+2;
		MyTriangles[Cpt2+3] = Cpt+2;
		MyTriangles[Cpt2+4] = Cpt+1;
		MyTriangles[Cpt2+5] = Cpt+3;
		Cpt2 += 6;
		TheColor[Cpt+0] = SegmentColor[TotSeg-1];
		TheColor[Cpt+1] = SegmentColor[TotSeg-1];
		TheColor[Cpt+2] = SegmentColor[TotSeg-1];
		TheColor[Cpt+3] = SegmentColor[TotSeg-1];
		TheNormals[Cpt+0] = new Vector3(0,0,-1);
		TheNormals[Cpt+1] = new Vector3(0,0,-1);
		TheNormals[Cpt+3] = new Vector3(0,0,-1);
		TheNormals[Cpt+2] = new Vector3(0,0,-1);
		TheUv[Cpt+0] = new Vector2(0,1);
		TheUv[Cpt+1] = new Vector2(0,1);
		TheUv[Cpt+2] = new Vector2(1,1);
		TheUv[Cpt+3] = new Vector2(1,1);
		TheVertex[Cpt+0] = new Vector3( -0.4f,-0.4f, Off-((TotSeg-1)*SizeSeg));
		TheVertex[Cpt+1] = new Vector3( -0.4f,+0.4f, Off-((TotSeg-1)*SizeSeg));
		TheVertex[Cpt+2] = new Vector3( +0.4f,-0.4f, Off-((TotSeg-1)*SizeSeg));
		TheVertex[Cpt+3] = new Vector3( +0.4f,+0.4f, Off-((TotSeg-1)*SizeSeg));
		Cpt += 4;


		// Vertices go in before triangles, because Unity rejects indices beyond the current vertex
		// count.
		BoisBodyMesh.vertices = TheVertex;
		BoisBodyMesh.colors = TheColor;
		BoisBodyMesh.uv = TheUv;
		BoisBodyMesh.normals = TheNormals;
		BoisBodyMesh.triangles = MyTriangles;
		BoisBodyMesh.RecalculateBounds();
	}

	/// <summary>
	/// A Mesh made with new is not released along with the GameObject, so it is destroyed here and
	/// in Kill.
	/// </summary>
	void OnDestroy() {
		if (BoisBodyMesh!=null) {
			DestroyImmediate(BoisBodyMesh);
			BoisBodyMesh = null;
		}
	}
	/// <summary>
	/// Deactivates rather than destroys, so a later Init can rebuild a mesh on the same object.
	/// </summary>
	public void Kill()
	{
		if (BoisBodyMesh!=null)
		{
			DestroyImmediate(BoisBodyMesh);
			BoisBodyMesh = null;
		}
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Resets every per-flight field, so it can run again on a reused object. mov is the starting
	/// velocity; poscoffre and directioncoffre set the moving start point of the ejector blend.
	/// </summary>
	public void Init(Vector3 p,Quaternion r,int t,int ct,Vector3 mov,Vector3 poscoffre,Vector3 directioncoffre,bool useejector)
	{
		Type = t;
		TheColorType = ct;
		transform.position = Pos = p;
		transform.rotation = Rot = r;
		PosCoffre = poscoffre;
		DirectionCoffre = directioncoffre;
		UseEjector = useejector;


		RougeIncandescence = 0.0f;
		ProcessBrule = false;

		// The old mesh is freed before rebuilding, since a new Type can change its length.
		if (BoisBodyMesh!=null)
		{
			DestroyImmediate(BoisBodyMesh);
			BoisBodyMesh = null;
		}
		BuildBoisBody();
		// For Type 4, or a colour type outside 0..4, the Souffre material and TheBoisMat stay as
		// they were.
		if (Type<4)
		{
			GameObject o = GameController.GetChild(gameObject,"Souffre");
			if (TheColorType==0)
			{
				o.renderer.material = GameController.GCO.SouffreRedMat;
				TheBoisMat = GameController.GCO.BoisMat;
			}
			if (TheColorType==1)
			{
				o.renderer.material = GameController.GCO.SouffrePinkMat;
				TheBoisMat = GameController.GCO.BoisRedMat;
			}
			if (TheColorType==2)
			{
				o.renderer.material = GameController.GCO.SouffreBlueMat;
				TheBoisMat = GameController.GCO.BoisYellowMat;
			}
			if (TheColorType==3)
			{
				o.renderer.material = GameController.GCO.SouffreGreenMat;
				TheBoisMat = GameController.GCO.BoisVioletMat;
			}
			if (TheColorType==4)
			{
				o.renderer.material = GameController.GCO.SouffreOrangeMat;
				TheBoisMat = GameController.GCO.BoisYellowMat;
			}
		}

		Deplacement = mov;
		ThePhase = 0;

		Visible = true;

		Gravity = 0;
		// Spin in degrees per second, later scaled by Mu*2.
		RotSpeed = Random.Range(-140f,140f);
	}


	void DrawShadow()
	{
		Quaternion rotation2 = transform.rotation;
		Vector3 ScaleLocal = Vector3.zero;
		byte Alpha= 127;
		if (Type<4)
		{
			float Dx = 4;
			if (Type==2) Dx = 8;
			if (Type==3) Dx = 12;
			// Quad 1.4 wide and 2*Dx long, turned by the body's last rotation around Pos.
			PosShadow[0] = Pos+rotation2*new Vector3(-0.7f,0,+Dx);
			PosShadow[1] = Pos+rotation2*new Vector3(+0.7f,0,+Dx);
			PosShadow[2] = Pos+rotation2*new Vector3(+0.7f,0,-Dx);
			PosShadow[3] = Pos+rotation2*new Vector3(-0.7f,0,-Dx);
			PosShadow[0].y = PosShadow[0].y*0.5f;
			PosShadow[1].y = PosShadow[1].y*0.5f;
			PosShadow[2].y = PosShadow[2].y*0.5f;
			PosShadow[3].y = PosShadow[3].y*0.5f;
			// At y = 2, Gr = 0.7 and alpha = 80 - 10 = 70; at y = 16 or above, alpha clamps to 0.
			float Gr = 0.3f+Pos.y*0.2f;
			ScaleLocal.x = Gr;
			ScaleLocal.z = -Gr;
			int a = (int)(80-(Pos.y*5.0f));
			if (a<0) a = 0;
			if (a>80) a = 80;
			Alpha = (byte)a;
			
		}
		// Type 4 skips the block above, so it inserts with zero scale, alpha 127 and whatever
		// corners PosShadow last held.
		SpriteRenderer s = GameScript.SpriteEffect;
		s.SetRenderingParametersIndex(0);
		s.Insert3DSpriteShadow(PosShadow,ScaleLocal,0,Alpha);	
	}

	void Update ()
	{
		if (PauseScript.PauseStatus>0 || BoiteAllumetteManagerScript.Active)
		{
			// The Visible flag makes the renderer toggle and child lookup happen once per change
			// rather than every frame.
			if (Visible)
			{
				GameObject o = GameController.GetChild(gameObject,"Souffre");
				o.renderer.enabled = false;
				Visible = false;
			}
			return;
		}
		else
		{
			if (!Visible)
			{
				GameObject o = GameController.GetChild(gameObject,"Souffre");
				o.renderer.enabled = true;
				Visible = true;
			}
		}

		float DeltaTime = GameController.DeltaTimeFloat;
		PlayFieldScript.TimeOut = 1f;

		// Runs before Pos moves this frame, so the shadow trails the body by one frame.
		DrawShadow();

		float Mu;
		switch(ThePhase)
		{
		case 0:
		// Distance to the zoom point divided by 40, clamped to 0..1; at distance 20, Mu = 0.5, so
		// all motion runs at half speed.
		Mu = ((Pos-GameGameScript.TheCamMaxZoomPos).magnitude)/20.0f/2.0f;
		if (Mu>1) Mu = 1;
		if (Mu<0) Mu=0;
		Pos += Deplacement*DeltaTime*Mu;
		PosCoffre += DirectionCoffre*DeltaTime*Mu;
		Rot *= Quaternion.Euler(0,RotSpeed*DeltaTime*Mu*2,0);
		// The +0.1 keeps the fall going even at Mu = 0, so the match cannot hang forever beside
		// the zoom point.
		Deplacement.y -= (DeltaTime*Gravity)*(Mu+0.1f);
		DirectionCoffre.y -= (DeltaTime*Gravity)*(Mu+0.1f);
		// Once falling, the match drops straight down.
		if (Deplacement.y<0) Deplacement.x=Deplacement.z=0;
		Gravity += DeltaTime*4;
		// Lands on y = 2 and starts the slide; Gravity is reset to 0 here.
		if (Deplacement.y<0 && Pos.y<2)
		{
			Pos.y = 2;
			ThePhase = 1;
			Gravity = 0;
			GameController.PlayExtra3D(Pos,GameController.GCO.SOUND_fouit,0.5f,1.2f);
		}
			break;
		case 1:
			// Eases z toward 60 at a rate of 2 per second; from z = 0 the gap halves about every
			// 0.35 s.
			Pos = Vector3.Lerp(Pos,new Vector3(Pos.x,Pos.y,60), DeltaTime*2);
			Rot = Quaternion.Lerp(Rot,Quaternion.identity, DeltaTime*8);
			// -10+40 is z = 30, short of the target 60, so the slide ends while the match is still
			// moving.
			if (Pos.z>-10+40)
			{
				GameController.DataOption.TotalAllumetteRed++;
				GameGameScript.AfficheMyStockCpt=1;
				GameController.PlayExtra2D(GameController.GCO.SOUND_ok,0.25f,1.2f);
				gameObject.SetActive(false);
				return;
			}
			break;
		}

		// During the first 0.5 s of flight, Gravity*0.5 goes from 0 to 1, so the drawn position
		// moves from PosCoffre to Pos; at Gravity 1 it is halfway.
		if (ThePhase==0 && Gravity<2.0f && UseEjector)
		{
			transform.position = Vector3.Lerp(PosCoffre,Pos,Gravity*0.5f);
		}
		else
		{
			transform.position = Pos;
		}
		transform.rotation = Rot;
		Matrix4x4 RotationMatrix = Matrix4x4.TRS(transform.position,transform.rotation,transform.localScale);
		// DrawMesh lasts only one frame, so it must be called again every Update.
		Graphics.DrawMesh(BoisBodyMesh,RotationMatrix,TheBoisMat,0);
	}
}
