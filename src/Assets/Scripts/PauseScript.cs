/*
 * Runs a pause overlay as a static state machine driven by PauseStatus. StartPause arms the
 * fade-in and pauses sound and music through GameController. Run is called each frame: it draws a
 * backdrop whose opacity follows Alpha into GameScript.SpriteOverlay, advances the current state,
 * then lets IconManagerPauseScript.Manage process the icons. End removes every pause icon, resumes
 * audio and returns the state to 0. Buttons are tracked as icon handles in static ints, where -1
 * means no icon is on screen.
 */
using UnityEngine;

public static class PauseScript
{
    public static bool BackRebond = true;
    public static bool BackIsExit = true;
    public static bool BackIsExitCopy = true;

    public static bool CanPause = false;
    public static bool BackHasBeenPressed = false;
    public static bool CanPauseCopy = false;
    public static bool QuitToTitle = false;

    /// <summary>
    /// Transitions: 1 goes to 2 once Alpha reaches 1; 2 goes to 0 through End or to 3 when quitting
    /// with LooseBet set; 3 goes to 0 on yes or back to 1 on no.
    /// </summary>
    public static int PauseStatus = 0;          // 0=nothing, 1=starting, 2=pausing, 3=exit question
    /// <summary>
    /// Decides whether the quit button leaves at once or first opens the confirmation state 3.
    /// </summary>
    public static bool LooseBet = false;

    /// <summary>
    /// Handles returned by InsertIcon. ButtonSfx and ButtonMusic only remove an icon when its
    /// handle is zero or more, and state 3 treats a negative yes handle as meaning its buttons are
    /// not built yet.
    /// </summary>
    static int PAUSE_button_quit = -1;
    static int PAUSE_button_back = -1;
    static int PAUSE_button_music = -1;
    static int PAUSE_button_sfx = -1;
    static int PAUSE_button_yes = -1;
    static int PAUSE_button_no = -1;

    // COMPUTER ALPHA
    static float Alpha = 0;


    // ================================== START SEQUENCE
    public static void StartPause()
    {
        // INIT
        Alpha = 0;

        // Handles are cleared so state 1 rebuilds every button when the fade completes.
        PauseStatus = 1;
        PAUSE_button_quit = -1;
        PAUSE_button_back = -1;
        PAUSE_button_music = -1;
        PAUSE_button_sfx = -1;
        PAUSE_button_yes = -1;
        PAUSE_button_no = -1;

        BackRebond = true;
        BackHasBeenPressed = false;

        QuitToTitle = false;

        //mission ================================================ SFX
        GameController.PauseUnpauseSFX(true,false);
        // The first argument is true here and false in End, which passes QuitToTitle as the
        // second.
        GameController.PauseUnpauseMUSIC(true,false);

    }

    /// <summary>
    /// Scratch corners and colours shared by every Insert2DBox call in Run and overwritten before
    /// each one; indices 0 and 1 are the top edge, 2 and 3 the bottom edge.
    /// </summary>
    static Vector3[] Spos = new Vector3[4];
    static Color[] Scol = new Color[4];


    // ============================= ICONS

    static void ButtonSfx()
    {

        // Removing the previous icon before inserting makes a toggle replace the button instead of
        // stacking a second one at the same spot.
        if (PAUSE_button_sfx>=0)
        {
            IconManagerPauseScript.RemoveIcon(PAUSE_button_sfx);
        }

        // Any positive volume shows the "on" sprite; only exactly 0 shows "off".
        if (GameController.DataOption.SfxVolume>0)
            PAUSE_button_sfx = IconManagerPauseScript.InsertIcon(new Vector3(250, 780, 1.0f), new Vector3(0.9f, 0.9f, 1), (int)EnumSprite.SPR.SPR_BUTTON_sfx_on, true, ref GameScript.SpriteOverlay, true);
        else
            PAUSE_button_sfx = IconManagerPauseScript.InsertIcon(new Vector3(250, 780, 1.0f), new Vector3(0.9f, 0.9f, 1), (int)EnumSprite.SPR.SPR_BUTTON_sfx_off, true, ref GameScript.SpriteOverlay, true);
    }

