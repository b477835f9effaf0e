/*
 * Watches a firework particle system frame by frame. When the particle count rises it plays one of
 * three start sounds picked by TypeStartSound. When a particle is under 0.1 s from its end, it
 * kills the particle and plays an explosion with a point light in ColorLight and a camera shake.
 * Sounds and lights are skipped while PauseScript.PauseStatus is not 0. Init must follow Awake,
 * since Awake builds the particle buffer.
 */
using UnityEngine;

public class MyFireWorkScript : MonoBehaviour
{
    void Awake()
    {
        p = gameObject.GetComponent<ParticleSystem>();
        // Buffers are sized to maxParticles at wake, so GetParticles never returns more than they
        // hold.
        m_Particles = new ParticleSystem.Particle[p.maxParticles];
        StartTime = new float[p.maxParticles];
    }

    float AutoDisable = -1;
    float TheRangeLight = 100;
    float TheCamChoc = 0.5f;
    /// <summary>
    /// A non-positive autodis keeps the object active for good; otherwise it counts down once no
    /// particles are tracked as alive.
    /// </summary>
    public void Init(Vector3 pos,Quaternion q,float autodis,float rlight=100,float camchoc = 0.5f)
    {
        transform.position = pos;
        transform.rotation = q;
        p.time = 0;
        p.Play();
        NbAlive = 0;
        NbTracked = 0;
        NbStillAlive = 1000;
        AutoDisable = autodis;
        TheRangeLight = rlight;
        TheCamChoc = camchoc;
    }


    /// <summary>
    /// Adds st to StartTime only if it is not already there, growing NbTracked by one.
    /// </summary>
    void AddTracking(float st)
    {
        for(int n=0;n<NbTracked;n++)
        {
            if(StartTime[n] == st)
            {
                return;
            }
        }

        StartTime[NbTracked++] = st;
    }

    public float SpeedLight = 1.0f;

    // Update is called once per frame
    void Update()
    {
        int nbParticles = p.GetParticles(m_Particles);

        // Any rise in the count, such as a new launch, plays one start sound and sets NbAlive to
        // the new count.
        if(nbParticles > NbAlive)
        {
            NbAlive = nbParticles;

            if (PauseScript.PauseStatus == 0)
            {
                if (TypeStartSound == 0)
                {
                    GameController.PlayExtra3D(transform.position, GameController.GCO.SOUND_firework_start, 0.2f, Random.Range(0.8f, 1.0f));
                }

                if (TypeStartSound == 1)
                {
                    GameController.PlayExtra3D(transform.position, GameController.GCO.SOUND_firework_start2, 0.2f, Random.Range(0.8f, 1.0f));
                }

                if (TypeStartSound == 2)
                {
                    GameController.PlayExtra3D(transform.position, GameController.GCO.SOUND_firework_start3, 0.3f, Random.Range(0.8f, 1.0f));
                }
            }
        }

        // NbAlive steps down by one per frame rather than jumping to the count; with NbAlive 10
        // and 6 particles left it reaches 6 after four frames, while NbStillAlive records the
        // current count.
        if ( nbParticles < NbAlive)
        {
            NbStillAlive = nbParticles;
            NbAlive--;
        }

        bool todelete = false;
        for (int n = 0; n < nbParticles;n++)
        {
            // The remaining lifetime is forced to 0 so that the particle dies when the array is
            // written back and cannot explode twice.
            if (m_Particles[n].lifetime < 0.1f)
            {
                m_Particles[n].lifetime = 0;
                todelete = true;
                if (PauseScript.PauseStatus == 0)
                {
                    GameController.PlayExtra3D(m_Particles[n].position, GameController.GCO.SOUND_firework_explo, 0.7f, Random.Range(0.8f, 1.0f));
                    GameScript.InsertPointLight(m_Particles[n].position, ColorLight, TheRangeLight, 1.0f, SpeedLight);
                    GameScript.AutoCameraChoc = TheCamChoc;
                }
            }
        }

        if(todelete)
        {
            p.SetParticles(m_Particles, nbParticles);
        }

        // AutoDisable is counted down only while NbAlive is 0, and the object deactivates once it
        // drops below 0.
        if((NbAlive == 0) && (AutoDisable > 0))
        {
            AutoDisable -= GameController.DeltaTimeFloat;
            if(AutoDisable < 0)
            {
                gameObject.SetActive(false);

            }
        }
    }
    public int TypeStartSound = 0;

    ParticleSystem p;
    ParticleSystem.Particle[] m_Particles;
    float[] StartTime;
    int NbAlive;

    bool[] Exploded;
    int NbTracked;
    public Color ColorLight;
    public int NbStillAlive = 0;
}
