/*
 * Drives a leaderboard screen held entirely in static state. Begin creates the buttons, point
 * light and scrolling table material; Run advances one frame and returns true when the player
 * leaves; End removes everything and saves the player's last rank and score for the next visit.
 * LoadLeaderboardManager is a separate timed state machine that requests the top scores, the
 * current player's entry and the icons from GooglePlayDownloader, then copies and sorts them into
 * parallel arrays. Run waits on that machine's status, then draws rows, animates the player's
 * score toward its new rank and handles drag scrolling.
 */
using UnityEngine;

public static class HighscoreScript
{
	
	/// <summary>
	/// Material taken from the dynamic table object in Begin; Run shifts its main texture offset
	/// every frame so the floor scrolls.
	/// </summary>
	static Material ScrollMat;
	
	/// <summary>
	/// Icon handles returned by IconManagerScript.InsertIcon; -1 means no icon exists, and every
	/// removal path checks for that before calling RemoveIcon.
	/// </summary>
	static int GAME_handle_button_continue;
	static int GAME_handle_button_leaderboard;
	
	static int GAME_handle_button_collection;

	/// <summary>
	/// Light created in Begin and stopped in End.
	/// </summary>
	static GameObject PointLight=null;
	
	static Vector2 OffsetScroll=Vector2.zero;

	/// <summary>
	/// Spinner rotation in degrees, kept within 0 to 360 while the leaderboard is loading.
	/// </summary>
	static float SpinnerAngle=0.0f;
	
	/// <summary>
	/// Seconds since the loader last made progress; Run gives up on the download once this passes
	/// 10.
	/// </summary>
	static float WatchDogDelay=0.0f;
	
	static Texture2D IconTexture=null;
	
	// 0:al, 1:wait, 2:result
	static byte ThePhase=0; 
	
	/// <summary>
	/// Channel of the looping counter sound, or -1 when none is playing.
	/// </summary>
	static int SoundChannel;
	
	/// <summary>
	/// Loader state: 0 idle, 1 request top scores, 2 wait for them, 3 wait for the current player,
	/// 4 wait for icons and copy data, 5 ready, 6 failed.
	/// </summary>
	static byte StatusLoadTopLeaderBoard=0;
	/// <summary>
	/// While positive, LoadLeaderboardManager only counts it down and does nothing else, which
	/// spaces out the polling of the downloader.
	/// </summary>
	static float StatusDelay=0.0f;
	
	static int TotalScore=0;
	/// <summary>
	/// Parallel arrays with room for 25 entries; slot TotalScore-1 holds the current player's own
	/// record, and every swap moves all four arrays together.
	/// </summary>
	static int[] ListeScore=new int[25]; 
	static int[] ListeRank=new int[25]; 
	static string[] ListeID=new string[25];
	static byte[] ListeIconIndex=new byte[25];
	
	
	
	static float OffsetScrollY=0; 	// Pixel
	static float OffsetScrollX=0; 	// 0-1.0
	/// <summary>
	/// Seconds for one full horizontal wrap of the floor texture, so a smaller value scrolls
	/// faster.
	/// </summary>
	static float SpeedScrollX=32.0f; 
	
	/// <summary>
	/// Seconds left before automatic scrolling toward the player resumes; a touch sets it to 5.
	/// </summary>
	static float DelayAutoJump=0;
	
	/// <summary>
	/// 0 means free scrolling with inertia, 1 means a finger is dragging the list.
	/// </summary>
	static byte touchePhase=0;
	static float touchY=0;
	static float touchOffset=0;
	
	/// <summary>
	/// Rank and score saved by End from the player's record and used on the next load to start the
	/// score animation from the old row.
	/// </summary>
	public static int PreviousRanking=-1;
	public static int PreviousScore=0;
	
	// High score that we have in the leaderboard
	static int LastHighestScore=0;
	
	// Highest Ranking that we have in the leaderboard
	static int LastHighestRanking=-1;
	
	// Does we have a ranking ?
	static bool WeHaveARanking=true;
	
	// Next score to beat in the leaderboard to increase our ranking
	static int   NextScoreToBeat=0;
	
	/// <summary>
	/// Set when the player's entry is first in the sorted list, so there is no higher score left to
	/// beat.
	/// </summary>
	static bool WeAreTop=false;
	
	static bool MakeSense=true;
	
	/// <summary>
	/// Blocks a drag from starting until no finger is in the touch zone, so a touch held over from
	/// before the list appeared is ignored.
	/// </summary>
	static bool Rebond=true;
	
	/// <summary>
	/// Restores the defaults that make MakeSenseToSeeHighscore return true until a new load
	/// recomputes them.
	/// </summary>
	public static void ResetForPlay()
	{
		WeHaveARanking=true;
		NextScoreToBeat=0;
		WeAreTop=false;
		MakeSense=true;
		
		LastHighestScore=0;
		LastHighestRanking=-1;
	}
	
	// Have the ability to improve our score
	public static bool MakeSenseToSeeHighscore(byte mode)
	{
		// Only mode 0 recomputes the answer; any other mode returns the value left by the last
		// call.
		if (mode==0) // High Score
		{
			// For example, with NextScoreToBeat at 5000, a ranked player who is not first and has
			// scored 5200 gets true.
			if ((WeHaveARanking)&&(GameController.DataOption.Score>NextScoreToBeat)&&(!WeAreTop))
			{
				MakeSense=true;
			}
			else
			{
				MakeSense=false;
			}
		}
		
		return(MakeSense);
	}
	
