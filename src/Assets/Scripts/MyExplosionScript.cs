/*
 * One-shot explosion effect. Init places and restarts the particle system, plays the explosion
 * sound, adds an orange point light and sets GameScript.AutoCameraChoc. Update deactivates the
 * object four seconds of game time later.
 */
using UnityEngine;

public class MyExplosionScript : MonoBehaviour
{
    ParticleSystem p;
    void Awake()
    {
        p = gameObject.GetComponent<ParticleSystem>();
    }

    // Update is called once per frame
    void Update()
    {
        Delay += GameController.DeltaTimeFloat;
        if (Delay > 4)
        {
            gameObject.SetActive(false);
        }
    
    }

    float Delay;


    public void Init(Vector3 pos, Quaternion q)
    {
        transform.position = pos;
        // Delay is reset here, so a pooled object can be reused by calling Init again.
        p.time = 0;
        p.Play();
        Delay = 0;

        GameController.PlayExtra3D(pos, GameController.GCO.SOUND_explo, 1, Random.Range(0.9f,1.0f));
        GameScript.InsertPointLight(pos,new Color(1.0f,0.5f,0.0f,1.0f),50.0f,2.0f,1.0f);
        GameScript.AutoCameraChoc = 1;
    }

}
