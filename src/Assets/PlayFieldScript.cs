using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class LevelObject
{
	public int type;				// 0..3 match worth type, >=4 special object (which one: GameGame, Level & 7)
	public int col;
	public int ligne;
	public int angle;				// solution layout, degrees
	public int anglemostdifficult;	// starting layout, degrees
}

public class LevelDesign
{
	public int TotalObject;
	public int MinimumPercentage;
	public int MaximumPercentage;
	public LevelObject[] LO = new LevelObject[0];
}

public static class PlayFieldScript
{
	private const float CELL = 4f;					// piece centre: x = col*CELL, z = -ligne*CELL
	private const float CONNECTION = 2.5f;			// two segments closer than this (XZ plane) touch
	private const float BURNRATE = 12000f;			// fuel burnt a second, a segment holds 10000
	private const float PICKDISTANCE = 60f;			// touch radius around a segment, 800x1280 screen
	private const int MAXRECORD = 64;

	private class Flame
	{
		public int Record;
		public int Segment;
		public int Direction;
		public bool Arrive = true;
		public GameObject Obj;
	}

	public static LevelDesign TheLevelDesign = new LevelDesign();

	public static int TotalRecordObject = 0;
	public static int TotalPlaced = 0;
	public static float TimeOut = 0f;
	public static float TimeOutBooster = 0f;			// fan boost window, seconds
	public static int NbSegmentBurned = 0;
	public static int TotalGameSegment = 0;
	public static byte[] LastConfigurationChallenge = new byte[MAXRECORD];

	private static AllumetteScript[] RecordScript = new AllumetteScript[MAXRECORD];
	private static int[] RecordAngle = new int[MAXRECORD];
	private static int[] RecordSolution = new int[MAXRECORD];

	private static List<int> ConnectionFrom = new List<int>();		// record*16 + segment
	private static List<int> ConnectionTo = new List<int>();
	private static List<Flame> Flames = new List<Flame>();

	public static void LoadDesignBinary(ref BinaryReader br)
	{
		// One level record, all little-endian Int32 (a level file is an Int32 level count, then the records):
		//   TotalObject, MinimumPercentage (per-mille), MaximumPercentage (per-mille),
		//   then TotalObject times: type, col, ligne, angle, anglemostdifficult   (12 + 20*TotalObject bytes)
		// type 1..3 = short/medium/long match, >=4 = special object; col/ligne = piece centre (x = col*4, z = -ligne*4);
		// angles in degrees, multiples of 90, 0 = head towards +z (top of the screen), 90 = head towards +x.
		// Record 0 is the piece to light; with every match at `angle` the whole level burns.
		LevelDesign d = new LevelDesign();
		d.TotalObject = br.ReadInt32();
		d.MinimumPercentage = br.ReadInt32();
		d.MaximumPercentage = br.ReadInt32();
		d.LO = new LevelObject[d.TotalObject];
		for (int q = 0; q < d.TotalObject; q++)
		{
			LevelObject o = new LevelObject();
			o.type = br.ReadInt32();
			o.col = br.ReadInt32();
			o.ligne = br.ReadInt32();
			o.angle = br.ReadInt32();
			o.anglemostdifficult = br.ReadInt32();
			d.LO[q] = o;
		}
		// The previous design is replaced only after a full read. If ReadInt32 throws partway
		// through, the old design remains.
		TheLevelDesign = d;
	}

	public static void Reset()
	{
		TotalRecordObject = 0;
		TotalPlaced = 0;
		NbSegmentBurned = 0;
		TotalGameSegment = 0;
		Flames.Clear();
		ConnectionFrom.Clear();
		ConnectionTo.Clear();
	}

	private static void InsertObject(GameObject prefab, int col, int ligne, int angle, float drop, int colortype)
	{
		// C# % keeps the sign, so -90 becomes 270 and 450 becomes 90. The result is always 0..359.
		angle = (angle % 360 + 360) % 360;
		GameObject o = GameController.GetInsertDynamic(prefab, new Vector3(col * CELL, 0f, -ligne * CELL), Quaternion.Euler(0f, angle, 0f), true);
		AllumetteScript s = o.GetComponent<AllumetteScript>();
		s.Init(drop, col, ligne, colortype);

		int solution = angle;
		for (int q = 0; q < TheLevelDesign.TotalObject; q++)
		{
			LevelObject lo = TheLevelDesign.LO[q];
			// The solution comes from the design entry on the same cell, and only when both it and
			// the piece are matches. A later entry overrides an earlier one. Without a match, the
			// placed angle counts as solved.
			if ((lo.col == col) && (lo.ligne == ligne) && (lo.type < 4) && (s.Type < 4)) solution = (lo.angle % 360 + 360) % 360;
		}

		// There are only MAXRECORD (64) slots. TotalRecordObject must stay below 64.
		RecordScript[TotalRecordObject] = s;
		RecordAngle[TotalRecordObject] = angle;
		RecordSolution[TotalRecordObject] = solution;
		TotalRecordObject++;
		TotalPlaced++;
		TotalGameSegment += s.NbSegment;
	}

