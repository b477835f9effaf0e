/*
 * Drives one playfield piece whose kind is chosen by the integer Type: types below 4 are segmented
 * sticks drawn from a procedurally built mesh, and types 4 to 8 are four-segment fuses that each
 * set off an animated event (a rocket flight, a Coffre launch, a ferris wheel, a spinning wheel, a
 * train loop). Awake caches children and builds the segment arrays, and Init must then be called
 * for each placement to reset state and lift the piece by a height that Update lets it fall back
 * from. Outside code burns the piece one segment at a time through ManageFeu, which lowers a
 * per-segment counter from 10000 and edits vertex colours and positions. Update uploads those
 * edits, and for fuse types it starts the event the first time segment 1 or 2 drops below 10000.
 * Static flags, the shared circus-music counter and the score fields of GameController.DataOption
 * are shared with every other instance and script.
 */
using UnityEngine;

/// <summary>
/// One component serves every piece kind; most fields are only meaningful for one Type, and several
/// (SpeedFusee, DelayTakeOff, DirectionCoffre) are reused with a different meaning by each event
/// type.
/// </summary>
public class AllumetteScript : MonoBehaviour {



	/// <summary>
	/// Current animated position. Init lifts it above PosOriginal, the drop and flip code move its
	/// y, and DrawShadow builds the shadow quad around it.
	/// </summary>
	Vector3 Pos;
	/// <summary>
	/// Resting position, read once in Awake before any Init lift. Landing tests, flips and
	/// GetPosFeuSegment all measure against it.
	/// </summary>
	Vector3 PosOriginal;
	/// <summary>
	/// False from Init until the piece lands. While true, Update draws and returns before the drop
	/// code.
	/// </summary>
	bool InPlace=true;
	public bool CanBeFlipped;
	public bool IsFlipping;

	/// <summary>
	/// Built only for Type below 4; fuse types keep it null, and OnDestroy destroys it because a
	/// mesh created with new Mesh is not freed with the GameObject.
	/// </summary>
	Mesh BoisBodyMesh;
	/// <summary>
	/// Set from outside, not in this code: 2 gives a 14-unit stick, 3 a 22-unit stick, other values
	/// below 4 a 6-unit stick; 4 to 8 select the fuse events handled in Update.
	/// </summary>
	public int Type;

	/// <summary>
	/// Per-segment colour written into TheColor. ManageFeu raises its red up to 0.6 and sets its
	/// alpha to SegmentColorInt times 0.0001, so 10000 gives alpha 1.
	/// </summary>
	Color[] SegmentColor;
	/// <summary>
	/// Per-segment burn counter starting at 10000. A value of 10000 or more means untouched, which
	/// IsSouffre and the event triggers rely on; ManageFeu clamps it at 0.
	/// </summary>
	int[] SegmentColorInt;

	/// <summary>
	/// Vertex colour and position arrays kept after the mesh is built so ManageFeu can edit them in
	/// place and Update can re-upload them.
	/// </summary>
	Color[] TheColor;
	Vector3[] TheVertex;

	/// <summary>
	/// Random inward x offset per segment, 0 to 0.2, that a segment shrinks to as its counter
	/// falls.
	/// </summary>
	float[] AjoutX;

	/// <summary>
	/// Per-segment flag that SegmentSetBurn clears; clearing it the first time also bumps
	/// PlayFieldScript.NbSegmentBurned.
	/// </summary>
	bool[] CanBurn;

	/// <summary>
	/// Vertical speed of a flip. FlipMe sets 22 and the flip loop in Update subtracts gravity from
	/// it.
	/// </summary>
	float FlipGravity;
	Quaternion QFlip;
	/// <summary>
	/// Inverse of the random z tilt Init gives a stick, so the shadow quad stays aligned with the
	/// untilted piece.
	/// </summary>
	Quaternion ShadowRotateOffset;

	public int NbSegment;
	float SizeSegment;
	/// <summary>
	/// Set by ManageFeu when stick vertices change; Update then uploads the arrays to the mesh and
	/// clears it.
	/// </summary>
	bool ProcessBrule;

	/// <summary>
	/// Glow timer. Update keeps forcing it back to 1 while any vertex still has red, so the fade
	/// runs until every vertex colour is back to zero red.
	/// </summary>
	float RougeIncandescence;


	public int TheColorType;


	int TheColonne;
	int TheLigne;

	/// <summary>
	/// Four corners of the shadow quad, rebuilt each frame by DrawShadow.
	/// </summary>
	Vector3[] PosShadow=new Vector3[4];

	Material TheBoisMat;

	/// <summary>
	/// HasExploded marks that the event was triggered; Finished marks that its animation is over.
	/// Most event code runs only while HasExploded is true and Finished is false.
	/// </summary>
	bool HasExploded;
	bool Finished;

	/// <summary>
	/// General timer reused by each event: rocket flight time, Coffre flight time, ferris light
	/// blink period, wheel spin time.
	/// </summary>
	float DelayTakeOff;
	/// <summary>
	/// Seconds left before the ferris wheel stops the circus music; set to 7 when that event
	/// starts.
	/// </summary>
	float FerryWheelMusic;
	/// <summary>
	/// Channel returned by GameController.Play3DLocked for the circus music, or -1 when none is
	/// held; shared by all instances.
	/// </summary>
	public static int MusicCircusChannel=-1;

	float DelayOrientation;
	Vector3 NextTargetFuse;
	Vector3 FuseeUpward;
	/// <summary>
	/// Speed reused by every event: rocket forward speed, Coffre fall acceleration, ferris wheel
	/// degrees per second, train track speed.
	/// </summary>
	float SpeedFusee;
	/// <summary>
	/// Seconds since the rocket last picked a new target; retargeting happens once it passes 2.
	/// </summary>
	float NavigationTimeout;

	GameObject TheBase;
	GameObject TheRocket;
	GameObject Engine;
	GameObject TheFerry;
	GameObject TheWheelRot;

	GameObject TheCoffre;
	GameObject TheDoorCoffre;
	float CoffreSlowMo;
	Quaternion CoffreRotation;
	Quaternion CoffreAjoutRotation;


	GameObject TheRoueTourne;
	GameObject TheRoueLightJaune;
	GameObject TheRoueLightRouge;
	GameObject TheRoueBras;
	GameObject TheRouePointe;


	GameObject TheTrainCharbon;
	GameObject TheTrainCharbonLight;

	GameObject Etoile1;
	GameObject Etoile2;
	GameObject Etoile3;
	GameObject Etoile4;

	GameObject TheTrain;
	GameObject TheWagon;
	GameObject TheWagon2;
	GameObject TheTrainRoue1;
	GameObject TheTrainRoue2;

	bool TrainEmittingSmoke;

	/// <summary>
	/// Local offsets and rotation of movable children captured in Awake, so the drop animation and
	/// Init can put them back after they were moved or detached.
	/// </summary>
	Vector3 OriginalOffsetFusee;
	Quaternion OriginalRotFusee;
	Vector3 OriginalOffsetFerry;
	Vector3 OriginalOffsetCoffre;

	/// <summary>
	/// Launch velocities for the Coffre body and its door; the Type 7 event reuses DirectionCoffre
	/// as the launch direction handed to its bonus objects.
	/// </summary>
	Vector3  DirectionCoffre;
	Vector3  DirectionDoor;
	/// <summary>
	/// Spinning-wheel state: speed in degrees per second, current angle, last 15-degree slot
	/// crossed, pointer kick angle, and the light blink mode, counter and period.
	/// </summary>
	float SpeedRoueFortune;
	float AngleRoueFortune;
	int RoueFortuneSegment;
	float RouePointeAngle;
	byte RoueClignoteMode;
	float RoueClignoteCpt;
	float RoueClignoteDelay;


	/// <summary>
	/// Remember whether the event object is shown, so SetActive is only called when the visibility
	/// really changes.
	/// </summary>
	bool RocketVisible=true;
	bool CoffreVisible=true;
	bool RoueVisible=true;


	/// <summary>
	/// Raised while an event is animating and cleared when it ends, so other scripts can see an
	/// event in progress; shared across instances.
	/// </summary>
	public static bool RocketIsActive=false;
	public static bool CoffreIsActive=false;
	public static bool RoueIsActive=false;
	public static bool TrainIsActive=false;

	/// <summary>
	/// Reference count for the circus music; StartMusicCircus only starts it from 0 and
	/// StopMusicCircus releases the channel when it returns to 0.
	/// </summary>
	public static byte MusicCircusCpt=0;

	/// <summary>
	/// TrainCharbon is the train's fuel, which drains over time; the progression values are
	/// distances along a closed 24.4-unit track for the locomotive, both wagons and the next bonus
	/// checkpoint.
	/// </summary>
	float TrainCharbon;
	float TrainProgression;
	float WagonProgression;
	float WagonProgression2;
	float TrainBonusProgression;
	byte NextTrainBonus;
	float TrainRoueRotation;
	float TrainVapeur;
	float TrainHorn;





	bool EventAlreadyPlayed;
	/// <summary>
	/// Score still to be paid out; Update hands it to DataOption.Score a half at a time.
	/// </summary>
	int ExtraScorePoint;

	/// <summary>
	/// Phase of the vertical bobbing used when ChallengeMode is above 0; seeded randomly so pieces
	/// do not bob together.
	/// </summary>
	float SinusAngle;

	/// <summary>
	/// Shared mode value: below 0 the shadow is drawn, above 0 in-place pieces bob.
	/// </summary>
	public static int ChallengeMode=-1;

	/// <summary>
	/// Whether the outline materials are applied; SwitchOutline and RevealColor do nothing unless
	/// it is true.
	/// </summary>
	bool CurrentOutlineMode;


#region FORMATION



	void Awake()
	{

		// Must run before Init, which moves the transform up by its lift and would otherwise
		// corrupt the resting position.
		PosOriginal=transform.position;

		if ( Type<4 )
			BuildBoisBody();
		else
		{
			// Fuse types get four logical segments and no mesh; the per-type blocks below cache
			// their event children once.
			BuildMeche();
	
			if ( Type==4 )
			{
				// Captured here because the rocket is later detached and flown around; Init
				// restores this offset and rotation.
				TheRocket=GameController.GetChild(gameObject, "FuseeDummy");
				OriginalOffsetFusee=TheRocket.transform.localPosition;
				OriginalRotFusee=TheRocket.transform.localRotation;
			}

			if ( Type==5 )
			{
				TheCoffre=GameController.GetChild(gameObject, "basecoffre");
				TheDoorCoffre=GameController.GetChild(gameObject, "porte");
				OriginalOffsetCoffre=TheCoffre.transform.localPosition;
			}

			if ( Type==6 )
			{
				TheFerry=GameController.GetChild(gameObject, "FerrisWheel");
				OriginalOffsetFerry=TheFerry.transform.localPosition;
				TheWheelRot=GameController.GetChild(gameObject, "WheelRot");
			}

			if ( Type==7 )
			{
				TheRoueTourne=GameController.GetChild(gameObject, "rouetourne");
				TheRoueLightJaune=GameController.GetChild(gameObject, "ampoule");
				TheRoueLightRouge=GameController.GetChild(gameObject, "ampoule2");
				TheRoueBras=GameController.GetChild(gameObject, "bras");
				TheRouePointe=GameController.GetChild(gameObject, "pointe");
			}

			if ( Type==8 )
			{
				// The train smoke starts switched off and is turned on only when the train event
				// starts.
				ParticleEmitter pe=GameController.GetChild(gameObject, "Smoke").GetComponent<ParticleEmitter>();
				pe.emit=false;

				TheTrain=GameController.GetChild(gameObject, "Train");
				TheWagon=GameController.GetChild(gameObject, "Wagon");
				TheWagon2=GameController.GetChild(gameObject, "Wagon2");

				TheTrainRoue1=GameController.GetChild(gameObject, "Roue1");
				TheTrainRoue2=GameController.GetChild(gameObject, "Roue2");

				TheTrainCharbon=GameController.GetChild(gameObject, "Charbon");
				TheTrainCharbonLight=GameController.GetChild(gameObject, "Light");

				Etoile1=GameController.GetChild(gameObject, "Etoile1");
				Etoile2=GameController.GetChild(gameObject, "Etoile2");
				Etoile3=GameController.GetChild(gameObject, "Etoile3");
				Etoile4=GameController.GetChild(gameObject, "Etoile4");

			}

	
		}
	}
	


