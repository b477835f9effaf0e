/*
 * Runs one challenge round on a level read from a binary asset, as a static state machine driven
 * once per frame. PrepareChallenge picks the level and the challenge kind and derives its limits
 * from the level's object count. Begin rebuilds the field, places the camera and resets flags
 * shared with other scripts. Run then steps GamePhase from 0 through 6, handling touches and
 * drawing the overlay. Run returns 0 to keep going, 1 when retry is pushed, 2 when continue is
 * pushed and 3 on quit to title. End tears the round down. All state lives in static fields, so
 * PrepareChallenge must run before Begin, and Begin before the first Run.
 */
using UnityEngine;
using System;


using System.IO;


/// <summary>
/// Every member is static, so only one challenge can be active at a time, and its values carry over
/// from one Begin/Run/End cycle to the next until PrepareChallenge resets them.
/// </summary>
public static class TimeChallengeScript {

  /// <summary>
  /// Both FetchLevelData and LoadLevelData parse these bytes from the start, so each call must see
  /// the same asset in the same order.
  /// </summary>
  public static byte[] GetLdata()
  {
    return GameController.GCO.LdataChallenge.bytes;
  }

  //---------------------------------

  // data pour le challenge:

  // data de base:
  private static int GAME_handle_button_continue;
  /// <summary>
  /// Each handle holds an icon id returned by IconManagerScript.InsertIcon, and -1 means that icon
  /// is not on screen. Begin and End set all three back to -1, and Run tests them before creating
  /// or reading a button.
  /// </summary>
  private static int GAME_handle_button_scratchme;
  private static int GAME_handle_button_retry;


  /// <summary>
  /// This value is in tenths of a percent, from 0 to 1000. Phase 4 counts it up toward the
  /// burned-segment ratio, and GetBonusLevel jumps it straight to 1000 when every segment burned.
  /// </summary>
  public static int CurrentPercentage = 0;
  /// <summary>
  /// Set on a win: all segments burned (kinds 1 and 2), the result at or under the minimum goal
  /// (kind 4), or every target picked (kind 3).
  /// </summary>
  public static bool WeFinishChallenge = false;
  /// <summary>
  /// Set on a loss: the clock reaching zero in kind 1, the last turn failing in kinds 2 and 4, or a
  /// wrong pick in kind 3.
  /// </summary>
  private static bool ChallengeIsOver = false;
  private static bool WeGot100 = false;

  // game logic variable
  private static float TheTime = 0.0f;
  /// <summary>
  /// Turns left for kinds 2 and 4. Each retry lowers it by one, and a failed result while it is 1
  /// ends the challenge.
  /// </summary>
  private static int TheTurn = 0;
  /// <summary>
  /// The value is 1 for the countdown clock, 2 for the turn limit, 3 for the color pick and 4 for
  /// the minimum percentage. It is copied from SelectChallengeScript.ChallengeChoice in
  /// PrepareChallenge.
  /// </summary>
  private static byte CurrentChallenge = 0;
  /// <summary>
  /// GetBonusLevel compares this directly with the burned ratio in tenths of a percent.
  /// </summary>
  private static int TheMinimumGoal = 0;
  /// <summary>
  /// Counts the level objects whose type is below 4. It sizes Ltarget in LoadLevelData and bounds
  /// the outline and reveal loops in Run.
  /// </summary>
  private static int NbAllumette = 0;

  /// <summary>
  /// Used only by the color kind: the number of targets still to pick, lowered by each correct
  /// pick. The round is won when it reaches 0.
  /// </summary>
  private static int TotalToFind = 0;
  private static int ColorToFind = 0;

  // display

  private static Vector3 LookAtVector = Vector3.zero;
  /// <summary>
  /// MoveToVector is the orbit point the camera eases toward each frame, and LookAtVector is the
  /// point it aims at. Begin sets LookAtVector at height 3 below the start position.
  /// </summary>
  private static Vector3 MoveToVector = Vector3.zero;
  public static Vector3 TheCamPosSafe = new Vector3(0.0f, 0.0f, 0.0f);
  /// <summary>
  /// The centre of the camera orbit, set on the first attempt in Begin from the lowest height at
  /// which PlayFieldScript still reports the camera in its safe zone.
  /// </summary>
  public static Vector3 TheCamMaxZoomPos = new Vector3(0.0f, 0.0f, 0.0f);

  /// <summary>
  /// Angle in degrees around the vertical axis. Most phases let it sway between about 170 and 190,
  /// easing RotateDirection toward -1 or +1 so the swing reverses smoothly instead of bouncing.
  /// </summary>
  private static float CamRotateAngle;
  private static float RotateDirection = 1.0f;
  /// <summary>
  /// Latch that makes one press act once. A touch is handled only while this is false, and it turns
  /// false again only on a frame with no finger down. Phase changes set it to true so a finger
  /// still held does not act in the new phase.
  /// </summary>
  private static bool Rebond;

  /// <summary>
  /// Scratch corner arrays reused by every Insert2DBox call. Corners 0 and 1 form the upper edge
  /// and corners 2 and 3 the lower edge, each with its own color, so alpha blends between the
  /// edges.
  /// </summary>
  private static Vector3[] Spos = new Vector3[4];
  private static Color[] Scol = new Color[4];

  private static Vector3 ScaleSPRTIME = new Vector3(1.0f, 1.0f, 1.0f);
  private static Vector3 ScaleSPRTURN = new Vector3(1.0f, 1.0f, 1.0f);
  /// <summary>
  /// Begin resets this to 0.7 and narrows the width to 0.5 when GameController.Language is 4.
  /// </summary>
  private static Vector3 ScaleSPRMINIMUM = new Vector3(0.7f, 0.7f, 1.0f);

  /// <summary>
  /// Locked sound channel of the counting sound in phase 4, or -1 when none is playing.
  /// </summary>
  private static int counterchannel = 0;

  /// <summary>
  /// Eases from 0 to 1 in phase 4. AfficheOverlay multiplies it by 130 to slide the result band
  /// down, by up to 130 pixels.
  /// </summary>
  private static float ResultAjoutY = 0.0f;

  /// <summary>
  /// Wraps from 0 to 1 with frame time while the result band is drawn.
  /// </summary>
  private static float AlphaBand = 0.0f;
  /// <summary>
  /// Sub-step of phase 4: 0 counts the percentage up, 1 waits for a button, and 2 is used by the
  /// clock kind to watch for the clock running out while retry is shown.
  /// </summary>
  private static int SubResultPhase = 0;

  /// <summary>
  /// Index of the next object to outline in phase 5, or to reveal after a lost color round. Each
  /// step waits until CurrentOutlineDelay passes its threshold.
  /// </summary>
  private static int CurrentOutlineAllumette = 0;
  private static float CurrentOutlineDelay = 0.0f;

  /// <summary>
  /// False on the first load after PrepareChallenge and true afterwards. On a retry, LoadLevelData
  /// then restores the angles the player left instead of the level's own.
  /// </summary>
  public static bool WeHaveLevelLoaded = false;

  /// <summary>
  /// How many designs are read from the asset. The last one read is the level played, so 6 plays
  /// the sixth stored design.
  /// </summary>
  public static int LevelToPlay = 6;
  /// <summary>
  /// Counts fires started in this challenge. While it is 0, Begin runs the intro camera search and
  /// the intro sound.
  /// </summary>
  public static int NumeroTentative = 0;
  private static int GamePhase = 0;
  /// <summary>
  /// Locked channel of the ticking sound, or -1 when none is playing. Run lowers TheTime only while
  /// this is 0 or more, so the clock and the sound start and stop together.
  /// </summary>
  private static int ChannelTime = -1;

  private static float DelayHelp = 0.0f;
  /// <summary>
  /// Help countdown shown in AfficheHelp. Phase 0 lowers it once per second after the help band
  /// arrives and leaves the phase once it drops below 0.
  /// </summary>
  private static int CounterHelp = 0;
  private static float HelpPosY = 0.0f;

  /// <summary>
  /// Seconds until the laugh sound plays and the small figure switches pose. The value 0 means
  /// nothing is pending.
  /// </summary>
  private static float DelayRire = 0.0f;

  public static bool CamAdjustFlag;

  //------------------------------------------------------------