	private static GameObject MatchPrefab(int type)
	{
		if (type == 2) return GameController.GCO.AllumetteMediumPrefab;
		if (type == 3) return GameController.GCO.AllumetteLongPrefab;
		return GameController.GCO.AllumetteBasePrefab;
	}

	public static void InsertAllumette(int col, int ligne, int type, int angle, bool flag, float drop)
	{
		// the stake (none in the tutorial): type*bet matches, drawn from the colour with the largest stock left first, never more than the stock
		int[] stock = new int[5];
		stock[0] = GameController.DataOption.TotalAllumetteRed - GameController.DataOption.MiseEnJeuAllumetteRed;
		stock[1] = GameController.DataOption.TotalAllumettePink - GameController.DataOption.MiseEnJeuAllumettePink;
		stock[2] = GameController.DataOption.TotalAllumetteBlue - GameController.DataOption.MiseEnJeuAllumetteBlue;
		stock[3] = GameController.DataOption.TotalAllumetteGreen - GameController.DataOption.MiseEnJeuAllumetteGreen;
		stock[4] = GameController.DataOption.TotalAllumetteOrange - GameController.DataOption.MiseEnJeuAllumetteOrange;
		int[] take = new int[5];
		// Tutorial rounds stake nothing. The multiplier counts as at least 1, so a long match
		// (type 3) at bet 2 stakes 6.
		int mise = (GameGameScript.TutorialMode == true) ? 0 : type * Mathf.Max(1, GameController.DataOption.BetMultiplicateur);
		int colortype = -1;

		while (mise > 0)
		{
			int c = 0;
			// Greedy draw from the colour with the most left. For example, with red 5, blue 3 and
			// a stake of 6, take 5 red, then 1 blue, and colortype is red. When every stock is
			// empty, n is 0 and the loop stops with the stake unpaid.
			for (int q = 1; q < 5; q++) if (stock[q] - take[q] > stock[c] - take[c]) c = q;
			int n = Mathf.Min(mise, stock[c] - take[c]);
			if (n <= 0) break;
			take[c] += n;
			mise -= n;
			if (colortype < 0) colortype = c;
		}

		GameController.DataOption.MiseEnJeuAllumetteRed += take[0];
		GameController.DataOption.MiseEnJeuAllumettePink += take[1];
		GameController.DataOption.MiseEnJeuAllumetteBlue += take[2];
		GameController.DataOption.MiseEnJeuAllumetteGreen += take[3];
		GameController.DataOption.MiseEnJeuAllumetteOrange += take[4];

		InsertObject(MatchPrefab(type), col, ligne, angle, drop, Mathf.Max(0, colortype));
	}

	public static void InsertAllumetteChallenge(int col, int ligne, int type, int angle, bool flag, float drop, int colortype)
	{
		InsertObject(MatchPrefab(type), col, ligne, angle, drop, colortype);
	}

	// special objects lie across the screen: wick segment 0 on the right
	public static void InsertCoffre(int col, int ligne, bool flag, float drop, int level)
	{
		// The bonus count is 1 + level/20, capped at 15. Level 45 gives 3, and level 280 and above
		// gives 15.
		GameController.DataOption.CoffreTotalBonus = Mathf.Min(15, 1 + level / 20);
		InsertObject(GameController.GCO.CoffreBasePrefab, col, ligne, 90, drop, 0);
	}

	public static void InsertRoueFortune(int col, int ligne, bool flag, float drop, int level)
	{
		GameController.DataOption.RoueTotalBonus = Mathf.Min(15, 1 + level / 20);
		InsertObject(GameController.GCO.RoueBasePrefab, col, ligne, 90, drop, 0);
	}

	public static void InsertRocket(int col, int ligne, bool flag, float drop)
	{
		InsertObject(GameController.GCO.RocketBasePrefab, col, ligne, 90, drop, 0);
	}

	public static void InsertTrain(int col, int ligne, bool flag, float drop)
	{
		InsertObject(GameController.GCO.TrainBasePrefab, col, ligne, 90, drop, 0);
	}

