/*
 * Plain data holder that a caller polls to follow a running audio fade through its progress and
 * completion flags.
 */
using UnityEngine;

public interface IAudioOperationHandle
{
   bool Completed { get; set; } 
   float Progress { get; set; }
}

public class AudioOperationHandle : IAudioOperationHandle
{
    /// <summary>
    /// Set to true only once the fade has written its final volume.
    /// </summary>
    public bool Completed { get; set; }
    public float Progress { get; set; }
}