	// Force reload from web ?
	static int ForceReload=0; 
	
	/// <summary>
	/// Set when the local score replaced the downloaded one, which makes SortAllScores reorder by
	/// score and renumber the ranks.
	/// </summary>
	static bool ScoreHasBeenRemapped=false;
	
	/// <summary>
	/// Vertical pixel offset of the animated player row; it starts at 160 per rank gained and
	/// decays to 0 in Run.
	/// </summary>
	static float OffsetCursorScore=0;
	static float StartOffsetCursorScore=0;
	
	static float MonitorDelay=0; 
	static int   MonitorPreviousStatus=0;
	
	/// <summary>
	/// Rows are 160 pixels apart starting at 240, moved up by the scroll offset; row 2 with no
	/// scroll sits at 560.
	/// </summary>
	static float GetPosY(int player)
	{
		float v;
		float p=player;
		
		v=240+160*p-OffsetScrollY;
	
		return(v);
	}
	
	
	/// <summary>
	/// Draws a non-negative integer with the big font, centered on pos.x, using 120 pixels per
	/// digit times scale.x.
	/// </summary>
	static void AfficheNumberColor2(Vector3 pos, Vector3 scale, int v, float alpha)
	{
		float totlen;
		int f;
		int t;
		
		totlen=0;
		t=1;
		f=1;
		// Ends with t as the highest power of ten not above v and f as the digit count; for 305, t
		// is 100 and f is 3.
		while (v>=(t*10))
		{
			totlen+=120*scale.x;
			t*=10;
			f++;
		}
		
		// CENTER
		pos.x-=totlen*0.5f;
		
		for (int i=0; i<f; i++)
		{
			int n;
			
			// Takes the leading digit and removes it from v; 305 gives 3, then 0, then 5.
			n=v/t;
			v-=n*t;
			
			GameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(pos, scale.x, scale.y, new Color32(255,255,255,(byte)(255.0f*alpha)), (int)EnumSprite.SPR.SPR_big_level_font+n);
			
			t/=10;
			pos.x+=120*scale.x;
		}
	}
		
	
	/// <summary>
	/// Draws a non-negative integer with the score font at 40 pixels per digit times scale.x;
	/// justification 0 centers it, 1 puts the last digit at pos.x, and any other value starts the
	/// first digit at pos.x.
	/// </summary>
	static void AfficheNumberColor(Vector3 pos, Vector3 scale, int v, int justification, Color32 col)
	{
		bool start;
		float totlen;
		int f;
		int t;
		
		
		start=false;
		
		totlen=0;
		t=1;
		f=1;
		while (v>=(t*10))
		{
			totlen+=40*scale.x;
			t*=10;
			f++;
		}
		
		if (justification==0) // CENTER
		{
			pos.x-=totlen*0.5f;
		}
		if (justification==1) // RIGHT ALIGN
		{
			pos.x-=totlen;
		}
		
		for (int i=0; i<f; i++)
		{
			int n;
			
			n=v/t;
			v-=n*t;
			
			GameScript.SpriteOverlay.Insert2DSprite32(pos, scale, col, (int)EnumSprite.SPR.SPR_font_score+n);

			t/=10;
			pos.x+=40*scale.x;
			
		}
		
	}
	
	
	
	
	/// <summary>
	/// Searches the sorted list slots for the ID of the player's own record in the last slot,
	/// returning that index or -1.
	/// </summary>
	static int IndexCurrentPlayer()
	{
		for (int player=0;player<TotalScore-1;player++)
		{
			if (ListeID[player].Equals(ListeID[TotalScore-1]))
			{
				return(player);
			}
		}
		
		return(-1);
	}
	
