/*
 * Runs the game's top-level screen flow as a frame-driven state machine. init_game builds a pool
 * of inactive objects in GameController.DynamicObject, records where each kind starts, sets up the
 * sprite renderers and enters phase 90. After that, Update_game is called once per frame. It
 * dispatches on GamePhase: sub-phase 0 runs a screen's one-time setup and sub-phase 1 polls that
 * screen's Run until it reports an outcome, which picks the next phase. After the switch it draws
 * the spinner, runs pause, camera shake, shake sound, ad polling and leaderboard loading.
 * AfterAdJump, AfterChallengeJump and AfterHighscoreJump hold the phase that the shared ad,
 * challenge and highscore screens return to, and free_game tears everything down again.
 */
using UnityEngine;
using System.IO;

public static class GameScript
{

	/// <summary>
	/// ChangeGAScreen maps each value to one tracking string; NONE sends nothing.
	/// </summary>
	public enum GASCREEN { NONE, TITLE, LEVEL, STORE, BUY, CONGRATULATION, ADS, TOO_SHORT, SELECT_CHALLENGE };

	/// <summary>
	/// 2D renderer on GameController.TheCamera2D, rebuilt by PreInstallSpriteOverlay only when the
	/// requested mode differs from SpriteOverlayMode; Update_game switches it to parameter set 5
	/// for the spinner and back to set 0.
	/// </summary>
	public static SpriteRenderer SpriteOverlay;
	/// <summary>
	/// -1000 equals neither mode used here (1 and -1), so the first PreInstallSpriteOverlay call
	/// always builds the renderer.
	/// </summary>
	public static int SpriteOverlayMode=-1000;
	public static bool SpriteOverlayNoneAutoResetListFlag;
	/// <summary>
	/// Single subtractive renderer on the 3D camera, built by PreInstallSpriteEffect and destroyed
	/// in free_game.
	/// </summary>
	public static SpriteRenderer SpriteEffect;
	/// <summary>
	/// Copied from GameController.DeltaTimeFloat at the top of each Update_game, so every phase in
	/// that frame sees the same step; init_game sets it to zero.
	/// </summary>
	public static float DeltaTime;

	//Un dynamic est Object de mesh,il sont désactivée au début pour éviter les mises a jour,mais doivent etre instancier au début pour eviter les latences.

	public static int IndexDynamicFlamme;//debut alumette
	/// <summary>
	/// Each Index field is the DynamicObject slot of the first instance of one prefab that
	/// init_game inserted; instances of a kind are consecutive, e.g. IndexPointLight to
	/// IndexPointLight+9 for the ten point lights.
	/// </summary>
	public static int IndexDynamicTitle;
	public static int IndexDynamicTable;
	public static int IndexDynamicLevelFlame;
	public static int IndexPointLight;
	public static int IndexDynamicAllumetteStarter;
	public static int IndexDynamicBoiteAllumette;
	public static int IndexDynamicAllumetteInTheBox;
	public static int IndexDynamicVentilo;
	public static int IndexDynamicFireworkCollect;
	public static int IndexDynamicFireworkPerfect;
	public static int IndexDynamicExplosion;
	public static int IndexDynamicFireworkFusee;
	public static int IndexDynamicAllumetteBonus;
	public static int IndexDynamicClock;
	public static int IndexDynamicFireworkRainbow;
	public static int IndexDynamicFireworkTrain;
	public static int IndexDynamicFireworkCongratulation;
	/// <summary>
	/// Slot just past the pooled block; ClearLevel destroys every object from here to
	/// NbDynamicObject, so pooled objects survive while anything added during a level goes.
	/// </summary>
	public static int IndexDynamicAllumette;//fin d'Alumette

	//random display movement
	public static float AutoCameraChoc;
	static bool Rebond;

	/// <summary>
	/// Current screen number of the state machine; GamePhaseSub 0 means that screen's setup block
	/// has not run yet and 1 means it is being polled, so setting a phase with sub 0 always
	/// re-enters its setup.
	/// </summary>
	static int GamePhase;
	static int GamePhaseSub;

	/// <summary>
	/// Material currently assigned to the table, loaded from Resources by SetTable or
	/// SetTableChallenge.
	/// </summary>
	static Material CurrentTableMaterial;
	/// <summary>
	/// Which material the table holds: 0 to 10 for level tables, 100 challenge, 101 highscore, -1
	/// none; a matching value skips the reload, and SetSkySphere resets it to -1 to force one.
	/// </summary>
	static int TableMatIndex = -1;

	/// <summary>
	/// Countdown, in the scaled time passed to AnimateSkySphere, until the next possible sky flash;
	/// 6 before the first one.
	/// </summary>
	static float SkySphereDelay = 6f;

	//SHAKE TABLE SOUND
	static float DelayNextSecousseSound;

	static int NumberSecousse;
	/// <summary>
	/// Gate for the shake sound in Update_game; while false, the shake accumulators are zeroed
	/// every frame.
	/// </summary>
	public static bool AllowShakingStore;

	/// <summary>
	/// Spinner rotation in degrees, kept below 360 by Update_game.
	/// </summary>
	static float SpinnerAngle;

	/// <summary>
	/// Phase entered when the ads phase 104 finishes or its AdScript.Begin declines; set to 99
	/// after phase 90 and to 101 after gameplay.
	/// </summary>
	static int AfterAdJump;
	/// <summary>
	/// Phase entered after the challenge screen's choice 1, an unwon challenge, or the chest phase
	/// 107.
	/// </summary>
	static int AfterChallengeJump;
	/// <summary>
	/// Phase entered when the highscore phase 108 ends; callers store their intended next phase
	/// here before jumping to 108.
	/// </summary>
	public static int AfterHighscoreJump;

	/// <summary>
	/// Camera pose owned by the phases, some of which pass it by ref into Begin/Run; Update_game
	/// writes TheCamPos + CameraChoc and TheCamRot to GameController.TheCamera at the end of every
	/// frame.
	/// </summary>
	public static Vector3 TheCamPos;
	public static Quaternion TheCamRot;
	/// <summary>
	/// Decays toward zero by Lerp with factor DeltaTime*2 after each frame's camera placement.
	/// </summary>
	public static Vector3 CameraChoc;//flash secousse

	/// <summary>
	/// Created lazily by SetSkySphere(true); AnimateSkySphere uses it without a null check, so
	/// phase 106 calls SetSkySphere(true) in its setup before animating.
	/// </summary>
	static GameObject SkySphere;
	/// <summary>
	/// Scrolled texture offset of the sphere's _BlendTex, captured from the material at creation.
	/// </summary>
	static Vector2 SkySphereUV;
	/// <summary>
	/// Colour written to the sky material each frame: starts at 0.046 grey, jumps to white on a
	/// flash and then lerps back toward black.
	/// </summary>
	static Color SkySphereAjoutColor;

	/// <summary>
	/// Last tracked screen and parameter; ChangeGAScreen sends only when either differs, so calling
	/// it again from the same screen sends once.
	/// </summary>
	static GASCREEN LastGaScreen = GASCREEN.NONE;
	static int LastGaParam = -1;

	/// <summary>
	/// Set the first time the too-short screen finds the level unplayable; nothing in this class
	/// sets it back to false, so that random challenge offer is tried at most once.
	/// </summary>
	static bool LastChanceChallenge;
	static int totalachat;
	static int totalallumette;
	static int totallevelstopped;
	static int totalrun;

