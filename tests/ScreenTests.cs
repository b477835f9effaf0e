using System.IO;
using UnityEngine;
using Xunit;

// The screens around a level: the level intro (ShowLevelScript) and the level it loads (PlayFieldScript), the
// interstitial ad (AdScript) and the achievements (AchievementManagerScript); the golden chest is in StoreChallengeTests.
public class ScreenTests
{
	[Fact]
	public void TheBetChosenOnTheLevelIntroIsWhatTheLevelStakes()
	{
		// The intro is entered before the stock below is set, and the stake is taken only when
		// Play is tapped.
		Game.ToLevelIntro(2, null);
		// level 2 of Ldata4 (the pack of a new player) as its file holds it
		BinaryReader r = new BinaryReader(new MemoryStream(GameController.GCO.Ldata4.bytes));
		// The file opens with one int ahead of the designs; skipping it leaves the reader on level
		// 1's design.
		r.ReadInt32();
		PlayFieldScript.LoadDesignBinary(ref r);
		// Each call reads the next design, so the second one leaves level 2 in TheLevelDesign.
		PlayFieldScript.LoadDesignBinary(ref r);
		LevelDesign design = PlayFieldScript.TheLevelDesign;
		int cost = 0;
		foreach (LevelObject o in design.LO) cost += o.type;
		Assert.True(cost > 0);
		// Red holds the cost and blue twice it, so a x3 stake of, say, 10 x 3 = 30 takes all 10
		// red and 20 blue and leaves both at 0.
		GameController.DataOption.TotalAllumetteRed = cost;
		GameController.DataOption.TotalAllumetteBlue = cost * 2;

		// x3 taken, then Play
		Game.Play("tap 500 870\nframes 5\ntap 400 1185\nframes 10");
		Assert.Equal(0, Scene.Phase);
		Assert.Equal(3, GameController.DataOption.BetMultiplicateur);

		// every piece of the level, staked at cost x 3 from the two colours held, never more than each holds
		Assert.Equal(design.TotalObject, PlayFieldScript.TotalRecordObject);
		Assert.Equal(cost, GameController.DataOption.LevelValeurAllumette);
		GameController.OptionS d = GameController.DataOption;
		Assert.Equal(cost, d.MiseEnJeuAllumetteRed);
		Assert.Equal(cost * 2, d.MiseEnJeuAllumetteBlue);
		Assert.Equal(0, d.MiseEnJeuAllumettePink + d.MiseEnJeuAllumetteGreen + d.MiseEnJeuAllumetteOrange);
		Assert.Equal(0, d.TotalAllumetteRed);
		Assert.Equal(0, d.TotalAllumetteBlue);
		// Only colour types 0 and 2 are accepted, so no piece takes a colour that staked nothing.
		for (int i = 0; i < design.TotalObject; i++) Assert.Contains(Game.Piece(i).TheColorType, new[] { 0, 2 });
	}

	[Fact]
	public void BackOnTheLevelIntroReturnsToTheTitle()
	{
		Game.ToLevelIntro(2, () => GameController.DataOption.TotalAllumetteRed = 100);
		Game.Play("back\nframes 10");
		Assert.Equal(100, Scene.Phase);
		Assert.False(Host.QuitRequested);
		Assert.Equal(100, Game.Stock);
		// Back came before Play, so nothing was staked and the stock of 100 stays whole.
		Assert.Equal(0, GameController.DataOption.WePaidForTheLevel);
	}

	[Fact]
	public void AnAdReadyIsShownAfterTheLevelAndNoneIsSkipped()
	{
		// at the start no ad is loaded yet: skipped
		Game.ToLevelIntro(2, () => GameController.DataOption.TotalAllumetteRed = 100);
		Assert.DoesNotContain("ad interstitial shown", Game.Out.ToString());

		// Play on the title started the preloading; the last free attempt is burnt in this level
		GameController.DataOption.Par6 = 1;
		// These frames give the preloading time to finish before the level starts.
		Game.Play("frames 330");
		Game.IntroToLevel();
		Game.Light(0);
		Game.Until(() => Game.LevelPhase() == 4);

		// continue or retry (both at 650,1200), then the ad, then the next level's intro
		Game.Until(() => Game.Shown(36) || Game.Shown(37));
		Game.Play("tap 650 1200");
		Game.Until(() => Scene.Phase == 101);
		// Split gives one part more than there are matches, so 2 parts is one showing, and the
		// intro above had none.
		Assert.Equal(2, Game.Out.ToString().Split("ad interstitial shown").Length);   // shown once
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