    static void ButtonMusic()
    {

        if (PAUSE_button_music >= 0)
        {
            IconManagerPauseScript.RemoveIcon(PAUSE_button_music);
        }

        // Same scheme as ButtonSfx, placed at x 550 instead of 250.
        if (GameController.DataOption.MusicVolume>0)
            PAUSE_button_music = IconManagerPauseScript.InsertIcon(new Vector3(550, 780, 1.0f), new Vector3(0.9f, 0.9f, 1), (int)EnumSprite.SPR.SPR_BUTTON_music_on, true, ref GameScript.SpriteOverlay, true);
        else
            PAUSE_button_music = IconManagerPauseScript.InsertIcon(new Vector3(550, 780, 1.0f), new Vector3(0.9f, 0.9f, 1), (int)EnumSprite.SPR.SPR_BUTTON_music_off, true, ref GameScript.SpriteOverlay, true);
    }

    /// <summary>
    /// Bip gives the click for ordinary presses and BipOK the confirmation sound; both play through
    /// PlayPauseChannel with identical arguments.
    /// </summary>
    static void Bip()
    {
        GameController.PlayPauseChannel(Vector3.zero, GameController.GCO.SOUND_button_click, 0.5f, 1f);
    }

    static void BipOK()
    {
        GameController.PlayPauseChannel(Vector3.zero, GameController.GCO.SOUND_ok, 0.5f, 1f);
    }



    // ================== END SEQUENCE
    public static void End(bool sound)
    {
        // BackRebond and BackHasBeenPressed are reset so a back press from this pause does not
        // carry over into the next one.
        IconManagerPauseScript.RemoveAllIcon();

        BackRebond = true;
        BackHasBeenPressed = false;

        PauseStatus = 0;

        // mission  MUSIC AND SFX
        GameController.PauseUnpauseSFX(false,QuitToTitle);
        // QuitToTitle is set before End on both quit paths and stays false on resume, so it tells
        // GameController which way the pause ended.
        GameController.PauseUnpauseMUSIC(false,QuitToTitle);

        if (sound)
        {
            Bip();
        }
    }