	/// <summary>
	/// Ad loader state: 0 waiting to request, 1 request sent and polled, 2 loaded, 3 idle;
	/// AdManager's switch acts only on 0 and 1, so 2 and 3 stay until StartAd.
	/// </summary>
	public static byte AdStatus = 3;
	static byte AdRetry;
	static float AdDelay;
	/// <summary>
	/// Arms the loader from the idle state; without reset, a request in progress or a loaded ad is
	/// left alone, and reset restarts from 0 with cleared delay and retries.
	/// </summary>
	public static void StartAd(bool reset) {
		if ((AdStatus == 3) || (reset)) {
			AdStatus = 0;
			AdDelay = 0f;
			AdRetry = 0;
		}
	}
	/// <summary>
	/// Called once per Update_game and acts only each time DeltaTimeFloatReal has added up to 5
	/// seconds. In state 1, a poll answering 1 bumps AdRetry to 1 and waits; the next answer of 1
	/// makes it 2, which is over 1, so the state returns to 0 and a new request follows 5 seconds
	/// later.
	/// </summary>
	private static void AdManager() {
		AdDelay += GameController.DeltaTimeFloatReal;
		if (AdDelay >= 5f) {
			AdDelay = 0f;
			switch (AdStatus) {
				case 0:
					// Returning leaves the state at 0, so the network and Par7 check repeats every
					// 5 seconds until a request can be sent.
					if ((GooglePlayDownloader.CheckNetworkAvailable() == false) || (GameController.DataOption.Par7 > 0)) return;
					GooglePlayDownloader.loadInterstitial();
					AdStatus = 1;
					AdRetry = 0;
					break;
				case 1:
					// 2 moves to the loaded state, 1 allows one more poll, and any other value
					// drops back to 0 for a fresh request.
					int v = GooglePlayDownloader.getAdMobState();
					if (v == 2) {
						AdStatus = 2;
						return;
					}
					if (v == 1) {
						AdRetry++;
						if (AdRetry > 1) AdStatus = 0;
						return;
					}
					AdStatus = 0;
					break;
			}
		}
	}

	/// <summary>
	/// Only LEVEL puts the parameter into the string, e.g. "LEVEL 7", but a changed parameter
	/// counts as a new screen for every value.
	/// </summary>
	public static void ChangeGAScreen(GASCREEN newga,int param = -1) {
		if ((newga!=LastGaScreen) || (param!=LastGaParam)) {
			LastGaScreen=newga;
			LastGaParam=param;
			switch(LastGaScreen) {
				case GASCREEN.NONE:
					break;
				case GASCREEN.TITLE:
					GooglePlayDownloader.trackerSend("TITLE");
					break;
				case GASCREEN.LEVEL:
					GooglePlayDownloader.trackerSend("LEVEL "+LastGaParam);
					break;
				case GASCREEN.STORE:
					GooglePlayDownloader.trackerSend("STORE");
					break;
				case GASCREEN.BUY:
					GooglePlayDownloader.trackerSend("BUY");
					break;
				case GASCREEN.CONGRATULATION:
					GooglePlayDownloader.trackerSend("CONGRAT");
					break;
				case GASCREEN.ADS:
					GooglePlayDownloader.trackerSend("ADS");
					break;
				case GASCREEN.TOO_SHORT:
					GooglePlayDownloader.trackerSend("TOOSHORT");
					break;
				case GASCREEN.SELECT_CHALLENGE:
					GooglePlayDownloader.trackerSend("SELCHALLENGE");
					break;
			}
		}
	}

	/// <summary>
	/// Leaves an existing renderer in place when the mode is unchanged; otherwise destroys it and
	/// adds a new component to TheCamera2D with eight parameter sets. Mode -1 calls AddInfo with no
	/// arguments and mode 1 adds the interface, sticker and language atlases; other modes add no
	/// sprite info. SpriteOverlayMode is stored last.
	/// </summary>
	public static void PreInstallSpriteOverlay(int mode) {
		if (mode != SpriteOverlayMode) {
			if (SpriteOverlay != null) {
				Object.DestroyImmediate(SpriteOverlay);
				SpriteOverlay = null;
			}
		} else return;
		// These indices are what SetRenderingParametersIndex selects later, e.g. 5 for the spinner
		// and 0 as the default; render queues run 3999 to 4006 and each set gets 64 quads except
		// set 6 with 32.
		SpriteRenderer.RenderingParameters[] RA = new SpriteRenderer.RenderingParameters[8];
		RA[0].blending = SpriteRenderer.Blending.Alpha;
		RA[0].renderQueue = 4001; RA[0].autoResetList = true; RA[0].quadCount = 64;
		RA[1].blending = SpriteRenderer.Blending.Alpha;
		RA[1].renderQueue = 4000; RA[1].autoResetList = true; RA[1].quadCount = 64;
		RA[2].blending = SpriteRenderer.Blending.NoTextureAlpha;
		RA[2].renderQueue = 3999; RA[2].autoResetList = true; RA[2].quadCount = 64;
		RA[3].blending = SpriteRenderer.Blending.NoTextureAlpha;
		RA[3].renderQueue = 4001; RA[3].autoResetList = true; RA[3].quadCount = 64;
		RA[4].blending = SpriteRenderer.Blending.Additive;
		RA[4].renderQueue = 4003; RA[4].autoResetList = true; RA[4].quadCount = 64;
		RA[5].blending = SpriteRenderer.Blending.Alpha;
		RA[5].renderQueue = 4003; RA[5].autoResetList = true; RA[5].quadCount = 64;
		RA[6].blending = SpriteRenderer.Blending.NoTextureAlpha;
		RA[6].renderQueue = 4005; RA[6].autoResetList = true; RA[6].quadCount = 32;
		RA[7].blending = SpriteRenderer.Blending.Alpha;
		RA[7].renderQueue = 4006; RA[7].autoResetList = true; RA[7].quadCount = 64;
		SpriteOverlay = GameController.TheCamera2D.AddComponent<SpriteRenderer>();
		SpriteOverlay.Initialize(SpriteRenderer.CameraType.CameraType2D, 128, RA, 2);
		if (mode == -1) {
			SpriteOverlay.AddInfo();
		}
		if (mode == 1) {
			SpriteOverlay.AddInfo(interfaceSpriteInfo.spriteInfo, new Texture2D[] { GameController.GCO.interfacetex0, GameController.GCO.interfacetex1, GameController.GCO.interfacetex2 });
			SpriteOverlay.AddInfo(stickerSpriteInfo.spriteInfo, new Texture2D[] { GameController.GCO.stickertex0, GameController.GCO.stickertex1 });
			// Language 0 to 5 picks exactly one atlas set of three textures plus one "32" texture,
			// all loaded by name from Resources; any other value adds no language sprites.
			if (GameController.Language == 0) {
				SpriteOverlay.AddInfo(enlangSpriteInfo.spriteInfo, new Texture2D[] { (Texture2D)Resources.Load("enlangTexture0",typeof(Texture2D)), (Texture2D)Resources.Load("enlangTexture1", typeof(Texture2D)), (Texture2D)Resources.Load("enlangTexture2", typeof(Texture2D)) });
				SpriteOverlay.AddInfo(enlang32SpriteInfo.spriteInfo, new Texture2D[] { (Texture2D)Resources.Load("enlang32Texture0",typeof(Texture2D)) });
			}
			if (GameController.Language == 1) {
				SpriteOverlay.AddInfo(frlangSpriteInfo.spriteInfo, new Texture2D[] { (Texture2D)Resources.Load("frlangTexture0", typeof(Texture2D)), (Texture2D)Resources.Load("frlangTexture1", typeof(Texture2D)), (Texture2D)Resources.Load("frlangTexture2", typeof(Texture2D)) });
				SpriteOverlay.AddInfo(frlang32SpriteInfo.spriteInfo, new Texture2D[] { (Texture2D)Resources.Load("frlang32Texture0", typeof(Texture2D)) });
			}
			if (GameController.Language == 2) {
				SpriteOverlay.AddInfo(jplangSpriteInfo.spriteInfo, new Texture2D[] { (Texture2D)Resources.Load("jplangTexture0", typeof(Texture2D)), (Texture2D)Resources.Load("jplangTexture1", typeof(Texture2D)), (Texture2D)Resources.Load("jplangTexture2", typeof(Texture2D)) });
				SpriteOverlay.AddInfo(jplang32SpriteInfo.spriteInfo, new Texture2D[] { (Texture2D)Resources.Load("jplang32Texture0", typeof(Texture2D)) });
			}
			if (GameController.Language == 3) {
				SpriteOverlay.AddInfo(eslangSpriteInfo.spriteInfo, new Texture2D[] { (Texture2D)Resources.Load("eslangTexture0", typeof(Texture2D)), (Texture2D)Resources.Load("eslangTexture1", typeof(Texture2D)), (Texture2D)Resources.Load("eslangTexture2", typeof(Texture2D)) });
				SpriteOverlay.AddInfo(eslang32SpriteInfo.spriteInfo, new Texture2D[] { (Texture2D)Resources.Load("eslang32Texture0", typeof(Texture2D)) });
			}
			if (GameController.Language == 4) {
				SpriteOverlay.AddInfo(rulangSpriteInfo.spriteInfo, new Texture2D[] { (Texture2D)Resources.Load("rulangTexture0", typeof(Texture2D)), (Texture2D)Resources.Load("rulangTexture1", typeof(Texture2D)), (Texture2D)Resources.Load("rulangTexture2", typeof(Texture2D)) });
				SpriteOverlay.AddInfo(rulang32SpriteInfo.spriteInfo, new Texture2D[] { (Texture2D)Resources.Load("rulang32Texture0", typeof(Texture2D)) });
			}
			if (GameController.Language == 5) {
				SpriteOverlay.AddInfo(cnlangSpriteInfo.spriteInfo, new Texture2D[] { (Texture2D)Resources.Load("cnlangTexture0", typeof(Texture2D)), (Texture2D)Resources.Load("cnlangTexture1", typeof(Texture2D)), (Texture2D)Resources.Load("cnlangTexture2", typeof(Texture2D)) });
				SpriteOverlay.AddInfo(cnlang32SpriteInfo.spriteInfo, new Texture2D[] { (Texture2D)Resources.Load("cnlang32Texture0", typeof(Texture2D)) });
			}
		}
		SpriteOverlayMode = mode;

	}

