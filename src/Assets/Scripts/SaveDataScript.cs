/*
 * Serializes the game's option record into a shared 512-byte buffer, guards it with a running-sum
 * encoding, and stores it in a local file or a cloud snapshot. OptionsToBuffer and BufferToOptions
 * walk the same field list in the same order through the writerWrite and readerRead overloads.
 * Every one of those overloads advances the shared cursor SaveBufferPos. ApplyC encodes the
 * written bytes and appends a 3-byte sum; RemoveC reverses that in place and reports whether the
 * sum returns to zero. Saving runs reset, fill, encode; loading decodes, rewinds the cursor and
 * then reads.
 */
using UnityEngine;
using System.IO;
using System;

public static class SaveDataScript {

	/// <summary>
	/// Cursor shared by every read, write and encode step; each caller sets it to zero, directly or
	/// through ResetSaveBuffer, before a pass.
	/// </summary>
	static int SaveBufferPos = 0;
	/// <summary>
	/// Holds one record plus its 3 sum bytes; writing past its 512 bytes throws
	/// IndexOutOfRangeException.
	/// </summary>
	static byte[] SaveBuffer = new byte[512];
	/// <summary>
	/// Cloud packet: a 4-byte progress value and a 4-byte payload size, both big-endian, then the
	/// encoded payload from offset 8.
	/// </summary>
	static byte[] tempobuff = new byte[512];

	private static void writerWrite(int a){
		// BitConverter uses the machine's byte order; the readers use the same converter, so
		// writer and reader agree on one platform.
		byte[] temp = System.BitConverter.GetBytes(a);

		for (int i = 0; i < temp.Length; i++) {
			SaveBuffer[SaveBufferPos++] = temp [i];
		}

	}

	private static void writerWrite(uint a){
		byte[] temp = System.BitConverter.GetBytes(a);
		
		for (int i = 0; i < temp.Length; i++) {
			SaveBuffer[SaveBufferPos++] = temp [i];
		}
		
	}

	
	private static void writerWrite(double a){
		byte[] temp = System.BitConverter.GetBytes(a);
		
		for (int i = 0; i < temp.Length; i++) {
			SaveBuffer[SaveBufferPos++] = temp [i];
		}

	}


	private static void writerWrite(float a){
		byte[] temp = System.BitConverter.GetBytes(a);
		
		for (int i = 0; i < temp.Length; i++) {
			SaveBuffer[SaveBufferPos++] = temp [i];
		}
		
	}


	/// <summary>
	/// A single byte is stored as is and advances the cursor by one.
	/// </summary>
	private static void writerWrite(byte a){
		
		SaveBuffer[SaveBufferPos++] = a;
		
		
	}

	private static void writerWrite(byte[] a,int start,int nb){
		
		for (int i = 0; i < nb; i++) {
			SaveBuffer[SaveBufferPos++] = a [start+i];
		}
		
	}


	private static void readerRead(ref int a){
		
		// Reads 4 bytes at the cursor in the byte order writerWrite(int) produced, then steps past
		// them.
		a = System.BitConverter.ToInt32(SaveBuffer, SaveBufferPos);
		
		SaveBufferPos += 4;
	}


	private static void readerRead(ref uint a){
		
		a = System.BitConverter.ToUInt32(SaveBuffer, SaveBufferPos);
		
		SaveBufferPos += 4;
	}

	/// <summary>
	/// Doubles take 8 bytes, so the cursor moves by 8.
	/// </summary>
	private static void readerRead(ref double a){
		
		a = System.BitConverter.ToDouble(SaveBuffer, SaveBufferPos);
		
		SaveBufferPos += 8;
	}


	private static void readerRead(ref float a){
		
		a = System.BitConverter.ToSingle(SaveBuffer, SaveBufferPos);
		
		SaveBufferPos += 4;
	}


	private static void readerRead(ref byte[] a, int nb){
		
		for (int i = 0; i < nb; i++) {
			a [i] = SaveBuffer [SaveBufferPos++];
		}
		
	}

	private static void readerRead(ref byte a){
		
		a = SaveBuffer [SaveBufferPos++];
		
		
	}

	
	
	private static void ResetSaveBuffer() {
		int i;
		SaveBufferPos = 0;
		for (i = 0; i < SaveBuffer.Length; i++) { SaveBuffer [i] = 0; }
	}
	