	/// <summary>
	/// Draws one row (rank, icon, score and a colored box) and returns whether it is the current
	/// player's row, even when the row is off screen.
	/// </summary>
	static bool AffichePlayer(int p)
	{
		float posy;
		float X;
		bool current=false;
		
		posy=GetPosY(p);
		
		// The player's own row is shifted 50 pixels right of the others.
		X=170;
		
		if (ListeID[p].Equals(ListeID[TotalScore-1]))
		{
			X=220;
			current=true;
		}
	
		// Rows more than 80 pixels outside the 0 to 1280 band are skipped.
		if ((posy+80.0f<0)||(posy-80.0f>1280))
		{
			return(current);
		}
	
		// Fades rows inside 200 pixels of either edge; at 100 or 1180 the alpha is 0.5.
		float alpha=1.0f;
		if (posy<200.0f)
		{
			alpha=posy/200.0f;
		}
		
		if (posy>1080.0f)
		{
			alpha=(1280.0f-posy)/200.0f;			
		}
		
		alpha=Mathf.Clamp01(alpha);
		
		if (ListeRank[p]>0)
		{
			float zsca=0.4f;
			int v,n;
			
			v=ListeRank[p];
			
			// Narrows the rank by 0.05 per digit beyond four, never under 0.2; rank 123456 draws
			// at 0.3 wide.
			n=v;
			while (n>9999)
			{
				n/=10;
				zsca-=0.05f;
				if (zsca<0.2f)
				{
					zsca=0.2f;
				}
			}
		
			AfficheNumberColor2(new Vector3(X+15,posy,1),new Vector3(zsca,0.4f,1),ListeRank[p],alpha);
			
		}
		
		// The icon index points to the atlas cell built by GetTextureIcon, so it travels with the
		// player through sorting.
		GameScript.SpriteOverlay.Insert2DIcon(new Vector3(X+180,posy,1),ListeIconIndex[p],1,alpha);
		
		AfficheNumberColor(new Vector3(X+180,posy+90,1),new Vector3(0.6f,0.6f,1),ListeScore[p],0,new Color32(255,255,0,(byte)(255.0f*alpha)));
		
		// Boxes use rendering parameter set 2; set 1 is restored afterwards for the next row.
		GameScript.SpriteOverlay.SetRenderingParametersIndex(2);
		
		Color32[] col=new Color32[4];
		
		
		if (current==true)
		{
			col[0]=new Color32(255,0,0,(byte)(255.0f*alpha));
			col[1]=new Color32(128,0,0,(byte)(32.0f*alpha));
			col[2]=new Color32(255,0,0,(byte)(255.0f*alpha));
			col[3]=new Color32(128,0,0,(byte)(32.0f*alpha));

			GameScript.SpriteOverlay.Insert2DBox32(new Vector3(X-100,posy-60,1),400,120,col);
			
		}
		else
		{
			col[0]=new Color32(0,0,128,(byte)(128.0f*alpha));
			col[1]=new Color32(0,0,64,(byte)(32.0f*alpha));
			col[2]=new Color32(0,0,128,(byte)(128.0f*alpha));
			col[3]=new Color32(0,0,64,(byte)(32.0f*alpha));
			GameScript.SpriteOverlay.Insert2DBox32(new Vector3(X-100,posy-60,1),400,120,col);
			
		}
		GameScript.SpriteOverlay.SetRenderingParametersIndex(1);
		
		return(current);
	}
	
	/// <summary>
	/// Draws the player's score beside the row, moved down by OffsetCursorScore so it slides from
	/// the old rank to the new one.
	/// </summary>
	static void AffichePlayerSubScore(int p)
	{
		float posy;
		float X;
		float ft;
		
		posy=GetPosY(p);
		posy+=OffsetCursorScore;
		
		// Current Player?
		X=220;
		
		ft=0;
		// ft falls from 1 to 0 as the offset decays; with a previous score of 1000, a score of
		// 2000 and ft 0.25 the shown value is 1750.
		if (StartOffsetCursorScore>0)
		{
			ft=OffsetCursorScore/StartOffsetCursorScore;
		}
		
		AfficheNumberColor(new Vector3(X+340,posy+20,1),new Vector3(0.6f,0.6f,1),(int)Mathf.Lerp(GameController.DataOption.Score,PreviousScore,ft),2,new Color32(255,255,255,255));
	}
	
	
	
	/// <summary>
	/// Draws every list row; if none of them is the player, the player's own record in the last
	/// slot is drawn at its slot position instead.
	/// </summary>
	static void AfficheAllPlayerLeft()
	{
		
		GameScript.SpriteOverlay.SetRenderingParametersIndex(1);
		
		bool HasCurrent=false;
		for (int p=0;p<TotalScore-1;p++)
		{
			if (AffichePlayer(p)==true)
			{
				HasCurrent=true;
				AffichePlayerSubScore(p);
			}
		}
		
		if (HasCurrent==false)
		{
			AffichePlayer(TotalScore-1);
			AffichePlayerSubScore(TotalScore-1);
		}
		
	}
	
	
	/// <summary>
	/// Sorts list slots 0 to TotalScore-2 by ascending rank, restarting the scan from the top after
	/// any pass that swaps, and never moves the player's own record in the last slot.
	/// </summary>
	static void SortAllScores()
	{
		
		int player=0;
		
		// Remembers the first entry's rank and score as received, before sorting, to use as the
		// base for renumbering.
		if (TotalScore<=1)
		{
			LastHighestRanking=-1;
			LastHighestScore=0;
		}
		else
		{
			LastHighestRanking=ListeRank[0];
			LastHighestScore=ListeScore[0];
		}
		

		while(player<(TotalScore-1))
		{
			bool Remapped;
			Remapped=false;
			
			for (int sort=player+1;sort<TotalScore-1;sort++)
			{
				if (ListeRank[sort]<ListeRank[player])
				{
					int swapi;
					string swaps;
					byte swapbc;
					
					Remapped=true;
					
					// ===Rank===
					swapi=ListeRank[player];
					ListeRank[player]=ListeRank[sort];
					ListeRank[sort]=swapi;
					
					// ===Score===
					swapi=ListeScore[player];
					ListeScore[player]=ListeScore[sort];
					ListeScore[sort]=swapi;
					
					// ===ID===
					swaps=ListeID[player];
					ListeID[player]=ListeID[sort];
					ListeID[sort]=swaps;
					
					// ===ICON===
					swapbc=ListeIconIndex[player];
					ListeIconIndex[player]=ListeIconIndex[sort];
					ListeIconIndex[sort]=swapbc;
					Remapped=true;					
				}
				
			}
			
			if (Remapped==true)
			{
				player=0;
			}
			else
			{
				player++;
			}
		}
		
		
		// When the local score was substituted, entries are reordered by descending score with the
		// same restart scheme.
		if (ScoreHasBeenRemapped==true)
		{
			player=0;
			while(player<(TotalScore-1))
			{
				bool Remapped;
				Remapped=false;
				
				for (int sort=player+1;sort<TotalScore-1;sort++)
				{
					if (ListeScore[sort]>ListeScore[player])
					{
						int swapi;
						string swaps;
						byte swapbc;
						
						Remapped=true;
						
						// ===Rank===
						swapi=ListeRank[player];
						ListeRank[player]=ListeRank[sort];
						ListeRank[sort]=swapi;
						
						// ===Score===
						swapi=ListeScore[player];
						ListeScore[player]=ListeScore[sort];
						ListeScore[sort]=swapi;
						
						// ===ID===
						swaps=ListeID[player];
						ListeID[player]=ListeID[sort];
						ListeID[sort]=swaps;
						
						// ===ICON===
						swapbc=ListeIconIndex[player];
						ListeIconIndex[player]=ListeIconIndex[sort];
						ListeIconIndex[sort]=swapbc;
						
						Remapped=true;
					}
					
				}
				
				if (Remapped==true)
				{
					player=0;
				}
				else
				{
					player++;
				}
			}
		}		
		
		// Remap rank 
		
		if (ScoreHasBeenRemapped==true)
		{
			// Ranks become consecutive from the remembered first rank; if that was 5, slots get 5,
			// 6, 7 and so on.
			for (player=0;player<TotalScore-1;player++)
			{
				ListeRank[player]=LastHighestRanking+player;			
			}
			
			int baseIndex;
			// Copies the new rank of the player's list entry into the player's own record so both
			// agree.
			baseIndex=IndexCurrentPlayer();
			if (baseIndex>=0)
			{
				ListeRank[TotalScore-1]=ListeRank[baseIndex];
			}
			
			if (TotalScore>1)
			{
				LastHighestRanking=ListeRank[0];
				LastHighestScore=ListeScore[0];
			}
		}
	}
	
	
	
