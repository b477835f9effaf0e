using System;
using System.IO;
using UnityEngine;
using Xunit;

// The menus around the levels: boot and restore, the free matches, the title's buttons, the Google Play buttons, pause,
// quitting; then the save file, the gift timing and the cloud load checks they rest on.
public class MenuTests
{
	static double Now()
	{
		// Seconds since the Unix epoch, in the same unit as TimeOutCadeaux.
		return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000d;
	}

	// ---- J1 (and the save file's checks: one from another UserID, a corrupt one, or one whose length is over the buffer
	// is ignored, the defaults stay)
	[Fact]
	public void BootRestoresPurchasesThenTheNextStartLoadsTheSaveUnlessForeignOrCorrupt()
	{
		Game.Start();
		Game.Until(() => Scene.Phase == 99);
		// nothing bought: nothing granted, ads stay on, and the restore saved (nothing else has saved yet)
		Assert.Contains("restore purchases: nothing bought", Game.Out.ToString());
		Assert.Equal(0, GameController.DataOption.Par7);
		string path = Path.Combine(Game.Folder, "optionH.bin");
		// The first save after the restore, 504 bytes long.
		Assert.Equal(504, new FileInfo(path).Length);

		GameController.DataOption.Level = 7;
		GameController.DataOption.TotalAllumetteRed = 333;
		GameController.DataOption.Par7 = 1;     // bought once: no ads
		SaveDataScript.SaveOption();
		byte[] good = File.ReadAllBytes(path);

		Game.Start(Game.Folder);
		// Changed after Start but before the first frame, so the load sees a save from another ID.
		GooglePlayDownloader.UserID[5] = 1;         // another device's ID
		Game.Play("frames 1");
		Assert.Equal(1, GameController.DataOption.Level);
		Assert.Equal(0, Game.Red);

		byte[] bad = (byte[])good.Clone();
		// The first 4 bytes hold the length (the next case rewrites them), so this bit flip lands
		// in the body.
		bad[4 + 100] ^= 0x10;
		File.WriteAllBytes(path, bad);
		Game.Restart();
		Assert.Equal(1, GameController.DataOption.Level);
		Assert.Equal(0, Game.Red);

		bad = (byte[])good.Clone();
		// A length of 600, more than the buffer holds.
		BitConverter.GetBytes(600).CopyTo(bad, 0);
		File.WriteAllBytes(path, bad);
		Game.Restart();
		Assert.Equal(1, GameController.DataOption.Level);

		File.WriteAllBytes(path, good);
		Game.Restart();
		Game.Until(() => Scene.Phase == 99);
		Assert.Equal(7, GameController.DataOption.Level);
		Assert.Equal(333, Game.Red);
		Assert.Equal(1, GameController.DataOption.Par7);   // an empty restore takes nothing back
	}

	// ---- J2 (and the gift timing: the next gift is due 30 minutes after the last; back before then, the countdown)
	[Fact]
	public void FreeMatchesAreCollectedAndSavedThenTheCountdownLeadsToTheTitle()
	{
		Game.Start();
		Game.Play("frames 300");
		Assert.Equal(99, Scene.Phase);
		Assert.Equal(0, Game.Red);
		Game.Play("tap 400 1000\nframes 30");
		Assert.Equal(45, Game.Red);
		Assert.Equal(99, Scene.Phase);      // the countdown screen
		Game.Play("tap 650 1200\nframes 30");
		Assert.Equal(100, Scene.Phase);
		// 30 minutes is 1800 s; the 10 s range leaves room for the time the frames take.
		Assert.InRange(GameController.DataOption.TimeOutCadeaux - Now(), 1790, 1800);

		Game.Restart();
		Assert.Equal(45, Game.Red);
		Game.Play("frames 300\ntap 400 1000\nframes 30");     // no gift: the countdown
		Assert.Equal(99, Scene.Phase);
		Assert.Equal(45, Game.Red);
		Game.Play("tap 650 1200\nframes 30");
		Assert.Equal(100, Scene.Phase);
	}