	/// <summary>
	/// Prepares four segments of length 4 with full counters and burnable flags. GetPosFeuSegment
	/// places them at local z 6, 2, -2 and -6 to match.
	/// </summary>
	void BuildMeche()
	{
		BoisBodyMesh=null;

		// ManageFeu's fuse branch assumes this count, mapping segments 0, 1, 2 and 3 to four
		// separate child objects.
		NbSegment=4;

		SizeSegment=4f;
		
		SegmentColor=new Color[NbSegment];
		SegmentColorInt=new int[NbSegment];

		CanBurn=new bool[NbSegment];

		for ( int a=0;a<NbSegment;a++ )
		{
			SegmentColor[a]=new Color(0f,0f,0f,1f);
			SegmentColorInt[a]=10000;
			CanBurn[a]=true;
		}
	}


	/// <summary>
	/// Builds a square tube of nbpts cross-sections, 0.8 wide, along local z: four side strips of
	/// quads (top, bottom, left, right) plus one cap quad at the last-segment end. Each
	/// cross-section is one burnable segment, and the strips are laid out so ManageFeu can find a
	/// segment's vertices by index arithmetic.
	/// </summary>
	void BuildBoisBody()
	{
		BoisBodyMesh=new Mesh();
		BoisBodyMesh.Clear();
		
		int Size=6;
		
		if ( Type==2 )
			Size=14;
		if ( Type==3 )
			Size=22;
		
		
		float SizeCentimetre=2;

		// Segment count and length are derived so the sections span the stick evenly. For Size 6:
		// nbpts = 6/2+1 = 4, OldSizeCentimetre = 8, SizeCentimetre = 8/5 = 1.6, then nbpts becomes
		// 5. Size 14 gives 9 sections of about 1.78, Size 22 gives 13 of about 1.85.
		int nbpts=Size/(int)SizeCentimetre+1;

		float OldSizeCentimetre=nbpts*SizeCentimetre;

		SizeCentimetre= OldSizeCentimetre/(nbpts+1) ;

		nbpts++;
		
		SizeSegment=SizeCentimetre;
		
		// Each strip holds two vertices per section and there are four strips, plus four cap
		// vertices; for nbpts 5 that is 5*2*4+4 = 44 vertices.
		int Nb=nbpts*2*4+4; // *4 arrière avant haut bas
		// Each strip has nbpts-1 quads of 6 indices, plus 6 for the cap; for nbpts 5 that is
		// 4*6*4+6 = 102 indices.
		int NbTriangles=(nbpts-1)*6*4+6; // 2 triangles, pour chaque face
		
		NbSegment=nbpts;
		
		int[] Triangles=new int[NbTriangles];
		TheVertex=new Vector3[Nb];
		Vector3[] Normales=new Vector3[Nb];
		
		TheColor=new Color[Nb];
		Vector2[] Uv=new Vector2[Nb];
		
		SegmentColor=new Color[nbpts];
		SegmentColorInt=new int[nbpts];

		AjoutX=new float[nbpts];

		CanBurn=new bool[nbpts];
		
		for ( int a=0;a<nbpts;a++ )
		{
			SegmentColor[a]=new Color(0f,0f,0f,1f);
			SegmentColorInt[a]=10000;

			// AjoutX is the inset a segment reaches once fully burnt, since ManageFeu lerps toward
			// it as alpha falls.
			AjoutX[a]=Random.Range(0f,0.2f);

			CanBurn[a]=true;
		}
		
		int i=0;
		int q=0;

		// Sections start at z = Size/2 - 0.15 and step back by SizeCentimetre; for Size 6 they run
		// from 2.85 down to 2.85 - 4*1.6 = -3.55.
		float s=Size;
		s*= 0.5f;
		s-=0.3f*0.5f;
		
		// Small random inset per cross-section so the untouched tube is slightly irregular;
		// ManageFeu later recomputes x from AjoutX only, leaving y with this inset.
		float[] AjoutParAxe=new float[nbpts];
		for ( int a=0;a<nbpts;a++ )
			AjoutParAxe[a]=Random.Range(0f,0.025f);
		
		// Top strip, normal up. Vertex layout for every strip is base + segment*2, with strip g
		// starting at g*nbpts*2, which ManageFeu relies on.
		for ( int a=0;a<nbpts;a++ )
		{			
			
			// The last section has no following pair, so it adds vertices but no quad.
			if ( a<nbpts-1 )
			{
				// Two triangles per quad between this pair (q, q+1) and the next pair (q+2, q+3).
				Triangles[i]=q;
				Triangles[i+1]=(q+1);
				Triangles[i+2]=(q+2);
				
				Triangles[i+3]=(q+2);
				Triangles[i+4]=(q+1);
				Triangles[i+5]=(q+3);
				i+=6;
			}
			
			TheColor[q]=SegmentColor[a];
			TheColor[q+1]=SegmentColor[a];
			
			Normales[q]=new Vector3(0f,1f,0f);
			Normales[q+1]=new Vector3(0f,1f,0f);
			
			Uv[q]=new Vector2(0,(float)a/(float)nbpts);
			Uv[q+1]=new Vector2(1,(float)a/(float)nbpts);
			
			TheVertex[q]=new Vector3(-0.4f+AjoutParAxe[a],0.4f-AjoutParAxe[a],s-a*SizeCentimetre);
			TheVertex[q+1]=new Vector3(0.4f-AjoutParAxe[a],0.4f-AjoutParAxe[a],s-a*SizeCentimetre);
			q+=2;
		}
		
		// Bottom strip, normal down; left and right x are swapped compared to the top strip so the
		// shared index pattern gives the opposite facing.
		for ( int a=0;a<nbpts;a++ )
		{			
			
			if ( a<nbpts-1 )
			{
				Triangles[i]=q;
				Triangles[i+1]=(q+1);
				Triangles[i+2]=(q+2);
				
				Triangles[i+3]=(q+2);
				Triangles[i+4]=(q+1);
				Triangles[i+5]=(q+3);
				i+=6;
			}
			
			TheColor[q]=SegmentColor[a];
			TheColor[q+1]=SegmentColor[a];
			
			Normales[q]=new Vector3(0f,-1f,0f);
			Normales[q+1]=new Vector3(0f,-1f,0f);
			
			Uv[q]=new Vector2(0,(float)a/(float)nbpts);
			Uv[q+1]=new Vector2(1,(float)a/(float)nbpts);			
			
			TheVertex[q]=new Vector3(0.4f-AjoutParAxe[a],-0.4f+AjoutParAxe[a],s-a*SizeCentimetre);
			TheVertex[q+1]=new Vector3(-0.4f+AjoutParAxe[a],-0.4f+AjoutParAxe[a],s-a*SizeCentimetre);

			q+=2;
		}
		
		// Left strip, normal along -x.
		for ( int a=0;a<nbpts;a++ )
		{			
			if ( a<nbpts-1 )
			{
				Triangles[i]=q;
				Triangles[i+1]=(q+1);
				Triangles[i+2]=(q+2);
				
				Triangles[i+3]=(q+2);
				Triangles[i+4]=(q+1);
				Triangles[i+5]=(q+3);
				i+=6;
			}
			
			TheColor[q]=SegmentColor[a];
			TheColor[q+1]=SegmentColor[a];
			
			Normales[q]=new Vector3(-1f,0f,0f);
			Normales[q+1]=new Vector3(-1f,0f,0f);
			
			Uv[q]=new Vector2(0,(float)a/(float)nbpts);
			Uv[q+1]=new Vector2(1,(float)a/(float)nbpts);			
			
			TheVertex[q]=new Vector3(-0.4f+AjoutParAxe[a],-0.4f+AjoutParAxe[a],s-a*SizeCentimetre);
			TheVertex[q+1]=new Vector3(-0.4f+AjoutParAxe[a],0.4f-AjoutParAxe[a],s-a*SizeCentimetre);			
			q+=2;
		}
		
		// Right strip, normal along +x.
		for ( int a=0;a<nbpts;a++ )
		{			
			if ( a<nbpts-1 )
			{
				Triangles[i]=q;
				Triangles[i+1]=(q+1);
				Triangles[i+2]=(q+2);
				
				Triangles[i+3]=(q+2);
				Triangles[i+4]=(q+1);
				Triangles[i+5]=(q+3);
				i+=6;
			}
			
			TheColor[q]=SegmentColor[a];
			TheColor[q+1]=SegmentColor[a];
			
			Normales[q]=new Vector3(1f,0f,0f);
			Normales[q+1]=new Vector3(1f,0f,0f);
			
			Uv[q]=new Vector2(0,(float)a/(float)nbpts);
			Uv[q+1]=new Vector2(1,(float)a/(float)nbpts);			
			
			TheVertex[q]=new Vector3(0.4f-AjoutParAxe[a],0.4f-AjoutParAxe[a],s-a*SizeCentimetre);
			TheVertex[q+1]=new Vector3(0.4f-AjoutParAxe[a],-0.4f+AjoutParAxe[a],s-a*SizeCentimetre);
			
			q+=2;
		}
		
		// Cap quad closing the tube at the last section, using the last segment's colour so it
		// darkens with that segment.
		Triangles[i]=q;
		Triangles[i+1]=(q+1);
		Triangles[i+2]=(q+2);
		
		Triangles[i+3]=(q+2);
		Triangles[i+4]=(q+1);
		Triangles[i+5]=(q+3);
		
		i+=6;
		
		TheColor[q]=SegmentColor[nbpts-1];
		TheColor[q+1]=SegmentColor[nbpts-1];
		TheColor[q+2]=SegmentColor[nbpts-1];
		TheColor[q+3]=SegmentColor[nbpts-1];
		
		Normales[q]=new Vector3(0f,0f,-1f);
		Normales[q+1]=new Vector3(0f,0f,-1f);
		Normales[q+2]=new Vector3(0f,0f,-1f);
		Normales[q+3]=new Vector3(0f,0f,-1f);
		
		Uv[q]=new Vector2(0,1);
		Uv[q+1]=new Vector2(0,1);
		Uv[q+2]=new Vector2(1,1);
		Uv[q+3]=new Vector2(1,1);
		
		TheVertex[q]=new Vector3(-0.4f+AjoutParAxe[nbpts-1],-0.4f+AjoutParAxe[nbpts-1],s-(nbpts-1)*SizeCentimetre);
		TheVertex[q+1]=new Vector3(-0.4f+AjoutParAxe[nbpts-1],0.4f-AjoutParAxe[nbpts-1],s-(nbpts-1)*SizeCentimetre);
		TheVertex[q+2]=new Vector3(0.4f-AjoutParAxe[nbpts-1],-0.4f+AjoutParAxe[nbpts-1],s-(nbpts-1)*SizeCentimetre);
		TheVertex[q+3]=new Vector3(0.4f-AjoutParAxe[nbpts-1],0.4f-AjoutParAxe[nbpts-1],s-(nbpts-1)*SizeCentimetre);
		q+=4;
		
		// Colours start with zero red and full alpha, so the stick begins untinted; every later
		// burn step re-uploads vertices and colours in Update.
		BoisBodyMesh.vertices=TheVertex;
		BoisBodyMesh.colors=TheColor;
		BoisBodyMesh.uv=Uv;
		BoisBodyMesh.normals=Normales;
		BoisBodyMesh.triangles=Triangles;		
		BoisBodyMesh.RecalculateBounds();
		
	}

	
#endregion

