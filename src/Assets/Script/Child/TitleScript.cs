/*
 * Runs the title screen: BeginTitle places nine icon buttons through IconManagerScript and keeps
 * their handles in Handle_button, Update polls those handles every frame, and StopTitle removes
 * them. A choice is reported by writing the static ChoixTitle (1 play, 2 gift collect, 3
 * leaderboard), and after that Update stops handling input. While no choice is made, Update swaps
 * the sign-in icon when the Google Play sign-in status changes and switches a day or night
 * lighting mode from the local clock. With no overlay stacked, it also pulses the play button with
 * the music level and draws the score.
 */
using UnityEngine;

public class TitleScript : MonoBehaviour
{
    /// <summary>
    /// Set to a random intensity every quarter second in Update.
    /// </summary>
    Light thelight2;
    /// <summary>
    /// Lit only while CheckJourNuit is in night mode.
    /// </summary>
    Light thelight1;
    float delay;
    /// <summary>
    /// Last status read from GooglePlayDownloader.GetGMSSignedIn; Update compares against it so the
    /// sign-in icon is rebuilt only when the status changes.
    /// </summary>
    int GooglePlayServices_status;
    int TestGooglePlayServicesBusyCpt;
    Vector3 PosOriginal;
    /// <summary>
    /// Icon handles by slot: 0 play, 1 cloud save, 2 store, 3 sfx, 4 music, 5 achievements, 6
    /// leaderboard, 7 sign in or out, 8 more games; -1 marks an empty slot, and the slot index is
    /// the case number in Update's switch.
    /// </summary>
    int[] Handle_button = new int[9];
    /// <summary>
    /// -1 is neither day (0) nor night (1), so the next CheckJourNuit always applies the lighting
    /// state.
    /// </summary>
    int ModeJourNuit = -1;
    /// <summary>
    /// Filled by GameController.GetAudioData and averaged to scale the play button.
    /// </summary>
    float[] VolumeArray = new float[32];

    public static int ChoixTitle = -1;
    /// <summary>
    /// False while a Google Play task is busy; BeginTitle sets it back to true.
    /// </summary>
    public static bool AfficheClock = true;

    void Awake()
    {
        // The world point of a spot just past the bottom-left screen corner sets the scale: x and
        // z are each the corner coordinate times 0.202.
        Vector3 corner = GameController.TheCamera.camera.ScreenToWorldPoint(new Vector3(-5, -5, -50));

        transform.localScale = new Vector3(corner.x * 0.101f * 2.0f, 1.0f, corner.z * 0.101f * 2.0f);

        thelight1 = GameController.GetChild(gameObject, "light").light;
        thelight2 = GameController.GetChild(gameObject, "light2").light;

        // Saved so Update can put the object back here after sliding it away while an overlay is
        // open.
        PosOriginal = transform.position;
    }

    private void ButtonSfx()
    {
        // The old sfx icon is removed before a new one is inserted, so repeated toggles do not
        // stack icons; this relies on the slot holding -1 when no icon exists yet.
        if (Handle_button[3] >= 0)
        {
            IconManagerScript.RemoveIcon(Handle_button[3]);
        }

        // Any positive volume counts as on, although the toggle in Update only ever writes 0 or 1.
        if (GameController.DataOption.SfxVolume > 0.0f)
        {
            Handle_button[3] = IconManagerScript.InsertIcon(new Vector3(150, 780, 1), new Vector3(1, 1, 1), (int)EnumSprite.SPR.SPR_BUTTON_sfx_on, true, ref GameScript.SpriteOverlay);
        }
        else
        {
            Handle_button[3] = IconManagerScript.InsertIcon(new Vector3(150, 780, 1), new Vector3(1, 1, 1), (int)EnumSprite.SPR.SPR_BUTTON_sfx_off, true, ref GameScript.SpriteOverlay);
        }
    }

