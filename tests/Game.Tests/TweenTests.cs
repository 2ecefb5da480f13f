using UnityEngine;
using Xunit;

// The project's tweens (HOTween stand-in) running on the engine's frame loop.
[Collection("Engine")]
public class TweenTests
{
    const float Frame = 0.05f;

    static void Run(float seconds)
    {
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

        rig.CloseUp(rig.transform.position, Vector3.zero, 1f, 0);
        Run(0.5f);
        float z = rig.MoveCamera.transform.localPosition.z;
        Assert.InRange(z, -340f, -160f);
        Run(0.5f);
        Assert.Equal(-150f, rig.MoveCamera.transform.localPosition.z, 3);
        ship.transform.position = new Vector3(10f, 0f, 20f);
        Run(0.2f);
        Assert.Equal(Vector3.zero, rig.transform.position);

        rig.CloseUpEnd(0.5f, 0);
        Run(0.25f);
        Assert.InRange(rig.transform.position.x, 1f, 9.9f);
        Run(0.25f);
        Assert.Equal(-350f, rig.MoveCamera.transform.localPosition.z, 3);
        Assert.Equal(new Vector3(10f, 0f, 20f), rig.transform.position);
        // The completion callback turned following back on.
        ship.transform.position = new Vector3(-5f, 0f, 3f);
        Frames.Step(Frame);
        Assert.Equal(new Vector3(-5f, 0f, 3f), rig.transform.position);
    }
}
