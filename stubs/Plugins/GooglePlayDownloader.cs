// STAND-IN of the Android bridge GooglePlayDownloader (Java plugin: Google Play Games sign-in, achievements,
// leaderboard, saved games; AdMob; in-app billing; share; gallery; analytics). There is no Android here:
// this class holds the state, prints one line on stdout per outside action, and keeps the sign-in, the leaderboard,
// the achievements, the cloud save and the gallery's picture in files under Application.persistentDataPath.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public class GooglePlayDownloader {

	// ---- host / test hooks (stand-in only)
	// answer of the saved-games UI: 3 save, 2 load, 0 cancel (player command `cloud save|load|cancel`)
	public static int SavedGamesChoice = 0;
	// answer of ManageBuy: -1 failed/cancelled (always unpaid); only a test's own call sets 1+item (paid)
	public static int BuyAnswer = -1;

	// key mixed into the save-file checksum: constant
	public static byte[] UserID = new byte[48];

	static int SignedIn = 0;	// 0 signed out, 2 signed in
	static int AdMobState = 0;	// 2 interstitial loaded

	static string DataFile(string name) {
		return Application.persistentDataPath + Path.DirectorySeparatorChar + name;
	}

	// ---- sign-in (signedin.txt: 2 signed in, 0 signed out)
	public static void DoGMSAutoSignIn() {
		string path = DataFile("signedin.txt");
		if (File.Exists(path) && File.ReadAllText(path) == "2") DoGMSOuthSignIn();
	}

	public static int GetGMSSignedIn() {
		return SignedIn;
	}

	public static void DoGMSOuthSignIn() {
		SignedIn = 2;
		File.WriteAllText(DataFile("signedin.txt"), "2");
		Console.WriteLine("signed in");
	}

	public static void DoGMSSignOut() {
		SignedIn = 0;
		File.WriteAllText(DataFile("signedin.txt"), "0");
		Console.WriteLine("signed out");
	}

	// ---- achievements (one unlocked index a line)
	public static void DoGMSUnlockAchievement(int index) {
		File.AppendAllText(DataFile("achievements.txt"), index + "\n");
		Console.WriteLine("achievement " + index + " unlocked");
	}

	public static void DoGMSShowAchievements() {
		string path = DataFile("achievements.txt");
		string list = File.Exists(path) ? string.Join(" ", File.ReadAllLines(path).Distinct()) : "";
		Console.WriteLine("achievements shown: " + (list == "" ? "none unlocked" : list));
	}

	// ---- leaderboard (leaderboard.txt: one "name score" a line; this player is "me")
	static string[][] Leaderboard() {
		string path = DataFile("leaderboard.txt");
		if (!File.Exists(path)) return new string[0][];
		return File.ReadAllLines(path).Where(l => l.Trim() != "").Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)).OrderByDescending(w => long.Parse(w[1])).ToArray();
	}

	static int MyIndex(string[][] board) {
		return Array.FindIndex(board, w => w[0] == "me");
	}

	public static void DoGMSSubmitScore(int score, string leaderboardId) {
		string[][] board = Leaderboard();
		int me = MyIndex(board);
		if (me < 0 || score > long.Parse(board[me][1]))
			File.WriteAllLines(DataFile("leaderboard.txt"), board.Where(w => w[0] != "me").Select(w => w[0] + " " + w[1]).Append("me " + score));
		Console.WriteLine("score " + score + " submitted");
	}

	public static void DoGMSShowLeaderboard(string leaderboardId) {
		long[] rank = GetRawRank();
		long[] score = GetRawScore();
		string[] id = GetPlayerID();
		string list = "";
		for (int i = 0; i < id.Length - 1; i++) list += rank[i] + ". " + id[i] + " " + score[i] + ", ";
		Console.WriteLine("leaderboard shown: " + list + (rank[id.Length - 1] < 0 ? "me: no score" : "me: rank " + rank[id.Length - 1]));
	}

	public static void DoGMSLoadTopLeaderboard(int forceReload, byte scoreCollection) {
	}

	public static void DoGMSLoadCurrentPlayerLeaderboard(byte scoreCollection) {
	}

	public static void DoGSMLoadIcon() {
	}

	public static bool GetLoadTopLeaderboardBusy() {
		return false;
	}

	public static bool GetLoadIconBusy() {
		return false;
	}

	public static int GetHasError() {
		return 0;
	}

	// the top entries by score (at most 24), then the current player's own entry
	public static int GetTotalScores() {
		return Leaderboard().Take(24).Count() + 1;
	}

	public static long[] GetRawRank() {
		string[][] board = Leaderboard();
		int me = MyIndex(board);
		return board.Take(24).Select((w, i) => (long)i + 1).Append(me < 0 ? -1 : me + 1).ToArray();
	}

	public static long[] GetRawScore() {
		string[][] board = Leaderboard();
		int me = MyIndex(board);
		return board.Take(24).Select(w => long.Parse(w[1])).Append(me < 0 ? 0 : long.Parse(board[me][1])).ToArray();
	}

	public static string[] GetPlayerID() {
		return Leaderboard().Take(24).Select(w => w[0]).Append("me").ToArray();
	}

	// 96x96 0xRRGGBB per player: blank, and no player has an icon
	public static int[] GetAllTextureIcon() {
		return new int[GetTotalScores() * 96 * 96];
	}

	public static byte[] GetHasIcon() {
		return new byte[GetTotalScores()];
	}

	// ---- saved games
	public static void showSavedGamesUI() {
		Console.WriteLine("saved games shown");
	}

	public static int getSavedGameUiState() {
		return SavedGamesChoice;
	}

	public static void saveGame(byte[] data, string desc) {
		File.WriteAllBytes(DataFile("cloudsave.bin"), data);
		Console.WriteLine("cloud saved: " + desc);
	}

	public static int manageSave() {
		return 0;
	}

	public static void loadFromSnapshot() {
		Console.WriteLine(File.Exists(DataFile("cloudsave.bin")) ? "cloud loaded" : "cloud load: nothing saved");
	}

	// 2 data ready, 0 failed (nothing saved)
	public static int getLoadState() {
		return File.Exists(DataFile("cloudsave.bin")) ? 2 : 0;
	}

	public static byte[] getCloudSaveData() {
		return File.ReadAllBytes(DataFile("cloudsave.bin"));
	}

	// ---- ads
	public static bool CheckNetworkAvailable() {
		return true;
	}

	public static void loadInterstitial() {
		AdMobState = 2;
		Console.WriteLine("ad interstitial loaded");
	}

	public static int getAdMobState() {
		return AdMobState;
	}

	// the ad closes at once: getActivityState() stays 0
	public static void showInterstitial() {
		AdMobState = 0;
		Console.WriteLine("ad interstitial shown");
	}

	// ---- billing: always unpaid
	public static void StartBuy(int item) {
		Console.WriteLine("buy item " + item);
	}

	public static int ManageBuy() {
		return BuyAnswer;
	}

	// restore: done, nothing bought (an empty list, so nothing is granted nor revoked)
	public static void startRestore() {
		Console.WriteLine("restore purchases: nothing bought");
	}

	public static int manageRestore() {
		return 2;
	}

	public static byte[] getRestoreData() {
		return new byte[0];
	}

	// ---- share
	public static void share(string jpgPath) {
		Console.WriteLine("share " + jpgPath);
	}

	// 1 = an outside activity is in front
	public static int getActivityState() {
		return 0;
	}

	// ---- gallery: the picture in gallery.bin (512x512, 4 bytes a pixel, R G B in bytes 1-3, as the Android side gives
	// it) is picked; without one the user cancels
	public static void startGetImageData() {
		Console.WriteLine(File.Exists(DataFile("gallery.bin")) ? "gallery picture picked" : "gallery cancelled");
	}

	// 1 busy, 2 ready, 0 cancelled
	public static int getImageState() {
		return File.Exists(DataFile("gallery.bin")) ? 2 : 0;
	}

	public static byte[] getImageData() {
		return File.ReadAllBytes(DataFile("gallery.bin"));
	}

	// ---- analytics
	public static void trackerSend(string screen) {
		Console.WriteLine("screen " + screen);
	}
}
