/*
 * Animates one procedurally built match. Init builds a square-section wooden body split into
 * segments, then Update runs a phase machine that slides the match to camera-relative points,
 * lights its flame child and lets it burn in place. Once StartTheFire or StartTheFireHint gets a
 * target from PlayFieldScript, Update carries the match there, lights the playfield, then flies it
 * off and deactivates it. ManageFeu burns segments by editing the shared vertex and colour arrays
 * and raising ProcessBrule; Update pushes those arrays to the mesh and draws it each frame with
 * Graphics.DrawMesh. Init must run before the first Update, because the mesh, arrays and wood
 * material come from it.
 */
using UnityEngine;

public class AllumetteStarterScript : MonoBehaviour {

	/// <summary>
	/// Four shadow quad corners, refilled in place by each DrawShadow call.
	/// </summary>
	Vector3[] PosShadow=new Vector3[4];

	/// <summary>
	/// Smoothed position written to the transform each frame; PosDest is the point Update eases it
	/// toward.
	/// </summary>
	Vector3 Pos;
	Vector3 PosDest;

	Quaternion Rot;
	/// <summary>
	/// Rotation given to Init; phase 3 blends back toward it when the match is 16 or more units
	/// from its target.
	/// </summary>
	Quaternion RotOriginal;

	/// <summary>
	/// Picks body length in BuildBoisBody and shadow length in DrawShadow: 2 and 3 give the longer
	/// sizes and any other value the short one. Values below 4 also enable the material choice in
	/// Init.
	/// </summary>
	public int Type=2;

	bool ProcessBrule=false;
	Mesh BoisBodyMesh;
	Color[] SegmentColor;
	/// <summary>
	/// Wood left per segment, from 10000 (intact) down to 0; times 0.0001 it becomes the segment
	/// colour alpha.
	/// </summary>
	int[] SegmentColorInt;
	Color[] TheColor;
	Vector3[] TheVertex;
	/// <summary>
	/// Random inward shrink per segment, from 0 to 0.1, applied gradually as the segment burns out.
	/// </summary>
	float[] AjoutX;

	public int NbSegment;
	float SizeSegment;
	/// <summary>
	/// Glow timer: reset to 1 while any vertex is still red, otherwise counted down by dt.
	/// </summary>
	float RougeIncandescence;

	int TheColorType;
	Material TheBoisMat;

