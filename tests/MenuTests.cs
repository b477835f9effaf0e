using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The menus around the levels: boot and restore, the free matches, the title's buttons, the Google Play buttons, pause,
// quitting; then the save file, the gift timing and the cloud load checks they rest on.
public class MenuTests
{
	static string Folder()
	{
		return Path.Combine(Path.GetTempPath(), "matchiiz-menu-" + Guid.NewGuid());
	}

	static void Until(Func<bool> done)
	{
		for (int i = 0; i < 3000 && !done(); i++) Game.Play("frames 1");
		Assert.True(done());
	}

	static double Now()
	{
		return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000d;
	}

	static int LevelPhase()
	{
		return (int)typeof(GameGameScript).GetField("GamePhase", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
	}

	// From the title into level 2 (no tutorial), bet 1, up to turning matches.
	static void StartLevel2()
	{
		Game.Start();
		Game.ToTitle();
		GameController.DataOption.Level = 2;
		Game.Play("tap 400 640");
		Until(() => Scene.Phase == 101);
		Game.Play("frames 10\ntap 400 1185");
		Until(() => Scene.Phase == 0 && LevelPhase() == 1);
	}

	// ---- J1
	[Fact]
	public void BootRestoresPurchasesThenTheNextStartLoadsTheSave()
	{
		string dir = Folder();
		Game.Start(dir);
		Until(() => Scene.Phase == 99);
		// nothing bought: nothing granted, ads stay on, and the restore saved (nothing else has saved yet)
		Assert.Contains("restore purchases: nothing bought", Game.Out.ToString());
		Assert.Equal(0, GameController.DataOption.Par7);
		Assert.Equal(504, new FileInfo(Path.Combine(dir, "optionH.bin")).Length);

		GameController.DataOption.Level = 7;
		GameController.DataOption.Par7 = 1;     // bought once: no ads
		SaveDataScript.SaveOption();
		Game.Start(dir);
		Until(() => Scene.Phase == 99);
		Assert.Equal(7, GameController.DataOption.Level);
		Assert.Equal(1, GameController.DataOption.Par7);   // an empty restore takes nothing back
	}

	// ---- J2
	[Fact]
	public void FreeMatchesAreCollectedAndSavedThenTheCountdownLeadsToTheTitle()
	{
		string dir = Folder();
		Game.Start(dir);
		Game.Play("frames 300");
		Assert.Equal(99, Scene.Phase);
		Assert.Equal(0, GameController.DataOption.TotalAllumetteRed);
		Game.Play("tap 400 1000\nframes 30");
		Assert.Equal(45, GameController.DataOption.TotalAllumetteRed);
		Assert.Equal(99, Scene.Phase);      // the countdown screen
		Game.Play("tap 650 1200\nframes 30");
		Assert.Equal(100, Scene.Phase);

		Game.Start(dir);
		Game.Play("frames 1");
		Assert.Equal(45, GameController.DataOption.TotalAllumetteRed);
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
		string dir = Folder(), path = Path.Combine(dir, "optionH.bin");
		Game.Start(dir);
		Game.ToTitle();
		byte[] saved = File.ReadAllBytes(path);
		Game.Play("tap 150 780\nframes 5");
		Assert.Equal(0f, GameController.DataOption.SfxVolume);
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

		Game.Start(dir);
		Game.Play("frames 1");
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
		Assert.Equal(2, GooglePlayDownloader.GetGMSSignedIn());
		Game.Play("tap 110 421\nframes 10");     // now the sign-out icon
		Assert.Equal(0, GooglePlayDownloader.GetGMSSignedIn());
		Assert.Contains("signed out", Game.Out.ToString());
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
	public void HighscoreBoardShowsTheSubmittedScoreAndContinueReturnsToTheTitle()
	{
		Game.Start();
		Game.ToTitle();
		GameController.DataOption.Score = 1234;
		Game.Play("tap 110 421\nframes 10\ntap 600 1060\nframes 10");
		Assert.Equal(108, Scene.Phase);
		Game.Play("frames 60\ntap 700 1200\nframes 10");
		Assert.Equal(100, Scene.Phase);
		Assert.Contains("score 1234 submitted", Game.Out.ToString());   // the title's upload, now signed in

		Game.Play("tap 600 1060\nframes 70\ntap 700 1200\nframes 10");
		Assert.Equal(100, Scene.Phase);
		Assert.Equal(1234, HighscoreScript.PreviousScore);   // the player's line the board showed
	}

	// ---- J8
	[Fact]
	public void CloudSaveThenLoadOnANewDeviceAppliesTheHigherProgress()
	{
		string a = Folder(), b = Folder();
		Game.Start(a);
		GooglePlayDownloader.UserID[7] = 2;         // this device
		Game.ToTitle();
		GameController.DataOption.Level = 12;
		GameController.DataOption.TotalAllumetteRed = 300;
		Game.Play("tap 110 421\nframes 10\ncloud save\ntap 400 1180\nframes 10");
		Assert.Contains("cloud saved: Matchiiz Level:12 (0)", Game.Out.ToString());

		Directory.CreateDirectory(b);
		File.Copy(Path.Combine(a, "cloudsave.bin"), Path.Combine(b, "cloudsave.bin"));
		Game.Start(b);
		GooglePlayDownloader.UserID[5] = 1;         // another device
		Game.ToTitle();
		Game.Play("tap 110 421\nframes 10\ncloud load\ntap 400 1180\nframes 10");
		Assert.Equal(12, GameController.DataOption.Level);
		Assert.Equal(300, GameController.DataOption.TotalAllumetteRed);

		Game.Start(b);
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
		Application.systemLanguage = SystemLanguage.Japanese;
		Game.ToTitle();
		Game.Play("tap 690 421\nframes 5");
		Assert.Contains("url http://studio.example/?page_id=4483&lang=ja", Game.Out.ToString());
	}

	// ---- J21
	[Fact]
	public void BackOrAppResumePausesALevelResumeGoesOnAndQuitReturnsToTheTitle()
	{
		StartLevel2();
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
		Assert.False(Scene.Run("back"));
		Assert.True(Host.QuitRequested);
	}

	// ---- rules

	// Quit once the fire burns: the "you will lose your bet" question; No goes back to the pause, Yes to the title.
	[Fact]
	public void QuitWithTheFireBurningAsksAboutTheBet()
	{
		StartLevel2();
		Game.Play("tap 550 1200");
		Until(() => LevelPhase() == 2 && !GameGameScript.AllumetteStarterBusy);
		AllumetteScript head = GameController.DynamicObject[GameScript.IndexDynamicAllumette].GetComponent<AllumetteScript>();
		Camera cam = GameController.TheCamera.camera;
		Vector3 p = cam.WorldToScreenPoint(head.GetPosFeuSegment(0));
		Game.Play(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", p.x / cam.pixelWidth * 800f, (1f - p.y / cam.pixelHeight) * 1280f));
		Until(() => LevelPhase() == 3);

		Game.Play("back\nframes 20\ntap 200 550\nframes 10");
		Assert.Equal(3, PauseScript.PauseStatus);
		Game.Play("tap 600 730\nframes 20");       // No
		Assert.Equal(2, PauseScript.PauseStatus);
		Assert.Equal(0, Scene.Phase);
		Game.Play("tap 200 550\nframes 10\ntap 200 730\nframes 30");   // Quit, Yes
		Assert.Equal(100, Scene.Phase);
	}

	// A save from another UserID, a corrupt one, or one whose length is over the buffer is ignored: defaults stay.
	[Fact]
	public void SaveFileFromAnotherUserOrCorruptIsIgnored()
	{
		string dir = Folder(), path = Path.Combine(dir, "optionH.bin");
		Game.Start(dir);
		Game.Play("frames 1");
		GameController.DataOption.Level = 9;
		GameController.DataOption.TotalAllumetteRed = 333;
		SaveDataScript.SaveOption();
		byte[] good = File.ReadAllBytes(path);

		Game.Start(dir);
		GooglePlayDownloader.UserID[5] = 1;         // another device's ID
		Game.Play("frames 1");
		Assert.Equal(1, GameController.DataOption.Level);
		Assert.Equal(0, GameController.DataOption.TotalAllumetteRed);

		byte[] bad = (byte[])good.Clone();
		bad[4 + 100] ^= 0x10;
		File.WriteAllBytes(path, bad);
		Game.Start(dir);
		Game.Play("frames 1");
		Assert.Equal(1, GameController.DataOption.Level);
		Assert.Equal(0, GameController.DataOption.TotalAllumetteRed);

		bad = (byte[])good.Clone();
		BitConverter.GetBytes(600).CopyTo(bad, 0);
		File.WriteAllBytes(path, bad);
		Game.Start(dir);
		Game.Play("frames 1");
		Assert.Equal(1, GameController.DataOption.Level);

		File.WriteAllBytes(path, good);
		Game.Start(dir);
		Game.Play("frames 1");
		Assert.Equal(9, GameController.DataOption.Level);
		Assert.Equal(333, GameController.DataOption.TotalAllumetteRed);
	}

	// Back before the period: the countdown, no gift; the next gift is due 30 minutes after the last.
	[Fact]
	public void NoGiftBeforeThePeriodPasses()
	{
		string dir = Folder();
		Game.Start(dir);
		Game.ToTitle();
		Assert.InRange(GameController.DataOption.TimeOutCadeaux - Now(), 1790, 1800);

		Game.Start(dir);
		Game.Play("frames 300\ntap 400 1000\nframes 30");
		Assert.Equal(99, Scene.Phase);
		Assert.Equal(45, GameController.DataOption.TotalAllumetteRed);
		Game.Play("tap 650 1200\nframes 30");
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
		Assert.Equal(11, GameController.DataOption.TotalAllumetteRed);
	}

	// Cloud load needs a strictly higher progress and a sound checksum; otherwise nothing changes.
	[Fact]
	public void CloudLoadIsRefusedWhenNotNewerOrCorrupt()
	{
		string dir = Folder(), cloud = Path.Combine(dir, "cloudsave.bin");
		Game.Start(dir);
		Game.ToTitle();
		GameController.DataOption.Level = 12;
		GameController.DataOption.TotalAllumetteRed = 300;
		Game.Play("tap 110 421\nframes 10\ncloud save\ntap 400 1180\nframes 10");

		GameController.DataOption.TotalAllumetteRed = 5;    // same progress (12) since the save
		Game.Play("cloud load\ntap 400 1180\nframes 10");
		Assert.Equal(5, GameController.DataOption.TotalAllumetteRed);

		byte[] data = File.ReadAllBytes(cloud);
		data[8 + 150] ^= 0x10;
		File.WriteAllBytes(cloud, data);
		GameController.DataOption.Level = 1;
		Game.Play("tap 400 1180\nframes 10");
		Assert.Equal(1, GameController.DataOption.Level);
		Assert.Equal(5, GameController.DataOption.TotalAllumetteRed);
	}
}
