using System;
using System.IO;
using UnityEngine;
using Xunit;

// A level as the player plays it (jobs J11, J13-J20, J22): from the title through the level screen to the board, taps
// on the pieces where the camera shows them.
public class LevelTests
{
	// a tap on the middle of piece i
	static void TapPiece(int i)
	{
		// Integer division picks the middle segment: 5 segments give segment 2, 4 give segment 2.
		Game.TapSegment(i, Game.Piece(i).NbSegment / 2);
		// Waits until the piece can be flipped again, so the next tap does not land while it is
		// still turning.
		Game.Until(() => Game.Piece(i).CanBeFlipped);
	}

	// the matches not lying as the level's solution, in the saved layout
	static int[] Wrong()
	{
		LevelDesign d = PlayFieldScript.TheLevelDesign;
		int n = 0;
		// Sized for the worst case (every piece wrong) and cut down to the count found below.
		int[] w = new int[d.TotalObject];
		for (int i = 0; i < d.TotalObject; i++)
			if ((d.LO[i].type < 4) && (GameController.DataOption.LastConfiguration[i] * 90 != d.LO[i].angle)) w[n++] = i;
		// When nothing is wrong this leaves an empty array, which the Assert.Empty checks rely on.
		Array.Resize(ref w, n);
		return w;
	}

	static void Solve()
	{
		// One tap per wrong piece: the asserts after Solve show that a single turn brings each
		// match to its solved angle.
		foreach (int i in Wrong()) TapPiece(i);
	}

	// the burn is over and the result has paid out: its buttons are up
	static void ToResult()
	{
		// Phase 4 alone comes before the payout; CanPause is awaited too so the next tap reaches
		// the result's buttons.
		Game.Until(() => (Game.LevelPhase() == 4) && PauseScript.CanPause);
	}

	[Fact]
	public void TutorialStepsThroughToTheFirstLevelAndRetryRestartsIt()
	{
		Game.Start();
		Game.ToTitle();
		// Read before the tutorial, so the checks after both rounds show it spent no matches,
		// hints or fans.
		int stock = Game.Stock, hints = GameController.DataOption.NbHint, fans = GameController.DataOption.NbVentilo;
		Game.Play("tap 400 640");
		Game.Until(() => Game.LevelPhase() == 7);
		Assert.True(GameGameScript.TutorialMode);
		Assert.Equal(stock, Game.Stock);                   // the tutorial is free: nothing staked

		// twice: first trying the free hint and fan, which move on by themselves, then with Next only
		for (int round = 0; round < 2; round++)
		{
			Game.Play("tap 650 1050");                     // welcome -> turn a match
			Game.Until(() => Game.LevelPhase() == 8);
			Game.Play("frames 60\ntap 650 1050");          // -> the hint
			Game.Until(() => Game.LevelPhase() == 11);
			// Round 0 taps the hint button (the same spot as in the hint test); round 1 takes
			// Next.
			Game.Play(round == 0 ? "frames 30\ntap 400 65" : "frames 60\ntap 650 1050");
			Game.Until(() => Game.LevelPhase() == 9);
			Assert.Equal(hints, GameController.DataOption.NbHint);
			Game.Play("frames 30\ntap 550 1200");          // scratch me
			// The starter match must stop moving before the head is tapped, or the tap does not
			// light it.
			Game.Until(() => (Game.LevelPhase() == 10) && !GameGameScript.AllumetteStarterBusy);
			Game.Tap(PlayFieldScript.BestTutoMatchiiz2DPos(0)); // light where the hand points
			Game.Until(() => Game.LevelPhase() == 12);
			// Round 0 taps the fan button (the same spot as in the fan test); round 1 takes Next.
			Game.Play(round == 0 ? "frames 60\ntap 650 1200" : "frames 60\ntap 650 1050");
			if (round == 0) Assert.NotEqual(0, VentiloScript.Phase);
			Game.Until(() => Game.LevelPhase() == 13);
			Assert.Equal(fans, GameController.DataOption.NbVentilo);
			Game.Play("frames 60\ntap 650 1050");          // hold to speed up -> good luck
			Game.Until(() => Game.LevelPhase() == 14);
			// Lets the end screen settle before its buttons are tapped.
			Game.Play("frames 30");
			if (round == 0)
			{
				Game.Play("tap 150 1050");                 // retry: the tutorial again
				Game.Until(() => Game.LevelPhase() == 7);
				Assert.True(GameGameScript.TutorialMode);
				Assert.Equal(0, Scene.Phase);
			}
		}

		Game.Play("tap 650 1050");                         // next: the real level 1, through the level screen
		Game.Until(() => Scene.Phase == 101);
		Assert.True(GameGameScript.TutorialModeFinish);
		Assert.False(GameGameScript.TutorialMode);
		Assert.Equal(1, GameController.DataOption.Level);
		Assert.Equal(stock, Game.Stock);
		// Level 1 is reached through the level screen, so nothing has been paid for it yet.
		Assert.Equal(0, GameController.DataOption.WePaidForTheLevel);
	}