	private static void OptionsToBuffer() {
		// The format version goes first. BufferToOptions reads fields added after version 1 only
		// when the stored version is high enough, so new fields belong at the end under a higher
		// number.
		int version =5;
		int i, j, k;
		byte hours, minutes;
		DateTime Vdate;
		
		writerWrite (version);

		Vdate = DateTime.UtcNow;

		// The UTC hour and minute are stored, but BufferToOptions reads them and discards them.
		hours = (byte)Vdate.Hour;

		minutes = (byte)DateTime.UtcNow.Minute;
		
		writerWrite (hours);
		writerWrite (minutes);

		


		// Each field's size comes from the writerWrite overload chosen by its declared type, so
		// changing a field's type in DataOption shifts every later field in the layout.
		writerWrite (GameController.DataOption.LevelLoaded);
		writerWrite (GameController.DataOption.Level);
		writerWrite (GameController.DataOption.SfxVolume);
		writerWrite (GameController.DataOption.MusicVolume);
		writerWrite (GameController.DataOption.TopPercentageLevel);
		writerWrite (GameController.DataOption.NbHint);
		writerWrite (GameController.DataOption.NbVentilo);
		writerWrite (GameController.DataOption.HintUsedMode);
		writerWrite (GameController.DataOption.HintPosDisplay);

		for (i = 0; i < 3; i++) {
			writerWrite (GameController.DataOption.HintPosBrule [i].x);
			writerWrite (GameController.DataOption.HintPosBrule [i].y);
			writerWrite (GameController.DataOption.HintPosBrule [i].z);
		}

		writerWrite (GameController.DataOption.BonusLevel);
		writerWrite (GameController.DataOption.BonusLevelExtra);
		writerWrite (GameController.DataOption.CoffreTotalBonus);
		writerWrite (GameController.DataOption.RoueTotalBonus);
		
		writerWrite (GameController.DataOption.ScoreMultiplicateur);
		writerWrite (GameController.DataOption.BetMultiplicateur);
		writerWrite (GameController.DataOption.CoffreAlreadyBurned);
		writerWrite (GameController.DataOption.RoueAlreadyBurned);
		writerWrite (GameController.DataOption.RocketAlreadyBurned);
		writerWrite (GameController.DataOption.WePaidForTheLevel);
		writerWrite (GameController.DataOption.WeAlreadyPassedTheLevel);
		writerWrite (GameController.DataOption.NumeroTentative);
		
		writerWrite (GameController.DataOption.LevelValeurAllumette);
		writerWrite (GameController.DataOption.MiseEnJeuAllumetteRed);
		writerWrite (GameController.DataOption.MiseEnJeuAllumettePink);
		writerWrite (GameController.DataOption.MiseEnJeuAllumetteBlue);
		writerWrite (GameController.DataOption.MiseEnJeuAllumetteGreen);
		writerWrite (GameController.DataOption.MiseEnJeuAllumetteOrange);
		writerWrite (GameController.DataOption.TotalAllumetteRed);
		writerWrite (GameController.DataOption.TotalAllumettePink);
		writerWrite (GameController.DataOption.TotalAllumetteBlue);
		writerWrite (GameController.DataOption.TotalAllumetteGreen);
		writerWrite (GameController.DataOption.TotalAllumetteOrange);
		
		
		writerWrite (GameController.DataOption.Sticker1);
		writerWrite (GameController.DataOption.Sticker2);
		writerWrite (GameController.DataOption.Sticker3);
		writerWrite (GameController.DataOption.Sticker4);
		writerWrite (GameController.DataOption.Sticker5);
		writerWrite (GameController.DataOption.Sticker6);
		writerWrite (GameController.DataOption.Sticker7);
		writerWrite (GameController.DataOption.Sticker8);
		writerWrite (GameController.DataOption.Sticker9);
		writerWrite (GameController.DataOption.Sticker10);
		writerWrite (GameController.DataOption.Sticker11);
		writerWrite (GameController.DataOption.Sticker12);
		writerWrite (GameController.DataOption.CurrentSticker);
		writerWrite (GameController.DataOption.CurrentAB);


		writerWrite (GameController.DataOption.TimeOutCadeaux);
		writerWrite (GameController.DataOption.LevelMinimumToPass);
		writerWrite (GameController.DataOption.Score);

		// Fixed counts of 64 LastConfiguration and 56 AchievementList entries; BufferToOptions
		// reads the same counts.
		for (k = 0; k < 64; k++) {
			writerWrite (GameController.DataOption.LastConfiguration [k]);
		}
		
		for (j = 0; j < 56; j++) {
			writerWrite (GameController.DataOption.AchievementList [j]);
		}

		writerWrite (GameController.DataOption.TotalPerfectInARaw);
		writerWrite (GameController.DataOption.TotalPerfect);


		writerWrite (GameController.DataOption.CompletetedGame);


		writerWrite (GameController.DataOption.Par1);
		writerWrite (GameController.DataOption.Par2);
		writerWrite (GameController.DataOption.Par3);
		writerWrite (GameController.DataOption.Par4);
		writerWrite (GameController.DataOption.Par5);
		writerWrite (GameController.DataOption.Par6);
		writerWrite (GameController.DataOption.Par7);

		// The count follows BitPlayed.Length at save time and reading uses the length at load
		// time, so the two lengths must match.
		for (k = 0; k < GameController.DataOption.BitPlayed.Length ; k++) {	writerWrite (GameController.DataOption.BitPlayed[k]); }
		
		writerWrite (GameController.DataOption.BoughtMatchiizColor);

		writerWrite (GameController.DataOption.ChallengeLevel);
		writerWrite (GameController.DataOption.ChallengeCounter);


		writerWrite (GameController.DataOption.FanPowerUpTime);
		writerWrite (GameController.DataOption.FanPowerUpValue);

		writerWrite (GameController.DataOption.ScoreCollection);

	}




