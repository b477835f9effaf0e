using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// Test side of the player: a fresh game in a fresh data folder, driven by the player's own commands; stdout (the
// bridge's lines) and stderr (script exceptions the engine stand-in logs) are kept for the checks.
public static class Game
{
	public static StringWriter Out, Err;
	public static string Folder;    // the data folder of this run

	public static void Start(string dataFolder = null)
	{
		// Each run gets its own new folder unless one is given, so saves never leak between tests.
		Folder = dataFolder ?? Path.Combine(Path.GetTempPath(), "matchiiz-test-" + Guid.NewGuid());
		Environment.SetEnvironmentVariable("MATCHIIZ_DATA", Folder);
		Out = new StringWriter();
		Err = new StringWriter();
		// New writers each start, so errors from an earlier run cannot fail this one.
		Console.SetOut(Out);
		Console.SetError(Err);
		Scene.Load();
	}

	// A new run of the app on the same data folder, up to its first frame: the save is read back.
	public static void Restart()
	{
		Start(Folder);
		Play("frames 1");
	}

	// Command lines as in a player command file; fails on a script exception.
	public static void Play(string commands)
	{
		foreach (string line in commands.Split('\n')) Scene.Run(line);
		// Checks everything written to stderr since Start, not just the output of these commands.
		Assert.DoesNotContain("error:", Err.ToString());
	}

	public static void Until(Func<bool> done)
	{
		// Gives up after 3000 frames and fails on the assert instead of hanging.
		for (int i = 0; i < 3000 && !done(); i++) Play("frames 1");
		Assert.True(done());
	}

	// From a first start to the title: restore, the gift's fireworks, collect, countdown -> title.
	public static void ToTitle()
	{
		Play("frames 300\ntap 400 1000\nframes 30\ntap 650 1200\nframes 60");
		Assert.Equal(100, Scene.Phase);
	}

	// A new player (free matches collected) at the title, with `setup` as the saved game holds it and the tutorial seen
	// this run; Play: the level intro.
	public static void ToLevelIntro(int level, Action setup)
	{
		Start();
		ToTitle();
		GameGameScript.TutorialModeFinish = true;
		GameController.DataOption.Level = level;
		// Level and setup are applied before the title tap, so the level is built from them.
		if (setup != null) setup();
		Play("tap 400 640");
		Until(() => Scene.Phase == 101);
		Play("frames 10");
	}

	// The level intro's Play: back once the board has landed.
	public static void IntroToLevel()
	{
		Until(() => Scene.Phase == 101);
		Play("frames 10\ntap 400 1185");
		Until(() => (Scene.Phase == 0) && (LevelPhase() == 1));
		Play("frames 2");
	}

	// Both: a level from the title, ready to turn matches.
	public static void ToLevel(int level, Action setup)
	{
		ToLevelIntro(level, setup);
		IntroToLevel();
	}

	public static object Private(Type type, string name)
	{
		// GetField gives null for a wrong name, so a misspelt field ends in a
		// NullReferenceException.
		return type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
	}

	// GameGame's own phase: 1 turn matches, 2 light, 3 burning, 4 result, 6-14 tutorial
	public static int LevelPhase()
	{
		return (int)Private(typeof(GameGameScript), "GamePhase");
	}

	public static AllumetteScript Piece(int i)
	{
		return GameController.DynamicObject[GameScript.IndexDynamicAllumette + i].GetComponent<AllumetteScript>();
	}

	// where a world point shows in the game's 800x1280 layout (origin top-left), through the game's camera
	public static Vector3 OnScreen(Vector3 world)
	{
		Camera cam = GameController.TheCamera.camera;
		Vector3 p = cam.WorldToScreenPoint(world);
		// Screen y runs bottom-up and is flipped here. A point at half the width and a quarter of
		// the height gives (400, 960).
		return new Vector3(p.x / cam.pixelWidth * 800f, (1f - p.y / cam.pixelHeight) * 1280f, 1f);
	}

	public static void Tap(Vector3 p)
	{
		// The invariant culture writes decimals with a point, whatever the machine's locale.
		Play(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", p.x, p.y));
	}

	// a tap where segment `segment` of piece i shows
	public static void TapSegment(int i, int segment)
	{
		Tap(OnScreen(Piece(i).GetPosFeuSegment(segment)));
	}

	// the matchbox, then the head of piece i: the fire starts
	public static void Light(int i)
	{
		Until(() => GameGameScript.BusyFlippingCpt == 0);
		Play("frames 2\ntap 550 1200");               // (the matchbox wakes up a frame after the last flip)
		Until(() => (LevelPhase() == 2) && !GameGameScript.AllumetteStarterBusy);
		TapSegment(i, 0);
		Until(() => LevelPhase() == 3);
	}

	// the icon is on screen and can be pressed
	public static bool Shown(int sprite)
	{
		foreach (IconManagerScript.Icon i in IconManagerScript.ListeIcon) if (i.Spr == sprite && i.Visible && i.Actif) return true;
		return false;
	}

	public static int Red { get { return GameController.DataOption.TotalAllumetteRed; } }

	// every match the player holds, all colours
	public static int Stock { get { return GameGameScript.MyTotalAllumette(); } }
}