	/// <summary>
	/// Builds a 0.8 by 0.8 bar along local z. For Type 2, dim 14 gives 8 segments over a width of
	/// 16, then dimSegment becomes 16/9≈1.78 and the count 9. The bar then spans z from 6.85 to
	/// about -7.37, with 76 vertices and 198 triangle indices.
	/// </summary>
	void BuildBoisBody()
	{
		BoisBodyMesh = new Mesh();
		BoisBodyMesh.Clear();
		int dim=6;
		if (Type==2) {
			dim=14;
		}
		if (Type==3) {
			dim=22;
		}
		float dimSegment=2.0f;

		int SegmentCount=(int)(dim/dimSegment)+1;
		float largeur=SegmentCount*dimSegment;
		dimSegment=(largeur)/(SegmentCount+1);
		SegmentCount++;

		SizeSegment=dimSegment;
		
		// ManageFeu relies on this layout: four strips (top, bottom, left, right) with two
		// vertices per row, strip k starting at k*SegmentCount*2, followed by four cap vertices at
		// SegmentCount*8.
		int NbVert=SegmentCount*8+4;
		int NbTriangle=(SegmentCount-1)*4*6+6;

		NbSegment=SegmentCount;

		int[] TheTriangle=new int[NbTriangle];
		TheVertex=new Vector3[NbVert];
				Vector3[] TheNormal=new Vector3[NbVert];
		TheColor=new Color[NbVert];
				Vector2[] TheUV=new Vector2[NbVert];

		SegmentColor=new Color[SegmentCount];
		SegmentColorInt=new int[SegmentCount];
		AjoutX=new float[SegmentCount];

		// Each segment starts black with alpha 1 and full wood, so a fresh mesh shows no burn.
		for (int i=0;i<SegmentCount;i++) {
			SegmentColor[i]=new Color(0,0,0,1);
			SegmentColorInt[i]=10000;
			AjoutX[i]=Random.Range(0.0f,0.1f);
		}

		int ii=0;
		int i3=0;
	
		// Row 0 sits at dim/2-0.15, and each later row lies dimSegment further toward -z.
		float apos=dim;
		apos*=0.5f;
		apos-=0.15f;

		for (int i=0;i<SegmentCount;i++) {
			if (i<SegmentCount-1) {
				// Two triangles join this row's pair to the next row's pair; the last row has no
				// successor, so each strip emits SegmentCount-1 quads.
				TheTriangle[i3]=ii;
				TheTriangle[i3+1]=ii+1;
				TheTriangle[i3+2]=ii+2;
				TheTriangle[i3+3]=ii+2;
				TheTriangle[i3+4]=ii+1;
				TheTriangle[i3+5]=ii+3;	
				i3+=6;
			}
			
			TheColor[ii]=SegmentColor[i];
			TheColor[ii+1]=SegmentColor[i];
			TheNormal[ii]=new Vector3(0,1,0);
			TheNormal[ii+1]=new Vector3(0,1,0);
			TheUV[ii]=new Vector2(0,((float)i/(float)(SegmentCount)));
			TheUV[ii+1]=new Vector2(1,((float)i/(float)(SegmentCount)));

			
			TheVertex[ii]=new Vector3(-0.4f,0.4f,((apos)-(i*dimSegment)));
			TheVertex[ii+1]=new Vector3(0.4f,0.4f,((apos)-(i*dimSegment)));
			
			ii+=2;
		}

		for (int i=0;i<SegmentCount;i++) {
			if (i<SegmentCount-1) {
				TheTriangle[i3]=ii;
				TheTriangle[i3+1]=ii+1;
				TheTriangle[i3+2]=ii+2;
				TheTriangle[i3+3]=ii+2;
				TheTriangle[i3+4]=ii+1;
				TheTriangle[i3+5]=ii+3;	
				i3+=6;
			}
			
			TheColor[ii]=SegmentColor[i];
			TheColor[ii+1]=SegmentColor[i];
			TheNormal[ii]=new Vector3(0,-1,0);
			TheNormal[ii+1]=new Vector3(0,-1,0);
			TheUV[ii]=new Vector2(0,((float)i/(float)(SegmentCount)));
			TheUV[ii+1]=new Vector2(1,((float)i/(float)(SegmentCount)));

			
			TheVertex[ii]=new Vector3(0.4f,-0.4f,((apos)-(i*dimSegment)));
			TheVertex[ii+1]=new Vector3(-0.4f,-0.4f,((apos)-(i*dimSegment)));
			
			ii+=2;
		}

		for (int i=0;i<SegmentCount;i++) {
			if (i<SegmentCount-1) {
				TheTriangle[i3]=ii;
				TheTriangle[i3+1]=ii+1;
				TheTriangle[i3+2]=ii+2;
				TheTriangle[i3+3]=ii+2;
				TheTriangle[i3+4]=ii+1;
				TheTriangle[i3+5]=ii+3;	
				i3+=6;
			}
			
			TheColor[ii]=SegmentColor[i];
			TheColor[ii+1]=SegmentColor[i];		
			TheNormal[ii]=new Vector3(-1,0,0);
			TheNormal[ii+1]=new Vector3(-1,0,0);
			TheUV[ii]=new Vector2(0,((float)i/(float)(SegmentCount)));
			TheUV[ii+1]=new Vector2(1,((float)i/(float)(SegmentCount)));

			
			TheVertex[ii]=new Vector3(-0.4f,-0.4f,(apos-(i*dimSegment)));
			TheVertex[ii+1]=new Vector3(-0.4f,0.4f,(apos-(i*dimSegment)));
			
			ii+=2;
		}

		for (int i=0;i<SegmentCount;i++) {		

			if (i<SegmentCount-1) {
				TheTriangle[i3]=ii;
				TheTriangle[i3+1]=ii+1;
				TheTriangle[i3+2]=ii+2;
				TheTriangle[i3+3]=ii+2;
				TheTriangle[i3+4]=ii+1;
				TheTriangle[i3+5]=ii+3;	
				i3+=6;
			}
			
			TheColor[ii]=SegmentColor[i];
			TheColor[ii+1]=SegmentColor[i];
			TheNormal[ii]=new Vector3(1,0,0);
			TheNormal[ii+1]=new Vector3(1,0,0);
			TheUV[ii]=new Vector2(0,((float)i/(float)(SegmentCount)));
			TheUV[ii+1]=new Vector2(1,((float)i/(float)(SegmentCount)));

			
			TheVertex[ii]=new Vector3(0.4f,0.4f,(apos-(i*dimSegment)));
			TheVertex[ii+1]=new Vector3(0.4f,-0.4f,(apos-(i*dimSegment)));
			
			ii+=2;
		}

		//le haut du cul

		TheTriangle[i3]=ii;
		TheTriangle[i3+1]=ii+1;
		TheTriangle[i3+2]=ii+2;
		TheTriangle[i3+3]=ii+2;
		TheTriangle[i3+4]=ii+1;
		TheTriangle[i3+5]=ii+3;	
		i3+=6;

		// The cap closes the last row facing -z and takes the last segment's colour, so ManageFeu
		// updates it together with that segment.
		TheColor[ii]=SegmentColor[SegmentCount-1];
		TheColor[ii+1]=SegmentColor[SegmentCount-1];
		TheColor[ii+2]=SegmentColor[SegmentCount-1];
		TheColor[ii+3]=SegmentColor[SegmentCount-1];
		TheNormal[ii]=new Vector3(0,0,-1);
		TheNormal[ii+1]=new Vector3(0,0,-1);
		TheNormal[ii+2]=new Vector3(0,0,-1);
		TheNormal[ii+3]=new Vector3(0,0,-1);
		TheUV[ii]=new Vector2(0,1);
		TheUV[ii+1]=new Vector2(0,1);
		TheUV[ii+2]=new Vector2(1,1);
		TheUV[ii+3]=new Vector2(1,1);
		
		TheVertex[ii]=new Vector3(-0.4f,-0.4f,(apos-((SegmentCount-1)*dimSegment)));
		TheVertex[ii+1]=new Vector3(-0.4f,0.4f,(apos-((SegmentCount-1)*dimSegment)));
		TheVertex[ii+2]=new Vector3(0.4f,-0.4f,(apos-((SegmentCount-1)*dimSegment)));
		TheVertex[ii+3]=new Vector3(0.4f,0.4f,(apos-((SegmentCount-1)*dimSegment)));
		
		ii+=4;



		BoisBodyMesh.vertices=TheVertex;
		BoisBodyMesh.colors=TheColor;
		BoisBodyMesh.uv=TheUV;
		BoisBodyMesh.normals=TheNormal;
		BoisBodyMesh.triangles=TheTriangle;
		BoisBodyMesh.RecalculateBounds();
	}