  public static void FetchLevelData()
  {
	// Reads only what PrepareChallenge needs before it can derive the limits, namely the minimum
	// goal and the object count. LoadLevelData parses the same bytes again to build the field.
	BinaryReader binreader;
	MemoryStream mstream;
	
	byte []TheRealLdata;
	
	TheRealLdata = GetLdata();
	mstream = new MemoryStream( TheRealLdata );		
	binreader = new BinaryReader(mstream);
	
	// Levels are stored back to back after a leading count, with no index. Reaching level N
	// therefore means parsing all N designs, and PlayFieldScript.TheLevelDesign keeps the last one
	// parsed.
	int TheLevelEncours=LevelToPlay;
	
	int TotalLevelPossible;
	
	// data normal:
	TotalLevelPossible = binreader.ReadInt32();	
	// Clamps to the stored count, so asking for level 60 with 50 stored plays level 50 rather than
	// reading past the data.
	if (TheLevelEncours>TotalLevelPossible)
	{
		TheLevelEncours = TotalLevelPossible;
	}
	
    for(int i=0;i<TheLevelEncours;i++)
	{
		PlayFieldScript.LoadDesignBinary(ref binreader);
	}	
		
    // compte for minimum requied
    TheMinimumGoal = PlayFieldScript.TheLevelDesign.MinimumPercentage;
    NbAllumette = 0;
    // Only objects with type below 4 are counted; LoadLevelData inserts exactly these, in this
    // same order.
    for (int i = 0; i < PlayFieldScript.TheLevelDesign.TotalObject; i++)
    {
        int t = PlayFieldScript.TheLevelDesign.LO[i].type;
        if (t < 4)
        {
            NbAllumette++;
        }
    }

    // on a les info necessaire on termine
    	
	binreader.Close();
	mstream.Close();
  }

  //--------------------------------------------------------------------

  public static void LoadLevelData()
  {
    // Clears the field first, because Begin calls this on every attempt, retries included.
    PlayFieldScript.Reset();
	
    bool FlagFastSmoke = false;
	
	BinaryReader binreader;
	MemoryStream mstream;
	
    CurrentPercentage = 0;

	byte []TheRealLdata;
	
	
	TheRealLdata = GetLdata();
	mstream = new MemoryStream( TheRealLdata );		
	binreader = new BinaryReader(mstream);
	
	int TheLevelEncours=LevelToPlay;
	int TotalLevelPossible;
	
	// data normal:
	TotalLevelPossible = binreader.ReadInt32();	
	if (TheLevelEncours>TotalLevelPossible)
	{
		TheLevelEncours = TotalLevelPossible;
	}
	
    for(int i=0;i<TheLevelEncours;i++)
	{
		PlayFieldScript.LoadDesignBinary(ref binreader);
	}	
	
    // Index into the saved angles. It advances once per inserted object, in the same order as
    // KeepLastConfigurationChallenge stored them.
    int CounterKeep = 0;
    // Every object gets the round's random color unless the color kind below picks one per object.
    int LocalColorAllumette = ColorAllumette;

    int j;
    int NbTarget=0;
    int NbMatch=0;
    // One slot per object of type below 4, where -1 means plain and 1 means target. Only the color
    // kind reads it.
    int [] Ltarget = new int[NbAllumette];
	for(j=0;j<NbAllumette;j++)
	{
	  Ltarget[j] = -1;
	}

	// Marks TotalToFind distinct random slots, retrying when a slot is already taken. The bound by
	// NbAllumette keeps the loop finite. For example, with 10 objects and 3 to find, three
	// different slots get 1.
	for( j= 0;j<TotalToFind && j<NbAllumette;j++)
	{
		int r;
		
		do
		{
			r = UnityEngine.Random.Range(0,NbAllumette);
		}while (Ltarget[r]>=0);
		
		Ltarget[r]=1;
	}
	
    for (int i = 0; i < PlayFieldScript.TheLevelDesign.TotalObject; i++)
    {
        int TheType = PlayFieldScript.TheLevelDesign.LO[i].type;
        int TheCol = PlayFieldScript.TheLevelDesign.LO[i].col;
        int TheLine = PlayFieldScript.TheLevelDesign.LO[i].ligne;
        // By default an object starts at its hardest angle; the percentage kind uses its plain
        // angle instead.
        int TheAngle = PlayFieldScript.TheLevelDesign.LO[i].anglemostdifficult;

        if (CurrentChallenge == 4)
        {
            TheAngle = PlayFieldScript.TheLevelDesign.LO[i].angle;
        }

        if (TheType < 4)
        {
            if (WeHaveLevelLoaded)
            {
                // A retry rebuilds the arrangement the player last left. Each stored value is a
                // quarter turn count, so 3 becomes 270 degrees.
                TheAngle = PlayFieldScript.LastConfigurationChallenge[CounterKeep++]*90;
            }

            if (CurrentChallenge == 3)
            {
				// NbMatch advances only for inserted objects, so it walks Ltarget in the same
				// order the slots were counted.
				if (Ltarget[NbMatch++]>=0)
				{
				  LocalColorAllumette = ColorToFind;
                  NbTarget++;
				}
				else
				{					
				  // A plain object gets a random color from 0 to 4 that differs from ColorToFind,
				  // so only marked objects carry the color to find.
				  LocalColorAllumette = ColorToFind;
				  while ( LocalColorAllumette == ColorToFind )
				  {
				    LocalColorAllumette = UnityEngine.Random.Range(0, 5);
                  }
				}
            }
			
            // The extra delay is 20 plus 5 times a random integer from 1 to 9, so 25 to 65. The
            // fast smoke flag is false only for the very first level object, because it turns true
            // after the first pass whatever that object's type is.
            PlayFieldScript.InsertAllumetteChallenge(TheCol, TheLine, TheType, TheAngle, FlagFastSmoke, 20 + UnityEngine.Random.Range(1, 10) * 5, LocalColorAllumette);
        }

        FlagFastSmoke = true;
    }

    binreader.Close();
		mstream.Close();
	
    // Saves the starting arrangement so that a retry before any flip still restores it.
    PlayFieldScript.KeepLastConfigurationChallenge();

    WeHaveLevelLoaded = true;
  }

    //----------------------------------------------

  public static void PrepareChallenge()
  {
    // Clearing WeHaveLevelLoaded makes the first LoadLevelData use the level's own angles.
    WeFinishChallenge = false;
    WeHaveLevelLoaded = false;
    ChallengeIsOver = false;

    if (GameController.DataOption.ChallengeLevel <= 50)
    {
      // Levels 1 to 50 are played in order: the post-increment stores the next level for the
      // following challenge. After that, Range with int bounds picks 1 to 50, because the upper
      // bound is excluded.
      LevelToPlay = GameController.DataOption.ChallengeLevel++;
    }
    else
    {
      LevelToPlay = UnityEngine.Random.Range(1, 51);
    }

    NumeroTentative = 0;


    CamRotateAngle = 180.0f;
    RotateDirection = 1.0f;


    // Must run before the switch, because every limit below is derived from NbAllumette.
    FetchLevelData();


    CurrentChallenge = (byte)SelectChallengeScript.ChallengeChoice;
    switch (CurrentChallenge)
    {
     // contre la montre
      case 1:
        // Allows 15 seconds per object, capped at 300. For example, 12 objects give 180 seconds,
        // and 25 give 375, which is cut to 300.
        TheTime = 15.0f * NbAllumette;
        if (TheTime > 300)
        {
          TheTime = 300;   // 5 mn
        }
        CounterHelp = 7;
        break;
      // nb tour max
      case 2:
        // Allows 2 turns plus one per 5 objects, in integer division, so 12 objects give 4 turns.
        TheTurn = 2 + NbAllumette / 5;
        CounterHelp = 7;
        break;
      // couleur
      case 3:
        CounterHelp = 5+NbAllumette/3;
          // The target count is 30 percent of the objects, rounded down, with a minimum of 2. So
          // 12 objects give 3 targets, and 5 objects give 1, which is raised to 2. The help
          // countdown also grows with the level: 12 objects give 9.
          TotalToFind = NbAllumette * 30 / 100;
          if (TotalToFind< 2)
          {
            TotalToFind= 2;
          }
          ColorToFind = UnityEngine.Random.Range(0, 5);
        break;
      // percentage
      case 4:
        TheTurn = 2;
        CounterHelp = 7;
        break;
    }

    ChannelTime = -1;

    DelayHelp = 0.0f;
    // Starts the help band off screen so that phase 0 slides it in toward 200.
    HelpPosY = -200.0f;


    SkySpeedRotation = 0.0f;

    // set couleur aléatoire pour les allumettes
    ColorAllumette = (byte)UnityEngine.Random.Range(0, 5);
  }

