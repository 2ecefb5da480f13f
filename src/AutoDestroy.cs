/*
 * Counts down the lifetime set by SetLifeTime each frame and destroys its GameObject at once when
 * it drops below zero.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour 
{
    public void SetLifeTime(float lifeTime)
    {
        life_ = lifeTime;
    }

    private void Update()
    {
        life_ -= Time.deltaTime;
        if (life_ < 0)
        {
            DestroyImmediate();
        }
    }

    public void DestroyImmediate()
    {
        DestroyImmediate(gameObject);
    }

    private float life_ = 0.0f;
}
