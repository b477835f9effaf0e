/*
 * Shows a congratulations screen with a firework, four centered text sprites and a button. Begin
 * inserts the button, stops the music and starts the firework. Run is called each frame, draws the
 * texts and returns true when the button or back is pressed. End removes the button and hides the
 * firework.
 */
using UnityEngine;

public static class CongratulationScript
{
    static int Handle_button;
    static bool Rebond;
    static GameObject FireWork;


    static int test = 1;
    public static void Begin()
    {
        Handle_button = IconManagerScript.InsertIcon(new Vector3(400, 1185, 1), new Vector3(0.9f, 0.9f, 1), (int)EnumSprite.SPR.SPR_BUTTON_next_level, true,ref GameScript.SpriteOverlay, true);

        Rebond = true;
        GameController.PlayMusic(GameController.MUSIC.MUSIC_none, false);
        FireWork = GameController.FromDynamic(GameScript.IndexDynamicFireworkCongratulation);
        FireWork.SetActive(true);
        FireWork.GetComponent<MyFireWorkScript>().Init(new Vector3(0, 0, 0), Quaternion.Euler(-90, 0, 0), -1, 100, 0.5f);

    }
    public static void End()
    {
        // Uses the button handle stored by Begin, so End must follow Begin.
        IconManagerScript.RemoveIcon(Handle_button);
        if (FireWork != null)
        {
            FireWork.SetActive(false);
            FireWork = null;
        }
    }


    public static bool Run()
    {

        if (TheJoyScript.TotalTouchFinger == 0)
            Rebond = false;
        // Clears the back press and sets BackRebond, so the same press does not act again on the
        // next screen.
        if (IconManagerScript.GetPushed(Handle_button)==true || PauseScript.BackHasBeenPressed==true)
        {
            GameController.PlayExtra3D(Vector3.zero, GameController.GCO.SOUND_button_click, 0.5f, 1f);
            PauseScript.BackHasBeenPressed = false;
            PauseScript.BackRebond = true;
            return true;
        }


        GameScript.SpriteOverlay.SetRenderingParametersIndex(0);
        GameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(new Vector3(400, 240, 1), 1, new Color32(255,255,255,255), (int)EnumSprite.SPR.SPR_congratulations);
        GameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(new Vector3(400, 440, 1), 1, new Color32(255,255,255,255), (int)EnumSprite.SPR.SPR_congrat1);
        GameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(new Vector3(400, 600, 1), 1, new Color32(255,255,255,255), (int)EnumSprite.SPR.SPR_congrat2);
        GameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(new Vector3(400, 940, 1), 1, new Color32(255, 255, 255, 255), (int)EnumSprite.SPR.SPR_good_luck);
        return false;
    }


}