	public static void InsertFerryWheel(int col, int ligne, bool flag, float drop)
	{
		InsertObject(GameController.GCO.WheelBasePrefab, col, ligne, 90, drop, 0);
	}

	private static bool IsMatch(int i)
	{
		return RecordScript[i].Type < 4;
	}

	private static void Flip(int i, bool direct)
	{
		if (direct == true) RecordScript[i].FlipMeDirect();
		else RecordScript[i].FlipMe();
		// Turning a match end for end adds 180, so 270 becomes 90.
		RecordAngle[i] = (RecordAngle[i] + 180) % 360;
	}

	// a match (among those that can flip, if asked), or -1
	private static int RandomMatch(bool flippable)
	{
		int n = 0;
		for (int i = 0; i < TotalRecordObject; i++) if (IsMatch(i) && ((flippable == false) || RecordScript[i].CanBeFlipped)) n++;
		if (n == 0) return -1;
		// This is a uniform pick. The first pass counts the candidates, and the second returns the
		// n-th.
		n = Random.Range(0, n);
		for (int i = 0; i < TotalRecordObject; i++) if (IsMatch(i) && ((flippable == false) || RecordScript[i].CanBeFlipped)) if (n-- == 0) return i;
		return -1;
	}

	// world -> the game's 800x1280 screen, origin top-left (as GameGame's CheckSafeZoneZ)
	private static Vector3 To2D(Vector3 p)
	{
		Camera cam = GameController.TheCamera.camera;
		Vector3 r = cam.WorldToScreenPoint(p);
		// Screen y grows upwards, so it is flipped to the top-left origin. A point at the bottom
		// edge maps to y 1280.
		return new Vector3(r.x / cam.pixelWidth * SpriteRenderer.PROJECTION_SCREEN_SIZE_WIDTH, (1f - r.y / cam.pixelHeight) * SpriteRenderer.PROJECTION_SCREEN_SIZE_HEIGHT, 1f);
	}

	// the touched piece: nearest segment on screen, among flippable matches (mode 0), pieces with an unburnt head (1), matches (2)
	private static int PickRecord(int x, int y, int mode)
	{
		int best = -1;
		// Touches farther than PICKDISTANCE from every segment give -1. Ties keep the piece found
		// first.
		float bestd = PICKDISTANCE;
		for (int i = 0; i < TotalRecordObject; i++)
		{
			AllumetteScript s = RecordScript[i];
			if ((mode != 1) && (IsMatch(i) == false)) continue;
			if ((mode == 0) && (s.CanBeFlipped == false)) continue;
			if ((mode == 1) && (s.IsSouffre(0) == false)) continue;
			for (int q = 0; q < s.NbSegment; q++)
			{
				float d = (To2D(s.GetPosFeuSegment(q)) - new Vector3(x, y, 1f)).magnitude;
				if (d < bestd)
				{
					bestd = d;
					best = i;
				}
			}
		}
		return best;
	}

	public static void FlipAllumette(int x, int y)
	{
		int i = PickRecord(x, y, 0);
		if (i >= 0) Flip(i, false);
	}

	private static void KeepConfiguration(byte[] dest)
	{
		// Each byte is 0..3, the angle in quarter turns. For example, 270 gives 3.
		for (int i = 0; i < TotalRecordObject; i++) dest[i] = (byte)(RecordAngle[i] / 90);
	}

	public static void KeepLastConfiguration()
	{
		KeepConfiguration(GameController.DataOption.LastConfiguration);
	}

	public static void KeepLastConfigurationChallenge()
	{
		KeepConfiguration(LastConfigurationChallenge);
	}

	// true when every match already lies as the solution (the first hint would show nothing)
	public static bool DoWeSkipFirstHint()
	{
		bool match = false;
		for (int i = 0; i < TotalRecordObject; i++)
		{
			if (IsMatch(i) == false) continue;
			// This gives up at the first match off its solution. A field with no matches gives
			// false.
			if (RecordAngle[i] != RecordSolution[i]) return false;
			match = true;
		}
		return match;
	}

	public static void FlipAllumetteRandomSingle()
	{
		int i = RandomMatch(false);
		if (i >= 0) Flip(i, true);
	}

	// n<0: flip a random match; n>=0: bring record n to its solution, false while it is busy
	public static bool FlipAllumetteRandom(int n)
	{
		if (n < 0)
		{
			n = RandomMatch(true);
			if (n >= 0) Flip(n, false);
			return n >= 0;
		}
		// True means the caller can move on, either because there is nothing to do or because the
		// flip happened. False only means the match cannot flip right now.
		if ((IsMatch(n) == false) || (RecordAngle[n] == RecordSolution[n])) return true;
		if (RecordScript[n].CanBeFlipped == false) return false;
		Flip(n, false);
		return true;
	}

