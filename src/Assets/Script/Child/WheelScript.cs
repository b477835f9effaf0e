/*
 * Spins the object about the back axis at 10 degrees per second using the averaged frame time, and
 * turns its child point light off in Awake.
 */
using UnityEngine;

public class WheelScript : MonoBehaviour
{
    GameObject TheLight;
    bool LightOn;

    void Awake()
    {
        TheLight = GameController.GetChild(gameObject, "PointLight");
        TheLight.light.enabled = LightOn = false;
    }

    // Update is called once per frame
    void Update()
    {
        float dt = GameController.DeltaTimeFloatAverage;

        if (LightOn == true)
        {
            LightOn = false;
            TheLight.light.enabled = LightOn = false;
        }


        transform.Rotate(Vector3.back, dt * 10.0f);
    }
}