	void OnDestroy()
	{
		// The rocket and Coffre parts may have been detached from this object during their event,
		// and detached objects are not destroyed with it, so they are destroyed here.
		if ( TheRocket!=null && TheRocket.transform.parent==null )		
			Destroy(TheRocket);		
		if ( TheCoffre!=null && TheCoffre.transform.parent==null )			
			Destroy(TheCoffre);		
		if ( TheDoorCoffre!=null && TheDoorCoffre.transform.parent==null )			
			Destroy(TheDoorCoffre);						
		if ( BoisBodyMesh!=null )
		{
			DestroyImmediate(BoisBodyMesh);
			BoisBodyMesh=null;
		}
		
		TheBase=null;  // c'est un child donc serat deja detruit par unity
		TheRocket=null;
		TheFerry=null;
		TheWheelRot=null;
	}

#region OUTLINE


	/// <summary>
	/// Returns 0 when no outline is shown; otherwise removes the outline and returns 1 if ctype
	/// equals this piece's colour type, -1 if not.
	/// </summary>
	public int SwitchOutline( int ctype )
	{
		if ( !CurrentOutlineMode )
			return 0;
		
		SetOutline( false );

		if ( ctype==TheColorType )
			return 1;

		return -1;
	}


	/// <summary>
	/// Removes the outline only when ctype equals the colour type, returning true in that case; any
	/// other call changes nothing and returns false.
	/// </summary>
	public bool RevealColor( int ctype )
	{
		if ( !CurrentOutlineMode )
			return false;
		
		if ( ctype==TheColorType )
		{
			// on l'eteind
			SetOutline(false);
			return true;
		}
		
		return false;
	}
		

	/// <summary>
	/// True swaps the Souffre child and the stick material to outline materials; false restores the
	/// pair chosen by TheColorType, the same table Init uses. A colour type outside 0 to 4 leaves
	/// the materials as they were.
	/// </summary>
	public void SetOutline( bool mode )
	{
		CurrentOutlineMode=mode;
		if ( mode )
		{
			GameObject SouffreMeche=GameController.GetChild(this.gameObject,"Souffre");
			SouffreMeche.renderer.material=GameController.GCO.OutlineMaterial;	
			TheBoisMat=GameController.GCO.BoisOutline;
		}
		else
		{
			GameObject SouffreMeche=GameController.GetChild(this.gameObject,"Souffre");

			if (TheColorType==0)
			{
				SouffreMeche.renderer.material=GameController.GCO.SouffreRedMat;
				TheBoisMat=GameController.GCO.BoisMat;
			}
			
			if (TheColorType==1)
			{
				SouffreMeche.renderer.material=GameController.GCO.SouffrePinkMat;
				TheBoisMat=GameController.GCO.BoisRedMat;
			}
			
			if (TheColorType==2)
			{
				SouffreMeche.renderer.material=GameController.GCO.SouffreBlueMat;	
				TheBoisMat=GameController.GCO.BoisYellowMat;
			}

			if (TheColorType==3)
			{
				SouffreMeche.renderer.material=GameController.GCO.SouffreGreenMat;				
				TheBoisMat=GameController.GCO.BoisVioletMat;
			}
			
			if (TheColorType==4)
			{
				SouffreMeche.renderer.material=GameController.GCO.SouffreOrangeMat;				
				TheBoisMat=GameController.GCO.BoisYellowMat;
			}
		}
	}
		
#endregion


	/// <summary>
	/// Resets the piece for a new placement: lifts it by ajy so Update can drop it back, records
	/// grid column and row and colour type, and clears all event state. Per-type blocks then
	/// restore children to their idle look, or show them already burnt when DataOption records that
	/// the event happened earlier.
	/// </summary>
	public void Init(float ajy, int col, int lig, int colortype )
	{
		


		Pos=PosOriginal;		
		Pos.y+=ajy;
		transform.position=Pos;	
		// Cleared so Update runs the drop animation; landing sets it back and decrements
		// PlayFieldScript.TotalPlaced.
		InPlace=false;
		TheColonne=col;
		TheLigne=lig;
		
		CanBeFlipped=false;
		IsFlipping=false;
		FlipGravity=0;
		ProcessBrule=false;
			
		RougeIncandescence=0;

		TheColorType=colortype;
		ShadowRotateOffset=Quaternion.identity;
		ExtraScorePoint=0;

		SinusAngle=Random.Range(0,360);

		CurrentOutlineMode=false;




		



		// Only sticks get colour materials and a random tilt. With int arguments Random.Range
		// returns -20 to 19 degrees, and ShadowRotateOffset stores the inverse so the shadow
		// ignores the tilt.
		if ( Type<4 )
		{
			

		
			GameObject SouffreMeche=GameController.GetChild(this.gameObject,"Souffre");
			
			if (TheColorType==0)
			{
				SouffreMeche.renderer.material=GameController.GCO.SouffreRedMat;
				TheBoisMat=GameController.GCO.BoisMat;
			}
			
			if (TheColorType==1)
			{
				SouffreMeche.renderer.material=GameController.GCO.SouffrePinkMat;
				TheBoisMat=GameController.GCO.BoisRedMat;
			}
			
			if (TheColorType==2)
			{
				SouffreMeche.renderer.material=GameController.GCO.SouffreBlueMat;	
				TheBoisMat=GameController.GCO.BoisYellowMat;
			}


			if (TheColorType==3)
			{
				SouffreMeche.renderer.material=GameController.GCO.SouffreGreenMat;				
				TheBoisMat=GameController.GCO.BoisVioletMat;
			}
			
			if (TheColorType==4)
			{
				SouffreMeche.renderer.material=GameController.GCO.SouffreOrangeMat;				
				TheBoisMat=GameController.GCO.BoisYellowMat;
			}


			float Angle=Random.Range(-20,20);
			ShadowRotateOffset=Quaternion.Euler(0,0,-Angle);
			// The tilt multiplies the existing rotation, so it is applied on top of whatever
			// rotation the transform already has.
			transform.rotation=transform.rotation*Quaternion.Euler(0,0,Angle); 		
		}

		// Child references are cleared and then fetched again only for the matching Type below;
		// Types 7 and 8 keep the references cached in Awake.
		TheBase=null;
		TheRocket=null;

		TheWheelRot=null;
		TheFerry=null;
		TheCoffre=null;
		TheDoorCoffre=null;

		HasExploded=false;
		Finished=false;

		RocketVisible=true;
		CoffreVisible=true;
		RoueVisible=true;
		EventAlreadyPlayed=false;
		// These are static, so each Init resets the circus-music count and channel shared with
		// every other instance.
		MusicCircusCpt=0;
		MusicCircusChannel=-1;

		if ( Type==4 )
		{			
			RocketIsActive=false;
			
			TheBase=GameController.GetChild(this.gameObject,"Base");
			TheRocket=GameController.GetChild(this.gameObject,"FuseeDummy");
	
			
			Engine=GameController.GetChild(this.gameObject,"ParticuleEngine");


			TheRocket.SetActive(true);
			Engine.SetActive(false);
			
			// RocketAlreadyBurned persists in DataOption. When set, the rocket is hidden and
			// EventAlreadyPlayed is raised, so burning the fuse later only marks the event
			// finished.
			if ( GameController.DataOption.RocketAlreadyBurned==0 )
			{
				TheBase.renderer.material=GameController.GCO.PlatformMat;
				
				// Re-parents the rocket because a previous flight detached it from this object.
				TheRocket.transform.parent=gameObject.transform;
				TheRocket.transform.localPosition=OriginalOffsetFusee;
				TheRocket.transform.localRotation=OriginalRotFusee;			
			}
			else
			{
				TheBase.renderer.material=GameController.GCO.PlatformBruleMat;				
				TheRocket.SetActive(false);
				RocketVisible=false;
				EventAlreadyPlayed=true;
			}
		}

		if ( Type==5 )
		{			
			CoffreIsActive=false;
			
			TheBase=GameController.GetChild(this.gameObject,"Base");
			TheCoffre=GameController.GetChild(this.gameObject,"basecoffre");
			TheDoorCoffre=GameController.GetChild(this.gameObject,"porte");

			if ( GameController.DataOption.CoffreAlreadyBurned!=0 )
			{
				TheBase.renderer.material=GameController.GCO.PlatformBruleMat;				
				TheCoffre.SetActive(false);
				GameController.GetChild(this.gameObject,"TNT").SetActive(false);
				CoffreVisible=false;
				EventAlreadyPlayed=true;
			}
		}



		if ( Type==6 )
		{						
			TheBase=GameController.GetChild(this.gameObject,"Base");			
			TheBase.renderer.material=GameController.GCO.PlatformMat;
			
			TheFerry=GameController.GetChild(this.gameObject,"FerrisWheel");
			
			TheWheelRot=GameController.GetChild(this.gameObject,"WheelRot");
			
			TheFerry.transform.localPosition=OriginalOffsetFerry;
		}


		if ( Type==7 )
		{						
			RoueIsActive=false;
	
			TheBase=GameController.GetChild(this.gameObject,"Base");		

			// Wheel starts at 7 degrees, inside the first 15-degree slot.
			AngleRoueFortune=7f;
			TheRoueTourne.transform.rotation=Quaternion.Euler(-90,AngleRoueFortune,0);

			RoueClignoteCpt=RoueClignoteDelay=0;
			RoueClignoteMode=0;

			if ( GameController.DataOption.RoueAlreadyBurned!=0 )
			{
				TheRoueTourne.SetActive(false);
				TheRoueBras.SetActive(false);
				RoueVisible=false;
				EventAlreadyPlayed=true;
			}
		}

		if ( Type==8 )
		{						
			TrainIsActive=false;

			TheBase=GameController.GetChild(this.gameObject,"Base");	

			// Locomotive starts 4.5 units along the 24.4 track, the next checkpoint 1.5 ahead at
			// 6.0, and the wagons trail at 2.3 and 0.5. At 4.5 the first straight gives t =
			// 4.5/6.6, about 0.68, so z is about 1.2.
			TrainProgression=4.5f;
			TrainBonusProgression=TrainProgression+1.5f;
			WagonProgression=TrainProgression-2.2f;
			WagonProgression2=WagonProgression-1.8f;

			Vector3 pos=Vector3.zero;
			Quaternion rot = Quaternion.identity;

			GetPositionRotationTrain(TrainProgression,ref pos, ref rot );
			TheTrain.transform.localPosition=pos;
			TheTrain.transform.localRotation=rot;


			GetPositionRotationTrain(WagonProgression,ref pos, ref rot );
			TheWagon.transform.localPosition=pos;
			TheWagon.transform.localRotation=rot;


			GetPositionRotationTrain(WagonProgression2,ref pos, ref rot );
			TheWagon2.transform.localPosition=pos;
			TheWagon2.transform.localRotation=rot;

			Etoile1.SetActive(false);
			Etoile2.SetActive(false);
			Etoile3.SetActive(false);
			Etoile4.SetActive(false);

			TrainCharbon=0;

		}

	}

	/// <summary>
	/// Starts a flip that Update animates: upward speed 22, a target rotation 180 degrees about
	/// local y, and GameGameScript.BusyFlippingCpt held at 4 while it lasts. The piece cannot be
	/// flipped again until it lands.
	/// </summary>
	public void FlipMe()
	{
		CanBeFlipped=false;
		IsFlipping=true;
		FlipGravity=22;
		GameGameScript.BusyFlippingCpt=4;
		QFlip=transform.rotation*Quaternion.Euler( 0,180,0 );	
		GameController.PlayExtra3D(transform.position,GameController.GCO.SOUND_start_flip, 0.5f, 1);
	}


	/// <summary>
	/// Same 180-degree turn about local y as FlipMe, applied at once with no animation, sound or
	/// busy counter.
	/// </summary>
	public void FlipMeDirect()
	{
		Quaternion qTarget=transform.rotation*Quaternion.Euler( 0,180,0 );	
		transform.rotation=qTarget;
	}