  //------------------------------------------

  private static void AfficheHelp(float posy)
  {

    // Draws a black band 192 pixels tall centred on posy, fading to clear at both edges, then the
    // challenge title and the remaining help count in red. The title sprite is the first explain
    // sprite plus CurrentChallenge minus 1, so those sprites must be laid out in challenge order.
    SpriteOverlay.SetRenderingParametersIndex(6);

    Spos[0] = new Vector3(-2, (posy)-96, 1);
    Spos[1] = new Vector3(802, (posy)-96, 1);
    Spos[2] = new Vector3(-2, (posy), 1);
    Spos[3] = new Vector3(802, (posy), 1);

    Scol[0] = new Vector4(0, 0, 0, 0);
    Scol[1] = new Vector4(0, 0, 0, 0);
    Scol[2] = new Vector4(0, 0, 0, 1);
    Scol[3] = new Vector4(0, 0, 0, 1);

    SpriteOverlay.Insert2DBox(Spos, Scol);


    Spos[0] = new Vector3(-2, (posy), 1);
    Spos[1] = new Vector3(802, (posy), 1);
    Spos[2] = new Vector3(-2, (posy) + 96, 1);
    Spos[3] = new Vector3(802, (posy) + 96, 1);

    Scol[0] = new Vector4(0, 0, 0, 1);
    Scol[1] = new Vector4(0, 0, 0, 1);
    Scol[2] = new Vector4(0, 0, 0, 0);
    Scol[3] = new Vector4(0, 0, 0, 0);

    SpriteOverlay.Insert2DBox(Spos, Scol);

    SpriteOverlay.SetRenderingParametersIndex(7);
    // title challenge
    SpriteOverlay.Insert2DSprite32CenterScale(new Vector3(400, (posy) - 24, 1), 1.0f, 0.9f, (int)EnumSprite.SPR.SPR_challenge_explain_time + (CurrentChallenge - 1));


    GameGameScript.AfficheNumberColor(new Vector3(400, (posy) + 90, 1), new Vector3(1, 1, 1), CounterHelp, 0, new Color32(255, 0, 0, 255));
	
	
    SpriteOverlay.SetRenderingParametersIndex(0);
  }

  //---------------------------------------------------

  public static bool Begin(ref Vector3 TheCamPos, ref Quaternion TheCamRot)
  {
	// Handles are cleared before any icon is inserted, so the scratch button below is always
	// created afresh.
	GAME_handle_button_scratchme = -1;
	GAME_handle_button_retry = -1;
	GAME_handle_button_continue = -1;
	
    TheCamRot = Quaternion.Euler(90.0f, 0.0f, 0.0f);
    // This class and GameGameScript draw into the same overlay as GameScript. End sets both to
    // null again.
    SpriteOverlay = GameGameScript.SpriteOverlay = GameScript.SpriteOverlay;

    GameController.MainLight.light.intensity = 0.5f;
    GameGameScript.BusyFlippingCpt = 0;
    CamAdjustFlag = true;

    // The field is rebuilt on every attempt. WeHaveLevelLoaded decides whether the level's angles
    // or the saved ones are used.
    LoadLevelData();

    if (NumeroTentative == 0) // au premier on prend plutot loin pour l'effet wahou!
    {
      // Only the first attempt searches for the orbit centre; retries keep both the previous
      // centre and the camera position passed in by reference.
      TheCamPos = PlayFieldScript.GetStartCamPos();

      TheCamMaxZoomPos = TheCamPos + new Vector3(0, 0, 0.25f);

      Vector3 TheOldCamPos;
      TheOldCamPos = GameController.TheCamera.transform.position;

      GameController.TheCamera.transform.position = TheCamMaxZoomPos;

      // Lowers the camera 0.25 at a time while it stays in the safe zone, then steps back one
      // notch to the last safe height and clamps that to 40 to 50. For example, if 45.75 is the
      // first unsafe height, the loop stops there and the centre ends at 46.
      while (PlayFieldScript.CamInSafeZone() == true && TheCamMaxZoomPos.y >= 39.0f)
      {
        TheCamMaxZoomPos.y -= 0.25f;
        GameController.TheCamera.transform.position = TheCamMaxZoomPos;
      }

      TheCamMaxZoomPos.y += 0.25f;

      if (TheCamMaxZoomPos.y < 40.0f)
      {
        TheCamMaxZoomPos.y = 40.0f;
      }
      if (TheCamMaxZoomPos.y > 50.0f)
      {
        TheCamMaxZoomPos.y = 50.0f;
      }

      // The camera starts at its old height but directly above the orbit centre, aiming at a point
      // 3 units high, so phase 0 eases it down toward the orbit.
      TheOldCamPos.x = TheCamMaxZoomPos.x;
      TheOldCamPos.z = TheCamMaxZoomPos.z;

      GameController.TheCamera.transform.position = TheCamPos = LookAtVector = MoveToVector = TheOldCamPos;

      LookAtVector.y = 3.0f;
    }

    GamePhase = 0;

    // si pas défi couleur on affiche le bouton allumette
    if (GAME_handle_button_scratchme < 0 && CurrentChallenge != 3)
    {
      GAME_handle_button_scratchme = IconManagerScript.InsertIcon(new Vector3(550, 1200, 1), new Vector3(1, 1, 1), (int)EnumSprite.SPR.SPR_BUTTON_scratchme1, true, ref GameScript.SpriteOverlay,true);
      IconManagerScript.SetActif(GAME_handle_button_scratchme, false);
    }

    // Blocks any finger still down from the previous screen.
    Rebond = true;

    GameGameScript.AllumetteStarterBusy = false;
    GameGameScript.AllumetteStarterStartedFire = false;
    GameGameScript.VentiloInProgress = false;
    AllumetteScript.RocketIsActive = false;
    AllumetteScript.CoffreIsActive = false;
    AllumetteScript.RoueIsActive = false;
    AllumetteScript.TrainIsActive = false;
    // The other scripts' special-object flags are cleared, and ChallengeMode tells AllumetteScript
    // which kind is running. End sets it back to -1.
    AllumetteScript.ChallengeMode = CurrentChallenge;

    PauseScript.LooseBet = true;
    GameScript.AllowShakingStore = false;

    if (NumeroTentative == 0)
    {
      GameController.PlayExtra3D(Vector3.zero, GameController.GCO.SOUND_down, 1,1);
    }

    DelayRire = 0.0f;
	
	// le stick man:
	CurrentStickMan = 0;
    StickManScale = 0.3f;
    StickManDelay = 0.0f;

    ScaleSPRMINIMUM.x = ScaleSPRMINIMUM.y = 0.7f;
    if (GameController.Language == 4)
    {
      ScaleSPRMINIMUM.x = 0.5f;
      ScaleSPRMINIMUM.y = 0.7f;
    }

    return true;
  }

  //--------------

  public static bool End()
  {
    bool retour = false;

    // The ticking sound is locked, so it has to be stopped explicitly here.
    StopTimer();

    GameGameScript.VentiloInProgress = false;

    // The starter object may still be live if the round ended mid-fire, so it is killed only when
    // active.
    if (GameController.DynamicObject[GameScript.IndexDynamicAllumetteStarter].active)  // desactive au cas ou.
    {
      AllumetteStarterScript TheStarter = GameController.DynamicObject[GameScript.IndexDynamicAllumetteStarter].GetComponentInChildren<AllumetteStarterScript>();
      TheStarter.Kill();
    }

    
	// Removing all icons invalidates the handles, so they are reset to -1 immediately after.
	IconManagerScript.RemoveAllIcon();
	
	GAME_handle_button_scratchme = -1;
	GAME_handle_button_retry = -1;
	GAME_handle_button_continue = -1;
	
	SpriteOverlay = GameGameScript.SpriteOverlay = null;
    GameController.UnlockAllChannel();
    AllumetteScript.RocketIsActive = false;
    AllumetteScript.CoffreIsActive = false;
    AllumetteScript.TrainIsActive = false;
    AllumetteScript.RoueIsActive = false;
    AllumetteScript.ChallengeMode = -1;

    PlayFieldScript.KillAllFlame(true);

    PauseScript.LooseBet = false;
    // Returns false on every path.
    AchievementManagerScript.StackIndex = 0;
    GameScript.AllowShakingStore = false;

    return retour;
  }

