using System.Collections;
using UnityEngine;

/// <summary>
/// A coroutine that can be started, paused, resumed and stopped from outside, run on a host
/// MonoBehaviour. Finished tells whether it was stopped (true) or ran to its end (false).
/// </summary>
public class Task
{
    public delegate void FinishedHandler(bool manual);

    public event FinishedHandler Finished;

    private MonoBehaviour mono_;
    private IEnumerator coroutine_;
    private bool paused_;
    private bool stopped_;

    public bool running { get; private set; }

    public Task(MonoBehaviour mono, IEnumerator coroutine)
    {
        mono_ = mono;
        coroutine_ = coroutine;
    }

    public void Start()
    {
        running = true;
        mono_.StartCoroutine(CallWrapper());
    }

    public void Stop()
    {
        stopped_ = true;
        running = false;
    }

    public void Pause()
    {
        paused_ = true;
    }

    public void Unpause()
    {
        paused_ = false;
    }

    private IEnumerator CallWrapper()
    {
        yield return null;
        while (running)
        {
            if (paused_)
            {
                yield return null;
            }
            else if (coroutine_ != null && coroutine_.MoveNext())
            {
                yield return coroutine_.Current;
            }
            else
            {
                running = false;
            }
        }
        if (Finished != null)
        {
            Finished(stopped_);
        }
    }
}
