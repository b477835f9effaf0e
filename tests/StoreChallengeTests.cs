using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The store (J10), the "Dare me" offer (J23), the timed challenge (J24) and the congratulations (J26), played from a
// fresh game through the player's commands; the rules they rest on: the store's clamps, Trade(), the challenge cost.
public class StoreChallengeTests
{
	static object Private(Type t, string name)
	{
		return t.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
	}

	static void Until(Func<bool> done)
	{
		for (int i = 0; i < 3000 && !done(); i++) Scene.Frames(1);
		Assert.True(done());
	}

	// the icon is on screen and can be pressed
	static bool Shown(int sprite)
	{
		foreach (IconManagerScript.Icon i in IconManagerScript.ListeIcon) if (i.Spr == sprite && i.Visible && i.Actif) return true;
		return false;
	}

	static bool Sounding(AudioClip clip)
	{
		foreach (GameObject s in GameController.PoolAudioSource) if (s.audio.clip == clip && s.audio.isPlaying) return true;
		return false;
	}

	static AllumetteScript Piece(int i)
	{
		return GameController.DynamicObject[GameScript.IndexDynamicAllumette + i].GetComponent<AllumetteScript>();
	}

	// a tap where a point of the board shows, through the game's camera (800x1280 layout, origin top-left)
	static void Tap(Vector3 world)
	{
		Camera cam = GameController.TheCamera.camera;
		Vector3 p = cam.WorldToScreenPoint(world);
		Game.Play(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", p.x / cam.pixelWidth * 800f, (1f - p.y / cam.pixelHeight) * 1280f));
	}

	static int Red { get { return GameController.DataOption.TotalAllumetteRed; } }

	// Title with the given stock, then the store by its icon, the box open
	static void StoreFromTitle(int red, int blue, int green, int orange, int pink)
	{
		Game.Start();
		Game.ToTitle();
		GameController.DataOption.TotalAllumetteRed = red;
		GameController.DataOption.TotalAllumetteBlue = blue;
		GameController.DataOption.TotalAllumetteGreen = green;
		GameController.DataOption.TotalAllumetteOrange = orange;
		GameController.DataOption.TotalAllumettePink = pink;
		Game.Play("tap 400 920");
		Until(() => BoiteAllumetteScript.Phase == 5);
	}

	// a tap on a store button, then the box spins until it stops and opens again
	static void StoreTap(string button)
	{
		Game.Play("tap " + button);
		Until(() => BoiteAllumetteScript.Phase == 5);
	}

	// A saved game short of matches on `level`: Title Play -> level intro Play -> TooShort -> Return. With nothing to
	// play, the return offers the challenge half of the time, once a run: each new run rolls again (the engine's
	// generator starts the same each run, so a few of its numbers are drawn first).
	static void DareMeFromTooShort(int level, int completed)
	{
		for (int roll = 0; ; roll++)
		{
			Game.Start();
			Game.ToTitle();
			GameController.DataOption.Level = level;
			GameController.DataOption.CompletetedGame = completed;
			GameController.DataOption.TotalAllumetteRed = 1;
			Game.Play("tap 400 640\nframes 30\ntap 400 1185\nframes 30");
			Assert.Equal(102, Scene.Phase);
			for (int i = 0; i < roll; i++) UnityEngine.Random.Range(1, 100);
			Game.Play("tap 650 1150\nframes 30");
			if (Scene.Phase == 105) break;
			Assert.Equal(99, Scene.Phase);
			Assert.True(roll < 10);
		}
		Until(() => Shown(170));
	}

	static int LevelPhase() { return (int)Private(typeof(GameGameScript), "GamePhase"); }

	// A saved game in the middle of a paid level, every match as its solution: resumed from Title, lit at match 0's head,
	// burnt whole, then Continue (`roll`: numbers of the engine's generator drawn first, as above).
	static void PassLevel(int level, int roll)
	{
		Game.Start();
		Game.ToTitle();
		GameController.DataOption.Level = level;
		GameController.DataOption.TotalAllumetteRed = 100;
		GameController.DataOption.ChallengeCounter = 1;
		BinaryReader r = new BinaryReader(new MemoryStream(GameGameScript.GetLdata()));
		r.ReadInt32();
		for (int i = 0; i < level; i++) PlayFieldScript.LoadDesignBinary(ref r);
		for (int i = 0; i < PlayFieldScript.TheLevelDesign.TotalObject; i++) GameController.DataOption.LastConfiguration[i] = (byte)(PlayFieldScript.TheLevelDesign.LO[i].angle / 90);
		GameController.DataOption.LevelLoaded = 1;
		GameController.DataOption.WePaidForTheLevel = 1;
		Game.Play("tap 400 640");
		Until(() => LevelPhase() == 1);
		Game.Play("tap 550 1200");
		Until(() => LevelPhase() == 2 && !GameGameScript.AllumetteStarterBusy);
		Tap(Piece(0).GetPosFeuSegment(0));
		Until(() => Shown(36));
		for (int i = 0; i < roll; i++) UnityEngine.Random.Range(0, 100);
		Game.Play("tap 650 1200\nframes 10");
	}

	[Fact]
	public void StoreFromTheTitleIconGivesNothingUnpaidAndTwoHintsWhenPaid()
	{
		StoreFromTitle(45, 0, 0, 0, 0);
		Game.Play("tap 160 388");                       // the hints: item 15, 2 hints
		Assert.Equal(15, BoiteAllumetteManagerScript.CurrentItem);

		// billing answers -1: the box stops, "bad" sound, nothing given
		Assert.False(Sounding(GameController.GCO.SOUND_bad));
		Game.Play("tap 400 1175\nframes 3");
		Assert.Contains("buy item 15", Game.Out.ToString());
		Assert.True(Sounding(GameController.GCO.SOUND_bad));
		Until(() => BoiteAllumetteScript.Phase == 5);
		Assert.Equal(1, GameController.DataOption.NbHint);
		Assert.Equal(0, GameController.DataOption.Par7);

		// paid: +2 hints, the player has paid (no more ads), saved
		GooglePlayDownloader.BuyAnswer = 1 + 15;
		StoreTap("400 1175");
		Assert.Equal(3, GameController.DataOption.NbHint);
		Assert.Equal(1, GameController.DataOption.Par7);
		Assert.Equal(-1, GameController.DataOption.CurrentAB);

		Game.Play("tap 650 1175");                      // back
		Until(() => !BoiteAllumetteManagerScript.Active);
		Assert.Equal(100, Scene.Phase);
		Game.Start(Environment.GetEnvironmentVariable("MATCHIIZ_DATA"));   // the next run reads the save
		Game.Play("frames 1");
		Assert.Equal(3, GameController.DataOption.NbHint);
		Assert.Equal(1, GameController.DataOption.Par7);
	}

	[Fact]
	public void StoreOpenedByShakingTradesAColourAndSetsAnOwnedSticker()
	{
		Game.Start();
		Game.ToTitle();
		GameController.DataOption.TotalAllumetteRed = 300;
		GameController.DataOption.Sticker2 = 1;         // owned, not on the box
		Game.Play("shake 30");
		Until(() => BoiteAllumetteScript.Phase == 5);

		// blue, trade only: 100 of the stock for 50 blue
		Game.Play("tap 400 144");
		Assert.True(Shown(174));
		StoreTap("150 1175");
		Assert.Equal(200, Red);
		Assert.Equal(50, GameController.DataOption.TotalAllumetteBlue);

		// the stickers: 1 (on the box), then 2, owned: "set" puts it on the box
		Game.Play("tap 400 388\ntap 400 388");
		Assert.Equal(22, BoiteAllumetteManagerScript.CurrentItem);
		Assert.True(Shown(178));
		StoreTap("400 1175");
		Assert.Equal(1, GameController.DataOption.CurrentSticker);
		Assert.Equal(250, GameGameScript.MyTotalAllumette());
		Assert.DoesNotContain("buy item", Game.Out.ToString());   // neither trade nor set asks the billing
		Assert.Equal(0, GameController.DataOption.Par7);           // nor counts as a purchase (ads stay on)

		Game.Play("back");
		Until(() => !BoiteAllumetteManagerScript.Active);
		Assert.Equal(100, Scene.Phase);
	}

	[Fact]
	public void StoreClampsColoursAt9999AndHintsAndFansAt99()
	{
		StoreFromTitle(9900, 0, 0, 0, 0);
		GameController.DataOption.NbHint = 98;
		GameController.DataOption.NbVentilo = 99;

		Assert.Equal(0, BoiteAllumetteManagerScript.CurrentItem);   // red 200
		GooglePlayDownloader.BuyAnswer = 1 + 0;
		StoreTap("400 1175");
		Assert.Equal(9999, Red);

		Game.Play("tap 160 388");                       // hints 2
		GooglePlayDownloader.BuyAnswer = 1 + 15;
		StoreTap("400 1175");
		Assert.Equal(99, GameController.DataOption.NbHint);

		Game.Play("tap 640 388");                       // fans 1
		GooglePlayDownloader.BuyAnswer = 1 + 18;
		StoreTap("400 1175");
		Assert.Equal(99, GameController.DataOption.NbVentilo);
	}

	[Fact]
	public void TradeTakesRedFirstThenTheOtherColoursInTurnAndIsRefusedWhenShort()
	{
		StoreFromTitle(50, 50, 50, 50, 50);
		Game.Play("tap 400 388\ntap 400 388");          // sticker 2, not owned: trade for 200
		Assert.Equal(22, BoiteAllumetteManagerScript.CurrentItem);
		StoreTap("150 1175");
		Assert.Equal(1, GameController.DataOption.Sticker2);
		Assert.Equal(1, GameController.DataOption.CurrentSticker);
		// all 50 red, then 150 one at a time: blue, green, orange, pink, blue ...
		Assert.Equal(0, Red);
		Assert.Equal(12, GameController.DataOption.TotalAllumetteBlue);
		Assert.Equal(12, GameController.DataOption.TotalAllumetteGreen);
		Assert.Equal(13, GameController.DataOption.TotalAllumetteOrange);
		Assert.Equal(13, GameController.DataOption.TotalAllumettePink);

		// sticker 3 for 200 with 50 left: "bad" sound, nothing taken, the box does not spin
		Game.Play("tap 400 388");
		Assert.Equal(23, BoiteAllumetteManagerScript.CurrentItem);
		Assert.False(Sounding(GameController.GCO.SOUND_bad));
		Game.Play("tap 150 1175");
		Assert.True(Sounding(GameController.GCO.SOUND_bad));
		Assert.Equal(5, BoiteAllumetteScript.Phase);
		Assert.Equal(50, GameGameScript.MyTotalAllumette());
		Assert.Equal(0, GameController.DataOption.Sticker3);
		Assert.Equal(1, GameController.DataOption.CurrentSticker);
	}

	[Fact]
	public void DareMeIsRefusedWithoutEnoughMatchesAndNoGoesBack()
	{
		DareMeFromTooShort(7, 0);
		Assert.Equal(20, SelectChallengeScript.CostChallenge);

		Assert.False(Sounding(GameController.GCO.SOUND_bad));
		Game.Play("tap 650 1150");                      // yes, with 1 match
		Assert.True(Sounding(GameController.GCO.SOUND_bad));
		Assert.Equal(1, GameGameScript.MyTotalAllumette());
		Assert.Equal(105, Scene.Phase);
		Assert.True(Shown(170));

		Game.Play("tap 150 1150\nframes 5");            // no: where TooShort's return was going
		Assert.Equal(99, Scene.Phase);
	}

	[Fact]
	public void ChallengeCostsFiveMatchesForEveryFiveLevelsUpTo200()
	{
		DareMeFromTooShort(100, 0);
		Assert.Equal(105, SelectChallengeScript.CostChallenge);
		DareMeFromTooShort(250, 1);                     // level 500 of the game
		Assert.Equal(200, SelectChallengeScript.CostChallenge);
	}

	[Fact]
	public void DareMeAfterALevelIsPaidAndAWonChallengeOpensTheChest()
	{
		for (int roll = 0; ; roll++)
		{
			PassLevel(2, roll);                         // level 3 now, the challenge counter at 0: 41 % of dares
			if (Scene.Phase == 105) break;
			Assert.Equal(101, Scene.Phase);
			Assert.True(roll < 10);
		}
		Until(() => Shown(170));
		int stock = GameGameScript.MyTotalAllumette();
		Assert.Equal(20, SelectChallengeScript.CostChallenge);

		// yes: the cost counts down from the stock, then the power bar; stopping it spins the wheel -> a challenge
		Game.Play("tap 650 1150");
		Until(() => (byte)Private(typeof(SelectChallengeScript), "ThePhase") == 6);
		Assert.Equal(stock - 20, GameGameScript.MyTotalAllumette());
		Game.Play("frames 5\ntap 400 900");
		Until(() => Scene.Phase == 106);
		Assert.Equal(2, GameController.DataOption.ChallengeLevel);   // challenge level 1 is played
		// clock, turns or percent (not the colour hunt): flipping the middle match then lighting the first wins each
		Assert.Contains(SelectChallengeScript.ChallengeChoice, new[] { 1, 2, 4 });

		Until(() => (int)Private(typeof(TimeChallengeScript), "GamePhase") == 1);
		byte before = PlayFieldScript.LastConfigurationChallenge[1];
		Game.Play("frames 2");
		Tap(Piece(1).GetPosFeuSegment(1));
		Assert.Equal((before + 2) % 4, PlayFieldScript.LastConfigurationChallenge[1]);
		Until(() => Shown(103) && Piece(1).CanBeFlipped);
		Game.Play("tap 550 1200");
		Until(() => (int)Private(typeof(TimeChallengeScript), "GamePhase") == 2 && !GameGameScript.AllumetteStarterBusy);
		Tap(Piece(0).GetPosFeuSegment(0));
		Until(() => Shown(36));
		Assert.True(TimeChallengeScript.WeFinishChallenge);
		Game.Play("tap 650 1200\nframes 5");
		Assert.Equal(107, Scene.Phase);
	}

	[Fact]
	public void PassingLevel250ShowsTheCongratulationsThenNextGoesToLevel1()
	{
		PassLevel(250, 0);
		Assert.Equal(103, Scene.Phase);
		Assert.Equal(1, GameController.DataOption.Level);
		Assert.Equal(1, GameController.DataOption.CompletetedGame);
		Assert.Contains("screen CONGRAT", Game.Out.ToString());
		Game.Play("frames 30\ntap 400 1185\nframes 5");
		Assert.Equal(101, Scene.Phase);
	}
}
