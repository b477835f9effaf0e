/*
 * Firework burst effect. Init positions and restarts the child Explosion particle system and fires
 * one sound, light and camera-shake burst at the centre. While particles live, Update fires
 * further bursts at random points within 3 units.
 */
using UnityEngine;

public class MyFireWorkFuseeScript : MonoBehaviour
{
    ParticleSystem p;
    void Awake()
    {
        p = GameController.GetChild(gameObject, "Explosion").GetComponent<ParticleSystem>();
    }

    float Delay;
    float Delayexplosion;

    void Explosion(Vector3 offset)
    {
        Vector3 pos = transform.position + offset;
        GameController.PlayExtra3D(pos, GameController.GCO.SOUND_firework_explo, 1,1);
        GameScript.AutoCameraChoc = 1;
        GameScript.InsertPointLight(pos, new Color(0.3f, 1.0f, 0.3f, 1.0f), 100.0f, 2.0f, 1.0f);

    }

    public void Init(Vector3 pos, Quaternion q)
    {
        transform.position = pos;
        transform.rotation = q;
        p.time = 0;
        p.Play();
        Delay = 0;

        Explosion(Vector3.zero);
        // The first follow-up burst comes 0.2 s after Init; later ones come every 0.15 to 0.3 s.
        Delayexplosion = 0.2f;
    }

    // Update is called once per frame
    void Update()
    {
        // IsAlive(true) includes child systems. Delay only accumulates once all particles are
        // gone, so the object deactivates four seconds after the last one.
        if (p.IsAlive(true) == false)
        {
            Delay += GameController.DeltaTimeFloat;
            if (Delay > 4)
            {
                gameObject.SetActive(false);
            }
        }
        else
        {
            Delayexplosion-= GameController.DeltaTimeFloat;
            if(Delayexplosion <= 0)
            {
                Explosion(Random.insideUnitSphere * 3);
                Delayexplosion = Random.Range(0.15f, 0.3f);
            }
        }

    }


}