	[Fact]
	public void TappingTurnsTheMatchesAndTheLevelResumesWithThatLayout()
	{
		Game.ToLevel(1, null);
		int[] wrong = Wrong();
		Assert.NotEmpty(wrong);
		int m = wrong[0];
		// Taken before the turn: a half turn puts the head where the tail was, which is checked
		// below.
		Vector3 tail = Game.Piece(m).GetPosFeuSegment(Game.Piece(m).NbSegment - 1);
		Solve();
		Assert.Empty(Wrong());
		Assert.True((Game.Piece(m).GetPosFeuSegment(0) - tail).magnitude < 1f);   // the head is where the tail was
		int stock = Game.Stock;

		// pause, quit to the title, play again: the same board, paid once
		Game.Play("back\nframes 10\ntap 200 550");
		Game.Until(() => Scene.Phase == 100);
		Game.Play("frames 10\ntap 400 640");
		// The level was paid for, so Play goes straight back to the board, skipping the level
		// screen.
		Game.Until(() => (Scene.Phase == 0) && (Game.LevelPhase() == 1));
		Assert.Empty(Wrong());
		Assert.True((Game.Piece(m).GetPosFeuSegment(0) - tail).magnitude < 1f);
		Assert.Equal(stock, Game.Stock);
	}

	[Fact]
	public void HintTurnsTheMatchesToTheSolutionThenMarksWhereToLight()
	{
		// Two hints, so a second use on this level would show as a drop to 0.
		Game.ToLevel(1, () => GameController.DataOption.NbHint = 2);
		Assert.NotEmpty(Wrong());
		Game.Play("tap 400 65");
		// The hint is taken off at the tap, before the matches have finished turning.
		Assert.Equal(1, GameController.DataOption.NbHint);
		Game.Until(() => GameController.DataOption.HintUsedMode == 2);

		Assert.Empty(Wrong());
		Assert.InRange(GameController.DataOption.HintPosDisplay, 1, 3);
		// The marked spot lies within 10 screen pixels of the head of match 0.
		Assert.True((GameController.DataOption.HintPosBrule[0] - Game.OnScreen(Game.Piece(0).GetPosFeuSegment(0))).magnitude < 10f);

		// used up for this level: no second hint, and the matches no longer turn
		byte[] layout = (byte[])GameController.DataOption.LastConfiguration.Clone();
		Game.Play("frames 30\ntap 400 65");
		TapPiece(1);
		Assert.Equal(1, GameController.DataOption.NbHint);
		Assert.Equal(layout, GameController.DataOption.LastConfiguration);
	}

	[Fact]
	public void LightingStartsTheFireAndCountsTheAttempt()
	{
		Game.ToLevel(1, null);
		Game.Play("tap 550 1200");
		// Phase 2 waits for a head to light; the starter must be still first, as in the tutorial.
		Game.Until(() => (Game.LevelPhase() == 2) && !GameGameScript.AllumetteStarterBusy);
		Game.Play("tap 400 1000\nframes 30");               // no head there: nothing
		Assert.Equal(2, Game.LevelPhase());
		Assert.Equal(0, GameController.DataOption.NumeroTentative);

		// Segment 0 is the head of match 0.
		Game.TapSegment(0, 0);
		Game.Until(() => Game.LevelPhase() == 3);
		Assert.True(PauseScript.LooseBet);
		Assert.True(PlayFieldScript.NbSegmentBurned > 0);
		Assert.True(Game.Shown(34));     // the fan button

		// counted and saved at once: a new start of the app reads it back
		Game.Restart();
		Assert.Equal(1, GameController.DataOption.NumeroTentative);
		Assert.Equal(5, GameController.DataOption.ScoreMultiplicateur);
		Assert.Equal(3, GameController.DataOption.Par6);
		Assert.Equal(0, GameController.DataOption.WePaidForTheLevel);
	}