	/// <summary>
	/// Always rebuilds, with no mode check: one subtractive parameter set at render queue 2001 with
	/// 96 quads on GameController.TheCamera in CameraType3DUniverseSpace, fed with the effect
	/// atlas.
	/// </summary>
	public static void PreInstallSpriteEffect() {
		if (SpriteEffect != null) {
			Object.DestroyImmediate(SpriteEffect);
			SpriteEffect = null;
		}
		SpriteRenderer.RenderingParameters[] RA = new SpriteRenderer.RenderingParameters[1];
		RA[0].blending = SpriteRenderer.Blending.Subtractive;
		RA[0].renderQueue = 2001; RA[0].autoResetList = true; RA[0].quadCount = 96;
		SpriteEffect = GameController.TheCamera.AddComponent<SpriteRenderer>();
		SpriteEffect.Initialize(SpriteRenderer.CameraType.CameraType3DUniverseSpace, 64, RA, 2);
		SpriteEffect.AddInfo(effectSpriteInfo.spriteInfo, new Texture2D[] { GameController.GCO.effecttex0 });
	}

	/// <summary>
	/// The material changes only when enabling with a mode other than TableMatIndex; disabling just
	/// hides the table and keeps the index, as phase 105 does with (-1, false), so re-enabling the
	/// same mode later skips the reload.
	/// </summary>
	public static void SetTableChallenge(int mode, bool OnOff) {
		//100 challenge
		//101 highscore
		GameObject T = GameController.DynamicObject[IndexDynamicTable];
		if (OnOff == true) {
			if (mode != TableMatIndex) {
				TableMatIndex = mode;
				switch (TableMatIndex) {
					case 100:
						CurrentTableMaterial=(Material)Resources.Load("TableMatChallenge",typeof(Material));
						break;
					case 101:
						CurrentTableMaterial = (Material)Resources.Load("TableHighscore",typeof(Material));
						break;
				}
				T.renderer.material = CurrentTableMaterial;
				// Called after the swap so the previous table material, no longer referenced by
				// the renderer, can be released.
				Resources.UnloadUnusedAssets();
			}
		}
		T.SetActive(OnOff);
	}

	/// <summary>
	/// Resets TableMatIndex to -1 whether enabling or disabling, so the next SetTable or
	/// SetTableChallenge reloads and reassigns its material. Enabling creates the sphere only when
	/// none exists, at the origin tilted 100 degrees about X, and records its starting _BlendTex
	/// offset and colour.
	/// </summary>
	public static void SetSkySphere(bool OnOff) {

		TableMatIndex = -1;

		if (OnOff == true) {
			if (SkySphere == null) {
				SkySphere = (GameObject)GameObject.Instantiate(Resources.Load("SkySphereLevel0"), new Vector3(0, 0, 0), Quaternion.Euler(100f, 0, 0));
				SkySphereUV = SkySphere.renderer.material.GetTextureOffset("_BlendTex");
				Color C = new Color(0.046f, 0.046f, 0.046f, 1.0f); 
				SkySphere.renderer.material.color = C;
				SkySphereAjoutColor = C;
			}
		} else {
			if (SkySphere != null) {
				UnityEngine.Object.Destroy(SkySphere);
				UnityEngine.Resources.UnloadUnusedAssets();
				SkySphere = null;
			}
		}
	}
	
	/// <summary>
	/// tf is the time step already scaled by the caller (phase 106 passes DeltaTime*4), and nothing
	/// happens while paused. Rotation speed follows TimeChallengeScript.SkySpeedRotation and the
	/// colour lerps toward black by tf*0.2 per call.
	/// </summary>
	public static void AnimateSkySphere(float tf) {
		if (PauseScript.PauseStatus>0) return;
		
		//rotation
		SkySphere.transform.RotateAround(Vector3.forward, 0.007f * tf * TimeChallengeScript.SkySpeedRotation);
		SkySphereAjoutColor = Color.Lerp(SkySphereAjoutColor, new Color(0, 0, 0, 1f), tf * 0.2f);
		SkySphere.renderer.material.SetTextureOffset("_BlendTex", SkySphereUV);
		SkySphere.renderer.material.color = SkySphereAjoutColor;
		// Scrolls left by 0.003 per unit of tf and wraps into (-1, 0]; e.g. tf 0.064 moves it
		// 0.000192.
		SkySphereUV.x -= tf * 0.003f; while (SkySphereUV.x <= -1f) SkySphereUV.x += 1f;
		
		SkySphereDelay -= tf;
		// Below a rotation speed of 8 the delay keeps falling, so the flash check fires on the
		// first call after the speed reaches 8; after that it waits 10 to 30 units, and half the
		// time flashes white with an explosion sound.
		if ((SkySphereDelay < 0) && (TimeChallengeScript.SkySpeedRotation>=8f)) {
			SkySphereDelay = Random.Range(10f, 30f);
			if (Random.value > 0.5f) {
				SkySphereAjoutColor = new Color(1f, 1f, 1f, 1f);
				GameController.PlayExtra2D(GameController.GCO.SOUND_explo, 0.5f, 0.5f);
			}
		}
	}