	// si c'est le bout ( souffre ) true
	public bool IsSouffre(int segment)  
	{
		// Out-of-range segments return false. Sticks have only segment 0 as a Souffre end; fuse
		// types have both segment 0 and the last one. A segment counts only while its counter is
		// still 10000 or more.
		if ( segment<0 || segment>=NbSegment )
			return false;
		
		if ( Type<=3 )
		{
			if ( segment==0 && SegmentColorInt[segment]>=10000 )			
				return true;			
			return false;
		}
		else 
		{
			if ( segment==0 || segment==NbSegment-1 )
			{			
				if ( SegmentColorInt[segment]>=10000 )
					return true;			
			}
			
			return false;
		}
	}

	/// <summary>
	/// Clamps an index into 0 to NbSegment-1, for example -1 gives 0 and NbSegment gives
	/// NbSegment-1.
	/// </summary>
	public int ValidSegment( int n )
	{
		if ( n<0 )
			return 0;
		
		if ( n>=NbSegment )
			return NbSegment-1;
		
		return n;		
	}

	public bool SegmentCanBurn( int n )
	{
		if ( n<0 )
			return false;
		
		if ( n>=NbSegment )
			return false;
		
		return CanBurn[n];
	}
	
	/// <summary>
	/// The index must be in range. NbSegmentBurned is incremented only on a true-to-false change,
	/// so repeated burns of one segment count once.
	/// </summary>
	public void SegmentSetBurn( int n, bool v )
	{
		if ( !v && CanBurn[n] )
		{
			PlayFieldScript.NbSegmentBurned++;			
		}
		
		CanBurn[n]=v;
	}



	/// <summary>
	/// Burns segment by value and returns true once its counter reaches 0. The first hit on an end
	/// segment swaps that end to the burnt material; the stick mesh is updated and ProcessBrule set
	/// so Update uploads it. The index must be in range.
	/// </summary>
	public bool ManageFeu(int segment, int value)
	{
		bool depletted=false;

		// The material checks run before the subtraction, so they only fire while the counter is
		// still at 10000 or more, that is on the first hit. With four segments, 0, 1, 2 and 3 each
		// map to their own child.
		if ( Type>3 ) // SEGMENT / MECHE
		{
			if ( segment==0 && SegmentColorInt[segment]>=10000 )
			{			
				GameObject Souffre=GameController.GetChild(this.gameObject,"MecheDroite");
				Souffre.renderer.material=GameController.GCO.SoufreBrulerMat;
			}
			if ( segment==1 && SegmentColorInt[segment]>=10000 )
			{			
				GameObject Souffre=GameController.GetChild(this.gameObject,"MecheCentraleDroite");
				Souffre.renderer.material=GameController.GCO.SoufreBrulerMat;
			}
			if ( segment==NbSegment-2 && SegmentColorInt[segment]>=10000 )
			{			
				GameObject Souffre=GameController.GetChild(this.gameObject,"MecheCentraleGauche");
				Souffre.renderer.material=GameController.GCO.SoufreBrulerMat;
			}
			if ( segment==NbSegment-1 && SegmentColorInt[segment]>=10000 )
			{			
				GameObject Souffre=GameController.GetChild(this.gameObject,"MecheGauche");
				Souffre.renderer.material=GameController.GCO.SoufreBrulerMat;
			}
		}
		else // BOIS
		{		
			if ( segment==0 && SegmentColorInt[segment]>=10000 )
			{			
				GameObject Souffre=GameController.GetChild(this.gameObject,"Souffre");
			
				Souffre.renderer.material=GameController.GCO.SoufreBrulerMat;
			}
		}
			
			
		SegmentColorInt[segment]-=value;
		SegmentSetBurn(segment, false);

		
		

		// From 5000 down the segment glows: red rises 0.01 per call up to 0.6, and the glow timer
		// is restarted for Update's fade.
		if ( SegmentColorInt[segment]<=5000 )
		{
			SegmentColor[segment].r+=0.01f;
			
			if ( SegmentColor[segment].r>0.6f )
				SegmentColor[segment].r=0.6f;


			RougeIncandescence=1f;

		}
		



		if ( SegmentColorInt[segment]<=0 )
		{
			SegmentColorInt[segment]=0;

			depletted=true;
		}

		// Alpha follows the counter, for example 10000 - 3000 = 7000 gives 0.7; fuse types stop
		// here since they have no mesh.
		SegmentColor[segment].a=SegmentColorInt[segment]*0.0001f;

		if ( Type>3 )
			return depletted;


		int q=segment*2;


		// Inset grows as alpha falls: AjoutX 0.2 and alpha 0.5 give 0.1, so the top edge spans x
		// -0.3 to 0.3; at alpha 1 the inset is 0.
		float ajx=Mathf.Lerp(AjoutX[segment],0,SegmentColor[segment].a); 

		// Visits this segment's pair in each of the four strips, which sit NbSegment*2 vertices
		// apart, and rewrites their x with the strip's own side order.
		for ( int g=0 ; g<4 ; g++ )	
		{

			TheColor[q]=SegmentColor[segment];			
			TheColor[q+1]=SegmentColor[segment];
			if ( g==0 )
			{
				TheVertex[q].x=-0.4f+ajx;
				TheVertex[q+1].x=0.4f-ajx;
			}
			if ( g==1 )
			{				
				TheVertex[q].x=0.4f-ajx;
				TheVertex[q+1].x=-0.4f+ajx;
			}
			if ( g==2 )
			{				
				TheVertex[q].x=-0.4f+ajx;
				TheVertex[q+1].x=-0.4f+ajx;
			}
			if ( g==3 )
			{				
				TheVertex[q].x=0.4f-ajx;
				TheVertex[q+1].x=0.4f-ajx;
			}
			
			q+=NbSegment*2;
		}
		



		// The last segment also owns the cap quad, whose four vertices start right after the four
		// strips at NbSegment*8.
		if ( segment==NbSegment-1 )
		{			
			q=(NbSegment*2)*4;

			TheColor[q]=SegmentColor[segment];			
			TheColor[q+1]=SegmentColor[segment];
			TheColor[q+2]=SegmentColor[segment];
			TheColor[q+3]=SegmentColor[segment];

			TheVertex[q].x=-0.4f+ajx;
			TheVertex[q+1].x=-0.4f+ajx;
			TheVertex[q+2].x=0.4f-ajx;
			TheVertex[q+3].x=0.4f-ajx;	

		}
		
		
		ProcessBrule=true;
		
		return depletted;
	}
	

	/// <summary>
	/// Returns the world position for the flame on a segment, measured from PosOriginal with the
	/// current rotation. Fuse types use local z 6-4*segment, 0.5 up. Sticks centre the sections:
	/// for Size 6, segment 0 is at z = -0.5 + 5*1.6/2 = 3.5 and segment 4 at -2.9.
	/// </summary>
	public Vector3 GetPosFeuSegment(int segment)
	{
		if ( Type>3 )
		{
			Vector3 OwnPos=new Vector3(0,0.5f,6-4*segment);			
			Vector3 TruePos=PosOriginal+transform.rotation*OwnPos;			
			return TruePos;
		}
		
		Vector3 OwnPos2=new Vector3(0,0,-0.5f+NbSegment*SizeSegment/2-segment*SizeSegment);
		
	
		Vector3 TruePos2=PosOriginal+transform.rotation*OwnPos2;
		
		return TruePos2;
	}


#region SHADOW


	/// <summary>
	/// Queues a ground shadow quad under the piece in the shared sprite renderer; it is called each
	/// frame from Update only when ChallengeMode is below 0.
	/// </summary>
	void DrawShadow()
	{
		Quaternion qt=transform.rotation*ShadowRotateOffset;
		

		Vector3 offsetscale=Vector3.zero;
		
		byte alpha=127;
		
		// Stick half-lengths are 4, 8 or 12 by Type; fuse pieces use a 9 by 12 quad.
		if ( Type<4 )
		{	
			// soit 4, 8 ou 12		
			float Size=4;
			
			if ( Type==2 )
				Size=8;
			if ( Type==3 )
				Size=12;
			
			PosShadow[0]=Pos+qt*new Vector3(-0.7f,0.0f,Size);
			PosShadow[1]=Pos+qt*new Vector3(0.7f,0.0f,Size);
			PosShadow[2]=Pos+qt*new Vector3(0.7f,0.0f,-Size);
			PosShadow[3]=Pos+qt*new Vector3(-0.7f,0.0f,-Size);


			// Halving y puts the quad halfway between the ground and the piece.
			PosShadow[0].y*=0.5f;
			PosShadow[1].y*=0.5f;
			PosShadow[2].y*=0.5f;
			PosShadow[3].y*=0.5f;

			// The shadow grows and fades with height: at y 4 the offset is 0.3+0.8 = 1.1 and alpha
			// 80-20 = 60, and from y 16 the alpha is clamped to 0.
			float ajoutsize=0.3f+Pos.y*0.2f;
			offsetscale.x=ajoutsize;
			offsetscale.z=-ajoutsize	;


			int col=(int)(80-Pos.y*5);
			
			if ( col<0 )
				col=0;
			if ( col>80 )
				col=80;
			
			alpha=(byte)col;
			
		}
		else
		{			
			PosShadow[0]=Pos+qt*new Vector3(-4.5f,0.0f,6);
			PosShadow[1]=Pos+qt*new Vector3(4.5f,0.0f,6);
			PosShadow[2]=Pos+qt*new Vector3(4.5f,0.0f,-6);
			PosShadow[3]=Pos+qt*new Vector3(-4.5f,0.0f,-6);


			PosShadow[0].y*=0.5f;
			PosShadow[1].y*=0.5f;
			PosShadow[2].y*=0.5f;
			PosShadow[3].y*=0.5f;
			
			float ajoutsize=0.3f+Pos.y*0.2f;
			offsetscale.x=ajoutsize;
			offsetscale.z=-ajoutsize;


			int col=(int)(80-Pos.y*5);
			
			if ( col<0 )
				col=0;
			if ( col>80 )
				col=80;
			alpha=(byte)col;

		
		}
		

		SpriteRenderer sp=GameScript.SpriteEffect;
		sp.SetRenderingParametersIndex(0);
		sp.Insert3DSpriteShadow( PosShadow, offsetscale, 0, alpha);

	}
	
#endregion

	/// <summary>
	/// Toggles the wheel lights. Mode 10 turns everything off and stays 10; mode 1 lights the red
	/// bulb with a red light and moves to 2; any other mode lights the yellow bulb with an orange
	/// light and moves to 1.
	/// </summary>
	void ClignoteRoue()
	{
		GameObject TheRoueLightJaune=GameController.GetChild(this.gameObject,"ampoule");
		GameObject TheRoueLightRouge=GameController.GetChild(this.gameObject,"ampoule2");
		GameObject mainlight=GameController.GetChild(this.gameObject,"mainlight1");
			
		if ( RoueClignoteMode==10 )
		{
			TheRoueLightJaune.renderer.material=GameController.GCO.AmpouleMaterial;
			TheRoueLightRouge.renderer.material=GameController.GCO.AmpouleMaterial;	
			mainlight.SetActive(false);
			
			return;
		}
		
		
		if ( RoueClignoteMode==1)
		{
			TheRoueLightJaune.renderer.material=GameController.GCO.AmpouleMaterial;
			TheRoueLightRouge.renderer.material=GameController.GCO.AmpouleBrightMat;
			RoueClignoteMode=2;
			mainlight.SetActive(true);
			mainlight.light.color=new Color32(255,0,0,255);
			
		}
		else
		{
			TheRoueLightRouge.renderer.material=GameController.GCO.AmpouleMaterial;
			TheRoueLightJaune.renderer.material=GameController.GCO.AmpouleBrightMat;
			RoueClignoteMode=1;
			mainlight.SetActive(true);
			mainlight.light.color=new Color32(255,128,0,255);
		}	
	}


