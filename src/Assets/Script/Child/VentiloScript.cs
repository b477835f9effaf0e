/*
 * Animates a fan through a timed sequence. Init places it and starts phase 1. Update moves it
 * through phases 1 to 6 on timers, easing its position and rotation toward targets near the
 * camera. It also spins the propeller and calls PlayFieldScript.BoostAllFeu while the fan blows.
 * Phase is static, so it is one value for every instance; Stop resets it to 0, stops the looping
 * sound and deactivates the object.
 */
using UnityEngine;

public class VentiloScript : MonoBehaviour
{
	GameObject Helice;
    public static int Phase = 0; // 0 = non anime, 1 = is going out, 2 = stop, 3 = blow, 4 = blow back, 5 = rotate, 6 = is going away

    /// <summary>
    /// Current smoothed position and rotation; Update eases them toward PosDest and RotDest and
    /// copies them to the transform.
    /// </summary>
    Vector3 Pos;
    Quaternion Rot;

    Vector3 PosDest;
    Quaternion RotDest;

    float Delay;
    float SpeedHelice;
    /// <summary>
    /// Time since the last BoostAllFeu call during phases 3 and 4.
    /// </summary>
    float BoosterDelay;
    /// <summary>
    /// Camera height captured at Init; phase targets sit 20 or 24 below it.
    /// </summary>
    float PosYCam;

    /// <summary>
    /// Looping fan sound channel, -1 when none is playing.
    /// </summary>
    int SoundChannel = -1;

	// Use this for initialization
	void Awake () 
	{
		Helice = GameController.GetChild(gameObject, "elice");

        Phase = 0;

	}

    public void Init(Vector3 p, Quaternion r)
    { 
        transform.position = Pos = p;
        transform.rotation  = Rot = r;

        Phase = 1;

        Delay = 0;

        SpeedHelice = 0;
        BoosterDelay = 0;
        PosYCam = GameGameScript.TheCamMaxZoomPos.y;
    }

    public void Stop()
    { 
        if (SoundChannel >= 0)
        {
            GameController.Stop3DLocked(SoundChannel);
            SoundChannel = -1;
        }


        Phase = 0;
        Delay = 0;

        gameObject.SetActive(false);
    }

    private Vector3 CompensateCamPos(Vector3 pointlightpos)
    {
        // Adds the camera's x and z offset and drops its height, so targets follow the camera
        // sideways while their height comes from PosYCam.
        Vector3 CamTargetMoveComp =  GameGameScript.TheCamMaxZoomPos;
        CamTargetMoveComp.y = 0;

        return(pointlightpos + CamTargetMoveComp);
    }

