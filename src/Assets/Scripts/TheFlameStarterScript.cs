using UnityEngine;

// Flame of the striker match (child "TheFame" of AllumetteStarterPrefab): flickers its scale while lit
public class TheFlameStarterScript : MonoBehaviour {

	Vector3 BaseScale;
	float Delay;

	void Awake()
	{
		BaseScale=transform.localScale;
	}

	void Update()
	{
		Delay+=GameController.DeltaTimeFloat;
		// Grows from zero to full size over 0.25 s after Init, so a Delay of 0.1 gives 0.4.
		float grow=Mathf.Min(Delay*4,1);
		transform.localScale=BaseScale*grow*Random.Range(0.85f,1.15f);
	}

	public void Init(int type)
	{
		Delay=0;
		transform.localScale=Vector3.zero;
	}
}
