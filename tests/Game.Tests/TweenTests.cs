/*
 * Drives three tweened components frame by frame through Frames.Step and checks their values
 * partway through and at the end. Each test calls Frames.Reset first and builds its own
 * GameObjects, so no test relies on another's clock or objects. Run advances a span in fixed Frame
 * steps, which is what lets the asserts sample mid-tween values.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The project's tweens (HOTween stand-in) running on the engine's frame loop.
[Collection("Engine")]
public class TweenTests
{
    const float Frame = 0.05f;

    static void Run(float seconds)
    {
        // The 0.001 margin keeps float drift in t from adding an extra step, so Run(0.5f) takes
        // exactly 10 frames and Run(1.15f) exactly 23.
        for (float t = 0f; t < seconds - 0.001f; t += Frame) Frames.Step(Frame);
    }

    [Fact]
    public void OceanCameraClosesUpOverFramesThenReturnsAndFollowsAgainWhenTheTweenCompletes()
    {
        Frames.Reset();
        GameObject ui = new GameObject("UICamera");
        ui.AddComponent<Camera>();
        ui.AddComponent<UICamera>();
        GameObject ship = new GameObject("ship");
        OceanCameraMove rig = new GameObject("rig").AddComponent<OceanCameraMove>();
        rig.MoveCamera = new GameObject("cam").AddComponent<Camera>();
        rig.MoveCamera.transform.SetParent(rig.transform);
        rig.MoveCamera.transform.localPosition = new Vector3(0f, 0f, -350f);
        rig.target = ship.transform;
        Frames.Step(Frame);

        // The close-up runs for 1 s, moving the camera's local z from -350 to -150, so after 0.5 s
        // it must sit strictly between the two.
        rig.CloseUp(rig.transform.position, Vector3.zero, 1f, 0);
        Run(0.5f);
        float z = rig.MoveCamera.transform.localPosition.z;
        Assert.InRange(z, -340f, -160f);
        Run(0.5f);
        Assert.Equal(-150f, rig.MoveCamera.transform.localPosition.z, 3);
        ship.transform.position = new Vector3(10f, 0f, 20f);
        Run(0.2f);
        // The ship moved, but the rig stayed at the origin, which shows that following is off
        // during a close-up.
        Assert.Equal(Vector3.zero, rig.transform.position);

        rig.CloseUpEnd(0.5f, 0);
        Run(0.25f);
        // Halfway through the 0.5 s return, x is between the origin and the ship's 10.
        Assert.InRange(rig.transform.position.x, 1f, 9.9f);
        Run(0.25f);
        Assert.Equal(-350f, rig.MoveCamera.transform.localPosition.z, 3);
        Assert.Equal(new Vector3(10f, 0f, 20f), rig.transform.position);
        // The completion callback turned following back on.
        ship.transform.position = new Vector3(-5f, 0f, 3f);
        Frames.Step(Frame);
        Assert.Equal(new Vector3(-5f, 0f, 3f), rig.transform.position);
    }

    [Fact]
    public void OpenAnimGrowsItsPanelOverFramesThenCallsBack()
    {
        Frames.Reset();
        GameObject panel = new GameObject("Panel");
        bool finished = false;
        panel.AddComponent<NormalOpenAnim>().PlayAnim(() => finished = true);
        List<float> scales = new List<float>();
        // The cap of 20 frames ends the loop even if the callback never fires, and
        // Assert.True(finished) then fails.
        for (int i = 0; i < 20 && !finished; i++)
        {
            Frames.Step(Frame);
            scales.Add(panel.transform.localScale.x);
        }

        Assert.True(finished);
        // 0.3 s of tweens: from 0.01 up through the middle of the range, never in one jump.
        Assert.InRange(scales.Count, 6, 8);
        Assert.Contains(scales, s => s > 0.3f && s < 0.7f);
        Assert.Contains(scales, s => s > 0.98f && s < 0.999f);
        Assert.Equal(1f, panel.transform.localScale.x, 3);
    }

    [Fact]
    public void GuideClickAnimLoopsPressAndReleaseUntilDestroyed()
    {
        Frames.Reset();
        GameObject hand = new GameObject("Hand");
        GuideClickAnim anim = hand.AddComponent<GuideClickAnim>();
        anim.TargetPos = new Vector3(0f, 100f, 0f);
        anim.ChangePos = new Vector3(0f, 80f, 0f);
        anim.PlayTime = 0.5f;
        anim.normal = new GameObject("normal").AddComponent<UISprite>();
        anim.click = new GameObject("click").AddComponent<UISprite>();

        // One loop of 1.5 s: up to the target by 0.5 s, pressed at 1 s, released at 1.5 s.
        Run(1.15f);
        Assert.True(anim.click.gameObject.activeSelf);
        Assert.False(anim.normal.gameObject.activeSelf);
        Assert.Equal(80f, hand.transform.localPosition.y, 2);
        Run(0.5f);
        Assert.True(anim.normal.gameObject.activeSelf);
        Assert.False(anim.click.gameObject.activeSelf);
        // The second loop starts again from where the first began.
        Assert.InRange(hand.transform.localPosition.y, -20f, 20f);

        Object.Destroy(hand);
        // With the hand destroyed, the sprites stay as they were, so the loop stopped with its
        // object.
        Run(1.5f);
        Assert.True(anim.normal.gameObject.activeSelf);
        Assert.False(anim.click.gameObject.activeSelf);
    }
}
