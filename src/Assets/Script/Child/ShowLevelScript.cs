/*
 * The screen shown before a level. Begin adds the store, retry and next-level icons to the shared
 * overlay, reads the current level's design to work out its match value and minimum goal, and
 * clamps the bet choice to 1..4. Run is called each frame. While no icon stack is open, it draws
 * the level number, the goal, the cost and maximum reward scaled by the chosen bet, the four bet
 * frames and the stock, and it returns true on play or on return/back, with Breaked telling which.
 * End removes the icons and clears the overlay and shake flags that Begin set.
 */
using UnityEngine;
using System.IO;

public static class ShowLevelScript
{
    /// <summary>
    /// False after play, true after return or back; it is set just before Run returns true.
    /// </summary>
    public static bool Breaked = false;

    static int GAME_handle_button_store;
    static int GAME_handle_button_return;
    static int GAME_handle_button_play;
    /// <summary>
    /// Touch debounce: set by Begin and after each bet pick, and cleared only once no finger is
    /// down. A held touch therefore changes the bet once, and a touch still down when the screen
    /// opens picks nothing.
    /// </summary>
    static bool Rebond = false;

    /// <summary>
    /// The bet chosen on this screen, kept within 1..4; it is copied to
    /// DataOption.BetMultiplicateur only when play is pressed.
    /// </summary>
    static int ChoixBetMultiplicateur;

    public static void Begin()
    {
        float storeScale = 1.0f;
        if (GameController.Language == 4)
        {
            storeScale = 0.9f;
        }

        GAME_handle_button_store = IconManagerScript.InsertIcon(new Vector3(150, 1150, 1), new Vector3(storeScale, storeScale, 1), (int)EnumSprite.SPR.SPR_BUTTON_store, true, ref GameScript.SpriteOverlay, true);
        GAME_handle_button_return = IconManagerScript.InsertIcon(new Vector3(650, 1150, 1), new Vector3(1, 1, 1), (int)EnumSprite.SPR.SPR_BUTTON_retry, true, ref GameScript.SpriteOverlay, true);
        GAME_handle_button_play = IconManagerScript.InsertIcon(new Vector3(400, 1185, 1), new Vector3(0.9f, 0.9f, 1), (int)EnumSprite.SPR.SPR_BUTTON_next_level, true, ref GameScript.SpriteOverlay, true);

        GameGameScript.SpriteOverlay = GameScript.SpriteOverlay;
        Breaked = false;
        Rebond = true;

        // the design of the level, read as GameScript.CanPlay reads it (LevelValeurAllumette still holds the previous level's)
        MemoryStream stream = new MemoryStream(GameGameScript.GetLdata());
        BinaryReader reader = new BinaryReader(stream);
        int level = GameController.DataOption.Level;
        // The data starts with an Int32 level count, and a higher level is clamped to it. Each
        // LoadDesignBinary call overwrites TheLevelDesign, so reading records 1..level keeps the
        // last one read. For example, level 3 reads three records and keeps the third; a level of
        // 0 reads none and keeps the previous design.
        int totalLevel = reader.ReadInt32();
        if (level > totalLevel) level = totalLevel;
        for (int i = 0; i < level; i++) PlayFieldScript.LoadDesignBinary(ref reader);
        // Sum of the types of the matches only (type < 4). For example, types 1, 2, 3, 5 give 6.
        GameController.DataOption.LevelValeurAllumette = 0;
        for (int i = 0; i < PlayFieldScript.TheLevelDesign.TotalObject; i++)
        {
            int t = PlayFieldScript.TheLevelDesign.LO[i].type;
            if (t < 4) GameController.DataOption.LevelValeurAllumette += t;
        }
        GameController.DataOption.LevelMinimumToPass = PlayFieldScript.TheLevelDesign.MinimumPercentage;

        ChoixBetMultiplicateur = GameController.DataOption.BetMultiplicateur;
        if (ChoixBetMultiplicateur > 4) ChoixBetMultiplicateur = 4;
        if (ChoixBetMultiplicateur < 1) ChoixBetMultiplicateur = 1;

        GameScript.AllowShakingStore = true;
    }

    public static void End()
    {
        IconManagerScript.RemoveIcon(GAME_handle_button_return);
        IconManagerScript.RemoveIcon(GAME_handle_button_store);
        IconManagerScript.RemoveIcon(GAME_handle_button_play);

        GameGameScript.SpriteOverlay = null;

        GameScript.AllowShakingStore = false;
    }

