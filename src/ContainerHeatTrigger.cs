/*
 * A heat trigger tied to a container that reports the heat of whichever other heat trigger the
 * container currently sits in. It also keeps the container it finds as its owner.
 */
using UnityEngine;

public class ContainerHeatTrigger : HeatTrigger
{
    [SerializeField] protected Container containerAttached;

    public override float Heat
    {
        get
        {
            // Excluding the case where the current trigger is this one keeps the getter from
            // reading its own Heat again.
            if (containerAttached != null && containerAttached.PhysicsController.CurrentHeatTrigger != null &&
                containerAttached.PhysicsController.CurrentHeatTrigger != this)
                return containerAttached.PhysicsController.CurrentHeatTrigger.Heat;
            return base.Heat;
        }
    }
    public override Container FindOwnerContainer()
    {
        var container = base.FindOwnerContainer();
        if (container != null)
        {
            // Cached only on success, so an earlier container is kept when the search finds
            // nothing.
            containerAttached = container;
        }
        return container;
    }
}
