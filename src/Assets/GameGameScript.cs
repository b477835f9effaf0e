/*
 * Runs one level of the allumette puzzle as a frame-driven state machine whose state lives
 * entirely in static fields. Begin loads the level design from packed binary data, charges the
 * stake, places the camera and creates the first icons. Run is then called every frame: it moves
 * GamePhase from the stake count-down through flipping, lighting, burning and the result screen,
 * or through tutorial phases 6 to 14, and returns one of the RETURNGAME codes. End stops the
 * effects, advances the level, retunes Par1 to Par5 and saves. Persistent progress sits in
 * GameController.DataOption and is shared with PlayFieldScript, AllumetteScript, IconManagerScript
 * and BoiteAllumetteManagerScript. The Affiche helpers queue 2D sprites into SpriteOverlay, which
 * Begin sets and End clears, so they may only run between those two calls.
 */
using UnityEngine;
using System;
using System.IO;

public static class GameGameScript
{
	/// <summary>
	/// Result codes of Run. Ordinary frames return RETURNGAME_OK; each other code is returned on
	/// the frame its button press or quit request is seen.
	/// </summary>
	private const int RETURNGAME_OK = 0;
	private const int RETURNGAME_RETRY = 1;
	private const int RETURNGAME_CONTINUE = 2;
	private const int RETURNGAME_QUIT = 3;
	private const int RETURNGAME_TUTORIAL_END = 4;
	private const int RETURNGAME_TUTORIAL_RETRY = 5;

	/// <summary>
	/// Icon handles returned by IconManagerScript.InsertIcon; -1 means the icon does not exist.
	/// Begin and End set all of them to -1, and Run removes and re-creates icons as phases change,
	/// so most uses check for &gt;= 0 first.
	/// </summary>
	private static int GAME_handle_button_store;
	private static int GAME_handle_button_hint;
	private static int GAME_handle_button_ventilo;
	private static int GAME_handle_button_scratchme;
	private static int GAME_handle_button_continue;
	private static int GAME_handle_button_share;
	private static int GAME_handle_button_retry;
	private static int GAME_handle_button_tuto_next;

	/// <summary>
	/// Burn result in tenths of a percent, 0 to 1000, because the burnt ratio is scaled by 1000 in
	/// Run and GetBonusLevel. Result sub-phase 0 counts it up toward the real value, and
	/// AffichePercentage draws it.
	/// </summary>
	public static int CurrentPercentage = 0;
	/// <summary>
	/// Blink timer for the top-percentage display. It is set to 255 when a new best is reached and
	/// decremented once per AfficheOverlay call. While (FlashTopScore &amp; 63) &gt; 32 the digits
	/// are hidden, which makes them flash until the timer reaches 0.
	/// </summary>
	private static int FlashTopScore = 0;

	/// <summary>
	/// While above zero, the scratch button stays inactive in phase 1 and a press on it is
	/// discarded. Phase 1 lowers it by one per frame, and the first hint mode waits for it to reach
	/// 0 before it finishes.
	/// </summary>
	public static int BusyFlippingCpt = 0;

	/// <summary>
	/// Camera jump target, read in phase 3 while CamJumpEnable is set and no fan is running. The
	/// camera eases toward this position, with z filtered by CheckSafeZoneZ. If
	/// CamJumpEnableLookTarget is set, it also turns to look at CamjumpTargetLookPosition with
	/// CamJumpTargetUpVector as up.
	/// </summary>
	public static Vector3 CamJumpTargetPosition = Vector3.zero;
	public static Vector3 CamjumpTargetLookPosition = Vector3.zero;
	public static Vector3 CamJumpTargetUpVector = Vector3.forward;
	/// <summary>
	/// Lowest allowed camera point, found in Begin by lowering the camera until the board leaves
	/// the safe zone. The camera eases back to it whenever no jump target is active.
	/// </summary>
	public static Vector3 TheCamMaxZoomPos = Vector3.zero;
	public static bool CamJumpEnable = false;
	public static bool CamJumpEnableLookTarget = false;
	public static bool CamAdjustFlag;
	/// <summary>
	/// Set to true by Begin and End and set to false the moment the fire starts in phase 2.
	/// </summary>
	public static bool TableAutoPosition = true;

	/// <summary>
	/// True from StartVentilo until VentiloScript.Phase returns to 0. While it is set, the store,
	/// hint and fan buttons are held off, and manageFeu runs only every fourth display frame at
	/// half speed.
	/// </summary>
	public static bool VentiloInProgress = false;
	/// <summary>
	/// Polled in phase 2: once it is true, the burn phase starts. This class only ever resets it to
	/// false, each time the starter is inserted.
	/// </summary>
	public static bool AllumetteStarterStartedFire = false;
	/// <summary>
	/// A tap in phase 2 or tutorial phase 10 calls StartTheFire only while this is false. A
	/// successful call sets it, and so does inserting the starter.
	/// </summary>
	public static bool AllumetteStarterBusy = false;
	
	/// <summary>
	/// Cycles from 0 to 1 once per second during phases 3 to 5.
	/// </summary>
	private static float AlphaBand = 0f;

	/// <summary>
	/// Slide factor of the result panel, eased from 0 toward 1 in phase 4. AfficheOverlay turns it
	/// into an offset of up to 100 overlay units, and the result sub-phases begin once it reaches
	/// 0.98.
	/// </summary>
	private static float ResultAjoutY = 0f;
	
	/// <summary>
	/// Slide-in timer for each of the five star slots. Slot q starts at 1 + 0.5q, counts down 3 per
	/// second and is drawn at x = 100 + 150q - 1000 * value, so it enters from the left and stops
	/// when the timer hits 0.
	/// </summary>
	private static float[] StarBase = new float[5];
	/// <summary>
	/// Drop timer for each earned star, counted down 4 per second. The star is drawn 1000 units
	/// further along y per unit of the value, so it moves into its slot as the value reaches 0. A
	/// value of -1000 marks a star that was not earned; it is neither drawn nor animated.
	/// </summary>
	private static float[] StarArrive = new float[5];
	/// <summary>
	/// Scale of each star: set to 1.5 when the star lands, then eased back to 1.
	/// </summary>
	private static float[] StarZoom = new float[5];
	/// <summary>
	/// Scale of the perfect banner. It starts at 2 and shrinks to 1 in result sub-phase 3, after
	/// which PerfectZoomCpt times a one-second hold.
	/// </summary>
	private static float PerfectZoom = 0f;
	private static float PerfectZoomCpt = 0f;
	/// <summary>
	/// Bet multiplier badge animation in result sub-phase 5. MultiplicateurZoom shrinks from 2 to 1
	/// in each round and is set to -1 to hide the badge. MultiplicateurCpt times the pause after
	/// each landing, and MultiplicateurCounted makes each round add its bonus copy only once.
	/// </summary>
	private static float MultiplicateurZoom = 0f;
	private static float MultiplicateurCpt = 0f;
	private static float MultiplicateurPitch = 0f;
	private static bool MultiplicateurCounted = false;
	
	/// <summary>
	/// Level result set by GetBonusLevel when the burn ends: a full burn on the first attempt,
	/// reaching the pass minimum, a full burn, and the earned star count from 1 to 5.
	/// </summary>
	private static bool WeHavePerfect = false;
	private static bool WeFinishLevel = false;
	private static bool WeGot100 = false;
	private static int WeHaveStar = 0;

	/// <summary>
	/// Scratch corner buffers for Insert2DBox, reused by every box this class draws. Corners are
	/// filled top-left, top-right, bottom-left, bottom-right in overlay units, and each corner gets
	/// its own colour, which is how the fading bands are built.
	/// </summary>
	private static Vector3[] Spos = new Vector3[4];
	private static Color[] Scol = new Color[4];
	
	/// <summary>
	/// Hold timer between result sub-phases. Each wait lasts until the timer exceeds 0.5 seconds,
	/// and it is reset at each switch.
	/// </summary>
	private static float StarBaseCpt = 0f;
	/// <summary>
	/// Slide factor of the bonus rows. It is set to 1 when the burn ends and driven to 0 by
	/// AfficheAllBonus; the rows are drawn 600 * value units away from their rest position.
	/// </summary>
	private static float BonusArriveCpt = 0f;
	
	/// <summary>
	/// Locked sound channel of the current counting loop, or -1 when there is none. The result
	/// screen starts the loop only when the value is -1 and stops it when counting ends.
	/// </summary>
	private static int counterchannel;

	/// <summary>
	/// Hint state: 0 is idle, 1 flips pieces automatically, 2 shows possible start points.
	/// HintPercentage counts hint steps and HintCpt spaces them 0.1 seconds apart.
	/// </summary>
	private static int HintMode = 0;
	private static int HintPercentage = 0;
	private static float HintCpt = 0f;

	/// <summary>
	/// Step of the result screen inside GamePhase 4. Step 0 counts up the percentage, 1 and 2
	/// animate the stars, 3 shows the perfect banner, 4 slides in the bonus rows and 5 pays them
	/// out.
	/// </summary>
	private static int SubResultPhase = 0;
	
	/// <summary>
	/// Touch debounce. A touch acts only while this is false and then sets it; it returns to false
	/// only on a frame with no touch in the same phase. Phase changes, pauses and the store also
	/// set it, so a finger still down does not act again in the next phase.
	/// </summary>
	private static bool Rebond = false;
	
	private static int[] TempoDigit = new int[8];

	/// <summary>
	/// Firework object activated after a perfect result; End deactivates it.
	/// </summary>
	private static GameObject FireWorkPerfect = null;

	/// <summary>
	/// Overlay that every draw helper writes into. Begin takes it from GameScript.SpriteOverlay and
	/// End sets it to null, so the helpers must not be called outside a level.
	/// </summary>
	public static SpriteRenderer SpriteOverlay = null;
	
	/// <summary>
	/// Main state of the level. 0 shows the stake count-down, 1 allows flipping and hints, 2 waits
	/// for the fire to be started, 3 burns and 4 shows the result. Tutorial steps 6 to 14 run in
	/// the order 6, 7, 8, 11, 9, 10, 12, 13, 14.
	/// </summary>
	private static int GamePhase = 0;

	/// <summary>
	/// Requests that act like a press on the hint or fan button the next time Run checks that
	/// button, provided the button exists and the store is closed. Both are cleared once used, and
	/// on Begin and End.
	/// </summary>
	public static bool AutoHintPlease = false;
	public static bool AutoVentiloPlease = false;
	
	/// <summary>
	/// Bonus captured when the burn ends. The DataOption counters are zeroed at that point, then
	/// refilled from these copies once per bet multiplier round in result sub-phase 5.
	/// </summary>
	private static int CopyBonusLevel = 0;
	private static int CopyBonusExtra = 0;
	private static int CopyBetMultiplicateur = 0;

	/// <summary>
	/// Stake count-down of phase 0. CopyStartPaidAllumette is the stock shown on screen; it is
	/// taken before Begin charges the stake and then moved toward MyTotalAllumette. The channel
	/// plays the looping sound, Delay is the time since the shown value last changed, and Delay2 is
	/// the time since Begin.
	/// </summary>
	private static int CopyStartPaidAllumette = 0;
	private static int CopyStartPaidAllumetteChannel = -1;
	private static float CopyStartPaidAllumetteDelay = 0f;
	private static float CopyStartPaidAllumetteDelay2 = 0f;

	/// <summary>
	/// Alpha multiplier of the whole result display. In result sub-phase 5 it fades toward 0 while
	/// the player touches the board area and back to 1 otherwise, so the burnt board can be
	/// inspected.
	/// </summary>
	private static float MainResultAlphaControl = 1f;
	
	/// <summary>
	/// Seconds left to show the stock panel and the score panel. AfficheOverlay counts them down
	/// with GameController.DeltaTimeFloat and shows each panel while its value is above zero.
	/// </summary>
	public static float AfficheMyStockCpt = 0f;
	public static float AfficheMyScoreCpt = 0f;
	
	/// <summary>
	/// Fade of the tutorial page overlays, raised by 4 per second up to 1.
	/// </summary>
	private static float AlphaTutorial = 0f;
	
	/// <summary>
	/// Tutorial run. GetLdata uses Ldata3, the level costs nothing, and phase 0 jumps to phase 6.
	/// End refunds any stake and clears this flag.
	/// </summary>
	public static bool TutorialMode = false;
	public static bool TutorialModeFinish = false;
	
	/// <summary>
	/// Tutorial hand sprite. TutoMainPos eases toward TutoMainDest; TutoMainText is the caption
	/// sprite drawn at TutoMainTextPos. TutoSound latches the arrival sound, and TutoAutoNext
	/// advances a step without the next button.
	/// </summary>
	private static float TutoMainRotation = 0f;
	private static Vector3 TutoMainPos = Vector3.zero;
	private static Vector3 TutoMainDest = Vector3.zero;
	private static int TutoMainText = 0;
	private static Vector3 TutoMainTextPos = Vector3.zero;
	private static bool TutoSound = false;
	private static bool TutoAutoNext = false;

	/// <summary>
	/// Number of fire simulation passes per frame handed to manageFeu. It is 2 normally, 1 in the
	/// tutorial, and 4 while a finger is down in phase 3 or tutorial phase 13. AfficheOverlay
	/// blinks a marker while it is above 2.
	/// </summary>
	public static int NbLoopGame = 2;
	
	/// <summary>
	/// Horizontal scale of the level and top labels, narrowed in Begin for some
	/// GameController.Language values.
	/// </summary>
	private static Vector3 ScaleSPRLEVEL = new Vector3(1f, 1f, 1f);
	private static Vector3 ScaleSPRTOP = new Vector3(1f, 1f, 1f);

	/// <summary>
	/// Round-robin position for GetColorNumber, kept across calls so payouts rotate through the
	/// colours.
	/// </summary>
	private static int CycleColorIndex = 0;

	/// <summary>
	/// Draws n as a tenths-of-percent value of up to four digits, using digit sprites that start at
	/// index 3. Leading zeros are skipped but the third digit is always drawn. A separator sprite
	/// follows that digit, the last digit is drawn at three quarters scale, and sprite 0 closes the
	/// number. Example n = 537: the digits are 0, 5, 3, 7; the 0 is skipped, 5 and 3 are drawn 40
	/// apart, then come the separator and a small 7.
	/// </summary>
	public static void AffichePercentage(float xs, float y, float scalev, int n, bool center)
	{
		int h = n;
		int[] a = new int[4];

		a[0] = h / 1000;
		h -= a[0] * 1000;
		a[1] = h / 100;
		h -= a[1] * 100;
		a[2] = h / 10;
		h -= a[2] * 10;
		a[3] = h;

		// Without centring, each missing leading digit moves the start 40 units right, so 75 and
		// 537 end in the same place. With centring, each digit beyond two moves the start 20 units
		// left.
		float x = xs;

		if (center == false)
		{
			if (n < 1000) x += 40f * scalev;
			if (n < 100) x += 40f * scalev;
		}
		else
		{
			if (n >= 100) x -= 20f * scalev;
			if (n >= 1000) x -= 20f * scalev;
		}

		Vector3 sca = new Vector3(scalev, scalev, 1f);
		
		// sw turns on at the first non-zero digit so the zeros after it are kept; q == 2 forces
		// the third digit even for values below 10.
		bool sw = false;
		for (int q = 0; q < 4; q++)
		{
			if ((a[q] > 0) || (sw == true) || (q == 2))
			{
				sw = true;
				// Only the last digit gets the smaller scale, and that scale stays for the closing
				// sprite drawn after the loop.
				if (q == 3) { sca.y = 0.75f * scalev; sca.x = 0.75f * scalev; }
				SpriteOverlay.Insert2DSprite32(new Vector3(x, y, 1f), sca, 3 + a[q]);
				// After the third digit the pen moves 30, draws the separator and moves 30 more,
				// in place of the usual 40 step.
				if (q == 2) { x += 30f * scalev; SpriteOverlay.Insert2DSprite32(new Vector3(x, y, 1f), sca, 1); x += 30f * scalev; } else x += 40f * scalev;
			}
		}
		// The closing sprite is pulled back 8 units so it sits close to the last digit.
		SpriteOverlay.Insert2DSprite32(new Vector3(x - 8f * scalev, y, 1f), sca, 0);
	}
	
	/// <summary>
	/// Same layout as the overload above, with every sprite tinted by col.
	/// </summary>
	public static void AffichePercentage(float xs, float y, float scalev, int n, bool center, Color32 col)
	{
		int h = n;
		int[] a = new int[4];

		a[0] = h / 1000;
		h -= a[0] * 1000;
		a[1] = h / 100;
		h -= a[1] * 100;
		a[2] = h / 10;
		h -= a[2] * 10;
		a[3] = h;

		float x = xs;

		if (center == false)
		{
			if (n < 1000) x += 40f * scalev;
			if (n < 100) x += 40f * scalev;
		}
		else
		{
			if (n >= 100) x -= 20f * scalev;
			if (n >= 1000) x -= 20f * scalev;
		}

		Vector3 sca = new Vector3(scalev, scalev, 1f);
		
		bool sw = false;
		for (int q = 0; q < 4; q++)
		{
			if ((a[q] > 0) || (sw == true) || (q == 2))
			{
				sw = true;
				if (q == 3) { sca.y = 0.75f * scalev; sca.x = 0.75f * scalev; }

				SpriteOverlay.Insert2DSprite32(new Vector3(x, y, 1f), sca, col, 3 + a[q]);
				if (q == 2) { x += 30f * scalev; SpriteOverlay.Insert2DSprite32(new Vector3(x, y, 1f), sca, col, 1); x += 30f * scalev; } else x += 40f * scalev;
			}
		}
		SpriteOverlay.Insert2DSprite32(new Vector3(x - 8f * scalev, y, 1f), sca, col, 0);
	}
	
	/// <summary>
	/// Draws a whole number from 0 to 999 with digit sprites starting at 90, spaced 45 apart,
	/// followed by sprite 101. The start moves 45 left per digit beyond the first. Example n = 42:
	/// the 4 is drawn at xs - 45, the 2 at xs, and sprite 101 at xs + 45 * scalev + 20.
	/// </summary>
	public static void AffichePercentage2(float xs, float y, float scalev, int n, bool center, Color32 col)
	{
		int h = n;
		int[] a = new int[3];

		a[0] = h / 100;
		h -= a[0] * 100;
		a[1] = h / 10;
		h -= a[1] * 10;
		a[2] = h;

		float x = xs;

		if (n >= 10) x -= 45f * scalev;
		if (n >= 100) x -= 45f * scalev;

		Vector3 sca = new Vector3(scalev, scalev, 1f);
		
		bool sw = false;
		for (int q = 0; q < 3; q++)
		{
			if ((a[q] > 0) || (sw == true) || (q == 2))
			{
				sw = true;

				GameGameScript.SpriteOverlay.Insert2DSprite32(new Vector3(x, y, 1f), sca, col, 90 + a[q]);
				x += 45f * scalev;
			}
		}
		GameGameScript.SpriteOverlay.Insert2DSprite32(new Vector3(x + 20f, y, 1f), sca, col, 91 + 10);
	}

