/*
 * Deactivates its GameObject about LifeTime seconds after each enable.
 */
using UnityEngine;

public class DisableLater : MonoBehaviour
{
    float timer;
    public float LifeTime = 1f;
    void OnEnable()
    {
        // Reset here, so each re-enable restarts the countdown.
        timer = LifeTime;
    }
    void Update()
    {
        timer -= Time.deltaTime;
        if (timer < 0)
            gameObject.SetActive(false);
    }
}