	// Reconstruction de la texture des toutes les icones
	static void GetTextureIcon()
	{
		// The 512 by 512 atlas is created once and reused until End destroys it.
		if (IconTexture==null)
		{
			IconTexture=new Texture2D(512,512,TextureFormat.ARGB32,false);
			IconTexture.filterMode=FilterMode.Bilinear;
		}
		
		int[] ICON=GooglePlayDownloader.GetAllTextureIcon();
		Color[] TDEFAULT=GameController.GCO.DefaultIcontex0.GetPixels(0,0,96,96);
		
		byte[] HasIcon=GooglePlayDownloader.GetHasIcon();
		
		// Cells are 96 pixels; five fit in a row since a sixth would pass 512, so entry 7 lands in
		// column 2 of row 1.
		int px=0;
		int py=0;
		
		// Cells follow download order rather than sorted order, matching the icon index each entry
		// was given when loaded.
		for (int player=0;player<TotalScore;player++)
		{
			int k=player*96*96;
			
			// Downloaded icons are 96 by 96 packed integers per entry, with blue in the low byte,
			// then green, then red.
			if (HasIcon[player]>0)
			{
				for (int y=0; y<96; y++)
				{
					for (int x=0; x<96; x++)
					{
						int p;
						p=ICON[k++];
						float b=(p &255) ;
						float g=(p >> 8)&255;
						float r=(p >> 16) &255;
						IconTexture.SetPixel(px+x,py+y,new Color(r/255.0f,g/255.0f,b/255.0f,255.0f));
					}
				}
				
			}
			else
			{
				// The default icon is written with its rows flipped, while downloaded icons are
				// copied in order.
				k=0;
				for (int y=0; y<96; y++)
				{
					for (int x=0; x<96; x++)
					{
						IconTexture.SetPixel(px+x,py+95-y,TDEFAULT[k++]);
					}
				}
				
			}
			
			px+=96;
			if ((px+96)>512)
			{
				px=0;
				py+=96;
			}
			
		}
		
		IconTexture.Apply();
	}
	
	
	static bool HasSetIconTexture=false;
	
