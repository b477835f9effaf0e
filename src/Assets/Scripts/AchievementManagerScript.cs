using UnityEngine;

public static class AchievementManagerScript
{
    public static int StackIndex = 0; // pop-ups on screen: IconManagerScript stands still while >0

    const int PERFECT_IN_A_ROW = 5;
    const int LEVEL_REACHED = 100;    // progress CompletetedGame*250+Level
    const int SCORE_REACHED = 100000;
    const float SHOW_TIME = 2.5f;

    static int Showing = -1;
    static float Delay;
    static int ToShow;                // bit i: achievement i unlocked and not shown yet

    // achievement i has the title sprite SPR_achievement_your_first_perfect+i; AchievementList[i]: 0 locked, 1 unlocked, 2 uploaded
    static bool Met(int i)
    {
        GameController.OptionS D = GameController.DataOption;
        switch (i)
        {
            case 0: return D.TotalPerfect >= 1;
            case 1: return D.TotalPerfectInARaw >= PERFECT_IN_A_ROW;
            case 2: return (D.Sticker1 > 0) && (D.Sticker2 > 0) && (D.Sticker3 > 0) && (D.Sticker4 > 0) && (D.Sticker5 > 0) && (D.Sticker6 > 0)
                        && (D.Sticker7 > 0) && (D.Sticker8 > 0) && (D.Sticker9 > 0) && (D.Sticker10 > 0) && (D.Sticker11 > 0) && (D.Sticker12 > 0);
            // All five low bits must be set.
            case 3: return D.BoughtMatchiizColor == 0x1F;
            // Each completed game counts as 250. With no game completed, this needs level 100.
            case 5: return D.CompletetedGame * 250 + D.Level >= LEVEL_REACHED;
            case 6: return D.Score >= SCORE_REACHED;
        }
        return false; // 4 and 7 are unlocked by the level's end (ManualUnlock...)
    }

    static void Unlock(int i)
    {
        // Only a locked achievement is unlocked, so each pop-up is queued once.
        if (GameController.DataOption.AchievementList[i] != 0) return;
        GameController.DataOption.AchievementList[i] = 1;
        ToShow |= 1 << i;
    }

    public static bool CheckNewAchievement(bool a)
    {
        return CheckNewAchievement(a, false);
    }

    // the two flags are not used: every achievement is checked at every call. True while a pop-up is shown.
    public static bool CheckNewAchievement(bool a, bool b)
    {
        // AchievementList needs at least 8 entries.
        for (int i = 0; i < 8; i++) if (Met(i)) Unlock(i);

        if (Showing < 0)
        {
            if (ToShow == 0) return false;
            Showing = 0;
            while ((ToShow & (1 << Showing)) == 0) Showing++;
            ToShow &= ~(1 << Showing);
            Delay = 0f;
            GameController.PlayExtra2D(GameController.GCO.SOUND_message, 1f, 1f);
        }
        StackIndex = 1;
        GameScript.SpriteOverlay.SetRenderingParametersIndex(5);
        GameScript.SpriteOverlay.Insert2DSprite32Center(new Vector3(400, 560, 1), (int)EnumSprite.SPR.SPR_achievement);
        GameScript.SpriteOverlay.Insert2DSprite32Center(new Vector3(400, 660, 1), (int)EnumSprite.SPR.SPR_achievement_your_first_perfect + Showing);
        GameScript.SpriteOverlay.SetRenderingParametersIndex(0);

        // The pop-up stays for 2.5 s measured with DeltaTimeFloatReal.
        Delay += GameController.DeltaTimeFloatReal;
        if (Delay >= SHOW_TIME)
        {
            Showing = -1;
            StackIndex = 0;
        }
        // Also returns true on the frame the pop-up ends. The next pending one starts on the
        // following call.
        return true;
    }

    public static void ManualUnlockPassFirstLevel()
    {
        Unlock(4);
    }

    public static void ManualUnlockCompleteAllGame()
    {
        Unlock(7);
    }

    // reports the unlocked ones; true when AchievementList changed (the caller saves)
    public static bool UploadAchievementToGoogle()
    {
        // Nothing is sent unless GetGMSSignedIn returns 2.
        if (GooglePlayDownloader.GetGMSSignedIn() != 2) return false;
        bool changed = false;
        for (int i = 0; i < 8; i++)
        {
            if (GameController.DataOption.AchievementList[i] == 1)
            {
                GooglePlayDownloader.DoGMSUnlockAchievement(i);
                // Marked 2 as soon as it is sent, so it is never sent again.
                GameController.DataOption.AchievementList[i] = 2;
                changed = true;
            }
        }
        return changed;
    }
}