  //------------------------

  private static void GetBonusLevel()
  {
    // The burned share is in tenths of a percent and truncated, so 37 of 40 segments give 925.
    // WeGot100 is set only when every segment burned.
    int p = (PlayFieldScript.NbSegmentBurned * 1000) / PlayFieldScript.TotalGameSegment;
    WeGot100 = false;
    if (p >= 1000)
    {
      WeGot100 = true;
      // A full burn skips the count-up in phase 4, since CurrentPercentage already equals the
      // target.
      CurrentPercentage = 1000;

    }

    switch (CurrentChallenge)
    {
      // contre la montre
      case 1:
        if (WeGot100)
        {
          WeFinishChallenge = true;
        }
        break;
      // nb tour max
      case 2:
        if (WeGot100)
        {
          WeFinishChallenge = true;
        }
        break;
      // couleur: le gagnant bonus a été calculé ailleurs
      case 3:
        break;
      // percentage
      case 4:
        // In the percentage kind, burning less is better: 300 against a goal of 350 wins.
        if (p <= TheMinimumGoal)
        {
          WeFinishChallenge = true;
        }
        break;
    }
  }

  //--------

  private static void AfficheNumberFoisAllumette(float x, float y, int nb, int type)
  {
    

      // Draws the number, a multiply sign 64 pixels to the right, then a colored sprite another
      // 100 pixels on. Type 1 to 4 pick the rose, bleue, verte and orange sprites; any other value
      // keeps the rouge sprite.
      GameGameScript.AfficheNumber(new Vector3(x, y, 1), new Vector3(1, 1, 1), nb, 1);

      GameGameScript.SpriteOverlay.Insert2DSprite32(new Vector3(x + 64, y-30, 1), new Vector3(0.8f, 0.8f, 1), (int)EnumSprite.SPR.SPR_fois);


    int sprite = (int)EnumSprite.SPR.SPR_allumette_rouge;

    if (type==1)
    {
      sprite = (int)EnumSprite.SPR.SPR_allumette_rose;
    }
    if (type == 2)
    {
      sprite = (int)EnumSprite.SPR.SPR_allumette_bleue;
    }
    if (type == 3)
    {
      sprite = (int)EnumSprite.SPR.SPR_allumette_verte;
    }
    if (type == 4)
    {
      sprite = (int)EnumSprite.SPR.SPR_allumette_orange;
    }

    GameGameScript.SpriteOverlay.Insert2DSprite32Center(new Vector3((x + 64)+100, y-30, 1), sprite);

  }

  private static float StickManScale = 0.3f;
  private static float StickManDelay = 0.0f;
  private static int CurrentStickMan = 0;
  private static float BigPersoX = 0.0f;

  private static void AnimateStickMan()
  {
      // Advances 6 units per real second, wrapping at 360 to keep the value small. The scale
      // swings between 0.275 and 0.325.
      StickManDelay += GameController.DeltaTimeFloatReal * 6.0f;
      if (StickManDelay >= 360.0f)
      {
          StickManDelay -= 360.0f;
      }

      float r=Mathf.Sin(StickManDelay);
      StickManScale = 0.3f + (r*0.025f);
  }