	private static void BufferToOptions() {
		int version =0;
		int i, j, k;
		byte hours = 0, minutes = 0;

		// Reads in exactly OptionsToBuffer's order; any mismatch shifts every field after it.
		readerRead (ref version);
		
		readerRead (ref hours);
		readerRead (ref minutes);
		
		readerRead (ref GameController.DataOption.LevelLoaded);
		readerRead (ref GameController.DataOption.Level);
		readerRead (ref GameController.DataOption.SfxVolume);
		readerRead (ref GameController.DataOption.MusicVolume);
		readerRead (ref GameController.DataOption.TopPercentageLevel);
		readerRead (ref GameController.DataOption.NbHint);
		readerRead (ref GameController.DataOption.NbVentilo);
		readerRead (ref GameController.DataOption.HintUsedMode);
		readerRead (ref GameController.DataOption.HintPosDisplay);
		
		for (i = 0; i < 3; i++) {
			readerRead (ref GameController.DataOption.HintPosBrule [i].x);
			readerRead (ref GameController.DataOption.HintPosBrule [i].y);
			readerRead (ref GameController.DataOption.HintPosBrule [i].z);
		}
		
		
		readerRead (ref GameController.DataOption.BonusLevel);
		readerRead (ref GameController.DataOption.BonusLevelExtra);
		readerRead (ref GameController.DataOption.CoffreTotalBonus);
		readerRead (ref GameController.DataOption.RoueTotalBonus);
		
		readerRead (ref GameController.DataOption.ScoreMultiplicateur);
		readerRead (ref GameController.DataOption.BetMultiplicateur);
		readerRead (ref GameController.DataOption.CoffreAlreadyBurned);
		readerRead (ref GameController.DataOption.RoueAlreadyBurned);
		readerRead (ref GameController.DataOption.RocketAlreadyBurned);
		readerRead (ref GameController.DataOption.WePaidForTheLevel);
		readerRead (ref GameController.DataOption.WeAlreadyPassedTheLevel);
		readerRead (ref GameController.DataOption.NumeroTentative);
		
		readerRead (ref GameController.DataOption.LevelValeurAllumette);
		readerRead (ref GameController.DataOption.MiseEnJeuAllumetteRed);
		readerRead (ref GameController.DataOption.MiseEnJeuAllumettePink);
		readerRead (ref GameController.DataOption.MiseEnJeuAllumetteBlue);
		readerRead (ref GameController.DataOption.MiseEnJeuAllumetteGreen);
		readerRead (ref GameController.DataOption.MiseEnJeuAllumetteOrange);
		readerRead (ref GameController.DataOption.TotalAllumetteRed);
		readerRead (ref GameController.DataOption.TotalAllumettePink);
		readerRead (ref GameController.DataOption.TotalAllumetteBlue);
		readerRead (ref GameController.DataOption.TotalAllumetteGreen);
		readerRead (ref GameController.DataOption.TotalAllumetteOrange);
		
		
		readerRead (ref GameController.DataOption.Sticker1);
		readerRead (ref GameController.DataOption.Sticker2);
		readerRead (ref GameController.DataOption.Sticker3);
		readerRead (ref GameController.DataOption.Sticker4);
		readerRead (ref GameController.DataOption.Sticker5);
		readerRead (ref GameController.DataOption.Sticker6);
		readerRead (ref GameController.DataOption.Sticker7);
		readerRead (ref GameController.DataOption.Sticker8);
		readerRead (ref GameController.DataOption.Sticker9);
		readerRead (ref GameController.DataOption.Sticker10);
		readerRead (ref GameController.DataOption.Sticker11);
		readerRead (ref GameController.DataOption.Sticker12);
		readerRead (ref GameController.DataOption.CurrentSticker);
		readerRead (ref GameController.DataOption.CurrentAB);
		
		
		readerRead (ref GameController.DataOption.TimeOutCadeaux);
		readerRead (ref GameController.DataOption.LevelMinimumToPass);
		readerRead (ref GameController.DataOption.Score);
		
		for (k = 0; k < 64; k++) {
			readerRead (ref GameController.DataOption.LastConfiguration [k]);
		}
		
		for (j = 0; j < 56; j++) {
			readerRead (ref GameController.DataOption.AchievementList [j]);
		}
		
		readerRead (ref GameController.DataOption.TotalPerfectInARaw);
		readerRead (ref GameController.DataOption.TotalPerfect);
		
		
		readerRead (ref GameController.DataOption.CompletetedGame);
		
		
		readerRead (ref GameController.DataOption.Par1);
		readerRead (ref GameController.DataOption.Par2);
		readerRead (ref GameController.DataOption.Par3);
		readerRead (ref GameController.DataOption.Par4);
		readerRead (ref GameController.DataOption.Par5);
		readerRead (ref GameController.DataOption.Par6);
		readerRead (ref GameController.DataOption.Par7);
		
		for (k = 0; k < GameController.DataOption.BitPlayed.Length ; k++) {	readerRead (ref GameController.DataOption.BitPlayed[k]); }
		
		readerRead (ref GameController.DataOption.BoughtMatchiizColor);

		// Older records stop earlier, and the fields they lack keep their current in-memory
		// values.
		if (version >= 2) {
			readerRead (ref GameController.DataOption.ChallengeLevel);
		}
		
		if (version >= 3) {
			readerRead (ref GameController.DataOption.ChallengeCounter);
		}

		if (version >= 4) {
			readerRead (ref GameController.DataOption.FanPowerUpTime);
			readerRead (ref GameController.DataOption.FanPowerUpValue);
		}
		
		if (version >= 5) {
			readerRead (ref GameController.DataOption.ScoreCollection);
		}


	}