	// Update is called once per frame
	void Update () 
	{
        float dt = GameController.DeltaTimeFloat;

        // While paused, the propeller keeps turning at its current speed, but timers, phase
        // changes and movement are frozen.
        if (PauseScript.PauseStatus > 0)
        {
            Quaternion rot3 = Quaternion.Euler(dt * SpeedHelice * 90.0f, 0.0f, 0.0f);
            Helice.transform.localRotation *= rot3;

            return;
        }

        float speedmove = 1.0f;
        float speedrot = 1.0f;

        switch (Phase)
        {
            case 0:
                RotDest = Rot;
                PosDest = Pos;
            
                if (SoundChannel >= 0)
                {
                    GameController.Stop3DLocked(SoundChannel);
                    SoundChannel = -1;
                }

                break;

            case 1:
                PosDest = CompensateCamPos(new Vector3(0, PosYCam - 20, 0));
                RotDest = Quaternion.Euler(0.0f, 0.0f, 180);
                Delay += dt;
                speedrot = 0.1f;

                SpeedHelice += dt * 4.0f;
                if (SpeedHelice > 8.0f)
                {
                    SpeedHelice = 8.0f;
                }

                // Phase 1 lasts 2.5 s, phase 2 lasts 2 s, phases 3 and 4 last 3 s each, phase 5
                // lasts 1.5 s and phase 6 lasts 0.5 s before Stop, about 12.5 s in all.
                if (Delay > 2.5f)
                {
                    Phase = 2;
                    Delay = 0.0f;
                }
                break;

            case 2: // stop ok
                
                SpeedHelice += dt * 1.0f;
                if (SpeedHelice > 9.0f)
                {
                    SpeedHelice = 9.0f;
                }

                PosDest = CompensateCamPos(new Vector3(0, PosYCam - 20, -17));
                RotDest = Quaternion.Euler(0.0f, 0.0f, 180);
                speedmove = 2.0f;
                speedrot = 4.0f;
                Delay += dt;
                if (Delay > 2.0f)
                {
                    Phase = 3;
                    Delay = 0.0f;
                }
                break;

            case 3: // blow

                SpeedHelice += dt * 2.0f;
                if (SpeedHelice > 14.0f)
                {
                    SpeedHelice = 14.0f;
                }

                PosDest = CompensateCamPos(new Vector3(0, PosYCam - 24, 20));
                RotDest = Quaternion.Euler(0.0f, 0.0f, 180);
                speedmove = 0.6f;
                Delay += dt;
               
                BoosterDelay += dt;
                // Keeping the remainder holds boosts near ten per second, but there is never more
                // than one per frame.
                if (BoosterDelay > 0.1f)
                {
                    PlayFieldScript.BoostAllFeu();
                    BoosterDelay -= 0.1f;        
                }

                if (Delay > 3.0f)
                {
                    Phase = 4;
                    Delay = 0.0f;
                }
                break;
        
            case 4: // blow vers le return 

                // For the first 1.5 s the propeller keeps spinning up toward 14, then it slows by
                // 3 per second.
                if (Delay > 1.5f)
                {
                    SpeedHelice -= dt * 3.0f;
                    if (SpeedHelice < 0.0f)
                    {
                        SpeedHelice = 0.0f;
                    }
                }
                else
                {
                    SpeedHelice += dt * 2.0f;
                    if (SpeedHelice > 14.0f)
                    {
                        SpeedHelice = 14.0f;
                    }
                }
            
                PosDest = CompensateCamPos(new Vector3(0, PosYCam - 24, -10));
                RotDest = Quaternion.Euler(0.0f, 0.0f, 180);
                speedmove = 0.6f;
               
                Delay += dt;
              
                
                BoosterDelay += dt;
                if (BoosterDelay > 0.1f)
                {
                    PlayFieldScript.BoostAllFeu();
                    BoosterDelay -= 0.1f;        
                }
                
                
                if (Delay > 3.0f)
                {
                    Phase = 5;
                    Delay = 0.0f;
                }
                break;
        
            case 5: // rotation a 45° en sens inverse
                RotDest = Quaternion.Euler(0.0f, 0.0f, -45);

                Delay += dt;
                speedrot = 2.0f;
                speedmove = 3.0f;
                
                SpeedHelice -= dt * 3.0f;
                if (SpeedHelice < 0.0f)
                {
                    SpeedHelice = 0.0f;
                }
                
                if (Delay > 1.5f)
                {
                    Phase = 6;
                    Delay = 0.0f;
                    GameController.PlayExtra3D(Pos, GameController.GCO.SOUND_fouit, 0.5f, 0.8f);
                }
                break;

            case 6: // Move to the left

                PosDest = CompensateCamPos(new Vector3(-60, PosYCam - 24, 0));
                RotDest = Quaternion.Euler(0.0f, 0.0f, 0);
            
                Delay += dt;
                speedrot = 2.0f;
                speedmove = 3.0f;
            
                SpeedHelice -= dt * 3.0f;
                if (SpeedHelice < 0.0f)
                {
                    SpeedHelice = 0.0f;
                }
            
                if (Delay > 0.5f)
                {
                    Stop();
                    return;
                }
                break;
        }

        // Lerp with dt times speed closes a share of the gap each frame; a larger speed reaches
        // the target faster.
        Pos = Vector3.Lerp(Pos, PosDest, dt * speedmove);
        Rot = Quaternion.Lerp(Rot, RotDest, dt * speedrot);

        // SpeedHelice counts quarter turns per second: 8 gives 720 degrees per second.
        Quaternion rot = Quaternion.Euler(dt * SpeedHelice * 90.0f, 0.0f, 0.0f);
        Helice.transform.localRotation *= rot;

        transform.position = Pos;
        transform.rotation = Rot;

        // The sound starts on the first frame of any running phase; phase 0 and Stop release it.
        if ((Phase >= 1) && (SoundChannel < 0))
        {
            SoundChannel = GameController.Play3DLocked(-1, Pos, GameController.GCO.SOUND_dryer2, 0.1f, 0.1f, true);
        }

        if (SoundChannel >= 0)
        {
            GameController.Update3DLockedPos(SoundChannel, Pos);

            // Pitch follows propeller speed; the peak speed of 14 gives about 1.17.
            float pitch = SpeedHelice / 12;
            if (pitch > 1.5f)
            {
                pitch = 1.5f;
            }

            GameController.Update3DLockedPitch(SoundChannel, pitch, pitch);
        }
	}
}