  private static byte ColorAllumette = 0;
  /// <summary>
  /// Draws the frame's overlay: the dimmed top strip, the kind's counters, the small figure, the
  /// result band, and the color target hint. Run calls it last so it sits above the field.
  /// </summary>
  private static void AfficheOverlay(int nbloop)
  {

    float ad = 130.0f * ResultAjoutY;


    // semi transparent de fond pour les resultat?
    SpriteOverlay.SetRenderingParametersIndex(2);

    // Black at 0.6 alpha at the top, fading to clear at y 160, behind the counters.
    Spos[0] = new Vector3(-2, (-2), 1);
    Spos[1] = new Vector3(802, (-2), 1);
    Spos[2] = new Vector3(-2, 160, 1);
    Spos[3] = new Vector3(802, 160, 1);

    Scol[0] = new Vector4(0, 0, 0, 0.6f);
    Scol[1] = new Vector4(0, 0, 0, 0.6f);
    Scol[2] = new Vector4(0, 0, 0, 0);
    Scol[3] = new Vector4(0, 0, 0, 0);

    SpriteOverlay.Insert2DBox(Spos, Scol);

    float bandAlpha;
    // The red band grows more opaque toward the centre at x 400 from clear edges at 250 and 550.
    // It ends up visible only in phase 4, at half alpha times MainResultAlphaControl.
    if (GamePhase >= 3 && GamePhase < 6 && CurrentChallenge != 3)
    {
      AlphaBand += GameController.DeltaTimeFloat;

      if (AlphaBand >= 1.0f)
      {
        AlphaBand -= 1.0f;
      }

      bandAlpha = AlphaBand;
      if (bandAlpha > 0.5f)
      {
        bandAlpha = (1.0f - bandAlpha);
      }
      bandAlpha = bandAlpha * 2.0f;
      bandAlpha = 0.0f;
      if (GamePhase == 4)
      {
        bandAlpha = 0.5f;
      }


      Spos[0] = new Vector3(250, 62 + ad, 1);
      Spos[1] = new Vector3(400, 62 + ad, 1);
      Spos[2] = new Vector3(250, 130 + ad, 1);
      Spos[3] = new Vector3(400, 130 + ad, 1);

      Scol[0] = new Vector4(1, 0, 0, 0);
      Scol[1] = new Vector4(1, 0, 0, (bandAlpha * MainResultAlphaControl));
      Scol[2] = new Vector4(1, 0, 0, 0);
      Scol[3] = new Vector4(1, 0, 0, (bandAlpha * MainResultAlphaControl));

      SpriteOverlay.Insert2DBox(Spos, Scol);

      Spos[0] = new Vector3(550, 62 + ad, 1);
      Spos[1] = new Vector3(400, 62 + ad, 1);
      Spos[2] = new Vector3(550, 130 + ad, 1);
      Spos[3] = new Vector3(400, 130 + ad, 1);

      Scol[0] = new Vector4(1, 0, 0, 0);
      Scol[1] = new Vector4(1, 0, 0, (bandAlpha * MainResultAlphaControl));
      Scol[2] = new Vector4(1, 0, 0, 0);
      Scol[3] = new Vector4(1, 0, 0, (bandAlpha * MainResultAlphaControl));

      SpriteOverlay.Insert2DBox(Spos, Scol);

    }

    SpriteOverlay.SetRenderingParametersIndex(0);

    int totalseconde, totalmin, secondes;
    Color32 col;

    switch (CurrentChallenge)
    {
      // contre la montre
      case 1:

        SpriteOverlay.Insert2DSprite32CenterScale(new Vector3(680, 40, 1), ScaleSPRTIME.x, ScaleSPRTIME.y, (int)EnumSprite.SPR.SPR_challenge_time);
        // Splits the clock into two digits for minutes and two for seconds: 125.7 seconds shows as
        // 02:05. The digits turn red under 20 seconds.
        totalseconde = (int)TheTime;
        totalmin = totalseconde / 60;
        totalseconde -= (totalmin * 60);
        secondes = totalseconde;

        col = new Color32(0, 255, 0, 255);
        if (TheTime < 20.0f)
        {
          col = new Color32(255, 0, 0, 255);
        }
        GameScript.SpriteOverlay.Insert2DSprite32(new Vector3(610, 120, 1), new Vector3(0.8f, 0.8f, 1), col, (int)EnumSprite.SPR.SPR_font_score + totalmin / 10);
        GameScript.SpriteOverlay.Insert2DSprite32(new Vector3(650, 120, 1), new Vector3(0.8f, 0.8f, 1), col, (int)EnumSprite.SPR.SPR_font_score + totalmin % 10);
        GameScript.SpriteOverlay.Insert2DSprite32(new Vector3(710, 120, 1), new Vector3(0.8f, 0.8f, 1), col, (int)EnumSprite.SPR.SPR_font_score + secondes / 10);
        GameScript.SpriteOverlay.Insert2DSprite32(new Vector3(750, 120, 1), new Vector3(0.8f, 0.8f, 1), col, (int)EnumSprite.SPR.SPR_font_score + secondes % 10);

        // The colon is on for 16 frames out of every 32, and it stays on while the clock is not
        // running.
        if ((GameController.VblCounter_Display & 31)>15 || ChannelTime<0)
        {
          CollectFreeScript.drawpoint(680, 90, col);
          CollectFreeScript.drawpoint(680, 110, col);
        }

        break;
    }


    Color32 pyrocol;
    pyrocol = new Color32(255, 255, 255, (byte)(255.0f * MainResultAlphaControl));
    // The sprite offset is the low 6 bits of CurrentStickMan. The width is corrected by the ratio
    // of the projection aspect to the original screen ratio.
    SpriteOverlay.Insert2DSprite32CenterScaleColor(new Vector3(120, 70, 1), SpriteRenderer.PROJECTION_SCREEN_ASPECT_RATIO / GameController.OriginalScreenRatio *StickManScale,StickManScale, pyrocol, (int)EnumSprite.SPR.SPR_challenge_stickman1 + (CurrentStickMan & 0x3F));
	
    // Values of 64 or more count down by 64 per drawn frame and then reset to 0. Run sets 0xF00 +
    // 0x41 = 3905 after the laugh, whose low bits give offset 1; it falls 3905, 3841, down to 65,
    // then 1, which is reset to 0. Offset 1 therefore shows for about 61 frames.
    if (CurrentStickMan >= 64)
    {
        CurrentStickMan -= 64;
        if (CurrentStickMan < 0x40)
        {
            CurrentStickMan = 0;
        }
    }

    if (CurrentChallenge == 2 || CurrentChallenge == 4)
    {
      SpriteOverlay.Insert2DSprite32CenterScale(new Vector3(680, 40, 1), ScaleSPRTURN.x, ScaleSPRTURN.y, (int)EnumSprite.SPR.SPR_challenge_turn);
      GameGameScript.AfficheNumberColor(new Vector3(680, 120, 1), new Vector3(0.9f, 0.9f, 1), TheTurn, 0, new Color32(0, 255, 0, 255));

    }

    if (CurrentChallenge == 4)
    {
      SpriteOverlay.Insert2DSprite32CenterScale(new Vector3(200, 1150 + 20, 1), ScaleSPRMINIMUM.x, ScaleSPRMINIMUM.y, (int)EnumSprite.SPR.SPR_minimum_goal);
      GameGameScript.AffichePercentage(168, 1220 + 20, 0.8f, TheMinimumGoal, true);
    }

   // on attend
   if  (nbloop>2 && (GameController.VblCounter_Display & 15)>=8)
   {
       SpriteOverlay.Insert2DSprite32CenterScale(new Vector3(680, 150+20, 1), 0.5f, (int)EnumSprite.SPR.SPR_double_speed);
   }


   // Shows the counted-up percentage inside the band. The alpha follows MainResultAlphaControl so
   // the player can fade it out by touching the field.
   if (GamePhase >=4 && GamePhase <6 && CurrentChallenge != 3 ) // les résultats d'analyse
   {
        Color32 pyrocol2;
        pyrocol2 = new Color32(255, 255, 255, (byte)(255.0f * MainResultAlphaControl));

       SpriteOverlay.Insert2DSprite32(new Vector3(400, 60 + ad, 1), pyrocol2, (int)EnumSprite.SPR.SPR_GOAL);
       GameGameScript.AffichePercentage(300, 120 + ad, 1, CurrentPercentage,false, pyrocol2);
   }

    // couleur
    if (GamePhase >=6 || GamePhase==4)
    {
      
      // For the color kind, slides the hint toward y 60 and shows how many of which color remain.
      // The find-now prompt appears only while picking, in phase 6.
      if (CurrentChallenge == 3)
      {
          HelpPosY = Mathf.Lerp(HelpPosY, 60, GameController.DeltaTimeFloatReal*8.0f);

          if (GamePhase >= 6)
          {
              SpriteOverlay.Insert2DSprite32CenterScale(new Vector3(400, (HelpPosY) - 10, 1), 1.0f, (int)EnumSprite.SPR.SPR_challenge_now_find);
          }
        AfficheNumberFoisAllumette(300, HelpPosY+80, TotalToFind, ColorToFind);
      }
    }

    
  }

  

  /// <summary>
  /// Eases toward 0 while the field area is touched during results, and back toward 1 otherwise. It
  /// scales the alpha of the band, the percentage and both figures.
  /// </summary>
  private static float MainResultAlphaControl = 1.0f;


  /// <summary>
  /// Eased in Run: toward 8 while a round is being played, and toward 0.2 once it is won or over.
  /// </summary>
  public static float SkySpeedRotation = 0.0f;



  /// <summary>
  /// Set in Begin and set to null in End, so it is valid only between the two.
  /// </summary>
  public static SpriteRenderer SpriteOverlay = null;

  private static void StartTimer()
  {
    // The guard keeps only one ticking channel alive, since a second call would otherwise leak a
    // locked channel.
    if (ChannelTime < 0)
    {
      ChannelTime = GameController.PlayExtra2DLocked(GameController.GCO.SOUND_tictac, 1.0f, 1.0f, true);    
    }
  }

  private static void StopTimer()
  {
    if (ChannelTime >= 0)
    {
      GameController.Stop3DLocked(ChannelTime);
      ChannelTime = -1;
    }
  }

  // -------------------------------------------------