	/// <summary>
	/// Picks one of eleven level tables, changing every five levels and cycling. Level 1 to 5 gives
	/// 0, level 23 gives (22/5)%11 = 4 (TableMatL5) and level 56 gives 11%11 = 0 again; level 0
	/// also gives 0, since C# integer division truncates -1/5 to 0.
	/// </summary>
	public static void SetTable(bool OnOff) {
		GameObject T = GameController.DynamicObject[IndexDynamicTable];
		int m = ((GameController.DataOption.Level - 1) / 5) % 11;//change table level for progress
		if (OnOff == true) {
			if (m != TableMatIndex) {
				TableMatIndex = m;
				switch (TableMatIndex) {
					case 0:
						CurrentTableMaterial = (Material)Resources.Load("TableMatL1", typeof(Material));
						break;
					case 1:
						CurrentTableMaterial = (Material)Resources.Load("TableMatL2", typeof(Material));
						break;
					case 2:
						CurrentTableMaterial = (Material)Resources.Load("TableMatL3", typeof(Material));
						break;
					case 3:
						CurrentTableMaterial = (Material)Resources.Load("TableMatL4", typeof(Material));
						break;
					case 4:
						CurrentTableMaterial = (Material)Resources.Load("TableMatL5", typeof(Material));
						break;
					case 5:
						CurrentTableMaterial = (Material)Resources.Load("TableMatL6", typeof(Material));
						break;
					case 6:
						CurrentTableMaterial = (Material)Resources.Load("TableMatL7", typeof(Material));
						break;
					case 7:
						CurrentTableMaterial = (Material)Resources.Load("TableMatL8", typeof(Material));
						break;
					case 8:
						CurrentTableMaterial = (Material)Resources.Load("TableMatL9", typeof(Material));
						break;
					case 9:
						CurrentTableMaterial = (Material)Resources.Load("TableMatL10", typeof(Material));
						break;
					case 10:
						CurrentTableMaterial = (Material)Resources.Load("TableMatL11", typeof(Material));
						break;
				}
				T.renderer.material = CurrentTableMaterial;
				Resources.UnloadUnusedAssets();
			}
		}
		T.SetActive(OnOff);
	}

	/// <summary>
	/// Title and clock are shown and hidden together, and TitleScript is started or stopped to
	/// match.
	/// </summary>
	public static void SetTitle(bool OnOff) {
		GameObject T = GameController.DynamicObject[IndexDynamicTitle];
		GameObject C = GameController.DynamicObject[IndexDynamicClock];
		C.SetActive(OnOff);
		T.SetActive(OnOff);
		TitleScript S = T.GetComponent<TitleScript>();
		if (OnOff == true) S.BeginTitle(); else S.StopTitle();
	}

	/// <summary>
	/// Everything from IndexDynamicAllumette up is destroyed and its slot nulled, then the count
	/// shrinks back to that boundary, so the next level's objects are appended right after the pool
	/// again.
	/// </summary>
	public static void ClearLevel() {
		PlayFieldScript.Reset();
		for (int i = IndexDynamicAllumette; i < GameController.NbDynamicObject; i++) {
			Object.DestroyImmediate(GameController.DynamicObject[i]);
			GameController.DynamicObject[i] = null;
		}
		GameController.NbDynamicObject = IndexDynamicAllumette;//clear
	}

	/// <summary>
	/// Takes one of the ten pooled lights through FromDynamic and returns null when FromDynamic
	/// gives none; position is set before Init and activation.
	/// </summary>
	public static GameObject InsertPointLight(Vector3 pos, Color col, float range, float intensity, float speed) {
		GameObject C = GameController.FromDynamic(IndexPointLight, 10);
		if (C == null) return null;
		C.transform.position = pos;
		PointLightScript CP = C.GetComponent<PointLightScript>();
		CP.Init(col, range, intensity, speed);
		C.SetActive(true);
		return C;
	}

	/// <summary>
	/// Draws from the pool of eight explosions; the request is dropped when FromDynamic returns
	/// null.
	/// </summary>
	public static void InsertExplosion(Vector3 pos) {
		GameObject C = GameController.FromDynamic(IndexDynamicExplosion, 8);
		if (C == null) return;
		C.SetActive(true);
		C.GetComponent<MyExplosionScript>().Init(pos, Quaternion.identity);
	}

	/// <summary>
	/// Placed relative to the camera's ground point: the camera height is zeroed, then (1,5,-28) is
	/// added, or (1,5,-25) in challenge mode. With the camera at (0,50,0) the starter lands at
	/// (1,5,-28), turned 340 degrees about Y.
	/// </summary>
	public static void InsertAllumetteStarter(bool challengemode) {
		GameObject C = GameController.FromDynamic(IndexDynamicAllumetteStarter, 1);
		if (C == null) return;
		AllumetteStarterScript CP = C.GetComponent<AllumetteStarterScript>();
		Vector3 P=TheCamPos;
		P.y=0f;
		if(challengemode==false) P+=new Vector3(1f,5f,-28f); else P+=new Vector3(1f,5f,-25f); 
		CP.Init(P, Quaternion.Euler(0f, 340f, 0f));
		C.SetActive(true);
	}

	/// <summary>
	/// NbDynamicObject is zeroed first because each Index field below is read from it just before
	/// its prefabs are inserted, so the insertion order and counts fix the pool layout: 10 point
	/// lights, 1 table, 1 box, 24 in-box matches, 20 bonus matches, then 1 to 8 of each effect,
	/// ending with 64 flames.
	/// </summary>
	public static void init_game() {
		GameController.NbDynamicObject = 0;
		GameController.MultiOptimCpt = 0;
		GameController.DeltaTimeFloat = DeltaTime = 0f;
		GameController.DeltaTimeFloatReal = 0f;
		GBCScript.DisplayMemory("init game");

		GameController.VblCounter_Display = 0;

		// Mode 1 loads the interface and language atlases for play; SpriteEffect is rebuilt every
		// time.
		GameScript.PreInstallSpriteOverlay(1);
		GameScript.PreInstallSpriteEffect();

		RenderSettings.fogColor = GameController.OriginalFog;
		RenderSettings.fog = false;
		RenderSettings.ambientLight = GameController.OriginalAmbient;
		GameController.MainLight.light.intensity = 0.5f;
		GameController.WantExit = false;
		// Same fade pair that most phase changes below set, applied here before the first screen.
		GameController.ColorFade.a = 1.0f;
		GameController.SpeedFade = -2f;
		GameController.QuittedGame = false;
		TheJoyScript.ChangeController(0);
		GameController.Joy = 0;
		GameController.JoyRebond = 0xFFFFFFFF;
		//DYNAMIC insertion
		GameScript.IndexPointLight = GameController.NbDynamicObject; for (int i = 0; i < 10; i++) GameController.GetInsertDynamic(GameController.GCO.PointLightPrefab, Vector3.zero, Quaternion.identity, false);
		GameScript.IndexDynamicTable = GameController.NbDynamicObject; GameObject Table = GameController.GetInsertDynamic(GameController.GCO.TablePrefab, new Vector3(0f, -1.0f, 0f), Quaternion.Euler(0f, 180f, 0f), false);
		GameScript.IndexDynamicBoiteAllumette = GameController.NbDynamicObject; GameController.GetInsertDynamic(GameController.GCO.BoiteAllumettePrefab, new Vector3(100f, 0f, 0f), Quaternion.identity, false);
		GameScript.IndexDynamicAllumetteInTheBox = GameController.NbDynamicObject; for (int i = 0; i < 24; i++) GameController.GetInsertDynamic(GameController.GCO.AllumetteInTheBoxPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity, false);
		GameScript.IndexDynamicAllumetteBonus= GameController.NbDynamicObject; for(int i=0;i<20;i++) GameController.GetInsertDynamic(GameController.GCO.AllumetteBonusPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity, false); 
		GameScript.IndexDynamicAllumetteStarter = GameController.NbDynamicObject; GameController.GetInsertDynamic(GameController.GCO.AllumetteStarterPrefab, Vector3.zero, Quaternion.identity, false);
		GameScript.IndexDynamicVentilo = GameController.NbDynamicObject; GameController.GetInsertDynamic(GameController.GCO.VentiloPrefab, Vector3.zero, Quaternion.identity, false);
		GameScript.IndexDynamicFireworkCollect = GameController.NbDynamicObject; GameController.GetInsertDynamic(GameController.GCO.FireWorkCollectPrefab, Vector3.zero, Quaternion.identity, false);
		GameScript.IndexDynamicFireworkPerfect = GameController.NbDynamicObject; GameController.GetInsertDynamic(GameController.GCO.FireWorkPerfectPrefab, Vector3.zero, Quaternion.identity, false);
		GameScript.IndexDynamicFireworkCongratulation = GameController.NbDynamicObject; GameController.GetInsertDynamic(GameController.GCO.FireWorkCongratPrefab, Vector3.zero, Quaternion.identity, false);
		GameScript.IndexDynamicExplosion = GameController.NbDynamicObject; for (int i = 0; i < 8; i++) GameController.GetInsertDynamic(GameController.GCO.ExplosionPrefab, Vector3.zero, Quaternion.identity, false);
		GameScript.IndexDynamicFireworkRainbow = GameController.NbDynamicObject; for (int i = 0; i < 4; i++) GameController.GetInsertDynamic(GameController.GCO.FireWorkRainbowPrefab, Vector3.zero, Quaternion.identity, false);
		GameScript.IndexDynamicFireworkTrain = GameController.NbDynamicObject; for (int i = 0; i < 4; i++) GameController.GetInsertDynamic(GameController.GCO.FireWorkTrainPrefab, Vector3.zero, Quaternion.identity, false);
		GameScript.IndexDynamicLevelFlame = GameController.NbDynamicObject; GameController.GetInsertDynamic(GameController.GCO.LevelFlamePrefab, new Vector3(0f, 5f, 15f), Quaternion.Euler(90f, 0f, 0f), false);
		PlayFieldScript.Reset();
		GameScript.IndexDynamicTitle = GameController.NbDynamicObject; GameController.GetInsertDynamic(GameController.GCO.TitlePrefab, new Vector3(0f, -1.0f, 0f), Quaternion.Euler(0f, 180f, 0f), false);
		GameScript.IndexDynamicClock = GameController.NbDynamicObject; GameController.GetInsertDynamic(GameController.GCO.ClockPrefab, new Vector3(0f, 20f, 0f), Quaternion.identity, false);
		GameScript.IndexDynamicFlamme = GameController.NbDynamicObject; for (int i = 0; i < 64; i++) GameController.GetInsertDynamic(GameController.GCO.TheFlamePrefab, Vector3.zero, Quaternion.identity, false);
		// Taken after the last pooled insert, so it marks the end of the pool that ClearLevel
		// keeps.
		GameScript.IndexDynamicAllumette = GameController.NbDynamicObject;
		IconManagerScript.Reset();
		IconManagerPauseScript.Reset();
		//INIT GPHASE
		GamePhase = 90; GamePhaseSub = 0;

		// Starting camera: 50 units above the origin, looking straight down (90 degrees about X).
		TheCamPos = new Vector3(0f, 50f, 0f);
		TheCamRot = Quaternion.Euler(90f, 0, 0);
		CameraChoc = new Vector3(0, 0, 0);
		PauseScript.BackHasBeenPressed = false;
		PauseScript.BackIsExit = true;
		PauseScript.BackRebond = true;
		PauseScript.CanPause = false;

		DelayNextSecousseSound = 0f;

		HighscoreScript.ResetForPlay();

		// Set last, after the pool, sprites and phase are ready.
		GameController.InitPhaseGameDone = true;
	}
	