	// ---- J3
	[Fact]
	public void PlayStartsTheTutorialOnAFirstStartThenTheLevelIntroOrThePaidLevel()
	{
		Game.Start();
		Game.ToTitle();
		Game.Play("tap 400 640\nframes 30");
		Assert.Equal(0, Scene.Phase);
		Assert.True(GameGameScript.TutorialMode);

		Game.Start();
		Game.ToTitle();
		GameController.DataOption.Level = 2;
		Game.Play("tap 400 640\nframes 30");
		Assert.Equal(101, Scene.Phase);
		Assert.False(GameGameScript.TutorialMode);

		Game.Start();
		Game.ToTitle();
		GameController.DataOption.Level = 2;
		GameController.DataOption.WePaidForTheLevel = 1;    // left during a paid level: straight back in
		Game.Play("tap 400 640\nframes 30");
		Assert.Equal(0, Scene.Phase);
		Assert.False(GameGameScript.TutorialMode);
	}

	// ---- J4
	[Fact]
	public void SoundTogglesAreSavedOnTheTitleButNotInPause()
	{
		Game.Start();
		Game.ToTitle();
		string path = Path.Combine(Game.Folder, "optionH.bin");
		byte[] saved = File.ReadAllBytes(path);
		Game.Play("tap 150 780\nframes 5");
		Assert.Equal(0f, GameController.DataOption.SfxVolume);
		// The left argument is read first, so this compares the old bytes with the new ones and
		// then keeps the new ones for the next check.
		Assert.NotEqual(saved, saved = File.ReadAllBytes(path));
		Game.Play("tap 650 780\nframes 5");
		Assert.Equal(0f, GameController.DataOption.MusicVolume);
		Assert.Equal(0f, GameController.AudioSourceMusic.volume);
		Assert.NotEqual(saved, File.ReadAllBytes(path));

		// in the tutorial's pause: both back on, for this session only
		Game.Play("tap 400 640\nframes 60\nback\nframes 20");
		Assert.Equal(2, PauseScript.PauseStatus);
		Game.Play("tap 250 780\nframes 5\ntap 550 780\nframes 5");
		Assert.Equal(1f, GameController.DataOption.SfxVolume);
		Assert.Equal(1f, GameController.DataOption.MusicVolume);

		Game.Restart();
		Assert.Equal(0f, GameController.DataOption.SfxVolume);
		Assert.Equal(0f, GameController.DataOption.MusicVolume);
	}

	// ---- J5
	[Fact]
	public void TheSignInIconSignsInThenOut()
	{
		Game.Start();
		Game.ToTitle();
		Game.Play("tap 110 421\nframes 10");
		// 2 means signed in, 0 signed out.
		Assert.Equal(2, GooglePlayDownloader.GetGMSSignedIn());
		Game.Restart();                          // the next start signs back in
		Assert.Equal(2, GooglePlayDownloader.GetGMSSignedIn());
		Game.Play("frames 300\ntap 650 1200\nframes 30");
		Assert.Equal(100, Scene.Phase);
		Game.Play("tap 110 421\nframes 10");     // now the sign-out icon
		Assert.Equal(0, GooglePlayDownloader.GetGMSSignedIn());
		Assert.Contains("signed out", Game.Out.ToString());
		Game.Restart();
		Assert.Equal(0, GooglePlayDownloader.GetGMSSignedIn());
	}

	// ---- J6
	[Fact]
	public void AchievementsShowOnlyWhenSignedIn()
	{
		Game.Start();
		Game.ToTitle();
		Game.Play("tap 200 1060\nframes 10");
		Assert.DoesNotContain("achievements shown", Game.Out.ToString());
		Game.Play("tap 110 421\nframes 10\ntap 200 1060\nframes 10");
		Assert.Contains("achievements shown: none unlocked", Game.Out.ToString());
	}

