using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Countdown shown on cdLabel, refreshed once a second from the caller's remaining time until
/// it reaches 0.
/// </summary>
public class UICDController : MonoBehaviour
{
    public UILabel cdLabel;

    /// <summary>
    /// total caps the remaining time; onTick, if given, gets the remaining seconds on each
    /// refresh. A new call replaces the running countdown.
    /// </summary>
    public void StartCD(int total, Func<int> remaining, Action<int> onTick = null)
    {
        StopAllCoroutines();
        StartCoroutine(CountDown(total, remaining, onTick));
    }

    private IEnumerator CountDown(int total, Func<int> remaining, Action<int> onTick)
    {
        while (true)
        {
            int left = Mathf.Clamp(remaining(), 0, total);
            cdLabel.text = Timer.GetFormatTime(left);
            if (onTick != null)
            {
                onTick(left);
            }
            if (left == 0)
            {
                yield break;
            }
            yield return new WaitForSeconds(1f);
        }
    }
}
