/*
 * Checks that a CoroutineUtility Trigger holds a coroutine until turnOn and lets one wait through
 * per turnOn: Waiter's coroutine waits on the same trigger twice, counting each release, and the
 * test runs two frames after each step before checking the count.
 */
using System.Collections;
using CoroutineUtility;
using UnityEngine;
using Xunit;

public class CoroutineTriggerTests
{
    class Waiter : MonoBehaviour
    {
        public Trigger trigger = new Trigger();
        public int released;

        public IEnumerator waitTwice()
        {
            yield return StartCoroutine(trigger.wait());
            released++;
            yield return StartCoroutine(trigger.wait());
            released++;
        }
    }

    [Fact]
    public void each_turnOn_releases_one_wait_over_frames()
    {
        Engine.reset();
        var waiter = new GameObject("waiter").AddComponent<Waiter>();
        waiter.StartCoroutine(waiter.waitTwice());
        Engine.runFrame();
        Engine.runFrame();
        // Two frames with no turnOn, so the first wait should still hold.
        Assert.Equal(0, waiter.released);

        waiter.trigger.turnOn();
        Engine.runFrame();
        Engine.runFrame();
        Assert.Equal(1, waiter.released);

        waiter.trigger.turnOn();
        Engine.runFrame();
        Engine.runFrame();
        Assert.Equal(2, waiter.released);
    }
}