	/// <summary>
	/// Fires once per track corner in the order kept by NextTrainBonus, when tp is more than 0.75
	/// into that corner (for the first, tp between 7.35 and 8.1). It returns true, writes the
	/// corner midpoint into post, and changes which stars are shown; stars it hides are lifted to y
	/// 10 so they fall back in when shown again.
	/// </summary>
	bool GetCheckpointBonus( float tp, ref Vector3 post )
	{
		bool reached=false;

		if ( tp>=6.6f && tp<8.1f && tp-6.6f>0.75f && NextTrainBonus==0 )
		{
			reached=true;
			NextTrainBonus=1;
			post=Vector3.Lerp(new Vector3(-2.4f,1.2f,3.3f),new Vector3(-1.3f,1.2f,4.4f),0.5f);
			Etoile1.SetActive(false);
			Vector3 p=Etoile1.transform.localPosition;
			p.y=10f;
			Etoile1.transform.localPosition=p;
			Etoile2.SetActive(true);
			Etoile3.SetActive(true);
			Etoile4.SetActive(true);
		}

		if ( tp>=10.7f && tp<12.2f && tp-10.7f>0.75f && NextTrainBonus==1 )
		{
			reached=true;
			NextTrainBonus=2;
			post=Vector3.Lerp(new Vector3(1.3f,1.2f,4.4f),new Vector3(2.4f,1.2f,3.3f),0.5f);
			Etoile1.SetActive(false);
			Etoile2.SetActive(false);
			Vector3 p=Etoile1.transform.localPosition;
			p.y=10f;
			Etoile1.transform.localPosition=p;
			p=Etoile2.transform.localPosition;
			p.y=10f;
			Etoile2.transform.localPosition=p;
			Etoile3.SetActive(true);
			Etoile4.SetActive(true);
		}

		if ( tp>=18.8f && tp<20.3f && tp-18.8f>0.75f && NextTrainBonus==2 )
		{
			reached=true;
			NextTrainBonus=3;
			post=Vector3.Lerp(new Vector3(2.4f,1.2f,-3.3f),new Vector3(1.3f,1.2f,-4.4f),0.5f);
			Etoile1.SetActive(true);
			Etoile2.SetActive(true);
			Etoile3.SetActive(false);
			Vector3 p=Etoile3.transform.localPosition;
			p.y=10f;
			Etoile3.transform.localPosition=p;
			Etoile4.SetActive(true);
		}

		if ( tp>=22.9f && tp<24.4f && tp-22.9f>0.75f && NextTrainBonus==3 )
		{
			reached=true;
			NextTrainBonus=0;
			post=Vector3.Lerp(new Vector3(-1.3f,1.2f,-4.4f),new Vector3(-2.4f,1.2f,-3.3f),0.5f);
			Etoile1.SetActive(true);
			Etoile2.SetActive(true);
			Etoile3.SetActive(false);
			Etoile4.SetActive(false);
			Vector3 p=Etoile3.transform.localPosition;
			p.y=10f;
			Etoile3.transform.localPosition=p;
			p=Etoile4.transform.localPosition;
			p.y=10f;
			Etoile4.transform.localPosition=p;
		}


		return reached;
	}

	/// <summary>
	/// Maps a distance along the 24.4-unit closed track to a local position and rotation: straights
	/// of 6.6 and 2.6 alternate with 1.5-unit corners cut as straight lines while the yaw turns 90
	/// degrees. For tp 9.4 the second straight gives t 0.5, so x is 0, z is 4.4 and yaw is 90. A tp
	/// outside 0 to 24.4 leaves both outputs unchanged.
	/// </summary>
	void GetPositionRotationTrain( float tp, ref Vector3 post, ref Quaternion rott )
	{

		if ( tp>=0f && tp<6.6f )
		{
			post=Vector3.Lerp(new Vector3(-2.4f,1.2f,-3.3f),new Vector3(-2.4f,1.2f,3.3f),tp/6.6f);
			rott=Quaternion.Euler( 270,0,0);
		}


		if ( tp>=6.6f && tp<8.1f )
		{
			post=Vector3.Lerp(new Vector3(-2.4f,1.2f,3.3f),new Vector3(-1.3f,1.2f,4.4f),(tp-6.6f)/1.5f);
			rott=Quaternion.Lerp(Quaternion.Euler( 270,0,0),Quaternion.Euler( 270,90,0),(tp-6.6f)/1.5f);
		}

		if ( tp>=8.1f && tp<10.7f )
		{
			post=Vector3.Lerp(new Vector3(-1.3f,1.2f,4.4f),new Vector3(1.3f,1.2f,4.4f),(tp-8.1f)/2.6f);
			rott=Quaternion.Euler( 270,90,0);
		}


		if ( tp>=10.7f && tp<12.2f )
		{
			post=Vector3.Lerp(new Vector3(1.3f,1.2f,4.4f),new Vector3(2.4f,1.2f,3.3f),(tp-10.7f)/1.5f);
			rott=Quaternion.Lerp(Quaternion.Euler( 270,90,0),Quaternion.Euler( 270,180,0),(tp-10.7f)/1.5f);
		}

		if ( tp>=12.2f && tp<18.8f )
		{
			post=Vector3.Lerp(new Vector3(2.4f,1.2f,3.3f),new Vector3(2.4f,1.2f,-3.3f),(tp-12.2f)/6.6f);
			rott=Quaternion.Euler( 270,180,0);
		}


		if ( tp>=18.8f && tp<20.3f )
		{
			post=Vector3.Lerp(new Vector3(2.4f,1.2f,-3.3f),new Vector3(1.3f,1.2f,-4.4f),(tp-18.8f)/1.5f);
			rott=Quaternion.Lerp(Quaternion.Euler( 270,180,0),Quaternion.Euler( 270,270,0),(tp-18.8f)/1.5f);
		}

		if ( tp>=20.3f && tp<22.9f )
		{
			post=Vector3.Lerp(new Vector3(1.3f,1.2f,-4.4f),new Vector3(-1.3f,1.2f,-4.4f),(tp-20.3f)/2.6f);
			rott=Quaternion.Euler( 270,270,0);
		}


		if ( tp>=22.9f && tp<24.4f )
		{
			post=Vector3.Lerp(new Vector3(-1.3f,1.2f,-4.4f),new Vector3(-2.4f,1.2f,-3.3f),(tp-22.9f)/1.5f);
			rott=Quaternion.Lerp(Quaternion.Euler( 270,270,0),Quaternion.Euler( 270,0,0),(tp-22.9f)/1.5f);
		}

	}



	/// <summary>
	/// Refills the train's fuel to 2 and relights the coal, only while its event is running.
	/// </summary>
	public void BoostCharbon()
	{
		if ( HasExploded && !Finished )
		{
			TheTrainCharbonLight.SetActive(true);
			TheTrainCharbon.renderer.material.color=new Color(1,0,0,0f);
			TheTrainCharbonLight.light.intensity=1;
			TrainCharbon=2f;

		}
	}


	/// <summary>
	/// Starts the circus music only when the counter is 0, and counts it only if a locked channel
	/// was obtained, in which case the music volume is halved.
	/// </summary>
	void StartMusicCircus()
	{
		if ( MusicCircusCpt>0 )
			return;

		MusicCircusChannel=GameController.Play3DLocked( -1, Vector3.zero, GameController.GCO.SOUND_circus, 1f, 1f, false );		

		if ( MusicCircusChannel>=0 )
		{
			MusicCircusCpt++;
			GameController.SetHalfMusicVolume();
		}
	}


	/// <summary>
	/// Lowers the count and, when it reaches 0, releases the channel and restores the music volume;
	/// callers that loop it until the count is 0 force the music off.
	/// </summary>
	void StopMusicCircus()
	{
		if ( MusicCircusCpt==0 )
			return;

		MusicCircusCpt--;

		if ( MusicCircusCpt>0 )
			return;

		MusicCircusCpt=0;

		GameController.Unlock3DLocked( MusicCircusChannel );
		MusicCircusChannel=-1;
		GameController.SetNormalMusicVolume();
	}

