using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// This class is a basic implementation for all kind of disks that can be thrown onto bowls.
/// </summary>
public class ShootableDisk : DummyMovable, ICollisionSoundable
{
    // ----------------------------------------------------------------
    // Sounds
    // ----------------------------------------------------------------
    
    [SerializeField] string collisionSound;
    /// <summary>
    /// Gives the sound system the collision sound name set in the inspector.
    /// </summary>
    public string GetCollisionSoundName => collisionSound;
}
