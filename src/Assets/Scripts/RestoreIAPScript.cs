/*
 * Runs a restore-purchases pass over several frames. Begin shares GameScript's overlay with
 * GameGameScript, zeroes a tick counter and starts the restore through GooglePlayDownloader. Run
 * is then called repeatedly until it returns true; when data arrives it copies bytes 22–32 into
 * sticker flags and saves the options. End drops the shared overlay.
 */
using UnityEngine;

public static class RestoreIAPScript {

	static int Handle_collect;
	static bool Rebond;
	static int Phase;
	/// <summary>
	/// Counts Run calls since Begin; it is drawn on screen and is also the give-up limit.
	/// </summary>
	static int TimeOut;


	static RestoreIAPScript()  {
    }

	
	
	
	
	public static bool Begin() {

		Rebond = true;
		Phase = 0;

		GameGameScript.SpriteOverlay = GameScript.SpriteOverlay;
		TimeOut = 0;
		GooglePlayDownloader.startRestore ();

		return true;

	}

	public static void End() {
		GameGameScript.SpriteOverlay = null;
	}

	public static bool Run() {
		int etat, i;
		byte[] Vbuff;

		GameScript.SpriteOverlay.SetRenderingParametersIndex (0);
		GameController.MainLight.light.intensity = Mathf.Lerp (GameController.MainLight.light.intensity, 0.5f, GameController.DeltaTimeFloat * 3f);
		GameGameScript.AfficheNumberColor (new Vector3 (400, 640, 1), new Vector3 (1, 1, 1), TimeOut++, 0, new Color32 (0, 255, 0, 255));

		// A result of 2 means data is ready and -1 ends the pass; any other value keeps polling on
		// the next call.
		etat = GooglePlayDownloader.manageRestore ();

		if (etat == 2) {

					Vbuff = GooglePlayDownloader.getRestoreData();
					for( i = 0 ; i < Vbuff.Length ; i++)  {
					if (i == 22 && Vbuff[i]== 1)  GameController.DataOption.Sticker2 = 1;
					if (i == 23 && Vbuff[i]== 1)  GameController.DataOption.Sticker3 = 1;
					if (i == 24 && Vbuff[i]== 1)  GameController.DataOption.Sticker4 = 1;
					if (i == 25 && Vbuff[i]== 1)  GameController.DataOption.Sticker5 = 1;
					if (i == 26 && Vbuff[i]== 1)  GameController.DataOption.Sticker6 = 1;
					if (i == 27 && Vbuff[i]== 1)  GameController.DataOption.Sticker7 = 1;
					if (i == 28 && Vbuff[i]== 1)  GameController.DataOption.Sticker8 = 1;
					if (i == 29 && Vbuff[i]== 1)  GameController.DataOption.Sticker9 = 1;
					if (i == 30 && Vbuff[i]== 1)  GameController.DataOption.Sticker10 = 1;
					if (i == 31 && Vbuff[i]== 1)  GameController.DataOption.Sticker11 = 1;
					// Byte 32 is the only one that can clear a flag: 0 revokes Sticker12 and drops
					// CurrentSticker from 11 to 0.
					if (i == 32)  { 
						if (Vbuff[i]== 0) {
							GameController.DataOption.Sticker12 = 0;
							if (GameController.DataOption.CurrentSticker == 11)   GameController.DataOption.CurrentSticker = 0;
						}
						if (Vbuff[i]== 1) GameController.DataOption.Sticker12 = 1;
					}
					// Par7 becomes 1 if any of bytes 22–32 is 1, and it is never reset here.
					if (i >= 22 && i <= 32 && Vbuff[i] == 1)  GameController.DataOption.Par7 =1;
				}
				if (GameController.DataOption.Par7 > 0) Debug.Log("CANNOT DO ADS BECAUSE OF PAR7");
				else Debug.Log("ADS ARE OK !!!!!!!!!!!!!!!!!!!!!!!!!");

			// on sauvegarde ale tout 
			SaveDataScript.SaveOption();

			return true;
		}
		else if (etat == -1 || TimeOut > 500) return true;// erreur
		return false;



	}



}