	/// <summary>
	/// Encodes SaveBuffer from start up to the cursor, in place. A running sum grows by 7 plus each
	/// plain byte and is kept to 28 bits. Each byte gets the sum's low 8 bits added, plus UserID[i
	/// % 48] when useid is set, both mod 256. The sum's low three bytes are then appended
	/// low-first, so the record grows by 3. Example: a lone byte 16 gives sum 23, is stored as 39,
	/// and is followed by 23, 0, 0.
	/// </summary>
	private static void ApplyC(int start, bool useid) {
		int somme = 0;
		int temp;
		for (int i = start; i < SaveBufferPos; i++) {
			somme += 7;
			somme += SaveBuffer [i];
			somme &= 0x0fffffff;

			temp = SaveBuffer[i];
			temp += somme & 0xFF;
			if (temp >= 256) temp -= 256;
			if (useid) {
				temp += GooglePlayDownloader.UserID[i%48];
				if (temp >= 256) temp -= 256;
			}
			SaveBuffer[i] = (byte)temp;
		}

		// Only 24 bits of the sum are kept. The buffer's 512 bytes, each at most 255 plus 7, sum
		// to at most 134144, well under 2^24, so nothing is lost.
		SaveBuffer [SaveBufferPos++] = (byte)(0xFF & somme);
		somme >>= 8;
		SaveBuffer [SaveBufferPos++] = (byte)(0xFF & somme);
		somme >>= 8;
		SaveBuffer [SaveBufferPos++] = (byte)(0xFF & somme);
	}