	/// <summary>
	/// Draws a non-negative integer with digit sprites starting at 90, spaced 40 * scale.x apart.
	/// The loop finds the highest power of ten not above v and counts the digits. Justification 0
	/// centres the digits on pos.x; any other value ends the last digit at pos.x. Example v = 305,
	/// scale 1, centred: hundred becomes 100, total is 3 and the width is 80, so 3, 0 and 5 are
	/// drawn at x - 40, x and x + 40.
	/// </summary>
	public static void AfficheNumber(Vector3 pos, Vector3 scale, int v, int justification)
	{
		float totalstep = 0f;
		int hundred = 1;
		int total = 1;
		
		while (v >= hundred*10)
		{
			totalstep += 40f * scale.x;
			hundred *= 10;
			total++;
		}
		
		if (justification == 0) pos.x -= totalstep * 0.5f;
		else pos.x -= totalstep;
		
		// Digits are taken from the most significant one by dividing by the current power of ten;
		// v = 0 gives a single 0 digit.
		for (int i = 0; i < total; i++)
		{
			int val = v / hundred;
			v -= val * hundred;
			
			GameGameScript.SpriteOverlay.Insert2DSprite32(pos, scale, 90 + val);
			hundred /= 10;
			pos.x += 40f * scale.x;
		}
	}

	/// <summary>
	/// Same as AfficheNumber, with every digit tinted by col.
	/// </summary>
	public static void AfficheNumberColor(Vector3 pos, Vector3 scale, int v, int justification, Color32 col)
	{
		float totalstep = 0f;
		int hundred = 1;
		int total = 1;
		
		while (v >= hundred*10)
		{
			totalstep += 40f * scale.x;
			hundred *= 10;
			total++;
		}
		
		if (justification == 0) pos.x -= totalstep * 0.5f;
		else pos.x -= totalstep;
		
		for (int i = 0; i < total; i++)
		{
			int val = v / hundred;
			v -= val * hundred;
			
			GameGameScript.SpriteOverlay.Insert2DSprite32(pos, scale, col, 90 + val);
			hundred /= 10;
			pos.x += 40f * scale.x;
		}
	}

	/// <summary>
	/// Draws the level HUD for the current frame: the dark top band, the optional stock and score
	/// panels, the level and top labels, the bet badge before the result, the result percentage,
	/// the top percentage, hint progress and hint start markers. Run calls it after the phase logic
	/// whenever the store is closed, passing the current NbLoopGame as nbloop.
	/// </summary>
	private static void AfficheOverlay(int nbloop)
	{
		// Everything tied to the result panel moves by up to 100 units as ResultAjoutY goes to 1.
		float realy = 100f * ResultAjoutY;
		
		GameGameScript.SpriteOverlay.SetRenderingParametersIndex(2);
		// Top band slightly wider than the 800-unit screen: black at 60 percent alpha at the top
		// edge, fading to transparent at y = 160.
		Spos[0] = new Vector3(-2f, -2f, 1f);
		Spos[1] = new Vector3(800f + 2f, -2f, 1f);
		Spos[2] = new Vector3(-2f, 160f, 1f);
		Spos[3] = new Vector3(800f + 2f, 160f, 1f);
		Scol[0] = new Color(0f, 0f, 0f, 0.6f);             Scol[1] = new Color(0f, 0f, 0f, 0.6f);
		Scol[2] = new Color(0f, 0f, 0f, 0f);              Scol[3] = new Color(0f, 0f, 0f, 0f);
		GameGameScript.SpriteOverlay.Insert2DBox(Spos, Scol);

		// Stock panel, shown while AfficheMyStockCpt is positive; the timer counts down in seconds
		// and is clamped at 0.
		if (AfficheMyStockCpt > 0f)
		{
			float realy2 = 340f;

			GameGameScript.SpriteOverlay.SetRenderingParametersIndex(0);
			GameGameScript.SpriteOverlay.Insert2DSprite32CenterScale(new Vector3(180f, realy2 - 32f, 1f), 0.4f, 65);
			GameGameScript.SpriteOverlay.SetRenderingParametersIndex(5);
			GameGameScript.SpriteOverlay.Insert2DSprite32(new Vector3(180f + 100f, realy2 - 32f, 1f), 21);
			
			GameGameScript.SpriteOverlay.SetRenderingParametersIndex(0);
			AfficheNumberFoisAllumette(490f, realy2, MyTotalAllumette());
			
			AfficheMyStockCpt -= GameController.DeltaTimeFloat;
			if (AfficheMyStockCpt < 0f) AfficheMyStockCpt = 0f;
		}
		
		// Score panel, following the same timing rule as the stock panel.
		if (AfficheMyScoreCpt > 0f)
		{
			GameScript.SpriteOverlay.SetRenderingParametersIndex(0);
			GameScript.SpriteOverlay.Insert2DSprite32(new Vector3(400f, 450f, 1f), new Vector3(0.7f, 0.7f, 1f), new Color32(255, 255, 255, 255), 112);
			AfficheNumberColor(new Vector3(400f, 510f, 1f), new Vector3(0.8f, 0.8f, 1f), GameController.DataOption.Score, 0, new Color32(255, 255, 0, 255));

			AfficheMyScoreCpt -= GameController.DeltaTimeFloat;
			if (AfficheMyScoreCpt < 0f) AfficheMyScoreCpt = 0f;
		}

		// Red glow behind the result percentage during the burn and result phases. Two boxes meet
		// at x = 400; each is transparent at its outer edge (250 and 550) and has alpha vt at the
		// centre, scaled by MainResultAlphaControl and shifted with the result panel.
		if ((GamePhase >= 3) && (GamePhase < 6))
		{
			AlphaBand += GameController.DeltaTimeFloat; if (AlphaBand >= 1f) AlphaBand -= 1f;  
			float vt = AlphaBand;
			if (vt > 0.5f) vt = 1f - vt;
			vt *= 2f;

			vt = 0f; if (GamePhase == 4) vt = 0.5f;

			Spos[0] = new Vector3(250f, 62f + realy, 1f);
			Spos[1] = new Vector3(400f, 62f + realy, 1f);
			Spos[2] = new Vector3(250f, 128f + 2f + realy, 1f);
			Spos[3] = new Vector3(400f, 128f + 2f + realy, 1f);
			Scol[0] = new Color(1f, 0f, 0f, 0f);             Scol[1] = new Color(1f, 0f, 0f, vt * MainResultAlphaControl);
			Scol[2] = new Color(1f, 0f, 0f, 0f);              Scol[3] = new Color(1f, 0f, 0f, vt * MainResultAlphaControl);
			GameGameScript.SpriteOverlay.Insert2DBox(Spos, Scol);
			Spos[0] = new Vector3(550f, 62f + realy, 1f);
			Spos[1] = new Vector3(400f, 62f + realy, 1f);
			Spos[2] = new Vector3(550f, 128f + 2f + realy, 1f);
			Spos[3] = new Vector3(400f, 128f + 2f + realy, 1f);
			Scol[0] = new Color(1f, 0f, 0f, 0f);             Scol[1] = new Color(1f, 0f, 0f, vt * MainResultAlphaControl);
			Scol[2] = new Color(1f, 0f, 0f, 0f);              Scol[3] = new Color(1f, 0f, 0f, vt * MainResultAlphaControl);
			GameGameScript.SpriteOverlay.Insert2DBox(Spos, Scol);
		}

		// Level and top labels, using the per-language scales set by Begin.
		GameGameScript.SpriteOverlay.SetRenderingParametersIndex(0);
		GameGameScript.SpriteOverlay.Insert2DSprite32(new Vector3(120f, 60f, 1f), ScaleSPRLEVEL, 87);
		GameGameScript.SpriteOverlay.Insert2DSprite32(new Vector3(680f, 60f, 1f), ScaleSPRTOP, 89);

		// Marker shown for 8 of every 16 display frames while the fire runs more than two passes
		// per frame.
		if ((nbloop > 2) && ((GameController.VblCounter_Display & 15) >= 8))
		{
			GameGameScript.SpriteOverlay.Insert2DSprite32CenterScale(new Vector3(680f, 170f, 1f), 0.5f, 62);
		}

		// Before the result, a badge shows the current bet multiplier: sprite 56 plus the
		// multiplier for values 2 to 4, and sprite 57 for any other value. From phase 3 on, it
		// dims for 32 of every 64 display frames.
		if (GamePhase < 4)
		{
			Color32 col = new Color32(255, 255, 255, 255);
			Color32 col2 = new Color32(255, 255, 255, 200);
			
			if (((GameController.VblCounter_Display & 63) > 31) && (GamePhase > 2)) { col = new Color32(128, 128, 128, 255); col2 = new Color32(220, 220, 220, 200); }
			
			int sprno2 = 57;
			if (GameController.DataOption.BetMultiplicateur == 2) sprno2 = 58;
			if (GameController.DataOption.BetMultiplicateur == 3) sprno2 = 59;
			if (GameController.DataOption.BetMultiplicateur == 4) sprno2 = 60;
			
			GameGameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(new Vector3(270f, 40f, 1f), 0.5f, col, sprno2);
			GameGameScript.SpriteOverlay.SetRenderingParametersIndex(5);
			GameGameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(new Vector3(270f, 40f, 1f), 0.5f, col2, 61);
			GameGameScript.SpriteOverlay.SetRenderingParametersIndex(0);
		}
		
		// Level number, centred under the level label.
		AfficheNumber(new Vector3(120f, 112f, 1f), new Vector3(0.8f, 0.8f, 1f), GameController.DataOption.Level, 0);
		
		// Result percentage, drawn with the result alpha. Once the panel has slid more than 64
		// units and the burn was not complete, the minimum needed to pass is drawn above it.
		if ((GamePhase >= 4) && (GamePhase < 6))
		{
			Color32 col = new Color32(255, 255, 255, (byte)(255f * MainResultAlphaControl));
			GameGameScript.SpriteOverlay.Insert2DSprite32(new Vector3(400f, 60f + realy, 1f), col, 88);
			AffichePercentage(300, 120f + realy, 1f, CurrentPercentage, false, col);

			if ((realy > 64f) && (WeGot100 == false))
			{
				if (GameController.Language == 3) GameGameScript.SpriteOverlay.Insert2DSprite32CenterScale(new Vector3(400f, 20f, 1f), 0.5f, 110);
				else GameGameScript.SpriteOverlay.Insert2DSprite32CenterScale(new Vector3(400f, 24f, 1f), 0.5f, 110);
				AffichePercentage(370f, 80f - 1f, 0.7f, GameController.DataOption.LevelMinimumToPass, true);
			}
		}

		// Best percentage for this level, hidden during the off half of FlashTopScore's blink.
		if ((FlashTopScore & 63) <= 32)
		{
			AffichePercentage(660f, 120f - 8f, 0.8f, GameController.DataOption.TopPercentageLevel, true);
		}
		if (FlashTopScore > 0) FlashTopScore -= 1;
		
		// Progress of the first hint mode: HintPercentage out of 25 + TotalRecordObject steps, as
		// a whole percent capped at 100. Example: 15 records give 40 steps, so step 10 shows 25.
		if (HintMode == 1)
		{
			GameGameScript.SpriteOverlay.Insert2DSprite32Center(new Vector3(400f, 200f, 1f), 113);
			int vv = HintPercentage * 100 / (25 + PlayFieldScript.TotalRecordObject);
			if (vv > 100) vv = 100;
			AffichePercentage2(400f, 300f, 1f, vv, true, new Color32(0, 255, 0, 255));
		}
		
		// The second hint mode runs 25 counted steps, so step 5 shows 20.
		if (HintMode == 2)
		{
			GameGameScript.SpriteOverlay.Insert2DSprite32Center(new Vector3(400f, 200f, 1f), 113);
			int vv = HintPercentage * 100 / 25;
			if (vv > 100) vv = 100;
			AffichePercentage2(400f, 300f, 1f, vv, true, new Color32(0, 255, 0, 255));
		}

		// ALLUMETTE INDICATION-> AFFICHAGE
		if ((GameController.DataOption.HintPosDisplay > 0) && (GamePhase > 0) && (GamePhase < 3))
		{
			// Start-point markers left by the second hint mode, shown while flipping or lighting.
			// The x scale corrects for the ratio between the projection aspect ratio and
			// GameController.OriginalScreenRatio. While no hint runs, both axes pulse by up to
			// 15/48 over a 32-frame triangle wave.
			Vector3 sca = new Vector3(1f, 1f, 1f);
			Color32 col = new Color32(255, 255, 255, 144);
			float vs = SpriteRenderer.PROJECTION_SCREEN_ASPECT_RATIO;
			float vv = vs / GameController.OriginalScreenRatio;

			sca.x = vv;

			if (HintMode == 0)
			{
				float vz = (GameController.VblCounter_Display & 31);
				if (vz > 15) vz = 31 - vz;
				sca.x += vz / 48f;
				sca.y += vz / 48f;
			}

			for (int q = 0; q < GameController.DataOption.HintPosDisplay; q++)
			{
				GameGameScript.SpriteOverlay.Insert2DSprite32(GameController.DataOption.HintPosBrule[q], sca, col, 32);
			}
		}
	}
	
	/// <summary>
	/// Short sound helpers: each one plays a single sound from GameController.GCO at the origin
	/// through PlayExtra3D, with the same 0.5 and 1 arguments.
	/// </summary>
	public static void Beep()
	{
		GameController.PlayExtra3D(Vector3.zero, GameController.GCO.SOUND_button_click, 0.5f, 1f);
	}

	public static void BeepNo()
	{
		GameController.PlayExtra3D(Vector3.zero, GameController.GCO.SOUND_bad, 0.5f, 1f);
	}

	public static void BeepBloop()
	{
		GameController.PlayExtra3D(Vector3.zero, GameController.GCO.SOUND_bloop, 0.5f, 1f);
	}

	public static void Beep2()
	{
		GameController.PlayExtra3D(Vector3.zero, GameController.GCO.SOUND_start_flip, 0.5f, 1f);
	}

	public static void Beep3()
	{
		GameController.PlayExtra3D(Vector3.zero, GameController.GCO.SOUND_ok, 0.5f, 1f);
	}

	public static void BeepSelect()
	{
		GameController.PlayExtra3D(Vector3.zero, GameController.GCO.SOUND_select, 0.5f, 1f);
	}

	public static void BeepCoin()
	{
		GameController.PlayExtra3D(Vector3.zero, GameController.GCO.SOUND_piece, 0.5f, 1f);
	}

	public static void BeepSlot()
	{
		GameController.PlayExtra3D(Vector3.zero, GameController.GCO.SOUND_slotstop, 0.5f, 1f);
	}

	/// <summary>
	/// Selects the packed level data. The tutorial always uses Ldata3; otherwise Par5 from 0 to 5
	/// picks Ldata1 to Ldata6. Any other Par5 returns null, and callers pass the result straight to
	/// new MemoryStream, which throws ArgumentNullException for null, so Par5 must stay within 0 to
	/// 5.
	/// </summary>
	public static byte[] GetLdata()
	{
		if (TutorialMode == true) return GameController.GCO.Ldata3.bytes;
		
		switch(GameController.DataOption.Par5)
		{
			case 0:		return GameController.GCO.Ldata1.bytes;
			case 1:		return GameController.GCO.Ldata2.bytes;
			case 2:		return GameController.GCO.Ldata3.bytes;
			case 3:		return GameController.GCO.Ldata4.bytes;
			case 4:		return GameController.GCO.Ldata5.bytes;
			case 5:		return GameController.GCO.Ldata6.bytes;
		}
		
		return null;
	}

