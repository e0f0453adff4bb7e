/*
 * Builds a camera pivot that carries CameraControl, with a main camera as its child, then steps
 * frames with Engine and Input. It checks that a smooth moveTo and a drag no listener takes both
 * leave the pivot inside mouseBoundary, and that the control stops once the drag is released.
 */
using UnityEngine;
using Xunit;

public class SceneClassTests
{
    [Fact]
    public void camera_stays_inside_its_boundary_when_moved_and_when_dragged()
    {
        Engine.reset();
        Input.reset();
        GameObject pivot = new GameObject("CameraPivot");
        CameraControl ctrl = pivot.AddComponent<CameraControl>();
        GameObject camGo = new GameObject("Main Camera");
        camGo.tag = "MainCamera";
        camGo.transform.parent = pivot.transform;
        camGo.transform.localPosition = new Vector3(0, 0, -10);
        camGo.AddComponent<Camera>();
        camGo.AddComponent<Raycaster>();
        Assert.Same(ctrl, CameraControl.getRuntime());
        ctrl.initialize();
        // The Rect spans x from -5 to 5 and y from -1 to 1, so the target (20, 3) clamps to (5,
        // 1).
        ctrl.mouseBoundary = new Rect(-5, -1, 10, 2);

        // moveTo: smooth, ends clamped to the boundary.
        Assert.True(ctrl.moveTo(new Vector2(20, 3)) > 0f);
        Engine.runFrame();
        Assert.False(ctrl.isStop());
        for (int i = 0; i < 40; ++i) Engine.runFrame();
        Assert.True(ctrl.isStop());
        Assert.Equal(new Vector3(5, 1, 0), pivot.transform.position);

        // A drag that no listener takes pans against the finger, clamped too.
        Vector2 p = new Vector2(Screen.width / 2, Screen.height / 2);
        Input.press(p);
        Engine.runFrame();
        // Ten presses, each 150 pixels further right, pan the pivot left until it reaches the
        // boundary's left edge at x = -5, with y still at 1.
        for (int i = 0; i < 10; ++i)
        {
            p += new Vector2(150, 0);
            Input.press(p);
            Engine.runFrame();
        }
        Assert.False(ctrl.isStop());
        Assert.Equal(new Vector3(-5, 1, 0), pivot.transform.position);
        Input.release();
        // Two frames after the release the control has stopped.
        Engine.runFrame();
        Engine.runFrame();
        Assert.True(ctrl.isStop());
        Assert.Equal("OnPressEnd", ctrl.getLastEvent());
        Assert.Empty(Engine.scriptExceptions);
    }
}