	/// <summary>
	/// Only after the local timestamp passes TimeOutCadeaux + 5. The level data starts with an
	/// int32 count of designs, and designs are loaded in sequence up to the current level (clamped
	/// to the count), so PlayFieldScript.TheLevelDesign ends up holding the current level.
	/// </summary>
	public static bool HasCadeau() {
		if (NetworkTimeScript.GetTSLocal() > (GameController.DataOption.TimeOutCadeaux + 5)) {
			MemoryStream stream = new MemoryStream(GameGameScript.GetLdata());
			BinaryReader dd = new BinaryReader(stream);
			int I = GameController.DataOption.Level;
			int II = dd.ReadInt32();
			if (I > II) I = II;
			int i; for (i = 0; i < I; i++) PlayFieldScript.LoadDesignBinary(ref dd);
			//here we have the design of the level
			int WeMissAtomC = 0;
			for (i = 0; i < PlayFieldScript.TheLevelDesign.TotalObject; i++) {
				int t = PlayFieldScript.TheLevelDesign.LO[i].type;
				if (t < 4) WeMissAtomC += t;
			}
			//control
			if (GameGameScript.MyTotalAllumette() >= WeMissAtomC) return false;//jamais
			if (GameController.DataOption.WePaidForTheLevel > 0) return false;//on le propose pas car on a d√©j√† acheter le level

			// Tripled and capped at 80, then compared with what the player owns. E.g. required 10
			// and owned 4: 4 < 10, 30 - 4 = 26 > 0, so true; required 100 and owned 90: the cap of
			// 80 gives -10, so false.
			WeMissAtomC *= 3;
			if (WeMissAtomC > 80) WeMissAtomC = 80;

			int Weget = WeMissAtomC - GameGameScript.MyTotalAllumette();
			if (Weget > 0) return true;
		}
		return false;
	}

	/// <summary>
	/// Same level load and sum as HasCadeau without the timeout, replacing
	/// PlayFieldScript.TheLevelDesign as a side effect; true when the player owns at least the sum
	/// or has paid for the level.
	/// </summary>
	public static bool CanPlay() {

		MemoryStream stream = new MemoryStream(GameGameScript.GetLdata());
		BinaryReader dd = new BinaryReader(stream);
		int I = GameController.DataOption.Level;
		int II = dd.ReadInt32();
		if (I > II) I = II;
		int i; for (i = 0; i < I; i++) PlayFieldScript.LoadDesignBinary(ref dd);
		//here we have the design of the level
		int WeMissAtomC = 0;
		for (i = 0; i < PlayFieldScript.TheLevelDesign.TotalObject; i++) {
			int t = PlayFieldScript.TheLevelDesign.LO[i].type;
			if (t < 4) WeMissAtomC += t;
		}
		//control
		if (GameGameScript.MyTotalAllumette() >= WeMissAtomC) return true;
		if (GameController.DataOption.WePaidForTheLevel > 0) return true;

		return false;

	}

