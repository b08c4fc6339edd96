/*
 * ShowEffect activates the object and sets particle emission to 20 per second; emission drops to
 * zero after two seconds and the object is destroyed after four.
 */
using UnityEngine;

public class UnitFinishEffect : MonoBehaviour
{
    ParticleSystem MyEffect;
    ParticleSystem.EmissionModule Emitter;

    public void ShowEffect()
    {
        gameObject.SetActive(true);

        MyEffect = GetComponent<ParticleSystem>();
        Emitter = MyEffect.emission;
        Emitter.rateOverTime = 20;

        Destroy(gameObject, 4f);
        Invoke("StopEmission", 2);
    }

    void StopEmission()
    {
        Emitter.rateOverTime = 0;
    }

    void Update()
    {

    }
}
