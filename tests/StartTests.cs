/*
 * Tests the coroutine runs built by SparkCoroutineManager and the StartInactive component. The
 * assembly attribute below turns off test parallelization for the whole assembly, since every
 * engine test shares the same engine state. WaitFor logs before and after yielding a
 * SparkCoroutine step, so the log shows whether a run waited on that step and how it ended.
 */
using System.Collections;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    [Collection("Engine")]
    public class StartTests
    {
        public StartTests() { Engine.Reset(); }

        class Host : MonoBehaviour { }

        static IEnumerator WaitFor(SparkCoroutine step, System.Collections.Generic.List<string> log)
        {
            log.Add("before");
            // Yielding the step makes the run wait until the step is marked finished or cancelled.
            yield return step;
            log.Add("after");
        }

        [Fact]
        public void SparkCoroutineManager_WaitsForTheStepThenRaisesFinished()
        {
            var log = new System.Collections.Generic.List<string>();
            var step = new SparkCoroutine();
            // Create wraps the enumerator in a run. The run's own enumerator is what gets started
            // on a host, and it raises Finished or Cancelled when it ends.
            var run = SparkCoroutineManager.Create(WaitFor(step, log));
            run.Finished += () => log.Add("finished");
            new GameObject("host").AddComponent<Host>().StartCoroutine(run.enumerator);

            Engine.Run(3);
            // After three frames with the step unfinished, only "before" has been logged.
            Assert.Equal(new[] { "before" }, log);
            step.finished = true;
            Engine.Run(2);
            // Once the step is marked finished, two frames are enough to log "after" and then
            // raise Finished.
            Assert.Equal(new[] { "before", "after", "finished" }, log);
        }

        [Fact]
        public void SparkCoroutineManager_CancelledStepEndsTheRunWithCancelled()
        {
            var log = new System.Collections.Generic.List<string>();
            var step = new SparkCoroutine();
            var run = SparkCoroutineManager.Create(WaitFor(step, log));
            run.Cancelled += () => log.Add("cancelled");
            new GameObject("host").AddComponent<Host>().StartCoroutine(run.enumerator);

            Engine.Run(2);
            step.cancel = true;
            Engine.Run(2);
            // Cancelling the step ends the run without resuming WaitFor, so "after" is never
            // logged and only Cancelled is raised.
            Assert.Equal(new[] { "before", "cancelled" }, log);
        }

        [Fact]
        public void StartInactive_HidesItsObjectAtTheEndOfTheFirstFrame()
        {
            var go = new GameObject("panel");
            go.AddComponent<StartInactive>();
            Assert.True(go.activeSelf);
            Engine.Frame(1f / 60f);
            // One frame is enough for StartInactive to deactivate its object.
            Assert.False(go.activeSelf);
        }
    }
}
