/*
 * Animates a box with two child parts through a phase state machine that Update advances once per
 * frame. Callers place it with Init, then change phase with StartArrive, StartLeave, StartRotation
 * and StopRotation. Update moves the working Pos and Rot toward their targets and copies them to
 * the transform at the end of every frame. Targets are recomputed each frame from the camera
 * position, or from GameGameScript.TheCamMaxZoomPos when camera jumping is on, lowered by 16 on y.
 * Phase is static, so every instance shares one phase.
 */
using UnityEngine;

public class BoiteAllumetteScript : MonoBehaviour {

    /// <summary>
    /// Phase meanings: 0 idle, 1 arrive, 2 open, 5 hold open, 3 and 4 leave, 6 spin up, 7 spin
    /// down.
    /// </summary>
    public static int Phase=0;
    GameObject Etiquette, Boite;
    float Delay;
    Vector3 Pos;
    Quaternion Rot;
	// Use this for initialization
	void Awake () 
    {
        Etiquette = GameController.GetChild(gameObject, "etiquette");
        Boite = GameController.GetChild(gameObject, "boite");
    }
    public void Init(Vector3 p, Quaternion r)
    {
        Phase = 0;
        transform.position = p;
        Pos = p;
        transform.rotation =r;
        Rot = r;
        // Closes the sliding part, so a reused box starts shut before StartArrive.
        Boite.transform.localPosition = Vector3.zero;
    }
    public void StartArrive()
    {
        Phase = 1;
        Delay = 0;
    }
    public void StartLeave()
    {
        Phase = 3;
        Delay = 0;
    }
    public void StartRotation()
    {
        Phase = 6;
        SpeedRotation = 1;
    }
    public void StopRotation()
    {
        Phase = 7;
    }
    public void PushALittle()
    {
        // Works only while the box is held open. The phase 5 easing pulls Pos back toward its
        // target, so the push fades over the next frames.
        if (Phase == 5)
        {
            Pos.y -= 0.12f;
        }
    }
    float SpeedRotation;
    Vector3 PosNormal;
    Quaternion RotNormal;
    void Update()
    {

        float dt=GameController.DeltaTimeFloat;
        if (GameGameScript.CamJumpEnable == true)
        {
            PosNormal = GameGameScript.TheCamMaxZoomPos;
            PosNormal.y -= 16;
        }
        else
        {
            PosNormal = GameController.TheCamera.transform.position;
            PosNormal.y -= 16;
        }
        switch (Phase)
        {
            case 0: break;
            case 1: //this start to arrive, with rotation
                    {
                        // Delay rises at 0.25 per second and is used as the lerp weight, so the
                        // approach speeds up. After 1 s, each frame covers a quarter of the
                        // remaining distance.
                        Delay += (dt * 1f*0.25f);
                        if (Delay >= 1.0f)
                            Delay = 1.0f;

                        Pos = Vector3.Lerp(Pos, PosNormal, Delay);
                        Rot = Quaternion.Lerp(Rot, Quaternion.identity, Delay);

                        Vector3 deltaPos = Pos - PosNormal;
                        // Snaps to the target once within 0.25 units, so the next phase starts
                        // from the exact target.
                        if ((deltaPos.magnitude < 0.25f))
                        {
                            Delay = 0; 
                            Phase = 2;
                            Pos = PosNormal;
                            Rot = Quaternion.identity;
                        }
                        break;
                    }
            case 2:  //he open himself
                {
                    Pos = Vector3.Lerp(Pos, PosNormal-new Vector3(0,0,5.95f), dt * 6);
                    Vector3 localPos = Vector3.Lerp(Boite.transform.localPosition, new Vector3(-7, 0, 0), dt * 6);
                    // Delay restarts at 0 in this phase, so Rot turns back to identity gradually.
                    // This matters after a spin in phase 7 has left Rot away from identity.
                    Rot = Quaternion.Lerp(Rot, Quaternion.identity, Delay);
                    Boite.transform.localPosition = localPos;
                    // Stays in this phase until Delay passes 1, just over one second, then holds
                    // open.
                    Delay+= (dt * 1f ); if (Delay > 1.0f) { Phase = 5; };
                    break;
                }
            case 3: //back to def pos
                {
                    Boite.transform.localPosition = Vector3.Lerp(Boite.transform.localPosition, Vector3.zero, dt * 3);
                    Pos = Vector3.Lerp(Pos, PosNormal + new Vector3(0, -5, 0), dt * 3);

                    // After 0.8 s of closing and sinking by 5 units, the box flies off with a
                    // sound.
                    Delay+= (dt * 1f ); if (Delay > 0.8f) { Phase = 4; Delay = 0; GameController.PlayExtra3D(Pos, GameController.GCO.SOUND_fouit,0.5f ,1f); };
                    break;
                }
            case 4:
                {
                    Delay += (dt * 1f * 0.5f); if (Delay >= 1.0f) Delay = 1.0f;
                    // Moves toward a fixed world point, not one based on the camera, while tilting
                    // to 120 degrees around z.
                    Pos = Vector3.Lerp(Pos, new Vector3(20, 30, 0), Delay);
                    Rot = Quaternion.Lerp(Rot, Quaternion.Euler(0, 0, 120), Delay);
                    Boite.transform.localPosition = Vector3.Lerp(Boite.transform.localPosition, Vector3.zero, dt * 3);

                    Vector3 deltaPos = Pos - new Vector3(20, 30, 0);
                    if (deltaPos.magnitude < 0.25f)
                    {
                        Phase = 0;
                        // Once disabled, the box gets no updates until it is activated again. Init
                        // must run before reuse to reset Pos, Rot and the sliding part.
                        gameObject.SetActive(false);
                    }
                    break;
                }
            case 5:
                {
                    Pos = Vector3.Lerp(Pos, PosNormal - new Vector3(0, 0, 5.95f), dt * 4);
                    break;
                }
            case 6:
                {
                    Pos = Vector3.Lerp(Pos, PosNormal + new Vector3(0, -5, 0), dt * SpeedRotation);
                    Boite.transform.localPosition = Vector3.Lerp(Boite.transform.localPosition, Vector3.zero, dt * SpeedRotation);
                    // Turns at 90 degrees per second times SpeedRotation. The speed climbs 2 per
                    // second from 1 to a cap of 4, reached after 1.5 s, which gives 360 degrees
                    // per second.
                    Rot *= Quaternion.Euler(0f, 0f, 90f * dt * SpeedRotation);
                    SpeedRotation += dt * 2;
                    if (SpeedRotation > 4) SpeedRotation = 4;
                    break;
                }
            case 7:
                {
                    Pos = Vector3.Lerp(Pos, PosNormal + new Vector3(0, -5, 0), dt * SpeedRotation);
                    Boite.transform.localPosition = Vector3.Lerp(Boite.transform.localPosition, Vector3.zero, dt * SpeedRotation);
                    Rot *= Quaternion.Euler(0f, 0f, 90f * dt * SpeedRotation);
                    SpeedRotation -= dt * 4;
                    // Falling 4 per second, the speed drops from 4 to below 1 in about 0.75 s, and
                    // then the box reopens through phase 2.
                    if (SpeedRotation < 1)
                    {
                        Delay = 0;
                        Phase = 2;
                    }
                        break;
                }
        }

        // Applied in every phase, including 0, so the transform keeps the Init values while idle.
        transform.position = Pos;
        transform.rotation = Rot;

    }


}
