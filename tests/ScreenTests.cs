using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The screens around a level: the level intro (ShowLevelScript), the interstitial ad (AdScript), the golden chest
// (OldCoffreScript) and the achievements (AchievementManagerScript).
public class ScreenTests
{
	static void Until(Func<bool> done)
	{
		for (int i = 0; i < 3000 && !done(); i++) Scene.Frames(1);
		Assert.True(done());
	}

	static object Field(Type t, string name)
	{
		return t.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
	}

	static void SetField(Type t, string name, int v)
	{
		t.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, v);
	}

	// From the title (a saved game on level 2: no tutorial) to the level intro.
	static void ToLevelIntro(int matches)
	{
		Game.Start();
		Game.ToTitle();
		GameController.DataOption.Level = 2;
		GameController.DataOption.TotalAllumetteRed = matches;
		Game.Play("tap 400 640\nframes 10");
		Assert.Equal(101, Scene.Phase);
	}

	[Fact]
	public void TheBetChosenOnTheLevelIntroIsWhatTheLevelStakes()
	{
		ToLevelIntro(0);
		int cost = GameController.DataOption.LevelValeurAllumette;
		Assert.True(cost > 0);
		GameController.DataOption.TotalAllumetteRed = cost * 3;

		// x3 taken; x4 costs more than the stock: refused; then Play
		Game.Play("tap 500 870\nframes 5\ntap 690 870\nframes 5\ntap 400 1185\nframes 10");
		Assert.Equal(0, Scene.Phase);
		Assert.Equal(3, GameController.DataOption.BetMultiplicateur);
		Assert.Equal(cost, GameController.DataOption.LevelValeurAllumette);
		GameController.OptionS d = GameController.DataOption;
		Assert.Equal(cost * 3, d.MiseEnJeuAllumetteRed + d.MiseEnJeuAllumettePink + d.MiseEnJeuAllumetteBlue + d.MiseEnJeuAllumetteGreen + d.MiseEnJeuAllumetteOrange);
		Assert.Equal(0, GameGameScript.MyTotalAllumette());
	}

	[Fact]
	public void BackOnTheLevelIntroReturnsToTheTitle()
	{
		ToLevelIntro(100);
		Game.Play("back\nframes 10");
		Assert.Equal(100, Scene.Phase);
		Assert.False(Host.QuitRequested);
		Assert.Equal(100, GameGameScript.MyTotalAllumette());
		Assert.Equal(0, GameController.DataOption.WePaidForTheLevel);
	}

	[Fact]
	public void AnAdReadyIsShownAfterTheLevelAndNoneIsSkipped()
	{
		// at the start no ad is loaded yet: skipped
		ToLevelIntro(100);
		Assert.DoesNotContain("ad interstitial shown", Game.Out.ToString());

		// Play on the title started the preloading; the last free attempt is burnt in this level
		GameController.DataOption.Par6 = 1;
		Game.Play("frames 330\ntap 400 1185");
		Until(() => (int)Field(typeof(GameGameScript), "GamePhase") == 1);
		Game.Play("frames 2\ntap 550 1200");
		Until(() => (int)Field(typeof(GameGameScript), "GamePhase") == 2 && !GameGameScript.AllumetteStarterBusy);
		Camera cam = GameController.TheCamera.camera;
		Vector3 p = cam.WorldToScreenPoint(GameController.DynamicObject[GameScript.IndexDynamicAllumette].GetComponent<AllumetteScript>().GetPosFeuSegment(0));
		Scene.Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", p.x / cam.pixelWidth * 800f, (1f - p.y / cam.pixelHeight) * 1280f));
		Until(() => (int)Field(typeof(GameGameScript), "GamePhase") == 4);

		// continue or retry (both at 650,1200), then the ad, then the next level's intro
		Until(() => Array.Exists(IconManagerScript.ListeIcon, i => i.Spr == 36 || i.Spr == 37));
		Game.Play("tap 650 1200");
		Until(() => Scene.Phase == 101);
		Assert.Equal(2, Game.Out.ToString().Split("ad interstitial shown").Length);   // shown once
	}

	[Fact]
	public void TheGoldenChestPaysThePrizeTheChallengeDrew()
	{
		string data = Path.Combine(Path.GetTempPath(), "matchiiz-chest-" + Guid.NewGuid());
		Game.Start(data);
		Until(() => Scene.Phase >= 90);
		// a won challenge that cost 50 and drew matches, then back to the title
		SelectChallengeScript.CostChallenge = 50;
		SelectChallengeScript.ChallengeCadeau = 1;
		SetField(typeof(GameScript), "AfterChallengeJump", 100);
		SetField(typeof(GameScript), "GamePhaseSub", 0);
		SetField(typeof(GameScript), "GamePhase", 107);
		int red = GameController.DataOption.TotalAllumetteRed;
		Game.Play("frames 30");
		Assert.Equal(107, Scene.Phase);
		Assert.Equal(red + 100, GameController.DataOption.TotalAllumetteRed);

		Game.Play("tap 400 1185\nframes 5");
		Assert.Equal(100, Scene.Phase);
		Game.Start(data);       // kept in the save
		Scene.Frames(1);
		Assert.Equal(red + 100, GameController.DataOption.TotalAllumetteRed);
	}

	[Fact]
	public void AnAchievementUnlocksOnceItsFigureIsMetAndNotTwice()
	{
		Game.Start();
		Game.ToTitle();
		Game.Play("tap 400 920\nframes 60");       // the store checks the achievements while it is open
		Assert.True(BoiteAllumetteManagerScript.Active);
		Assert.Equal(0, GameController.DataOption.AchievementList[0]);
		Assert.Equal(0, AchievementManagerScript.StackIndex);

		GameController.DataOption.TotalPerfect = 1;     // a first perfect
		Game.Play("frames 2");
		Assert.Equal(1, GameController.DataOption.AchievementList[0]);     // unlocked, not uploaded yet
		Assert.Equal(1, AchievementManagerScript.StackIndex);               // its pop-up is on screen
		Game.Play("frames 90");
		Assert.Equal(0, AchievementManagerScript.StackIndex);

		// the store again: nothing new to show
		Game.Play("back\nframes 60\ntap 400 920\nframes 60");
		Assert.True(BoiteAllumetteManagerScript.Active);
		Assert.Equal(0, AchievementManagerScript.StackIndex);
		Assert.Equal(1, GameController.DataOption.AchievementList[0]);
	}
}
