using UnityEngine;

/// <summary>
/// Progress ring drawn on part of a circle: the sprite's fill runs from minValue (empty) to
/// maxValue (full).
/// </summary>
public class UIIncompleteCircleSlide : MonoBehaviour
{
    public float minValue = 0f;
    public float maxValue = 1f;

    /// <summary>
    /// Fills the ring by cur out of total. For example, 1 of 4 on a 0..0.8 ring gives 0.2.
    /// </summary>
    public void Set(int cur, int total)
    {
        GetComponent<UISprite>().fillAmount = minValue + (maxValue - minValue) * cur / total;
    }
}
