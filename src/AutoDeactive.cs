/*
 * Deactivates its GameObject once delay seconds of scaled time have passed since each enable.
 */
using UnityEngine;

public class AutoDeactive : MonoBehaviour
{
    public float delay = 1f;
    private float remainTime = 0f;
    
    void OnEnable()
    {
        remainTime = delay;
    }
    
    void Update()
    {
        remainTime -= Time.deltaTime;
        if (remainTime <= 0f)
        {
            gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Changes the delay and restarts the countdown at once, without waiting for a re-enable.
    /// </summary>
    public void Reset(float delay)
    {
        this.delay = delay;
        remainTime = delay;
    }
}