    // =============================== GAME LOOP PAUSE SEQUENCE
    public static void Run()
    {
        // Frame time drives the fade speed: at 0.016 s per frame Alpha grows by 0.064, reaching 1
        // after 16 frames, about 0.25 s.
        float DeltaTime = GameController.DeltaTimeFloat;

        // Rendering parameter set 2 is used for the backdrop boxes only; set 0 is restored before
        // sprites and icons are drawn.
        GameScript.SpriteOverlay.SetRenderingParametersIndex(2);

        // Two stacked white gradients, 0 to 640 and 640 to 1280, fade from transparent at the
        // outer edges to Alpha*0.5 at y 640, so the glow peaks mid-screen at 0.5 opacity once
        // fully faded in.
        Spos[0] = new Vector3(-2, 0.0f, 1);
        Spos[1] = new Vector3(802, 0.0f, 1);
        Spos[2] = new Vector3(-2, 640, 1);
        Spos[3] = new Vector3(802, 640, 1);

        Scol[0] = new Color(1, 1, 1, 0);
        Scol[1] = new Color(1, 1, 1, 0);

        Scol[2] = new Color(1, 1, 1, Alpha * 0.5f);
        Scol[3] = new Color(1, 1, 1, Alpha * 0.5f);

        GameScript.SpriteOverlay.Insert2DBox(Spos, Scol);



        Spos[0] = new Vector3(-2, 640, 1);
        Spos[1] = new Vector3(802, 640, 1);
        Spos[2] = new Vector3(-2, 1280, 1);
        Spos[3] = new Vector3(802, 1280, 1);

        Scol[0] = new Color(1, 1, 1, Alpha * 0.5f);
        Scol[1] = new Color(1, 1, 1, Alpha * 0.5f);

        Scol[2] = new Color(1, 1, 1, 0);
        Scol[3] = new Color(1, 1, 1, 0);

        GameScript.SpriteOverlay.Insert2DBox(Spos, Scol);


        // SHADOW BLUE
        Spos[0] = new Vector3(-2, 400, 1);
        // A blue band from y 400 to 880, a little brighter at the top where the blue channel is
        // 1.5.
        Spos[1] = new Vector3(802, 400, 1);
        Spos[2] = new Vector3(-2, 880, 1);
        Spos[3] = new Vector3(802, 880, 1);

        Scol[0] = new Color(0, 0, 1.5f, Alpha * 0.5f);
        Scol[1] = new Color(0, 0, 1.5f, Alpha * 0.5f);

        Scol[2] = new Color(0, 0, 1, Alpha * 0.5f);
        Scol[3] = new Color(0, 0, 1, Alpha * 0.5f);
        GameScript.SpriteOverlay.Insert2DBox(Spos, Scol);


        // LINE DARK
        Spos[0] = new Vector3(-2, 400, 1);
        // A 4-pixel black line along the top edge of the blue band, at full Alpha.
        Spos[1] = new Vector3(802, 400, 1);
        Spos[2] = new Vector3(-2, 404, 1);
        Spos[3] = new Vector3(802, 404, 1);

        Scol[0] = new Color(0, 0, 0, Alpha);
        Scol[1] = new Color(0, 0, 0, Alpha);

        Scol[2] = new Color(0, 0, 0, Alpha);
        Scol[3] = new Color(0, 0, 0, Alpha);
        GameScript.SpriteOverlay.Insert2DBox(Spos, Scol);


        // -------------------- ENDING BORDER SHADOW
        Spos[0] = new Vector3(-2, 876, 1);
        // A matching 4-pixel line along the bottom edge, y 876 to 880.
        Spos[1] = new Vector3(802, 876, 1);
        Spos[2] = new Vector3(-2, 880, 1);
        Spos[3] = new Vector3(802, 880, 1);

        Scol[0] = new Color(0, 0, 0, Alpha);
        Scol[1] = new Color(0, 0, 0, Alpha);

        Scol[2] = new Color(0, 0, 0, Alpha);
        Scol[3] = new Color(0, 0, 0, Alpha);
        GameScript.SpriteOverlay.Insert2DBox(Spos, Scol);

        GameScript.SpriteOverlay.SetRenderingParametersIndex(0);


        // STATE
        switch(PauseStatus)
        {
            // With no pause, only the backdrop above and the icon manager run.
            case 0: //no pause

                break;

            case 1: // starting sequence

                // Alpha is clamped to exactly 1 on the frame it overshoots.
                Alpha += DeltaTime * 4;
                if (Alpha>=1.0f)
                {
                    Alpha = 1;
                    PauseStatus = 2;            // pause state

                    // Buttons are created only on the frame the fade completes, so they never show
                    // while the backdrop is still fading in.
                    PAUSE_button_quit = IconManagerPauseScript.InsertIcon(new Vector3(200, 550,1), new Vector3(1, 1, 1), (int)EnumSprite.SPR.SPR_BUTTON_quit_to_title, true, ref GameScript.SpriteOverlay, true);
                    // The back-to-game button uses the retry sprite.
                    PAUSE_button_back = IconManagerPauseScript.InsertIcon(new Vector3(600, 550,1), new Vector3(1, 1, 1), (int)EnumSprite.SPR.SPR_BUTTON_retry, true, ref GameScript.SpriteOverlay, true);

                    ButtonSfx();
                    ButtonMusic();

                    BipOK();
                }

                break;

            // normal pause
            case 2:


                // The pause title is drawn on every Run call while in states 2 and 3.
                GameScript.SpriteOverlay.Insert2DSprite32Center(new Vector3(400,400,1), (int)EnumSprite.SPR.SPR_pause);

                // sound
                if (IconManagerPauseScript.GetPushed(PAUSE_button_sfx))
                {
                    // Clearing the pushed flag makes a single press act once rather than on every
                    // frame.
                    IconManagerPauseScript.ResetPushed(PAUSE_button_sfx);

                    // The toggle is only 0 and 1: a volume of 0.4 becomes 0, and the next press
                    // sets 1, not 0.4.
                    if (GameController.DataOption.SfxVolume > 0) 
                        GameController.DataOption.SfxVolume = 0;
                    else
                        GameController.DataOption.SfxVolume = 1;

                    Bip();
                    // The icon is rebuilt so its sprite matches the new volume.
                    ButtonSfx();
                }

                // music
                if (IconManagerPauseScript.GetPushed(PAUSE_button_music))
                {
                    IconManagerPauseScript.ResetPushed(PAUSE_button_music);

                    if (GameController.DataOption.MusicVolume > 0)
                        GameController.DataOption.MusicVolume = 0;
                    else
                        GameController.DataOption.MusicVolume = 1;

                    Bip();
                    ButtonMusic();
                }

                // back to game
                if (IconManagerPauseScript.GetPushed(PAUSE_button_back) || BackHasBeenPressed)
                {
                    // BackHasBeenPressed, set outside this class, resumes the game just like the
                    // button; End then clears it.
                    IconManagerPauseScript.ResetPushed(PAUSE_button_back);

                    End(true);
                }

                // quit
                if (IconManagerPauseScript.GetPushed(PAUSE_button_quit))
                {
                    IconManagerPauseScript.ResetPushed(PAUSE_button_quit);

                    // Without a bet at stake the quit goes straight to the title; otherwise the
                    // four buttons are removed and the confirmation state opens.
                    if (!LooseBet)
                    {
                        QuitToTitle = true;
                        End(true);
                    }
                    else
                    {
                        Bip();
                        IconManagerPauseScript.RemoveIcon(PAUSE_button_back);
                        IconManagerPauseScript.RemoveIcon(PAUSE_button_quit);
                        IconManagerPauseScript.RemoveIcon(PAUSE_button_music);
                        IconManagerPauseScript.RemoveIcon(PAUSE_button_sfx);

                        PAUSE_button_quit = -1;
                        PAUSE_button_back = -1;
                        PAUSE_button_music = -1;
                        PAUSE_button_sfx = -1;
                        // Clearing the yes and no handles makes state 3 build those buttons on its
                        // first frame.
                        PAUSE_button_yes = PAUSE_button_no = -1;

                        PauseStatus = 3;
                        BipOK();
   
                    }
                }

                break;


            // quit question
            case 3:

                GameScript.SpriteOverlay.Insert2DSprite32Center(new Vector3(400, 400,1), (int)EnumSprite.SPR.SPR_pause);

                // The three scaled lines form the warning about losing the bet, stacked at y 490,
                // 540 and 600.
                GameScript.SpriteOverlay.Insert2DSprite32CenterScale(new Vector3(400, 490,1), 0.7f, (int)EnumSprite.SPR.SPR_you_will_loose_your);
                GameScript.SpriteOverlay.Insert2DSprite32CenterScale(new Vector3(400, 540,1), 0.7f, (int)EnumSprite.SPR.SPR_bet_if_you_quit_now);
                GameScript.SpriteOverlay.Insert2DSprite32CenterScale(new Vector3(400, 600,1), 0.7f, (int)EnumSprite.SPR.SPR_ok_to_proceed);

                // The first frame in state 3 only creates yes and no; their presses are read from
                // the next frame on.
                if (PAUSE_button_yes<0)
                {
                    PAUSE_button_yes = IconManagerPauseScript.InsertIcon(new Vector3(200, 730,1), new Vector3(1, 1, 1), (int)EnumSprite.SPR.SPR_BUTTON_yes, true, ref GameScript.SpriteOverlay, true);
                    PAUSE_button_no = IconManagerPauseScript.InsertIcon(new Vector3(600,730,1), new Vector3(1, 1, 1), (int)EnumSprite.SPR.SPR_BUTTON_no, true, ref GameScript.SpriteOverlay, true);
                }
                else
                {
                    if (IconManagerPauseScript.GetPushed(PAUSE_button_yes))
                    {
                        IconManagerPauseScript.ResetPushed(PAUSE_button_yes);

                        QuitToTitle = true;
                        End(true);
                        // Leaving the switch here stops the no check from running after End has
                        // already removed every icon.
                        break;
                    }

                    if (IconManagerPauseScript.GetPushed(PAUSE_button_no))
                    {
                        IconManagerPauseScript.ResetPushed(PAUSE_button_no);

                        Bip();
                        IconManagerPauseScript.RemoveIcon(PAUSE_button_yes);
                        IconManagerPauseScript.RemoveIcon(PAUSE_button_no);
                        PAUSE_button_no = - 1;
                        PAUSE_button_yes = -1;

                        // Resetting Alpha and returning to state 1 replays the fade and recreates
                        // quit, back, sfx and music, landing back in the normal pause.
                        Alpha = 0;
                        PauseStatus = 1;         // LOGICALLY BACK TO PAUSE!!!

                    }
                }
                
                break;


        } // switch

        // |||||||||||||||| ICON MANAGER

        IconManagerPauseScript.Manage();

    }
}