	/// <summary>
	/// Advances the loader by one step per call once StatusDelay expires; each successful step sets
	/// a 0.05 second delay and each error returns to state 0 with a 1 second delay.
	/// </summary>
	public static void LoadLeaderboardManager(float dt)
	{
		StatusDelay-=dt;
		
		MonitorDelay+=dt;
			
		WatchDogDelay+=dt;
		
		if (StatusDelay>0)
		{
			return;
		}
		
		// Logs how long the previous state lasted whenever the state changes.
		if (StatusLoadTopLeaderBoard!=MonitorPreviousStatus)
		{
			Debug.Log("Time spend in "+MonitorPreviousStatus+" = "+MonitorDelay);
			MonitorDelay=0;
			MonitorPreviousStatus=StatusLoadTopLeaderBoard;
		}
		
		switch(StatusLoadTopLeaderBoard)
		{
		case 0: // ===OFF===
			break;
			
		case 1: // ===Load the top leaderboard===
			HasSetIconTexture=false;
			
			if (GooglePlayDownloader.GetGMSSignedIn()==2)
			{
				
				ForceReload=1;
				
				// With a known ranking, a forced reload happens only when the player is not first
				// and the score reaches the top score last seen; otherwise the download is not
				// forced.
				if (LastHighestRanking>0)
				{
					ForceReload=0;
					if ((LastHighestRanking!=1)&&(GameController.DataOption.Score>=LastHighestScore))
					{
						ForceReload=1;
					}
				}
				
				GooglePlayDownloader.DoGMSLoadTopLeaderboard(ForceReload,GameController.DataOption.ScoreCollection);
				StatusLoadTopLeaderBoard=2;
				StatusDelay=0.05f;
			}
			else
			{
				StatusLoadTopLeaderBoard=0;
				StatusDelay=1.0f;
			}
			break;
			
		case 2: // === Wait the top leaderboard ===
			// The top-leaderboard busy flag is polled both here and in state 3.
			if (GooglePlayDownloader.GetLoadTopLeaderboardBusy()==false)
			{
				if (GooglePlayDownloader.GetHasError()>0)
				{
					StatusLoadTopLeaderBoard=0;
					Debug.Log(">>>ERROR<<<<");
					StatusDelay=1.0f;
				}
				else
				{
					// Each completed step resets the watchdog so Run's 10 second limit applies per
					// step.
					WatchDogDelay=0;
					GooglePlayDownloader.DoGMSLoadCurrentPlayerLeaderboard(GameController.DataOption.ScoreCollection);
					StatusLoadTopLeaderBoard=3;
					StatusDelay=0.05f;
				}
			}
			break;
			
		case 3: // === Wait current player ===
			if (GooglePlayDownloader.GetLoadTopLeaderboardBusy()==false)
			{
				if (GooglePlayDownloader.GetHasError()>0)
				{
					StatusLoadTopLeaderBoard=0;
					Debug.Log(">>>ERROR<<<<");
					StatusDelay=1.0f;
				}
				else
				{
					WatchDogDelay=0;
					StatusLoadTopLeaderBoard=4;
					GooglePlayDownloader.DoGSMLoadIcon();
					StatusDelay=0.05f;
				}
			}
			break;
			
		case 4:
			if (GooglePlayDownloader.GetLoadIconBusy()==false)
			{
				WatchDogDelay=0;
				TotalScore=GooglePlayDownloader.GetTotalScores();
				long[] RawScore;
				long[] RawRank;
				
				RawRank=GooglePlayDownloader.GetRawRank();
				RawScore=GooglePlayDownloader.GetRawScore();
				ListeID=GooglePlayDownloader.GetPlayerID();
				
				long ss;
				for (int p=0;p<TotalScore;p++)
				{
					
					// Scores are clamped to 0 through 100000000 before narrowing to int.
					ss=RawScore[p];
					if (ss<0)
					{
						ss=0;
					}
					if (ss>100000000)
					{
						ss=100000000;
					}
			
					ListeScore[p]=(int)ss;
					if (RawRank[p]<0)
					{
						ListeRank[p]=-1;
					}
					else
					{
						ListeRank[p]=(int)RawRank[p];
					}
					// Each entry starts pointing at its own atlas cell.
					ListeIconIndex[p]=(byte)p;
				}
				
				ScoreHasBeenRemapped=false;
				
				// We have a rank ?
				if (ListeRank[TotalScore-1]>0)
				{
					WeHaveARanking=true;
				}
				else
				{
					WeHaveARanking=false;
				}
				
				
				// When the download was not forced and the local score is at least the downloaded
				// one, the local score is written into the player's record and list entry so
				// sorting reflects it.
				if ((ForceReload==0)&&(GameController.DataOption.Score>=ListeScore[TotalScore-1]))
				{
					ListeScore[TotalScore-1]=GameController.DataOption.Score;
					
					int cp;
					cp=IndexCurrentPlayer(); // Find the current player
					if (cp>=0)
					{
						ListeScore[cp]=GameController.DataOption.Score;
						ScoreHasBeenRemapped=true;
					}
					
				}
				
				
				
				// Sort list
				SortAllScores();
				
				
				// With the player at index 3, NextScoreToBeat becomes the score at index 2; at
				// index 0 WeAreTop is set instead.
				WeAreTop=false;
				
				int index;
				
				// If we have a Hight Ranking ...
				if (WeHaveARanking==true)
				{
					// Where are we ?
					index=IndexCurrentPlayer();
					
					// First Ranked -> We cannot increase our score
					if (index==0)
					{
						WeAreTop=true;
					}
					else if (index>0)
					{
						NextScoreToBeat=ListeScore[index-1];
					}
					
					
				}
				
				
				// Scores Interpolation showing
				int view;
				view=IndexCurrentPlayer();
				
				OffsetCursorScore=0;
				StartOffsetCursorScore=0;
				// The animation needs the player in the list, a saved previous rank and at least
				// two entries.
				if ((view>=0)&&(PreviousRanking>=0)&&(TotalScore>=2))
				{
					// Las Highest to avoid scrolling after the scores when I go down the list
					if (PreviousRanking>ListeRank[(TotalScore-2)])
					{
						// Clamps the old rank to the last listed rank so the animation does not
						// start below the list.
						PreviousRanking=ListeRank[(TotalScore-2)];
					}
					
					float va=PreviousRanking-ListeRank[view];
					
					if (va<0)
					{
						va=0;
					}
					
					// Each rank gained is one 160 pixel row; from rank 12 to rank 9 the offset is
					// 480, and a worse rank gives 0.
					OffsetCursorScore=StartOffsetCursorScore=160.0f*va;
					
				}
				
				// End of loading
				StatusLoadTopLeaderBoard=5;				
			}
			break;
			
		case 5: // === LIVE ===
			break;
			
		case 6: // === LOAD FAILED ===
			break;
		}
		
		
	}
	
	
	/// <summary>
	/// Replaces the collection button with the public or social sprite matching the current
	/// ScoreCollection value.
	/// </summary>
	static void ButtonScoreCollection()
	{
		// First remove if exists
		if (GAME_handle_button_collection>=0)
		{
			IconManagerScript.RemoveIcon(GAME_handle_button_collection);
		}
		
		// 0 = ALL , 1 = PLAYER
		if (GameController.DataOption.ScoreCollection==0) // ALL
		{
			GAME_handle_button_collection=IconManagerScript.InsertIcon(new Vector3(700,50,1),new Vector3(1,1,1),(int)EnumSprite.SPR.SPR_BUTTON_score_public,true,ref GameScript.SpriteOverlay,true);
		}
		else
		{
			GAME_handle_button_collection=IconManagerScript.InsertIcon(new Vector3(700,50,1),new Vector3(1,1,1),(int)EnumSprite.SPR.SPR_BUTTON_score_social,true,ref GameScript.SpriteOverlay,true);
			
		}
	}
	
	
	/// <summary>
	/// Creates the screen's objects with the buttons inactive; Run activates them once loading
	/// finishes or fails.
	/// </summary>
	public static void Begin()
	{
		GameController.PlayMusic(GameController.MUSIC.MUSIC_title,false);
		
		GameScript.SpriteOverlay.BuildIcon2D();
		
		GameObject table;
		table=GameController.DynamicObject[GameScript.IndexDynamicTable];
		ScrollMat=table.renderer.material;
		
			
		GAME_handle_button_continue=-1;
		
		GAME_handle_button_collection=-1;
		GAME_handle_button_leaderboard=-1;
		
		ThePhase=0;
		
		GameGameScript.SpriteOverlay=GameScript.SpriteOverlay;
		
		StatusDelay=0.0f;
		
		OffsetScrollY=0;
		OffsetScrollX=0;
		SpeedScrollX=32.0f;
		
		PointLight=GameScript.InsertPointLight(new Vector3(0,10,0),new Color(1,1,1,1),30,8,0);
	
		GAME_handle_button_continue=IconManagerScript.InsertIcon(new Vector3(700,1200,1),new Vector3(1,1,1),(int)EnumSprite.SPR.SPR_BUTTON_next_level,true,ref GameScript.SpriteOverlay,true);
		IconManagerScript.SetActif(GAME_handle_button_continue,false);
		
		ButtonScoreCollection();
		// 0 = ALL , 1 = PLAYER
		IconManagerScript.SetActif(GAME_handle_button_collection,false);
		
		GAME_handle_button_leaderboard=IconManagerScript.InsertIcon(new Vector3(100,1200,1),new Vector3(1,1,1),(int)EnumSprite.SPR.SPR_BUTTON_leaderboard,true,ref GameScript.SpriteOverlay,true);
		IconManagerScript.SetActif(GAME_handle_button_leaderboard,false);
		
		SoundChannel=-1;
	}
	
	
	
