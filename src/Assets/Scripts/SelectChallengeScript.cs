/*
 * Runs the paid "dare" screen, one frame at a time, as a small state machine stored in static
 * fields. Begin sets up the scrolling table, the light, the challenge cost, the prize roll and a
 * hidden wheel. Run is then called every frame and moves through the phases in this order: 0, 1,
 * 2, 3, 6, 7, 4, 5. Run returns 0 to keep going, 1 when the player declines, 2 once a challenge is
 * chosen and 3 on quit to title. End releases what Begin and Run created.
 */
using UnityEngine;

public static class SelectChallengeScript {

private static Material ScrollMat;
private static Vector2 OffsetScroll = Vector2.zero;

/// <summary>
/// Current phase of Run's switch; Begin resets it to 0.
/// </summary>
private static byte ThePhase;

private static float PosPersoX;

/// <summary>
/// Icon handles from IconManagerScript, where -1 means no icon is shown, so End and Run only remove
/// or poll handles that are 0 or more.
/// </summary>
private static int GAME_handle_button_store;
private static int GAME_handle_button_yes;
private static int GAME_handle_button_no;

private static float SpeedScrolling;

private static GameObject PointLight = null;

public static int CostChallenge = 20;

/// <summary>
/// The match total the player should reach once the cost is paid, computed when Yes is accepted;
/// phase 2 drains the stock until the live total equals it.
/// </summary>
private static int CopyStartPaidAllumette;
/// <summary>
/// Locked sound channel of the counting loop, where -1 means not playing.
/// </summary>
private static int CopyStartPaidAllumetteChannel = -1;

/// <summary>
/// Reused as a timer by phases 2, 3 and 5, and reset to 0 at each handover.
/// </summary>
private static float CopyStartPaidAllumetteDelay = 0.0f;

/// <summary>
/// Direction of the finger cursor in phase 6, +1 or -1; phase 7 reuses it as a 0-to-1 second timer.
/// </summary>
private static float DirectionMain;

private static GameObject SelectRoue = null;
private static GameObject TheRoueTourne = null;
private static GameObject TheRoueBras = null;
private static GameObject TheRouePointe = null;

/// <summary>
/// Wheel angle in degrees; phase 4 wraps it into 0..360 and reads 24 segments of 15 degrees from
/// it.
/// </summary>
private static float AngleRoueFortune = 0f;
private static float SpeedRoueFortune = 0f;

/// <summary>
/// Last segment index, 0 to 23, that the pointer has clicked past.
/// </summary>
private static int RoueFortuneSegment = 0;

private static float RouePointeAngle = 0.0f;

/// <summary>
/// Chosen challenge from 1 to 4 (the wheel quadrant), or -1 before the wheel has turned.
/// </summary>
public static int ChallengeChoice = -1;

/// <summary>
/// Prize tier 0 to 3, re-rolled by Begin.
/// </summary>
public static int ChallengeCadeau = 3;

/// <summary>
/// Scratch corner positions and colours shared by every Insert2DBox call, filled just before each
/// call.
/// </summary>
private static Vector3[] Spos = new Vector3[4];
private static Color[] Scol = new Color[4];
private static Vector2 ScaleSPRDARE = new Vector2(1f,1f);

/// <summary>
/// Converts a point in the virtual screen space (PROJECTION_SCREEN_SIZE width by height) to camera
/// pixels, then to world space; z is passed through as the distance in front of the camera.
/// </summary>
private static Vector3 Get3DPos(Vector3 pos2d){
	pos2d.y = pos2d.y / SpriteRenderer.PROJECTION_SCREEN_SIZE_HEIGHT;
	pos2d.x = pos2d.x / SpriteRenderer.PROJECTION_SCREEN_SIZE_WIDTH;
	pos2d.x = pos2d.x * GameController.TheCamera.camera.pixelWidth;
	pos2d.y = pos2d.y * GameController.TheCamera.camera.pixelHeight;
	return(GameController.TheCamera.camera.ScreenToWorldPoint(pos2d));
}

/// <summary>
/// Shifts a position by the camera's x and z only, leaving its height unchanged.
/// </summary>
private static Vector3 CompensateCamPos(Vector3 pointlightpos){
	Vector3 Compensate = GameScript.TheCamPos;
	Compensate.y = 0.0f;
	return(pointlightpos+Compensate);
}

/// <summary>
/// Must run before Run, since Run writes to ScrollMat and SelectRoue without checking them for
/// null.
/// </summary>
public static void Begin(){
	GameController.PlayMusic(GameController.MUSIC.MUSIC_dare_me,false);
	// construit un scrolling anim
	GameObject ClickTableGameObject = GameController.DynamicObject[GameScript.IndexDynamicTable];
	ScrollMat = ClickTableGameObject.renderer.material;

	Vector3 pos = PlayFieldScript.GetStartCamPos();
	pos.y = 20.0f;
	// The light starts over the play field at height 20; Run moves it each phase.
	PointLight = GameScript.InsertPointLight(pos,new Color(1.0f,1.0f,1.0f,1.0f),70f,8f,0);

	ThePhase=0;
	// The character starts off screen at x 1000 and slides to 400 in phase 0.
	PosPersoX=1000;
	GameGameScript.SpriteOverlay = GameScript.SpriteOverlay;
	GAME_handle_button_yes = GAME_handle_button_store = GAME_handle_button_no= -1;
	
	// Cost rounds up to the next multiple of 5, strictly above the raw value: raw 37 gives 37/5=7,
	// then 8, then 40; raw 40 gives 45. Each completed game adds 250 before the clamp to 20..200.
	CostChallenge = GameController.DataOption.Level+(GameController.DataOption.CompletetedGame * 250);
	CostChallenge /= 5;
	CostChallenge ++;
	CostChallenge *= 5;

	if(CostChallenge<20){
		CostChallenge = 20;
	}
	
	if(CostChallenge>200){
		CostChallenge = 200;
	}

	GameController.PlayExtra2D(GameController.GCO.SOUND_fouit,1.0f,1.0f);
	
	SpeedScrolling = 4.0f;
	// The wheel prefab is spawned hidden, and its three children are cached for phase 4 to rotate.
	SelectRoue = (GameObject)GameObject.Instantiate(Resources.Load("SelectRouePrefab"),new Vector3(0.0f,35.0f,3.5f),Quaternion.Euler(0,90,0));
	TheRoueTourne = GameController.GetChild(SelectRoue,"rouetourne");
	TheRoueBras = GameController.GetChild(SelectRoue,"bras");
	TheRouePointe = GameController.GetChild(SelectRoue,"pointe");
	SelectRoue.SetActive(false);
	ChallengeChoice = -1;
	
	// Random.Range with ints gives 0..99, so the tiers below get 41, 39, 10 and 10 chances in 100.
	int raf = Random.Range(0,100);
	ChallengeCadeau = 0;

	if((raf >= 0)&&(raf<=40)){
		ChallengeCadeau = 0;
	}
	if((raf >= 41)&&(raf<=79)){
		ChallengeCadeau = 1;
	}
	if((raf >= 80)&&(raf<=89)){
		ChallengeCadeau = 2;
	}
	if((raf >= 90)&&(raf<=99)){
		ChallengeCadeau = 3;
	}
	// Language 4 draws the dare sprite at 90% width, as phase 0 does for the store button.
	if(GameController.Language == 4){
		ScaleSPRDARE.x = 0.9f;
	}
}

public static void End(){
	GameController.PlayMusic(GameController.MUSIC.MUSIC_none,false);
	ScrollMat = null;
	if(PointLight != null){
		PointLight.GetComponent<PointLightScript>().Stop();
	}
	PointLight = null;
	GameGameScript.SpriteOverlay = null;

	// Only icons still on screen are removed; accepting the dare has already removed them and set
	// the handles to -1.
	if(GAME_handle_button_store >=0){
		IconManagerScript.RemoveIcon(GAME_handle_button_store);
	}
	if(GAME_handle_button_yes >=0){
		IconManagerScript.RemoveIcon(GAME_handle_button_yes);
	}
	if(GAME_handle_button_no >=0){
		IconManagerScript.RemoveIcon(GAME_handle_button_no);
	}
	
	// Drops the cached wheel children along with the wheel so that no reference to the destroyed
	// object remains.
	Object.Destroy(SelectRoue);
	SelectRoue = null;
	TheRoueTourne = null;
	TheRoueBras = null;
	TheRouePointe = null;
	
	// Turns off shake-to-open and resets the back and pause flags so the next screen starts
	// without a pending back press.
	GameScript.AllowShakingStore = false;
	SaveDataScript.SaveOption();
	Resources.UnloadUnusedAssets();
	PauseScript.BackHasBeenPressed = false;
	PauseScript.BackIsExit = false;
	PauseScript.BackRebond = true;
	PauseScript.CanPause = false;
}

private static void affiche_cost_challenge(){
	GameScript.SpriteOverlay.SetRenderingParametersIndex(5);
	GameScript.SpriteOverlay.Insert2DSprite32CenterScale(new Vector3(400,730,1),0.6f,0.8f,(int)EnumSprite.SPR.SPR_cost_to_play);
	GameScript.SpriteOverlay.SetRenderingParametersIndex(0);
	// Draws the cost as a number beside a match icon, placed below the "cost to play" sprite.
	GameGameScript.AfficheNumberFoisAllumette(360,790,0.7f,CostChallenge);
}

/// <summary>
/// Draws the player's current match total at height ystock; phase 2 passes the moving PosPersoX
/// here, so the line slides while the total counts down.
/// </summary>
private static void affiche_stock(float ystock){
	GameScript.SpriteOverlay.Insert2DSprite32CenterScale(new Vector3(220,ystock-32,1),0.28f,(int)EnumSprite.SPR.SPR_miniature_red);
	GameScript.SpriteOverlay.SetRenderingParametersIndex(5);
	GameScript.SpriteOverlay.Insert2DSprite32(new Vector3(310,ystock-32,1),new Vector3(0.7f,0.7f,0.7f),(int)EnumSprite.SPR.SPR_egal);
	GameScript.SpriteOverlay.SetRenderingParametersIndex(0);
	GameGameScript.AfficheNumberFoisAllumette(450,ystock,0.7f,GameGameScript.MyTotalAllumette());
}

/// <summary>
/// Draws the four challenge names stacked 100 units apart from y 800; only the one at index
/// ChallengeChoice-1 is opaque and enlarged by 10%, and with -1 none is.
/// </summary>
private static void affiche_liste_choix(){
	Color32 HIGH = new Color32(255,255,255,255);
	Color32 LOW = new Color32(255,255,255,96);
	for(int f=0;f<4;f++){
		Color32 fcol = LOW;
		float scaleLarge = 1.0f;
		if(f == ChallengeChoice-1){
			fcol = HIGH;
			scaleLarge = 1.1f;
		}
		GameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(new Vector3(400,800+(100*f),1),scaleLarge,scaleLarge,fcol,(int)EnumSprite.SPR.SPR_challenge_time_challenge+f);		
	}
}



/// <summary>
/// Two red gradients down the left and right edges, opaque at 0.3 on the outer side and fading to
/// clear 66 units inward.
/// </summary>
private static void affiche_bars(){
	GameScript.SpriteOverlay.SetRenderingParametersIndex(2);

	Spos[0] = new Vector3(-2,-2f,1f);
	Spos[1] = new Vector3(64,-2f,1f);
	Spos[2] = new Vector3(-2,1282f,1f);
	Spos[3] = new Vector3(64,1282f,1f);

	Scol[0] = new Color(1f,0f,0f,0.3f);
	Scol[1] = new Color(1f,0f,0f,0);
	Scol[2] = new Color(1f,0f,0f,0.3f);
	Scol[3] = new Color(1f,0f,0f,0);
	
	GameScript.SpriteOverlay.Insert2DBox(Spos,Scol);
	
	Spos[0] = new Vector3(802,-2f,1f);
	Spos[1] = new Vector3(736,-2f,1f);
	Spos[2] = new Vector3(802,1282f,1f);
	Spos[3] = new Vector3(736,1282f,1f);

	Scol[0] = new Color(1f,0f,0f,0.3f);
	Scol[1] = new Color(1f,0f,0f,0);
	Scol[2] = new Color(1f,0f,0f,0.3f);
	Scol[3] = new Color(1f,0f,0f,0);

	GameScript.SpriteOverlay.Insert2DBox(Spos,Scol);

}



/// <summary>
/// Nineteen bars, 38 units apart, centred on x 400 (from 58 to 742) at y 900. The value sizebar = 9
/// - |9 - f| is 0 at both ends and 9 in the middle, so the middle bar is 45 units taller and pure
/// red, while the end bars are yellow.
/// </summary>
private static void affiche_bar_energy(){
	GameScript.SpriteOverlay.SetRenderingParametersIndex(2);
	
	float sizebarenergy = 19.0f;
	
	float px = 400.0f-38f*9f;
	float py = 900f;
	for(int f=0;f<sizebarenergy;f++){
		float sizebar = ((sizebarenergy-1)/2)-Mathf.Abs(((sizebarenergy-1)/2)-f);
		
		Color fcol = new Color(1.0f,1.0f-(sizebar/((sizebarenergy-1)/2)),0.0f,1.0f);
		
		sizebar *= 5f;
		
		Spos[0] = new Vector3(px-15,py-20-sizebar,1f);
		Spos[1] = new Vector3(px+15,py-20-sizebar,1f);
		Spos[2] = new Vector3(px-15,py+20+sizebar,1f);
		Spos[3] = new Vector3(px+15,py+20+sizebar,1f);
		
		Scol[0] = new Color(0.0f,0.0f,0.0f,1.0f);
		Scol[1] = new Color(0.0f,0.0f,0.0f,1.0f);
		Scol[2] = new Color(0.0f,0.0f,0.0f,1.0f);
		Scol[3] = new Color(0.0f,0.0f,0.0f,1.0f);
		
		GameScript.SpriteOverlay.Insert2DBox(Spos,Scol);
		

		Spos[0] = new Vector3(px-10,py-15-sizebar,1f);
		Spos[1] = new Vector3(px+10,py-15-sizebar,1f);
		Spos[2] = new Vector3(px-10,py+15+sizebar,1f);
		Spos[3] = new Vector3(px+10,py+15+sizebar,1f);

		Scol[0] = fcol;
		Scol[1] = fcol;
		Scol[2] = fcol;
		Scol[3] = fcol;
		
		GameScript.SpriteOverlay.Insert2DBox(Spos,Scol);
		
		px += 38;
		
	}

	GameScript.SpriteOverlay.SetRenderingParametersIndex(0);
}
/// <summary>
/// Finger cursor x for phases 6 and 7; it bounces between 40 and 760.
/// </summary>
private static float MainX = 400.0f;
/// <summary>
/// Set true while a touch has not yet been released, so that a finger already down when phase 6
/// starts cannot pick a value.
/// </summary>
private static bool Rebond = true;

/// <summary>
/// Runs one frame: it animates the background, handles pause, runs the current phase, then checks
/// the store button.
/// </summary>
public static int Run(){
	float smallDT = GameController.DeltaTimeFloatReal;
	
	// Effet de scroll
	GameObject ClickTableGameObject = GameController.DynamicObject[GameScript.IndexDynamicTable];
	ScrollMat.mainTextureOffset = OffsetScroll;
	ClickTableGameObject.renderer.material = ScrollMat;		
	// Scroll speed is per frame and not scaled by delta time: SpeedScrolling 4 adds about 0.0133
	// per frame.
	float scrollspeed = SpeedScrolling*0.1f/30;		
	
	OffsetScroll += new Vector2(scrollspeed,-scrollspeed);
	// Wraps each offset component back into the range -1 to 1 so the float keeps its precision.
	if(OffsetScroll.x>1){
		OffsetScroll.x-=1.0f;
	}
	if(OffsetScroll.x<-1){
		OffsetScroll.x+=1.0f;
	}
	
	if(OffsetScroll.y>1){
		OffsetScroll.y-=1.0f;
	}
	if(OffsetScroll.y<-1){
		OffsetScroll.y+=1.0f;
	}
	// Fin de ce scrolling fabuleux
	
	// Le spotlight
	if(PointLight != null){
		PointLight.light.intensity = 2.0f*SpeedScrolling;
	}
	
	// While the match box or pause is open, nothing is drawn or advanced; only the scroll eases
	// toward speed 1.
	if(BoiteAllumetteManagerScript.Active||PauseScript.PauseStatus > 0) // fenetre allumette ouvert alors on ne fait rien ici
	{
		SpeedScrolling = Mathf.Lerp(SpeedScrolling,1f,smallDT);
			return(0);
	}

	if(PauseScript.QuitToTitle)
	{
		PauseScript.QuitToTitle = false;
		return(3);	
	}
	// The scroll speeds up with the wheel only in phases 4 and 5: a wheel speed of 500 gives 4 +
	// 25 = 29.
	if((ThePhase < 4)||(ThePhase >= 6))
	{
		SpeedScrolling = 4f;
	}else
	{
		SpeedScrolling = 4f + (SpeedRoueFortune*0.05f);
	}
	affiche_bars();
	
		GameScript.SpriteOverlay.SetRenderingParametersIndex(0);
	
	switch(ThePhase)
	{
		case 0 : // arriveé
		{
		// Moves 6*dt of the remaining distance to 400, at least 4 units per frame, so the slide is
		// sure to reach 400 and stop.
		float diff = Mathf.Lerp(PosPersoX,400f,smallDT*6);
				diff = PosPersoX-diff;
				if(diff<4){
				diff = 4;
				}
				
			PosPersoX-= diff;
			// On arrival the three buttons appear, the phase becomes 1, and shaking is allowed to
			// open the store.
			if(PosPersoX < 400f){
				PosPersoX = 400f;
				float SCALE = 1f;
				if(GameController.Language == 4){
				SCALE = 0.9f;
				}
				GAME_handle_button_store = IconManagerScript.InsertIcon(new Vector3(400,1150,1),new Vector3(SCALE,SCALE,1),(int)EnumSprite.SPR.SPR_BUTTON_store,true,ref GameScript.SpriteOverlay,true);
				GAME_handle_button_no = IconManagerScript.InsertIcon(new Vector3(150,1150,1),new Vector3(1,1,1),(int)EnumSprite.SPR.SPR_BUTTON_no,true,ref GameScript.SpriteOverlay,true);
				GAME_handle_button_yes = IconManagerScript.InsertIcon(new Vector3(650,1150,1),new Vector3(1,1,1),(int)EnumSprite.SPR.SPR_BUTTON_yes,true,ref GameScript.SpriteOverlay,true);
				ThePhase = 1;
				GameController.PlayExtra3D(Vector3.zero,GameController.GCO.SOUND_gong,0.5f,1.0f);
				GameScript.AllowShakingStore = true;
			}
				GameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(new Vector3(PosPersoX,320,1),SpriteRenderer.PROJECTION_SCREEN_ASPECT_RATIO/GameController.OriginalScreenRatio,1,new Color32(255,255,255,255),(int)EnumSprite.SPR.SPR_challenge_stickman1);
			
			GameScript.SpriteOverlay.Insert2DSprite32CenterScale(new Vector3(PosPersoX,580,1),ScaleSPRDARE.x,ScaleSPRDARE.y,(int)EnumSprite.SPR.SPR_challenge_dare);
				
			// Keeps the light above the sliding character; y is then forced to 20 whatever the
			// camera height.
			Vector3 PointLightPos = Get3DPos(new Vector3(PosPersoX,200,20-GameController.TheCamera.transform.position.y));
			PointLightPos.y = 20.0f;
			if(PointLight != null){
				PointLight.transform.position = PointLightPos;
			}
			
		}break;
		
		case 1 : // weiting...
		{
		
			GameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(new Vector3(PosPersoX,320,1),SpriteRenderer.PROJECTION_SCREEN_ASPECT_RATIO/GameController.OriginalScreenRatio,1,new Color32(255,255,255,255),(int)EnumSprite.SPR.SPR_challenge_stickman1);
			GameScript.SpriteOverlay.Insert2DSprite32CenterScale(new Vector3(PosPersoX,580,1),ScaleSPRDARE.x,ScaleSPRDARE.y,(int)EnumSprite.SPR.SPR_challenge_dare);

			affiche_cost_challenge();
			affiche_stock(900f);
			if(GAME_handle_button_no >= 0){
				// Declining by No or by Back clears the back flags and returns 1.
				if(IconManagerScript.GetPushed(GAME_handle_button_no)|| PauseScript.BackHasBeenPressed){
					PauseScript.BackHasBeenPressed = false;
					PauseScript.BackRebond = true;
					GameGameScript.Beep();
		IconManagerScript.ResetPushed(GAME_handle_button_no);
					return(1);
				}
			}
			
			if(GAME_handle_button_yes >= 0){
				if(IconManagerScript.GetPushed(GAME_handle_button_yes)){
					GameGameScript.Beep();
		IconManagerScript.ResetPushed(GAME_handle_button_yes);
					// Yes with too few matches only plays a sound and stays in phase 1. With
					// enough, the buttons are removed, the target total is stored and the
					// character line is reset to x 900 for the next phase.
					if(GameGameScript.MyTotalAllumette() >= CostChallenge){
						GameController.PlayExtra3D(Vector3.zero,GameController.GCO.SOUND_message,1.0f,1.0f);
						IconManagerScript.RemoveIcon(GAME_handle_button_yes);
						IconManagerScript.RemoveIcon(GAME_handle_button_no);
						IconManagerScript.RemoveIcon(GAME_handle_button_store);
						GAME_handle_button_yes = GAME_handle_button_store = GAME_handle_button_no = -1;
						GameScript.AllowShakingStore = false;
						
						ThePhase = 2;
						CopyStartPaidAllumette = GameGameScript.MyTotalAllumette()-CostChallenge;
						CopyStartPaidAllumetteChannel = -1;
						CopyStartPaidAllumetteDelay = 0;
						PosPersoX=900;
						Vector3 PointLightPos2 = Get3DPos(new Vector3(400,640,20-GameController.TheCamera.transform.position.y));
						PointLightPos2.y = 20.0f;
						if(PointLight != null){
							PointLight.transform.position = PointLightPos2;
						}
					}else{
						GameController.PlayExtra3D(Vector3.zero,GameController.GCO.SOUND_bad,1.0f,1.0f);
					}
				}
			}
		}
		break;
		
		case 2 : // on paie
		{
			PosPersoX = Mathf.Lerp(PosPersoX,640f,smallDT*6);
			affiche_stock(PosPersoX);
			// While the live total differs from the target, a counting loop plays and, on every
			// fourth display frame, a fifth of the remaining difference is traded, at least 1. A
			// cost of 40 trades 8 first, then 6 of the remaining 32, and so on.
			if(CopyStartPaidAllumette != GameGameScript.MyTotalAllumette()){
			
				if(CopyStartPaidAllumetteChannel< 0){
					CopyStartPaidAllumetteChannel = GameController.PlayExtra2DLocked(GameController.GCO.SOUND_counter_loop,1.0f,1.0f,true);
				}
				if((GameController.VblCounter_Display & 3) == 0){ // une fois sur 4
					int ValueTrade = GameGameScript.MyTotalAllumette()-CopyStartPaidAllumette;
					ValueTrade /= 5;
					if(ValueTrade < 1){
						ValueTrade = 1;
					}
					BoiteAllumetteManagerScript.Trade(ValueTrade);
				}
			}else{
				// Once paid, the loop sound stops and one second later the options are saved, the
				// wheel is shown at x 100 and pausing is enabled.
				if(CopyStartPaidAllumetteChannel >= 0){
					GameController.Stop3DLocked(CopyStartPaidAllumetteChannel);
					CopyStartPaidAllumetteChannel = -1;
				}
				
				CopyStartPaidAllumetteDelay += smallDT;
				if(CopyStartPaidAllumetteDelay >= 1f){
					SaveDataScript.SaveOption();
					ThePhase = 3;
					
					PosPersoX = 100;
					SelectRoue.transform.position = new Vector3(PosPersoX,35.0f,3.5f);
					SelectRoue.SetActive(true);
					GameController.PlayExtra2D(GameController.GCO.SOUND_fouit,1.0f,1.0f);

					AngleRoueFortune = 7f;
					TheRoueTourne.transform.rotation = Quaternion.Euler(-90,AngleRoueFortune,0);
					CopyStartPaidAllumetteDelay = 0;
					
					 PauseScript.CanPause = true;
					 PauseScript.LooseBet = true;
				}
			}
		}break;
		
		case 3 : // on va vers la roue de la fortune
		{
		// Same eased slide as phase 0 but toward 0, with a floor of 1 unit per frame. After half a
		// second at 0, the wheel is given a provisional speed and the power bar of phase 6 starts.
		float diff = Mathf.Lerp(PosPersoX,0f,smallDT*6);
			diff = PosPersoX-diff;
				if(diff<1){
				diff = 1;
				}
				
			PosPersoX-= diff;

			if(PosPersoX < 0f){
				PosPersoX = 0f;
				CopyStartPaidAllumetteDelay += smallDT;
				
				if(CopyStartPaidAllumetteDelay > 0.5f){
					SpeedRoueFortune = Random.Range(250,500);
					RoueFortuneSegment = 0;
					RouePointeAngle = 0;
					ThePhase = 6;
					MainX = 400f;
					DirectionMain = 1.0f;
					Rebond = true;
				}
			}
			
			SelectRoue.transform.position = new Vector3(PosPersoX,33.0f,3.5f);
			if(PointLight != null){
				PointLight.transform.position = new Vector3(0,15.0f,8.5f);
			}
		}break;
		
		case 4 : // c'est parti pour la roue de la fortune
		{
			// Phase 4 is reached from phase 7, which has set SpeedRoueFortune.
			if(AngleRoueFortune >= 360){
				AngleRoueFortune -= 360;
			}
			// div is the 15-degree segment (0 to 23) and div2 is the whole degree within it (0 to
			// 14); at 52.7 degrees, div is 3 and div2 is 7.
			int div = (int)(AngleRoueFortune/15);
			int div2 = (int)(AngleRoueFortune);
			div2 %= 15;
			if(div >= 24){
				div-=24; // faut pas déconner quand même
			}
			if(div < 0){
				div += 24; // faut pas déconner quand même
			}
			float RasCouic = 0.0f;			
			
			// avec la roue de la fortune c'est possible de perde à tous les coups :D essaye pour voir
			
			if((div2 < 5)||(div2 > 10)||(SpeedRoueFortune > 30))
			{
				AngleRoueFortune += SpeedRoueFortune*smallDT;
			}
			RouePointeAngle -= smallDT*180;
			if(RouePointeAngle < 0){
				RouePointeAngle = 0;
			}
			// For each segment boundary crossed this frame, the pointer is kicked to 90 degrees
			// (it then decays at 180 per second) and 24*dt extra braking is added.
			while(RoueFortuneSegment != div){
				RoueFortuneSegment ++;
				if(RoueFortuneSegment >= 24){
					RoueFortuneSegment -= 24; // faut pas déconner quand même
				}
				RasCouic += smallDT*24f; // couic 
				RouePointeAngle = 90;
			}
			if(RasCouic > 0){
				GameController.PlayExtra3D(TheRoueTourne.transform.position,GameController.GCO.SOUND_slotwheel,0.5f,1.0f);
			}
			// The base braking is 24*dt every frame, plus 12*dt more while the wheel is held
			// inside a segment at low speed.
			RasCouic += smallDT*24f; // couic 
			
			if((SpeedRoueFortune < 30)&&((div2 >= 5)&&(div2 <= 10))){
				RasCouic += smallDT*12f; // couic 
			}
			SpeedRoueFortune -= RasCouic;
			if(SpeedRoueFortune < 0){
				SpeedRoueFortune = 0;
			}
			TheRoueTourne.transform.rotation = Quaternion.Euler(-90,AngleRoueFortune,0);
			TheRouePointe.transform.localRotation = Quaternion.Euler(0f,0f,-RouePointeAngle);
			int newcho = -1;
			// The quadrant of the angle gives the challenge: 0 to 90 is 1, 90 to 180 is 2, and so
			// on. A sound plays each time it changes.
			if((AngleRoueFortune >= 0)&& (AngleRoueFortune < 90)){
				newcho = 1;
			}
			if((AngleRoueFortune >= 90)&& (AngleRoueFortune < 180)){
				newcho = 2;
			}
			if((AngleRoueFortune >= 180)&& (AngleRoueFortune < 270)){
				newcho = 3;
			}
			if((AngleRoueFortune >= 270)&& (AngleRoueFortune < 360)){
				newcho = 4;
			}
			if((newcho > 0)&&(newcho!=ChallengeChoice)){
				ChallengeChoice = newcho;
				GameController.PlayExtra2D(GameController.GCO.SOUND_countdown,1.0f,1.0f);
			}
			// When the wheel stops, the light returns to the centre, the wheel is hidden, the
			// music is cut and phase 5 begins.
			if(SpeedRoueFortune <= 0){
				Vector3 PointLightPos3 = Get3DPos(new Vector3(400,640,20-GameController.TheCamera.transform.position.y));
				PointLightPos3.y = 20.0f;
				if(PointLight != null){
					PointLight.transform.position = PointLightPos3;
				}
				
				SelectRoue.SetActive(false);
				CopyStartPaidAllumetteDelay = 0;
				GameController.PlayExtra3D(Vector3.zero,GameController.GCO.SOUND_item,1.0f,1.0f);
				ThePhase = 5;
				
				GameController.StopMusicNow();
			}
			affiche_liste_choix();
		}break;
		
		case 5 : // l'affichage du challenge final a examiné attentivement
		{
			// Blinks the chosen challenge on alternate display frames for 1.5 seconds, then
			// returns 2.
			if((GameController.VblCounter_Display & 1) > 0){
				GameScript.SpriteOverlay.Insert2DSprite32CenterScale(new Vector3(400,640,1),1.1f,1.1f,(int)EnumSprite.SPR.SPR_challenge_time_challenge+ChallengeChoice-1);
			}
			CopyStartPaidAllumetteDelay += smallDT;
			if(CopyStartPaidAllumetteDelay >= 1.5f)
			{
				return(2);
			}
		}break;

		
		case 6 : // runnning bar
		{
			affiche_bar_energy();
			Vector3 PosFinger = new Vector3(MainX,900.0f,1.0f);
            GameScript.SpriteOverlay.Insert2DSprite32(PosFinger,new Vector3(0.5f,0.5f,1.0f),new Color32(255,255,255,255),-90.0f,(int)EnumSprite.SPR.SPR_main,false);
            
            // The cursor moves 1000 units per second; past an edge, the overshoot is reflected:
            // 770 becomes 750 on the right, and 30 becomes 50 on the left.
            MainX += DirectionMain*smallDT*1000f;
            if((MainX > 400.0f+360)&&(DirectionMain > 0.0f)){
            	MainX-=(400.0f+360);
				MainX = (400.0f+360)-MainX;
				DirectionMain = -1.0f;
				GameController.PlayExtra3D(Vector3.zero,GameController.GCO.SOUND_button_click,1.0f,1.0f);
            }

            if((MainX < 400.0f-360)&&(DirectionMain < 0.0f)){
            	MainX = (400.0f-360)-MainX;
				MainX = (400.0f-360)+MainX;
				DirectionMain = +1.0f;
				GameController.PlayExtra3D(Vector3.zero,GameController.GCO.SOUND_button_click,1.0f,1.0f);
            }
            
            
			if(TheJoyScript.TotalTouchFinger > 0) {
				if(Rebond == false)
				{
				int fx = TheJoyScript.ListTouchFinger[0].x;
				int fy = TheJoyScript.ListTouchFinger[0].y;
				Rebond = true;
				// Only a new touch between y 800 and 1000 (the bar's band) freezes the cursor;
				// DirectionMain is zeroed to serve as phase 7's timer.
				if((fy < 1000)&&(fy > 800)){ // sélection dans une zone autorisée
					ThePhase = 7;
					DirectionMain = 0;
					GameController.PlayExtra3D(Vector3.zero,GameController.GCO.SOUND_item,1.0f,1.0f);
				}
				}
			}else{
				Rebond = false;
			}

		}break;


		case 7 : // Stoper le curseur au bon moment pour déterminer la force de lancement
		{
			affiche_bar_energy();
			Vector3 PosFinger = new Vector3(MainX,900.0f,1.0f);
			
			// Blinks the frozen cursor for one second.
			if(((GameController.VblCounter_Display & 1) == 0)){
				GameScript.SpriteOverlay.Insert2DSprite32(PosFinger,new Vector3(0.5f,0.5f,1.0f),new Color32(255,255,255,255),-90.0f,(int)EnumSprite.SPR.SPR_main,false);
			}
			DirectionMain += smallDT;
			
			if(DirectionMain >= 1.0f){
				ThePhase = 4;
				// Launch speed from the cursor's distance to the centre: x 400 gives 500, x 40
				// gives a delta of 0.9 and a speed of 275, and the floor is 250.
				float delta = Mathf.Abs(MainX-400.0f);
				delta /= 400.0f;
				delta = Mathf.Clamp01(delta);
				SpeedRoueFortune = Mathf.Lerp(500f,250,delta);
			}
				
		
		}break;
		

		
		
		
	}

		
	// The store handle is valid only in phase 1. A tap or a shake of at least 0.6 opens the match
	// box in normal mode, unless it is already open.
	if(GAME_handle_button_store >= 0){
		if(IconManagerScript.GetPushed(GAME_handle_button_store)|| 
		(TheJoyScript.ShakeTimeCpt >= 0.6f)){ // le bouton store du bas
			GameGameScript.Beep();
			IconManagerScript.ResetPushed(GAME_handle_button_store);
			if(!BoiteAllumetteManagerScript.Active){
				// ouverture boite allumette en mode click
				BoiteAllumetteManagerScript.VentiloOnlyMode = false;
				BoiteAllumetteManagerScript.HintOnlyMode = false;
				BoiteAllumetteManagerScript.CurrentItem = 0;
				BoiteAllumetteManagerScript.Begin();
			}
		}
	}
	

	return(0);
}
}