	/// <summary>
	/// size is the full record length, including the 3 trailing sum bytes. After reading the sum
	/// back, RemoveC walks from the last payload byte down to until. For each byte it subtracts the
	/// sum's low 8 bits, and UserID when usid is set, to recover the plain byte, then removes that
	/// byte and 7 from the sum. It returns true only if the sum ends at zero. Continuing the ApplyC
	/// example: with size 4 and sum 23, the stored 39 gives 16, and 23 - 16 - 7 = 0.
	/// </summary>
	private static  bool RemoveC(int size, int until, bool usid) {
		int somme = 0;
		size -= 3;
		somme = SaveBuffer [size+2];
		somme <<= 8;
		somme |= SaveBuffer [size+1];
		somme <<= 8;
		somme |= SaveBuffer [size];
		size--;

		int temp;
		for (; size >= until; size--) {
			temp = SaveBuffer[size];
			temp -= (somme & 0xFF);
			if (temp < 0) temp += 256;
			if (usid) {
				// Uses the same UserID index as ApplyC, so a record encoded with different UserID
				// bytes decodes to other values and the sum check normally fails.
				temp -= GooglePlayDownloader.UserID[size%48];
				if (temp < 0) temp += 256;
			}
			SaveBuffer[size] = (byte)temp;

			somme -= temp;
			somme -= 7;
			somme &= 0x0fffffff;
		}
		// Decoding happens in place even when the check fails, so afterwards SaveBuffer no longer
		// holds the encoded bytes.
		return (somme == 0);
	}
	




	/// <summary>
	/// Writes optionH.bin under persistentDataPath as a 4-byte length, which counts the 3 sum
	/// bytes, followed by the encoded record; errors are only logged.
	/// </summary>
	public static void SaveOption() {
		
		

		try {
			string savePath = Application.persistentDataPath  + Path.DirectorySeparatorChar + "optionH.bin";
			if (File.Exists(savePath)) File.Delete(savePath);
			FileStream streamWriter = File.Create(savePath);
			BinaryWriter writer = new BinaryWriter(streamWriter);
			ResetSaveBuffer();
			OptionsToBuffer ();
			// Keyed by UserID, unlike the cloud copy.
			ApplyC(0,true);
			writer.Write(SaveBufferPos); 
			writer.Write (SaveBuffer,0,SaveBufferPos);
			writer.Flush();
			writer.Close();
			streamWriter.Close();
		} catch (Exception e) { Debug.Log (e.ToString ()); }
		
		
		
}