	void Update()
	{
		float dt=GameController.DeltaTimeFloat;

		// ChallengeMode defaults to -1, so shadows are drawn unless another script changes it.
		if ( ChallengeMode<0 )
			DrawShadow();

		if ( Type<4 )
		{
					
			// Fades glow by 0.0025 red per frame per vertex, so a 0.6 red takes 240 frames, and
			// uploads the edited arrays. ManageFeu writes SegmentColor back over these colours on
			// the next burn of that segment.
			if ( ProcessBrule || RougeIncandescence>0 )
			{
				if ( RougeIncandescence>0 )
				{
					RougeIncandescence-=dt;

					
					if ( RougeIncandescence<0 )
						RougeIncandescence=0;
					
					
					for ( int a=0;a<TheColor.Length;a++ )
					{
						if ( TheColor[a].r>0f )
						{
							TheColor[a].r-=0.0025f;
							RougeIncandescence=1;
							
							if ( TheColor[a].r<0f )
								TheColor[a].r=0;
						}					
					}
									
				}
				
			
				BoisBodyMesh.vertices=TheVertex;
				BoisBodyMesh.colors=TheColor;
				
				ProcessBrule=false;
	
			}
		}

		Quaternion qrocket;

		if ( Type==4 )
		{

			// Returning here stops this whole Update for the frame, including the flip, drop and
			// draw code further down.
			if ( PauseScript.PauseStatus>0 )
				return;


			// While BoiteAllumetteManagerScript.Active is set during the flight, the rocket is
			// hidden and frozen; it reappears once that flag clears.
			if ( BoiteAllumetteManagerScript.Active && HasExploded && !Finished )
			{
				if ( RocketVisible )
				{
					TheRocket.SetActive(false);			
					RocketVisible=false;
				}

				return;
			}

			if ( !RocketVisible && HasExploded && !Finished )
			{
				TheRocket.SetActive(true);			
				RocketVisible=true;
			}

			// After the flight, once landed, the reward is paid out every fourth display frame:
			// half the remainder, at least 1. 400 is paid as 200, 100, 50, 25, 12, 6, 4, 2, 1, 1
			// and 1 (adds up to 400), and TimeOut is held at 1 until it is done.
			if ( Finished && InPlace )	
			{
				if ( ExtraScorePoint==0 )
					return;


				PlayFieldScript.TimeOut=1f;
				if ( (GameController.VblCounter_Display&3)==0 ) 
				{
					int ajscore=ExtraScorePoint/2;

					if ( ajscore==0 && ExtraScorePoint>0 )
						ajscore=1;

					ExtraScorePoint-=ajscore;
					GameController.DataOption.Score+=ajscore;
					GameGameScript.AfficheMyScoreCpt=1f;
					GameController.PlayExtra2D(GameController.GCO.SOUND_ok, 0.25f, 1.2f);		
				}

				return;
			}

			if ( !HasExploded )
			{
				// Any first burn of segment 1 or 2 leaves its counter under 10000 and starts the
				// event.
				if ( SegmentColorInt[1]<10000 || SegmentColorInt[2]<10000 )		
				{			
					HasExploded=true;		
					GameScript.InsertExplosion(TheRocket.transform.position-new Vector3(0,0.5f,0));
					TheBase.renderer.material=GameController.GCO.PlatformBruleMat;
					
					if ( !EventAlreadyPlayed )
					{
						// Detached so the rocket can fly in world space independently of this
						// piece; OnDestroy cleans it up.
						TheRocket.transform.parent=null; // !!! se libere de son parent !!!		
						Engine.SetActive(true);
						DelayTakeOff=0.1f;			
						NextTargetFuse=TheRocket.transform.position+new Vector3(0,15,0);				
						SpeedFusee=2;			
						// Random horizontal up vector, used only as the roll reference for
						// LookRotation.
						FuseeUpward=Quaternion.Euler(0,Random.Range(0,360),0)*Vector3.forward;			
						NavigationTimeout=2;
	
						GameController.PlayExtra3D( TheRocket.transform.position, GameController.GCO.SOUND_fusee, 1f, 0.2f );

					}
					else
					{
						// When the event already happened in an earlier session, burning just ends
						// it with no flight or score.
						Finished=true;
					}
					GameController.DataOption.RocketAlreadyBurned=1;
				}
			}

			// Flight step: turn toward NextTargetFuse by dt*SpeedFusee*0.1, move forward
			// SpeedFusee*dt, never drop below y 8 while descending, and accelerate 8 per second,
			// capped at 16 for the first 3 seconds.
			if ( HasExploded && !Finished )
			{
				PlayFieldScript.TimeOut=1f;
				
				RocketIsActive=true;
				
				
				qrocket=TheRocket.transform.rotation;
				
				Vector3 v = TheRocket.transform.position;				
				
				Quaternion qR=Quaternion.LookRotation(NextTargetFuse-v,FuseeUpward);
				
				qrocket=Quaternion.Lerp(qrocket,qR,dt*SpeedFusee*0.1f);	
				
				Vector3 direction=qrocket*new Vector3(0,0,dt*SpeedFusee);
				v+=direction;
				
				if ( v.y<8 && direction.y<0 )
					v.y=8;
				
				SpeedFusee+=dt*8;
				
				if ( DelayTakeOff<3.0f && SpeedFusee>16 )
					SpeedFusee=16;
				
				TheRocket.transform.rotation=qrocket;
				TheRocket.transform.position=v;
				
				
				DelayTakeOff+=dt;
				
				NavigationTimeout+=dt;
				
				// NavigationTimeout starts at 2, so the first flight frame already retargets,
				// replacing the 15-up target with (0,20,0). After 3 seconds the target becomes a
				// point 5 up and 10 to the far side of the camera in x and z, which carries the
				// rocket close past it.
				if ( NavigationTimeout>2f )
				{
					FuseeUpward=Quaternion.Euler(0,Random.Range(0,45),0)*FuseeUpward;					
					NavigationTimeout=0;				
					NextTargetFuse=new Vector3(0,20,0);
					
					if ( DelayTakeOff>3.0f )
					{
						float xx=0;
						float zz=0;
						
						if ( v.z>GameController.TheCamera.transform.position.z ) 
							zz=-10;
						else 
							zz=10;
						
						if ( v.x>GameController.TheCamera.transform.position.x ) 
							xx=-10;
						else 
							xx=10;
						
						NextTargetFuse=GameController.TheCamera.transform.position+new Vector3(xx,5,zz);
					}
					
					GameController.PlayExtra3D(TheRocket.transform.position, GameController.GCO.SOUND_fusee, 1f, Random.Range(0.4f,0.7f));
					
				}
				
				// Camera shake inside 40 units: distance times 0.0125, inverted, so at 20 units
				// the shake is at least 0.75.
				Vector3 tocamera=(v-GameController.TheCamera.transform.position);			
				float ClocheDist=tocamera.magnitude;
				ClocheDist*=0.0125f;				
				
				if ( ClocheDist<0.5f )
				{					
					ClocheDist=1-ClocheDist;										
					if ( ClocheDist>GameScript.AutoCameraChoc )
						GameScript.AutoCameraChoc=ClocheDist;					
				}
				
				// Ends once the rocket is above the camera after 3 seconds. The reward uses
				// integer division: BetMultiplicateur 2 and NumeroTentative 3 give 800/3 = 266.
				if ( DelayTakeOff>3.0f && HasExploded && !Finished )
				{
					if ( v.y>GameController.TheCamera.transform.position.y+1 )
					{
						TheRocket.SetActive(false);
						
						Finished=true;
						RocketIsActive=false;
						GameController.PlayExtra3D( TheRocket.transform.position, GameController.GCO.SOUND_explo, 1f, 0.8f);
						GameScript.AutoCameraChoc=1;
						GameScript.InsertPointLight(TheRocket.transform.position,new Color(1.0f,0.6f,0,1),100,2,1f);

						ExtraScorePoint+=400*GameController.DataOption.BetMultiplicateur/GameController.DataOption.NumeroTentative;
					}
				}
			}
			








		}


		if ( Type==5 )
		{

			if ( Finished && InPlace )
				return;


			if ( PauseScript.PauseStatus>0 )
				return;



			if ( BoiteAllumetteManagerScript.Active && HasExploded && !Finished )
			{
				if ( CoffreVisible )
				{
					TheCoffre.SetActive(false);
					TheDoorCoffre.SetActive(false);
					CoffreVisible=false;
				}
				
				return;
			}



			if ( !CoffreVisible && HasExploded && !Finished )
			{
				TheCoffre.SetActive(true);
				TheDoorCoffre.SetActive(true);
				CoffreVisible=true;
			}

			// Same trigger as the rocket. The TNT child is hidden in every case, and the burnt
			// state is stored in DataOption.
			if ( !HasExploded )
			{
				if ( SegmentColorInt[1]<10000 || SegmentColorInt[2]<10000 )		
				{			
					HasExploded=true;		
					GameScript.InsertExplosion(TheCoffre.transform.position-new Vector3(0,0.5f,0));
					TheBase.renderer.material=GameController.GCO.PlatformBruleMat;

					GameController.GetChild(this.gameObject,"TNT").SetActive(false);
					
					if ( !EventAlreadyPlayed )
					{
						TheCoffre.transform.parent=null; // !!! se libere de son parent !!!		
						TheDoorCoffre.transform.parent=null; // !!! se libere de son parent !!!		

						DelayTakeOff=0f;			




						// Both parts are thrown toward the camera, the body at 14 units per second
						// and the door at 19.
						DirectionCoffre=Quaternion.LookRotation(GameController.TheCamera.transform.position-TheCoffre.transform.position)*new Vector3(0,0,14);
						DirectionDoor=Quaternion.LookRotation(GameController.TheCamera.transform.position-TheCoffre.transform.position)*new Vector3(0,0,19);
												
						SpeedFusee=0;			
						CoffreSlowMo=1;
						CoffreRotation=TheCoffre.transform.rotation;
						GameController.PlayExtra3D( TheCoffre.transform.position, GameController.GCO.SOUND_fusee, 1f, 0.2f );




		
						// Spawns CoffreTotalBonus pooled bonus objects, each aimed at a random
						// spot 7.5 units around the camera and set 16 to 18 units out from the
						// Coffre; a null from the pool skips that one.
						for( int a=0;a<GameController.DataOption.CoffreTotalBonus  ;a++ )
						{
							Vector3 ppp=GameController.TheCamera.transform.position;
							
							Vector3 rr=(Quaternion.Euler(0,Random.Range(0,360),0)*new Vector3(0,0,7.5f));
							rr.y=0;
							ppp+=rr;
							
							Vector3 TargetScreen= ( Quaternion.LookRotation(ppp-TheCoffre.transform.position)* new Vector3(0,0,Random.Range(16f,18f)));
							
							

							Quaternion RotationStart=Quaternion.LookRotation(Random.onUnitSphere);							
							
							GameObject me=GameController.FromDynamic(GameScript.IndexDynamicAllumetteBonus, 20);
							if ( me!=null )
							{
								me.transform.localScale=new Vector3(0.6f,0.6f,0.6f);
								AllumetteBonusScript abs=me.GetComponent<AllumetteBonusScript>();
								abs.Init(TheCoffre.transform.position-new Vector3(0,2+Random.Range(0,3),0),RotationStart,1, 0, TargetScreen, TheCoffre.transform.position+new Vector3(0,2,0), DirectionCoffre, true );
								me.SetActive(true);					
							}
						}




					
					}
					else
					{
						Finished=true;
					}
					GameController.DataOption.CoffreAlreadyBurned=1;
				}
			}


			if ( HasExploded && !Finished )
			{
				PlayFieldScript.TimeOut=1f;
				
				CoffreIsActive=true;

				DelayTakeOff+=dt;
					
				Vector3 v = TheCoffre.transform.position;	
				Vector3 v2 = TheDoorCoffre.transform.position;	

				// Slow motion by distance to the camera: distance over 40, clamped to 0 to 1, so
				// at 20 units the parts move at half speed, fall slower and spin slower.
				float gdist=(v-(GameController.TheCamera.transform.position)).magnitude/40;
				
				if ( gdist>1)
					gdist=1;

				if ( gdist<0 )
					gdist=0;
				
				CoffreSlowMo=gdist;

				v+=DirectionCoffre*dt*CoffreSlowMo;
				v2+=DirectionDoor*dt*CoffreSlowMo;
				
				CoffreAjoutRotation=Quaternion.Euler(0,120*dt*CoffreSlowMo,0);
				TheDoorCoffre.transform.rotation*=CoffreAjoutRotation;				
				// The body rotation blends from its start rotation toward identity as it nears the
				// camera.
				TheCoffre.transform.rotation=Quaternion.Lerp(Quaternion.identity,CoffreRotation,CoffreSlowMo);

				// Gravity on both velocities grows each frame, since SpeedFusee rises 4 per
				// second.
				DirectionCoffre.y-=dt*SpeedFusee*(CoffreSlowMo+0.1f);
				DirectionDoor.y-=dt*SpeedFusee*(CoffreSlowMo+0.1f);
				SpeedFusee+=dt*4;

				// The floor at y 2 only applies to the body. Once the body is there and falling,
				// both parts explode and the event ends.
				if ( v.y<2 )
					v.y=2;
				
				TheCoffre.transform.position=v;
				TheDoorCoffre.transform.position=v2;
							

				
				if ( v.y<=2 && DirectionCoffre.y<0 && HasExploded && !Finished )
				{
					
					GameScript.InsertExplosion(TheCoffre.transform.position-new Vector3(0,0.5f,0));
					GameScript.InsertExplosion(TheDoorCoffre.transform.position-new Vector3(0,0.5f,0));
					TheCoffre.SetActive(false);
					TheDoorCoffre.SetActive(false);
						
					Finished=true;
					CoffreIsActive=false;
					GameController.PlayExtra3D( TheCoffre.transform.position, GameController.GCO.SOUND_explo, 1f, 0.8f);
					GameController.PlayExtra3D( TheDoorCoffre.transform.position, GameController.GCO.SOUND_explo, 1f, 0.8f);

					GameScript.AutoCameraChoc=1;

					GameScript.InsertPointLight(TheCoffre.transform.position,new Color(1.0f,0.6f,0,1),100,2,1f);
					GameScript.InsertPointLight(TheDoorCoffre.transform.position,new Color(1.0f,0.6f,0,1),100,2,1f);
				}
				
			}

		}





		if ( Type==6 )
		{
			if ( PauseScript.PauseStatus>0 )
				return;


		

			// Pays the ferris reward out like the rocket's, but without waiting for Finished or
			// landing; TimeOut is held at 1 meanwhile.
			if ( ExtraScorePoint>0 )
			{
				PlayFieldScript.TimeOut=1f;
				if ( (GameController.VblCounter_Display&3)==0 ) 
				{
					int ajscore=ExtraScorePoint/2;

					if ( ajscore==0 && ExtraScorePoint>0 )
						ajscore=1;

					ExtraScorePoint-=ajscore;
					GameController.DataOption.Score+=ajscore;
					GameGameScript.AfficheMyScoreCpt=1f;
					GameController.PlayExtra2D(GameController.GCO.SOUND_ok, 0.25f, 1.2f);
				}
			}

			if ( !HasExploded )
			{
				if ( SegmentColorInt[1]<10000 || SegmentColorInt[2]<10000 )		
				{			
					HasExploded=true;		
					GameScript.InsertExplosion(TheFerry.transform.position-new Vector3(0,0.5f,0));
					TheBase.renderer.material=GameController.GCO.PlatformBruleMat;

					SpeedFusee=0;			
					Finished=false;
	

					GameController.GetChild(this.gameObject,"PointLight").SetActive(true);

					DelayTakeOff=0;
					
					// Reward of 250 scaled by bet over attempt, with integer division; the circus
					// music then has 7 seconds to play.
					ExtraScorePoint+=250*GameController.DataOption.BetMultiplicateur/GameController.DataOption.NumeroTentative;
					StartMusicCircus();
					FerryWheelMusic=7;
				}

			}
			else
			{					
				// If the global TimeOut runs out first, the wheel stops its lights and forces the
				// music counter to 0.
				if ( PlayFieldScript.TimeOut<=0 && !Finished )
				{
					Finished=true;
					GameController.GetChild(this.gameObject,"PointLight").SetActive(false);

					while ( MusicCircusCpt>0 )
					{
						StopMusicCircus();
					}
				}



				// While running the wheel speeds up by 8 per second and the light blinks every 0.5
				// seconds; after 7 seconds the music stops and the event ends.
				if ( !Finished )
				{
					SpeedFusee+=8*dt;


					DelayTakeOff+=dt;

					if ( DelayTakeOff>0.5f )
					{
						GameObject pp=GameController.GetChild(this.gameObject,"PointLight");
						pp.SetActive(!pp.activeSelf);
						DelayTakeOff=0f;
					}

					if ( FerryWheelMusic>0 )
					{
						FerryWheelMusic-=dt;
						if ( FerryWheelMusic<=0 )
						{
							FerryWheelMusic=0;
							StopMusicCircus();
							Finished=true;
							GameController.GetChild(this.gameObject,"PointLight").SetActive(false);
						}
					}
						
				}
				else
				{
					// After finishing, the speed decays 1 per second, so the wheel coasts down
					// from at most 10 degrees per second instead of stopping at once.
					SpeedFusee-=1*dt;
				}




				if ( SpeedFusee>10f )
					SpeedFusee=10f;
				if ( SpeedFusee<0f )
					SpeedFusee=0f;

				TheWheelRot.transform.Rotate( Vector3.back, dt*SpeedFusee );
			}

		}


		if ( Type==7 )
		{






			// Blinking runs even after the spin ends; once TimeOut reaches 0 the mode becomes 10
			// and the lights go dark.
			if ( RoueClignoteMode!=0 )
			{
				RoueClignoteCpt+=dt;
				if ( RoueClignoteCpt>=RoueClignoteDelay )
				{
					RoueClignoteCpt-=RoueClignoteDelay;
					if ( PlayFieldScript.TimeOut<=0f)
						RoueClignoteMode=10;
					
					ClignoteRoue();
				}
			}


			if ( Finished && InPlace )
				return;


			if ( PauseScript.PauseStatus>0 )
				return;

			
			if ( BoiteAllumetteManagerScript.Active )
				return;

			// Spinning is paused while GameGameScript.VentiloInProgress is set.
			if ( GameGameScript.VentiloInProgress )
				return;

			if ( !HasExploded )
			{
				if ( SegmentColorInt[1]<10000 || SegmentColorInt[2]<10000 )		
				{			
					HasExploded=true;		
					GameScript.InsertExplosion(TheRoueTourne.transform.position-new Vector3(0,0.5f,0));


					// Direction toward the maximum-zoom camera position, used later as the bonus
					// launch direction.
					DirectionCoffre=Quaternion.LookRotation(GameGameScript.TheCamMaxZoomPos-TheRoueTourne.transform.position)*new Vector3(0,0,14);

					if ( !EventAlreadyPlayed )
					{

						DelayTakeOff=0f;	
						// Random.Range with int arguments gives 250 to 399 degrees per second.
						SpeedRoueFortune=Random.Range(250,400);
						RoueFortuneSegment=0;
						RouePointeAngle=0f;
						ClignoteRoue();
						RoueClignoteDelay=0.5f;
						RoueClignoteCpt=0;

						// The camera jump is only claimed when no other event already holds it.
						if ( !GameGameScript.CamJumpEnable )
						{
						GameGameScript.CamJumpEnable=true;
						GameGameScript.CamJumpTargetPosition=TheRoueTourne.transform.position+new Vector3(0f,22f,0f);
						GameGameScript.CamJumpEnableLookTarget=false;
						}

						while ( MusicCircusCpt>0 )
						{
							StopMusicCircus();
						}
					}
					else
					{
						Finished=true;
					}
					GameController.DataOption.RoueAlreadyBurned=1;
				}
			}



			if ( HasExploded && !Finished )
			{
				PlayFieldScript.TimeOut=1f;
				
				RoueIsActive=true;

				DelayTakeOff+=dt;

				if ( AngleRoueFortune>=360 )
					AngleRoueFortune-=360;

				// The wheel has 24 slots of 15 degrees; at 97.3 degrees spot is 6 and sspot 7.
				int spot=(int)(AngleRoueFortune/15);
				int sspot=((int)AngleRoueFortune)%15;


				if ( spot>=24 )
					spot-=24;
				if ( spot<0 )
					spot+=24;

				float inccpt=0;
				
				// Once the speed is at 30 or below, the wheel stops advancing in the middle third
				// of a slot (sspot 5 to 10), so it always comes to rest mid-slot.
				if (  sspot<5 || sspot>10 || SpeedRoueFortune>30 ) // si la vitesse est supérieur ne pas la changer
					AngleRoueFortune+=SpeedRoueFortune*dt;


				

				RouePointeAngle-=dt*180f;
				if ( RouePointeAngle<0f )
					RouePointeAngle=0f;


				// Each slot crossed adds extra braking, kicks the pointer to 90 degrees and, once
				// per frame, plays a tick.
				while ( RoueFortuneSegment!=spot )
				{
					RoueFortuneSegment++;
					if ( RoueFortuneSegment>=24 )
						RoueFortuneSegment-=24;

					inccpt+=dt*24;
					RouePointeAngle=90f;
				}

				if ( inccpt>0 )
					GameController.PlayExtra3D(TheRoueTourne.transform.position, GameController.GCO.SOUND_slotwheel, 0.5f, 1f);

				// Base braking is 24 degrees per second squared, plus 12 more while held mid-slot
				// at low speed.
				inccpt+=dt*24;

				if ( SpeedRoueFortune<30 && sspot>=5 && sspot<=10 )
					inccpt+=dt*12;

				SpeedRoueFortune-=inccpt;
				
				if ( SpeedRoueFortune<0 )
					SpeedRoueFortune=0;


				TheRoueTourne.transform.rotation=Quaternion.Euler(-90,AngleRoueFortune,0);
				TheRouePointe.transform.localRotation=Quaternion.Euler(0,0,-RouePointeAngle);

				// At 4 degrees per second or less the spin ends and the camera jump is released.
				if ( Mathf.Abs(SpeedRoueFortune)<=4f)
				{
					Finished=true;
					RoueIsActive=false;

					GameGameScript.CamJumpEnable=false;
					GameGameScript.CamJumpEnableLookTarget=false;

					TheRouePointe.transform.localRotation=Quaternion.Euler(0,0,0);

					// test sur rouge ou noir
					if ( ( AngleRoueFortune>=0 && AngleRoueFortune<=90 ) || ( AngleRoueFortune>=180  && AngleRoueFortune<=270 ) )
					{
						GameController.PlayExtra3D(TheRoueTourne.transform.position, GameController.GCO.SOUND_message, 1f, 1f);
						GameScript.InsertExplosion(TheRoueTourne.transform.position-new Vector3(0,0.5f,0));
						
						
						GameObject Firework=GameController.FromDynamic( GameScript.IndexDynamicFireworkRainbow, 4);
						Firework.SetActive(true);
							
						Firework.GetComponent<MyFireWorkScript>().Init(TheRoueTourne.transform.position+new Vector3(0,0,3) , Quaternion.Euler(-90,0,0),5, 100, 0.5f );
						RoueClignoteDelay=0.25f;

						for ( int a=0;a< GameController.DataOption.RoueTotalBonus ;a++ )
						{
							Vector3 ppp=GameGameScript.TheCamMaxZoomPos;
							
							Vector3 rr=(Quaternion.Euler(0,Random.Range(0,360),0)*new Vector3(0,0,7.5f));
							rr.y=0;
							ppp+=rr;
							
							Vector3 TargetScreen= ( Quaternion.LookRotation(ppp-TheRoueTourne.transform.position)* new Vector3(0,0,Random.Range(16f,18f)));
							
							Quaternion RotationStart=Quaternion.LookRotation(Random.onUnitSphere);

							GameObject me=GameController.FromDynamic(GameScript.IndexDynamicAllumetteBonus, 20);
							if ( me!=null )
							{
								me.transform.localScale=new Vector3(0.6f,0.6f,0.6f);
								AllumetteBonusScript abs=me.GetComponent<AllumetteBonusScript>();
								abs.Init(TheRoueTourne.transform.position-new Vector3(0,2+Random.Range(0,3),0),RotationStart,1, 0, TargetScreen, TheRoueTourne.transform.position+new Vector3(0,2,0), DirectionCoffre, false );		
								me.SetActive(true);					
							}
						}
						



					}
					else
					{
						GameController.PlayExtra3D(TheRoueTourne.transform.position, GameController.GCO.SOUND_bad, 1f, 1f);
						RoueClignoteMode=10;
					}

				}




			}


		}





		if ( Type==8 )
		{

			// The train is frozen during pause, while BoiteAllumetteManagerScript.Active is set,
			// or while VentiloInProgress is set.
			if ( PauseScript.PauseStatus>0 ||  BoiteAllumetteManagerScript.Active || GameGameScript.VentiloInProgress )
				return;
	


			if ( ExtraScorePoint>0 )
			{
				PlayFieldScript.TimeOut=1f;
				if ( (GameController.VblCounter_Display&3)==0 ) 
				{
					int ajscore=ExtraScorePoint/2;
					
					if ( ajscore==0 && ExtraScorePoint>0 )
						ajscore=1;
					
					ExtraScorePoint-=ajscore;
					GameController.DataOption.Score+=ajscore;
					
					GameGameScript.AfficheMyScoreCpt=1f;
					GameController.PlayExtra2D(GameController.GCO.SOUND_ok, 0.25f, 1.2f);
				}
			}


			if ( !HasExploded )
			{
				if ( SegmentColorInt[1]<10000 || SegmentColorInt[2]<10000 )		
				{			
					HasExploded=true;		
					GameScript.InsertExplosion(TheBase.transform.position-new Vector3(0,0.5f,0));


					Finished=false;


					SpeedFusee=0;	
					// Fuel starts at 2 to 2.5. Three stars are shown; the fourth stays hidden but
					// is lifted to y 10 so it drops in when a checkpoint shows it.
					TrainCharbon=Random.Range(2,2.5f);
					NextTrainBonus=0;
					TrainRoueRotation=0f;
					TrainVapeur=0;
					TrainHorn=2;
					Etoile1.SetActive(true);
					Etoile2.SetActive(true);
					Etoile3.SetActive(true);


					Etoile1.transform.rotation=Quaternion.Euler(0,Random.value*360f,0);
					Etoile2.transform.rotation=Quaternion.Euler(0,Random.value*360f,0);
					Etoile3.transform.rotation=Quaternion.Euler(0,Random.value*360f,0);
					Etoile4.transform.rotation=Quaternion.Euler(0,Random.value*360f,0);

					Vector3 v=Etoile4.transform.localPosition;
					v.y=10f;
					Etoile4.transform.localPosition=v;



					// Only claims the camera jump when it is free, aiming 14 up and 5 back from
					// the base and looking at it.
					if ( !GameGameScript.CamJumpEnable )
					{
						GameGameScript.CamJumpEnable=true;
						GameGameScript.CamJumpTargetPosition=TheBase.transform.position+new Vector3(0f,14f,-5f);
						GameGameScript.CamJumpEnableLookTarget=false;
						GameGameScript.CamjumpTargetLookPosition=TheBase.transform.position+new Vector3(0f,1f,0f);
						GameGameScript.CamJumpTargetUpVector=Vector3.up;
						GameGameScript.CamJumpEnableLookTarget=true;
					}													

					ParticleEmitter pe=GameController.GetChild(this.gameObject,"Smoke").GetComponent<ParticleEmitter>();
					pe.emit=TrainEmittingSmoke=true;

					
					TheTrainCharbonLight.SetActive(true);
					TheTrainCharbon.renderer.material.color=new Color(1,0,0,0);
					TheTrainCharbonLight.light.intensity=1;



					// The circus music is forced off, then the music volume is halved for the
					// train.
					while ( MusicCircusCpt>0 )
					{
						StopMusicCircus();
					}
						
					GameController.SetHalfMusicVolume();
				}							
			}

			else if ( !Finished )
			{
					

				PlayFieldScript.TimeOut=1f;
				

			

				TrainIsActive=true;
				// From NbLoopGame 3 on, the simulation steps twice per frame, doubling fuel use,
				// acceleration and track speed.
				int loops=1;
				if ( GameGameScript.NbLoopGame>2 )
					loops=2;


				bool soundplayed=false;

				for ( ;loops>0;loops--  )
				{


					// Above 0.5 fuel the train accelerates 0.1 per second, otherwise it slows by
					// the same rate, while fuel drains 0.1 per second. With one step per frame and
					// fuel 2, it reaches the 1.5 cap at 15 seconds, runs out of fuel at 20, and
					// drops to 0.1 at about 29, which ends the event.
					if ( TrainCharbon>0.5f )
					{
						SpeedFusee+=0.1f*dt;

					}
					else
					{
						SpeedFusee-=0.1f*dt;
					}
					
					
					TrainCharbon-=0.1f*dt;
					
					if ( TrainCharbon<0f )
						TrainCharbon=0;
					
					// Every fourth display frame the coal glow is set to twice the fuel, capped at
					// 1, then randomised between 80 and 100 percent.
					if ( (GameController.VblCounter_Display&3)==0 ) 
					{
						
						float Light=(TrainCharbon*2);
						if ( Light>1 )
							Light=1;
						
						Light=Random.Range(Light*0.8f,Light);
						
						TheTrainCharbon.renderer.material.color=new Color(Light,0,0,0);
						TheTrainCharbonLight.light.intensity=Light;
					}
					
					if ( TrainCharbon>0.1f )
					{
						if ( !TrainEmittingSmoke )
						{
							ParticleEmitter pe=GameController.GetChild(this.gameObject,"Smoke").GetComponent<ParticleEmitter>();
							pe.emit=TrainEmittingSmoke=true;
						}
					}			
					else if ( TrainEmittingSmoke )
					{
						ParticleEmitter pe=GameController.GetChild(this.gameObject,"Smoke").GetComponent<ParticleEmitter>();
						pe.emit=TrainEmittingSmoke=false;
					}
					
					if ( SpeedFusee>1.5f )
						SpeedFusee=1.5f;
					
					if ( SpeedFusee<0f )
						SpeedFusee=0;				
					
					
					if ( SpeedFusee>0 )
					{
						TrainVapeur+=dt;
						
						// Steam puffs every 0.8/(1+speed) seconds, 0.32 at full speed; soundplayed
						// limits the puff sound to one per frame across the steps.
						if ( TrainVapeur>0.8f/(1+SpeedFusee) )
						{
							TrainVapeur=0;

							if ( !soundplayed )
								GameController.PlayExtra3D(TheTrain.transform.position, GameController.GCO.SOUND_trainvapeur, (0.5f+SpeedFusee*0.5f)*0.75f, 1+SpeedFusee*0.25f);
							soundplayed=true;
						}
					}
					
					
					// The horn sounds every 6 to 8 seconds above speed 0.3, the first time 2
					// seconds after start.
					if ( SpeedFusee>=0.3f)
					{
						TrainHorn-=dt;
						
						if ( TrainHorn<=0 )
						{
							GameController.PlayExtra3D(TheTrain.transform.position, GameController.GCO.SOUND_trainhorn, 1f, 1f);
							TrainHorn=Random.Range(6f,8f);
						}
					}
					
					Vector3 post=Vector3.zero;
					Quaternion rott = Quaternion.identity;

					// Track progress is per step, not per second: at speed 1.5 each step adds
					// 0.0375, so a full 24.4 lap takes about 651 steps.
					TrainBonusProgression+=SpeedFusee*0.025f;
					if ( TrainBonusProgression>=24.4f )
					{
						TrainBonusProgression-=24.4f;
					}
					// The checkpoint cursor runs ahead of the locomotive. Each hit adds 250 scaled
					// by bet over attempt and places a firework at the corner midpoint, turned 90
					// degrees about y around the base.
					if ( GetCheckpointBonus(TrainBonusProgression, ref post) )
					{
						ExtraScorePoint+=250*GameController.DataOption.BetMultiplicateur/GameController.DataOption.NumeroTentative;

						GameObject Firework=GameController.FromDynamic( GameScript.IndexDynamicFireworkTrain, 4);
						if ( Firework!=null )
						{
							Firework.SetActive(true);

							Firework.GetComponent<MyFireWorkScript>().Init(TheBase.transform.position+Quaternion.Euler(0,90,0)*post, Quaternion.Euler(-90,0,0),5, 50, 0.2f );
						}
					}



				
					TrainProgression+=SpeedFusee*0.025f;
					if ( TrainProgression>=24.4f )
					{
						TrainProgression-=24.4f;
					}
					
					WagonProgression+=SpeedFusee*0.025f;
					if ( WagonProgression>=24.4f )
					{
						WagonProgression-=24.4f;
					}

					WagonProgression2+=SpeedFusee*0.025f;
					if ( WagonProgression2>=24.4f )
					{
						WagonProgression2-=24.4f;
					}


					GetPositionRotationTrain(TrainProgression,ref post, ref rott );
					TrainRoueRotation+=SpeedFusee*180f*dt;


					TheTrain.transform.localPosition=post;
					TheTrain.transform.localRotation=rott;

					GetPositionRotationTrain(WagonProgression,ref post, ref rott );
					TheWagon.transform.localPosition=post;
					TheWagon.transform.localRotation=rott;

					GetPositionRotationTrain(WagonProgression2,ref post, ref rott );
					TheWagon2.transform.localPosition=post;
					TheWagon2.transform.localRotation=rott;

					// Both wheels turn 180 degrees per second per unit of speed.
					TheTrainRoue2.transform.localRotation= TheTrainRoue1.transform.localRotation=Quaternion.Euler(TrainRoueRotation,0,0);



					// Shown stars spin 180 degrees per second and ease down toward y 1.92, which
					// is how stars lifted to y 10 fall into view.
					if ( Etoile1.activeSelf )
					{
						Etoile1.transform.Rotate(Vector3.up,180f*dt);

						Vector3 v=Etoile1.transform.localPosition;
						v.y=Mathf.Lerp(v.y,1.92f,dt*2f);
						Etoile1.transform.localPosition=v;
					}

					if ( Etoile2.activeSelf )
					{
						Etoile2.transform.Rotate(Vector3.up,180f*dt);

						Vector3 v=Etoile2.transform.localPosition;
					v.y=Mathf.Lerp(v.y,1.92f,dt*2f);
						Etoile2.transform.localPosition=v;
					}

					if ( Etoile3.activeSelf )
					{
						Etoile3.transform.Rotate(Vector3.up,180f*dt);

						Vector3 v=Etoile3.transform.localPosition;
					v.y=Mathf.Lerp(v.y,1.92f,dt*2f);
						Etoile3.transform.localPosition=v;
					}

					if ( Etoile4.activeSelf )
					{
						Etoile4.transform.Rotate(Vector3.up,180f*dt);

						Vector3 v=Etoile4.transform.localPosition;
					v.y=Mathf.Lerp(v.y,1.92f,dt*2f);
						Etoile4.transform.localPosition=v;
					}


				}
				
				// Ends once the fuel is empty and the speed is at 0.1 or less: smoke, glow and
				// stars off, camera released and music volume restored.
				if ( TrainCharbon<=0 && SpeedFusee<=0.1f )
				{
					Finished=true;
					TrainIsActive=false;

					GameGameScript.CamJumpEnable=false;
					GameGameScript.CamJumpEnableLookTarget=false;



					ParticleEmitter pe=GameController.GetChild(this.gameObject,"Smoke").GetComponent<ParticleEmitter>();
					pe.emit=false;

					
					GameScript.InsertExplosion(TheBase.transform.position-new Vector3(0,0.5f,0));
					
					TheTrainCharbonLight.SetActive(false);
					TheTrainCharbon.renderer.material.color=new Color(0,0,0,0);
					GameController.SetNormalMusicVolume();


					Etoile1.SetActive(false);
					Etoile2.SetActive(false);
					Etoile3.SetActive(false);
					Etoile4.SetActive(false);
				}
				
			}
		}





		// Runs two integration steps per frame with the full dt each, so the flip plays at double
		// rate. Rising, the piece pitches at 200 degrees per second; falling, gravity grows with
		// the fall speed and the rotation eases toward QFlip.
		if ( IsFlipping )
		{
			GameGameScript.BusyFlippingCpt=4;

			for ( int a=0;a<2;a++ )
			{
				Pos.y+=FlipGravity*dt;
				FlipGravity-=dt*22;
				
				if ( FlipGravity<0 )
				{
					FlipGravity-=dt*(2+Mathf.Abs(FlipGravity));		
					transform.rotation=Quaternion.Lerp(transform.rotation,QFlip, dt*4);	
				}
				else
				{
					Quaternion mqRot=transform.rotation;
					mqRot*=Quaternion.Euler(dt*-200,0,0);
					transform.rotation=mqRot;
				}
			}


			// Landing snaps back to the rest height and the target rotation and lets the piece be
			// flipped again.
			if ( Pos.y<PosOriginal.y )
			{
				Pos.y=PosOriginal.y;
				FlipGravity=0;
				IsFlipping=false;
				CanBeFlipped=true;
				transform.rotation=QFlip;

				GameController.PlayExtra3D(transform.position,GameController.GCO.SOUND_end_flip, 0.5f, 1);
			}

			transform.position=Pos;
		}






		if ( InPlace )
		{




			// Bobbing moves only the transform, by up to 0.5 at 2.5 radians per second, so Pos and
			// the rest height stay unchanged.
			if ( ChallengeMode>0 )
			{
				float sin=Mathf.Sin(SinusAngle)*0.5f;
				SinusAngle+=dt*2.5f;
				Vector3 v=Pos;
				v.y+=sin;
				transform.position=v;
			}

			// Graphics.DrawMesh draws for one frame only, so the stick must be submitted every
			// Update.
			if ( Type<4 )			
				Graphics.DrawMesh( BoisBodyMesh, transform.position, transform.rotation, TheBoisMat, 0 );

			return;
		}


		
		
		// The drop eases toward the rest height and also falls a fixed 50 units per second, so a
		// lift of ajy lands in well under a second.
		Pos.y=Mathf.Lerp(Pos.y,PosOriginal.y,dt);

		Pos.y-=dt*50;

		// Event children are offset by the current height above rest while the piece drops.
		if ( Type==4 )
		{
			TheRocket.transform.localPosition=OriginalOffsetFusee+new Vector3(0,Pos.y-PosOriginal.y,0);
		}

		if ( Type==5 )
		{
			TheCoffre.transform.localPosition=OriginalOffsetCoffre+new Vector3(0,Pos.y-PosOriginal.y,0);
		}

		if ( Type==6 )
		{
			TheFerry.transform.localPosition=OriginalOffsetFerry+new Vector3(0,Pos.y-PosOriginal.y,0);
		}


		// Landing ends the drop: InPlace is set, PlayFieldScript.TotalPlaced is decremented once,
		// flipping is enabled, and the child offsets are restored.
		if ( Pos.y < PosOriginal.y )
		{
			Pos=PosOriginal;
			InPlace=true;
			PlayFieldScript.TotalPlaced--;
			CanBeFlipped=true;
			GameController.PlayExtra3D(transform.position, GameController.GCO.SOUND_end_flip, 0.5f, 1);
			
			if ( Type==4 )
			{
				TheRocket.transform.localPosition=OriginalOffsetFusee;
			}
			if ( Type==5 )
			{
				TheCoffre.transform.localPosition=OriginalOffsetCoffre;
			}
			if ( Type==6 )
			{
				TheFerry.transform.localPosition=OriginalOffsetFerry;
			}
		}
		

		transform.position=Pos;
		
		// Sticks are also drawn while dropping, since the InPlace branch above is skipped until
		// landing.
		if ( Type<4 )
			Graphics.DrawMesh( BoisBodyMesh, transform.position, transform.rotation, TheBoisMat, 0 );
	}
}
