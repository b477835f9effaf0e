/*
 * Runs the golden chest reward screen. Begin plays its music, starts the congratulation firework,
 * credits the prize SelectChallengeScript drew (ChallengeCadeau picks the kind, CostChallenge
 * scales the amount), saves the options and adds a next button. Run draws the chest, the prize
 * picture and its amount each frame and returns true once that button or back is pressed; End then
 * removes the button and hides the firework. Begin sets Kind, Prize and Handle_button, so it must
 * run before Run.
 */
using UnityEngine;

public static class OldCoffreScript
{
    static int Handle_button;
    static GameObject FireWork;
    static int Kind;
    static int Prize;
    // what the prize is drawn with: score label, red match, hint, fan
    static int[] PrizeSprite = { (int)EnumSprite.SPR.SPR_score, (int)EnumSprite.SPR.SPR_miniature_red, (int)EnumSprite.SPR.SPR_miniature_hint, (int)EnumSprite.SPR.SPR_miniature_ventilo };

    public static void Begin()
    {
        GameGameScript.SpriteOverlay = GameScript.SpriteOverlay;
        GameController.PlayMusic(GameController.MUSIC.MUSIC_golden_chest, false);
        FireWork = GameController.FromDynamic(GameScript.IndexDynamicFireworkCongratulation);
        FireWork.SetActive(true);
        FireWork.GetComponent<MyFireWorkScript>().Init(new Vector3(0, 0, 0), Quaternion.Euler(-90, 0, 0), -1, 100, 0.5f);

        // the prize SelectChallengeScript drew, in proportion to what the challenge cost (20..200)
        int cost = SelectChallengeScript.CostChallenge;
        Kind = SelectChallengeScript.ChallengeCadeau;
        switch (Kind)
        {
            case 0: Prize = cost * 10; GameController.DataOption.Score += Prize; break;
            case 1: Prize = cost * 2; GameController.DataOption.TotalAllumetteRed += Prize; break;
            // Integer division: a cost of 20 or 30 gives 1 hint and 200 gives 10, while a cost of
            // 200 gives 2000 points in case 0 and 400 red matches in case 1.
            case 2: Prize = cost / 20; GameController.DataOption.NbHint += Prize; break;
            // Any other ChallengeCadeau value becomes the fan; setting Kind to 3 keeps
            // PrizeSprite[Kind] in range in Run.
            default: Kind = 3; Prize = cost / 20; GameController.DataOption.NbVentilo += Prize; break;
        }
        BoiteAllumetteManagerScript.ClampAllumettes();
        SaveDataScript.SaveOption();

        Handle_button = IconManagerScript.InsertIcon(new Vector3(400, 1185, 1), new Vector3(0.9f, 0.9f, 1), (int)EnumSprite.SPR.SPR_BUTTON_next_level, true, ref GameScript.SpriteOverlay, true);
    }

    public static void End()
    {
        IconManagerScript.RemoveIcon(Handle_button);
        GameGameScript.SpriteOverlay = null;
        if (FireWork != null)
        {
            FireWork.SetActive(false);
            FireWork = null;
        }
    }

    public static bool Run()
    {
        if (IconManagerScript.GetPushed(Handle_button) == true || PauseScript.BackHasBeenPressed == true)
        {
            GameController.PlayExtra3D(Vector3.zero, GameController.GCO.SOUND_button_click, 0.5f, 1f);
            // Clearing the flag keeps this same back press from being seen again.
            PauseScript.BackHasBeenPressed = false;
            PauseScript.BackRebond = true;
            return true;
        }

        GameScript.SpriteOverlay.SetRenderingParametersIndex(0);
        GameScript.SpriteOverlay.Insert2DSprite32Center(new Vector3(400, 380, 1), (int)EnumSprite.SPR.SPR_coffre_allumette);
        GameScript.SpriteOverlay.Insert2DSprite32Center(new Vector3(400, 640, 1), PrizeSprite[Kind]);
        GameGameScript.AfficheNumber(new Vector3(400, 760, 1), new Vector3(1, 1, 1), Prize, 0);
        return false;
    }
}
