using UnityEngine;

/// <summary>
/// Counts the number on this object's label from one value to another over duration seconds.
/// </summary>
public class UIChangeSimulate : MonoBehaviour
{
    public float duration = 1f;

    private int from;
    private int to;
    private float time;
    private bool running;

    /// <summary>
    /// Starts over from 'from' on every call, so a call during a count restarts it.
    /// </summary>
    public void ChangeNumSimulate(int from, int to)
    {
        this.from = from;
        this.to = to;
        time = 0;
        running = true;
    }

    /// <summary>
    /// Stops the count and leaves the label as it is.
    /// </summary>
    public void CancelNumSimulate()
    {
        running = false;
    }

    void Update()
    {
        if (!running)
        {
            return;
        }
        time += Time.deltaTime;
        float rate = Mathf.Clamp01(time / duration);
        GetComponent<UILabel>().text = Mathf.RoundToInt(Mathf.Lerp(from, to, rate)).ToString();
        // The last frame writes 'to' exactly and ends the count.
        if (rate >= 1f)
        {
            running = false;
        }
    }
}
