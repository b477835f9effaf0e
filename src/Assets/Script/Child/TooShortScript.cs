/*
 * Runs the screen shown when the player owns too few matches for the level's cost. Begin places
 * the store, retry and next-level buttons and a light, Run is called each frame to draw the panel
 * and handle input, and End removes the buttons. Run returns 0 to stay, 2 to leave by retry, back
 * or a pending gift, and 3 to play with the chosen bet, which is saved only at that point. All
 * state is kept in static fields.
 */
using UnityEngine;

public static class TooShortScript
{
    static int GAME_handle_button_store ;
    static int GAME_handle_button_return;
    static int GAME_handle_button_play;
    /// <summary>
    /// Debounce for the bet selector: a tap sets it and it clears only when no finger touches, so
    /// one touch changes the bet once.
    /// </summary>
    static bool Rebond = false;
    /// <summary>
    /// Matches still missing: cost minus matches owned; zero or negative when the level is
    /// affordable.
    /// </summary>
    static int tooshortnb;

    /// <summary>
    /// Bet being chosen on this screen; OriginalChoixBetMultiplicateur keeps the saved bet, which
    /// is the highest multiplier that can be picked.
    /// </summary>
    static int ChoixBetMultiplicateur;
    static int OriginalChoixBetMultiplicateur;

    static int test = 1;
	public static void Begin() 
    {
        float storeScale = 1.0f;
        if (GameController.Language == 4)
        {
            storeScale = 0.9f;
        }

        GAME_handle_button_store = IconManagerScript.InsertIcon(new Vector3(150, 1150, 1), new Vector3(storeScale, storeScale, 1), (int)EnumSprite.SPR.SPR_BUTTON_store, true, ref GameScript.SpriteOverlay);
        GAME_handle_button_return = IconManagerScript.InsertIcon(new Vector3(650, 1150, 1), new Vector3(1, 1, 1), (int)EnumSprite.SPR.SPR_BUTTON_retry, true, ref GameScript.SpriteOverlay);
        GAME_handle_button_play = IconManagerScript.InsertIcon(new Vector3(400, 1185, 1), new Vector3(0.9f, 0.9f, 1), (int)EnumSprite.SPR.SPR_BUTTON_next_level, true, ref GameScript.SpriteOverlay);
        IconManagerScript.SetActif(GAME_handle_button_play, false);

        // Shares the overlay with GameGameScript for its number drawing; End sets it back to null.
        GameGameScript.SpriteOverlay = GameScript.SpriteOverlay;
        GameScript.InsertPointLight(new Vector3(0, 10, 15), new Color(1, 1, 1), 200.0f, 3.0f, 2.0f);

        GameController.PlayExtra2D(GameController.GCO.SOUND_bad, 1.0f, 1.0f);

        // Both the chosen and the limiting bet start from the saved bet.
        ChoixBetMultiplicateur = OriginalChoixBetMultiplicateur = GameController.DataOption.BetMultiplicateur;

        GameScript.AllowShakingStore = true;
        GameController.PlayMusic(GameController.MUSIC.MUSIC_none, false );

        GameScript.ChangeGAScreen(GameScript.GASCREEN.TOO_SHORT, -1);
	}

    public static void End()
    {
        IconManagerScript.RemoveIcon(GAME_handle_button_return);
        IconManagerScript.RemoveIcon(GAME_handle_button_store);
        IconManagerScript.RemoveIcon(GAME_handle_button_play);

        GameGameScript.SpriteOverlay = null;

        GameScript.AllowShakingStore = false;
    }