	/// <summary>
	/// A missing file leaves the in-memory options untouched, and so does a record whose sum check
	/// fails.
	/// </summary>
	public static void LoadOption() {
		
		try {
			string savePath = Application.persistentDataPath + Path.DirectorySeparatorChar + "optionH.bin";
			if (!File.Exists(savePath)) return;
			
			using (FileStream streamReader = File.OpenRead(savePath)) {
			BinaryReader reader = new BinaryReader(streamReader);
			// Nelement includes the 3 sum bytes and is used as read, so a value above 512 makes
			// Read throw and the failure is only logged.
			int Nelement = reader.ReadInt32();
			reader.Read(SaveBuffer,0,Nelement);
			
			if (RemoveC(Nelement,0,true)) {
			
				// RemoveC does not move the cursor, so it is rewound here before the fields are
				// read from the start.
				SaveBufferPos = 0;
				BufferToOptions();
				// Records the loaded score for HighscoreScript and sets its ranking to -1.
				HighscoreScript.PreviousScore = GameController.DataOption.Score;
				HighscoreScript.PreviousRanking = -1;
			}
			
			reader.Close();
			streamReader.Close();
			}
		} catch (Exception e) { Debug.Log (e.ToString ()); }
		


	}

	
	/// <summary>
	/// Two-step cloud save: mode 0 builds the packet and hands it to saveGame, and mode 3 polls. It
	/// returns 3 while the save is pending, for mode 0 and for any other mode. It returns 0 once
	/// manageSave reports anything other than 1.
	/// </summary>
	public static int SaveToCloud(int mode)  {
		int retour = 3;
		
		
		switch (mode) {
		case 0: 
			string Vmessage = "Matchiiz Level:" + GameController.DataOption.Level + " (" + GameController.DataOption.CompletetedGame +")";
			
			ResetSaveBuffer();
			// Progress value: for example, CompletetedGame 1 and Level 30 give 280, stored as 0,
			// 0, 1, 24.
			int mylevel = GameController.DataOption.CompletetedGame*250 + GameController.DataOption.Level;
			tempobuff[3] = (byte)(0xFF & mylevel);
			mylevel >>= 8;
			tempobuff[2] = (byte)(0xFF & mylevel);
			mylevel >>= 8;
			tempobuff[1] = (byte)(0xFF & mylevel);
			mylevel >>= 8;
			tempobuff[0] = (byte)(0xFF & mylevel);
			OptionsToBuffer ();
			// No UserID key is applied here, so the payload decodes whatever the UserID;
			// GetFromCloud decodes with usid false to match.
			ApplyC(0,false);
			int size = SaveBufferPos;
			tempobuff[7] = (byte)(0xFF & size);
			size >>= 8;
			tempobuff[6] = (byte)(0xFF & size);
			size >>= 8;
			tempobuff[5] = (byte)(0xFF & size);
			size >>= 8;
			tempobuff[4] = (byte)(0xFF & size);
			for (int i = 0; i < SaveBufferPos; i++)  tempobuff[8+i]= SaveBuffer[i];
			
			GooglePlayDownloader.saveGame(tempobuff,Vmessage);
			break;
		case 3:
			int state = GooglePlayDownloader.manageSave();
			if (state == 1) break;
			else if (state == -1) {	}
			retour = 0;
			break;
		}
		return retour;
	}
	
	
	/// <summary>
	/// Mode 0 starts a snapshot load and returns 2. Mode 2 returns 2 while getLoadState reports 1
	/// and returns 0 once it reports anything else. The data is applied only when that state is 2,
	/// and any other mode returns 2.
	/// </summary>
	public static int GetFromCloud(int mode) {
		int retour = 2;
		int state = 0;
		
		
		switch (mode) {
		case 0: 
			GooglePlayDownloader.loadFromSnapshot();
			break;
		case 2:
			if ((state = GooglePlayDownloader.getLoadState()) != 1)  {
				if (state == 2) {
					
					byte[] cloudData  = GooglePlayDownloader.getCloudSaveData();
					// Copies the whole snapshot, headers included, into tempobuff before splitting
					// it.
					for (int i = 0; i < cloudData.Length; i++)  tempobuff[i] = cloudData[i];
					
					int mylevel = tempobuff[0];
					mylevel <<= 8;
					mylevel |= tempobuff[1];
					mylevel <<= 8;
					mylevel |= tempobuff[2];
					mylevel <<= 8;
					mylevel |= tempobuff[3];
					int size = tempobuff[4];
					size <<= 8;
					size |= tempobuff[5];
					size <<= 8;
					size |= tempobuff[6];
					size <<= 8;
					size |= tempobuff[7];
					
					SaveBufferPos = 0;
					for (int i = 0; i < size; i++)  SaveBuffer[i]= tempobuff[8+i];
					
					// Same progress formula as SaveToCloud. The cloud record is applied only when
					// its value is strictly higher, so equal or lower progress is refused.
					int subvalue = GameController.DataOption.CompletetedGame*250 + GameController.DataOption.Level;

					bool sup = (mylevel > subvalue);
					// RemoveC runs whether or not progress is higher, so SaveBuffer is decoded in
					// place either way.
					bool dechrypt = RemoveC(size,0,false);
					if (sup && dechrypt != false) {
						
						// BufferToOptions must run before SaveOption, because SaveOption resets
						// SaveBuffer and rewrites the local file with the UserID-keyed encoding.
						BufferToOptions ();
						SaveOption ();
						GameController.PlayExtra3D (Vector3.zero, GameController.GCO.SOUND_message, 1.0f, 1.0f);
						HighscoreScript.PreviousScore = GameController.DataOption.Score;
						HighscoreScript.PreviousRanking = -1;
					} else GameController.PlayExtra3D (Vector3.zero, GameController.GCO.SOUND_bad, 1.0f, 1.0f);
				}
				retour = 0;
			}
			break;
		}
		return retour;
	}

}