	// ---- J7
	[Fact]
	public void HighscoreBoardListsTheLeaderboardSortedWithThePlayersRankScrollsAndContinueReturnsToTheTitle()
	{
		Game.Start();
		Game.ToTitle();
		File.WriteAllLines(Path.Combine(Game.Folder, "leaderboard.txt"), new[] { "ann 300", "bob 5000", "cid 100", "dan 2000",
			"eve 700", "fay 9000", "gus 50", "hal 1500", "ivy 4000", "jon 900" });
		GameController.DataOption.Score = 1234;
		// Signs in first; the board needs it.
		Game.Play("tap 110 421\nframes 10\ntap 600 1060\nframes 10");
		Assert.Equal(108, Scene.Phase);
		Game.Play("frames 60\ntap 700 1200\nframes 10");
		Assert.Equal(100, Scene.Phase);
		Assert.Contains("score 1234 submitted", Game.Out.ToString());   // the title's upload, now signed in

		// the best first, then this player's own entry: 6th
		Game.Play("tap 600 1060\nframes 70");
		// Ten entries from the file plus the player's, then the player's line once more at the
		// end.
		Assert.Equal(new[] { "fay", "bob", "ivy", "dan", "hal", "me", "jon", "eve", "ann", "cid", "gus", "me" },
			(string[])Game.Private(typeof(HighscoreScript), "ListeID"));
		Assert.Equal(new[] { 9000, 5000, 4000, 2000, 1500, 1234, 900, 700, 300, 100, 50, 1234 },
			((int[])Game.Private(typeof(HighscoreScript), "ListeScore"))[..12]);
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 6 }, ((int[])Game.Private(typeof(HighscoreScript), "ListeRank"))[..12]);

		// the board has moved down to the player's line; a drag down scrolls back up the list
		float y = (float)Game.Private(typeof(HighscoreScript), "OffsetScrollY");
		Assert.True(y > 500, "at " + y);
		// A 300-pixel drag down scrolls back by 300, give or take 10.
		Game.Play("down 400 500\nframes 2\ndown 400 800\nframes 2");
		Assert.InRange((float)Game.Private(typeof(HighscoreScript), "OffsetScrollY"), y - 310, y - 290);
		Game.Play("up\nframes 2\ntap 700 1200\nframes 10");
		Assert.Equal(100, Scene.Phase);
		Assert.Equal(1234, HighscoreScript.PreviousScore);   // the player's line the board showed
		Assert.Equal(6, HighscoreScript.PreviousRanking);
	}

	// ---- J8 (and the cloud load's checks: it needs a strictly higher progress and a sound checksum)
	[Fact]
	public void CloudSaveThenLoadOnANewDeviceAppliesOnlyAHigherProgressWithASoundChecksum()
	{
		Game.Start();
		string a = Game.Folder;
		GooglePlayDownloader.UserID[7] = 2;         // this device
		Game.ToTitle();
		GameController.DataOption.Level = 12;
		GameController.DataOption.TotalAllumetteRed = 300;
		// Signs in, then the cloud save and its confirm button.
		Game.Play("tap 110 421\nframes 10\ncloud save\ntap 400 1180\nframes 10");
		Assert.Contains("cloud saved: Matchiiz Level:12 (0)", Game.Out.ToString());
		GameController.DataOption.TotalAllumetteRed = 5;    // same progress (12) since the save: refused
		Game.Play("cloud load\ntap 400 1180\nframes 10");
		Assert.Equal(5, Game.Red);

		Game.Start();
		GooglePlayDownloader.UserID[5] = 1;         // another device, the save corrupt first: refused
		string cloud = Path.Combine(Game.Folder, "cloudsave.bin");
		byte[] data = File.ReadAllBytes(Path.Combine(a, "cloudsave.bin"));
		// Offset 158, past an 8-byte header.
		data[8 + 150] ^= 0x10;
		Directory.CreateDirectory(Game.Folder);
		File.WriteAllBytes(cloud, data);
		Game.ToTitle();
		Game.Play("tap 110 421\nframes 10\ncloud load\ntap 400 1180\nframes 10");
		Assert.Equal(1, GameController.DataOption.Level);
		// The 45 are the free matches collected on the way to the title.
		Assert.Equal(45, Game.Red);

		// Flipping the same bit again restores the data.
		data[8 + 150] ^= 0x10;
		File.WriteAllBytes(cloud, data);
		Game.Play("tap 400 1180\nframes 10");
		Assert.Equal(12, GameController.DataOption.Level);
		Assert.Equal(300, Game.Red);

		// The same folder, so the load must have been written to disk.
		Game.Start(Game.Folder);
		GooglePlayDownloader.UserID[5] = 1;
		Game.Play("frames 1");
		Assert.Equal(12, GameController.DataOption.Level);   // and saved
	}

	// ---- J9
	[Fact]
	public void MoreGamesOpensTheStudioPageInJapaneseForJapanese()
	{
		Game.Start();
		Game.ToTitle();
		Game.Play("tap 690 421\nframes 5");
		Assert.Contains("url http://studio.example/?page_id=4452", Game.Out.ToString());

		Game.Start();
		// Set before the title, which reads the language.
		Application.systemLanguage = SystemLanguage.Japanese;
		Game.ToTitle();
		Game.Play("tap 690 421\nframes 5");
		Assert.Contains("url http://studio.example/?page_id=4483&lang=ja", Game.Out.ToString());
	}

	// ---- J21
	[Fact]
	public void BackOrAppResumePausesALevelResumeGoesOnAndQuitReturnsToTheTitle()
	{
		Game.ToLevel(2, null);
		Game.Play("back\nframes 20");
		Assert.Equal(2, PauseScript.PauseStatus);
		Game.Play("tap 600 550\nframes 5");
		Assert.Equal(0, PauseScript.PauseStatus);
		Assert.Equal(0, Scene.Phase);

		Game.Play("pause\nresume\nframes 20");    // back in the app: paused too
		Assert.Equal(2, PauseScript.PauseStatus);
		Game.Play("tap 200 550\nframes 30");       // no fire yet: nothing to lose, straight out
		Assert.Equal(100, Scene.Phase);
	}

	// ---- J28
	[Fact]
	public void BackOnTheTitleQuitsTheApp()
	{
		Game.Start();
		Game.ToTitle();
		// Run returns false when the app asks to quit.
		Assert.False(Scene.Run("back"));
		Assert.True(Host.QuitRequested);
	}

	// ---- rules

	// Quit once the fire burns: the "you will lose your bet" question; No goes back to the pause, Yes to the title.
	[Fact]
	public void QuitWithTheFireBurningAsksAboutTheBet()
	{
		Game.ToLevel(2, null);
		Game.Light(0);

		Game.Play("back\nframes 20\ntap 200 550\nframes 10");
		Assert.Equal(3, PauseScript.PauseStatus);
		Game.Play("tap 600 730\nframes 20");       // No
		Assert.Equal(2, PauseScript.PauseStatus);
		Assert.Equal(0, Scene.Phase);
		Game.Play("tap 200 550\nframes 10\ntap 200 730\nframes 30");   // Quit, Yes
		Assert.Equal(100, Scene.Phase);
	}

	// Back in the app on the title: the gift screen only when it is due, the level unaffordable and not paid for;
	// the gift is then 3 x the level's matches (2), rounded past 5.
	[Fact]
	public void TitleOffersTheGiftOnResumeOnlyWhenDueAndTheLevelIsUnaffordable()
	{
		Game.Start();
		Game.ToTitle();
		GameController.DataOption.TimeOutCadeaux = Now() - 60;
		// Each case below changes one condition, and only the last one, with all three met, shows
		// the gift.
		GameController.DataOption.TotalAllumetteRed = 3;    // level 1 costs 2: affordable
		Game.Play("pause\nresume\nframes 10");
		Assert.Equal(100, Scene.Phase);

		GameController.DataOption.TotalAllumetteRed = 1;
		GameController.DataOption.WePaidForTheLevel = 1;
		Game.Play("pause\nresume\nframes 10");
		Assert.Equal(100, Scene.Phase);

		GameController.DataOption.WePaidForTheLevel = 0;
		GameController.DataOption.TimeOutCadeaux = Now() + 600;
		Game.Play("pause\nresume\nframes 10");
		Assert.Equal(100, Scene.Phase);

		GameController.DataOption.TimeOutCadeaux = Now() - 60;
		Game.Play("pause\nresume\nframes 10");
		Assert.Equal(99, Scene.Phase);
		Game.Play("frames 300\ntap 400 1000\nframes 30");
		// The 1 in stock plus a gift of 10: 3 x 2 = 6, rounded up past 5.
		Assert.Equal(11, Game.Red);
	}
}
