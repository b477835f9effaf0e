/*
 * Pins the object's world rotation to its parent's rotation captured in Awake.
 */
using UnityEngine;

public class CabinScript : MonoBehaviour 
{
    Quaternion originalrot;
    void Awake()
    {
        originalrot = transform.parent.transform.rotation;
    }
    void Update()
    {
        transform.rotation = originalrot;
    }
}