    public static bool Run()
    {
        GameScript.SpriteOverlay.SetRenderingParametersIndex(0);

        // A nonzero StackPtr skips the whole display and its buttons, but the store check below
        // still runs.
        if (IconManagerScript.StackPtr == 0)
        {
            if (TheJoyScript.TotalTouchFinger == 0)
            {
                Rebond = false;
            }

            // LEVEL n
            GameScript.SpriteOverlay.SetRenderingParametersIndex(5);
            GameScript.SpriteOverlay.Insert2DSprite32Center(new Vector3(400, 150, 1), (int)EnumSprite.SPR.SPR_big_level);
            GameScript.SpriteOverlay.SetRenderingParametersIndex(0);
            string n = GameController.DataOption.Level.ToString();
            for (int i = 0; i < n.Length; i++)
            {
                // Digits are 120 px apart and centred on x=400, and each sprite index is offset by
                // the digit's value. For example, level 12 puts '1' at x=340 and '2' at x=460.
                GameScript.SpriteOverlay.Insert2DSprite32Center(new Vector3(400 + (120 * i) - (60 * (n.Length - 1)), 290, 1), (int)EnumSprite.SPR.SPR_big_level_font + (n[i] - '0'));
            }

            // goal
            GameScript.SpriteOverlay.SetRenderingParametersIndex(5);
            GameScript.SpriteOverlay.Insert2DSprite32CenterScale(new Vector3(400, 430, 1), 0.8f, (int)EnumSprite.SPR.SPR_minimum_goal);
            GameScript.SpriteOverlay.SetRenderingParametersIndex(0);
            GameGameScript.AffichePercentage(400, 490, 1, GameController.DataOption.LevelMinimumToPass, true);

            // cost and maximum reward
            GameScript.SpriteOverlay.SetRenderingParametersIndex(5);
            GameScript.SpriteOverlay.Insert2DSprite32CenterScale(new Vector3(200, 600, 1), 0.6f, 0.8f, (int)EnumSprite.SPR.SPR_cost_to_play);
            GameScript.SpriteOverlay.Insert2DSprite32CenterScale(new Vector3(600, 600, 1), 0.6f, 0.8f, (int)EnumSprite.SPR.SPR_maximum_reward);
            GameScript.SpriteOverlay.SetRenderingParametersIndex(0);
            // Cost is the level value times the bet, e.g. 6 × 3 = 18; the maximum reward scales
            // the same way.
            GameGameScript.AfficheNumberFoisAllumette(160, 660, 0.7f, (GameController.DataOption.LevelValeurAllumette * ChoixBetMultiplicateur));
            GameGameScript.AfficheNumberFoisAllumette(560, 660, 0.7f, (GameGameScript.GetBonusLevelMaximum() * ChoixBetMultiplicateur));

            // bet
            GameScript.SpriteOverlay.SetRenderingParametersIndex(5);
            GameScript.SpriteOverlay.Insert2DSprite32CenterScale(new Vector3(400, 770, 1), 0.6f, 0.6f, (int)EnumSprite.SPR.SPR_choose_your_bet);

            float y2 = 870;
            for (int w = 0; w < 4; w++)
            {
                Color32 c1 = new Color32(255, 255, 255, 255);
                Color32 c2 = new Color32(255, 255, 255, 255);

                // Unselected bets are drawn dimmed; the selected one keeps full white.
                if (ChoixBetMultiplicateur != (w + 1))
                {
                    c1 = new Color32(128, 128, 128, 255);
                    c2 = new Color32(200, 200, 200, 255);
                }

                GameScript.SpriteOverlay.SetRenderingParametersIndex(5);
                GameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(new Vector3(120 + (190 * w), y2, 1), 0.9f, c2, (int)EnumSprite.SPR.SPR_multiplicateur_frame);

                GameScript.SpriteOverlay.SetRenderingParametersIndex(0);
                GameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(new Vector3(120 + (190 * w), y2, 1), 0.9f, c1, (int)EnumSprite.SPR.SPR_multiplicateur_1 + w);

                // The touch zone is 180x90, centred on the frame. The bet already selected ignores
                // touches, so a pick and its beep happen only on a change.
                if ((Rebond == false) && (ChoixBetMultiplicateur != (1 + w)) && (TheJoyScript.TouchZone(120 + (190 * w) - (180 / 2), ((int)y2) - (90 / 2), 180, 90) == true))
                {
                    Rebond = true;

                    ChoixBetMultiplicateur = 1 + w;
                    GameGameScript.BeepSlot();
                }
            }

            // stock
            float y = 1030;
            GameScript.SpriteOverlay.Insert2DSprite32CenterScale(new Vector3(220, y - 32, 1), 0.28f, (int)EnumSprite.SPR.SPR_miniature_red);
            GameScript.SpriteOverlay.SetRenderingParametersIndex(5);
            GameScript.SpriteOverlay.Insert2DSprite32(new Vector3(310, y - 32, 1), new Vector3(0.7f, 0.7f, 0.7f), (int)EnumSprite.SPR.SPR_egal);
            GameScript.SpriteOverlay.SetRenderingParametersIndex(0);
            GameGameScript.AfficheNumberFoisAllumette(450, y, 0.7f, GameGameScript.MyTotalAllumette());

            if (IconManagerScript.GetPushed(GAME_handle_button_play) == true)
            {
                GameGameScript.Beep();
                IconManagerScript.ResetPushed(GAME_handle_button_play);

                // The bet is saved before leaving, so InsertAllumette's stake uses it.
                GameController.DataOption.BetMultiplicateur = ChoixBetMultiplicateur;
                SaveDataScript.SaveOption();
                Breaked = false;
                return true;
            }

            if ((IconManagerScript.GetPushed(GAME_handle_button_return) == true) || (PauseScript.BackHasBeenPressed == true))
            {
                GameGameScript.Beep();
                IconManagerScript.ResetPushed(GAME_handle_button_return);
                PauseScript.BackHasBeenPressed = false;
                // The back press is consumed here: BackHasBeenPressed is cleared and BackRebond is
                // set.
                PauseScript.BackRebond = true;
                Breaked = true;
                return true;
            }
        }

        // This check sits outside the StackPtr test, so a shake reaching 0.6 opens the store as
        // the button does. Begin runs only when the store is not already active, at item 0 with
        // both special modes off.
        if ((IconManagerScript.GetPushed(GAME_handle_button_store) == true) || (TheJoyScript.ShakeTimeCpt >= 0.6f))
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

        // False keeps this screen up for another frame.
        return false;
    }
}