	[Fact]
	public void HoldingAFingerDoublesTheBurnSpeed()
	{
		Game.ToLevel(2, null);
		Solve();
		Game.Light(0);
		// A down with no up keeps the finger held.
		Game.Play("down 400 900\nframes 1");
		// Held, the game runs 4 loops a frame instead of 2.
		Assert.Equal(4, GameGameScript.NbLoopGame);
		int start = PlayFieldScript.NbSegmentBurned;
		Game.Play("frames 30");
		int held = PlayFieldScript.NbSegmentBurned - start;
		Game.Play("up\nframes 1");
		Assert.Equal(2, GameGameScript.NbLoopGame);
		start = PlayFieldScript.NbSegmentBurned;
		Game.Play("frames 30");
		// The count must be strictly higher: equal counts would mean the hold had no effect.
		Assert.True(held > PlayFieldScript.NbSegmentBurned - start);
	}

	[Fact]
	public void FanBlowsTheFireIntoAMatchTurnedTheWrongWay()
	{
		// level 1 as it starts: match 1 lies tail to tail with match 0, so the fire alone stops after match 0
		Game.ToLevel(1, null);
		Assert.Equal(new int[] { 1 }, Wrong());
		Game.Light(0);
		// the fan on the last but one segment of match 0: in its slow motion the fire reaches match 0's tail as it blows
		Game.Until(() => PlayFieldScript.NbSegmentBurned == Game.Piece(0).NbSegment - 1);
		Game.Play("tap 650 1200");
		Assert.Equal(0, GameController.DataOption.NbVentilo);
		Assert.True(GameGameScript.VentiloInProgress);
		Assert.NotEqual(0, VentiloScript.Phase);
		Game.Until(() => VentiloScript.Phase == 0);
		ToResult();
		// Everything burned, so the fan carried the fire into the turned match.
		Assert.Equal(PlayFieldScript.TotalGameSegment, PlayFieldScript.NbSegmentBurned);
	}

	[Fact]
	public void BurningFillsTheFanMeterUntilItGivesAFan()
	{
		// Just under full, so a few frames of burning fill the meter.
		Game.ToLevel(2, () => GameController.DataOption.FanPowerUpValue = 0.9995f);
		Solve();
		Game.Light(0);
		Game.Play("frames 5");
		Assert.True(GameController.DataOption.FanPowerUpValue > 0.9995f);
		// A filled meter adds one fan, taking the count from 1 to 2.
		Game.Until(() => GameController.DataOption.NbVentilo == 2);
		float v = GameController.DataOption.FanPowerUpValue;
		// The meter starts again from near 0 and keeps filling below.
		Assert.True(v < 0.001f);
		Game.Play("frames 5");
		Assert.True(GameController.DataOption.FanPowerUpValue > v);
	}

	[Fact]
	public void FireReachingTheChestPaysItsMatchesOncePerLevel()
	{
		// level 41 (41 & 7 == 1: a chest, second piece) as it starts: the fire goes through the chest, then stops
		Game.ToLevel(41, null);
		Assert.Equal(5, Game.Piece(1).Type);
		int bonus = GameController.DataOption.CoffreTotalBonus;
		// Integer division: 1 + 41 / 20 = 1 + 2 = 3 matches.
		Assert.Equal(1 + 41 / 20, bonus);
		Game.Light(0);
		// Read after the stake is taken, so the difference is the chest's payout alone.
		int red = Game.Red;
		Game.Until(() => Game.LevelPhase() == 4);
		Assert.Equal(red + bonus, Game.Red);

		// again on the same level: the chest burns, and pays nothing
		ToResult();
		Game.Play("tap 650 1200");
		Game.IntroToLevel();
		Game.Light(0);
		red = Game.Red;
		Game.Until(() => Game.LevelPhase() == 4);
		Assert.False(Game.Piece(1).SegmentCanBurn(1));
		Assert.Equal(red, Game.Red);
	}