	public static int Run () 
    {
        GameScript.SpriteOverlay.SetRenderingParametersIndex(0);

        // For example, a level value of 50 at bet 2 costs 100; owning 70 leaves tooshortnb at 30,
        // and picking bet 1 drops it to -20, which enables the next-level button.
        tooshortnb = (GameController.DataOption.LevelValeurAllumette * ChoixBetMultiplicateur) - GameGameScript.MyTotalAllumette();
        // Drawing, bet choice and play run only with no stacked icons, so an open store blocks
        // them.
        if (IconManagerScript.StackPtr == 0)
        {
            if (TheJoyScript.TotalTouchFinger == 0)
            {
                Rebond = false;
            }

            // Next level is enabled only once the chosen bet is affordable; the panel then fades
            // to alpha 32 and the shortfall text is hidden.
            IconManagerScript.SetActif(GAME_handle_button_play, (tooshortnb <= 0));

            Color32 c = new Color32(255, 255, 255, 255);
            if (tooshortnb <= 0)
            {
                c.a = 32;
            }

            GameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(new Vector3(400, 250, 1), SpriteRenderer.PROJECTION_SCREEN_ASPECT_RATIO / GameController.OriginalScreenRatio, 1, c, (int)EnumSprite.SPR.SPR_panneau);

            if (tooshortnb > 0)
            {
                GameScript.SpriteOverlay.SetRenderingParametersIndex(5);
                GameScript.SpriteOverlay.Insert2DSprite32Center(new Vector3(400, 420, 1), (int)EnumSprite.SPR.SPR_sorry);
                GameScript.SpriteOverlay.Insert2DSprite32Center(new Vector3(400, 520, 1), (int)EnumSprite.SPR.SPR_you_are_short);
                GameScript.SpriteOverlay.SetRenderingParametersIndex(0);
                GameGameScript.AfficheNumberFoisAllumette(330, 610, tooshortnb);
                GameScript.SpriteOverlay.Insert2DSprite32Center(new Vector3(400, 660, 1), (int)EnumSprite.SPR.SPR_to_play_this_level);
            }

            GameScript.SpriteOverlay.SetRenderingParametersIndex(5);
            GameScript.SpriteOverlay.Insert2DSprite32CenterScale(new Vector3(200, 730, 1), 0.6f, 0.8f, (int)EnumSprite.SPR.SPR_cost_to_play);
            GameScript.SpriteOverlay.SetRenderingParametersIndex(0);
            GameGameScript.AfficheNumberFoisAllumette(160, 790, 0.7f, (GameController.DataOption.LevelValeurAllumette * ChoixBetMultiplicateur));

            GameScript.SpriteOverlay.SetRenderingParametersIndex(5);
            if (GameController.Language == 3)
            {
                GameScript.SpriteOverlay.Insert2DSprite32CenterScale(new Vector3(600, 724, 1), 0.6f, 0.8f, (int)EnumSprite.SPR.SPR_maximum_reward);
            }
            else
            { 
                GameScript.SpriteOverlay.Insert2DSprite32CenterScale(new Vector3(600, 730, 1), 0.6f, 0.8f, (int)EnumSprite.SPR.SPR_maximum_reward);
            }
            GameScript.SpriteOverlay.SetRenderingParametersIndex(0);
            GameGameScript.AfficheNumberFoisAllumette(560, 790, 0.7f, (GameGameScript.GetBonusLevelMaximum() * ChoixBetMultiplicateur));

            float y = 1050;

            GameScript.SpriteOverlay.Insert2DSprite32CenterScale(new Vector3(220, y - 32, 1), 0.28f, (int)EnumSprite.SPR.SPR_miniature_red);
            GameScript.SpriteOverlay.SetRenderingParametersIndex(5);
            GameScript.SpriteOverlay.Insert2DSprite32(new Vector3(310, y - 32, 1), new Vector3(0.7f, 0.7f, 0.7f), (int)EnumSprite.SPR.SPR_egal);
            GameScript.SpriteOverlay.SetRenderingParametersIndex(0);
            GameGameScript.AfficheNumberFoisAllumette(450, y, 0.7f, GameGameScript.MyTotalAllumette());
            
            float y2 = 900;

            // When more than one bet is available, the bet row moves down 20 and a blinking prompt
            // appears above it.
            if (OriginalChoixBetMultiplicateur > 1)
            {
                y2 += 20;

                // The low six bits of the counter cycle 0 to 63, so the prompt shows on 43 of
                // every 64 frames.
                if ((GameController.VblCounter_Display & 0x3f) > 20)
                {
                    GameScript.SpriteOverlay.Insert2DSprite32CenterScale(new Vector3(400, 850, 1), 0.6f, 0.6f, (int)EnumSprite.SPR.SPR_choose_your_bet);
                }
            }
            
            for (int w = 0; w < 4; w++)
            {
                Color32 c1 = new Color32(255, 255, 255, 255);
                Color32 c2 = new Color32(255, 255, 255, 255);
                
                // The chosen bet is drawn white, other allowed bets grey, and bets above the saved
                // one grey at alpha 64.
                if (ChoixBetMultiplicateur != (w + 1))
                {
                    if ((w + 1) <= OriginalChoixBetMultiplicateur)                    
                    {
                        c1 = new Color32(128, 128, 128, 255);
                        c2 = new Color32(200, 200, 200, 255);
                    }
                    else
                    { 
                        c1 = new Color32(128, 128, 128, 64);
                        c2 = new Color32(200, 200, 200, 64);
                    }
                }

                GameScript.SpriteOverlay.SetRenderingParametersIndex(5);
                GameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(new Vector3(120 + (190 * w), y2, 1), 0.9f, c2, (int)EnumSprite.SPR.SPR_multiplicateur_frame);

                GameScript.SpriteOverlay.SetRenderingParametersIndex(0);
                GameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(new Vector3(120 + (190 * w), y2, 1), 0.9f, c1, (int)EnumSprite.SPR.SPR_multiplicateur_1 + w);

                // The touch zone is 180 by 90 centred on the button; for w = 2 it spans x 410 to
                // 590. Only allowed bets other than the current one react.
                if ((Rebond == false) && (ChoixBetMultiplicateur != (1 + w)) && ((1 + w) <= OriginalChoixBetMultiplicateur) && (TheJoyScript.TouchZone(120 + (190 * w) - (180 / 2), ((int)y2) - (90 / 2), 180, 90) == true))
                {
                    Rebond = true;

                    ChoixBetMultiplicateur = 1 + w;
                    GameGameScript.BeepSlot();
                }
            }


            if (IconManagerScript.GetPushed(GAME_handle_button_play) == true)
            {
                GameGameScript.Beep();
                IconManagerScript.ResetPushed(GAME_handle_button_play);

                // The chosen bet becomes the saved default only when the player starts the level.
                GameController.DataOption.BetMultiplicateur = ChoixBetMultiplicateur;
                SaveDataScript.SaveOption();
                return (3);
            }

        }


        // The store button or a shake of 0.6 or more opens the store at its first item. This runs
        // even while icons are stacked, and does nothing if the store is already open.
        if ((IconManagerScript.GetPushed(GAME_handle_button_store) == true) || (TheJoyScript.ShakeTimeCpt >= 0.6f) )
        {
            GameGameScript.Beep();
            IconManagerScript.ResetPushed(GAME_handle_button_store);
 
            if (BoiteAllumetteManagerScript.Active == false)
            {
                BoiteAllumetteManagerScript.VentiloOnlyMode = false;
                BoiteAllumetteManagerScript.HintOnlyMode = false;

                BoiteAllumetteManagerScript.CurrentItem = 0;
                BoiteAllumetteManagerScript.Begin();
            }
        }

        if (IconManagerScript.StackPtr == 0)
        {
            if ((IconManagerScript.GetPushed(GAME_handle_button_return) == true) || (PauseScript.BackHasBeenPressed == true) )
            {
                GameGameScript.Beep();
                // Consumes the back press and sets BackRebond, as the gift path does too.
                PauseScript.BackHasBeenPressed = false;
                PauseScript.BackRebond = true;
                
                return (2);
            }

            // A pending gift leaves the screen with 2; without one, the flag is cleared.
            if ((CollectFreeScript.ShouldShowCollect == true) )
            {
                if (GameScript.HasCadeau() == true)
                {
                    PauseScript.BackHasBeenPressed = false;
                    PauseScript.BackRebond = true;
                    return (2);
                }
                else
                {
                    CollectFreeScript.ShouldShowCollect = false;
                }
            }
        }


        return(0);
    }
}