	// n=0: where to light (head of record 0), n<0: the head of a random piece; 800x1280 screen, z=1
	public static bool GetAllumetteStartRandom(int n, ref Vector3 p)
	{
		if (n < 0) n = Random.Range(0, TotalRecordObject);
		p = To2D(RecordScript[n].GetPosFeuSegment(0));
		return true;
	}

	public static Vector3 BestTutoMatchiiz2DPos(int n)
	{
		return To2D(RecordScript[n].GetPosFeuSegment(0));
	}

	public static bool StartTheFire(int x, int y, out int idx, out Vector3 pos)
	{
		idx = PickRecord(x, y, 1);
		pos = Vector3.zero;
		if (idx < 0) return false;
		pos = RecordScript[idx].GetPosFeuSegment(0);
		return true;
	}

	public static bool StartTheFireHint(out int idx, out Vector3 pos)
	{
		idx = 0;
		pos = RecordScript[0].GetPosFeuSegment(0);
		return RecordScript[0].IsSouffre(0);
	}

	public static void BuildAllConnection()
	{
		ConnectionFrom.Clear();
		ConnectionTo.Clear();
		for (int i = 0; i < TotalRecordObject; i++)
			for (int j = 0; j < TotalRecordObject; j++)
				if (i != j)
					for (int a = 0; a < RecordScript[i].NbSegment; a++)
						for (int b = 0; b < RecordScript[j].NbSegment; b++)
						{
							Vector3 d = RecordScript[i].GetPosFeuSegment(a) - RecordScript[j].GetPosFeuSegment(b);
							d.y = 0f;
							if (d.magnitude < CONNECTION)
							{
								// Pairs are directed. Both i→j and j→i are stored, since both
								// orders are looped. Only XZ distance counts, so height
								// differences never block a connection.
								ConnectionFrom.Add(i * 16 + a);
								ConnectionTo.Add(j * 16 + b);
							}
						}
	}

	// a flame on `segment` of `record`, burning towards segment+direction (fromrecord/fromsegment: what lit it, 0,0 for the striker)
	public static void DemarreFeu(int fromrecord, int fromsegment, int segment, int direction, int record)
	{
		if (RecordScript[record].SegmentCanBurn(segment) == false) return;
		// There is at most one flame per segment of a record, so relighting a burning segment does
		// nothing.
		foreach (Flame f in Flames) if ((f.Record == record) && (f.Segment == segment)) return;

		Flame fl = new Flame();
		fl.Record = record;
		fl.Segment = segment;
		fl.Direction = direction;
		// The pool may return null, so every use of Obj checks for it.
		fl.Obj = GameController.FromDynamic(GameScript.IndexDynamicFlamme, 64);
		if (fl.Obj != null) fl.Obj.SetActive(true);
		Flames.Add(fl);
	}

	// lights what touches the flame's segment: heads only, or (fan) any segment still unburnt, both ways
	private static void Spread(Flame fl, bool boost)
	{
		// Key is record*16 + segment, so segment indexes must stay under 16 or keys collide. For
		// example, record 3, segment 5 gives key 53, which decodes as 53/16 = 3 and 53%16 = 5.
		int key = fl.Record * 16 + fl.Segment;
		for (int c = 0; c < ConnectionFrom.Count; c++)
		{
			if (ConnectionFrom[c] != key) continue;
			int r = ConnectionTo[c] / 16;
			int t = ConnectionTo[c] % 16;
			if (boost == true)
			{
				DemarreFeu(fl.Record, fl.Segment, t, 1, r);
				// With the fan, the touched segment burns both ways: forward from t and backward
				// from t-1.
				DemarreFeu(fl.Record, fl.Segment, t - 1, -1, r);
			}
			else if (RecordScript[r].IsSouffre(t) == true) DemarreFeu(fl.Record, fl.Segment, t, (t == 0) ? 1 : -1, r);
		}
	}

