/*
 * Two tests, each starting from Engine.reset(). One runs a CocosAction sequence (move, delay,
 * callback, scale) frame by frame and checks the end position and scale, a single callback and no
 * running actions. The other puts a camera with a Raycaster over a 2 x 2 collider and presses at
 * the screen centre. A press then release there counts one tap. A press that then moves 100 pixels
 * counts one drag start and no further tap.
 */
using UnityEngine;
using Xunit;

public class ActionTests
{
    [Fact]
    public void sequence_runs_through_CocosAction_to_its_end_and_calls_back_once()
    {
        Engine.reset();
        GameObject go = new GameObject("mover");
        int calls = 0;
        CocosAction.RunAction(go, CCSequence.Create(
            CCMoveTo.Create(go, 1f, new Vector3(3, 0, 0), CCCoordinate.World),
            CCDelayTime.Create(0.5f),
            CCCallFunc.Create(() => { calls++; }),
            CCScaleTo.Create(go, 0.2f, 2f)));

        // The steps add up to 1 + 0.5 + 0 + 0.2 = 1.7 seconds, so the frames run here must cover
        // at least that much game time for the checks below to hold.
        for (int i = 0; i < 120; ++i) Engine.runFrame();

        Assert.Equal(new Vector3(3, 0, 0), go.transform.position);
        Assert.Equal(new Vector3(2, 2, 2), go.transform.localScale);
        Assert.Equal(1, calls);
        Assert.Equal(0, CocosAction.NumberOfRunningActions(go));
        Assert.Empty(Engine.scriptExceptions);
    }

    [Fact]
    public void raycaster_fires_tap_on_release_only_when_no_drag_started()
    {
        Engine.reset();
        Input.reset();
        GameObject camGo = new GameObject("Main Camera");
        camGo.tag = "MainCamera";
        camGo.transform.position = new Vector3(0, 0, -10);
        camGo.AddComponent<Camera>();
        camGo.AddComponent<Raycaster>();

        GameObject button = new GameObject("button");
        button.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
        UIEventListener listener = button.AddComponent<UIEventListener>();
        int taps = 0, drags = 0;
        listener.OnTapDelegateList += go => taps++;
        listener.OnDragStartDelegateList += (go, delta) => drags++;
        Vector2 center = new Vector2(Screen.width / 2, Screen.height / 2);

        Input.press(center);
        Engine.runFrame();
        // Holding the press over two frames gives no tap yet, because a tap is counted only on
        // release.
        Engine.runFrame();
        Assert.Equal(0, taps);
        Input.release();
        Engine.runFrame();
        Engine.runFrame();
        Assert.Equal(1, taps);

        Input.press(center);
        Engine.runFrame();
        // The second press moves 100 pixels between frames, which starts a drag; the release that
        // follows then adds no tap, so taps stays at 1 and drags becomes 1.
        Input.press(center + new Vector2(100, 0));
        Engine.runFrame();
        Input.release();
        Engine.runFrame();
        Engine.runFrame();
        Assert.Equal(1, taps);
        Assert.Equal(1, drags);
        Assert.Empty(Engine.scriptExceptions);
    }
}