    private void ButtonMusic()
    {
        // Same remove-then-insert pattern as ButtonSfx, for the music slot.
        if (Handle_button[4] >= 0)
        {
            IconManagerScript.RemoveIcon(Handle_button[4]);
        }

        if (GameController.DataOption.MusicVolume > 0.0f)
        {
            Handle_button[4] = IconManagerScript.InsertIcon(new Vector3(650, 780, 1), new Vector3(1, 1, 1), (int)EnumSprite.SPR.SPR_BUTTON_music_on, true, ref GameScript.SpriteOverlay);
        }
        else
        {
            Handle_button[4] = IconManagerScript.InsertIcon(new Vector3(650, 780, 1), new Vector3(1, 1, 1), (int)EnumSprite.SPR.SPR_BUTTON_music_off, true, ref GameScript.SpriteOverlay);
        }
    }

    private void CheckJourNuit()
    {
        int hour = System.DateTime.Now.Hour;
        int mode = 0;

        // Night covers 22:00 through 04:59. For example, at hour 23 with the store closed and an
        // empty icon stack the mode becomes 1, but opening the store drops it back to day.
        if ((hour >= 22) || (hour < 5))
        {
            if ((BoiteAllumetteManagerScript.Active == false) && (IconManagerScript.StackPtr == 0))
            {
                mode = 1;
            }
        }

        // The light is touched only when the mode changes, even though this runs every frame.
        if (mode != ModeJourNuit)
        {
            ModeJourNuit = mode;

            if (ModeJourNuit == 0)
            {
                thelight1.enabled = false;
            }
            else
            {
                thelight1.enabled = true;
            }
        }
    }

    private bool OKs()
    {
        if (GameController.DataOption.Score > 2000000)
        {
            int progress = (GameController.DataOption.CompletetedGame * 250) + GameController.DataOption.Level;
            if (progress < 250)
            {
                return (false);
            }

            GameController.DataOption.Score = 2000000;
            return (true);
        }

        return (true);
    }

    public void BeginTitle()
    {
        // Clears slots 0 to 6 so ButtonSfx and ButtonMusic find -1 in slots 3 and 4 and do not
        // remove a handle left from an earlier run; slots 7 and 8 are assigned below.
        for (int i = 0; i < 7; i++)
        {
            Handle_button[i] = -1;
        }

        Handle_button[0] = IconManagerScript.InsertIcon(new Vector3(400, 640, 1), new Vector3(1, 1, 1), (int)EnumSprite.SPR.SPR_BUTTON_play, true, ref GameScript.SpriteOverlay);
        Handle_button[1] = IconManagerScript.InsertIcon(new Vector3(400, 1180, 1), new Vector3(1, 1, 1), (int)EnumSprite.SPR.SPR_BUTTON_cloudsave, true, ref GameScript.SpriteOverlay);

        float storeScale = 1.0f;
        // Language index 4 gets a store button shrunk to 85%.
        if (GameController.Language == 4)
        {
            storeScale = 0.85f;
        }

        Handle_button[2] = IconManagerScript.InsertIcon(new Vector3(400, 920, 1), new Vector3(storeScale, storeScale, 1), (int)EnumSprite.SPR.SPR_BUTTON_store, true, ref GameScript.SpriteOverlay);

        ButtonSfx();
        ButtonMusic();

        Handle_button[5] = IconManagerScript.InsertIcon(new Vector3(200, 1060, 1), new Vector3(1, 1, 1), (int)EnumSprite.SPR.SPR_BUTTON_achievement, true, ref GameScript.SpriteOverlay);
        Handle_button[6] = IconManagerScript.InsertIcon(new Vector3(600, 1060, 1), new Vector3(1, 1, 1), (int)EnumSprite.SPR.SPR_BUTTON_leaderboard, true, ref GameScript.SpriteOverlay);

        // Matches the sign-in icon inserted next, so Update rebuilds that icon only once the real
        // status differs from 0.
        GooglePlayServices_status = 0;
        Handle_button[7] = IconManagerScript.InsertIcon(new Vector3(110, 421, 1), new Vector3(1, 1, 1), (int)EnumSprite.SPR.SPR_BUTTON_sign_in, true, ref GameScript.SpriteOverlay);

        // Cloud save, achievements and leaderboard start disabled; Update enables them once the
        // status is 2 and no Google Play task is busy.
        IconManagerScript.SetActif(Handle_button[1], false);
        IconManagerScript.SetActif(Handle_button[5], false);
        IconManagerScript.SetActif(Handle_button[6], false);

        Handle_button[8] = IconManagerScript.InsertIcon(new Vector3(690, 421, 1), new Vector3(1, 1, 1), (int)EnumSprite.SPR.SPR_BUTTON_more_games, true, ref GameScript.SpriteOverlay);

        ChoixTitle = -1;

        // Forces CheckJourNuit to set the light for the current hour.
        ModeJourNuit = -1;
        CheckJourNuit();

        GameScript.AllowShakingStore = true;
        GameController.PlayMusic(GameController.MUSIC.MUSIC_title, false);

        GameController.UploadScore();
        // Options are saved only when the achievement upload returns true.
        if (AchievementManagerScript.UploadAchievementToGoogle() == true)
        {
            SaveDataScript.SaveOption();
        }

        AfficheClock = true;
    }

