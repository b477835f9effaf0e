using System;
using System.IO;
using Xunit;

// Test side of the player: a fresh game in a fresh data folder, driven by the player's own commands; stdout (the
// bridge's lines) and stderr (script exceptions the engine stand-in logs) are kept for the checks.
public static class Game
{
	public static StringWriter Out, Err;

	public static void Start(string dataFolder = null)
	{
		Environment.SetEnvironmentVariable("MATCHIIZ_DATA", dataFolder ?? Path.Combine(Path.GetTempPath(), "matchiiz-test-" + Guid.NewGuid()));
		Out = new StringWriter();
		Err = new StringWriter();
		Console.SetOut(Out);
		Console.SetError(Err);
		Scene.Load();
	}

	// Command lines as in a player command file; fails on a script exception.
	public static void Play(string commands)
	{
		foreach (string line in commands.Split('\n')) Scene.Run(line);
		Assert.DoesNotContain("error:", Err.ToString());
	}

	// From a first start to the title: restore, the gift's fireworks, collect, countdown -> title.
	public static void ToTitle()
	{
		Play("frames 300\ntap 400 1000\nframes 30\ntap 650 1200\nframes 60");
		Assert.Equal(100, Scene.Phase);
	}
}