	/// <summary>
	/// Called once per frame after init_game; the phase switch runs first, then the overlays,
	/// camera, shake and ad handling that apply to every phase.
	/// </summary>
	public static void Update_game() {
		DeltaTime = GameController.DeltaTimeFloat;
		switch (GamePhase) {
			// First phase after init_game: runs RestoreIAPScript until Run returns true, then
			// enters the ads phase 104 with AfterAdJump 99.
			case 90:
				if (GamePhaseSub == 0) {
					SetTable(true); TheCamPos = PlayFieldScript.GetStartCamPos(); TheCamRot = Quaternion.Euler(90f, 0, 0); GamePhaseSub = 1;
					PauseScript.BackHasBeenPressed = false;
					PauseScript.BackIsExit = false;
					PauseScript.BackRebond = true;
					PauseScript.CanPause = false;
					RestoreIAPScript.Begin();
				}
				if (RestoreIAPScript.Run()==true) { RestoreIAPScript.End(); GamePhase = 99; AfterAdJump = 99; GamePhase = 104; GamePhaseSub = 0;}
				break;
			// Free-collect screen; when CollectFreeScript.Begin returns false it goes straight to
			// the title, and the break skips Run for that frame.
			case 99:
				if (GamePhaseSub == 0) {
					SetTable(true); TheCamPos = PlayFieldScript.GetStartCamPos(); TheCamRot = Quaternion.Euler(90f, 0, 0); GamePhaseSub = 1;
					PauseScript.BackHasBeenPressed = false;
					PauseScript.BackIsExit = false;
					PauseScript.BackRebond = true;
					PauseScript.CanPause = false;
					if (CollectFreeScript.Begin()==false) { CollectFreeScript.End(); GamePhase = 100; GamePhaseSub = 0; break; }
				}
				if (CollectFreeScript.Run()==true) { CollectFreeScript.End(); GamePhase = 100; GamePhaseSub = 0; }
				break;
			// Title screen. ChoixTitle 1 starts play, 2 opens the collect screen with music
			// stopped, and 3 shows highscores and comes back here.
			case 100:
				if (GamePhaseSub == 0) {
					GameController.ColorFade.a = 1f; GameController.SpeedFade = -2f;
					TheJoyScript.ShakeTime = TheJoyScript.ShakeTimeCpt = 0f;
					SetTable(false); SetTitle(true); TheCamPos = new Vector3(0f, 50f, 0f); TheCamRot = Quaternion.Euler(90f, 0, 0); GamePhaseSub = 1;
					PauseScript.BackHasBeenPressed = false;
					PauseScript.BackIsExit = true;
					PauseScript.BackRebond = true;
					PauseScript.CanPause = false;
					GameScript.ChangeGAScreen(GASCREEN.TITLE,-1);
				}
				if (TitleScript.ChoixTitle == 1) {
					StartAd(false);
					// Tutorial mode is switched on only on level 1 when the tutorial is unfinished
					// and CompletetedGame is 0; tutorial play and paid levels skip the preview
					// phase 101 and go straight to gameplay.
					if ((GameController.DataOption.Level == 1) && (!GameGameScript.TutorialModeFinish)) {
						if (GameController.DataOption.CompletetedGame == 0) GameGameScript.TutorialMode = true;
					}
					if ((GameController.DataOption.WePaidForTheLevel == 0) && (!GameGameScript.TutorialMode)) {
						GamePhase = 101; GamePhaseSub = 0;
					} else {
						GamePhase = 0; GamePhaseSub = 0;
					}
					SetTitle(false);
				}
				if (TitleScript.ChoixTitle == 2) { SetTitle(false); GamePhase = 99; GamePhaseSub = 0;GameController.PlayMusic(GameController.MUSIC.MUSIC_none, false); }
				if (TitleScript.ChoixTitle == 3) { SetTitle(false); GamePhase = 108; GamePhaseSub = 0; AfterHighscoreJump = 100; }
				break;
			// Level preview; the camera moves halfway to the start position every frame, so the
			// easing depends on frame rate. A break in ShowLevelScript returns to the title,
			// otherwise play starts.
			case 101:
				TheCamPos = Vector3.Lerp(TheCamPos, PlayFieldScript.GetStartCamPos(), 0.5f); TheCamRot = Quaternion.Euler(90f, 0, 0);
				if (GamePhaseSub == 0) {
					GameController.ColorFade.a = 1f; GameController.SpeedFade = -2f;
					PauseScript.BackHasBeenPressed = false;
					PauseScript.BackIsExit = false;
					PauseScript.BackRebond = true;
					PauseScript.CanPause = false;
					GameController.MainLight.light.intensity = 0.35f;
					ShowLevelScript.Begin();
					GamePhaseSub = 1;
					SetTable(true);
				} else if (ShowLevelScript.Run() == true) {
					ShowLevelScript.End(); if (ShowLevelScript.Breaked == true) { GamePhase = 100; GamePhaseSub = 0; } else { GamePhase = 0; GamePhaseSub = 0; }
				}
				break;
			// Entered when GameGameScript.Begin fails in phase 0; light eases to 0.5 while the
			// match box is active, else to 0.35. TooShortScript.Run gives 0 to stay, 1 for the
			// title, 2 to try to continue and 3 to go back to the preview.
			case 102:
				TheCamPos = Vector3.Lerp(TheCamPos, PlayFieldScript.GetStartCamPos(), 0.5f); TheCamRot = Quaternion.Euler(90f, 0, 0);
				if (BoiteAllumetteManagerScript.Active == true) GameController.MainLight.light.intensity = Mathf.Lerp(GameController.MainLight.light.intensity, 0.5f, DeltaTime * 3f);
				else GameController.MainLight.light.intensity = Mathf.Lerp(GameController.MainLight.light.intensity, 0.35f, DeltaTime * 3f);
				if (GamePhaseSub == 0) {
					PauseScript.BackHasBeenPressed = false;
					PauseScript.BackIsExit = false;
					PauseScript.BackRebond = true;
					PauseScript.CanPause = false;
					TheJoyScript.ShakeTime = TheJoyScript.ShakeTimeCpt = 0f;
					TooShortScript.Begin();
					GamePhaseSub = 1;
					SetTable(true);
				} else {
					int ch=TooShortScript.Run(); 
					switch (ch) {
						case 0:
							break;
						case 1:
							TooShortScript.End(); GamePhase = 100; GamePhaseSub = 0;
							break;
						case 2:
							TooShortScript.End();
							// A pending gift or an unplayable level goes to the collect screen 99;
							// a playable one goes to the title.
							if (HasCadeau() == true) {//cadeau ?
								GamePhase = 99; GamePhaseSub = 0;
							} else if (CanPlay() == false) {
								GamePhase = 99; GamePhaseSub = 0;
								if(LastChanceChallenge==false) {
									LastChanceChallenge=true;
									// Random.Range with ints excludes the upper bound, giving 1 to
									// 99, so 50 of 99 values start the challenge, which returns to
									// 99 afterwards.
									if(Random.Range(1,100)<=50) {//on voie si on lance un challenge
										GamePhase =105; GamePhaseSub = 0; AfterChallengeJump=99;
										// Integer Range(3,7) gives 3 to 6.
										GameController.DataOption.ChallengeCounter=(byte)Random.Range(3,7);
									}
								}
							} else {
								GamePhase = 100; GamePhaseSub = 0;
							}
							break;
						case 3:
							TooShortScript.End();
							GamePhase = 101; GamePhaseSub = 0;
							break;
					}
				}
				break;
			// Congratulations screen, reached when GameGameScript.End reports the game finished;
			// it leads to the preview phase 101.
			case 103:
				if (GamePhaseSub == 0) {
					SetTable(true);
					TheCamPos = PlayFieldScript.GetStartCamPos(); TheCamRot = Quaternion.Euler(90f, 0, 0); GamePhaseSub = 1;
					GameController.MainLight.light.intensity = 0.35f;
					PauseScript.BackHasBeenPressed = false;
					PauseScript.BackIsExit = false;
					PauseScript.BackRebond = true;
					PauseScript.CanPause = false;
					GameController.ColorFade.a = 1f; GameController.SpeedFade = -2f;
					CongratulationScript.Begin();
					GameScript.ChangeGAScreen(GASCREEN.CONGRATULATION,-1);
				}
				if (CongratulationScript.Run() == true) { CongratulationScript.End(); GamePhase = 101; GamePhaseSub = 0; }
				break;
			// Ads screen; when AdScript.Begin returns false the phase jumps to AfterAdJump in the
			// same frame without showing anything.
			case 104:
				TheCamPos = Vector3.Lerp(TheCamPos, PlayFieldScript.GetStartCamPos(), 0.5f); TheCamRot = Quaternion.Euler(90f, 0, 0);
				GameController.MainLight.light.intensity = Mathf.Lerp(GameController.MainLight.light.intensity, 0.5f, DeltaTime * 3f);
				if (GamePhaseSub == 0) {
					PauseScript.BackHasBeenPressed = false;
					PauseScript.BackIsExit = false;
					PauseScript.BackRebond = true;
					PauseScript.CanPause = false;
					TheJoyScript.ShakeTime = TheJoyScript.ShakeTimeCpt = 0f;
					if (AdScript.Begin() == true) { GamePhaseSub = 1; SetTable(true); GameScript.ChangeGAScreen(GASCREEN.ADS,-1); } else { GamePhase = AfterAdJump; GamePhaseSub = 0; }
				} else if (AdScript.Run() == true) {
					AdScript.End();
					GamePhase = AfterAdJump; GamePhaseSub = 0;
				}
				break;
			// Challenge choice screen on the challenge table, light easing to 0.75. Choice 1
			// declines to AfterChallengeJump, 2 prepares and starts the timed challenge, and 3
			// returns to the title; every choice hides the table and restarts the fade.
			case 105:
				TheCamPos = Vector3.Lerp(TheCamPos, PlayFieldScript.GetStartCamPos(), 0.5f); TheCamRot = Quaternion.Euler(90f, 0, 0);
				GameController.MainLight.light.intensity = Mathf.Lerp(GameController.MainLight.light.intensity, 0.75f, DeltaTime * 3f);
				if (GamePhaseSub == 0) {
					PauseScript.BackHasBeenPressed = false;
					PauseScript.BackIsExit = false;
					PauseScript.BackRebond = true;
					PauseScript.CanPause = false;
					TheJoyScript.ShakeTime = TheJoyScript.ShakeTimeCpt = 0f;
					GamePhaseSub = 1;
					SetTableChallenge(100, true);
					GameScript.ChangeGAScreen(GASCREEN.SELECT_CHALLENGE, -1);
					SelectChallengeScript.Begin();
				} else {
					int ch=SelectChallengeScript.Run(); 
					if (ch >0) {
						SelectChallengeScript.End(); SetTableChallenge(-1, false);
						switch (ch) {
							case 1:
								GamePhase = AfterChallengeJump;
								break;
							case 2:
								TimeChallengeScript.PrepareChallenge();//time preparation
								GamePhase = 106;
								break;
							case 3:
								GamePhase = 100;
								break;
						}
						GamePhaseSub = 0; GameController.ColorFade.a=1f; GameController.SpeedFade=-2f;
					}
				}
				break;
			// Timed challenge under the sky sphere, animated at four times DeltaTime. Run result 1
			// clears the level and re-enters this phase's setup with the sky kept; 2 ends with a
			// win to the chest phase 107 or otherwise to AfterChallengeJump; 3 goes to the title.
			// Results 2 and 3 remove the sky.
			case 106:
				if (GamePhaseSub == 0) {
					TimeChallengeScript.Begin(ref TheCamPos, ref TheCamRot);
					PauseScript.BackHasBeenPressed = false;
					PauseScript.BackIsExit = false;
					PauseScript.BackRebond = true;
					PauseScript.CanPause = true;
					GameScript.SetSkySphere(true);
					GamePhaseSub = 1;
				}
				GameScript.AnimateSkySphere(DeltaTime * 4f);
				switch(TimeChallengeScript.Run(DeltaTime,ref TheCamPos,ref TheCamRot)) {
					case 0:
						break;
					case 1:
						TimeChallengeScript.End();
						GameScript.AutoCameraChoc = 0;
						GameScript.ClearLevel();
						GamePhase = 106; GamePhaseSub = 0; GameController.ColorFade.a = 1f; GameController.SpeedFade = -2f;
						break;
					case 2:
						if(TimeChallengeScript.WeFinishChallenge==true) {
							GamePhase = 107;
						} else { GamePhase = AfterChallengeJump; }
						GamePhaseSub = 0; GameController.ColorFade.a = 1f; GameController.SpeedFade = -2f;
						TimeChallengeScript.End();
						GameScript.SetSkySphere(false);
						GameScript.AutoCameraChoc = 0;
						GameScript.ClearLevel();
						break;
					case 3:
						TimeChallengeScript.End();
						GameScript.SetSkySphere(false);
						GameScript.AutoCameraChoc = 0;
						GameScript.ClearLevel();
						GamePhase = 100; GamePhaseSub = 0; GameController.ColorFade.a = 1f; GameController.SpeedFade = -2f;
						break;
				}
				break;
			// Chest screen after a won challenge; on finish it goes to AfterChallengeJump,
			// detouring through highscores when they make sense, ChallengeCadeau is 0,
			// GetGMSSignedIn returns 2 and the network is up.
			case 107:
				if(GamePhaseSub==0) {
					TheCamPos = new Vector3(0f, 50f, 0f); TheCamRot = Quaternion.Euler(90f, 0, 0);
					GamePhaseSub = 1;
					PauseScript.BackHasBeenPressed = false;
					PauseScript.BackIsExit = false;
					PauseScript.BackRebond = true;
					PauseScript.CanPause = false;
					GameScript.SetTableChallenge(100,true);
					OldCoffreScript.Begin();
				}
				GameController.MainLight.light.intensity=Mathf.Lerp(GameController.MainLight.light.intensity,0.5f,DeltaTime*3f);
				if(OldCoffreScript.Run()==true) {
					OldCoffreScript.End();
					GamePhase=AfterChallengeJump;GamePhaseSub=0;
					GameController.ColorFade.a = 1f; GameController.SpeedFade = -2f;
					if (HighscoreScript.MakeSenseToSeeHighscore(1) && (SelectChallengeScript.ChallengeCadeau == 0) && (GooglePlayDownloader.GetGMSSignedIn() == 2) && GooglePlayDownloader.CheckNetworkAvailable()) {
						AfterHighscoreJump = GamePhase; GamePhase = 108;
					}
				}
				break;
			// Highscore screen on the highscore table; HighscoreScript.Run is already polled in
			// the frame its Begin runs, and the end goes to AfterHighscoreJump.
			case 108:
				if(GamePhaseSub==0) {
					bool DoIShowHighscore=true;
					if(GooglePlayDownloader.GetGMSSignedIn()==2) DoIShowHighscore=true;
					if(DoIShowHighscore==false) { GamePhase=AfterHighscoreJump;GamePhaseSub=0;}
					else {
						TheCamPos = new Vector3(0f, 50f, 0f); TheCamRot = Quaternion.Euler(90f, 0, 0);
						GamePhaseSub = 1;
						PauseScript.BackHasBeenPressed = false;
						PauseScript.BackIsExit = false;
						PauseScript.BackRebond = true;
						PauseScript.CanPause = false;
						GameScript.SetTableChallenge(101,true);
						HighscoreScript.Begin();
					}
				}
				GameController.MainLight.light.intensity=Mathf.Lerp(GameController.MainLight.light.intensity,0.5f,DeltaTime*3f);
				if(HighscoreScript.Run()==true) {
					HighscoreScript.End();
					GamePhase=AfterHighscoreJump;GamePhaseSub=0;
					GameController.ColorFade.a = 1f; GameController.SpeedFade = -2f;
				}
				break;
			// Gameplay. A failed GameGameScript.Begin goes to the too-short screen 102 before any
			// setup; Run results 1 to 5 end the level in different ways, and each clears the level
			// objects.
			case 0:
				if (GamePhaseSub == 0) {
					if (GameGameScript.Begin(ref TheCamPos, ref TheCamRot) == false) { GamePhase = 102; GamePhaseSub = 0; break; }
					TheJoyScript.ShakeTime = TheJoyScript.ShakeTimeCpt = 0f;
					PauseScript.BackHasBeenPressed = false;
					PauseScript.BackIsExit = false;
					PauseScript.BackRebond = true;
					PauseScript.CanPause = true;
					SetTable(true);
					GamePhaseSub = 1;
				}

				switch (GameGameScript.Run(DeltaTime, ref TheCamPos, ref TheCamRot)) {
					case 0:
						break;
					// Normally back to the preview for the next level; when Par6 and Par7 are both
					// 0, the ads phase runs first and returns to 101.
					case 1://end level
						GameGameScript.End();
						AutoCameraChoc = 0; ClearLevel();
						GamePhase = 101; GamePhaseSub = 0; AfterAdJump = 101;
						if ((GameController.DataOption.Par6 == 0) && (GameController.DataOption.Par7 == 0)) {
							GamePhase = 104; GamePhaseSub = 0;
						}
						break;
					// End returning true means the game is finished and leads to congratulations.
					// Otherwise, when ChallengeCounter is 0, Random.Range(0,100) gives 0 to 99 and
					// 41 of those values pick a challenge; without a challenge, ads run when Par6
					// and Par7 are 0, else the preview follows.
					case 2://end level impossible
						GamePhase = 101; GamePhaseSub = 0;AfterAdJump = 101;
						if(GameGameScript.End()==true) {//finish the game
							GamePhase = 103; GamePhaseSub = 0;
						}
						else {
							bool ChallengeMode=false;
							if (GameController.DataOption.ChallengeCounter == 0) { if(Random.Range(0,100)<=40) ChallengeMode=true; }//one challenge
							if ((GameController.DataOption.Par6 == 0) && (GameController.DataOption.Par7 == 0)&&!ChallengeMode) {//try pub only if no we have already pay
								GamePhase = 104; GamePhaseSub = 0;
							} else if(ChallengeMode==true) {//challenge mode
								GamePhase =105; GamePhaseSub = 0; AfterChallengeJump=101;
								GameController.DataOption.ChallengeCounter=(byte)Random.Range(3,7);
							}
						}
						AutoCameraChoc = 0; ClearLevel();
						// The highscore detour wraps whatever phase was picked above, including
						// congratulations, by saving it in AfterHighscoreJump.
						if (HighscoreScript.MakeSenseToSeeHighscore(1) && (GooglePlayDownloader.GetGMSSignedIn() == 2) && GooglePlayDownloader.CheckNetworkAvailable()) {
							AfterHighscoreJump = GamePhase; GamePhase = 108;
						}
						break;
					// Result 3 returns to the title, 4 replays through the preview, and 5 replays
					// directly with tutorial mode forced back on.
					case 3://end level witout any money
						GameGameScript.End();
						AutoCameraChoc = 0; ClearLevel();
						GamePhase = 100; GamePhaseSub = 0; GameController.ColorFade.a = 1f; GameController.SpeedFade = -2f;
						break;
					case 4://restart level
						GameGameScript.End();
						AutoCameraChoc = 0; ClearLevel();
						GamePhase = 101; GamePhaseSub = 0;
						break;
					case 5://RESTART TUTORIAL (tutorial not finish internet lost);
						GameGameScript.End();
						AutoCameraChoc = 0; ClearLevel();
						GamePhase = 0; GamePhaseSub = 0;
						GameGameScript.TutorialMode = true;
						break;
				}
				break;
		}

		//spinner
		if ((GameController.GooglePlusTask > 0) && (GameController.GooglePlusTask!=6)) {
			SpriteOverlay.SetRenderingParametersIndex(5);
			SpriteOverlay.Insert2DSprite32(new Vector3(70, 70, 1), SpinnerAngle, 2);
			SpinnerAngle += 360f * DeltaTime;
			if (SpinnerAngle >= 360f) SpinnerAngle -= 360f;
			SpriteOverlay.SetRenderingParametersIndex(0);
		}

		//pause
		if (PauseScript.PauseStatus == 0) {
			// Icons are managed only while not paused; while paused PauseScript.Run handles the
			// frame instead.
			IconManagerScript.Manage();
		} else {
			PauseScript.Run();
		}
		//boite allumette
		if ((BoiteAllumetteManagerScript.Active == true)&&(BoiteAllumetteManagerScript.Run()==true)) BoiteAllumetteManagerScript.End();

		//CameraChoc
		if ((GameGameScript.VentiloInProgress == true) || (AutoCameraChoc > 0f)) {
			// New offsets come only on even display frames and while unpaused. Size is 0.25 scaled
			// by AutoCameraChoc with the vertical part cut to 10%, e.g. AutoCameraChoc 1 gives up
			// to 0.25 sideways and 0.025 up; the countdown then runs down in seconds and clamps at
			// 0.
			if (AutoCameraChoc > 0) if (((GameController.VblCounter_Display & 1) == 0) && (PauseScript.PauseStatus == 0)) {
				CameraChoc = Random.onUnitSphere * 0.25f; CameraChoc.y *= 0.1f;CameraChoc *= AutoCameraChoc;
				AutoCameraChoc -= DeltaTime;
				if (AutoCameraChoc < 0f) AutoCameraChoc = 0f;
			}
			// During fan phases 3 and 4 shakes of the same shape are added, without the
			// AutoCameraChoc scale.
			if ((VentiloScript.Phase >= 3) && (VentiloScript.Phase <= 4)) if (((GameController.VblCounter_Display & 1) == 0) && (PauseScript.PauseStatus == 0)) { CameraChoc = Random.onUnitSphere * 0.25f; CameraChoc.y *= 0.1f; }
		}
		// The offset is applied before the decay below, so a fresh shake shows at full size for
		// one frame.
		GameController.TheCamera.transform.position = TheCamPos + CameraChoc;
		GameController.TheCamera.transform.rotation = TheCamRot;
		CameraChoc = Vector3.Lerp(CameraChoc, Vector3.zero, DeltaTime * 2f);

		//==================================================================================================================
		//SHAKING
		//==================================================================================================================
		if (DelayNextSecousseSound > 0f) {
			// Counts down to 0 and clamps there, so the check below can test for <= 0.
			DelayNextSecousseSound -= DeltaTime;
			if (DelayNextSecousseSound < 0f) DelayNextSecousseSound = 0f;
		}

		// The match box must be inactive, the game unpaused and AllowShakingStore set; otherwise
		// the accumulators are zeroed so shaking done meanwhile is not carried over.
		if ((!BoiteAllumetteManagerScript.Active) && (PauseScript.PauseStatus == 0) && (AllowShakingStore == true)) {
			if ((TheJoyScript.ShakeTime >= 0.1f) && (DelayNextSecousseSound <= 0f)) {
				// ShakeTime clamped to 1 is passed as the level, e.g. 0.4 stays 0.4; the sound
				// plays 4 units below the camera, and the next one waits 0.1 to 0.13 seconds.
				float f = TheJoyScript.ShakeTime * 1f; if (f > 1f) f = 1f;
				GameController.PlayExtra3D(TheCamPos + new Vector3(0f, -4f, 0f), GameController.GCO.SOUND_secousse, f, 1f);
				DelayNextSecousseSound = Random.Range(0.1f, 0.13f);
			}
		} else {
			TheJoyScript.ShakeTime = TheJoyScript.ShakeTimeCpt = 0f;
		}
		//=================================================================================================================

		AdManager();//gérer l'état des pubs a l'écran adapter au slider

		// The leaderboard loader is advanced every frame, whatever the phase.
		HighscoreScript.LoadLeaderboardManager(DeltaTime);

	}