	[Fact]
	public void FullBurnPaysTheBetBackWithItsBonusesAndContinueOpensTheNextLevel()
	{
		Game.ToLevel(2, () => GameController.DataOption.BetMultiplicateur = 2);
		int value = GameController.DataOption.LevelValeurAllumette;
		// The stock before the stake: ToLevel has already taken 2 x value at bet 2.
		int stock = Game.Stock + 2 * value;
		Solve();
		Game.Light(0);
		ToResult();

		// 100 % at the first attempt: the stake back, +10 % for 100 %, +10 % for a perfect, all counted twice (bet 2)
		int extra = Math.Max(1, value / 10);
		// For example, value 20 gives extra 2, so paid = 2 x (20 + 4) = 48.
		int paid = 2 * (value + 2 * extra);
		Assert.Equal(stock - 2 * value + paid, Game.Stock);
		Assert.Equal(5 * paid, GameController.DataOption.Score);
		// Per mille: 1000 is 100 %.
		Assert.Equal(1000, GameController.DataOption.TopPercentageLevel);
		Assert.Equal(1, GameController.DataOption.TotalPerfect);
		Assert.Equal(1, GameController.DataOption.TotalPerfectInARaw);

		// share: a screenshot handed to the share activity, then deleted
		Game.Play("tap 150 1200\nframes 10");
		string line = Array.Find(Game.Out.ToString().Split('\n'), l => l.StartsWith("share "));
		Assert.NotNull(line);
		// Drops the "share " prefix, 6 characters.
		string jpg = line.Substring(6).Trim();
		Assert.StartsWith(Game.Folder, jpg);
		Assert.Matches(@"Matchiiz\d+\.jpg$", jpg);
		// The screenshot is deleted once it has been handed over.
		Assert.False(File.Exists(jpg));

		Game.Play("tap 650 1200");
		Game.Until(() => Scene.Phase == 101);
		Assert.Equal(3, GameController.DataOption.Level);
		Assert.Equal(0, GameController.DataOption.NumeroTentative);
		Assert.Equal(6, GameController.DataOption.ScoreMultiplicateur);
		Assert.Equal(0, GameController.DataOption.LevelLoaded);
	}

	[Fact]
	public void TooShortLowersTheBetToWhatTheStockAllows()
	{
		// level 1 (worth 2) at bet 4 with 3 matches: short
		ToTooShort(3);
		Game.Play("tap 400 1185\nframes 10");               // play: not with this bet
		Assert.Equal(102, Scene.Phase);
		Game.Play("tap 120 920\nframes 10");                // bet 1
		Game.Play("tap 400 1185");
		Game.Until(() => Scene.Phase == 101);
		Assert.Equal(1, GameController.DataOption.BetMultiplicateur);
		Game.IntroToLevel();                                // played at bet 1
		// 3 in stock less 2 x 1 for the level leaves 1.
		Assert.Equal(1, Game.Stock);
	}

	// level 1 (worth 2) with `red` matches in stock: its intro, bet 4, Play
	static void ToTooShort(int red)
	{
		Game.ToLevelIntro(1, () => GameController.DataOption.TotalAllumetteRed = red);
		// 690 870 raises the bet to 4; 3 matches are short of 2 x 4 = 8.
		Game.Play("tap 690 870\nframes 5\ntap 400 1185");
		Game.Until(() => Scene.Phase == 102);
		Assert.Equal(4, GameController.DataOption.BetMultiplicateur);
		Game.Play("frames 10");
	}

	[Fact]
	public void TooShortReturnsToTheTitleOnlyWhenTheLevelIsStillAffordable()
	{
		// 3 matches cover level 1's 2 at bet 1.
		ToTooShort(3);                                      // affordable at bet 1
		Game.Play("tap 650 1150");
		Game.Until(() => Scene.Phase != 102);
		Assert.Equal(100, Scene.Phase);

		// 1 match is less than the 2 the level costs at bet 1.
		ToTooShort(1);                                      // not even at bet 1: the gift screen or a challenge
		Game.Play("tap 650 1150");
		Game.Until(() => Scene.Phase != 102);
		Assert.Contains(Scene.Phase, new[] { 99, 105 });
	}

