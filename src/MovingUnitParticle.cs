using UnityEngine;


public class MovingUnitParticle : MonoBehaviour {

    ParticleSystem MyParticle = null;

    ParticleSystem.EmissionModule Emitter;

    float InitCount = 0.0f;

    /// <summary>
    /// Must run before Emission is set, since it reads the base rate.
    /// </summary>
    public void  Initialize()
    {
        MyParticle = GetComponent<ParticleSystem>();
        Emitter = MyParticle.emission;
        InitCount = Emitter.rateOverTime.constant;
    }

    public float Emission
    {
        // The rate scales from the rate seen at Initialize. For example, a base of 20 with value
        // 0.5 gives 10.
        set { Emitter.rateOverTimeMultiplier = InitCount * value; }
    }
}