	void OnDestroy()
	{
		// A mesh made with new Mesh is not freed with the GameObject, so it is destroyed
		// explicitly here.
		if (BoisBodyMesh!=null) {
			DestroyImmediate(BoisBodyMesh);
			BoisBodyMesh=null;
		}
	}

	int ThePhase=0;// 0 arrive//1 frotte//2 feu ok //3 aller au feu  // 4 sortie

	bool OkDest=false;

	Vector3 PosToFire;
	int IndexObjFire;
	/// <summary>
	/// On success, records the target object index and position, switches to phase 3 and returns
	/// true; on failure the phase is left unchanged.
	/// </summary>
	public bool StartTheFire(int xf,int yf)
	{
		if(PlayFieldScript.StartTheFire(xf,yf,out IndexObjFire,out PosToFire))
		{
			ThePhase=3;
			GameController.PlayExtra3D(PosToFire,GameController.GCO.SOUND_start_flip,0.5f,1);
			// Rotating (0,0,-6.5) by 45° about x gives about (0,4.6,-4.6), which puts the hold
			// point 6.5 units back along the axis the match has at its final 45° tilt.
			PosToFire+=Quaternion.Euler(45,0,0)*new Vector3(0,0,-6.5f);
			return true;
		}
		return false;
	}

	
	/// <summary>
	/// Same as StartTheFire, except PlayFieldScript picks the target.
	/// </summary>
	public bool StartTheFireHint()
	{
		if(PlayFieldScript.StartTheFireHint(out IndexObjFire,out PosToFire))
		{
			ThePhase=3;
			GameController.PlayExtra3D(PosToFire,GameController.GCO.SOUND_start_flip,0.5f,1);
			PosToFire+=Quaternion.Euler(45,0,0)*new Vector3(0,0,-6.5f);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Hides the flame child before the match itself; once inactive, Update stops running and
	/// drawing the body.
	/// </summary>
	public void Kill()
	{
		GameObject TheFlame=GameController.GetChild(gameObject,"TheFame");
		TheFlame.SetActive(false);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Rebuilds the mesh on every call, so a changed Type takes effect. Restarts at phase 0 with
	/// the flame hidden.
	/// </summary>
	public void Init(Vector3 p,Quaternion r)
	{
		Pos=PosDest=p;
		Rot=RotOriginal=r;
		transform.position=Pos;
		transform.rotation=Rot;

		RougeIncandescence=0;

		ProcessBrule=false;

		OkDest=false;

		if (BoisBodyMesh!=null) {
			DestroyImmediate(BoisBodyMesh);
			BoisBodyMesh=null;
		}

		BuildBoisBody();

		if (Type<4) {
			GameObject SouffreMeche=GameController.GetChild(gameObject,"Souffre");
			// Each TheColorType from 0 to 4 pairs a sulfur material with a wood material; any
			// other value leaves TheBoisMat as it was.
			if (TheColorType==0) {
				SouffreMeche.renderer.material=GameController.GCO.SouffreRedMat;
				TheBoisMat=GameController.GCO.BoisMat;
			}
			if (TheColorType==1) {
				SouffreMeche.renderer.material=GameController.GCO.SouffrePinkMat;
				TheBoisMat=GameController.GCO.BoisYellowMat;
			}
			if (TheColorType==2) {
				SouffreMeche.renderer.material=GameController.GCO.SouffreBlueMat;
				TheBoisMat=GameController.GCO.BoisRedMat;
			}
			if (TheColorType==3) {
				SouffreMeche.renderer.material=GameController.GCO.SouffreGreenMat;
				TheBoisMat=GameController.GCO.BoisVioletMat;
			}
			if (TheColorType==4) {
				SouffreMeche.renderer.material=GameController.GCO.SouffreOrangeMat;
				TheBoisMat=GameController.GCO.BoisYellowMat;
			}
		}

		ThePhase=0;

		GameObject TheFlame=GameController.GetChild(gameObject,"TheFame");
		TheFlame.SetActive(false);

		GameController.PlayExtra3D(transform.position,GameController.GCO.SOUND_gratte,1,1);
	}

	/// <summary>
	/// Takes value from one segment, which must be in 0..NbSegment-1, and refreshes its colour and
	/// width in all four strips, plus the cap for the last segment. Returns true once the segment
	/// is at 0.
	/// </summary>
	public bool ManageFeu(int segment,int value) {
		bool OkDone=false;

		// Only a hit on an untouched segment 0 swaps the head to its burnt material.
		if (segment==0 && SegmentColorInt[segment]>=10000) {
			GameObject SouffreMeche=GameController.GetChild(gameObject,"Souffre");
			SouffreMeche.renderer.material=GameController.GCO.SoufreBrulerMat;
		}
		SegmentColorInt[segment]-=value;
		// At half wood or less, the segment reddens by 0.01 per call up to 0.6, and the glow timer
		// is rearmed.
		if (SegmentColorInt[segment]<=5000) {
			SegmentColor[segment].r+=0.01f;
			if (SegmentColor[segment].r>0.6f) {
				SegmentColor[segment].r=0.6f;
			}
			RougeIncandescence=1;
		}
		if (SegmentColorInt[segment]<=0) {
			SegmentColorInt[segment]=0;
			OkDone=true;
		}
		SegmentColor[segment].a=SegmentColorInt[segment]*0.0001f;

		int ii=segment*2;

		// Intact (alpha 1) gives no shrink and burnt (alpha 0) gives the full AjoutX; for example,
		// AjoutX 0.08 at alpha 0.5 moves each edge 0.04 inward.
		float ajoutx=Mathf.Lerp(AjoutX[segment],0,SegmentColor[segment].a);

		// Each pass handles one strip, with x signs matching that strip's vertex order so both
		// edges move toward the axis; ii then jumps NbSegment*2 to the same row in the next strip.
		for (int i=0;i<4;i++) {
			TheColor[ii]=SegmentColor[segment];
			TheColor[ii+1]=SegmentColor[segment];

			if (i==0) {
				TheVertex[ii].x=-0.4f+ajoutx;
				TheVertex[ii+1].x=0.4f-ajoutx;
			}
			if (i==1) {
				TheVertex[ii].x=0.4f-ajoutx;
				TheVertex[ii+1].x=-0.4f+ajoutx;
			}
			if (i==2) {
				TheVertex[ii].x=-0.4f+ajoutx;
				TheVertex[ii+1].x=-0.4f+ajoutx;
			}
			if (i==3) {
				TheVertex[ii].x=0.4f-ajoutx;
				TheVertex[ii+1].x=0.4f-ajoutx;
			}
			ii+=NbSegment*2;
		}
		
		if (segment==NbSegment-1) {
			ii=NbSegment*2*4;

			TheColor[ii]=SegmentColor[segment];
			TheColor[ii+1]=SegmentColor[segment];
			TheColor[ii+2]=SegmentColor[segment];
			TheColor[ii+3]=SegmentColor[segment];

			TheVertex[ii].x=-0.4f+ajoutx;
			TheVertex[ii+1].x=-0.4f+ajoutx;
			TheVertex[ii+2].x=0.4f-ajoutx;
			TheVertex[ii+3].x=0.4f-ajoutx;
			
		}

		ProcessBrule=true;

		return OkDone;
	}

	/// <summary>
	/// Queues a flat quad 1.4 wide and 8, 16 or 24 long at half the match height, widening and
	/// fading as the match rises. For example, Pos.y 5 gives scale 1.3 and alpha 55, with alpha
	/// clamped to 0..80.
	/// </summary>
	void DrawShadow() {
		Quaternion rotShadow=transform.rotation;
		Vector3 scaleShadow=Vector3.zero;
		byte ColorAlpha=127;
		float lenght=4;
		if (Type==2) {
			lenght=8;
		}
		if (Type==3) {
			lenght=12;
		}
		PosShadow[0]=Pos+rotShadow*new Vector3(-0.7f,0,lenght);
		PosShadow[1]=Pos+rotShadow*new Vector3(0.7f,0,lenght);
		PosShadow[2]=Pos+rotShadow*new Vector3(0.7f,0,-lenght);
		PosShadow[3]=Pos+rotShadow*new Vector3(-0.7f,0,-lenght);
		PosShadow[0].y*=0.5f;
		PosShadow[1].y*=0.5f;
		PosShadow[2].y*=0.5f;
		PosShadow[3].y*=0.5f;
		float scx=0.3f+Pos.y*0.2f;
		scaleShadow.x=scx;
		scaleShadow.z=-scx;
		int alphashadow=(int)(80-Pos.y*5);
		if (alphashadow<0) {
			alphashadow=0;
		}
		if (alphashadow>80) {
			alphashadow=80;
		}
		ColorAlpha=(byte)alphashadow;
		SpriteRenderer TheSR=GameScript.SpriteEffect;
		TheSR.SetRenderingParametersIndex(0);
		TheSR.Insert3DSpriteShadow(PosShadow,scaleShadow,0,ColorAlpha);
	}

	/// <summary>
	/// Adds the camera's horizontal offset so a target stays fixed relative to the camera; a camera
	/// at (3,10,4) turns (13,5,-24) into (16,5,-20).
	/// </summary>
	Vector3 CompensateCamPos(Vector3 pointlightpos)
	{
		Vector3 ecart=GameScript.TheCamPos;
		ecart.y=0;
		return (pointlightpos+ecart);
	}

	void Update () {

		float dt=GameController.DeltaTimeFloat;

		float TheLerp=0;
		switch(ThePhase)
		{
		case 0:
			PosDest=CompensateCamPos(new Vector3(13,5,-24));
			TheLerp=dt*8;

			// Within 1 unit the match lights: the flame child is shown and segment 0 burns out at
			// once.
			if ((PosDest-Pos).magnitude<1) {
				ThePhase++;
				GameObject TheFlame=GameController.GetChild(gameObject,"TheFame");
				TheFlame.SetActive(true);
				TheFlameStarterScript TheFlameScript=TheFlame.GetComponent<TheFlameStarterScript>();
				TheFlameScript.Init(2);
				ManageFeu(0,10000);
				}
			break;
		
		case 1:
			PosDest=CompensateCamPos(new Vector3(5,5,-25));
			TheLerp=dt*8;
			
			if ((PosDest-Pos).magnitude<1) {
				ThePhase++;
				// Reaching the resting point clears GameGameScript's busy flag.
				GameGameScript.AllumetteStarterBusy=false;
			}
			break;

		case 2:
			// TheLerp stays 0, so the match holds still while segment 1 loses 5000 per second. The
			// int cast drops fractions, so dt 0.016 removes 80.
			ManageFeu(1,(int)(5000*dt));
			break;
			
		case 3:
			PosDest=PosToFire;
			TheLerp=dt*4;
			
		{
			// Tilt follows the distance a, capped at 16. From 16 to 8 it goes from RotOriginal to
			// -45° about x, and from 8 to 0 it goes from -45° to +45°; a=12 is halfway between
			// -45° and RotOriginal.
			float a=(PosDest-Pos).magnitude;
			if (a>16) {
				a=16;
			}
			if (a>8) {
				a-=8;
				a/=8;
				Rot=Quaternion.Lerp(Quaternion.Euler(-45,0,0),RotOriginal,a);
			}
			else {
				a/=8;
				Rot=Quaternion.Lerp(Quaternion.Euler(45,0,0),Quaternion.Euler(-45,0,0),a);
			}
		}

			if ((PosDest-Pos).magnitude<1) {
				ThePhase++;
				// On arrival, the playfield fire starts at the recorded object, segments 1 and 2
				// burn out at once, and the flame is hidden.
				PlayFieldScript.DemarreFeu(0,0,0,1,IndexObjFire);
				GameGameScript.AllumetteStarterStartedFire=true;

				ManageFeu(1,10000);
				ManageFeu(2,10000);

				GameController.PlayExtra3D(Pos,GameController.GCO.SOUND_allume,1,1);
				GameObject TheFlame=GameController.GetChild(gameObject,"TheFame");
				TheFlame.SetActive(false);
			}
			break;
			
		case 4:
			
			PosDest=CompensateCamPos(new Vector3(10,5,-50));
			TheLerp=dt*2;
			// Leaves with a slower ease while the rotation settles to identity.
			Rot=Quaternion.Lerp(Rot,Quaternion.identity,dt*4);

			if ((PosDest-Pos).magnitude<1) {
				gameObject.SetActive(false);
			}

			break;
		}
		// Vector3.Lerp clamps its factor, so each frame covers a fraction of the gap; a factor of
		// 0 leaves Pos unchanged.
		Pos=Vector3.Lerp(Pos,PosDest,TheLerp);
		transform.position=Pos;			
		transform.rotation=Rot;			
		
		if (AllumetteScript.ChallengeMode<0) {
			DrawShadow();
		}

		// Red fades by 0.0025 per frame on each vertex, and any vertex still red resets the timer
		// to 1. Once all red is gone, the timer runs down by dt.
		if (ProcessBrule || RougeIncandescence>0.0f) {

			if (RougeIncandescence>0.0f) {
				RougeIncandescence-=dt;
				if (RougeIncandescence<0.0f) {
					RougeIncandescence=0.0f;
				}
				for (int i=0;i<TheColor.Length;i++) {
					if (TheColor[i].r>0.0f) {
						TheColor[i].r-=0.0025f;
						RougeIncandescence=1.0f;
						if (TheColor[i].r<0) {
							TheColor[i].r=0;
						}
					}
				}
			}

				// The arrays are uploaded only after a burn this frame or while the glow is
				// cooling.
				BoisBodyMesh.vertices=TheVertex;
				BoisBodyMesh.colors=TheColor;
			ProcessBrule=false;
		}

		// The body is drawn directly each frame on layer 0 with the wood material chosen in Init.
		Graphics.DrawMesh(BoisBodyMesh, transform.position, transform.rotation, TheBoisMat, 0);
	}
}
