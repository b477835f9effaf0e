/*
 * Runs the free gift screen: a reward of red matches once the saved timeout has passed, and a
 * countdown screen otherwise. Begin resets state, starts a network time request and works out the
 * gift size from level data. The caller then calls Run each frame until it returns true, and End
 * to remove the icon and firework. Run is a phase machine on static fields: -2 and -1 wait for
 * network time, 1 shows the firework, 0 the collect prompt and 3 the countdown. Its phase checks
 * are separate ifs, so a phase set in one block runs in the same frame.
 */
using UnityEngine;
using System;
using System.IO;
using System.Security.Cryptography;


public static class CollectFreeScript {

    public const double TatimeValue = 1800d;
    public const double TatimeValueMax = 1800d;

    public const int CadeauMul=3;
    public const int MaxDeliv = 80;

    static int Phase = 0;
    static int Handle_collect;
    static int cadeau=0;
    static bool Rebond;
    static float Delay;
    static GameObject FireWork=null;

    static int TimeOut;
    static float Alpha=0.0f;
    static int MaxCadeau = 0;
    static double CountDown = 0;
    static Vector3[] Spos = new Vector3[4];
    static Color[] Scol = new Color[4];
    public static bool ShouldShowCollect = false;
    static bool CanPlay = false;
    static bool ForcedCountDown = false;

    /// <summary>
    /// Returns the seconds until the next gift. Completed games count as 250 levels each; the sum
    /// is capped at 250, multiplied by 90 and added to 1800, then capped at TatimeValueMax.
    /// Example: Level 3 with no completed game gives 3*90+1800 = 2070, capped to 1800.
    /// </summary>
    public static double Tatime()
    {
        double t = GameController.DataOption.CompletetedGame * 250 + GameController.DataOption.Level;
        if (t > 250) t = 250;
        t *= 90;
        t += TatimeValue;
        if (t > TatimeValueMax) t = TatimeValueMax;
        return t;
    }

    public static bool Begin()
    {
        cadeau=0;
        Handle_collect = -1;
        Rebond=true;
        Phase = -2;
        GameGameScript.SpriteOverlay = GameScript.SpriteOverlay;

        // Random.Range with int bounds gives 0 to 999. Run polls GetTS until this request returns
        // a time.
        NetworkTimeScript.NetworkTimeInit((uint)UnityEngine.Random.Range(0,1000));
        NetworkTimeScript.StartGetTime();
		TimeOut=0;

        FireWork = null;
        Alpha = 0;
        MemoryStream mem = new MemoryStream(GameGameScript.GetLdata());
        BinaryReader br = new BinaryReader(mem);
        int niveaurun;
        int nbniveau;


        niveaurun = GameController.DataOption.Level;
        // The data starts with the level count. The current level is clamped to it, so the loop
        // never reads past the last record.
        nbniveau = (int)(br.ReadInt32());

        if (niveaurun > nbniveau) niveaurun = nbniveau;

        // Reads the level records in order. The gift total below uses
        // PlayFieldScript.TheLevelDesign as these reads leave it. With Level 0, nothing is read.
        for (int i = 0; i < niveaurun; i++)
        {
            PlayFieldScript.LoadDesignBinary(ref br);
        }
		// get max di to collect
		MaxCadeau = 0;
		for (int i=0; i<PlayFieldScript.TheLevelDesign.TotalObject; i++)
		{
			int t=PlayFieldScript.TheLevelDesign.LO[i].type;
			// Each object with a type below 4 adds its type number. Example: types 1, 2 and 3 give
			// 6, then 18 after CadeauMul, under the MaxDeliv cap of 80.
			if (t < 4)
			{
				MaxCadeau += t;
			}
		}

        CanPlay = false;
        MaxCadeau *= CadeauMul;
        if (MaxCadeau > MaxDeliv) MaxCadeau = MaxDeliv;
        ForcedCountDown = false;
        ShouldShowCollect = false;
        return true;
    }

    public static void End()
    {
        GameGameScript.SpriteOverlay = null;
        if (Handle_collect >= 0)
            IconManagerScript.RemoveIcon(Handle_collect);
       Handle_collect = -1;

        if (FireWork != null)
        {
            FireWork.SetActive(false);
            FireWork = null;
        }
        ShouldShowCollect = false;

    }


