/*
 * Tracks the movables inside a heat source's trigger colliders and registers this trigger on each
 * one through AddHeatTrigger and RemoveHeatTrigger. Heat comes from an IHeater found on
 * customHeater, or else from constHeat. A frying trigger can take its thermal type from a grilled
 * ContainerHeatTrigger that enters it. Start collects the trigger colliders and resolves the
 * heater, and Heat and Triggers depend on it having run.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;
using LanleTix;
using System.Linq;
using System;

public class HeatTrigger : MonoBehaviour
{

    [SerializeField]
    private GoodnesType thermalGoodnesType;

    public List<Collider> triggers;
    public List<MovablePhysics> attached;

    public bool main;
    public bool global;
    public GameObject customHeater;
    public bool isContainerTrigger;
    public bool fire;
    public bool cool;
    public bool CanSetFire;
    public virtual float Heat
    {
        get
        {
            if (CustomIHeater != null)
                return CustomIHeater.Heat;
            return constHeat;
        }
    }
    public float constHeat;
    public bool damaged;
    public ActionDestructable ownerActionDestructable;
    public IHeater CustomIHeater { get; private set; }

    public virtual GoodnesType ThermalGoodnesType
    {
        get
        {
            // A borrowed grilled container trigger overrides this trigger's own type until that
            // trigger exits.
            if (customHeatTrigger.IsNotNull())
            {
                return customHeatTrigger.thermalGoodnesType;
            }
            return thermalGoodnesType;
        }
    }

    private ContainerHeatTrigger customHeatTrigger;

    public List<MovablePhysics> Attached
    {
        get
        {
            // Each read prunes destroyed or null entries, so callers never see dead movables.
            attached.RemoveAll(LanleTix.Extensions.IsNull);
            return attached;
        }
        set { attached = value; }
    }

    public List<Collider> Triggers
    {
        get
        {
            triggers.RemoveAll(LanleTix.Extensions.IsNull);
            return triggers;
        }
    }

    /// <summary>
    /// Returns the first sphere trigger, or null when there is none.
    /// </summary>
    public SphereCollider SphereTrigger => Triggers.FirstOrDefault(x => x is SphereCollider) as SphereCollider;

    private void Start()
    {
        triggers = GetComponents<Collider>().Where(value => value.isTrigger).ToList();

        if (customHeater != null)
        {
            CustomIHeater = customHeater.GetComponent<IHeater>();
        }
    }

    protected virtual void OnTriggerEnter(Collider collider)
    {
        void TryGetCustomHeatTrigger()
        {
            // Only a frying trigger borrows a type, and only from a container trigger whose type
            // is grilled.
            if (thermalGoodnesType != GoodnesType.ThermalFrying) return;

            var heatTrigger = collider.GetComponentInParent<ContainerHeatTrigger>() ?? collider.GetComponentInChildren<ContainerHeatTrigger>();
            if (heatTrigger.IsNotNull())
            {
                if (heatTrigger.thermalGoodnesType != GoodnesType.ThermalGrilled)
                {
                    return;
                }
                
                customHeatTrigger = heatTrigger;
            }
        }
        
        TryGetCustomHeatTrigger();
        
        Attach(collider);
    }

    public virtual void OnTriggerExit(Collider collider )
    {
        void TryRemoveCustomHeatTrigger()
        {
            var heatTrigger = collider.GetComponentInParent<ContainerHeatTrigger>() ?? collider.GetComponentInChildren<ContainerHeatTrigger>();
            // Cleared only when the leaving collider belongs to the borrowed trigger, so unrelated
            // exits keep it.
            if (heatTrigger.IsNotNull() && heatTrigger == customHeatTrigger)
            {
                customHeatTrigger = null;
            }
        }
        
        TryRemoveCustomHeatTrigger();
        
        Detach(collider);
    }

    [ContextMenu("FindOwnerContainer")]
    public virtual Container FindOwnerContainer()
    {
        // A container found on this object or its parents marks this as a container trigger and
        // makes this its own heat trigger.
        var container = MovableBackup.TryGetComponent<Container>(gameObject, true);
        if (container != null)
        {
            isContainerTrigger = true;
            container.OwnHeatTrigger = this;
        }

        return container;

    }

    private void Attach(Collider collider)
    {
        // Cool triggers and non-trigger colliders never take part in heating.
        if (!collider.isTrigger || cool)
            return;

        MovablePhysics movablePhysics = MovableBackup.TryGetComponent<MovablePhysics>(collider.gameObject, true);
        LooseObjectsHolder looseObjects = MovableBackup.TryGetComponent<LooseObjectsHolder>(collider.gameObject, true);
        // Loose-object holders are never heated, even when a movable is present.
        if (movablePhysics == null || looseObjects != null)
            return;

        // The splash plays only when the item is first added to a frying trigger, not on repeated
        // entries.
        if (!Attached.Contains(movablePhysics))
        {
            Attached.Add(movablePhysics);
            if (ThermalGoodnesType == GoodnesType.ThermalFrying)
            {
                MasterAudio.PlaySound3DAtTransform("Water_Splash", transform);
            }
        }
        Container container = movablePhysics.Movable as Container;

        // Ordinary items always receive this heat trigger; the checks below apply only to
        // containers.
        if (container == null)
        {
            movablePhysics.AddHeatTrigger(this);
            return;
        }

        // A container is heated only through a collider that carries its own HeatTrigger, unless
        // this trigger is a microwave.
        if (collider.gameObject.GetComponent<HeatTrigger>() == null &&
            thermalGoodnesType != GoodnesType.ThermalMicrowave)
            return;

        Container ownerContainer = MovableBackup.TryGetComponent<Container>(gameObject, true);

        Transform objTransform = null;

        // For a container trigger, the height reference is the owner's rigidbody transform,
        // falling back to this transform. An entering container is heated only if its rigidbody is
        // higher, e.g. a pot at y 1.05 over a reference at 1.0. When this is not a container
        // trigger, the reference stays null and any container with a rigidbody is heated.
        if (isContainerTrigger)
        {
            objTransform = transform;
            if (ownerContainer != null && ownerContainer.PhysicsController != null && ownerContainer.PhysicsController.MoveRigidbody != null)
            {
                objTransform = ownerContainer.PhysicsController.MoveRigidbody.transform;
            }
        }

        if (container.PhysicsController != null && container.PhysicsController.MoveRigidbody != null)
        {
            if (objTransform == null || (container.PhysicsController.MoveRigidbody.transform.position.y > objTransform.position.y))
            {
                movablePhysics.AddHeatTrigger(this);
            }
        }
    }
    /// <summary>
    /// Removes this trigger from every attached item and stops any box fire this trigger started,
    /// then empties the list.
    /// </summary>
    public void ForceDetachAll()
    {
        foreach (var attachedElement in Attached)
        {
            attachedElement.RemoveHeatTrigger(this);

            if (attachedElement.Movable is BoxOfStuff box)
            {
                box.Burnpart.thermalAreaCheckers.ForEach(d =>
                {
                    if (d.currentHeatTrigger == this)
                    {
                        d.StopFire();
                    }
                });
            }
        }
        Attached.Clear();
    }
    private void Detach(Collider collider)
    {
        // Mirrors Attach's filters, so cool triggers and non-trigger colliders never detach
        // anything either.
        if (!collider.isTrigger || cool)
            return;
        MovablePhysics movablePhysics = MovableBackup.TryGetComponent<MovablePhysics>(collider.gameObject, true);
        if (movablePhysics != null && Attached.Contains(movablePhysics))
        {
            movablePhysics.RemoveHeatTrigger(this);
            Attached.Remove(movablePhysics);
        }
    }
}
