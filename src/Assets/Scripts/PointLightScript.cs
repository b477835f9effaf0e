using UnityEngine;

public class PointLightScript : MonoBehaviour
{
    float Speed;

    // Update is called once per frame
    void Update()
    {
        // With Speed 0 the intensity stays wherever the caller puts it. A fading flash deactivates
        // itself when it reaches 0.
        if (Speed > 0)
        {
            Light l = gameObject.light;
            l.intensity -= Speed * GameController.DeltaTimeFloat;
            if (l.intensity <= 0)
            {
                l.intensity = 0;
                gameObject.SetActive(false);
            }
        }
    }

    // speed > 0 : flash fading out (intensity lost per second), speed == 0 : driven by the caller until Stop()
    public void Init(Color col, float range, float intensity, float speed)
    {
        Light l = gameObject.light;
        l.color = col;
        l.range = range;
        l.intensity = intensity;
        Speed = speed;
    }

    public void Stop()
    {
        gameObject.SetActive(false);
    }

}
