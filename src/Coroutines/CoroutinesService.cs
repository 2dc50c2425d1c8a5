/*
 * Runs coroutines on this component for callers that hold only an ICoroutinesService, and offers
 * helpers that call an action after a delay, a frame or a condition. The interface members forward
 * explicitly to MonoBehaviour's own methods; each helper pairs a public starter returning the
 * Coroutine handle with a private iterator. All of them stop when this component's object is
 * disabled or destroyed, since Unity ties coroutines to their MonoBehaviour.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Coroutines
{
    public class CoroutinesService : MonoBehaviour, ICoroutinesService
    {
        Coroutine ICoroutinesService.StartCoroutine(IEnumerator routine)
        {
            return base.StartCoroutine(routine);
        }

        void ICoroutinesService.StopCoroutine(IEnumerator routine)
        {
            base.StopCoroutine(routine);
        }

        void ICoroutinesService.StopCoroutine(Coroutine routine)
        {
            base.StopCoroutine(routine);
        }

        /// <summary>
        /// Taking the handle by ref lets the caller's field be nulled, so a repeated call does
        /// nothing.
        /// </summary>
        public void StopAndClearCoroutine(ref Coroutine routine)
        {
            if (routine == null)
            {
                return;
            }

            StopCoroutine(routine);
            routine = null;
        }

        public Coroutine StartWaitForSeconds(Action action, float timeInSeconds)
        {
            return StartCoroutine(WaitForSecondsCoroutine(action, timeInSeconds));
        }

        /// <summary>
        /// Scaled time: lowering Time.timeScale delays the action, while the realtime variant below
        /// ignores timeScale.
        /// </summary>
        private IEnumerator WaitForSecondsCoroutine(Action action, float timeInSeconds)
        {
            WaitForSeconds waitForSeconds = new WaitForSeconds(timeInSeconds);
            yield return waitForSeconds;
            
            action.Invoke();
        }
        
        public Coroutine StartWaitForSecondsRealtime(Action action, float timeInSeconds)
        {
            return StartCoroutine(WaitForSecondsRealtimeCoroutine(action, timeInSeconds));
        }

        private IEnumerator WaitForSecondsRealtimeCoroutine(Action action, float timeInSeconds)
        {
            WaitForSecondsRealtime waitForSeconds = new WaitForSecondsRealtime(timeInSeconds);
            yield return waitForSeconds;
            
            action.Invoke();
        }

        public Coroutine StartWaitForEndOfFrame(Action action)
        {
            return StartCoroutine(WaitForEndOfFrameCoroutine(action));
        }
        
        private IEnumerator WaitForEndOfFrameCoroutine(Action action)
        {
            // Resumes after the frame has rendered, later than the next-frame variant, which
            // resumes after the next Update.
            yield return new WaitForEndOfFrame();
            action.Invoke();
        }

        public Coroutine StartWaitForNextFrame(Action action)
        {
            return StartCoroutine(WaitForNextFrameCoroutine(action));
        }
        
        private IEnumerator WaitForNextFrameCoroutine(Action action)
        {
            yield return null;
            action.Invoke();
        }

        public Coroutine StartWaitForFrames(int count, Action action)
        {
            return StartCoroutine(WaitForFramesCoroutine(count, action));
        }
        
        private IEnumerator WaitForFramesCoroutine(int count, Action action)
        {
            if (count <= 0)
            {
                yield break;
            }
            
            // With count 3 the action runs in the third frame after the start.
            for (int i = 0; i < count; i++)
            {
                yield return null;
            }

            action.Invoke();
        }

        public Coroutine StartWaitForPredicate(Func<bool> predicate, Action action, float timeBetweenChecks = 0f)
        {
            return StartCoroutine(WaitForPredicateCoroutine(predicate, action, timeBetweenChecks));
        }

        private IEnumerator WaitForPredicateCoroutine(Func<bool> predicate, Action action, float timeBetweenChecks)
        {
            // Yielding null waits one frame, so a non-positive interval checks the predicate every
            // frame; a predicate already true runs the action before the starter returns.
            var waitForSecondsRealtime = timeBetweenChecks > 0.0f ? new WaitForSecondsRealtime(timeBetweenChecks) : null;
            
            while (!predicate())
            {
                yield return waitForSecondsRealtime;
            }
            
            action.Invoke();
        }
    }
}
