using System;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// The store (J10), the "Dare me" offer (J23), the timed challenge (J24), the golden chest (J25) and the congratulations
// (J26), played from a fresh game through the player's commands; the rules they rest on: the store's clamps, Trade(),
// the challenge cost.
public class StoreChallengeTests
{
	static bool Sounding(AudioClip clip)
	{
		// Only a clip still playing counts, so callers check within a few frames of the tap that
		// should sound it.
		foreach (GameObject s in GameController.PoolAudioSource) if (s.audio.clip == clip && s.audio.isPlaying) return true;
		return false;
	}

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
		// The tap that opens the store comes after the stock is set, so the store reads these
		// figures.
		Game.Until(() => BoiteAllumetteScript.Phase == 5);
	}

	// a tap on a store button, then the box spins until it stops and opens again
	static void StoreTap(string button)
	{
		Game.Play("tap " + button);
		Game.Until(() => BoiteAllumetteScript.Phase == 5);
	}

	// A saved game short of matches on `level`: Title Play -> level intro Play -> TooShort -> Return. With nothing to
	// play, the return offers the challenge half of the time, once a run: each new run rolls again (the engine's
	// generator starts the same each run, so a few of its numbers are drawn first).
	static void DareMeFromTooShort(int level, int completed)
	{
		for (int roll = 0; ; roll++)
		{
			Game.ToLevelIntro(level, () =>
			{
				GameController.DataOption.CompletetedGame = completed;
				// One red match is too few for the level, which gives the TooShort screen.
				GameController.DataOption.TotalAllumetteRed = 1;
			});
			Game.Play("tap 400 1185\nframes 30");
			Assert.Equal(102, Scene.Phase);
			// Drawing `roll` numbers first shifts the roll, so each run of the loop can give a
			// different answer.
			for (int i = 0; i < roll; i++) UnityEngine.Random.Range(1, 100);
			Game.Play("tap 650 1150\nframes 30");
			if (Scene.Phase == 105) break;
			Assert.Equal(99, Scene.Phase);
			// Ten runs bound the loop, so a roll that never offers the dare fails instead of
			// hanging.
			Assert.True(roll < 10);
		}
		Game.Until(() => Game.Shown(170));
	}

	// A saved game on `level` (left during its burn), every match as its solution
	static void Solved(int level)
	{
		GameController.DataOption.TotalAllumetteRed = 100;
		BinaryReader r = new BinaryReader(new MemoryStream(GameGameScript.GetLdata()));
		// The file opens with one int ahead of the designs.
		r.ReadInt32();
		// Each call reads the next design, so `level` calls leave that level's design in
		// TheLevelDesign.
		for (int i = 0; i < level; i++) PlayFieldScript.LoadDesignBinary(ref r);
		// Angles are stored in quarter turns, so an angle of 270 is saved as 3.
		for (int i = 0; i < PlayFieldScript.TheLevelDesign.TotalObject; i++) GameController.DataOption.LastConfiguration[i] = (byte)(PlayFieldScript.TheLevelDesign.LO[i].angle / 90);
		// With LevelLoaded set, the intro resumes this saved configuration instead of a fresh one.
		GameController.DataOption.LevelLoaded = 1;
	}

	// that game: the level intro, Play, lit at match 0's head, burnt whole, then Continue (`roll`: numbers of the
	// engine's generator drawn first, as above).
	static void PassLevel(int level, int roll)
	{
		Game.ToLevel(level, () =>
		{
			Solved(level);
			GameController.DataOption.ChallengeCounter = 1;
		});
		BurnAndContinue(roll);
	}

	static void BurnAndContinue(int roll)
	{
		Game.Light(0);
		Game.Until(() => Game.Shown(36));
		for (int i = 0; i < roll; i++) UnityEngine.Random.Range(0, 100);
		Game.Play("tap 650 1200\nframes 10");
	}

	// level 2 passed until the dare is offered (level 3 now, the challenge counter at 0: 41 % of dares)
	static void DareOfferedAfterLevel2()
	{
		for (int roll = 0; ; roll++)
		{
			PassLevel(2, roll);
			if (Scene.Phase == 105) break;
			Assert.Equal(101, Scene.Phase);
			Assert.True(roll < 10);
		}
		Game.Until(() => Game.Shown(170));
	}

	// yes to the dare, the power bar stopped `wait` frames late: the wheel picks the challenge
	static void Dare(int wait)
	{
		Game.Play("tap 650 1150");
		Game.Until(() => (byte)Game.Private(typeof(SelectChallengeScript), "ThePhase") == 6);
		// The extra frames move where the power bar stops, and with it what the wheel picks.
		Game.Play("frames " + (5 + wait) + "\ntap 400 900");
		Game.Until(() => Scene.Phase == 106);
	}

	[Fact]
	public void StoreFromTheTitleIconGivesNothingUnpaidAndTwoHintsWhenPaid()
	{
		StoreFromTitle(45, 0, 0, 0, 0);
		Game.Play("tap 160 388");                       // the hints: item 15, 2 hints
		Assert.Equal(15, BoiteAllumetteManagerScript.CurrentItem);

		// billing answers -1: the box stops, "bad" sound, nothing given
		Assert.False(Sounding(GameController.GCO.SOUND_bad));
		// BuyAnswer is not set yet here; three frames are enough for the "bad" sound to be
		// playing.
		Game.Play("tap 400 1175\nframes 3");
		Assert.Contains("buy item 15", Game.Out.ToString());
		Assert.True(Sounding(GameController.GCO.SOUND_bad));
		Game.Until(() => BoiteAllumetteScript.Phase == 5);
		// The fresh game's one hint is unchanged.
		Assert.Equal(1, GameController.DataOption.NbHint);
		Assert.Equal(0, GameController.DataOption.Par7);

		// paid: +2 hints, the player has paid (no more ads), saved
		GooglePlayDownloader.BuyAnswer = 1 + 15;
		StoreTap("400 1175");
		Assert.Equal(3, GameController.DataOption.NbHint);
		Assert.Equal(1, GameController.DataOption.Par7);
		Assert.Equal(-1, GameController.DataOption.CurrentAB);

		Game.Play("tap 650 1175");                      // back
		Game.Until(() => !BoiteAllumetteManagerScript.Active);
		Assert.Equal(100, Scene.Phase);
		// The values are read back after the restart, which shows they were saved rather than only
		// held in memory.
		Game.Restart();     // the next run reads the save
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
		Game.Until(() => BoiteAllumetteScript.Phase == 5);

		// each match in the box is a closed stick: its end cap (the mesh's last 4 vertices) is where its sides end
		GameObject inBox = ((GameObject[])Game.Private(typeof(BoiteAllumetteManagerScript), "AllumetteInBox"))[0];
		Mesh stick = (Mesh)typeof(AllumetteInTheBoxScript).GetField("BoisBodyMesh", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(inBox.GetComponent<AllumetteInTheBoxScript>());
		float far = float.MaxValue;
		foreach (Vector3 p in stick.vertices) far = Mathf.Min(far, p.z);
		// All of the last 4 vertices lie at the lowest z, the far end of the stick.
		for (int v = stick.vertices.Length - 4; v < stick.vertices.Length; v++) Assert.Equal(far, stick.vertices[v].z);

		// blue, trade only: 100 of the stock for 50 blue
		Game.Play("tap 400 144");
		Assert.True(Game.Shown(174));
		StoreTap("150 1175");
		// 300 - 100 = 200 red are left.
		Assert.Equal(200, Game.Red);
		Assert.Equal(50, GameController.DataOption.TotalAllumetteBlue);

		// the stickers: 1 (on the box), then 2, owned: "set" puts it on the box
		Game.Play("tap 400 388\ntap 400 388");
		Assert.Equal(22, BoiteAllumetteManagerScript.CurrentItem);
		Assert.True(Game.Shown(178));
		StoreTap("400 1175");
		Assert.Equal(1, GameController.DataOption.CurrentSticker);
		// The stock is 200 red + 50 blue, so setting an owned sticker took nothing.
		Assert.Equal(250, Game.Stock);
		Assert.DoesNotContain("buy item", Game.Out.ToString());   // neither trade nor set asks the billing
		Assert.Equal(0, GameController.DataOption.Par7);           // nor counts as a purchase (ads stay on)

		Game.Play("back");
		Game.Until(() => !BoiteAllumetteManagerScript.Active);
		Assert.Equal(100, Scene.Phase);
	}

	[Fact]
	public void APaidCustomStickerTakesTheGalleryPictureOntoTheBox()
	{
		StoreFromTitle(45, 0, 0, 0, 0);
		// Sticker n is item 20 + n and CurrentSticker n - 1; twelve taps from item 0 reach item
		// 32, so CurrentSticker is 11.
		for (int i = 0; i < 12; i++) Game.Play("tap 400 388");     // the stickers, to the last: the custom one
		Assert.Equal(32, BoiteAllumetteManagerScript.CurrentItem);

		// the picture the gallery hands over: 4 bytes a pixel, R G B in bytes 1-3
		byte[] picture = new byte[512 * 512 * 4];
		// A fixed seed makes the picture the same on every run.
		new System.Random(7).NextBytes(picture);
		File.WriteAllBytes(Path.Combine(Game.Folder, "gallery.bin"), picture);
		GooglePlayDownloader.BuyAnswer = 1 + 32;
		StoreTap("400 1175");
		Assert.Contains("gallery picture picked", Game.Out.ToString());
		Assert.Equal(11, GameController.DataOption.CurrentSticker);
		Assert.True(File.Exists(Path.Combine(Game.Folder, "stickerH.bin")));

		// saved by StmScript, loaded back onto the box's label
		GameObject box = (GameObject)Game.Private(typeof(BoiteAllumetteManagerScript), "ba");
		Color32[] label = ((Texture2D)GameController.GetChild(box, "etiquette").renderer.material.mainTexture).GetPixels32();
		// One pixel in 997 is sampled; byte 0 of each pixel is not compared, and alpha is always
		// 255.
		for (int i = 0; i < 512 * 512; i += 997)
			Assert.Equal(new Color32(picture[i * 4 + 1], picture[i * 4 + 2], picture[i * 4 + 3], 255), label[i]);
	}

	[Fact]
	public void StoreClampsColoursAt9999AndHintsAndFansAt99()
	{
		// 9900 + 200 = 10100 is clamped to 9999; 98 + 2 = 100 hints and 99 + 1 fans are clamped to
		// 99.
		StoreFromTitle(9900, 0, 0, 0, 0);
		GameController.DataOption.NbHint = 98;
		GameController.DataOption.NbVentilo = 99;

		Assert.Equal(0, BoiteAllumetteManagerScript.CurrentItem);   // red 200
		GooglePlayDownloader.BuyAnswer = 1 + 0;
		StoreTap("400 1175");
		Assert.Equal(9999, Game.Red);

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
		Assert.Equal(0, Game.Red);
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
		// The box stays at phase 5, so a refused trade never spins it.
		Assert.Equal(5, BoiteAllumetteScript.Phase);
		Assert.Equal(50, Game.Stock);
		Assert.Equal(0, GameController.DataOption.Sticker3);
		Assert.Equal(1, GameController.DataOption.CurrentSticker);
	}

	[Fact]
	public void DareMeCostsFiveMatchesForEveryFiveLevelsFrom20To200AndIsRefusedWithoutThem()
	{
		DareMeFromTooShort(100, 0);
		Assert.Equal(105, SelectChallengeScript.CostChallenge);
		// Level 500 is past the top, so the cost stays at 200.
		DareMeFromTooShort(250, 1);                     // level 500 of the game
		Assert.Equal(200, SelectChallengeScript.CostChallenge);
		// Level 7 is below the floor, so the cost is 20.
		DareMeFromTooShort(7, 0);
		Assert.Equal(20, SelectChallengeScript.CostChallenge);

		Assert.False(Sounding(GameController.GCO.SOUND_bad));
		Game.Play("tap 650 1150");                      // yes, with 1 match
		Assert.True(Sounding(GameController.GCO.SOUND_bad));
		// The one match held is not taken.
		Assert.Equal(1, Game.Stock);
		Assert.Equal(105, Scene.Phase);
		Assert.True(Game.Shown(170));

		Game.Play("tap 150 1150\nframes 5");            // no: where TooShort's return was going
		Assert.Equal(99, Scene.Phase);
	}

	[Fact]
	public void DareMeAfterALevelIsPaidAndAWonChallengeOpensTheChest()
	{
		DareOfferedAfterLevel2();
		int stock = Game.Stock;
		Assert.Equal(20, SelectChallengeScript.CostChallenge);

		// yes: the cost counts down from the stock, then the power bar; stopping it spins the wheel -> a challenge
		Game.Play("tap 650 1150");
		Game.Until(() => (byte)Game.Private(typeof(SelectChallengeScript), "ThePhase") == 6);
		// The cost of 20 is taken from the stock before the power bar starts.
		Assert.Equal(stock - 20, Game.Stock);
		Game.Play("frames 5\ntap 400 900");
		Game.Until(() => Scene.Phase == 106);
		Assert.Equal(2, GameController.DataOption.ChallengeLevel);   // challenge level 1 is played
		// clock, turns or percent (not the colour hunt): flipping the middle match then lighting the first wins each
		Assert.Contains(SelectChallengeScript.ChallengeChoice, new[] { 1, 2, 4 });

		Game.Until(() => (int)Game.Private(typeof(TimeChallengeScript), "GamePhase") == 1);
		byte before = PlayFieldScript.LastConfigurationChallenge[1];
		Game.Play("frames 2");
		Game.TapSegment(1, 1);
		// A tap turns the match by two quarter turns, so 3 becomes 1.
		Assert.Equal((before + 2) % 4, PlayFieldScript.LastConfigurationChallenge[1]);
		Game.Until(() => Game.Shown(103) && Game.Piece(1).CanBeFlipped);
		Game.Play("tap 550 1200");
		Game.Until(() => (int)Game.Private(typeof(TimeChallengeScript), "GamePhase") == 2 && !GameGameScript.AllumetteStarterBusy);
		Game.TapSegment(0, 0);
		Game.Until(() => Game.Shown(36));
		Assert.True(TimeChallengeScript.WeFinishChallenge);
		// what the golden chest can pay: score, red matches, hints, fans
		int[] Held() { GameController.OptionS d = GameController.DataOption; return new[] { d.Score, d.TotalAllumetteRed, d.NbHint, d.NbVentilo }; }
		int[] held = Held();
		Game.Play("tap 650 1200\nframes 5");
		Assert.Equal(107, Scene.Phase);

		// the chest pays the prize the dare drew, by its cost of 20, saved at once; its button leads on to the next level
		int[] prize = { 200, 40, 1, 1 };
		// ChallengeCadeau indexes both arrays, so a draw of 1, for example, adds 40 red matches.
		held[SelectChallengeScript.ChallengeCadeau] += prize[SelectChallengeScript.ChallengeCadeau];
		Assert.Equal(held, Held());
		Game.Play("tap 400 1185\nframes 5");
		Assert.Equal(101, Scene.Phase);
		// The values are read back after the restart, which shows the chest's pay was saved at
		// once.
		Game.Restart();
		Assert.Equal(held, Held());
	}

	[Fact]
	public void PassingLevel250ShowsTheCongratulationsThenNextGoesToLevel1()
	{
		PassLevel(250, 0);
		Assert.Equal(103, Scene.Phase);
		// Passing level 250 sets Level back to 1 and counts the game as completed once.
		Assert.Equal(1, GameController.DataOption.Level);
		Assert.Equal(1, GameController.DataOption.CompletetedGame);
		Assert.Contains("screen CONGRAT", Game.Out.ToString());
		Game.Play("frames 30\ntap 400 1185\nframes 5");
		Assert.Equal(101, Scene.Phase);
	}

	// ---- J24 (a lost colour hunt leaves its count to find behind: a dare that follows on a challenge level of fewer
	// matches still starts)
	[Fact]
	public async Task ADareAfterALostColourHuntStillStartsOnALevelOfFewerMatches()
	{
		for (int roll = 0; ; roll++)
		{
			// a dare after level 2 on challenge level 39 (14 matches, 4 to find), until the wheel gives the colour hunt
			for (int wait = 0; ; wait++)
			{
				DareOfferedAfterLevel2();
				// This is set after the offer and before yes, so the dare plays challenge level
				// 39.
				GameController.DataOption.ChallengeLevel = 39;
				Dare(wait);
				if (SelectChallengeScript.ChallengeChoice == 3) break;
				// Forty waits bound the search for the colour hunt.
				Assert.True(wait < 40);
			}
			// lost at once on a match of another colour: back to level 3's intro
			Game.Until(() => (int)Game.Private(typeof(TimeChallengeScript), "GamePhase") == 6);
			Game.Play("frames 2");
			int wrong = 0;
			while (Game.Piece(wrong).TheColorType == (int)Game.Private(typeof(TimeChallengeScript), "ColorToFind")) wrong++;
			Game.TapSegment(wrong, 1);
			Game.Until(() => Game.Shown(36));
			Game.Play("tap 650 1200\nframes 5");
			Assert.Equal(101, Scene.Phase);

			// level 3 passed in the same run and dared again, on challenge level 1 (3 matches) as a pick past level 50
			// can be
			Solved(3);
			// With the counter at 0, the return offers the dare (41 % of the time, as above).
			GameController.DataOption.ChallengeCounter = 0;
			// Challenge level 1 is set for the next dare.
			GameController.DataOption.ChallengeLevel = 1;
			Game.IntroToLevel();
			BurnAndContinue(roll);
			if (Scene.Phase == 105) break;
			Assert.Equal(101, Scene.Phase);
			Assert.True(roll < 10);
		}
		Game.Until(() => Game.Shown(170));
		Dare(0);
		Assert.Contains(SelectChallengeScript.ChallengeChoice, new[] { 1, 2, 4 });

		// its 3 matches are laid out and it starts (on a thread of its own: a stalled frame would never return)
		await Task.Run(() => Game.Until(() => (int)Game.Private(typeof(TimeChallengeScript), "GamePhase") == 1)).WaitAsync(TimeSpan.FromSeconds(30));
		// Only challenge level 1's 3 matches are recorded, with nothing carried over from level
		// 39's colour hunt.
		Assert.Equal(3, PlayFieldScript.TotalRecordObject);
	}
}