    public void StopTitle()
    {
        // Removes every occupied slot and marks it -1, so a later ButtonSfx or ButtonMusic never
        // removes a stale handle.
        for (int i = 0; i < 9; i++)
        {
            if (Handle_button[i] >= 0)
            {
                IconManagerScript.RemoveIcon(Handle_button[i]);
                Handle_button[i] = -1;
            }
        }

        GameScript.AllowShakingStore = false;
    }

    /// <summary>
    /// Draws a non-negative integer with digit sprites spaced 40 units apart times scale.x.
    /// Justification 0 centres the number on pos.x; any other value places the last digit at pos.x,
    /// so the number is right-aligned.
    /// </summary>
    private void AfficheNumberColor(Vector3 pos, Vector3 scale, int v, int justification, Color32 col)
    {
        float width = 0.0f;
        int divider = 1;
        int digits = 1;

        // Counts the digits and finds the highest power of ten. For v = 1234 at scale 0.8 the loop
        // runs three times, giving divider 1000, digits 4 and width 96, so centring moves pos.x
        // left by 48. v = 0 gives one digit.
        while (v >= (divider * 10))
        {
            width += 40.0f * scale.x;
            divider *= 10;
            digits++;
        }

        if (justification == 0)
        {
            pos.x -= width * 0.5f;
        }
        else
        {
            pos.x -= width;
        }

        for (int i = 0; i < digits; i++)
        {
            // Takes digits from the most significant end; relies on the ten digit sprites
            // following SPR_font_score in order.
            int digit = v / divider;
            v -= digit * divider;

            GameScript.SpriteOverlay.Insert2DSprite32(pos, scale, col, (int)EnumSprite.SPR.SPR_font_score + digit);

            divider /= 10;
            pos.x += 40.0f * scale.x;
        }
    }

    private void AfficheScore()
    {
        GameScript.SpriteOverlay.SetRenderingParametersIndex(0);
        GameScript.SpriteOverlay.Insert2DSprite32(new Vector3(400, 390, 1), new Vector3(0.7f, 0.7f, 1), new Color32(255, 255, 255, 255), (int)EnumSprite.SPR.SPR_score);
        AfficheNumberColor(new Vector3(400, 450, 1), new Vector3(0.8f, 0.8f, 1), GameController.DataOption.Score, 0, new Color32(255, 255, 0, 255));
    }

