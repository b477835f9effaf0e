using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PlayFieldTests
{
	// A new game on level 2 of Ldata4 (the pack of a new player), played from GameScript's level phase as the title's
	// Play button leads to it; `setup` sets the save before the level starts.
	static void StartLevel(Action setup)
	{
		Environment.SetEnvironmentVariable("MATCHIIZ_DATA", Path.Combine(Path.GetTempPath(), "matchiiz-playfield-" + Guid.NewGuid()));
		Scene.Load();
		Until(() => Scene.Phase >= 90);
		GameController.DataOption.Level = 2;
		GameController.DataOption.Par5 = 3;
		GameGameScript.TutorialModeFinish = true;
		setup();
		typeof(GameScript).GetField("GamePhase", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
		typeof(GameScript).GetField("GamePhaseSub", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
		Until(() => GamePhase() == 1);
		Scene.Frames(2);
	}

	static int GamePhase()
	{
		return (int)typeof(GameGameScript).GetField("GamePhase", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
	}

	static void Until(Func<bool> done)
	{
		for (int i = 0; i < 3000 && !done(); i++) Scene.Frames(1);
		Assert.True(done());
	}

	static AllumetteScript Piece(int i)
	{
		return GameController.DynamicObject[GameScript.IndexDynamicAllumette + i].GetComponent<AllumetteScript>();
	}

	// A tap where segment `seg` of piece i shows on screen (the game's 800x1280 layout, origin top-left).
	static void Tap(int i, int seg)
	{
		Camera cam = GameController.TheCamera.camera;
		Vector3 p = cam.WorldToScreenPoint(Piece(i).GetPosFeuSegment(seg));
		Scene.Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", p.x / cam.pixelWidth * 800f, (1f - p.y / cam.pixelHeight) * 1280f));
	}

	static LevelDesign Level2()
	{
		BinaryReader r = new BinaryReader(new MemoryStream(GameController.GCO.Ldata4.bytes));
		r.ReadInt32();
		PlayFieldScript.LoadDesignBinary(ref r);
		PlayFieldScript.LoadDesignBinary(ref r);
		return PlayFieldScript.TheLevelDesign;
	}

	[Fact]
	public void LevelLoadsWithItsStakeAndATouchFlipsTheMatch()
	{
		StartLevel(() =>
		{
			GameController.DataOption.TotalAllumetteRed = 4;
			GameController.DataOption.TotalAllumetteBlue = 5;
			GameController.DataOption.BetMultiplicateur = 2;
		});
		LevelDesign design = Level2();
		int cost = 0;
		foreach (LevelObject o in design.LO) cost += o.type;

		// every piece of the level, staked at cost x bet from the two colours held, never more than each holds
		Assert.Equal(design.TotalObject, PlayFieldScript.TotalRecordObject);
		Assert.Equal(cost, GameController.DataOption.LevelValeurAllumette);
		int red = GameController.DataOption.MiseEnJeuAllumetteRed, blue = GameController.DataOption.MiseEnJeuAllumetteBlue;
		Assert.Equal(cost * 2, red + blue);
		Assert.InRange(red, 0, 4);
		Assert.InRange(blue, 0, 5);
		Assert.Equal(4 - red, GameController.DataOption.TotalAllumetteRed);
		Assert.Equal(5 - blue, GameController.DataOption.TotalAllumetteBlue);
		Assert.Equal(0, GameController.DataOption.MiseEnJeuAllumettePink + GameController.DataOption.MiseEnJeuAllumetteGreen + GameController.DataOption.MiseEnJeuAllumetteOrange);
		for (int i = 0; i < design.TotalObject; i++) Assert.Contains(Piece(i).TheColorType, new[] { 0, 2 });

		// a touch on match 1 turns it end for end, and the saved layout follows
		Vector3 head = Piece(1).GetPosFeuSegment(0), tail = Piece(1).GetPosFeuSegment(Piece(1).NbSegment - 1);
		byte saved = GameController.DataOption.LastConfiguration[1];
		Tap(1, 2);
		Assert.Equal((saved + 2) % 4, GameController.DataOption.LastConfiguration[1]);
		Until(() => Piece(1).CanBeFlipped);
		Assert.True((Piece(1).GetPosFeuSegment(0) - tail).magnitude < 1f);
		Assert.True((Piece(1).GetPosFeuSegment(Piece(1).NbSegment - 1) - head).magnitude < 1f);
	}

	[Fact]
	public void FireFromTheFirstMatchRunsHeadToHeadAndStopsAtTheMatchTurnedRound()
	{
		// continuing the level: every match as the solution (a chain, each head on the last one's tail) but the last,
		// turned round: its tail meets the chain, its head points away
		LevelDesign design = null;
		int last = 0;
		StartLevel(() =>
		{
			GameController.DataOption.TotalAllumetteRed = 50;
			design = Level2();
			last = design.TotalObject - 1;
			for (int i = 0; i <= last; i++) GameController.DataOption.LastConfiguration[i] = (byte)(design.LO[i].angle / 90);
			GameController.DataOption.LastConfiguration[last] ^= 2;
			GameController.DataOption.LevelLoaded = 1;
			GameController.DataOption.WePaidForTheLevel = 1;
		});

		Scene.Run("tap 550 1200");      // the matchbox: the striker comes
		Until(() => GamePhase() == 2 && !GameGameScript.AllumetteStarterBusy);
		Tap(0, 0);                      // light match 0's head
		Until(() => GamePhase() == 3);
		Until(() => GamePhase() == 4);

		// every match before the last burnt whole, the last not caught; the fire went out and the round ended on that share
		Assert.True(PlayFieldScript.TimeOut <= 0f);
		int burnt = 0;
		for (int i = 0; i < last; i++)
		{
			for (int q = 0; q < Piece(i).NbSegment; q++) Assert.False(Piece(i).SegmentCanBurn(q));
			burnt += Piece(i).NbSegment;
		}
		for (int q = 0; q < Piece(last).NbSegment; q++) Assert.True(Piece(last).SegmentCanBurn(q));
		Assert.Equal(burnt, PlayFieldScript.NbSegmentBurned);
		int share = burnt * 1000 / PlayFieldScript.TotalGameSegment;
		Until(() => GameGameScript.CurrentPercentage == share);
	}
}