  public static int Run(float DeltaTime, ref Vector3 TheCamPos, ref Quaternion TheCamRot)
  {
    // The clock, the delays and the help timer use real frame time; camera easing uses the
    // DeltaTime passed in.
    float RealDeltaTime = GameController.DeltaTimeFloatReal;

    // While paused nothing runs. Rebond is set so the press that closes the pause does not act in
    // the game.
    if (PauseScript.PauseStatus > 0)  // en cas de pause, rien à faire mais pas d'input, donc on coupe aussi
    {
      Rebond = true;
      return 0;
    }

    if (PauseScript.QuitToTitle)  // cas retour titre
    {
      PauseScript.QuitToTitle = false;
      return 3;
    }

    // The default is 2; phase 3 raises it to 4 while a finger is down, and both manageFeu and the
    // overlay receive it.
    GameGameScript.NbLoopGame = 2;

    // update chrono
    if (ChannelTime >= 0)
    {
      // The clock runs only while the ticking sound plays. Reaching zero ends the round only in
      // the clock kind.
      TheTime -= RealDeltaTime;
      if (TheTime < 0)
      {
        TheTime = 0;

        if (CurrentChallenge == 1)
        {
          ChallengeIsOver = true;
        }
      }     
    }

    if (DelayRire > 0.0f)
    {
      DelayRire -= RealDeltaTime;
      if (DelayRire <= 0.0f)
      {
		  GameController.PlayExtra2D(GameController.GCO.SOUND_rire, 0.5f, 1.0f);
		  // Shows figure offset 1 for about a second; AfficheOverlay then counts it back to 0.
		  CurrentStickMan = 0xF00 + 0x41;
      }
    }

    if ( ChallengeIsOver || WeFinishChallenge )
    {
      SkySpeedRotation = Mathf.Lerp(SkySpeedRotation, 0.2f, RealDeltaTime * 0.2f);
    }
    else
    {
      if (GamePhase > 0)
      {
       
        SkySpeedRotation = Mathf.Lerp(SkySpeedRotation, 8.1f, RealDeltaTime * 2.0f);
        if (SkySpeedRotation > 8.0f)
        {
          SkySpeedRotation = 8.0f;
        }
      }
    }
    
    switch(GamePhase)
    {

      // Intro: the camera sways around the orbit centre while the help band counts down.
      case 0:
        CamRotateAngle+=DeltaTime*2.0f*RotateDirection;
        if (CamRotateAngle>190.0f)
        {
          RotateDirection = Mathf.Lerp(RotateDirection,-1.0f,DeltaTime);
        }
        if (CamRotateAngle<170.0f)
        {
          RotateDirection = Mathf.Lerp(RotateDirection, 1.0f, DeltaTime);
        }

        // The orbit point lies 5 units from the centre in the direction of CamRotateAngle, and the
        // camera eases toward it each frame.
        MoveToVector = TheCamMaxZoomPos + (Quaternion.Euler(0.0f, CamRotateAngle, 0.0f) * new Vector3(0.0f, 0.0f, 5.0f));

        TheCamPos = Vector3.Lerp(TheCamPos, MoveToVector, DeltaTime);

        // on fait un lookat devant
        TheCamRot = Quaternion.LookRotation(LookAtVector - TheCamPos, Vector3.up);

        // on monte les icones d'aide
        if (CounterHelp >= 0)
        {
          // The target is 205 so the ease actually crosses 200 and snaps there; only then does the
          // countdown start. From 7, the steps run down to -1, so the band stays about 8 seconds
          // after it arrives.
          HelpPosY = Mathf.Lerp(HelpPosY, 200+5, RealDeltaTime * 6.0f);
          if (HelpPosY >= 200.0f)
          {
            HelpPosY = 200.0f;
            DelayHelp += RealDeltaTime;

            if (DelayHelp >= 1.0f)
            {
              DelayHelp -= 1.0f;
              CounterHelp--;
              if (CounterHelp >= 0.0f)
              {
                GameController.PlayExtra2D(GameController.GCO.SOUND_bloop, 0.5f, 0.5f);
              }
            }
          }

          if (CounterHelp >= 0)
          {
            AfficheHelp(HelpPosY);
          }
        }

        // Leaves the intro only after the countdown and while nothing is placed on the field.
        if (PlayFieldScript.TotalPlaced==0 && CounterHelp<0)
        {
          Rebond = true;

          if (CurrentChallenge == 3)   // on saute l'etape allumette pour le défi couleur
          {
            // The color kind jumps to the outline spin and picks its spin direction at random.
            GamePhase = 5;
            CurrentOutlineAllumette = 0;
            CurrentOutlineDelay = 0.0f;

            if (UnityEngine.Random.value > 0.5f)
            {
              RotateDirection = 1.0f;
            }
            else
            {
              RotateDirection = -1.0f;
            }
          }
          else
          {
            GamePhase = 1;
          }

          if (GAME_handle_button_scratchme >= 0)
          {
            IconManagerScript.SetActif(GAME_handle_button_scratchme, true);
          }
          GameController.PlayMusic(GameController.MUSIC.MUSIC_challenge, false);

          if (CurrentChallenge == 1)
          {            
            // Only the clock kind starts ticking; TheTime then falls from this frame on.
            StartTimer();
          }


        }
        break;

      // The player flips objects by touch until they press the fire button or the clock runs out.
      case 1:

                AnimateStickMan();
        
        CamRotateAngle += DeltaTime * 2.0f * RotateDirection;
        if (CamRotateAngle > 190.0f)
        {
          RotateDirection = Mathf.Lerp(RotateDirection, -1.0f, DeltaTime);
        }
        if (CamRotateAngle < 170.0f)
        {
          RotateDirection = Mathf.Lerp(RotateDirection, 1.0f, DeltaTime);
        }

        MoveToVector = TheCamMaxZoomPos + (Quaternion.Euler(0.0f, CamRotateAngle, 0.0f) * new Vector3(0.0f, 0.0f, 5.0f));

        TheCamPos = Vector3.Lerp(TheCamPos, MoveToVector, DeltaTime);

        // on fait un lookat devant
        TheCamRot = Quaternion.LookRotation(LookAtVector - TheCamPos, Vector3.up);

        // The button is active only while no flip is animating; BusyFlippingCpt counts down at the
        // end of this case.
        IconManagerScript.SetActif(GAME_handle_button_scratchme, GameGameScript.BusyFlippingCpt<=0);

        GameController.MainLight.light.intensity = Mathf.Lerp(GameController.MainLight.light.intensity, 0.5f, DeltaTime * 3.0f);

        if (IconManagerScript.GetPushed(GAME_handle_button_scratchme))
        {
          if (GameGameScript.BusyFlippingCpt > 0)
          {
            // A press made while a flip is still animating is discarded rather than kept for
            // later.
            IconManagerScript.ResetPushed(GAME_handle_button_scratchme);
          }
          else
          {
            Rebond = true;
            GamePhase = 2;

            IconManagerScript.RemoveIcon(GAME_handle_button_scratchme);
            GAME_handle_button_scratchme = -1;

            GameScript.InsertAllumetteStarter(true);
            GameGameScript.AllumetteStarterStartedFire = false;
            GameGameScript.AllumetteStarterBusy = true;
          }
        }
        else
        {

          if (TheJoyScript.TotalTouchFinger > 0)
          {
            if (Rebond == false)
            {
              int xpp = TheJoyScript.ListTouchFinger[0].x;
              int ypp = TheJoyScript.ListTouchFinger[0].y;

              Rebond = true;

              PlayFieldScript.FlipAllumette(xpp, ypp);
              // The arrangement is saved after every flip, so a retry rebuilds it exactly.
              PlayFieldScript.KeepLastConfigurationChallenge();
            }
          }
          else
          {
            Rebond = false;
          }

          if (ChallengeIsOver)
          {
            IconManagerScript.RemoveIcon(GAME_handle_button_scratchme);
            GAME_handle_button_scratchme = -1;

            Rebond = true;
            
            // A clock timeout here goes straight to the results without a fire, and with the clock
            // stopped.
            GamePhase = 4;
            SubResultPhase = 0;


            GameController.PlayExtra2D(GameController.GCO.SOUND_gong, 1.0f, 1.0f);



            StopTimer();



            GetBonusLevel();

            counterchannel = -1;

            PauseScript.CanPause = false;
            PauseScript.BackHasBeenPressed = false;
            PauseScript.BackRebond = true;

            GameController.SetHalfMusicVolume();
          }
        }

        if (GameGameScript.BusyFlippingCpt > 0)
        {
          GameGameScript.BusyFlippingCpt -= 1;
        }

        break;

      // Waits for a touch that the starter accepts; the orbit is tighter, at 2.5 units.
      case 2:      // allumer une allumette


                      AnimateStickMan();
                      
        CamRotateAngle += DeltaTime * 2.0f * RotateDirection;
        if (CamRotateAngle > 190.0f)
        {
          RotateDirection = Mathf.Lerp(RotateDirection, -1.0f, DeltaTime);
        }
        if (CamRotateAngle < 170.0f)
        {
          RotateDirection = Mathf.Lerp(RotateDirection, 1.0f, DeltaTime);
        }

        MoveToVector = TheCamMaxZoomPos + (Quaternion.Euler(0.0f, CamRotateAngle, 0.0f) * new Vector3(0.0f, 0.0f, 2.5f));

        TheCamPos = Vector3.Lerp(TheCamPos, MoveToVector, DeltaTime);

        // on fait un lookat devant
        TheCamRot = Quaternion.LookRotation(LookAtVector - TheCamPos, Vector3.up);

        if (GameGameScript.AllumetteStarterStartedFire)
        {
          GamePhase = 3;
          PlayFieldScript.TimeOut = 1.5f;
          PlayFieldScript.TimeOutBooster = 0.0f;

          CurrentPercentage = 0;

          AlphaBand = 0.0f;
          ResultAjoutY = 0.0f;

          Rebond = true;

          // Once a fire has started, later Begins skip the intro camera search and intro sound.
          NumeroTentative++;
        }
        else
        {
          if (TheJoyScript.TotalTouchFinger > 0)
          {
            if (Rebond == false)
            {
              int xpp = TheJoyScript.ListTouchFinger[0].x;
              int ypp = TheJoyScript.ListTouchFinger[0].y;

              Rebond = true;

              // Connections are rebuilt before every start attempt. Busy is set only if
              // StartTheFire accepts the touch point.
              PlayFieldScript.BuildAllConnection();

              if (GameGameScript.AllumetteStarterBusy == false)
              {
                AllumetteStarterScript TheStarter = GameController.DynamicObject[GameScript.IndexDynamicAllumetteStarter].GetComponentInChildren<AllumetteStarterScript>();
                if (TheStarter.StartTheFire(xpp, ypp) == true)
                {
                  GameGameScript.AllumetteStarterBusy = true;
                }
              }
            }
          }
          else
          {
            Rebond = false;
          }
        }

        break; 


      // Watches the fire burn, with the camera swaying twice as fast as in the earlier phases.
      case 3:

                        AnimateStickMan();
        
        CamRotateAngle += DeltaTime * 4.0f * RotateDirection;
        if (CamRotateAngle > 190.0f)
        {
          RotateDirection = Mathf.Lerp(RotateDirection, -1.0f, DeltaTime);
        }
        if (CamRotateAngle < 170.0f)
        {
          RotateDirection = Mathf.Lerp(RotateDirection, 1.0f, DeltaTime);
        }

        MoveToVector = TheCamMaxZoomPos + (Quaternion.Euler(0.0f, CamRotateAngle, 0.0f) * new Vector3(0.0f, 0.0f, 5.0f));

        TheCamPos = Vector3.Lerp(TheCamPos, MoveToVector, DeltaTime);

        // on fait un lookat devant
        TheCamRot = Quaternion.LookRotation(LookAtVector - TheCamPos, Vector3.up);



        if (TheJoyScript.TotalTouchFinger > 0)
        {
          GameGameScript.NbLoopGame = 4;
        }

        // The burn ends when PlayFieldScript's timeout runs out, or when the clock kind's time is
        // up.
        if (PlayFieldScript.TimeOut <= 0.0f || ChallengeIsOver)
        {
          Rebond = true;

          GamePhase = 4;
          SubResultPhase = 0;
          GameController.PlayExtra2D(GameController.GCO.SOUND_gong, 1.0f, 1.0f);


          GetBonusLevel();

          counterchannel = -1;


          PlayFieldScript.KillAllFlame(false);



          PauseScript.CanPause = false;
          PauseScript.BackHasBeenPressed = false;
          PauseScript.BackRebond = true;

          GameController.SetHalfMusicVolume();
        }
        break;

      // Slides in the result, counts the percentage up, then offers continue or retry.
      case 4:   // affichage du resultat

	   	
		StickManScale = 0.3f;
		
        CamRotateAngle += DeltaTime * 4.0f * RotateDirection;
        if (CamRotateAngle > 190.0f)
        {
          RotateDirection = Mathf.Lerp(RotateDirection, -1.0f, DeltaTime);
        }
        if (CamRotateAngle < 170.0f)
        {
          RotateDirection = Mathf.Lerp(RotateDirection, 1.0f, DeltaTime);
        }

        MoveToVector = TheCamMaxZoomPos + (Quaternion.Euler(0.0f, CamRotateAngle, 0.0f) * new Vector3(0.0f, 0.0f, 5.0f));

        TheCamPos = Vector3.Lerp(TheCamPos, MoveToVector, DeltaTime);



        // on fait un lookat devant
        TheCamRot = Quaternion.Lerp(TheCamRot, Quaternion.LookRotation(LookAtVector - TheCamPos, Vector3.up), RealDeltaTime);    //lentement

        ResultAjoutY = Mathf.Lerp(ResultAjoutY, 1.0f, DeltaTime*6.0f);

        if (ResultAjoutY >= 0.98f)
        {
          switch (SubResultPhase)
          {
            case 0:

              // The count-up advances on every other display frame only.
              if ((GameController.VblCounter_Display & 1) == 0)
              {


                if (counterchannel < 0 && WeGot100 == false)
                {
                  counterchannel = GameController.PlayExtra2DLocked(GameController.GCO.SOUND_slotpay, 0.2f, 1.0f, true);
                }

                int p = (PlayFieldScript.NbSegmentBurned * 1000) / PlayFieldScript.TotalGameSegment;

                // Each step covers an eighth of the remaining gap, but at least 8, capped so it
                // lands exactly on p. For example, going to 925 from 0 the steps are 115, 101, and
                // so on, until the last step covers what is left. A full burn jumps straight
                // there.
                int j = (p - CurrentPercentage) >> 3;
                if (j < 8)
                {
                  j = 8;
                }

                if ((CurrentPercentage + j) > p || WeGot100)
                {
                  j = (p - CurrentPercentage);
                }

                CurrentPercentage += j;

                
                if (CurrentPercentage == p)
                {
                  if (counterchannel >= 0)
                  {
                    GameController.Stop3DLocked(counterchannel);
                  }
                  counterchannel = -1;

					// TheTurn is lowered on each retry, so reaching a failed result while it is 1
					// means the last turn is gone. For example, 4 turns allow three retries, and
					// the fourth failure ends the challenge.
					if (CurrentChallenge == 2 || CurrentChallenge == 4)
					{
						if (TheTurn==1 && WeFinishChallenge==false)
						{
							TheTurn=0;
							ChallengeIsOver = true;
						}
                        
					}
					
                  // on ajoute la musique en fonction du résultat
                  if (WeFinishChallenge || ChallengeIsOver)
                  {
                    StopTimer();

                    if (WeFinishChallenge)
                    {
                      GameController.PlayExtra2D(GameController.GCO.SOUND_ok, 1.0f, 1.0f);
                      GameController.PlayMusic(GameController.MUSIC.MUSIC_jingleP, false);

                    }
                    else
                    {
                      GameController.PlayExtra2D(GameController.GCO.SOUND_bad, 1.0f, 1.0f);
                      GameController.PlayMusic(GameController.MUSIC.MUSIC_jingleN, false);
                    }
                  }
                  else
                  {
                    // A failed attempt with tries left plays only the bad sound and no jingle.
                    GameController.PlayExtra2D(GameController.GCO.SOUND_bad, 1.0f, 1.0f);

                  }

                  SubResultPhase = 1;
                }
              }
              break;

            // attente de choisir
            case 1:

              // The buttons are created once. A win or a loss offers continue; otherwise retry is
              // offered with a laugh after 0.5 seconds.
              if (GAME_handle_button_continue < 0 && GAME_handle_button_retry < 0)
              {
                PauseScript.CanPause = true;
                PauseScript.BackHasBeenPressed = false;
                PauseScript.BackRebond = true;

                if (WeFinishChallenge || ChallengeIsOver)
                {
					if (ChallengeIsOver)
					{
					  PauseScript.LooseBet = false;
					}
					
                  GAME_handle_button_continue = IconManagerScript.InsertIcon(new Vector3(650, 1200, 1), new Vector3(1, 1, 1), (int)EnumSprite.SPR.SPR_BUTTON_next_level, true, ref GameScript.SpriteOverlay,true);
                  BigPersoX = 1200;
                }
                else
                {
                  GAME_handle_button_retry = IconManagerScript.InsertIcon(new Vector3(650, 1200, 1), new Vector3(1, 1, 1), (int)EnumSprite.SPR.SPR_BUTTON_retry,true, ref GameScript.SpriteOverlay,true);
                  
                  DelayRire = 0.5f;
                  if (CurrentChallenge == 1)
                  {
                    // In the clock kind the clock keeps ticking while retry is shown, so sub-phase
                    // 2 watches for it to hit zero.
                    SubResultPhase = 2;
                  }
                }


              }
             

              // avancement des allumettes du challenge couleur
              if (CurrentChallenge == 3)
              {
                // After a lost color pick, each object is revealed at 0.25 second intervals once
                // the laugh has played, with the pitch rising 0.1 per object.
                if (ChallengeIsOver)
                {
                  if (DelayRire <= 0.0f)
                  {

                    CurrentOutlineDelay += RealDeltaTime;
                    if (CurrentOutlineDelay > 0.25f)
                    {
                      if (CurrentOutlineAllumette < NbAllumette)
                      {
                        CurrentOutlineDelay = 0.0f;
                        if (PlayFieldScript.RevealAllumette(CurrentOutlineAllumette++, ColorToFind))
                        {
                          GameController.PlayExtra2D(GameController.GCO.SOUND_bloop, 1.0f, 1.0f + CurrentOutlineAllumette * 0.1f);
                        }
                      }

                    }
                  }
                }
              }

              //on affiche le perso

              if (GAME_handle_button_continue >= 0)
              {

                // After a color win the index already equals NbAllumette from phase 5, so the big
                // figure comes in at once; after a loss it waits for the reveal. It slides from x
                // 1200 to 400.
                if (CurrentChallenge != 3 || CurrentOutlineAllumette == NbAllumette)
                {
                  BigPersoX = Mathf.Lerp(BigPersoX, 400.0f, RealDeltaTime * 8.0f);
				  
	              int sprite=(int)EnumSprite.SPR.SPR_challenge_stickman3;
				  
				  CurrentStickMan = 2;
				  
                  if (ChallengeIsOver)
                      {
                          sprite = (int)EnumSprite.SPR.SPR_challenge_stickman2;
						  CurrentStickMan=1;
                      }

				  Color32 pyrocol;
				  pyrocol = new Color32(255, 255, 255, (byte)(255.0f * MainResultAlphaControl));

				  SpriteOverlay.Insert2DSprite32CenterScaleColor(new Vector3(BigPersoX, 640, 1), SpriteRenderer.PROJECTION_SCREEN_ASPECT_RATIO / GameController.OriginalScreenRatio, 1.0f, pyrocol , sprite);
                
                }
              }


              // Touching above the button row fades the results out so the field shows through,
              // unless the match box manager is active.
              if (TheJoyScript.TouchZone(0, 0, 800, 1150) && BoiteAllumetteManagerScript.Active==false)
              {
                MainResultAlphaControl = Mathf.Lerp(MainResultAlphaControl, 0.0f, DeltaTime * 8.0f);
              }
              else
              {
                MainResultAlphaControl = Mathf.Lerp(MainResultAlphaControl, 1.0f, DeltaTime * 3.0f);
              }
              break;

            // When the clock runs out behind the retry button, the button is replaced: sub-phase 1
            // then sees no handle and inserts continue instead.
            case 2:
              if (ChallengeIsOver)
              {
                IconManagerScript.RemoveIcon(GAME_handle_button_retry);
                GAME_handle_button_retry = -1;

                StopTimer();
                GameController.PlayExtra2D(GameController.GCO.SOUND_bad, 1.0f, 1.0f);
                GameController.PlayMusic(GameController.MUSIC.MUSIC_jingleN, false);

                SubResultPhase = 1;
              }
              break;
          }
        }
        

        // Both returns skip the flame update and the overlay for this frame.
        if (GAME_handle_button_continue >= 0 && IconManagerScript.GetPushed(GAME_handle_button_continue))
        {
          Rebond = true;
          GameGameScript.Beep();

          GameController.StopMusicNow();
		  
          return 2;
        }
        if (GAME_handle_button_retry >= 0 && IconManagerScript.GetPushed(GAME_handle_button_retry))
        {
          Rebond = true;

          WeFinishChallenge = false;
          // Using a retry costs a turn in kinds 2 and 4.
          if (CurrentChallenge == 2 || CurrentChallenge == 4)
          {
            if (TheTurn > 0)
            {
              TheTurn--;
            }
          }

          GameGameScript.Beep();
          GameController.SetNormalMusicVolume();
          return 1;
        }
        break;


      // The color kind's intro: a fast full spin at 160 degrees per second while each object is
      // outlined every 0.15 seconds.
      case 5:       // intro affichage chooseline challenge
                               
                      AnimateStickMan();
        
        CamRotateAngle += DeltaTime * 160.0f * RotateDirection;

        if (CamRotateAngle >= 360.0f)
        {
          CamRotateAngle -= 360.0f;
        }
        if (CamRotateAngle < 0.0f)
        {
          CamRotateAngle += 360.0f;
        }

        MoveToVector = TheCamMaxZoomPos + (Quaternion.Euler(0.0f, CamRotateAngle, 0.0f) * new Vector3(0.0f, 0.0f, 5.0f));

        TheCamPos = Vector3.Lerp(TheCamPos, MoveToVector, DeltaTime*4.0f);

        // on fait un lookat devant
        TheCamRot = Quaternion.Lerp(TheCamRot, Quaternion.LookRotation(LookAtVector - TheCamPos, Vector3.up), RealDeltaTime*4.0f);    //lentement

        GameController.MainLight.light.intensity = Mathf.Lerp(GameController.MainLight.light.intensity, 0.5f, DeltaTime * 3.0f);

        CurrentOutlineDelay += RealDeltaTime;
        if (CurrentOutlineDelay > 0.15f)
        {
          if (CurrentOutlineAllumette < NbAllumette)
          {
            CurrentOutlineDelay = 0.0f;

            PlayFieldScript.OutlineAllumette(CurrentOutlineAllumette++, true);
            GameController.PlayExtra2D(GameController.GCO.SOUND_bloop, 1.0f, 1.0f+ CurrentOutlineAllumette*0.1f);

          }
        }

        // Moves on only when every object is outlined and the camera faces between 160 and 200
        // degrees, so picking starts from the usual front view.
        if (CurrentOutlineAllumette == NbAllumette)
        {
          if (CamRotateAngle >= 160.0f && CamRotateAngle <= 200.0f)
          {
            GamePhase = 6;
            HelpPosY = -200.0f;
          }
        }        
        break;


        // The player taps objects: a result of 1 is a correct pick, -1 a wrong one, and any other
        // result is ignored.
        case 6:

                          AnimateStickMan();
                          
          CamRotateAngle += DeltaTime * 4.0f * RotateDirection;
          if (CamRotateAngle > 200.0f)
          {
              RotateDirection = Mathf.Lerp(RotateDirection, -1.0f, DeltaTime);
          }
          if (CamRotateAngle < 160.0f)
          {
              RotateDirection = Mathf.Lerp(RotateDirection, 1.0f, DeltaTime);
          }

          MoveToVector = TheCamMaxZoomPos + (Quaternion.Euler(0.0f, CamRotateAngle, 0.0f) * new Vector3(0.0f, 0.0f, 5.0f));

          TheCamPos = Vector3.Lerp(TheCamPos, MoveToVector, DeltaTime);

          // on fait un lookat devant
          TheCamRot = Quaternion.Lerp(TheCamRot, Quaternion.LookRotation(LookAtVector - TheCamPos, Vector3.up), RealDeltaTime);    //lentement



          if (TheJoyScript.TotalTouchFinger > 0)
          {
              if (Rebond == false)
              {
                  int xpp = TheJoyScript.ListTouchFinger[0].x;
                  int ypp = TheJoyScript.ListTouchFinger[0].y;

                  Rebond = true;

                  int r = PlayFieldScript.ChooseAllumette(xpp, ypp, ColorToFind);

                  if (r == 1)
                  {
                      TotalToFind--;
                      GameController.PlayExtra2D(GameController.GCO.SOUND_ok, 1.0f, 1.0f);

                      if (TotalToFind == 0)
                      {
                          // On a win, phase 4 starts directly at sub-phase 1 with the band already
                          // in place, skipping the count-up.
                          GamePhase = 4;
                          SubResultPhase = 1;
                          ResultAjoutY = 1.0f;
                          GameController.PlayExtra2D(GameController.GCO.SOUND_ok, 1.0f, 1.0f);
                          GameController.PlayMusic(GameController.MUSIC.MUSIC_jingleP, false);
                          WeFinishChallenge = true;
                      }
                  }
                  if (r == -1)
                  {
                      GameController.PlayExtra2D(GameController.GCO.SOUND_bad, 1.0f, 1.0f);
                      GameController.PlayMusic(GameController.MUSIC.MUSIC_jingleN, false);

                      GamePhase = 4;
                      SubResultPhase = 1;
                      ResultAjoutY = 1.0f;
                      ChallengeIsOver = true;

                      DelayRire = 1.0f;
                      // On a loss, the reveal index restarts at 0 and waits until DelayRire has
                      // run out.
                      CurrentOutlineAllumette = 0;
                      CurrentOutlineDelay = 0.0f;

                  }
              }
          }
          else
          {
              Rebond = false;
          }

          break;
    }

     
    // Runs on every frame that reaches here, in every phase, before the overlay is drawn on top.
    PlayFieldScript.manageFeu(DeltaTime, GameGameScript.NbLoopGame);
    AfficheOverlay(GameGameScript.NbLoopGame);

    return 0;
  }
}