    void Update()
    {
        float dt = GameController.DeltaTimeFloat;

        // Subtracting instead of zeroing keeps the remainder, so the flicker stays on a 0.25 s
        // cadence, with at most one change per frame.
        delay += dt;
        if (delay > 0.25f)
        {
            delay -= 0.25f;
            thelight2.intensity = Random.Range(0.3f, 0.6f);
        }

        // Once a choice is made, only the flicker runs; buttons and sign-in handling stay idle
        // until BeginTitle resets ChoixTitle.
        if (ChoixTitle >= 0)
        {
            return;
        }

        int status = GooglePlayDownloader.GetGMSSignedIn();
        // Signed in means status 2 with no Google Play task running. Play, store and the clock
        // depend only on the task being idle.
        bool signedin = (status == 2) && (GameController.TaskGooglePlusBusy() == false);

        IconManagerScript.SetActif(Handle_button[1], signedin);
        IconManagerScript.SetActif(Handle_button[5], signedin);
        IconManagerScript.SetActif(Handle_button[6], signedin);
        IconManagerScript.SetActif(Handle_button[0], (GameController.TaskGooglePlusBusy() == false));
        AfficheClock = (GameController.TaskGooglePlusBusy() == false);
        IconManagerScript.SetActif(Handle_button[2], (GameController.TaskGooglePlusBusy() == false));

        // Only statuses 0 and 2 swap the icon; any other value keeps the current icon but is still
        // stored.
        if (status != GooglePlayServices_status)
        {
            GooglePlayServices_status = status;

            if (GooglePlayServices_status == 0)
            {
                IconManagerScript.RemoveIcon(Handle_button[7]);
                Handle_button[7] = IconManagerScript.InsertIcon(new Vector3(110, 421, 1), new Vector3(1, 1, 1), (int)EnumSprite.SPR.SPR_BUTTON_sign_in, true, ref GameScript.SpriteOverlay);
            }

            if (GooglePlayServices_status == 2)
            {
                IconManagerScript.RemoveIcon(Handle_button[7]);
                Handle_button[7] = IconManagerScript.InsertIcon(new Vector3(110, 421, 1), new Vector3(1, 1, 1), (int)EnumSprite.SPR.SPR_BUTTON_sign_out, true, ref GameScript.SpriteOverlay);
            }
        }

        // The sign-in button can be used only while GooglePlusTask is 0.
        IconManagerScript.SetActif(Handle_button[7], (GameController.GooglePlusTask == 0));

        CheckJourNuit();

        // Lerp by dt times 3 eases the main light toward 0.5 by day or 0 by night instead of
        // snapping.
        if (ModeJourNuit == 0)
        {
            GameController.MainLight.light.intensity = Mathf.Lerp(GameController.MainLight.light.intensity, 0.5f, dt * 3.0f);
        }

        if (ModeJourNuit == 1)
        {
            GameController.MainLight.light.intensity = Mathf.Lerp(GameController.MainLight.light.intensity, 0.0f, dt * 3.0f);
        }

        // With the store closed and no stacked icons the title stays at its original spot;
        // otherwise it slides toward an offset of (0, 20, 10).
        if ((BoiteAllumetteManagerScript.Active == false) && (IconManagerScript.StackPtr == 0))
        {
            transform.position = PosOriginal;

            AfficheScore();

            GameController.GetAudioData(ref VolumeArray);

            // Averages the 32 samples and scales by the music setting, so muted music stops the
            // pulse; an average of 2 scales the play button to 1.1.
            float volume = 0.0f;
            for (int w = 0; w < 32; w++)
            {
                volume += VolumeArray[w];
            }
            volume *= GameController.DataOption.MusicVolume;
            volume /= 32.0f;

            IconManagerScript.UpdateScale(Handle_button[0], new Vector3(400, 640, 1), new Vector3(1.0f + (volume * 0.05f), 1.0f + (volume * 0.05f), 1), ref GameScript.SpriteOverlay, true);
        }
        else
        {
            transform.position = Vector3.Lerp(transform.position, PosOriginal + new Vector3(0, 20, 10), dt * 8.0f);
        }

        // Each pushed flag is reset at once, so one press runs its case only once; the click sound
        // plays for every button.
        for (int w = 0; w < 9; w++)
        {
            if (IconManagerScript.GetPushed(Handle_button[w]) == true)
            {
                IconManagerScript.ResetPushed(Handle_button[w]);
                GameController.PlayExtra3D(Vector3.zero, GameController.GCO.SOUND_button_click, 0.5f, 1.0f);

                switch (w)
                {
                    case 0:
                        ChoixTitle = 1;
                        GameController.PlayExtra3D(Vector3.zero, GameController.GCO.SOUND_select, 0.5f, 1.0f);
                        break;

                    case 1:
                        GameController.TaskGooglePlusSaveLoad();
                        break;

                    case 2:
                        if (BoiteAllumetteManagerScript.Active == false)
                        {
                            BoiteAllumetteManagerScript.VentiloOnlyMode = false;
                            BoiteAllumetteManagerScript.HintOnlyMode = false;
                            BoiteAllumetteManagerScript.Begin();
                        }
                        break;

                    case 3:
                        // Toggles between exactly 0 and 1, rebuilds the icon to match and saves
                        // the options at once.
                        if (GameController.DataOption.SfxVolume > 0.0f)
                        {
                            GameController.DataOption.SfxVolume = 0.0f;
                        }
                        else
                        {
                            GameController.DataOption.SfxVolume = 1.0f;
                        }
                        ButtonSfx();
                        SaveDataScript.SaveOption();
                        break;

                    case 4:
                        if (GameController.DataOption.MusicVolume > 0.0f)
                        {
                            GameController.DataOption.MusicVolume = 0.0f;
                        }
                        else
                        {
                            GameController.DataOption.MusicVolume = 1.0f;
                        }
                        ButtonMusic();
                        // Applies the new volume to the music already playing before saving.
                        GameController.UpdateMusicVolume();
                        SaveDataScript.SaveOption();
                        break;

                    case 5:
                        GameController.TaskGooglePlusShowAchievement();
                        break;

                    case 6:
                        // The leaderboard is preloaded at the moment it is chosen.
                        ChoixTitle = 3;
                        GameController.PlayExtra3D(Vector3.zero, GameController.GCO.SOUND_select, 0.5f, 1.0f);
                        HighscoreScript.PreloadLeaderboard();
                        break;

                    case 7:
                        // With any status other than 0 or 2, the press does nothing.
                        if (GooglePlayServices_status == 0)
                        {
                            GameController.TaskGooglePlusSignein();
                        }
                        if (GooglePlayServices_status == 2)
                        {
                            GameController.TaskGooglePlusSigneout();
                        }
                        break;

                    case 8:
                        {
                            string url;
                            // Language index 2 opens a different page.
                            if (GameController.Language == 2)
                            {
                                url = "http://studio.example/?page_id=4483&lang=ja";
                            }
                            else
                            {
                                url = "http://studio.example/?page_id=4452";
                            }
                            Application.OpenURL(url);
                        }
                        break;
                }
            }
        }

        // A shake of 0.6 or more opens the store the same way the store button does, unless the
        // store is already open or a Google Play task is busy.
        if ((BoiteAllumetteManagerScript.Active == false) && (TheJoyScript.ShakeTimeCpt >= 0.6f) && (GameController.TaskGooglePlusBusy() == false))
        {
            BoiteAllumetteManagerScript.VentiloOnlyMode = false;
            BoiteAllumetteManagerScript.HintOnlyMode = false;
            BoiteAllumetteManagerScript.Begin();
        }

        // A pending gift sets choice 2; without a gift the pending flag is cleared so the check
        // does not repeat.
        if ((BoiteAllumetteManagerScript.Active == false) && (ChoixTitle < 0) && (CollectFreeScript.ShouldShowCollect == true))
        {
            if (GameScript.HasCadeau() == true)
            {
                ChoixTitle = 2;
            }
            else
            {
                CollectFreeScript.ShouldShowCollect = false;
            }
        }
    }
}
