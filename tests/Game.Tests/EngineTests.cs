/*
 * Runs the engine's frame loop by hand with Frames.Step, calling Frames.Reset at the start of each
 * test so game time starts again from zero. The tests cover TimeTask's timing,
 * ParticleAddToTargets swapping in copies, and the startup scene change.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The engine stand-in's frame loop running the project's own scripts.
[Collection("Engine")]
public class EngineTests
{
    /// <summary>
    /// An empty component, there only to run coroutines.
    /// </summary>
    class Host : MonoBehaviour { }

    // Frames of a quarter second: exact in binary, so waits end on the frame they name.
    static void Run(float seconds)
    {
        // Run(6f) steps 24 frames, taking game time to 6.0.
        for (float t = 0f; t < seconds; t += 0.25f) Frames.Step(0.25f);
    }

    [Fact]
    public void TimeTaskWaitsItsDelayThenTicksEachIntervalUntilTheCallbackSaysStop()
    {
        Frames.Reset();
        Host host = new GameObject("host").AddComponent<Host>();
        List<float> ticks = new List<float>();
        // The first tick comes at delay plus interval (0.5 + 1 = 1.5). The callback returns false
        // on its third call, when the count has reached 3, so no ticks follow 3.5.
        host.StartCoroutine(TimeTask.Create(0.5f, 1f, () => { ticks.Add(Time.time); return ticks.Count < 3; }));
        Run(6f);
        Assert.Equal(new[] { 1.5f, 2.5f, 3.5f }, ticks);
    }

    [Fact]
    public void ParticleAddToTargetsReplacesEachTargetWithACopyInItsPlaceOnStart()
    {
        Frames.Reset();
        GameObject fx = new GameObject("Fx");
        GameObject old = new GameObject("old");
        old.transform.SetParent(fx.transform);
        old.transform.localPosition = new Vector3(1f, 2f, 3f);
        old.transform.localScale = new Vector3(2f, 2f, 2f);
        GameObject template = new GameObject("spark");
        new GameObject("glow").transform.SetParent(template.transform);
        ParticleAddToTargets p = new GameObject("host").AddComponent<ParticleAddToTargets>();
        p.preReplaceParticle = template;
        p.targetParticles = new[] { old };

        // One frame runs Start, where the swap happens.
        Frames.Step(0.1f);

        // Unity's overloaded == reports a destroyed object as null, which Assert.Null would not
        // see.
        Assert.True(old == null);
        Assert.Equal(1, fx.transform.childCount);
        Transform copy = fx.transform.GetChild(0);
        // Instantiate adds the "(Clone)" suffix to the copy's name.
        Assert.Equal("spark(Clone)", copy.name);
        Assert.Equal(new Vector3(1f, 2f, 3f), copy.localPosition);
        Assert.Equal(new Vector3(2f, 2f, 2f), copy.localScale);
        Assert.NotNull(copy.Find("glow"));
        // Fx sits at the origin with unit scale, so the world position equals the local one.
        Assert.Equal(new Vector3(1f, 2f, 3f), copy.position);
    }

    [Fact]
    public void SystemStartupWakesOnLoadStartsOnTheFirstFrameAndWaitsForTheLoadSceneBeforeFinishingTheChange()
    {
        Frames.Reset();
        // Loading the scene runs Awake at once, but the SDK is only set up in Start, on the first
        // frame.
        Scenes.Load("SystemStartup");
        GamePlatform platform = GamePlatform.GetInstance();
        Assert.True(platform);
        Assert.False(platform.IsInitSDK());

        // 0.0625 is 1/16, which is exact in binary.
        Frames.Step(0.0625f);
        Assert.True(platform.IsInitSDK());
        Assert.True(HTSceneManager.GetInstance().IsLoadingScene());
        Assert.Equal("SystemStartup", Scenes.Current);

        // The scene comes in on the next frame; the coroutine polls every 0.1 s, so it is still waiting.
        Frames.Step(0.0625f);
        Assert.Equal("LoadScene", Scenes.Current);
        // The platform object is still alive after the scene change.
        Assert.True(platform);
        Assert.True(HTSceneManager.GetInstance().IsLoadingScene());

        // This third frame reaches the coroutine's next poll, so the change finishes.
        Frames.Step(0.0625f);
        Assert.False(HTSceneManager.GetInstance().IsLoadingScene());
        Assert.Equal("LoadScene", HTSceneManager.GetInstance().GetCurrentScene().GetName());
    }
}