	/// <summary>
	/// Forces Par5 to 2 and advances Level, wrapping from 250 to 1, until the loaded level contains
	/// at least one object of type 4 or more. Each pass re-reads the data from the start, and when
	/// the loop ends PlayFieldScript.TheLevelDesign holds the chosen level. The data must contain
	/// such a level for the loop to end.
	/// </summary>
	public static void MoveNextLevel()
	{
		bool foundspecial = false;
		GameController.DataOption.Par5 = 2;
		while (foundspecial == false)
		{
			GameController.DataOption.Level++;
			if (GameController.DataOption.Level > 250) GameController.DataOption.Level = 1;
			
			MemoryStream strm = new MemoryStream(GetLdata());
			BinaryReader r = new BinaryReader(strm);

			int currentloop = GameController.DataOption.Level;

			// Level data layout: an Int32 level count followed by the level records in order.
			// LoadDesignBinary reads one record into PlayFieldScript.TheLevelDesign, so reading
			// currentloop records leaves the wanted level loaded. Level numbers past the count are
			// clamped to the last level.
			int totallevel = r.ReadInt32();
			if (currentloop > totallevel) currentloop = totallevel;

			for (int i = 0; i < currentloop; i++)
			{
				PlayFieldScript.LoadDesignBinary(ref r);
			}

			int local = 0;
			bool ok = false;
			bool ok2 = false;
			bool ok3 = false;
			bool ok4 = false;
			bool ok5 = false;
			// Objects of type below 4 add their type to the allumette value; any other type is a
			// special object. Every branch for a special ends the search, and the flag chain
			// mirrors the choice LoadLevelData makes when it inserts specials.
			for (int q = 0; q < PlayFieldScript.TheLevelDesign.TotalObject; q++)
			{
				int cc = PlayFieldScript.TheLevelDesign.LO[q].type;

				if (cc < 4)
				{
					local += cc;
				}
				else
				{
					int currentloopbis = currentloop & 7;
					
					if ((currentloopbis == 1) && (ok2 == false))
					{
						ok2 = true;
						foundspecial = true;
					}
					else if ((currentloopbis == 5) && (ok3 == false))
					{
						ok3 = true;
						foundspecial = true;
					}
					else if ((currentloopbis%2 == 1) && (ok == false))
					{
						ok = true;
						foundspecial = true;
					}
					else if ((ok4 == true) && (ok5 == false))  
					{
						ok5 = true;
						foundspecial = true;
					}
					else
					{
						ok4 = true;						
						foundspecial = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Sums the points of all 250 levels of one data set. Par5 is set to difficulty + 3 for the
	/// duration, so difficulty 0 to 2 selects Ldata4 to Ldata6, and it is restored at the end. Each
	/// level is found by re-reading the data from the start, so PlayFieldScript.TheLevelDesign is
	/// left holding the last level read.
	/// </summary>
	public static int CalculMaximumPoint(int difficulty)
	{
		int points = 0;
		int ck1 = 0;
		int ck2 = 0;
		int ck3 = 0;
		int ck4 = 0;
		int ck5 = 0;
		int maxx = 0;
		
		byte oldpar5 = GameController.DataOption.Par5;
		GameController.DataOption.Par5 = (byte)(difficulty + 3);

		for (int a = 0; a < 250; a++)
		{
			MemoryStream strm = new MemoryStream(GetLdata());
			BinaryReader r = new BinaryReader(strm);

			int currentloop = 1 + a;
			
			int totallevel = r.ReadInt32();
			// Level numbers beyond the stored count are clamped, so the last stored level is
			// counted again for each missing number.
			if (currentloop > totallevel) currentloop = totallevel;
			
			for (int i = 0; i < currentloop; i++)
			{
				PlayFieldScript.LoadDesignBinary(ref r);
			}

			int local = 0;
			bool ok = false;
			bool ok2 = false;
			bool ok3 = false;
			bool ok4 = false;
			bool ok5 = false;
			// Same special-object order as LoadLevelData: ok2 matches the InsertCoffre case, ok3
			// InsertRoueFortune, ok InsertRocket, ok4 InsertFerryWheel and ok5 InsertTrain. Only
			// ok, ok4 and ok5 earn points below.
			for (int q = 0; q < PlayFieldScript.TheLevelDesign.TotalObject; q++)
			{
				int cc = PlayFieldScript.TheLevelDesign.LO[q].type;

				if (cc < 4)
				{
					local += cc;
				}
				else
				{
					int currentloopbis = currentloop & 7;
					
					if ((currentloopbis == 1) && (ok2 == false))
					{
						ok2 = true;
						ck1++;
					}
					else if ((currentloopbis == 5) && (ok3 == false))
					{
						ok3 = true;
						ck2++;
					}
					else if ((currentloopbis%2 == 1) && (ok == false))
					{
						ok = true;
						ck3++;
					}
					else if ((ok4 == true) && (ok5 == false))  
					{
						ok5 = true;
						ck5++;
					}
					else
					{
						ok4 = true;						
						ck4++;
					}
				}
			}

			if ((local*3) > maxx) maxx = local * 3;
			
			// Per-level points: xx and yy are each a tenth of the allumette value (at least 1),
			// and the sum is multiplied by 5 * 4 and by 1 + level / 10. Example: level 25 with
			// value 30 gives (3 + 3 + 30) * 20 * 3 = 2160. A rocket adds 1600, a ferry wheel 1000
			// and a train 8000.
			int xx = (local * 10 / 100);
			if (xx < 1) xx = 1;
			
			int yy = (local * 10 / 100);
			if (yy < 1) yy = 1;
			
			int base1 = 5;
			int scoremult = 4;

			points += (xx + yy + local) * base1 * scoremult * (1 + currentloop / 10);
			if (ok == true) points += 400 * scoremult;
			if (ok4 == true) points += 250 * scoremult;
			if (ok5 == true) points += 2000 * scoremult;
		}

		GameController.DataOption.Par5 = oldpar5;

		return points;
	}
	
	/// <summary>
	/// Simulates a player working through the levels of the current data from level 1 with a stock
	/// of 20. Each affordable level subtracts its allumette value and adds back its reward. The
	/// walk stops at the first level whose value exceeds the stock, or after level 250. The final
	/// stock is added to totalallumette, p3 to totalachat, and the stopping level, if any, to
	/// totallevelstopped.
	/// </summary>
	public static void CalculAllumetteToPlay(ref int totalachat, ref int totalallumette, ref int totallevelstopped, int joueurcapacity)
	{
		// p1 is the simulated stock, p2 the level number, p3 the amount added to totalachat at the
		// end, and p4 the attempt number on the current level (1 for a first try).
		int stopped = -1;
		int p1 = 20;
		int p2 = 1;
		int p3 = 0;
		int p4 = 1;
		
		while((p2 <= 250) && (p1 >= 0) && (stopped < 0))
		{
			MemoryStream strm = new MemoryStream(GetLdata());
			BinaryReader r = new BinaryReader(strm);
			
			int totallevel = r.ReadInt32();
			
			// Reads p2 records from the start of the data, leaving level p2 in TheLevelDesign.
			for (int i = 0; i < p2; i++)
			{
				PlayFieldScript.LoadDesignBinary(ref r);
			}
			
			int local = 0;
			bool ok = false;
			bool ok2 = false;
			bool ok3 = false;
			bool ok4 = false;
			bool ok5 = false;
			for (int q = 0; q < PlayFieldScript.TheLevelDesign.TotalObject; q++)
			{
				int cc = PlayFieldScript.TheLevelDesign.LO[q].type;
				
				if (cc < 4)
				{
					local += cc;
				}
				else
				{
					int currentloopbis = p2 & 7;
					
					if ((currentloopbis == 1) && (ok2 == false))
					{
						ok2 = true;
					}
					else if ((currentloopbis == 5) && (ok3 == false))
					{
						ok3 = true;
					}
					else if ((currentloopbis%2 == 1) && (ok == false))
					{
						ok = true;
					}
					else if ((ok4 == true) && (ok5 == false))  
					{
						ok5 = true;
					}
					else
					{
						ok4 = true;						
					}
				}
			}
			
			// Reward once the level is paid, with rate at 1000. xx returns the whole value; xx2
			// and xx3 each return a tenth of it, at least 1, with xx3 paid only on a first try. On
			// a first try, xx4 and xx5 add 1 + level / 20, capped at 15, when the coffre or wheel
			// case applies. Example: level 1 worth 8 with a coffre and a stock of 20 ends at 20 -
			// 8 + 8 + 1 + 1 + 1 = 23.
			if (p1 >= local)
			{
				p1 -= local;
				
				int rate = 1020 - UnityEngine.Random.Range(0, (p2 * joueurcapacity)) / p4;
				rate = 1000;
				if (rate > 1000) rate = 1000;
				
				bool ok55 = false;
				if ((rate >= 1000) && (p4 == 1)) ok55 = true;
				
				int xx = (local * (rate) / (1000));
				int percent2 = 100;
				if (percent2 < 0) percent2 = 0;
				int xx2 = (local * (percent2) / (1000));
				if (xx2 < 1) xx2 = 1;
				
				int xx3 = (local * (100) / (1000));
				if (xx3 < 1) xx3 = 1;
				
				int xx4 = 0;
				int xx5 = 0;
				if (ok2 == true)
				{
					xx4 = 1 + p2 / 20;
					if (xx4 > 15) xx4 = 15;
				}
				if (ok3 == true)
				{
					xx5 = 1 + p2 / 20;
					if (xx5 > 15) xx5 = 15;
				}
				
				p1 += xx;
				if (p4 == 1) p1 += (xx4+xx5);
				if (rate >= 1000) p1 += xx2;
				if (ok55 == true) p1 += xx3;
				
				// The simulated player moves to the next level when rate reaches (2000 +
				// MaximumPercentage) / 3. Otherwise the same level is tried again with p4 raised,
				// which removes the first-try bonuses.
				if (rate >= (2000 + PlayFieldScript.TheLevelDesign.MaximumPercentage) / 3) 
				{
					p2++;
					p4 = 1;
				}
				else p4++;
			}
			else
			{
				// The first unaffordable level ends the walk through the loop condition.
				if (stopped < 0) stopped = p2; 
			}
		}
		
		if (stopped >= 0) totallevelstopped += stopped;
		totalachat += p3;
		totalallumette += p1;
	}

	/// <summary>
	/// Loads the level for DataOption.Level and places its pieces, or returns false if the stock
	/// cannot cover the level's value times the bet multiplier. Before loading, it refunds a stake
	/// that was charged but not burnt (WePaidForTheLevel &gt; 0) and clears all stakes, so a level
	/// left before the fire started returns its stake. When LevelLoaded is set, the saved rotations
	/// are restored instead of the level's hardest ones.
	/// </summary>
	public static bool LoadLevelData()
	{
		PlayFieldScript.Reset();
		
		bool ok = false;
		if (GameController.DataOption.WePaidForTheLevel > 0)
		{
			GameController.DataOption.TotalAllumetteRed += GameController.DataOption.MiseEnJeuAllumetteRed;
			GameController.DataOption.TotalAllumettePink += GameController.DataOption.MiseEnJeuAllumettePink;
			GameController.DataOption.TotalAllumetteBlue += GameController.DataOption.MiseEnJeuAllumetteBlue;
			GameController.DataOption.TotalAllumetteGreen += GameController.DataOption.MiseEnJeuAllumetteGreen;
			GameController.DataOption.TotalAllumetteOrange += GameController.DataOption.MiseEnJeuAllumetteOrange;
			BoiteAllumetteManagerScript.ClampAllumettes();
			GameController.DataOption.WePaidForTheLevel = 0;
		}
		
		GameController.DataOption.MiseEnJeuAllumetteRed = 0;
		GameController.DataOption.MiseEnJeuAllumettePink = 0;
		GameController.DataOption.MiseEnJeuAllumetteBlue = 0;
		GameController.DataOption.MiseEnJeuAllumetteGreen = 0;
		GameController.DataOption.MiseEnJeuAllumetteOrange = 0;

		// LevelLoaded is set to 1 after a successful load, and End clears it when the level is
		// passed or the tutorial ends. Re-entering an unfinished level therefore resumes its last
		// layout.
		bool continuemode = false;
		if (GameController.DataOption.LevelLoaded > 0) continuemode = true;
		
		CurrentPercentage = 0;

		MemoryStream strm = new MemoryStream(GetLdata());
		BinaryReader r = new BinaryReader(strm);
		
		int currentloop = GameController.DataOption.Level;

		int totallevel = r.ReadInt32();
		if (currentloop > totallevel) currentloop = totallevel;
		
		for (int i = 0; i < currentloop; i++)
		{
			PlayFieldScript.LoadDesignBinary(ref r);
		}

		// The level's allumette value is the sum of the types of its pieces below type 4; the
		// tutorial level is free.
		GameController.DataOption.LevelValeurAllumette = 0;
		for (int q = 0; q < PlayFieldScript.TheLevelDesign.TotalObject; q++)
		{
			int cc = PlayFieldScript.TheLevelDesign.LO[q].type;
			if (cc < 4) GameController.DataOption.LevelValeurAllumette += cc;
		}
		
		if (TutorialMode == true)
		{
			GameController.DataOption.LevelValeurAllumette = 0;
		}
		
		// A multiplier below 1 counts as 1. Example: value 30 with bet 3 needs a stock of 90. On
		// failure the board is already reset and the stakes already refunded, but nothing is
		// placed.
		int mult = GameController.DataOption.BetMultiplicateur;
		if (mult < 1) mult = 1;
		if (MyTotalAllumette() < GameController.DataOption.LevelValeurAllumette * mult) return false;

		// cptr walks DataOption.LastConfiguration, which stores one quarter-turn count per object.
		// In continue mode it also advances for special objects, so the indexes stay aligned with
		// the object list.
		int cptr = 0;
		bool ok2 = false;
		bool ok3 = false;
		bool ok4 = false;
		bool ok5 = false;
		bool ok6 = false;
		for (int q = 0; q < PlayFieldScript.TheLevelDesign.TotalObject; q++)
		{
			int cc = PlayFieldScript.TheLevelDesign.LO[q].type;
			int xx = PlayFieldScript.TheLevelDesign.LO[q].col;
			int yy = PlayFieldScript.TheLevelDesign.LO[q].ligne;
			int ag = PlayFieldScript.TheLevelDesign.LO[q].anglemostdifficult;
			
			if (cc < 4)
			{
				if (continuemode == true)
				{
					ag = GameController.DataOption.LastConfiguration[cptr];
					ag *= 90;
				}

				// ok is false for the first object and true for all later ones. The last argument
				// is a random value from 25 to 65 in steps of 5, because Random.Range(1, 10) on
				// ints returns 1 to 9.
				PlayFieldScript.InsertAllumette(xx, yy, cc, ag, ok, 20 + UnityEngine.Random.Range(1, 10) * 5);
				cptr++;
			}
			else
			{
				if (continuemode == true) cptr++;
				
				// Specials are chosen by Level & 7, in object order. The first special is a coffre
				// when the result is 1 and a wheel when it is 5. The first remaining special on an
				// odd result is a rocket. The rest are a ferry wheel, then a train, then ferry
				// wheels. Example: level 9 with four specials gives coffre, rocket, ferry wheel,
				// train.
				int currentloopbis = GameController.DataOption.Level & 7;
				
				if ((currentloopbis == 1) && (ok2 == false))
				{
					PlayFieldScript.InsertCoffre(xx, yy, ok, 20 + UnityEngine.Random.Range(1, 10) * 5, GameController.DataOption.Level);
					ok2 = true;
				}
				else if ((currentloopbis == 5) && (ok3 == false))
				{
					PlayFieldScript.InsertRoueFortune(xx, yy, ok, 20 + UnityEngine.Random.Range(1, 10) * 5, GameController.DataOption.Level);
					ok3 = true;
				}
				else if (((currentloopbis & 1) == 1) && (ok6 == false))
				{
					PlayFieldScript.InsertRocket(xx, yy, ok, 20 + UnityEngine.Random.Range(1, 10) * 5);
					ok6 = true;
				}
				else if ((ok4 == true) && (ok5 == false))
				{
					PlayFieldScript.InsertTrain(xx, yy, ok, 20 + UnityEngine.Random.Range(1, 10) * 5);
					ok5 = true;
				}
				else
				{
					PlayFieldScript.InsertFerryWheel(xx, yy, ok, 20 + UnityEngine.Random.Range(1, 10) * 5);
					ok4 = true;
				}
			}
			
			ok = true;
		}
		
		// A fresh layout keeps flipping single random pieces while
		// PlayFieldScript.DoWeSkipFirstHint() returns true; a resumed layout is left as saved.
		if (continuemode == false)
		{
			while((PlayFieldScript.DoWeSkipFirstHint() == true))
			{
				PlayFieldScript.FlipAllumetteRandomSingle();
			}
		}
		
		r.Close();
		strm.Close();

		// The placed layout is stored so hints and a later resume start from it, and LevelLoaded
		// marks the level for resuming.
		PlayFieldScript.KeepLastConfiguration();
		
		GameController.DataOption.LevelLoaded = 1;
		
		return true;
	}
	
	/// <summary>
	/// The player's whole stock across the five colours.
	/// </summary>
	public static int MyTotalAllumette()
	{
	    return GameController.DataOption.TotalAllumetteRed + GameController.DataOption.TotalAllumettePink + GameController.DataOption.TotalAllumetteBlue + GameController.DataOption.TotalAllumetteGreen + GameController.DataOption.TotalAllumetteOrange;
	}
	
	/// <summary>
	/// Scores the burn. xmatch is the burnt share in tenths of a percent, and bonuslevel is the
	/// level value scaled by it. extrabonus is a tenth of the value (at least 1) for a full burn,
	/// plus another tenth for a full burn on the first attempt, or -1 when neither applies. The
	/// method also sets the perfect, finished, full-burn and star results and updates the perfect
	/// counters. Example: value 40 burnt fully on attempt 1 gives bonus 40 and extra 8.
	/// </summary>
	private static void GetBonusLevel(ref int bonuslevel, ref int extrabonus)
	{
		int xmatch = (PlayFieldScript.NbSegmentBurned * 1000) / PlayFieldScript.TotalGameSegment;
		
		int xlevelalumette = GameController.DataOption.LevelValeurAllumette;
		int percent1 = xmatch;
		int vv = (xlevelalumette * percent1) / 1000;
		bonuslevel = vv;

		int percent2 = 0;
		if (xmatch >= 1000)
		{
			percent2 = (xlevelalumette * 100) / 1000;
			if (percent2 < 1) percent2 = 1;
		}

		int percent3 = 0;
		// NumeroTentative is raised when the fire starts, so it is 1 during the first attempt's
		// result.
		if ((xmatch >= 1000) && (GameController.DataOption.NumeroTentative == 1))
		{
			percent3 = (xlevelalumette * 100) / 1000;
			if (percent3 < 1) percent3 = 1;
			WeHavePerfect = true;
		}
		else WeHavePerfect = false;

		if ((percent2 > 0) || (percent3 > 0))
		{
			extrabonus = percent2 + percent3;
		}
		else extrabonus = -1;

		if (xmatch >= GameController.DataOption.LevelMinimumToPass) WeFinishLevel = true;
		else WeFinishLevel = false;

		if (xmatch >= 1000) WeGot100 = true;
		else WeGot100 = false;

		// Stars: a burn below LevelMinimumToPass - 100 (at least 0) earns 1 star; above it, 1 + 5
		// * (xmatch - yy) / (1000 - yy). Five stars need a full burn. Example: a minimum of 700
		// gives yy = 600; a burn of 800 earns 3 stars, and 990 computes 5 but is lowered to 4.
		int yy = GameController.DataOption.LevelMinimumToPass - 100;
		if (yy < 0) yy = 0;
		if (xmatch < yy)
		{
			WeHaveStar = 1;
		}
		else
		{
			int vz = 1000 - yy;
			if (vz < 1) vz = 1;
			int vt = xmatch - yy;

			vt *= 5;
			vt /= vz;
			vt++;
			WeHaveStar = vt;
		}

		if (WeHaveStar < 1) WeHaveStar = 1;
		if (WeHaveStar > 5) WeHaveStar = 5;
		
		if ((WeHaveStar == 5) && (xmatch < 1000)) WeHaveStar = 4;
		
		if (xmatch >= 1000) WeHaveStar = 5;

		// TotalPerfectInARaw counts consecutive perfect results and restarts at 0 on any other
		// result.
		if (WeHavePerfect == true)
		{
			GameController.DataOption.TotalPerfect++;
			GameController.DataOption.TotalPerfectInARaw++;
		}		
		else GameController.DataOption.TotalPerfectInARaw = 0;
	}
	
	/// <summary>
	/// Upper bound of what the level can pay: its value, a tenth of it (at least 1), and another
	/// tenth while no attempt has been made. Example: value 40 before the first attempt gives 40 +
	/// 4 + 4 = 48.
	/// </summary>
	public static int GetBonusLevelMaximum()
	{
		int xlevelalumette = GameController.DataOption.LevelValeurAllumette;
		int percent1 = 100;
		if (percent1 < 0) percent1 = 0;
		int vv = (xlevelalumette * percent1) / 1000;
		if (vv < 1) vv = 1;

		int percent3 = 0;
		if (GameController.DataOption.NumeroTentative == 0)
		{
			percent3 = (xlevelalumette * 100) / 1000;
			if (percent3 < 1) percent3 = 1;
		}

		return xlevelalumette + vv + percent3;
	}
	
	/// <summary>
	/// Advances the rotation first. It then returns that colour index (0 red, 1 pink, 2 blue, 3
	/// green, 4 orange) if that colour's stake is still positive, or -1 so the caller tries again
	/// and reaches the next colour.
	/// </summary>
	private static int GetColorNumber()
	{
		CycleColorIndex++;
		if (CycleColorIndex > 4) CycleColorIndex = 0;

		if ((CycleColorIndex == 0) && (GameController.DataOption.MiseEnJeuAllumetteRed > 0)) return 0;
		if ((CycleColorIndex == 1) && (GameController.DataOption.MiseEnJeuAllumettePink > 0)) return 1;
		if ((CycleColorIndex == 2) && (GameController.DataOption.MiseEnJeuAllumetteBlue > 0)) return 2;
		if ((CycleColorIndex == 3) && (GameController.DataOption.MiseEnJeuAllumetteGreen > 0)) return 3;
		if ((CycleColorIndex == 4) && (GameController.DataOption.MiseEnJeuAllumetteOrange > 0)) return 4;

		return -1;
	}
	
	/// <summary>
	/// The extra bonus is paid entirely in red, then ClampAllumettes is applied.
	/// </summary>
	private static void DistribueExtraBonus(int n)
	{
		GameController.DataOption.TotalAllumetteRed += n;
		BoiteAllumetteManagerScript.ClampAllumettes();
	}
	
	/// <summary>
	/// Pays n pieces one at a time, rotating through the colours that still have a stake and moving
	/// each piece from that colour's stake back into its total. After seven misses in a row, the
	/// full rotation has found no stake, so the piece goes to red. Example: a stake of 2 only in
	/// pink with n = 3 pays pink twice, then red once.
	/// </summary>
	private static void DistribueBonus(int n)
	{
		int watchdog = 0;

		while(n > 0)
		{
			int val = GetColorNumber();
			if (watchdog > 6) val = 0;
			
			if (val >= 0)
			{
				watchdog = 0;

				if (val == 0) 
				{
					GameController.DataOption.TotalAllumetteRed += 1;	
					if (GameController.DataOption.MiseEnJeuAllumetteRed > 0) GameController.DataOption.MiseEnJeuAllumetteRed -= 1;
				}
				if (val == 1) 
				{
					GameController.DataOption.TotalAllumettePink += 1;
					GameController.DataOption.MiseEnJeuAllumettePink -= 1;
				}
				if (val == 2) 
				{
					GameController.DataOption.TotalAllumetteBlue += 1;	
					GameController.DataOption.MiseEnJeuAllumetteBlue -= 1;
				}
				if (val == 3) 
				{
					GameController.DataOption.TotalAllumetteGreen += 1;
					GameController.DataOption.MiseEnJeuAllumetteGreen -= 1;
				}
				if (val == 4) 
				{
					GameController.DataOption.TotalAllumetteOrange += 1;	
					GameController.DataOption.MiseEnJeuAllumetteOrange -= 1;
				}
				
				n--;
			}
			else watchdog++;
		}

		BoiteAllumetteManagerScript.ClampAllumettes();
	}

	/// <summary>
	/// Prepares a level before the first Run: label scales, icon handles, a straight-down camera,
	/// level loading, the played-level bit, stake charging, the lowest camera height, icons, fan
	/// meter decay, save, flags and music. It returns false, with no icons created, when
	/// LoadLevelData finds the stock too small.
	/// </summary>
	public static bool Begin(ref Vector3 TheCamPos, ref Quaternion TheCamRot)
	{
		ScaleSPRLEVEL = new Vector3(1f, 1f, 1f); ScaleSPRTOP = new Vector3(1f, 1f, 1f);
		if (GameController.Language == 1) ScaleSPRLEVEL = new Vector3(0.8f, 1f, 1f);
		if (GameController.Language == 4) ScaleSPRLEVEL = ScaleSPRTOP = new Vector3(0.7f, 1f, 1f);
		
		GAME_handle_button_store = -1;
		GAME_handle_button_scratchme = -1;
		GAME_handle_button_hint = -1;
		GAME_handle_button_ventilo = -1;
		GAME_handle_button_continue = -1;
		GAME_handle_button_retry = -1;
		GAME_handle_button_share = -1;
		GAME_handle_button_tuto_next = -1;
		CamJumpEnable = false;
		CamJumpEnableLookTarget = false;
		TableAutoPosition = true;

		TheCamRot = Quaternion.Euler(90, 0f, 0f);

		SpriteOverlay = GameScript.SpriteOverlay;
		GameController.MainLight.light.intensity = 0.5f;
		
		BusyFlippingCpt = 0;
		FlashTopScore = 0;

		HintMode = 0;

		AfficheMyStockCpt = 0f;
		AfficheMyScoreCpt = 0f;
		
		CamAdjustFlag = true;
		if (LoadLevelData() == false) return false;

		// Marks this level as played in a 750-bit table at bit (Par5 % 3) * 250 + Level - 1.
		// Example: Par5 = 4 and Level = 10 give bit 259, which is byte 32, bit 3.
		int bitno = GameController.DataOption.Par5 % 3 * 250 + (GameController.DataOption.Level-1);
		int bitno1 = bitno & 7;
		GameController.DataOption.BitPlayed[(bitno / 8)] |= (byte)((1 << bitno1));

		// The stock shown before charging; phase 0 counts it down to the charged stock. The panel
		// delay starts at 10, so the count-down panel stays hidden when nothing is charged.
		CopyStartPaidAllumette = MyTotalAllumette();
		CopyStartPaidAllumetteChannel = -1;
		CopyStartPaidAllumetteDelay = 10f;
		CopyStartPaidAllumetteDelay2 = 0f;

		// Charges the current stakes and marks them paid. Starting the fire sets the flag back to
		// 0, and until then LoadLevelData refunds the stakes on the next load.
		if (GameController.DataOption.WePaidForTheLevel == 0)
		{
			GameController.DataOption.TotalAllumetteRed -= GameController.DataOption.MiseEnJeuAllumetteRed;
			GameController.DataOption.TotalAllumettePink -= GameController.DataOption.MiseEnJeuAllumettePink;
			GameController.DataOption.TotalAllumetteBlue -= GameController.DataOption.MiseEnJeuAllumetteBlue;
			GameController.DataOption.TotalAllumetteGreen -= GameController.DataOption.MiseEnJeuAllumetteGreen;
			GameController.DataOption.TotalAllumetteOrange -= GameController.DataOption.MiseEnJeuAllumetteOrange;
			GameController.DataOption.WePaidForTheLevel = 1;
			CopyStartPaidAllumetteDelay = 0f;
		}

		// Finds the lowest camera height. The camera is moved to the start position shifted 0.25
		// in z, then lowered in 0.25 steps while the board stays in the safe zone, down to 39. The
		// last safe height is kept and clamped to 40–50, and the camera returns to its old height
		// over the zoom point's x and z. Example: if 42.5 is the first unsafe height, the result
		// is 42.75.
		TheCamPos = PlayFieldScript.GetStartCamPos();
		TheCamMaxZoomPos = TheCamPos + new Vector3(0f, 0f, 0.25f);
		
		Vector3 oldcampos = GameController.TheCamera.transform.position;
		GameController.TheCamera.transform.position = TheCamMaxZoomPos;
		while((PlayFieldScript.CamInSafeZone() == true) && (TheCamMaxZoomPos.y >= 39f))
		{
			TheCamMaxZoomPos.y -= 0.25f;
			GameController.TheCamera.transform.position = TheCamMaxZoomPos;
		}
		TheCamMaxZoomPos.y += 0.25f;
		if (TheCamMaxZoomPos.y < 40f) TheCamMaxZoomPos.y = 40f;
		if (TheCamMaxZoomPos.y > 50f) TheCamMaxZoomPos.y = 50f;
		oldcampos.x = TheCamMaxZoomPos.x;
		oldcampos.z = TheCamMaxZoomPos.z;
		GameController.TheCamera.transform.position = TheCamPos = oldcampos;

		GamePhase = 0;
		
		if (GAME_handle_button_store < 0)
		{
			float vs = 0.9f;
			if (GameController.Language == 4) vs = 0.7f;
			GAME_handle_button_store = IconManagerScript.InsertIcon(new Vector3(550f-400f, 1200f, 1f), new Vector3(vs, vs, 1f), 165, true, ref GameScript.SpriteOverlay, true);
			IconManagerScript.SetActif(GAME_handle_button_store, false);
		}
		
		if (GAME_handle_button_scratchme < 0)
		{
			GAME_handle_button_scratchme = IconManagerScript.InsertIcon(new Vector3(550f, 1200f, 1f), new Vector3(1f, 1f, 1f), 103, true, ref GameScript.SpriteOverlay, true);
			IconManagerScript.SetActif(GAME_handle_button_scratchme, false);
		}

		if (GAME_handle_button_hint < 0)
		{
			GAME_handle_button_hint = IconManagerScript.InsertIcon(new Vector3(400f, 65f, 1f), new Vector3(1f, 1f, 1f), 172, true, ref GameScript.SpriteOverlay, true);
			IconManagerScript.SetValue(GAME_handle_button_hint, GameController.DataOption.NbHint);
			IconManagerScript.SetActif(GAME_handle_button_hint, false);
		}

		Rebond = true;

		double deltat;
		// Outside the tutorial this sets the next gift time and decays the fan power meter by the
		// time spent away. Gaps under 2 minutes are ignored, and 2 days away empty a full meter.
		// Example: one day away lowers it by 0.5.
		if (TutorialMode == false)
		{
			GameController.DataOption.TimeOutCadeaux = NetworkTimeScript.GetTSLocal() + CollectFreeScript.Tatime();

			deltat = NetworkTimeScript.GetTSLocal() - GameController.DataOption.FanPowerUpTime;
			if (deltat < 60 * 2d) deltat = 0f;
			deltat /= (60 * 60 * 24) * 2d;
			if (deltat > 1d) deltat = 1d;
			GameController.DataOption.FanPowerUpValue -= (float)deltat;
			if (GameController.DataOption.FanPowerUpValue < 0f) GameController.DataOption.FanPowerUpValue = 0f;
			if (GameController.DataOption.FanPowerUpValue > 1f) GameController.DataOption.FanPowerUpValue = 1f;
			GameController.DataOption.FanPowerUpTime = NetworkTimeScript.GetTSLocal();
		}
		
		// Saved before play, so the stake charge and the played bit persist.
		SaveDataScript.SaveOption();
		
		AllumetteStarterBusy = false;
		AllumetteStarterStartedFire = false;
		VentiloInProgress = false;
		
		AllumetteScript.RocketIsActive = false;
		AllumetteScript.CoffreIsActive = false;
		AllumetteScript.RoueIsActive = false;
		AllumetteScript.TrainIsActive = false;
		AllumetteScript.ChallengeMode = -1;
		
		WeFinishLevel = false;
		AutoHintPlease = false;
		AutoVentiloPlease = false;
		FireWorkPerfect = null;
		
		PauseScript.LooseBet = false;
		
		GameScript.AllowShakingStore = false;
		
		// The tutorial starts without music and places the level flame object at a fixed point;
		// End moves that object away and deactivates it.
		if (TutorialMode == false)
		{
			GameController.PlayMusic(GameController.MUSIC.MUSIC_phase1, true);	
		}
		else
		{
			GameController.PlayMusic(GameController.MUSIC.MUSIC_none, false);	
			GameController.DynamicObject[GameScript.IndexDynamicLevelFlame].transform.position = new Vector3(0f, 5f, -4.45f);
		}
		
		if (TutorialMode == false)
		{
			GameScript.ChangeGAScreen(GameScript.GASCREEN.LEVEL, GameController.DataOption.Level);
		}
		
		return true;
	}

	/// <summary>
	/// Leaves the level: stops the fan, the count-down sound, the starter and the bonus objects;
	/// updates the Par trend counters; advances the level if it was finished; handles the tutorial
	/// refund; saves; and clears icons and flags. Returns true only when finishing level 250 wraps
	/// back to level 1.
	/// </summary>
	public static bool End()
	{
		bool ok = false;
		
		CamJumpEnable = false;
		CamJumpEnableLookTarget = false;
		TableAutoPosition = true;
		// Start markers from the second hint are cleared if a hint was still running.
		if (HintMode != 0) GameController.DataOption.HintPosDisplay = 0;

		if (VentiloScript.Phase != 0)
		{
			VentiloScript vscript = GameController.DynamicObject[GameScript.IndexDynamicVentilo].GetComponent<VentiloScript>();
			vscript.Stop();
		}

		if (CopyStartPaidAllumetteChannel >= 0)
		{
			GameController.Stop3DLocked(CopyStartPaidAllumetteChannel);
			CopyStartPaidAllumetteChannel = -1;
		}
		
		VentiloInProgress = false;

		if (GameController.DynamicObject[GameScript.IndexDynamicAllumetteStarter].active == true)
		{
			AllumetteStarterScript starterscript = GameController.DynamicObject[GameScript.IndexDynamicAllumetteStarter].GetComponentInChildren<AllumetteStarterScript>();
			starterscript.Kill();
		}

		// Up to 20 bonus objects sit at consecutive DynamicObject indexes starting at
		// IndexDynamicAllumetteBonus.
		for (int q = 0; q < 20; q++)
		{
			if (GameController.DynamicObject[GameScript.IndexDynamicAllumetteBonus + q].active == true)
			{
				AllumetteBonusScript starterscript = GameController.DynamicObject[GameScript.IndexDynamicAllumetteBonus + q].GetComponentInChildren<AllumetteBonusScript>();
				starterscript.Kill();
			}
		}

		if (TutorialMode == false)
		{
			// Par1 and Par2 are running averages of the stock. Par1 keeps 2/3 of its old value and
			// Par2 keeps 5/6, so Par1 follows changes faster. Example: both at 100 with a stock of
			// 130 give Par1 110 and Par2 105.
			GameController.DataOption.Par1 *= 2f;
			GameController.DataOption.Par1 += MyTotalAllumette();
			GameController.DataOption.Par1 /= 3f;
			
			GameController.DataOption.Par2 *= 5f;
			GameController.DataOption.Par2 += MyTotalAllumette();
			GameController.DataOption.Par2 /= 6f;
			
			// Par4 records the trend (1 while Par1 is above Par2, 0 while below). Par3 counts
			// consecutive ends with the same trend and restarts at 1 when it flips. Equal averages
			// change neither.
			if (GameController.DataOption.Par1 > GameController.DataOption.Par2)
			{
				if (GameController.DataOption.Par4 != 1)
				{
					GameController.DataOption.Par4 = 1;
					GameController.DataOption.Par3 = 1;
				}
				else GameController.DataOption.Par3 += 1;
			}
			
			if (GameController.DataOption.Par1 < GameController.DataOption.Par2)
			{
				if (GameController.DataOption.Par4 != 0)
				{
					GameController.DataOption.Par4 = 0;
					GameController.DataOption.Par3 = 1;
				}
				else GameController.DataOption.Par3 += 1;
			}
		}
		else
		{
			GameController.DynamicObject[GameScript.IndexDynamicLevelFlame].transform.position = new Vector3(0f, 5f, 15f);
			GameController.DynamicObject[GameScript.IndexDynamicLevelFlame].SetActive(false);
		}

		// Finishing resets the per-level counters. ScoreMultiplicateur restarts at 6 and loses 1
		// each time the fire starts.
		if (WeFinishLevel)
		{
			GameController.DataOption.Level += 1;

			GameController.DataOption.TopPercentageLevel = 0;
			GameController.DataOption.NumeroTentative = 0;
			GameController.DataOption.ScoreMultiplicateur = 6;
			GameController.DataOption.BetMultiplicateur = 0;
			GameController.DataOption.RocketAlreadyBurned = 0;
			GameController.DataOption.CoffreAlreadyBurned = 0;
			GameController.DataOption.RoueAlreadyBurned = 0;
			
			if (GameController.DataOption.ChallengeCounter > 0) GameController.DataOption.ChallengeCounter -= 1;
			
			if (GameController.DataOption.Level > 250)
			{
				GameController.DataOption.Level = 1;
				GameController.DataOption.CompletetedGame += 1;
				ok = true;
			}

			GameController.DataOption.LevelLoaded = 0;
			
			GameController.DataOption.HintUsedMode = 0;
			GameController.DataOption.HintPosDisplay = 0;
			GameController.DataOption.WeAlreadyPassedTheLevel = 0;

			// Par5 values 0 to 2 move to 3 to 5 after the first finished level; from then on, Par5
			// % 3 acts as the tier.
			if (GameController.DataOption.Par5 < 3)
			{
				GameController.DataOption.Par5 += 3;
			}
			
			// After three ends with the same trend, the tier moves one step within its group of
			// three: up while Par1 > Par2, down while it is below, staying within 0 to 2.
			if (GameController.DataOption.Par3 > 2)
			{
				GameController.DataOption.Par3 = 1;
				
				if (GameController.DataOption.Par4 == 1) if (GameController.DataOption.Par5 % 3 < 2) GameController.DataOption.Par5 += 1;
				if (GameController.DataOption.Par4 == 0) if (GameController.DataOption.Par5 % 3 > 0) GameController.DataOption.Par5 -= 1;
			}

			// Once the game has been completed, the tier starts at 5 and steps down to the highest
			// tier whose played bit for this level is clear, stopping at tier 0 (Par5 3).
			if (GameController.DataOption.CompletetedGame > 0)
			{
				GameController.DataOption.Par5 = 5;
				
				bool ok2 = false;
				while(ok2 == false)
				{
					int bitno = GameController.DataOption.Par5 % 3 * 250 + (GameController.DataOption.Level-1);
					int bitno1 = bitno & 7;
					if (((GameController.DataOption.BitPlayed[(bitno / 8)] & (byte)((1 << bitno1))) == 0) || (GameController.DataOption.Par5 % 3 == 0))
					{
						ok2 = true;
					}
					else GameController.DataOption.Par5 -= 1;
				}
			}
		}

		// At the end of the tutorial, any stake still marked paid is refunded, and the next Begin
		// loads the level fresh.
		if (TutorialMode == true)
		{
			if (GameController.DataOption.WePaidForTheLevel > 0)
			{
				GameController.DataOption.TotalAllumetteRed += GameController.DataOption.MiseEnJeuAllumetteRed;
				GameController.DataOption.TotalAllumettePink += GameController.DataOption.MiseEnJeuAllumettePink;
				GameController.DataOption.TotalAllumetteBlue += GameController.DataOption.MiseEnJeuAllumetteBlue;
				GameController.DataOption.TotalAllumetteGreen += GameController.DataOption.MiseEnJeuAllumetteGreen;
				GameController.DataOption.TotalAllumetteOrange += GameController.DataOption.MiseEnJeuAllumetteOrange;
				BoiteAllumetteManagerScript.ClampAllumettes();
				GameController.DataOption.WePaidForTheLevel = 0;
			}
			TutorialMode = false;
			GameController.DataOption.LevelLoaded = 0;
		}
		
		SaveDataScript.SaveOption();
		
		// All icons are removed at once, so every handle is reset to -1 to match.
		IconManagerScript.RemoveAllIcon();
		
		GAME_handle_button_store = -1;
		GAME_handle_button_scratchme = -1;
		GAME_handle_button_hint = -1;
		GAME_handle_button_ventilo = -1;
		GAME_handle_button_continue = -1;
		GAME_handle_button_retry = -1;
		GAME_handle_button_share = -1;
		GAME_handle_button_tuto_next = -1;
		SpriteOverlay = null;
		
		GameController.UnlockAllChannel();
		
		AllumetteScript.RocketIsActive = false;
		AllumetteScript.CoffreIsActive = false;
		AllumetteScript.TrainIsActive = false;
		AllumetteScript.RoueIsActive = false;
		AllumetteScript.ChallengeMode = -1;
		
		PlayFieldScript.KillAllFlame(true);
		
		AutoHintPlease = false;
		AutoVentiloPlease = false;
		
		PauseScript.LooseBet = false;
		
		if (FireWorkPerfect != null)
		{
			FireWorkPerfect.SetActive(false);
			FireWorkPerfect = null;
		}
		
		AchievementManagerScript.StackIndex = 0;
		
		GameScript.AllowShakingStore = false;

		return ok;
	}
	
	/// <summary>
	/// Perfect banner, scaled by PerfectZoom with alpha 1 - (PerfectZoom - 1). It is transparent at
	/// scale 2 and opaque at scale 1; for example, 1.5 gives half alpha.
	/// </summary>
	private static void AffichePerfect()
	{
		Vector3 sca = new Vector3(PerfectZoom, PerfectZoom, 1f);
		float rotv = 1f - (PerfectZoom - 1f);
		Color32 col = new Color32(255, 255, 255, (byte)(255f * rotv * MainResultAlphaControl));
		
		GameGameScript.SpriteOverlay.SetRenderingParametersIndex(0);
		GameGameScript.SpriteOverlay.Insert2DSprite32(new Vector3(400f, 470f, 1f), sca, col, 104);
	}
	
	/// <summary>
	/// Slides the five star slots in from the left and plays a sound once for each as it crosses
	/// 0.1. Slot q starts at 1 + 0.5q and falls 3 per second, so the last slot (3.0) settles after
	/// 1 second; the method returns true once it has.
	/// </summary>
	private static bool AfficheStarBase(float dt)
	{
		GameGameScript.SpriteOverlay.SetRenderingParametersIndex(0);
		
		Color32 col = new Color32(255, 255, 255, (byte)(255f * MainResultAlphaControl));
		
		for (int q = 0; q < 5; q++)
		{
			bool sw = false;
			
			if (StarBase[q] > 0.1f) sw = true;
			
			StarBase[q] -= dt*3f;

			if (StarBase[q] <= 0.1f)
			{
				if (sw == true) GameController.PlayExtra2D(GameController.GCO.SOUND_fouit, 1f, 1f);
			}

			if (StarBase[q] <= 0f) StarBase[q] = 0f;
			GameGameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(new Vector3(-1000f*StarBase[q]+100f + 150f*q, 330f, 1f), StarZoom[q], col, 39);
		}
		
		if (StarBase[4] <= 0f)return true;
		return false;
	}
	
	/// <summary>
	/// Adds the camera's x and z to a position so that a light placed relative to the view follows
	/// the panned camera; the height is unchanged.
	/// </summary>
	private static Vector3 CompensateCamPos(Vector3 pointlightpos)
	{
		Vector3 e = GameScript.TheCamPos;
		e.y = 0f;
		return pointlightpos + e;
	}
	
	/// <summary>
	/// Drops the earned stars into their slots at 4 per second. When a star reaches 0, it pops to
	/// 1.5 scale, plays a sound whose pitch rises with its index, and adds a light placed 10 units
	/// further along x per star. Returns true when all five have settled or were never earned.
	/// Example: star 4 starts at 13 and takes 3.25 seconds, or 1.625 when the start is halved for a
	/// passed level.
	/// </summary>
	private static bool AfficheStarArrive(float dt)
	{
		int finish = 0;
		
		GameGameScript.SpriteOverlay.SetRenderingParametersIndex(5);
		
		Color32 col = new Color32(255, 255, 255, (byte)(255f * MainResultAlphaControl));
		
		for (int q = 0; q < 5; q++)
		{
			if (StarArrive[q] > -1000f)
			{
				bool sw = false;
				
				if (StarArrive[q] > 0f) sw = true;
				
				StarArrive[q] -= dt*4f;

				if (StarArrive[q] < 0f)
				{
					if (sw == true)
					{
						StarZoom[q] = 1.5f;
						GameController.PlayExtra2D(GameController.GCO.SOUND_boing, 0.8f, 0.8f + q * 0.1f);
						
						float vx = (float)(q-2);
						GameScript.InsertPointLight(CompensateCamPos(new Vector3(vx*10f, 10f, 15f)), new Color(1f, 1f, 0.5f), 100f, 2f, 2f);
					}
					StarArrive[q] = 0f;
					finish++;
				}

				GameGameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(new Vector3(100f + 150f*q, 330f + 1000f * StarArrive[q], 1f), StarZoom[q], col, 38);
				// The pop eases back to scale 1 at rate 3 per second.
				StarZoom[q] = Mathf.Lerp(StarZoom[q], 1f, dt*3f);
			}
			else finish++;
		}
		
		if (finish == 5) return true;
		return false;
	}

	/// <summary>
	/// Centred number with sprite 20 drawn up and to the left of it.
	/// </summary>
	public static void AfficheFoisNumber(float x, float y, Color32 col, int nb)
	{
		AfficheNumberColor(new Vector3(x, y, 1f), new Vector3(1f, 1f, 1f), nb, 0, col);
		
		GameGameScript.SpriteOverlay.Insert2DSprite32(new Vector3(x - 80f, y - 30f, 1f), new Vector3(0.8f, 0.8f, 1f), col, 20);
	}
	
	/// <summary>
	/// Right-aligned number ending at x, followed by sprite 20 and sprite 41; the overloads below
	/// add a scale or an alpha.
	/// </summary>
	public static void AfficheNumberFoisAllumette(float x, float y, int nb)
	{
		AfficheNumber(new Vector3(x, y, 1f), new Vector3(1f, 1f, 1f), nb, 1);

		GameGameScript.SpriteOverlay.Insert2DSprite32(new Vector3(x + 64f, y - 30f, 1f), new Vector3(0.8f, 0.8f, 1f), 20);
		GameGameScript.SpriteOverlay.Insert2DSprite32Center(new Vector3(x + 64f + 100f, y - 30f, 1f), 41);
	}

	public static void AfficheNumberFoisAllumette(float x, float y, float scale, int nb)
	{
		AfficheNumber(new Vector3(x, y, 1f), new Vector3(scale, scale, 1f), nb, 1);

		GameGameScript.SpriteOverlay.Insert2DSprite32(new Vector3(x + 64f*scale, y - 30f*scale, 1f), new Vector3(0.8f*scale, 0.8f*scale, 1f), 20);
		GameGameScript.SpriteOverlay.Insert2DSprite32CenterScale(new Vector3(x + 64f*scale + 100f*scale, y - 30f*scale, 1f), scale, 41);
	}
	
	public static void AfficheNumberFoisAllumette(float x, float y, int nb, float alpha)
	{
		Color32 col = new Color32(255, 255, 255, (byte)(255f * alpha));
		
		AfficheNumberColor(new Vector3(x, y, 1f), new Vector3(1f, 1f, 1f), nb, 1, col);

		GameGameScript.SpriteOverlay.Insert2DSprite32(new Vector3(x + 64f, y - 30f, 1f), new Vector3(0.8f, 0.8f, 1f), col, 20);
		GameGameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(new Vector3(x + 64f + 100f, y - 30f, 1f), 1f, col, 41);
	}

	/// <summary>
	/// Converts an overlay position, given in PROJECTION_SCREEN_SIZE_WIDTH by
	/// PROJECTION_SCREEN_SIZE_HEIGHT units, to camera pixels and then to a world point, passing z
	/// as the depth to Camera.ScreenToWorldPoint.
	/// </summary>
	private static Vector3 Get3DPos(Vector3 pos2d)
	{
		pos2d.y /= SpriteRenderer.PROJECTION_SCREEN_SIZE_HEIGHT;
		pos2d.x /= SpriteRenderer.PROJECTION_SCREEN_SIZE_WIDTH;
		
		pos2d.x *= GameController.TheCamera.camera.pixelWidth;
		pos2d.y *= GameController.TheCamera.camera.pixelHeight;
		
		return GameController.TheCamera.camera.ScreenToWorldPoint(pos2d);
	}

	/// <summary>
	/// Draws the bonus, extra bonus and stock rows of the result screen, sliding them in from the
	/// sides. With dec set, it also pays out: every fourth display frame, a tenth (at least 1) of
	/// BonusLevel goes to the score and the stake refunds. Only after that is empty is the extra
	/// bonus paid the same way, into red. With affichescore it adds the score and the bet
	/// multiplier badge. Returns true once the rows have arrived.
	/// </summary>
	private static bool AfficheAllBonus(float dt, bool dec, bool affichescore)
	{

		float ty = 640f;
		float ty2 = 1000f;
		float ty3 = 800f;

		Color32 col = new Color32(255, 255, 255, (byte)(255f * MainResultAlphaControl));

		if (dec == true)
		{
			bool ok = false;
			if ((GameController.VblCounter_Display & 3) == 0)
			{
				int left = GameController.DataOption.BonusLevel;
				// Example: 45 pieces are paid 4, 4, 3 and so on as the remainder shrinks, down to
				// 1 per tick at the end.
				int step = left / 10;
				if ((step == 0) && (left > 0)) step = 1;
				if ((step > 0) && (GameController.DataOption.BonusLevel > 0))
				{
					ok = true;
					int curr = step;
					
					if (curr > GameController.DataOption.BonusLevel) curr = GameController.DataOption.BonusLevel;
					
					// Each piece scores ScoreMultiplicateur * (1 + Level / 10). Example:
					// multiplier 5 on level 23 paying 4 pieces adds 5 * 3 * 4 = 60.
					GameController.DataOption.Score += GameController.DataOption.ScoreMultiplicateur * (1 + (GameController.DataOption.Level / 10)) * curr;
					GameController.DataOption.BonusLevel -= curr;

					DistribueBonus(curr);
				}

				left = GameController.DataOption.BonusLevelExtra;
				step = left / 10;
				if ((step == 0) && (left > 0)) step = 1;
				if ((step > 0) && (GameController.DataOption.BonusLevel == 0))
				{
					int curr2 = step;
					ok = true;
					
					if (curr2 > GameController.DataOption.BonusLevelExtra) curr2 = GameController.DataOption.BonusLevelExtra;
					
					GameController.DataOption.Score += GameController.DataOption.ScoreMultiplicateur * (1 + (GameController.DataOption.Level / 10)) * curr2;
					GameController.DataOption.BonusLevelExtra -= curr2;

					DistribueExtraBonus(curr2);
				}
			}
			
			// The counting loop sound starts with the first payment and runs until result
			// sub-phase 5 stops it.
			if ((ok == true) && (counterchannel < 0))
			{
				counterchannel = GameController.PlayExtra2DLocked(GameController.GCO.SOUND_counter_loop, 1f, 1f, true);
			}
		}

		// The rows move up 100 units when there is no perfect banner, and 100 more when no stars
		// are shown.
		if (WeHavePerfect == false)
		{
			ty -= 100f;
			ty3 -= 100f;
			ty2 -= 100f;
		}
		
		if (WeFinishLevel == false)
		{
			ty -= 100f;
			ty3 -= 100f;
			ty2 -= 100f;
		}
		
		ty += 64f;
		ty2 -= 64f;

		GameGameScript.SpriteOverlay.SetRenderingParametersIndex(0);

		// Number columns slide in from the right and labels from the left, offset by 600 *
		// BonusArriveCpt.
		float vxx = 600f * BonusArriveCpt;

		AfficheNumberFoisAllumette(490f+vxx, ty, GameController.DataOption.BonusLevel,  MainResultAlphaControl);
		
		// The extra bonus row appears only when there is an extra bonus; -1 marks none.
		if (GameController.DataOption.BonusLevelExtra >= 0)
		{
			GameGameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(new Vector3(160f-vxx, ty3 - 32f, 1f), 0.8f, col, 40);
			GameGameScript.SpriteOverlay.SetRenderingParametersIndex(5);
			GameGameScript.SpriteOverlay.Insert2DSprite32(new Vector3(180f-vxx + 100f, ty3 - 32f, 1f), col, 21);
			
			GameGameScript.SpriteOverlay.SetRenderingParametersIndex(0);
			AfficheNumberFoisAllumette(490f+vxx, ty3, GameController.DataOption.BonusLevelExtra,  MainResultAlphaControl);
		}

		GameGameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(new Vector3(180f-vxx, ty2 - 32f, 1f), 0.4f, col, 65);
		GameGameScript.SpriteOverlay.SetRenderingParametersIndex(5);
		GameGameScript.SpriteOverlay.Insert2DSprite32(new Vector3(180f-vxx + 100f, ty2 - 32f, 1f), col, 21);

		GameGameScript.SpriteOverlay.SetRenderingParametersIndex(0);
		AfficheNumberFoisAllumette(490f+vxx, ty2, MyTotalAllumette(),  MainResultAlphaControl);
		
		// Easing alone would approach 0 without reaching it, so a linear dt step and a clamp
		// finish the slide.
		BonusArriveCpt = Mathf.Lerp(BonusArriveCpt, 0f, dt*4f);
		BonusArriveCpt -= dt;
		if (BonusArriveCpt < 0f) BonusArriveCpt = 0f;

		if (affichescore == true)
		{
			GameGameScript.SpriteOverlay.Insert2DSprite32(new Vector3(400f, ty2 + 80f, 1f), new Vector3(0.7f, 0.7f, 1f), col, 112);
			AfficheNumberColor(new Vector3(400f, ty2 + 135f, 1f), new Vector3(0.8f, 0.8f, 1f), GameController.DataOption.Score, 0, new Color32(255, 255, 0, (byte)(255f * MainResultAlphaControl)));
			
			// The badge shrinks from 2 to 1 at 2 * (3 - zoom) per second, so it speeds up as it
			// lands: 2 per second at the start, nearly 4 at the end. On landing, if a multiplier
			// round remains, it plays a sound, shakes the camera and flashes a light.
			if (MultiplicateurZoom > 1f)
			{
				MultiplicateurZoom -= dt * 2f * (3f - MultiplicateurZoom);
				if (MultiplicateurZoom <= 1f) 
				{
					if (CopyBetMultiplicateur >= 1)
					{
						GameController.PlayExtra2D(GameController.GCO.SOUND_slotstop, 1f, MultiplicateurPitch);
						GameScript.AutoCameraChoc = 0.5f;
						
						Vector3 subpos = Get3DPos(new Vector3(400f, ty - 120f, 3f - GameController.TheCamera.transform.position.y));
						subpos.y = 3f;
						GameScript.InsertPointLight(subpos, new Color(1f, 1f, 1f, 1f), 200f, 2f, 2f);			
					}
					
					MultiplicateurZoom = 1f;
				}
			}
			else MultiplicateurCpt += dt;
			
			// The badge shows the remaining rounds as sprite 56 + CopyBetMultiplicateur and fades
			// in as it shrinks.
			if (MultiplicateurZoom > 0f)
			{
				float vs = MultiplicateurZoom;
				if (vs < 1) vs = 1f;
				float vr = 1f - (vs - 1f);
				Color32 col2 = new Color32(255, 255, 255, (byte)(255f * vr * MainResultAlphaControl));
				
				GameGameScript.SpriteOverlay.SetRenderingParametersIndex(5);
				if (CopyBetMultiplicateur >= 1)
				{
					GameGameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(new Vector3(400f, ty - 120f, 1f), vs * 0.7f, col2, 57 + CopyBetMultiplicateur - 1);
				}
				GameGameScript.SpriteOverlay.SetRenderingParametersIndex(0);
			}
		}

		if (BonusArriveCpt <= 0f) return true;
		return false;
	}
	
	/// <summary>
	/// Activates and starts the fan object and gives the fire a 1.5 second timeout, the same value
	/// set when the fire starts.
	/// </summary>
	private static void StartVentilo()
	{
		GameObject ventilo = GameController.FromDynamic(GameScript.IndexDynamicVentilo);
		VentiloScript vscript = ventilo.GetComponent<VentiloScript>();
		ventilo.SetActive(true);
		vscript.Init(new Vector3(30f, 12f, 0f), Quaternion.identity);
		VentiloInProgress = true;
		PlayFieldScript.TimeOut = 1.5f;
		
		if (TutorialMode == false)
		{
			GameController.PlayMusic(GameController.MUSIC.MUSIC_fan, false);
		}
	}
	
	/// <summary>
	/// Moves the tutorial hand toward TutoMainDest at 4 * dt, plays the arrival sound once if
	/// ussound is set, and eases the hand's rotation toward rotdest. While no hint runs, it draws
	/// the hand and its caption. Returns true once the hand is within 4 units of its target.
	/// </summary>
	private static bool affichetutomain(float rotdest, bool ussound, float scalet)
	{
		bool endmove = false;

		if ((TutoMainDest-TutoMainPos).magnitude < 4f) endmove = true;
		
		if (endmove == false)
		{
			TutoMainPos = Vector3.Lerp(TutoMainPos, TutoMainDest, GameController.DeltaTimeFloat*4f);
			TutoSound = false;
		}
		else
		{
			if (TutoSound == false)
			{
				if (ussound == true)
				{
					GameController.PlayExtra2D(GameController.GCO.SOUND_boing, 0.5f, 1f);
					TutoSound = true;
				}
			}	
		}
		
		TutoMainRotation = Mathf.Lerp(TutoMainRotation, rotdest, GameController.DeltaTimeFloat*4f);
		
		if (HintMode == 0)
		{
			SpriteOverlay.SetRenderingParametersIndex(0);
			SpriteOverlay.Insert2DSprite32(TutoMainPos, new Vector3(0.7f, 0.7f, 1f), new Color32(255, 255, 255, 255), TutoMainRotation, 86, false);
			
			SpriteOverlay.SetRenderingParametersIndex(5);
			SpriteOverlay.Insert2DSprite32CenterScale(TutoMainTextPos, scalet, TutoMainText);
			SpriteOverlay.SetRenderingParametersIndex(0);
		}

		return endmove;
	}

	/// <summary>
	/// Keeps the camera's current z instead of the target's when the board already fits. Points 33
	/// units before and after the board centre in z are projected to overlay units, with y measured
	/// from the top; if both fall between 20 and 1260, the z change is dropped.
	/// </summary>
	private static Vector3 CheckSafeZoneZ(Vector3 togo)
	{
		Vector3 oldpos = GameController.TheCamera.camera.transform.position;
		
		float width2 = GameController.TheCamera.camera.pixelWidth;
		float height2 = GameController.TheCamera.camera.pixelHeight;
		
		Vector3 local = PlayFieldScript.GetCenterScreen() - new Vector3(0f, 0f, 33f);
		Vector3 retr = GameController.TheCamera.camera.WorldToScreenPoint(local);
		retr.x /= width2;
		retr.y /= height2;
		retr.y = 1f - retr.y;
		retr.x *= SpriteRenderer.PROJECTION_SCREEN_SIZE_WIDTH;
		retr.y *= SpriteRenderer.PROJECTION_SCREEN_SIZE_HEIGHT;
		retr.z = 0f;
		
		bool ok = true;
		if (retr.y >= 1260f) ok = false;
		if (retr.y < 20f) ok = false;
		
		local = PlayFieldScript.GetCenterScreen() + new Vector3(0f, 0f, 33f);
		retr = GameController.TheCamera.camera.WorldToScreenPoint(local);
		retr.x /= width2;
		retr.y /= height2;
		retr.y = 1f - retr.y;
		retr.x *= SpriteRenderer.PROJECTION_SCREEN_SIZE_WIDTH;
		retr.y *= SpriteRenderer.PROJECTION_SCREEN_SIZE_HEIGHT;
		retr.z = 0f;

		if (retr.y < 20f) ok = false;
		if (retr.y > 1260f) ok = false;
		
		if (ok == true) togo.z = oldpos.z;
		
		return togo;
	}
	
	/// <summary>
	/// Caps Score at 2,000,000 once progress (completed games * 250 + level) is at least 250, and
	/// returns true. Below that progress, a score above the cap returns false and is left as is.
	/// Example: no completed game, level 120 and a score of 2,500,000 return false.
	/// </summary>
	private static bool OKs()
	{
		if (GameController.DataOption.Score > 2000000)
		{
			int xx = GameController.DataOption.CompletetedGame * 250 + GameController.DataOption.Level;
			if(xx < 250) return false;
			GameController.DataOption.Score = 2000000;
			return true;
		}
		
		return true;
	}

	/// <summary>
	/// Advances the level by one frame and returns a RETURNGAME code. Pause and the store freeze
	/// the phase logic. Otherwise the GamePhase switch runs, then the fire simulation and the HUD,
	/// then the fan, hint and store buttons, which work in any phase where their icon exists.
	/// </summary>
	public static int Run(float DeltaTime, ref Vector3 TheCamPos, ref Quaternion TheCamRot)
	{
		// While paused, nothing advances, the tutorial flame is hidden, and Rebond is set so a
		// finger still down after the pause does not act.
		if (PauseScript.PauseStatus > 0)
		{
			Rebond = true;
			
			if ((TutorialMode == true) && (GameController.DynamicObject[GameScript.IndexDynamicLevelFlame].activeSelf == true))
			{
				GameController.DynamicObject[GameScript.IndexDynamicLevelFlame].SetActive(false);
			}
			return RETURNGAME_OK;
		}
		
		if (PauseScript.QuitToTitle == true)
		{
			PauseScript.QuitToTitle = false;
			return RETURNGAME_QUIT;
		}
		
		// While the store is open, only the camera moves, easing back if a jump was active.
		if (BoiteAllumetteManagerScript.Active == true)
		{
			Rebond = true;
			
			if (CamJumpEnable == true)
			{
				TheCamPos = Vector3.Lerp(TheCamPos, TheCamMaxZoomPos, DeltaTime*8f);
				TheCamRot = Quaternion.Lerp(TheCamRot, Quaternion.Euler(90f, 0f, 0f), DeltaTime*8f);
			}
			return RETURNGAME_OK;
		}
		

		// Reset every frame; phases 3 and 13 raise it while a finger is down.
		NbLoopGame = 2;
		if (TutorialMode == true) NbLoopGame = 1;

		switch(GamePhase)
		{
			case 0:
			{
				// Phase 0 waits while AchievementManagerScript.CheckNewAchievement returns true.
				if (AchievementManagerScript.CheckNewAchievement(true, false) == true) break;
				
				// The tutorial skips the stake count-down by matching the shown stock every frame.
				if (TutorialMode == true)
				{
					CopyStartPaidAllumette = MyTotalAllumette();
					CopyStartPaidAllumetteDelay = 2f;
				}

				CopyStartPaidAllumetteDelay += DeltaTime;
				CopyStartPaidAllumetteDelay2 += DeltaTime;

				// Count-down: after 0.25 s, every fourth display frame the shown stock drops by a
				// fifth of the remaining gap, at least 1, and Delay is held at 0 while it runs.
				// Example: a gap of 50 drops by 10, then 8, then 6.
				if (CopyStartPaidAllumette != MyTotalAllumette())
				{
					if ((CopyStartPaidAllumetteChannel < 0) && (CopyStartPaidAllumetteDelay2 > 0.25f))
					{
						CopyStartPaidAllumetteChannel = GameController.PlayExtra2DLocked(GameController.GCO.SOUND_counter_loop, 1f, 1f, true);
					}
					
					CopyStartPaidAllumetteDelay = 0f;
					if ((GameController.VblCounter_Display & 3) == 0)
					{
						if (CopyStartPaidAllumetteDelay2 > 0.25f)
						{
							int xr = CopyStartPaidAllumette - MyTotalAllumette();
							xr /= 5;
							if (xr < 1) xr = 1;
							CopyStartPaidAllumette -= xr;
						}
					}
				}
				else if (CopyStartPaidAllumetteChannel >= 0)
				{
					GameController.Stop3DLocked(CopyStartPaidAllumetteChannel);
					CopyStartPaidAllumetteChannel = -1;
				}
				
				// The stock panel stays up until 1 second after the count-down ends, while the
				// light dims toward 0.4.
				if (CopyStartPaidAllumetteDelay <= 1f)
				{
					float ty2 = 340f;

					GameGameScript.SpriteOverlay.SetRenderingParametersIndex(0);
					GameGameScript.SpriteOverlay.Insert2DSprite32CenterScale(new Vector3(180f, ty2 - 32f, 1f), 0.4f, 65);
					GameGameScript.SpriteOverlay.SetRenderingParametersIndex(5);
					GameGameScript.SpriteOverlay.Insert2DSprite32(new Vector3(180f + 100f, ty2 - 32f, 1f), 21);

					GameGameScript.SpriteOverlay.SetRenderingParametersIndex(0);
					AfficheNumberFoisAllumette(490f, ty2, CopyStartPaidAllumette);
					
					GameController.MainLight.light.intensity = Mathf.Lerp(GameController.MainLight.light.intensity, 0.4f, DeltaTime*3f);
				}
				
				// Play starts once the count is done, its sound has stopped,
				// PlayFieldScript.TotalPlaced is 0, and 0.5 s have passed since the last change.
				if ((PlayFieldScript.TotalPlaced == 0) && (CopyStartPaidAllumetteChannel < 0) && (CopyStartPaidAllumette == MyTotalAllumette()) && (CopyStartPaidAllumetteDelay > 0.5f))
				{
					Rebond = true;
					GamePhase = 1;

					IconManagerScript.SetActif(GAME_handle_button_hint, true);
					IconManagerScript.SetActif(GAME_handle_button_scratchme, true);
					IconManagerScript.SetActif(GAME_handle_button_store, true);
					HintMode = 0;
					
					TheJoyScript.ShakeTime = TheJoyScript.ShakeTimeCpt = 0f;
					GameScript.AllowShakingStore = true;

					// The tutorial disables the three buttons and goes to phase 6 instead.
					if (TutorialMode == true)
					{
						GamePhase = 6;

						IconManagerScript.SetActif(GAME_handle_button_hint, false);
						IconManagerScript.SetActif(GAME_handle_button_scratchme, false);
						IconManagerScript.SetActif(GAME_handle_button_store, false);
						GameScript.AllowShakingStore = false;
					}
					else
					{
						GameController.PlayMusic(GameController.MUSIC.MUSIC_phase1, true);
					}
				}
			}break;
			
			case 1:
			{
				// The camera height eases 10 percent per frame toward the lowest height.
				TheCamPos.y = Mathf.Lerp(TheCamPos.y, TheCamMaxZoomPos.y, 0.1f);

				// Buttons are disabled while a hint runs. The hint button also stays off once both
				// hint modes were used on this level, and the scratch button while a flip is busy.
				IconManagerScript.SetActif(GAME_handle_button_scratchme, BusyFlippingCpt <= 0 && HintMode == 0);
				IconManagerScript.SetActif(GAME_handle_button_hint, HintMode == 0 && GameController.DataOption.HintUsedMode < 2);
				IconManagerScript.SetActif(GAME_handle_button_store, HintMode == 0);
				GameScript.AllowShakingStore = HintMode == 0;

				GameController.MainLight.light.intensity = Mathf.Lerp(GameController.MainLight.light.intensity, 0.5f, DeltaTime*3f);

				// First hint mode, one step per 0.1 s. The first 25 steps flip random pieces with
				// index -1 and always count. Later steps target record HintPercentage - 25, capped
				// at the last record, and count only when a flip happened. The layout is saved
				// after every step. The mode ends after more than 25 + TotalRecordObject steps,
				// once no flip is busy; it records HintUsedMode 1 and goes straight into the
				// second mode.
				if (HintMode == 1)
				{
					// HINT MODE 1
					HintCpt += DeltaTime;

					bool ok = false;
					if (HintCpt > 0.1f)
					{
						int goinghint = -1; if (HintPercentage >= 25) goinghint = HintPercentage - 25;
						if (goinghint > PlayFieldScript.TotalRecordObject-1) goinghint = PlayFieldScript.TotalRecordObject-1;

						ok = PlayFieldScript.FlipAllumetteRandom(goinghint);
						PlayFieldScript.KeepLastConfiguration();
						
						if (ok == true) HintCpt = 0f;
						
						if (goinghint >= 0)
						{
							if (ok == true)
							{
								HintPercentage++;
								if (HintPercentage > 25 + PlayFieldScript.TotalRecordObject)
								{
									if (BusyFlippingCpt == 0)
									{
										HintMode = 0;
										GameController.DataOption.HintUsedMode = 1;
										GameController.PlayExtra2D(GameController.GCO.SOUND_item, 0.5f, 1f);
										SaveDataScript.SaveOption();
										HintMode = 2;
										HintCpt = 0f; HintPercentage = 0;
									}
								}	
							}
						}
						else HintPercentage++;
					}
				}

				// Second hint mode, one step per 0.1 s. A random start point goes to
				// HintPosBrule[0], and one more point (two when there are more than 3 records) is
				// redrawn until all points differ. Steps count only when a start point was found.
				// Once 25 steps have counted, the target becomes index 0, and finding it ends the
				// hint with HintUsedMode 2.
				if (HintMode == 2)
				{
					// HINT MODE 2
					HintCpt += DeltaTime;
					
					bool ok = false;
					if (HintCpt > 0.1f)
					{
						int goinghint = -1; if (HintPercentage >= 25) goinghint = 0;

						ok = PlayFieldScript.GetAllumetteStartRandom(goinghint, ref GameController.DataOption.HintPosBrule[0]);
						bool redo = true;
						GameController.DataOption.HintPosDisplay = 1;

						while(redo == true)
						{
							redo = false;
							
							if (PlayFieldScript.TotalRecordObject <= 3)
							{
								PlayFieldScript.GetAllumetteStartRandom(-1, ref GameController.DataOption.HintPosBrule[1]);
								if (GameController.DataOption.HintPosBrule[1].Equals(GameController.DataOption.HintPosBrule[0])) redo = true;
								else GameController.DataOption.HintPosDisplay = 2;
							}
							else
							{
								PlayFieldScript.GetAllumetteStartRandom(-1, ref GameController.DataOption.HintPosBrule[1]);
								PlayFieldScript.GetAllumetteStartRandom(-1, ref GameController.DataOption.HintPosBrule[2]);
								
								if (GameController.DataOption.HintPosBrule[1].Equals(GameController.DataOption.HintPosBrule[0])) redo = true;
								if (GameController.DataOption.HintPosBrule[2].Equals(GameController.DataOption.HintPosBrule[0])) redo = true;
								if (GameController.DataOption.HintPosBrule[2].Equals(GameController.DataOption.HintPosBrule[1])) redo = true;
								
								if (redo == false) GameController.DataOption.HintPosDisplay = 3;
							}
						}

						if (ok == true)
						{
							HintCpt = 0f;
							HintPercentage++;
							// The pitch rises with each step: 0.5 + step / 25.
							GameController.PlayExtra2D(GameController.GCO.SOUND_select, 0.5f, 0.5f + (float)(HintPercentage)/25f);
						}
						
						if (goinghint == 0)
						{
							if (ok == true)
							{
								HintMode = 0;
								GameController.DataOption.HintUsedMode = 2;
								GameController.PlayExtra2D(GameController.GCO.SOUND_down, 0.5f, 1f);
								SaveDataScript.SaveOption();
							}
						}
					}
				}

				// Scratch is ignored while a flip is busy. Otherwise the hints are dropped, the
				// starter is inserted, and phase 2 waits for the fire; the music loops only on a
				// retry.
				if (IconManagerScript.GetPushed(GAME_handle_button_scratchme) == true)
				{
					if (BusyFlippingCpt > 0)
					{
						IconManagerScript.ResetPushed(GAME_handle_button_scratchme);
					}
					else
					{
						Rebond = true;
						GamePhase = 2;
						
						IconManagerScript.RemoveIcon(GAME_handle_button_scratchme);
						GAME_handle_button_scratchme = -1;
						
						IconManagerScript.RemoveIcon(GAME_handle_button_hint);
						GAME_handle_button_hint = -1;
						AutoHintPlease = false;

						IconManagerScript.SetActif(GAME_handle_button_store, false);
						GameScript.AllowShakingStore = false;

						GameScript.InsertAllumetteStarter(false);
						AllumetteStarterStartedFire = false;
						AllumetteStarterBusy = true;

						if (GameController.DataOption.NumeroTentative == 0) GameController.PlayMusic(GameController.MUSIC.MUSIC_level, false);
						else GameController.PlayMusic(GameController.MUSIC.MUSIC_level, true);
					}
				}
				else
				if ((TheJoyScript.TotalTouchFinger > 0) && (GameController.DataOption.HintUsedMode < 1) && (HintMode == 0))
				{
					// Manual flips are allowed only before any hint has been used on this level
					// and while no hint runs; each tap flips one piece, and the layout is saved at
					// once.
					if (BoiteAllumetteManagerScript.Active == false)
					{
						if (Rebond == false)
						{
							int xt = TheJoyScript.ListTouchFinger[0].x;
							int yt = TheJoyScript.ListTouchFinger[0].y;
							
							Rebond = true;
							
							PlayFieldScript.FlipAllumette(xt, yt);
							PlayFieldScript.KeepLastConfiguration();
						}
					}
				}
				else Rebond = false;
				
				// Counts down the flip lock by one per frame.
				if (BusyFlippingCpt > 0) BusyFlippingCpt -= 1;
			}break;
			
				
			case 2:
			{
				TheCamPos.y = Mathf.Lerp(TheCamPos.y, TheCamMaxZoomPos.y, 0.1f);

				// The fire has started. The stake now counts as spent, since WePaidForTheLevel 0
				// means no refund. Bonuses reset, with -1 meaning no extra; the attempt count
				// rises; ScoreMultiplicateur and Par6 drop by one, not below 0; and the fan icon
				// appears with its count and meter.
				if (AllumetteStarterStartedFire == true)
				{
					GamePhase = 3;
					TableAutoPosition = false;
					
					// LooseBet stays set while the fire burns; it is cleared when the result
					// buttons appear, and on Begin and End.
					PauseScript.LooseBet = true;

					PlayFieldScript.TimeOut = 1.5f;
					PlayFieldScript.TimeOutBooster = 0f;
					
					AlphaBand = 0f; ResultAjoutY = 0f;
					
					CurrentPercentage = 0;

					Rebond = true;
					
					GameController.DataOption.WePaidForTheLevel = 0;
					GameController.DataOption.BonusLevel = 0;
					GameController.DataOption.BonusLevelExtra = -1;
					GameController.DataOption.NumeroTentative++;
					
					if (GameController.DataOption.ScoreMultiplicateur > 0) GameController.DataOption.ScoreMultiplicateur -= 1;
					if (GameController.DataOption.Par6 > 0) GameController.DataOption.Par6 -= 1;
					
					SaveDataScript.SaveOption();
					
					if (GAME_handle_button_ventilo < 0)
					{
						GAME_handle_button_ventilo = IconManagerScript.InsertIcon(new Vector3(650f, 1200f, 1f), new Vector3(1f, 1f, 1f), 34, true, ref GameScript.SpriteOverlay, true);
						IconManagerScript.SetValue(GAME_handle_button_ventilo, GameController.DataOption.NbVentilo);
						IconManagerScript.SetRingValue(GAME_handle_button_ventilo, GameController.DataOption.FanPowerUpValue, 80f);
						VentiloInProgress = false;
					}

					IconManagerScript.SetActif(GAME_handle_button_store, true);
					GameScript.AllowShakingStore = true;
				}
				else
				if (TheJoyScript.TotalTouchFinger > 0)
				{
					// A tap rebuilds the connections, then asks the starter to light at the
					// touched point; a successful start latches AllumetteStarterBusy.
					if (Rebond == false)
					{
						int xt = TheJoyScript.ListTouchFinger[0].x;
						int yt = TheJoyScript.ListTouchFinger[0].y;
						
						Rebond = true;
						PlayFieldScript.BuildAllConnection();
						
						if (AllumetteStarterBusy == false)
						{
							AllumetteStarterScript starterscript = GameController.DynamicObject[GameScript.IndexDynamicAllumetteStarter].GetComponentInChildren<AllumetteStarterScript>();
							if (starterscript.StartTheFire(xt, yt) == true) AllumetteStarterBusy = true;
						}
					}
				}
				else Rebond = false;
			}break;
			
			case 3:
			{
				// Burn phase: holding a finger runs the fire four passes per frame.
				if (TheJoyScript.TotalTouchFinger > 0) 
				{
					NbLoopGame = 4;
				}

				if (IconManagerScript.GetActif(GAME_handle_button_ventilo) == true)
				{
					// The fan meter fills only while nothing special is active, by NbLoopGame * dt
					// * bet / 1800 per frame. Example: bet 2 at 2 passes fills it in 450 seconds.
					// A full meter resets to 0 and gives one fan if the count is below 99.
					if ((VentiloInProgress == false) && (AllumetteScript.CoffreIsActive == false) && (AllumetteScript.RoueIsActive == false) && (AllumetteScript.RocketIsActive == false) && (AllumetteScript.TrainIsActive == false))
					{
						GameController.DataOption.FanPowerUpValue += NbLoopGame*DeltaTime * GameController.DataOption.BetMultiplicateur * 1f * (1f/1800f);
					}
					
					if (GameController.DataOption.FanPowerUpValue >= 1f)
					{
						GameController.DataOption.FanPowerUpValue = 0f;
						if (GameController.DataOption.NbVentilo < 99)
						{
							GameController.DataOption.NbVentilo++;
							IconManagerScript.SetValue(GAME_handle_button_ventilo, GameController.DataOption.NbVentilo);
							
							GameController.PlayExtra2D(GameController.GCO.SOUND_hit, 1f, 1f);
							GameScript.AutoCameraChoc = 0.25f;
							
							Vector3 subpos = Get3DPos(new Vector3(150f, 1200f, 3f - GameController.TheCamera.transform.position.y));
							subpos.y = 3f;
							GameScript.InsertPointLight(subpos, new Color(1f, 1f, 0f, 1f), 200f, 2f, 2f);
						}
					}

					// The meter ring is refreshed every 32 display frames.
					if ((GameController.VblCounter_Display & 31) == 0)
					{
						IconManagerScript.SetRingValue(GAME_handle_button_ventilo, GameController.DataOption.FanPowerUpValue, 80f);
					}
				}
					
				// The camera follows a jump target when one is set and no fan runs; otherwise it
				// eases back to the lowest height, looking straight down.
				if ((CamJumpEnable == true) && (VentiloInProgress == false))
				{
					Vector3 camtarget = CheckSafeZoneZ(CamJumpTargetPosition);
					TheCamPos = Vector3.Lerp(TheCamPos, camtarget, DeltaTime*2f);
					if (CamJumpEnableLookTarget == true)
					{
						TheCamRot = Quaternion.Lerp(TheCamRot, Quaternion.LookRotation(CamjumpTargetLookPosition - camtarget, CamJumpTargetUpVector), DeltaTime*4f);
					}
					else
					{
						TheCamRot = Quaternion.Lerp(TheCamRot, Quaternion.Euler(90f, 0f, 0f), DeltaTime*4f);
					}
				}
				else
				{
					TheCamPos = Vector3.Lerp(TheCamPos, TheCamMaxZoomPos, DeltaTime*4f);
					TheCamRot = Quaternion.Lerp(TheCamRot, Quaternion.Euler(90f, 0f, 0f), DeltaTime*4f);
				}

				// While the fan runs, the fan and store buttons are off; when VentiloScript.Phase
				// returns to 0, the level music loops again.
				if (VentiloInProgress == true)
				{
					if (GAME_handle_button_ventilo >= 0) IconManagerScript.SetActif(GAME_handle_button_ventilo, false);
					if (GAME_handle_button_store >= 0) IconManagerScript.SetActif(GAME_handle_button_store, false);
					if (VentiloScript.Phase == 0)
					{
						VentiloInProgress = false;
						GameController.PlayMusic(GameController.MUSIC.MUSIC_level, true);
					}
				}
				else
				{
					if (GAME_handle_button_ventilo >= 0) IconManagerScript.SetActif(GAME_handle_button_ventilo, true);
					if (GAME_handle_button_store >= 0) IconManagerScript.SetActif(GAME_handle_button_store, true);
				}
				
				// The burn is over once the fire timeout expires with no fan running. Sounds and
				// icons are cleared, the result is computed and moved into the Copy fields, the
				// star timers are set up, and pausing is blocked for the result screen.
				if ((PlayFieldScript.TimeOut <= 0f) && (VentiloInProgress == false))
				{
					Rebond = true;
					GamePhase = 4;
					SubResultPhase = 0;
					
					GameController.PlayMusic(GameController.MUSIC.MUSIC_none, false);
					GameController.StopAllSFX();
					GameController.PlayExtra2D(GameController.GCO.SOUND_gong, 1f, 1f);
					
					if (GAME_handle_button_ventilo >= 0) IconManagerScript.RemoveIcon(GAME_handle_button_ventilo);
					GAME_handle_button_ventilo = -1;
					
					if (GAME_handle_button_store >= 0) IconManagerScript.RemoveIcon(GAME_handle_button_store);
					GAME_handle_button_store = -1;
					
					GameScript.AllowShakingStore = false;
					
					GetBonusLevel(ref GameController.DataOption.BonusLevel, ref GameController.DataOption.BonusLevelExtra);
					// A full burn skips the count-up by starting at 1000.
					if (WeGot100 == true) CurrentPercentage = 1000;
					// The bonus shown on screen starts at 0 and is credited once per multiplier
					// round; the extra stays -1 when there is none.
					CopyBonusLevel = GameController.DataOption.BonusLevel; CopyBonusExtra = GameController.DataOption.BonusLevelExtra;
					GameController.DataOption.BonusLevel = 0; if (CopyBonusExtra >= 0) GameController.DataOption.BonusLevelExtra = 0;
					CopyBetMultiplicateur = GameController.DataOption.BetMultiplicateur;
					
					MainResultAlphaControl = 1f;
					PerfectZoom = 2f; PerfectZoomCpt = 0f;
					MultiplicateurZoom = 2f; MultiplicateurCpt = 0f; MultiplicateurPitch = 0.8f; MultiplicateurCounted = false;
					
					// Unearned stars get -1000. With a perfect, all five drop together after 0.25
					// s; otherwise star q starts at 1 + 3q, halved when the level is passed.
					for (int q = 0; q < 5; q++)
					{
						StarBase[q] = 1f + 0.5f * q;
						
						if (WeHavePerfect == false)
						{
							if (q < WeHaveStar)
							{
								StarArrive[q] = 1f + 3f * q;
								if (WeFinishLevel == true) StarArrive[q] *= 0.5f;
							}
							else StarArrive[q] = -1000f;
						}
						else StarArrive[q] = 1f;
						
						StarZoom[q] = 1f;
					}
					
					StarBaseCpt = 0f;
					
					BonusArriveCpt = 1f;
					
					counterchannel = -1;

					PlayFieldScript.KillAllFlame(false);
					
					// Pausing stays off until the result buttons appear.
					PauseScript.CanPause = false;
					PauseScript.BackHasBeenPressed = false;
					PauseScript.BackRebond = true;
					
					AutoVentiloPlease = false;
					
					AfficheMyStockCpt = 0f;
					AfficheMyScoreCpt = 0f;
				}
			}break;
			
			case 4:
			{
				// The result panel slides in. The light dims toward 0.2, then brightens toward 0.4
				// once the result buttons exist.
				ResultAjoutY = Mathf.Lerp(ResultAjoutY, 1f, DeltaTime*6f);

				if ((GAME_handle_button_continue < 0) && (GAME_handle_button_retry < 0))
				{
					GameController.MainLight.light.intensity = Mathf.Lerp(GameController.MainLight.light.intensity, 0.2f, DeltaTime*3f);
				}
				else
				{
					GameController.MainLight.light.intensity = Mathf.Lerp(GameController.MainLight.light.intensity, 0.4f, DeltaTime*1f);
				}
				
				if (ResultAjoutY >= 0.98f)
				{
					switch(SubResultPhase)
					{
						case 0:
						{
							// Count-up, every other display frame, by an eighth of the gap with a
							// minimum of 8, snapping to the target if it would overshoot or when
							// the burn was full. Example: a target of 640 rises by 80, 70, 61 and
							// so on, then by 8 per step, landing exactly on 640.
							if ((GameController.VblCounter_Display & 1) == 0)
							{
								if ((counterchannel < 0) && (WeGot100 == false))
								{
									counterchannel = GameController.PlayExtra2DLocked(GameController.GCO.SOUND_slotpay, 0.2f, 1f, true);
								}
								
								int burnt = (PlayFieldScript.NbSegmentBurned * 1000) / PlayFieldScript.TotalGameSegment;
								int step = burnt - CurrentPercentage;
								step >>= 3;
								if (step < 8) step = 8;
								if (((CurrentPercentage + step) > burnt) || (WeGot100 == true)) step = burnt - CurrentPercentage;
								CurrentPercentage += step;
								
								// On reaching the burn value: stop the loop sound, record a new
								// best with a blink, and play the pass or fail sound. A pass goes
								// on to the stars; a fail goes straight to the bonus rows.
								if (CurrentPercentage == burnt)
								{
									if (counterchannel >= 0) GameController.Stop3DLocked(counterchannel);
									counterchannel = -1;
									
									if (CurrentPercentage > GameController.DataOption.TopPercentageLevel) 
									{
										GameController.DataOption.TopPercentageLevel = CurrentPercentage;
										FlashTopScore = 255;
									}
									
									if (WeFinishLevel == true) GameController.PlayExtra2D(GameController.GCO.SOUND_ok, 1f, 1f);
									else
									{
										GameController.PlayExtra2D(GameController.GCO.SOUND_bad, 1f, 1f);
										GameController.PlayMusic(GameController.MUSIC.MUSIC_jingleN, false);
									}
									
									if (WeFinishLevel == true) SubResultPhase = 1;
									else SubResultPhase = 4;
								}
							}
						}break;
						
						// Star slots slide in, then a 0.5 s pause; a perfect starts its jingle.
						case 1:
						{
							if (AfficheStarBase(DeltaTime) == true)
							{
								StarBaseCpt += DeltaTime;
								if (StarBaseCpt > 0.5f)
								{
									SubResultPhase = 2;
									StarBaseCpt = 0f;
									if (WeHavePerfect == true) GameController.PlayMusic(GameController.MUSIC.MUSIC_jingleP, false);
								}
							}
						}break;
						
						// Earned stars drop in. After 0.5 s, a perfect shows its banner; otherwise
						// the bonus rows come next.
						case 2:
						{
							AfficheStarBase(DeltaTime);
							
							if (AfficheStarArrive(DeltaTime) == true)
							{
								StarBaseCpt += DeltaTime;
								if (StarBaseCpt > 0.5f)
								{
									if (WeHavePerfect == true) SubResultPhase = 3;
									else
									{
										SubResultPhase = 4;
										GameController.PlayExtra2D(GameController.GCO.SOUND_fouit, 1f, 0.5f);
									}
									StarBaseCpt = 0f;
								}
							}
						}break;
						
						case 3:
						{
							// The banner shrinks with the same accelerating rule as the multiplier
							// badge, lands with sounds and a light, then holds for 1 s.
							if (PerfectZoom > 1f)
							{
								PerfectZoom -= DeltaTime * 2f * (3f - PerfectZoom);
								if (PerfectZoom <= 1f) 
								{
									GameController.PlayExtra2D(GameController.GCO.SOUND_hit, 1f, 1f);
									GameController.PlayExtra2D(GameController.GCO.SOUND_break, 1f, 1f);

									GameScript.InsertPointLight(CompensateCamPos(new Vector3(0f, 10f, 5f)), new Color(1f, 0.5f, 0f), 500f, 2f, 1f);
								}
							}
							
							if (PerfectZoom <= 1f)
							{
								PerfectZoom = 1f;
								PerfectZoomCpt += DeltaTime;
								if (PerfectZoomCpt > 1f)
								{
									SubResultPhase = 4;
									StarBaseCpt = 0f;
									GameController.PlayExtra2D(GameController.GCO.SOUND_fouit, 1f, 0.5f);
								}
							}
							
							AffichePerfect();
							AfficheStarBase(DeltaTime);
							AfficheStarArrive(DeltaTime);
						}break;
						
						case 4:
						{
							if (WeHavePerfect == true) AffichePerfect();
							if (WeFinishLevel == true) AfficheStarBase(DeltaTime);
							if (WeFinishLevel == true) AfficheStarArrive(DeltaTime);
							
							// The rows slide in with no payout yet, then a 0.5 s pause.
							if (AfficheAllBonus(DeltaTime, false, false) == true)
							{
								StarBaseCpt += DeltaTime;
								if (StarBaseCpt > 0.5f)
								{
									SubResultPhase = 5;
									StarBaseCpt = 0f;
								}
							}
						}break;
						
						case 5:
						{
							if (WeHavePerfect == true) AffichePerfect();
							if (WeFinishLevel == true) AfficheStarBase(DeltaTime);
							if (WeFinishLevel == true) AfficheStarArrive(DeltaTime);
							// Payout rounds. With a multiplier, each time the badge lands one copy
							// of the bonus and extra is added, and 0.4 s later the round count
							// drops and the badge restarts. Paying starts only when no rounds
							// remain and the badge has landed. Example: a bet of 3 credits three
							// copies, then pays them out.
							AfficheAllBonus(DeltaTime, (CopyBetMultiplicateur == 0) && (MultiplicateurZoom <= 1f), true);
							
							if ((CopyBetMultiplicateur > 0) && (MultiplicateurZoom <= 1f) && (MultiplicateurCounted == false)) 
							{
								GameController.DataOption.BonusLevel += CopyBonusLevel; GameController.DataOption.BonusLevelExtra += CopyBonusExtra;
								MultiplicateurCounted = true;
							}
							
							if ((CopyBetMultiplicateur > 0) && (MultiplicateurCounted == true) && (MultiplicateurCpt > 0.4f))
							{
								CopyBetMultiplicateur--;
								MultiplicateurZoom = 2f; MultiplicateurCpt = 0f; MultiplicateurCounted = false;
							}
							
							// Everything is paid and no rounds remain: the badge is hidden after 1
							// s, the level 1 and level 250 achievements unlock on a pass, and the
							// counting sound stops.
							if ((GameController.DataOption.BonusLevel == 0) && (GameController.DataOption.BonusLevelExtra <= 0) && (CopyBetMultiplicateur == 0) && (MultiplicateurZoom <= 1f))
							{
								if (MultiplicateurCpt > 1f) MultiplicateurZoom = -1f;// disable multiplicateur
								
								if ((GameController.DataOption.Level == 1) && (WeFinishLevel == true)) AchievementManagerScript.ManualUnlockPassFirstLevel();
								if ((GameController.DataOption.Level == 250) && (WeFinishLevel == true)) AchievementManagerScript.ManualUnlockCompleteAllGame();
								
								if (counterchannel >= 0) GameController.Stop3DLocked(counterchannel);
								counterchannel = -1;
								
								if (AchievementManagerScript.CheckNewAchievement(true, false) == false)
								{
									// Runs once, while neither result button exists yet: uploads
									// the score, may preload the leaderboard, re-enables pause and
									// creates the buttons.
									if ((GAME_handle_button_continue < 0) && (GAME_handle_button_retry < 0))
									{
										GameController.UploadScore();
										
										if ((WeFinishLevel == true) || (GameController.DataOption.WeAlreadyPassedTheLevel > 0))
										{
											if (HighscoreScript.MakeSenseToSeeHighscore(0) == true) HighscoreScript.PreloadLeaderboard();
										}
										
										PauseScript.CanPause = true;
										PauseScript.BackHasBeenPressed = false;
										PauseScript.BackRebond = true;
										PauseScript.LooseBet = false;
										
										if (WeHavePerfect == true)
										{
											FireWorkPerfect = GameController.FromDynamic(GameScript.IndexDynamicFireworkPerfect);
											FireWorkPerfect.SetActive(true);
											FireWorkPerfect.GetComponent<MyFireWorkScript>().Init(CompensateCamPos(new Vector3(0f, 0f, 0f)), Quaternion.Euler(-90f, 0f, 0f), -1f, 100f, 0.5f);
										}
										
										// A level passed now or earlier offers continue and share,
										// plus retry below 100 percent; otherwise only retry is
										// offered. The earlier pass is remembered in
										// WeAlreadyPassedTheLevel.
										if ((WeFinishLevel == true) || (GameController.DataOption.WeAlreadyPassedTheLevel > 0))
										{
											GameController.DataOption.WeAlreadyPassedTheLevel = 1;
											
											if (CurrentPercentage >= 1000)
											{
												GAME_handle_button_continue = IconManagerScript.InsertIcon(new Vector3(650f, 1200f, 1f), new Vector3(1f, 1f, 1f), 36, true, ref GameScript.SpriteOverlay, true);
												GAME_handle_button_share = IconManagerScript.InsertIcon(new Vector3(150f, 1200f, 1f), new Vector3(1f, 1f, 1f), 35, true, ref GameScript.SpriteOverlay, true);
											}
											else
											{
												GAME_handle_button_continue = IconManagerScript.InsertIcon(new Vector3(650f, 1200f, 1f), new Vector3(1f, 1f, 1f), 36, true, ref GameScript.SpriteOverlay, true);
												GAME_handle_button_share = IconManagerScript.InsertIcon(new Vector3(400f, 1200f, 1f), new Vector3(1f, 1f, 1f), 35, true, ref GameScript.SpriteOverlay, true);
												GAME_handle_button_retry = IconManagerScript.InsertIcon(new Vector3(150f, 1200f, 1f), new Vector3(1f, 1f, 1f), 37, true, ref GameScript.SpriteOverlay, true);
											}
										}
										else
										{
											GAME_handle_button_retry = IconManagerScript.InsertIcon(new Vector3(650f, 1200f, 1f), new Vector3(1f, 1f, 1f), 37, true, ref GameScript.SpriteOverlay, true);
										}
									}
									
									// Touching the board area fades the results out so the burnt
									// board can be seen.
									if ((TheJoyScript.TouchZone(0, 0, 800, 1150) == true) && (BoiteAllumetteManagerScript.Active == false))
									{
										MainResultAlphaControl = Mathf.Lerp(MainResultAlphaControl, 0f, DeltaTime*8f);
									}
									else MainResultAlphaControl = Mathf.Lerp(MainResultAlphaControl, 1f, DeltaTime*3f);
								}	
							}
						}break;
					}
				}
				
				// Share is enabled only while no share task is busy.
				if (GAME_handle_button_share >= 0)
				{
					IconManagerScript.SetActif(GAME_handle_button_share, GameController.TaskGooglePlusBusy() == false);
					if (IconManagerScript.GetPushed(GAME_handle_button_share) == true)
					{
						IconManagerScript.ResetPushed(GAME_handle_button_share);

						GameController.TaskShare();
					}
				}
				
				// Continue sets WeFinishLevel so End advances the level, even when this attempt
				// fell short after an earlier pass.
				if ((GAME_handle_button_continue >= 0) && (IconManagerScript.GetPushed(GAME_handle_button_continue) == true))
				{
					Rebond = true;
					WeFinishLevel = true;
					Beep();
					return RETURNGAME_CONTINUE;
				}
				
				// Retry clears WeFinishLevel so End keeps the same level.
				if ((GAME_handle_button_retry >= 0) && (IconManagerScript.GetPushed(GAME_handle_button_retry) == true))
				{
					Rebond = true;
					WeFinishLevel = false;
					Beep();
					return RETURNGAME_RETRY;
				}
			}break;
			
			// Tutorial start, lasting one frame: creates the next button, plays a gong, flashes a
			// light and goes to the first page.
			case 6:
			{
				GAME_handle_button_tuto_next = IconManagerScript.InsertIcon(new Vector3(650f, 1050f, 1f), new Vector3(0.8f, 0.8f, 1f), 36, true, ref GameScript.SpriteOverlay, true);
				GameController.PlayExtra2D(GameController.GCO.SOUND_gong, 0.5f, 1f);

				GameScript.InsertPointLight(CompensateCamPos(new Vector3(0f, 10f, 0f)), new Color(1f, 1f, 1f), 400f, 4f, 4f);

				AlphaTutorial = 0f;
				GamePhase = 7;
			}break;
			
			// First tutorial page: orange bands fade in around sprite 146 and the level flame is
			// shown. Next sends the hand from below the screen toward a board position and lets
			// the player flip.
			case 7:
			{
				if (GameController.DynamicObject[GameScript.IndexDynamicLevelFlame].activeSelf == false)
				{
					GameController.DynamicObject[GameScript.IndexDynamicLevelFlame].SetActive(true);
				}
				
				SpriteOverlay.SetRenderingParametersIndex(2);
				Spos[0] = new Vector3(-2f, -2f + 142f, 1f);
				Spos[1] = new Vector3(800f + 2f, -2f + 142f, 1f);
				Spos[2] = new Vector3(-2f, 440f + 200f, 1f);
				Spos[3] = new Vector3(800f + 2f, 440f + 200f, 1f);
				Scol[0] = new Color(1f, 1f, 1f, 0f);             Scol[1] = new Color(1f, 1f, 1f, 0f);
				Scol[2] = new Color(1f, 0.4f, 0f, AlphaTutorial * 1f);              Scol[3] = new Color(1f, 0.4f, 0f, AlphaTutorial * 1f);
				SpriteOverlay.Insert2DBox(Spos, Scol);

				Spos[0] = new Vector3(-2f, 440f + 200f, 1f);
				Spos[1] = new Vector3(800f + 2f, 440f + 200f, 1f);
				Spos[2] = new Vector3(-2f, 1140f, 1f);
				Spos[3] = new Vector3(800f + 2f, 1140f, 1f);
				Scol[0] = new Color(1f, 0.4f, 0f, AlphaTutorial * 1f);             Scol[1] = new Color(1f, 0.4f, 0f, AlphaTutorial * 1f);
				Scol[2] = new Color(1f, 1f, 1f, 0f);              Scol[3] = new Color(1f, 1f, 1f, 0f);
				SpriteOverlay.Insert2DBox(Spos, Scol);

				SpriteOverlay.SetRenderingParametersIndex(0);
				AlphaTutorial += DeltaTime*4f;
				if (AlphaTutorial > 1f) AlphaTutorial = 1f;
				SpriteOverlay.Insert2DSprite32CenterScaleColor(new Vector3(400f, 440f + 200f, 1f), 1.2f, new Color32(255, 255, 255, (byte)(255f * AlphaTutorial)), 146);
				
				if (IconManagerScript.GetPushed(GAME_handle_button_tuto_next) == true)
				{
					IconManagerScript.ResetPushed(GAME_handle_button_tuto_next);
					GameController.DynamicObject[GameScript.IndexDynamicLevelFlame].SetActive(false);
					Beep();

					IconManagerScript.SetActif(GAME_handle_button_tuto_next, false);
					GamePhase = 8;
					
					TutoMainPos = new Vector3(400f, 1300f, 1f);
					TutoMainRotation = 315f;
					
					TutoMainDest = PlayFieldScript.BestTutoMatchiiz2DPos(2);
					TutoMainText = 140;
					TutoMainTextPos = new Vector3(400f, 400f, 1f);
					Rebond = true;
				}
			}break;
			
			// The player may flip pieces; once the hand arrives, next leads to the hint
			// demonstration in phase 11.
			case 8:
			{
				if (TheJoyScript.TotalTouchFinger > 0)
				{
					if (Rebond == false)
					{
						int xt = TheJoyScript.ListTouchFinger[0].x;
						int yt = TheJoyScript.ListTouchFinger[0].y;
						
						Rebond = true;
						PlayFieldScript.FlipAllumette(xt, yt);
					}
				}
				else Rebond = false;
				
				if (affichetutomain(315, true, 1.1f) == true)
				{
					IconManagerScript.SetActif(GAME_handle_button_tuto_next, true);

					if (IconManagerScript.GetPushed(GAME_handle_button_tuto_next) == true)
					{
						IconManagerScript.ResetPushed(GAME_handle_button_tuto_next);
						Beep();
						
						IconManagerScript.SetActif(GAME_handle_button_tuto_next, false);
						IconManagerScript.SetActif(GAME_handle_button_hint, true);
						
						TutoMainText = 143;
						TutoMainDest = new Vector3(400f, 140f, 1f);
						TutoMainTextPos = new Vector3(400f, 420f, 1f);
						GamePhase = 11;
						TutoAutoNext = false;
					}
				}
			}break;
			
			// Scratch demonstration: pressing scratch inserts the starter and points the hand at a
			// board position for phase 10.
			case 9:
			{
				affichetutomain(45, false, 1.1f);
				
				if (IconManagerScript.GetPushed(GAME_handle_button_scratchme) == true)
				{
					Rebond = true;
					IconManagerScript.RemoveIcon(GAME_handle_button_scratchme);
					GAME_handle_button_scratchme = -1;
					GameScript.InsertAllumetteStarter(false);
					AllumetteStarterStartedFire = false;
					AllumetteStarterBusy = true;
					IconManagerScript.ResetPushed(GAME_handle_button_tuto_next);
					Beep();
					IconManagerScript.SetActif(GAME_handle_button_tuto_next, false);
					IconManagerScript.SetActif(GAME_handle_button_scratchme, false);
					TutoMainText = 142;
					TutoMainDest = PlayFieldScript.BestTutoMatchiiz2DPos(0) - new Vector3(30f, 0f, 0f);
					TutoMainTextPos = TutoMainDest + new Vector3(-10f, 240f, 1f);
					GamePhase = 10;
					Rebond = true;
				}
			}break;
			
			// A successful lighting tap removes scratch, adds the fan icon and moves to the fan
			// demonstration in phase 12.
			case 10:
			{
				affichetutomain(-45, false, 1.1f);
				
				if (TheJoyScript.TotalTouchFinger > 0)
				{
					if (Rebond == false)
					{
						int xt = TheJoyScript.ListTouchFinger[0].x;
						int yt = TheJoyScript.ListTouchFinger[0].y;
						
						Rebond = true;
						PlayFieldScript.BuildAllConnection();
						
						if (AllumetteStarterBusy == false)
						{
							AllumetteStarterScript starterscript = GameController.DynamicObject[GameScript.IndexDynamicAllumetteStarter].GetComponentInChildren<AllumetteStarterScript>();
							if (starterscript.StartTheFire(xt, yt) == true)
							{
								AllumetteStarterBusy = true;
								IconManagerScript.ResetPushed(GAME_handle_button_tuto_next);
								IconManagerScript.SetActif(GAME_handle_button_tuto_next, false);
								Beep();
								IconManagerScript.RemoveIcon(GAME_handle_button_scratchme);
								GAME_handle_button_scratchme = -1;
								
								GAME_handle_button_ventilo = IconManagerScript.InsertIcon(new Vector3(650f, 1200f, 1f), new Vector3(1f, 1f, 1f), 34, true, ref GameScript.SpriteOverlay, true);
								IconManagerScript.SetValue(GAME_handle_button_ventilo, GameController.DataOption.NbVentilo);
								
								TutoMainText = 144;
								TutoMainDest = new Vector3(550, 1180, 1);
								TutoMainTextPos = new Vector3(310, 1050, 1);
								GamePhase = 12;
								TutoAutoNext = false;
							}
						}
					}
				}
				else Rebond = false;
			}break;
			
			// Hint demonstration. The hint button starts the first hint mode at no cost, and its
			// completion sets TutoAutoNext, which advances to the scratch step without pressing
			// next. The flip lock is held at 0 here.
			case 11:
			{
				BusyFlippingCpt = 0;
				
				if (HintMode == 1)
				{
					// HINT MODE 1
					HintCpt += DeltaTime;

					bool ok = false;
					if (HintCpt > 0.1f)
					{
						int goinghint = -1; if (HintPercentage >= 25) goinghint = HintPercentage - 25;
						if (goinghint > PlayFieldScript.TotalRecordObject-1) goinghint = PlayFieldScript.TotalRecordObject-1;

						ok = PlayFieldScript.FlipAllumetteRandom(goinghint);
						if (ok == true) HintCpt = 0f;
						
						if (goinghint >= 0)
						{
							if (ok == true)
							{
								HintPercentage++;
								if (HintPercentage > 25 + PlayFieldScript.TotalRecordObject)
								{
									HintMode = 0;
									TutoAutoNext = true;
								}	
							}
						}
						else HintPercentage++;
					}
				}
					
				if (IconManagerScript.GetPushed(GAME_handle_button_hint) == true)
				{
					IconManagerScript.ResetPushed(GAME_handle_button_hint);
					Beep();
					if (HintMode == 0)
					{
						if (TutoAutoNext == false)
						{
							HintMode = 1;
							HintCpt = 0f;
							HintPercentage = 0;
						}
					}
				}

				if (affichetutomain(270, true, 1.1f) == true)
				{
					IconManagerScript.SetActif(GAME_handle_button_tuto_next, true);

					if (IconManagerScript.GetPushed(GAME_handle_button_tuto_next) == true || TutoAutoNext)
					{
						IconManagerScript.ResetPushed(GAME_handle_button_tuto_next);
						Beep();
						
						IconManagerScript.SetActif(GAME_handle_button_tuto_next, false);
						IconManagerScript.SetActif(GAME_handle_button_hint, false);
						GamePhase = 9;
						TutoMainDest = new Vector3(500, 1160, 1);
						TutoMainText = 141;
						TutoMainTextPos = new Vector3(350, 950, 1);
						IconManagerScript.SetActif(GAME_handle_button_scratchme, true);
						
						HintMode = 0;
						HintCpt = 0f;
						HintPercentage = 0;
					}
				}
			}break;
			
			case 12:
			{
				// Fan demonstration. The fan button starts the fan at no cost, since the main fan
				// handler skips the tutorial, and TutoAutoNext is set when the fan stops. Leaving
				// this step stops a fan that is still running.
				if ((VentiloInProgress == true) && (VentiloScript.Phase == 0))
				{
					VentiloInProgress = false;
					TutoAutoNext = true;
				}
				
				if (IconManagerScript.GetPushed(GAME_handle_button_ventilo) == true)
				{
					IconManagerScript.ResetPushed(GAME_handle_button_ventilo);
					Beep();
					if ((VentiloInProgress == false) && (TutoAutoNext == false))
					{
						StartVentilo();
					}
				}

				if (affichetutomain(15, true, 1.1f) == true)
				{
					IconManagerScript.SetActif(GAME_handle_button_tuto_next, true);

					if (IconManagerScript.GetPushed(GAME_handle_button_tuto_next) == true || TutoAutoNext)
					{
						IconManagerScript.ResetPushed(GAME_handle_button_tuto_next);
						IconManagerScript.SetActif(GAME_handle_button_tuto_next, false);
						Beep();
						IconManagerScript.RemoveIcon(GAME_handle_button_ventilo);
						GAME_handle_button_ventilo = -1;
						TutoMainText = 145;
						TutoMainDest = new Vector3(600, 300, 1);
						TutoMainTextPos = new Vector3(310, 240, 1);
						GamePhase = 13;
						TutoAutoNext = false;
						if (VentiloScript.Phase != 0)
						{
							VentiloScript vscript = GameController.DynamicObject[GameScript.IndexDynamicVentilo].GetComponent<VentiloScript>();
							vscript.Stop();
						}
						
						VentiloInProgress = false;
					}
				}
			}break;
			
			// Burn demonstration: the fire runs even while special objects are active. Next adds
			// retry, kills the flames and shows the last page.
			case 13:
			{
				if (TheJoyScript.TotalTouchFinger > 0) 
				{
					NbLoopGame = 4;
				}

				if (affichetutomain(-45, true, 1.4f) == true)
				{
					IconManagerScript.SetActif(GAME_handle_button_tuto_next, true);

					if (IconManagerScript.GetPushed(GAME_handle_button_tuto_next) == true)
					{
						IconManagerScript.ResetPushed(GAME_handle_button_tuto_next);
						GAME_handle_button_retry = IconManagerScript.InsertIcon(new Vector3(150f, 1050, 1f), new Vector3(0.8f, 0.8f, 1f), 37, true, ref GameScript.SpriteOverlay, true);
						Beep();
						GamePhase = 14;
						AlphaTutorial = 0f;
						
						PlayFieldScript.KillAllFlame(true);
					}
				}
			}break;
			
			// Last page: next returns TUTORIAL_END with TutorialModeFinish set; retry returns
			// TUTORIAL_RETRY.
			case 14:
			{
				AlphaTutorial += DeltaTime*4f;
				if (AlphaTutorial > 1f) AlphaTutorial = 1f;
				
				if (GameController.DynamicObject[GameScript.IndexDynamicLevelFlame].activeSelf == false)
				{
					GameController.DynamicObject[GameScript.IndexDynamicLevelFlame].SetActive(true);
				}

				SpriteOverlay.SetRenderingParametersIndex(2);
				Spos[0] = new Vector3(-2f, -2f + 142f, 1f);
				Spos[1] = new Vector3(800f + 2f, -2f + 142f, 1f);
				Spos[2] = new Vector3(-2f, 440f + 200f, 1f);
				Spos[3] = new Vector3(800f + 2f, 440f + 200f, 1f);
				Scol[0] = new Color(1f, 1f, 1f, 0f);             Scol[1] = new Color(1f, 1f, 1f, 0f);
				Scol[2] = new Color(1f, 0.4f, 0f, AlphaTutorial * 1f);              Scol[3] = new Color(1f, 0.4f, 0f, AlphaTutorial * 1f);
				SpriteOverlay.Insert2DBox(Spos, Scol);

				Spos[0] = new Vector3(-2f, 440f + 200f, 1f);
				Spos[1] = new Vector3(800f + 2f, 440f + 200f, 1f);
				Spos[2] = new Vector3(-2f, 1140f, 1f);
				Spos[3] = new Vector3(800f + 2f, 1140f, 1f);
				Scol[0] = new Color(1f, 0.4f, 0f, AlphaTutorial * 1f);             Scol[1] = new Color(1f, 0.4f, 0f, AlphaTutorial * 1f);
				Scol[2] = new Color(1f, 1f, 1f, 0f);              Scol[3] = new Color(1f, 1f, 1f, 0f);
				SpriteOverlay.Insert2DBox(Spos, Scol);

				SpriteOverlay.SetRenderingParametersIndex(0);
				SpriteOverlay.Insert2DSprite32CenterScaleColor(new Vector3(400f, 440f + 200f, 1f), 1.2f, new Color32(255, 255, 255, (byte)(255f * AlphaTutorial)), 147);
				
				if (IconManagerScript.GetPushed(GAME_handle_button_tuto_next) == true)
				{
					IconManagerScript.ResetPushed(GAME_handle_button_tuto_next);
					IconManagerScript.RemoveIcon(GAME_handle_button_retry);
					GAME_handle_button_retry = -1;
					Beep();
					TutorialModeFinish = true;
					
					GameController.DynamicObject[GameScript.IndexDynamicLevelFlame].SetActive(false);
					
					return RETURNGAME_TUTORIAL_END;
				}
				
				if (IconManagerScript.GetPushed(GAME_handle_button_retry) == true)
				{
					IconManagerScript.RemoveIcon(GAME_handle_button_retry);
					GAME_handle_button_retry = -1;
					Beep();
					IconManagerScript.RemoveIcon(GAME_handle_button_tuto_next);
					GAME_handle_button_tuto_next = -1;
					
					GameController.DynamicObject[GameScript.IndexDynamicLevelFlame].SetActive(false);
					
					return RETURNGAME_TUTORIAL_RETRY;
				}
			}break;
		}
		
		if (BoiteAllumetteManagerScript.Active == false)
		{
			// The fire advances normally only while no fan or special object is active, and always
			// in tutorial phase 13. While the fan runs, it advances every fourth display frame at
			// half time with one pass; a special object with no fan holds it still.
			if ((VentiloInProgress == false) && (AllumetteScript.CoffreIsActive == false) && (AllumetteScript.RoueIsActive == false) && (AllumetteScript.RocketIsActive == false) && (AllumetteScript.TrainIsActive == false))
			{
				PlayFieldScript.manageFeu(DeltaTime, NbLoopGame);
			}
			else if (GamePhase == 13) PlayFieldScript.manageFeu(DeltaTime, NbLoopGame);
			else if ((VentiloInProgress == true) && ((GameController.VblCounter_Display & 3) == 0)) PlayFieldScript.manageFeu(DeltaTime*0.5f, 1);
		
			AfficheOverlay(NbLoopGame);
		}
		else
		{	
			// While the store is open, the icon counts follow DataOption and touches are
			// debounced.
			if (GAME_handle_button_ventilo >= 0) IconManagerScript.SetValue(GAME_handle_button_ventilo, GameController.DataOption.NbVentilo);
			if (GAME_handle_button_hint >= 0) IconManagerScript.SetValue(GAME_handle_button_hint, GameController.DataOption.NbHint);
			Rebond = true;
		}
		
		// Fan button or AutoVentiloPlease: uses one fan if any remain; otherwise opens the store
		// in fan-only mode on item 18.
		if (GAME_handle_button_ventilo >= 0)
		{
			if ((BoiteAllumetteManagerScript.Active == false) && (TutorialMode == false))
			{
				if ((IconManagerScript.GetPushed(GAME_handle_button_ventilo) == true) || (AutoVentiloPlease == true))
				{
					AutoVentiloPlease = false;
					Beep();
					if (GameController.DataOption.NbVentilo > 0)
					{
						GameController.DataOption.NbVentilo -= 1;
						IconManagerScript.ResetPushed(GAME_handle_button_ventilo);
						IconManagerScript.SetValue(GAME_handle_button_ventilo, GameController.DataOption.NbVentilo);
						StartVentilo();
					}
					else
					{
						IconManagerScript.ResetPushed(GAME_handle_button_ventilo);
						IconManagerScript.SetValue(GAME_handle_button_ventilo, GameController.DataOption.NbVentilo);
						BoiteAllumetteManagerScript.CurrentItem = 18;
						BoiteAllumetteManagerScript.HintOnlyMode = false;
						BoiteAllumetteManagerScript.VentiloOnlyMode = true;
						BoiteAllumetteManagerScript.Begin();
					}
				}
			}
		}

		// Hint button or AutoHintPlease: spends one hint and starts mode HintUsedMode + 1, so a
		// later purchase resumes with the second mode. With no hints left, it opens the store in
		// hint-only mode on item 15.
		if (GAME_handle_button_hint >= 0)
		{
			if ((BoiteAllumetteManagerScript.Active == false) && (VentiloInProgress == false) && (TutorialMode == false))
			{
				if ((IconManagerScript.GetPushed(GAME_handle_button_hint) == true) || (AutoHintPlease == true))
				{
					AutoHintPlease = false;
					Beep();
					if (GameController.DataOption.NbHint > 0)
					{
						GameController.DataOption.NbHint -= 1;
						HintCpt = 0f; HintMode = GameController.DataOption.HintUsedMode + 1; HintPercentage = 0;
						IconManagerScript.ResetPushed(GAME_handle_button_hint);
						IconManagerScript.SetValue(GAME_handle_button_hint, GameController.DataOption.NbHint);
					}
					else
					{
						IconManagerScript.ResetPushed(GAME_handle_button_hint);
						IconManagerScript.SetValue(GAME_handle_button_hint, GameController.DataOption.NbHint);
						BoiteAllumetteManagerScript.CurrentItem = 15;
						BoiteAllumetteManagerScript.HintOnlyMode = true;
						BoiteAllumetteManagerScript.VentiloOnlyMode = false;
						BoiteAllumetteManagerScript.Begin();
					}
				}
			}
		}
		
		// The store opens on a press, or on a shake lasting 0.6 s, while its icon is active. While
		// the icon is inactive the shake timer is cleared, so earlier shaking cannot open the
		// store later.
		if (GAME_handle_button_store >= 0)
		{
			if ((BoiteAllumetteManagerScript.Active == false) && (VentiloInProgress == false))
			{
				if (IconManagerScript.GetActif(GAME_handle_button_store) == true)
				{
					if ((IconManagerScript.GetPushed(GAME_handle_button_store) == true) || (TheJoyScript.ShakeTimeCpt >= 0.6f))
					{
						Beep();
						IconManagerScript.ResetPushed(GAME_handle_button_store);
						BoiteAllumetteManagerScript.VentiloOnlyMode = false;
						BoiteAllumetteManagerScript.HintOnlyMode = false;
						BoiteAllumetteManagerScript.Begin();
					}
				}
				else TheJoyScript.ShakeTime = TheJoyScript.ShakeTimeCpt = 0f;
			}
		}

		return RETURNGAME_OK;
	}
}