	/// <summary>
	/// Reverses init_game: stops audio, deletes every dynamic object, resets the play field,
	/// controller and icons, and restores the original light and fog settings.
	/// </summary>
	public static void free_game() {
		GBCScript.DisplayMemory("A:");
		GameController.StopMusicNow();
		GameController.StopAllSFX();
		GameController.DeleteAllDynamic();
		PlayFieldScript.Reset();
		TheJoyScript.ChangeController(0);
		IconManagerScript.Reset();
		GBCScript.DisplayMemory("B:");
		RenderSettings.ambientLight = GameController.OriginalAmbient;
		RenderSettings.fogColor = GameController.OriginalFog;
		RenderSettings.fog = false;
		GameController.MainLight.transform.rotation = GameController.OriginalMainLightRotation;
		GameController.MainLight.light.color = GameController.OriginalMainLightColor;
		GameController.MainLight.light.intensity = GameController.OriginalMainLightIntensity;
		// Mode -1 differs from the mode 1 set by init_game, so the overlay is rebuilt with only
		// the empty AddInfo rather than removed.
		GameScript.PreInstallSpriteOverlay(-1);//no more damned flicker !

		if (SpriteEffect != null) { Object.DestroyImmediate(SpriteEffect); SpriteEffect = null; }
		// The AsyncOperation returned by the unload is stored in GameController.FreeAsync.
		GameController.FreeAsync = Resources.UnloadUnusedAssets();
		GBCScript.GBC();
	}

}
