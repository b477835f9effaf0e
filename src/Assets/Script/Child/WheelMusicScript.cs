/*
 * Fades an AudioSource's music in and out and keeps it in step with the game's pause. StartMusic
 * starts playback with a rising fade, and StopMusic sets a falling fade that Update carries out
 * until the source stops. While PauseScript.PauseStatus is positive, Update pauses playing audio
 * and does nothing else.
 */
using UnityEngine;

public class WheelMusicScript : MonoBehaviour
{
    float currentvolume = 0.0f;
    float wheelvolume = 0.0f;

    AudioSource aud;

    bool Paused = false;

    float FadeVolume;
    float AjVolume = 0.0f;

    void Awake()
    {
        aud = gameObject.audio;
        aud.volume = currentvolume = wheelvolume = AjVolume = 0.0f;
    }

    public void StartMusic()
    {
        currentvolume = wheelvolume = 0.0f;
        // Fade rate in volume units per second, so full volume is reached after one second of
        // GameController.DeltaTimeFloat.
        AjVolume = 1.0f;

        aud.Play();
    }

    public void StopMusic()
    {
        AjVolume = -1.0f;
    }

    void Update()
    {
        if (PauseScript.PauseStatus > 0)
        {
            // Only a source that is playing is marked Paused, so a stopped source is not restarted
            // when the pause ends.
            if (Paused == false && aud.isPlaying == true)
            {
                aud.Pause();
                Paused = true;
            }

            return;
        }

        if (Paused == true)
        {
            Paused = false;
            aud.Play();
        }

        if (aud.isPlaying == true)
        {
            if (Mathf.Abs(AjVolume) > 0.0f)
            {
                wheelvolume += AjVolume * GameController.DeltaTimeFloat;
                if (wheelvolume > 1.0f)
                {
                    wheelvolume = 1.0f;
                    AjVolume = 0.0f;
                }
                if (wheelvolume < 0.0f)
                {
                    wheelvolume = 0.0f;
                    aud.Stop();
                    AjVolume = 0.0f;
                }
            }

            // Example: SfxVolume 0.8 with wheelvolume 1 gives 0.8*1*0.25 = 0.2.
            float newvolume = GameController.DataOption.SfxVolume * wheelvolume * 0.25f;

            if (newvolume != currentvolume)
            {

                aud.volume = currentvolume = newvolume;
            }
        }
    }
}
