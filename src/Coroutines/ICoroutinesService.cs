/*
 * Service for running Unity coroutines. It starts and stops routines and schedules an Action to
 * run after seconds, real-time seconds, the end of the frame, the next frame, a number of frames,
 * or a predicate becoming true. Each scheduling method returns a Coroutine handle.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Coroutines {
    public interface ICoroutinesService
    {
        Coroutine StartCoroutine(IEnumerator routine);
        void StopCoroutine(IEnumerator routine);
        void StopCoroutine(Coroutine routine);
        /// <summary>
        /// The ref parameter lets the implementation overwrite the handle variable the caller
        /// holds.
        /// </summary>
        void StopAndClearCoroutine(ref Coroutine routine);
        Coroutine StartWaitForSeconds(Action action, float timeInSeconds);
        Coroutine StartWaitForSecondsRealtime(Action action, float timeInSeconds);
        Coroutine StartWaitForEndOfFrame(Action action);
        
        Coroutine StartWaitForNextFrame(Action action);
        
        Coroutine StartWaitForFrames(int count, Action action);

        /// <summary>
        /// timeBetweenChecks defaults to 0.0f; the returned Coroutine matches the
        /// StopCoroutine(Coroutine) overload.
        /// </summary>
        Coroutine StartWaitForPredicate(Func<bool> predicate, Action action, float timeBetweenChecks = 0.0f);
    }
}