    /// <summary>
    /// Draws an 8 by 8 black square with a 6 by 6 colored square on top, centered on x, y, and
    /// leaves the rendering parameters at index 0. The countdown uses pairs of these as the colon
    /// between digits.
    /// </summary>
    public static void drawpoint(float x, float y, Color col)
    {
        GameScript.SpriteOverlay.SetRenderingParametersIndex(2);
        Spos[0] = new Vector3(x - 4.0f, y - 4.0f, 1f);
        Spos[1] = new Vector3(x + 4.0f, y - 4.0f, 1f);
        Spos[2] = new Vector3(x - 4.0f, y + 4.0f, 1f);
        Spos[3] = new Vector3(x + 4.0f, y + 4.0f, 1f);

        Scol[0] = new Color(0, 0, 0,1);
        Scol[1] = Scol[0];
        Scol[2] = Scol[0];
        Scol[3] = Scol[0];
        GameScript.SpriteOverlay.Insert2DBox(Spos, Scol);

        Spos[0] = new Vector3(x - 3.0f, y - 3.0f, 1f);
        Spos[1] = new Vector3(x + 3.0f, y - 3.0f, 1f);
        Spos[2] = new Vector3(x - 3.0f, y + 3.0f, 1f);
        Spos[3] = new Vector3(x + 3.0f, y + 3.0f, 1f);
        Scol[0] = col;
        Scol[1] = Scol[0];
        Scol[2] = Scol[0];
        Scol[3] = Scol[0];
        GameScript.SpriteOverlay.Insert2DBox(Spos, Scol);
        GameScript.SpriteOverlay.SetRenderingParametersIndex(0);
    }
	//return true when finished
	public static bool Run()
	{
        float dt = GameController.DeltaTimeFloat;
        GameScript.SpriteOverlay.SetRenderingParametersIndex(0);
        // Phase -2 only starts the light dimming and falls straight into -1 in the same frame.
        if (Phase == -2)
        {
            GameController.MainLight.light.intensity = Mathf.Lerp(GameController.MainLight.light.intensity, 0.5f,dt * 3);
            Phase = -1;
            TimeOut = 0;
        }
        if (Phase == -1)
        {
            GameController.MainLight.light.intensity = Mathf.Lerp(GameController.MainLight.light.intensity, 0.5f,dt * 3); 
            double curtime = NetworkTimeScript.GetTS();
            // A negative timestamp means the time request has not answered yet. While waiting, the
            // frame counter TimeOut is shown.
            if (curtime < 0)
            {
                GameGameScript.AfficheNumberColor(new Vector3(400, 640, 1), new Vector3(1, 1, 1), TimeOut++, 0, new Color32(0, 255, 0, 255));
                return false;
            }

            // A TimeOutCadeaux at or below -1000 starts the first timer with a gift of 45. The
            // timeout is set into the future here, so the next check does not overwrite that gift.
            if (GameController.DataOption.TimeOutCadeaux <= -1000)
            {
                cadeau = 45;
                GameController.DataOption.TimeOutCadeaux = curtime + Tatime();
                CanPlay = false;
            }

            // ForcedCountDown lets an on-screen countdown that has run out award the gift, even if
            // network time still reads slightly before the stored timeout.
            if (curtime > GameController.DataOption.TimeOutCadeaux || ForcedCountDown)
            {
                GameController.DataOption.TimeOutCadeaux = curtime + Tatime();
                cadeau = MaxCadeau;
                // Rounds up to the next multiple of 5 above MaxCadeau: 18 becomes 20, and 20
                // becomes 25. With no gift objects, cadeau becomes -1 and Run ends.
                if (cadeau > 0)
                {
                    cadeau /= 5;
                    cadeau++;
                    cadeau *= 5;
                }
                else
                    cadeau = -1;
            }

            if (CanPlay)
            {
                GameController.DataOption.TimeOutCadeaux = curtime + Tatime();
                cadeau = -1;
            }
            if (cadeau < 0)
            {
                SaveDataScript.SaveOption();
                return true;
            }
            // cadeau is 0 when the timeout has not passed. This includes the pass right after a
            // collect, which resets cadeau to 0 and returns here.
            if (cadeau == 0) // show count down
            {
                CountDown = GameController.DataOption.TimeOutCadeaux - curtime;
                if (CountDown < 0) CountDown = 0;
                // The 1800 cap keeps the hour digit at 0, within the ten score digit sprites.
                if (CountDown > TatimeValueMax) CountDown = TatimeValueMax;
                Handle_collect = IconManagerScript.InsertIcon(new Vector3(650, 1200, 1), new Vector3(1, 1, 1), (int)EnumSprite.SPR.SPR_BUTTON_next_level, true, ref GameScript.SpriteOverlay, true);
                Phase = 3;
                GameController.PlayExtra3D(Vector3.zero, GameController.GCO.SOUND_gong, 0.5f, 1f);
            }
            else
            {
                Phase = 1;
                FireWork = GameController.FromDynamic(GameScript.IndexDynamicFireworkCollect);
                FireWork.SetActive(true);
                FireWork.GetComponent<MyFireWorkScript>().Init(new Vector3(0, 8.8f, -26.2f), Quaternion.Euler(80, 0, 0), -1, 100, 0.5f);
            }
        }
        if (Phase==1)
        {
            GameController.MainLight.light.intensity = Mathf.Lerp(GameController.MainLight.light.intensity, 0.25f, dt * 3); 
            // The collect prompt appears once fewer than three firework elements remain.
            if (FireWork.GetComponent<MyFireWorkScript>().NbStillAlive < 3)
            {
                Phase = 0;
                Handle_collect = IconManagerScript.InsertIcon(new Vector3(400, 1000, 1), new Vector3(1, 1, 1), (int)EnumSprite.SPR.SPR_BUTTON_collect, true, ref GameScript.SpriteOverlay, true);
                GameController.PlayExtra3D(Vector3.zero, GameController.GCO.SOUND_gong, 0.5f, 1f);
                PauseScript.BackHasBeenPressed = false;
                PauseScript.BackRebond = true;
            }
        }
        if (Phase == 0)
        {
            // Alpha reaches 1 after 0.25 s of fade-in.
            Alpha += dt * (1 / 0.25f);
            if (Alpha > 1) Alpha = 1;
            Color32 colalpha = new Color32(255, 255, 255, (byte)(255 * Alpha));
            GameController.MainLight.light.intensity = Mathf.Lerp(GameController.MainLight.light.intensity, 0.5f, dt * 3);
            GameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(new Vector3(400, 100, 1), 1, colalpha, (int)EnumSprite.SPR.SPR_please_collect);
            GameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(new Vector3(400, 150, 1), 1, colalpha, (int)EnumSprite.SPR.SPR_your_free_matchiiz);
            GameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(new Vector3(400, 400, 1), 1, colalpha, (int)EnumSprite.SPR.SPR_cadeau);
            GameGameScript.AfficheNumberFoisAllumette(350, 700, cadeau, Alpha);

            if (IconManagerScript.GetPushed(Handle_collect) == true || PauseScript.BackHasBeenPressed == true)
            {
                PauseScript.BackHasBeenPressed = false;
                PauseScript.BackRebond = true;
                GameController.PlayExtra3D(Vector3.zero, GameController.GCO.SOUND_select, 0.5f, 1f);
                Rebond = true;
                Delay = 0;
                // Adds the gift and saves at once, then returns to phase -1 with a fresh time
                // request. Because cadeau is reset to 0, that pass shows the countdown.
                GameController.DataOption.TotalAllumetteRed += cadeau;
                SaveDataScript.SaveOption();
              
                if (Handle_collect >= 0)
                    IconManagerScript.RemoveIcon(Handle_collect);
                Handle_collect = -1;
                Phase = -1;

                NetworkTimeScript.NetworkTimeInit((uint)UnityEngine.Random.Range(0, 1000));
                NetworkTimeScript.StartGetTime();
                TimeOut = 0;

                if (FireWork != null)
                {
                    FireWork.SetActive(false);
                    FireWork = null;
                }
                ForcedCountDown = false;
                ShouldShowCollect = false;
                cadeau = 0;
                Alpha = 0;
            }

        }

        if (Phase==3)
        {
            Alpha += dt * (1 / 0.25f);
            if (Alpha > 1) Alpha = 1;
            Color32 colalpha = new Color32(255, 255, 255, (byte)(255 * Alpha));
            GameController.MainLight.light.intensity = Mathf.Lerp(GameController.MainLight.light.intensity, 0.25f, dt * 3); 
            GameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(new Vector3(400, 350, 1), 1, new Color32(255, 255, 255, (byte)(64 * Alpha)), (int)EnumSprite.SPR.SPR_cadeau);

            // Splits whole seconds into hours, minutes and seconds: 1754 s gives 0 h, 29 min, 14
            // s.
            int v = (int)CountDown;
            int vh = v / 3600;
            v -= vh * 3600;
            int vm = v / 60;
            v -= vm * 60;
            int vs = v;

            float xoffset = 440;

            // Digit sprites sit at SPR_font_score plus the digit value, 90 to 99.
            GameScript.SpriteOverlay.Insert2DSprite32(new Vector3(xoffset - 140, 640, 1), new Vector3(1, 1, 1), new Color32(0, 255, 0, 255), (int)EnumSprite.SPR.SPR_font_score + vh);
            GameScript.SpriteOverlay.Insert2DSprite32(new Vector3(xoffset - 70, 640, 1), new Vector3(1, 1, 1), new Color32(0, 255, 0, 255), (int)EnumSprite.SPR.SPR_font_score + vm / 10);
            GameScript.SpriteOverlay.Insert2DSprite32(new Vector3(xoffset - 30, 640, 1), new Vector3(1, 1, 1), new Color32(0, 255, 0, 255), (int)EnumSprite.SPR.SPR_font_score + vm % 10);
            GameScript.SpriteOverlay.Insert2DSprite32(new Vector3(xoffset + 30, 638, 1), new Vector3(1, 0.8f, 1), new Color32(0, 255, 0, 255), (int)EnumSprite.SPR.SPR_font_score + vs / 10);
            GameScript.SpriteOverlay.Insert2DSprite32(new Vector3(xoffset + 70, 638, 1), new Vector3(1, 0.8f, 1), new Color32(0, 255, 0, 255), (int)EnumSprite.SPR.SPR_font_score + vs % 10);
            drawpoint(xoffset, 605, new Color(0, 1, 0, 1));
            drawpoint(xoffset, 625, new Color(0, 1, 0, 1));
            drawpoint(xoffset - 102, 605, new Color(0, 1, 0, 1));
            drawpoint(xoffset - 102, 625, new Color(0, 1, 0, 1));

            GameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(new Vector3(400, 700, 1), 1, colalpha, (int)EnumSprite.SPR.SPR_come_back_later);
            GameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(new Vector3(400, 740, 1), 1, colalpha, (int)EnumSprite.SPR.SPR_for_more_free_matchiiz);

            if (IconManagerScript.GetPushed(Handle_collect) == true || PauseScript.BackHasBeenPressed == true)
            {
                PauseScript.BackHasBeenPressed = false;
                PauseScript.BackRebond = true;
                GameController.PlayExtra3D(Vector3.zero, GameController.GCO.SOUND_select, 0.5f, 1f);
                Rebond = true;
                Delay = 0;
                return true;
            }
            // Counts down locally with frame time rather than asking for network time each frame.
            CountDown -= dt;
            // Another caller can set ShouldShowCollect to recheck network time and show the gift
            // if it is due.
            if (ShouldShowCollect == true)
            {
                NetworkTimeScript.NetworkTimeInit((uint)UnityEngine.Random.Range(0, 1000));
                NetworkTimeScript.StartGetTime();
                IconManagerScript.RemoveIcon(Handle_collect);
                Handle_collect = -1;
                Phase = -1;
                TimeOut = 0;
                ShouldShowCollect = false;
            }
            else if (CountDown < 0)
            {
                CountDown = 0;
                NetworkTimeScript.NetworkTimeInit((uint)UnityEngine.Random.Range(0, 1000));
                NetworkTimeScript.StartGetTime();
                ForcedCountDown = true;
                IconManagerScript.RemoveIcon(Handle_collect);
                Handle_collect = -1;
                Phase = -1;
                TimeOut = 0;
            }
        }

        return false;
    }
}
