/*
 * Builds timed, repeating callbacks as coroutines. Create returns an enumerator that waits an
 * optional delay. It then repeatedly waits one interval and invokes the callback until the
 * callback returns false. The caller must run the enumerator, for example with StartCoroutine.
 */
using System;
using System.Collections;

/// <summary>
/// 任务基类
/// </summary>
public abstract class BaseTimeTask {

    private float mDealy;
    private float mInterval;
    private bool wait;

	/// <summary>
	/// 回调函数
	/// </summary>
	/// <returns>if return is false, this task will stop</returns>
    protected abstract bool CallBack();

    protected static T Create<T>(float delay,float interval)
        where T : BaseTimeTask, new() {

        T result = new T();
        // A delay of zero or less skips the first wait, so the first callback comes after one
        // interval.
        if (delay > 0) {
            result.wait = true;
            result.mDealy = delay;
        }
        result.mInterval = interval;
        return result;
    }

    /// <summary>
    /// 帧循环启动任务
    /// </summary>
    public IEnumerator OnTick() {
        // With delay 1 and interval 2, the first callback fires at 3 seconds and then every 2
        // seconds after that.
        if (wait) {
            wait = false;
            yield return new UnityEngine.WaitForSeconds(mDealy);
        }
        while (true) {
            yield return new UnityEngine.WaitForSeconds(mInterval);
            if (false == CallBack()) {
                break;
            }
        }
    }

}

/// <summary>
/// 创建任务类
/// </summary>
public class TimeTask : BaseTimeTask {

    private event Func<bool> onCallback;

    /// <summary>
    /// 创建函数
    /// </summary>
    /// <param name="delay">延迟时间</param>
    /// <param name="interval">间隔时间</param>
    /// <param name="callback">回调函数</param>
    public static IEnumerator Create(float delay, float interval, Func<bool> callback) {
        TimeTask ins = Create<TimeTask>(delay,interval);
        ins.onCallback += callback;
        return ins.OnTick();
    }

    protected override bool CallBack() {
        // With no subscribed callback this returns false, which ends the loop.
        return null != onCallback && onCallback();
    }
}

/// <summary>
/// 创建任务类
/// </summary>
public class TimeTask<T> : BaseTimeTask {

    private event Func<T,bool> onCallback;
    private T arg;

    /// <summary>
    /// 创建函数
    /// </summary>
    /// <param name="delay">延迟时间</param>
    /// <param name="interval">间隔时间</param>
    /// <param name="callback">回调函数</param>
    public static IEnumerator Create(float delay, float interval, Func<T,bool> callback,T argT) {
        TimeTask<T> ins = Create<TimeTask<T>>(delay,interval);
        ins.onCallback += callback;
        ins.arg = argT;
        return ins.OnTick();
    }

    protected override bool CallBack() {
        // The stored argument goes to every call, and a missing callback stops the task.
        return null != onCallback ? onCallback(arg) : false;
    }

}
