/*
 * Makes an object explosive: Explode breaks destructible objects and pushes rigidbodies within
 * Radius, then plays an optional particle effect and sound. It then raises OnStarEvent and
 * destroys the object's physics controller. It relies on the FireData taken from the FireManager
 * in Awake for the layers it hits, and does nothing without it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;

public class Explosive : MonoBehaviour, IStarEventHandler
{
    public event System.Action OnStarEvent;

    [SerializeField] private MovablePhysics _physicController;

    [SerializeField] private bool shouldExplodeOnCollision;

    public float Force = 10;
    public float Radius = 2;

    public float explodeTemperature = 40;

    [SerializeField] private string explodeSound;

    [SerializeField] private ParticleSystem explosionParticles;

    private FireData _fireData;

    void Awake()
    {
        _fireData = LanleTix.TemporalSingleton<FireManager>.Me.Data;
    }

    public void Explode(bool detachHand = true)
    {
        if (_fireData == null)
        {
            Debug.Log("Fire manager should attached fire data.");
            return;
        }

        // If the player holds this very object, it is thrown first so it leaves the hand before
        // being destroyed; pass false to skip this.
        if(detachHand && Game.KitchenServices.KitchenInput.IsInPlayerHand(Player.Me.ActiveMovable)
            && System.Object.ReferenceEquals(Player.Me.ActiveMovable, GetComponentInParent<IMovable>()))
        {
            LanleTix.Singleton<ActionsManager>.Me.Throw(Player.Me.ActiveMovable, false);
        }

        // Trigger colliders are skipped. The sequence is lazy and is filtered again when
        // enumerated a second time below.
        IEnumerable<Collider> colliders = Physics.OverlapSphere(transform.position, Radius, _fireData.ExlposionLayers).Where(c => c.isTrigger == false);

        //get all collider on radius
        foreach (Collider hit in colliders)
        {
            IDestructible destructibleComponent = hit.GetComponentInParent<IDestructible>();
            if (destructibleComponent != null)
            {
                destructibleComponent.Destruct();
            }

            //interact the physic
            Rigidbody rb = hit.attachedRigidbody;
            if (rb != null)
                rb.AddExplosionForce(Force * rb.mass, transform.position, Radius, 0.5f, ForceMode.Impulse);
        }

        if (explosionParticles != null)
        {
            // Unparented so the effect keeps playing after this object is destroyed.
            LanleTix.TemporalSingleton<FireManager>.Me.CreateParticle(explosionParticles, transform).transform.SetParent(null);
        }

        if (!string.IsNullOrEmpty(explodeSound))
        {
            MasterAudio.PlaySound3DAtTransform(explodeSound, transform);
        }

        IMovable movable = GetComponentInParent<IMovable>();
        // Removes this object's movable from every Container found among the hit colliders.
        foreach (var c in colliders)
        {
            var container = c.GetComponentInParent<Container>();
            if (container != null)
            {
                container.movables.Remove(movable);
            }
        }

        if (OnStarEvent != null)
            OnStarEvent();

        if (_physicController != null)
            Destroy(_physicController.gameObject);
    }

    internal void SetExplodeOnCollision(bool explodeOnCollision)
    {
        this.shouldExplodeOnCollision = explodeOnCollision;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireSphere(transform.position, Radius);
    }
}
