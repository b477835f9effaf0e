/*
 * Prewarms the legacy ellipsoid particle emitter on this object on wake by advancing its
 * simulation twice by half a second.
 */
using UnityEngine;

public class LevelFlameScript : MonoBehaviour
{
    // Use this for initialization
    void Awake()
    {
        var animator = gameObject.GetComponent<ParticleAnimator>();
        var emitter = gameObject.GetComponent("EllipsoidParticleEmitter").particleEmitter;
        emitter.Simulate(0.5f);
        emitter.Simulate(0.5f);
    }

}
