/*
 * Counts down a lifetime each frame and deactivates its GameObject below zero; disabling the
 * object resets the remaining time to zero.
 */
using UnityEngine;

public class AutoHide : MonoBehaviour
{
    public float lifeTime_ = 3.0f;

    public void SetLifeTime(float lifeTime)
    {
        life_ = lifeTime;
    }

    private void OnDisable()
    {
        life_ = 0;
    }

    private void Update()
    {
        life_ -= Time.deltaTime;
        if (life_ < 0)
        {
            gameObject.SetActive(false);
        }
    }

    private float life_ = 0.0f;
}