	public static void manageFeu(float dt, int nbLoop)
	{
		// while the fan blows, GameGame calls this every 4th frame with dt/2: the boost burns 8 times as fast
		int value = (int)(BURNRATE * dt * ((TimeOutBooster > 0f) ? 8f : 1f));
		TimeOutBooster -= dt;

		for (int l = 0; l < nbLoop; l++)
		{
			int f = 0;
			// Spread can append flames while this loop runs, and Count is re-read each turn, so a
			// newly lit flame is handled in the same pass.
			while (f < Flames.Count)
			{
				Flame fl = Flames[f];
				AllumetteScript s = RecordScript[fl.Record];
				// A flame spreads once, when it reaches a segment, and does so before that segment
				// starts burning.
				if (fl.Arrive == true)
				{
					fl.Arrive = false;
					if (fl.Obj != null) fl.Obj.transform.position = s.GetPosFeuSegment(fl.Segment);
					Spread(fl, false);
				}
				if (s.ManageFeu(fl.Segment, value) == true)
				{
					int n = fl.Segment + fl.Direction;
					// The flame moves on only if ValidSegment hands n back unchanged and that
					// segment can still burn. Otherwise the flame ends and its object is hidden.
					if ((s.ValidSegment(n) == n) && s.SegmentCanBurn(n))
					{
						fl.Segment = n;
						fl.Arrive = true;
					}
					else
					{
						if (fl.Obj != null) fl.Obj.SetActive(false);
						Flames.RemoveAt(f);
						// The next flame has moved into slot f, so f is not advanced here.
						continue;
					}
				}
				f++;
			}
		}

		// TimeOut stays at 1 while any flame lives, and only counts down once all have gone out.
		if (Flames.Count > 0) TimeOut = 1f;
		else TimeOut -= dt;
	}

	public static void BoostAllFeu()
	{
		// The count is taken before spreading so that flames lit by the boost are not boosted
		// again in this call.
		int nb = Flames.Count;
		for (int f = 0; f < nb; f++) Spread(Flames[f], true);
		for (int i = 0; i < TotalRecordObject; i++) if (RecordScript[i].Type == 8) RecordScript[i].BoostCharbon();
		if (TimeOut < 1f) TimeOut = 1f;
		TimeOutBooster = 0.5f;
	}

	// true when leaving the level, false when the round ends: the same here
	public static void KillAllFlame(bool now)
	{
		foreach (Flame f in Flames) if (f.Obj != null) f.Obj.SetActive(false);
		Flames.Clear();
	}

	// world centre of the field (both ends of every piece)
	public static Vector3 GetCenterScreen()
	{
		if (TotalRecordObject == 0) return Vector3.zero;
		// The bounds are seeded from a real point so that Min/Max never start from the origin.
		Vector3 min = RecordScript[0].GetPosFeuSegment(0);
		Vector3 max = min;
		for (int i = 0; i < TotalRecordObject; i++)
		{
			min = Vector3.Min(min, Vector3.Min(RecordScript[i].GetPosFeuSegment(0), RecordScript[i].GetPosFeuSegment(RecordScript[i].NbSegment - 1)));
			max = Vector3.Max(max, Vector3.Max(RecordScript[i].GetPosFeuSegment(0), RecordScript[i].GetPosFeuSegment(RecordScript[i].NbSegment - 1)));
		}
		Vector3 c = (min + max) * 0.5f;
		c.y = 0f;
		return c;
	}

	public static Vector3 GetStartCamPos()
	{
		return GetCenterScreen() + new Vector3(0f, 50f, 0f);
	}

	// every piece end on screen clear of the HUD (top band, icon row)
	public static bool CamInSafeZone()
	{
		for (int i = 0; i < TotalRecordObject; i++)
		{
			// The step is NbSegment-1, so only the two ends are tested. For example, with 5
			// segments q is 0, then 4.
			for (int q = 0; q < RecordScript[i].NbSegment; q += RecordScript[i].NbSegment - 1)
			{
				Vector3 p = To2D(RecordScript[i].GetPosFeuSegment(q));
				// The margins are 20 px on each side, 160 px at the top and 160 px at the bottom
				// (1280 - 1120).
				if ((p.x < 20f) || (p.x > 780f) || (p.y < 160f) || (p.y > 1120f)) return false;
			}
		}
		return true;
	}

	public static void OutlineAllumette(int i, bool on)
	{
		if ((i < TotalRecordObject) && IsMatch(i)) RecordScript[i].SetOutline(on);
	}

	public static bool RevealAllumette(int i, int colour)
	{
		if ((i < TotalRecordObject) && IsMatch(i)) return RecordScript[i].RevealColor(colour);
		return false;
	}

	public static int ChooseAllumette(int x, int y, int colour)
	{
		int i = PickRecord(x, y, 2);
		// 0 is returned when no match lies under the touch.
		if (i < 0) return 0;
		return RecordScript[i].SwitchOutline(colour);
	}
}
