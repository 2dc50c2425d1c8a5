/*
 * Fuse-and-explode behaviour for a throwable tool. A special-action press while it is the player's
 * active movable starts a coroutine. The coroutine plays the fuse effects and sound, waits
 * timeToExplosive seconds and calls Explode. When collision mode is enabled, the first throw
 * collision calls Explode at once and cancels any pending timer.
 */
using System.Collections;
using DarkTonic.MasterAudio;
using UnityEngine;

public class Firecracker : MovableTool
{
    private const string FireCrackerSound = "Firecracker";

    [Header("FireCracker")] [SerializeField]
    private float timeToExplosive;

    [SerializeField] private Animation fuseAnimation = null;

    [SerializeField] private ParticleSystem fuseParticles = null;

    private Coroutine explosionCoroutine;
    public Explosive explosive;
    /// <summary>
    /// Cleared when the fuse starts, so later presses cannot start a second timer; nothing in this
    /// class sets it back.
    /// </summary>
    private bool canExplode = true;

    public override void Update()
    {
        base.Update();
        if (GameManager.Paused)
        {
            return;
        }

        var activeMovable = Player.Me.ActiveMovable;
        if (activeMovable != null && activeMovable.Equals(this) && canExplode && Game.Input.SpecialAction.GetButtonDown(true,"tut_fireup"))
        {
            InitExplosion();
        }
    }

    /// <summary>
    /// Passing false leaves existing subscriptions untouched; each call with true adds one more
    /// handler.
    /// </summary>
    public void SetExplodeOnCollision(bool explodeOnCollision = false)
    {
        if (explodeOnCollision)
        {
            OnThrowCollisionEvent += CollisionExplodeEventCheck;
        }
    }

    public void InitExplosion()
    {
        explosionCoroutine = StartCoroutine(Explosion());
    }

    public void CollisionExplodeEventCheck(Collision col)
    {
        Explode(true);
    }

    public void Explode(bool stopCoroutine = false)
    {
        if (!string.IsNullOrEmpty(FireCrackerSound))
        {
            MasterAudio.StopAllOfSound(FireCrackerSound);
        }

        if (Owner is Container container)
        {
            container.MovableDetached(this);
        }

        // The flag is true when the player's active movable is any Firecracker, not only this one.
        explosive.Explode(Player.Me.ActiveMovable as Firecracker != null);

        // Only the collision path passes true; the timed path runs inside the coroutine, which is
        // finishing anyway.
        if (stopCoroutine && explosionCoroutine != null)
        {
            StopCoroutine(explosionCoroutine);
            explosionCoroutine = null;
        }
    }

    private IEnumerator Explosion()
    {
        StartAnimation();
        MasterAudio.PlaySound3DFollowTransform(FireCrackerSound, transform);
        canExplode = false;
        yield return new WaitForSeconds(timeToExplosive);
        Explode();
    }

    private void StartAnimation()
    {
        if (fuseAnimation == null || fuseParticles == null)
        {
            return;
        }

        fuseParticles.Play();
        fuseAnimation.Play();
    }
}
