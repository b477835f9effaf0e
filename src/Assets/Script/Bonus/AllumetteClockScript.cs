/*
 * Drives one clock hand built as a match body. Awake builds the box-shaped wood mesh and picks
 * materials from TheColorType. Each Update turns the parent transform toward the angle of the
 * current system time and draws the mesh with Graphics.DrawMesh. HandType 0, 1 and 2 follow hours,
 * minutes and seconds; any other value leaves the hand still. The hand is hidden and not drawn
 * while paused, while the match-box manager is active, or while TitleScript.AfficheClock is false.
 */
using UnityEngine;

public class AllumetteClockScript : MonoBehaviour
{
	
	Vector3 Pos;
	Quaternion Rot;

	Mesh BoisBodyMesh;
	Color[] SegmentColor;
	int[] SegmentColorInt;
	Color[] TheColor;
	Vector3[] TheVertex;
	float[] AjoutX;
	public int NbSegment;
	float SizeSegment;
	/// <summary>
	/// Awake reads this, so it must be set on the object before it wakes.
	/// </summary>
	public int TheColorType;
	public int HandType;
	Material TheBoisMat;
	/// <summary>
	/// The parent is what turns, so the hand pivots about the parent's origin rather than its own.
	/// </summary>
	Transform Parent;

	Vector3 [] PosShadow = new Vector3[4];

	public int Type = 1; // 1=Normal 2=Big 3=Allumette 4=Bois
	bool Visible = true;
	/// <summary>
	/// OnEnable sets this, so the first frame after enabling snaps the hour and minute hands to
	/// their targets.
	/// </summary>
	public bool FirstTime = true;

	void Awake ()
	{
		BuildBoisBody();
		GameObject o = GameController.GetChild(gameObject,"Souffre");
		// The body uses BoisClock unless the colour type is 0, in which case it shares the red
		// Souffre material.
		TheBoisMat = GameController.GCO.BoisClock;
		if (TheColorType==0)
		{
			o.renderer.material = GameController.GCO.SouffreRedMat;
			TheBoisMat = GameController.GCO.SouffreRedMat;
		}
		if (TheColorType==1) o.renderer.material = GameController.GCO.SouffrePinkMat;
		if (TheColorType==2) o.renderer.material = GameController.GCO.SouffreBlueMat;
		if (TheColorType==3) o.renderer.material = GameController.GCO.SouffreGreenMat;
		if (TheColorType==4) o.renderer.material = GameController.GCO.SouffreOrangeMat;

		Parent = transform.parent;
		// Starting from the parent's rotation makes the first Lerp begin where the hand already
		// points.
		Rot = Parent.rotation;

	}

	/// <summary>
	/// Builds a square rod 0.8 wide from four flat-shaded strips and one end cap. Type 1 gives 5
	/// rings spaced 8/5 = 1.6 apart, running from z = 1.85 to -4.55.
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
		
		// Two vertices per ring on each of four strips plus 4 for the cap; for 5 rings that is 44
		// vertices and 102 indices.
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
			Color c = new Color(0,0,0,1f);
			SegmentColor[N] = c;
			SegmentColorInt[N]=10000;
			AjoutX[N] = Random.Range(0f,0.1f);
		}
		
		int Cpt = 0;
		int Cpt2=0;
		
		float Off = lon;
		Off *= 0.5f;
		Off -= 1.15f;
		
		for(int i=0;i<TotSeg;++i)
		{
			if (i<TotSeg-1)
			{
				// Triangles (0,1,2) and (2,1,3) join ring i to ring i+1; the last ring has no
				// successor, so it gets no quad.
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
			TheUv[Cpt+0] = new Vector2(0,((float)i)/((float)TotSeg));
			TheUv[Cpt+1] = new Vector2(1,((float)i)/((float)TotSeg));
			TheVertex[Cpt+0] = new Vector3(-0.4f,+0.4f,Off-(i*SizeSeg));
			TheVertex[Cpt+1] = new Vector3(+0.4f,+0.4f,Off-(i*SizeSeg));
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
		
		// The one cap closes the -z end.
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
		
		
		// Vertices go in before triangles so every index is in range when the triangles are set.
		BoisBodyMesh.vertices = TheVertex;
		BoisBodyMesh.colors = TheColor;
		BoisBodyMesh.uv = TheUv;
		BoisBodyMesh.normals = TheNormals;
		BoisBodyMesh.triangles = MyTriangles;
		BoisBodyMesh.RecalculateBounds();
	}

	/// <summary>
	/// A Mesh made with new is not freed with the GameObject, so it is destroyed explicitly.
	/// </summary>
	void OnDestroy() {
		if (BoisBodyMesh!=null) {
			DestroyImmediate(BoisBodyMesh);
			BoisBodyMesh = null;
		}
	}

	void OnEnable ()
	{
		FirstTime = true;
	}

	void Update ()
	{
		if (PauseScript.PauseStatus>0 || BoiteAllumetteManagerScript.Active || !TitleScript.AfficheClock)
		{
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

		float h = System.DateTime.Now.Hour;
		float m = System.DateTime.Now.Minute;
		float s = System.DateTime.Now.Second;
		float us = System.DateTime.Now.Millisecond;
		float DeltaTime = GameController.DeltaTimeFloat;
		if (FirstTime)
		{
			// A blend factor of 1 makes Lerp return the target outright.
			DeltaTime = 1;
			FirstTime = false;
		}
		if (HandType==0)
		{
			//  Heure
			if (h>=12) h-=12;
			// Counts quarter hours out of 48; at 3:30, h = 12 + 2 = 14, which gives 360*14/48 =
			// 105 degrees.
			h *= 4;
			h += m/15;
			Rot = Quaternion.Lerp(Rot,Quaternion.Euler(0,360.0f*h/48.0f,0),	DeltaTime);
			Parent.rotation = Rot;
		}
		if (HandType==1)
		{
			// Only whole minutes are used, so the minute hand moves in 6-degree steps.
			Rot = Quaternion.Lerp(Rot,Quaternion.Euler(0,360.0f*m/60.0f,0),	DeltaTime);
			Parent.rotation = Rot;
		}
		if (HandType==2)
		{
			// Milliseconds into the minute, cut to a multiple of 128: 12.345 s gives 12345, then
			// 12288, then about 73.7 degrees.
			int t = (int)((s*1000)+us);
			t >>= 7 ;		// 128 
			t <<= 7 ;
			// A fixed factor of 0.5 per frame, so this hand ignores DeltaTime and FirstTime and
			// closes half the gap each frame.
			Rot = Quaternion.Lerp(Rot,Quaternion.Euler(0,360.0f*t/60000.0f,0),	0.5f);
			Parent.rotation = Rot;
		}
		Matrix4x4 RotationMatrix = Matrix4x4.TRS(transform.position,transform.rotation,transform.localScale);
		// DrawMesh lasts only one frame, so it is called again every Update.
		Graphics.DrawMesh(BoisBodyMesh,RotationMatrix,TheBoisMat,0);
	}
}
