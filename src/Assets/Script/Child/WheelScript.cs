using UnityEngine;

public class WheelScript : MonoBehaviour
{
    GameObject TheLight;
    bool lighte;

    void Awake()
    {
        TheLight = GameController.GetChild(gameObject, "PointLight");
        TheLight.light.enabled = lighte = false;
    }

    // Update is called once per frame
    void Update()
    {
        float dt = GameController.DeltaTimeFloatAverage;

        if (lighte == true)
        {
            lighte = false;
            TheLight.light.enabled = lighte = false;
        }


        transform.Rotate(Vector3.back, dt * 10.0f);
    }
}