	[Fact]
	public void OnlyABurnUpToTheMinimumPassesAndOnlyTheFirstAttemptCanBePerfect()
	{
		// level 19: three matches in a row, the last one turned round; 600 per mille to pass
		Game.ToLevel(19, () => GameController.DataOption.TotalPerfectInARaw = 2);
		Assert.Equal(600, GameController.DataOption.LevelMinimumToPass);
		Assert.Equal(new int[] { 2 }, Wrong());

		// 1: match 1 turned too, the fire stops after match 0 (333): failed, Retry only, the level stays
		TapPiece(1);
		Game.Light(0);
		ToResult();
		// One match of three burned: 333 per mille, below the 600 needed.
		Assert.Equal(333, GameController.DataOption.TopPercentageLevel);
		Assert.Equal(0, GameController.DataOption.TotalPerfectInARaw);
		Game.Play("tap 150 1200\nframes 10");               // no button there
		Assert.Equal(4, Game.LevelPhase());
		Game.Play("tap 650 1200");
		Game.Until(() => Scene.Phase == 101);
		Assert.Equal(19, GameController.DataOption.Level);
		Game.IntroToLevel();

		// 2: match 1 back: the fire runs head to head through matches 0 and 1, not into match 2 (666, and the fire is
		// out): passed, below 100 % Retry is offered too, and keeps the level
		TapPiece(1);
		Game.Light(0);
		ToResult();
		// The fire is out, not merely paused.
		Assert.True(PlayFieldScript.TimeOut <= 0f);
		for (int i = 0; i < 3; i++)
			for (int q = 0; q < Game.Piece(i).NbSegment; q++) Assert.Equal(i == 2, Game.Piece(i).SegmentCanBurn(q));
		Assert.Equal(Game.Piece(0).NbSegment + Game.Piece(1).NbSegment, PlayFieldScript.NbSegmentBurned);
		Assert.Equal(666, GameController.DataOption.TopPercentageLevel);
		Assert.Equal(1, GameController.DataOption.WeAlreadyPassedTheLevel);
		// Once the level is passed, 150 1200 is Retry; it was empty after the failed burn.
		Game.Play("tap 150 1200");
		Game.Until(() => Scene.Phase == 101);
		Assert.Equal(19, GameController.DataOption.Level);
		Game.IntroToLevel();

		// 3: solved (1000) at the third attempt: no perfect
		Solve();
		Game.Light(0);
		ToResult();
		Assert.Equal(1000, GameController.DataOption.TopPercentageLevel);
		Assert.Equal(0, GameController.DataOption.TotalPerfect);
		Assert.Equal(0, GameController.DataOption.TotalPerfectInARaw);
	}

	[Fact]
	public void PassingLevel250AndRetryingItCompletesNoGame()
	{
		Game.ToLevel(250, () => GameController.DataOption.TotalAllumetteRed = 500);
		Solve();
		// Solve has just set match 9 right; this tap turns it off its solution again.
		TapPiece(9);                                       // the fire stops there: passed, below 100 %
		Game.Light(0);
		ToResult();
		Assert.Equal(1, GameController.DataOption.WeAlreadyPassedTheLevel);
		Assert.True(GameController.DataOption.TopPercentageLevel < 1000);
		Game.Play("tap 150 1200");
		Game.Until(() => Scene.Phase == 101);
		Assert.Equal(250, GameController.DataOption.Level);
		Assert.Equal(0, GameController.DataOption.CompletetedGame);
		Assert.Equal(1, GameController.DataOption.AchievementList[7]);   // the achievement is for passing it
	}

	[Fact]
	public void EmptyHintOrFanButtonOpensTheStoreForThatItemOnly()
	{
		Game.ToLevel(2, () =>
		{
			GameController.DataOption.NbHint = 0;
			GameController.DataOption.NbVentilo = 0;
			GameController.DataOption.FanPowerUpValue = 0.75f;                                  // away one day: half drains
			// 86400 seconds is one day.
			GameController.DataOption.FanPowerUpTime = NetworkTimeScript.GetTSLocal() - 86400;
		});
		// 0.75 less 0.5 for the day leaves 0.25.
		Assert.InRange(GameController.DataOption.FanPowerUpValue, 0.249f, 0.251f);

		// no hint: the store, hints only; a purchase closes it and the hint starts by itself
		Game.Play("tap 400 65\nframes 30");
		Assert.True(BoiteAllumetteManagerScript.Active);
		Assert.True(BoiteAllumetteManagerScript.HintOnlyMode);
		Assert.Equal(15, BoiteAllumetteManagerScript.CurrentItem);
		// The answer is 1 plus the item on show (15).
		GooglePlayDownloader.BuyAnswer = 1 + 15;
		Game.Play("frames 30\ntap 400 1175");               // buy, once the box is in
		Game.Until(() => !BoiteAllumetteManagerScript.Active);
		Game.Until(() => GameController.DataOption.HintUsedMode == 2);
		Assert.Equal(1, GameController.DataOption.NbHint);
		Assert.Empty(Wrong());

		// no fan: the store, fans only
		Game.Light(0);
		Game.Play("tap 650 1200\nframes 30");
		Assert.True(BoiteAllumetteManagerScript.Active);
		Assert.True(BoiteAllumetteManagerScript.VentiloOnlyMode);
		Assert.Equal(18, BoiteAllumetteManagerScript.CurrentItem);
		// With no fan in stock, the tap opens the store and the fan does not start.
		Assert.Equal(0, VentiloScript.Phase);
	}
}