	public static void End()
	{
		if (SoundChannel>=0)
		{
			GameController.Stop3DLocked(SoundChannel);
		}
		SoundChannel=-1;
		
		if (PointLight!=null)
		{
			PointLight.GetComponent<PointLightScript>().Stop();
		}
		PointLight=null;
		
		GameScript.SpriteOverlay.FreeIcon2D();
		
		// Music is stopped on exit unless AfterHighscoreJump is 100.
		if (GameScript.AfterHighscoreJump!=100)
		{
			GameController.PlayMusic(GameController.MUSIC.MUSIC_none,false);
		}
		
		if (GAME_handle_button_continue>=0)
		{
			IconManagerScript.RemoveIcon(GAME_handle_button_continue);
		}
		GAME_handle_button_continue=-1;
		
		if (GAME_handle_button_collection>=0)
		{
			IconManagerScript.RemoveIcon(GAME_handle_button_collection);
		}
		GAME_handle_button_collection=-1;

		
		if (GAME_handle_button_leaderboard>=0)
		{
			IconManagerScript.RemoveIcon(GAME_handle_button_leaderboard);
		}
		GAME_handle_button_leaderboard=-1;
		
		GameGameScript.SpriteOverlay=null;
		
		if (IconTexture!=null)
		{
			Object.Destroy(IconTexture);
		}
		IconTexture=null;
		
		HasSetIconTexture=false;
		
		
		Resources.UnloadUnusedAssets();
		
		
		// back button
		PauseScript.BackHasBeenPressed=false;
		PauseScript.BackIsExit=false;
		PauseScript.BackRebond=true;
		PauseScript.CanPause=false;
		
		
		// Saves the player's rank and score so the next load can animate from them.
		if (TotalScore>0)
		{
		
			PreviousRanking=ListeRank[TotalScore-1];
			PreviousScore=ListeScore[TotalScore-1];
		}
	}
	
	
	// Preload the leaderboard manager layout (for the MAIN SCREEN, not the end game screen)
	public static void PreloadLeaderboard()
	{
		// Only restarts the loader when it is idle or finished, so a load in progress is not
		// restarted.
		if (GooglePlayDownloader.GetGMSSignedIn()==2)
		{
			if ((StatusLoadTopLeaderBoard==0)||(StatusLoadTopLeaderBoard>=5))
			{
				StatusDelay=0.0f;
				WatchDogDelay=0;
				
				// Non need to reload it if is ok
				StatusLoadTopLeaderBoard=1;
			}
		}
	}
	
