/*
 * Polled handle reporting an audio operation's completion and its float progress.
 */
using UnityEngine;

public interface IAudioOperationHandle
{
    bool Completed { get; }

    float Progress { get; }
}