	static float ScrollAcceleration=0;
	
	// Return TRUE for exit
	public static bool Run()
	{
		
		// Uses GameController's real delta time for scrolling, animation and input.
		float dt;
		dt=GameController.DeltaTimeFloatReal;

		GameObject table;
		table=GameController.DynamicObject[GameScript.IndexDynamicTable];
		
		// Set the rolling Config floor texture
		OffsetScroll=new Vector2(OffsetScrollX,-OffsetScrollY/1024.0f);
		// The floor scrolls horizontally with time and vertically with the list, at one texture
		// unit per 1024 pixels.
		OffsetScrollX+=dt/SpeedScrollX;
		if (OffsetScrollX>=1.0f)
		{
			OffsetScrollX-=1.0f;
		}
		
		ScrollMat.mainTextureOffset=OffsetScroll;
		table.renderer.material=ScrollMat;
		
		// While loading, the floor speeds up toward a 4 second wrap and a spinner turns at 360
		// degrees per second; once ready it eases back to 24 seconds.
		if (StatusLoadTopLeaderBoard<5)
		{
			SpeedScrollX=Mathf.Lerp(SpeedScrollX,4,dt*4);
			
			GameScript.SpriteOverlay.SetRenderingParametersIndex(5);
			GameScript.SpriteOverlay.Insert2DSprite32(new Vector3(70,70,1),SpinnerAngle,(int)EnumSprite.SPR.SPR_SPINNER);
			SpinnerAngle+=360.0f*dt;
			if (SpinnerAngle>=360)
			{
				SpinnerAngle-=360;
			}
			GameScript.SpriteOverlay.SetRenderingParametersIndex(0);
		}
		else
		{
			SpeedScrollX=Mathf.Lerp(SpeedScrollX,24.0f,dt*1.0f);
		}
		
		switch (ThePhase)
		{
		case 0: //  === BEGIN ===
			// Phase 0 starts the loader if idle; LoadLeaderboardManager does the actual work.
			if (StatusLoadTopLeaderBoard==0)
			{
				StatusLoadTopLeaderBoard=1;
			}
			ThePhase=1;
			break;
		
		case 1: // === Waiting download ===
			
			if (StatusLoadTopLeaderBoard==5)
			{
			
				ThePhase=2;
				
				// Showing buttons
				IconManagerScript.SetActif(GAME_handle_button_continue,true);
				
				IconManagerScript.SetActif(GAME_handle_button_collection,true);
				
				IconManagerScript.SetActif(GAME_handle_button_leaderboard,true);
				
				Rebond=true;
			}
			else if (WatchDogDelay>10)
			{
				// After 10 seconds without progress the load is marked failed, the buttons appear
				// and a sound plays.
				StatusLoadTopLeaderBoard=6; // FAILED
				ThePhase=2;
				
				// Showing buttons
				IconManagerScript.SetActif(GAME_handle_button_continue,true);
				IconManagerScript.SetActif(GAME_handle_button_collection,true);
				
				IconManagerScript.SetActif(GAME_handle_button_leaderboard,true);
				
				GameController.PlayExtra3D(new Vector3(0,0,0),GameController.GCO.SOUND_bad,1.0f,1.0f);
				
				Rebond=true;
			}
			
			break;
			
		case 2: // ===Ok, Finish
			
			if (StatusLoadTopLeaderBoard==5)
			{
				
				// First ready frame: builds the icon atlas, resets scrolling and input, fades in
				// and plays the gong once.
				if (HasSetIconTexture==false)
				{
					GetTextureIcon();
					GameScript.SpriteOverlay.SetIcon2DMaterial(IconTexture);
					HasSetIconTexture=true;
					
					// reset the scroll
					OffsetScrollY=0;
					DelayAutoJump=0;
					touchePhase=0;
					ScrollAcceleration=0;
					
					GameController.ColorFade.a=1.0f;
					GameController.SpeedFade=-2.0f;
					// Son plop -> c'est pour pas arreter les cressendos
					GameController.PlayExtra3D(new Vector3(0,0,0),GameController.GCO.SOUND_gong,0.5f,1.0f);
					
				}
				
				AfficheAllPlayerLeft();
				
				
				
				// The counter sound loops while the animated row moves; the offset shrinks by a
				// proportional step plus 100 pixels per second.
				if (OffsetCursorScore>0)
				{
					if (SoundChannel<0)
					{
						SoundChannel=GameController.PlayExtra2DLocked(GameController.GCO.SOUND_counter_loop,1.0f,1.0f,true);
					}
					OffsetCursorScore=Mathf.Lerp(OffsetCursorScore,0,dt*0.1f);
					OffsetCursorScore-=dt*100;
					if (OffsetCursorScore<0)
					{
						OffsetCursorScore=0;
						
						if (SoundChannel>=0)
						{
							GameController.Stop3DLocked(SoundChannel);
						}
						SoundChannel=-1;
					}
					
				}
				
				// Auto-scroll waits while a recent touch holds DelayAutoJump above zero.
				if (DelayAutoJump>0)
				{
					DelayAutoJump-=dt;
				}
				else
				{
					float v=0;
					
					if (ListeRank[TotalScore-1]>0)
					{
						// Find our position
						for (int player=0;player<TotalScore-1;player++)
						{
							if (ListeID[player].Equals(ListeID[TotalScore-1]))
							{
								int mplayer=player;
								// Aims at the player's row but keeps six rows visible; with 25
								// entries and the player at index 20 the target is 19, or 3040
								// pixels.
								if (mplayer>(TotalScore-6))
								{
									mplayer=TotalScore-6;
								}
								
								if (mplayer<0)
								{
									mplayer=0;
								}
								
								v=160*mplayer+OffsetCursorScore;
								
							}
						}
					}
					else
					{
						// We are last
						int mplayer=TotalScore-6;
						// An unranked player scrolls to the bottom of the list.
						if (mplayer<0)
						{
							mplayer=0;
						}
						v=160*mplayer;
					}
					OffsetScrollY=Mathf.Lerp(OffsetScrollY,v,dt*2.0f);
				}
				
				// Phase 0 applies the fling speed, clamps the scroll to between 0 and 160 pixels
				// per entry beyond six, and eases the speed to zero.
				if (touchePhase==0)
				{
					int fing;
					
					fing=TheJoyScript.TouchZoneIndex(0,200,800,1180);
					
					OffsetScrollY+=ScrollAcceleration*dt;
					if (OffsetScrollY<0)
					{
						OffsetScrollY=0;
					}
					int v=(TotalScore-6);
					if (v<0)
					{
						v=0;
					}
					if (OffsetScrollY>v*160)
					{
						OffsetScrollY=v*160;
					}
					
						
						
					ScrollAcceleration=Mathf.Lerp(ScrollAcceleration,0,dt*2.0f);
					
					if (fing>=0)
					{
						
						// Must remove the previous touches
						if (Rebond==false)
						{
							// Starting a drag records the finger position and the scroll at that
							// moment, and pauses auto-scroll for 5 seconds.
							touchY=TheJoyScript.ListTouchFinger[fing].y;
							touchOffset=OffsetScrollY;
							touchePhase=1;
							ScrollAcceleration=0;
							
							DelayAutoJump=5;
						}
					}
					else
					{
						Rebond=false;	
					}
					
				}
				
				if (touchePhase==1)
				{
					int fing;
					fing=TheJoyScript.TouchZoneIndex(0,200,800,1180);
					
					if (fing>=0)
					{
						DelayAutoJump=5;
						
						float speed;
						float previous;
						float abstemp;
						float vv;
						
						abstemp=TheJoyScript.ListTouchFinger[fing].y;
						previous=OffsetScrollY;
						abstemp-=touchY;
					
						// The list follows the finger: moving it up 100 pixels scrolls 100 pixels
						// further down the list.
						OffsetScrollY=touchOffset-abstemp;
						if (OffsetScrollY<0)
						{
							OffsetScrollY=0;
						}
							
						vv=(TotalScore-6);
						if (vv<0)
						{
							vv=0;
						}
						if (OffsetScrollY>vv*160)
						{
							OffsetScrollY=vv*160;
						}
						
						// The scroll speed of the last frame becomes the fling speed used once the
						// finger lifts.
						speed=(OffsetScrollY-previous)/dt;
						
						ScrollAcceleration=speed;
						
					}
					else
					{
						touchePhase=0;	
					}
					
				}
				
			}
			
			break;
			
		}
		
		// Continue or the back button exits; the back flag is cleared so it is not handled twice.
		if (IconManagerScript.GetActif(GAME_handle_button_continue)==true)
		{
			if ((IconManagerScript.GetPushed(GAME_handle_button_continue)==true)||(PauseScript.BackHasBeenPressed==true))
			{
				GameGameScript.Beep();
				IconManagerScript.ResetPushed(GAME_handle_button_continue);
				
				PauseScript.BackHasBeenPressed=false;
				PauseScript.BackRebond=true;
				
				return(true);	
			}
			
		}
		
		// Collection of scores
		if (IconManagerScript.GetActif(GAME_handle_button_collection)==true)
		{
			if (IconManagerScript.GetPushed(GAME_handle_button_collection)==true)
			{
				GameGameScript.Beep();
				IconManagerScript.ResetPushed(GAME_handle_button_collection);
				
				// Switching collections rebuilds the button, hides all buttons and sets phase 0
				// and state 0 so phase 0 starts a new load.
				if (GameController.DataOption.ScoreCollection==0)
				{
					GameController.DataOption.ScoreCollection=1;
				}
				else
				{
					GameController.DataOption.ScoreCollection=0;
				}
				
				ButtonScoreCollection();
				WatchDogDelay=0;
				
				IconManagerScript.SetActif(GAME_handle_button_continue,false);
				
				IconManagerScript.SetActif(GAME_handle_button_collection,false);
				IconManagerScript.SetActif(GAME_handle_button_leaderboard,false);
				
				ResetForPlay();
				ThePhase=0;
				
				// Force reload
				StatusLoadTopLeaderBoard=0;
			}
		}
		
		// Leaderboard
		if (IconManagerScript.GetActif(GAME_handle_button_leaderboard)==true)
		{
			// Opens the platform leaderboard only when no Google Plus task is busy.
			if ((GameController.TaskGooglePlusBusy()==false)&&(IconManagerScript.GetPushed(GAME_handle_button_leaderboard)==true))
			{
				GameGameScript.Beep();
				IconManagerScript.ResetPushed(GAME_handle_button_leaderboard);
			
				GameController.TaskGooglePlusShowLeaderboard();
			}

		}
		
		return(false);
	}	
	
	
}
