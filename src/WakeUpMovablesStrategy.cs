/*
 * Takes the source's IMovable as a Container, snapshots all its nested movables, then initializes.
 * On each physics step while CanExecuteContext holds, it wakes every sleeping move rigidbody among
 * them.
 */
using System;
using System.Collections.Generic;

using LanleTix;

using UnityEngine;


public class WakeUpMovablesStrategy : BaseContextStrategy
{
    Container container;
    List<IMovable> movables;

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);
        IMovable cnt = srcData.GetComponent<IMovable>();
        container = cnt as Container;

        // Not a container: returns before Initialize, and movables stays unset.
        if (container == null)
        {
            return this;
        }

        // A snapshot; movables added to the container later are not woken.
        movables = new List<IMovable>();
        movables.AddRange(container.MovablesRecursive);

        Initialize();
        return this;
    }


    protected override void FixedUpdate()
    {
        if (!CanExecuteContext()) return;

        foreach (var item in movables)
        {
            if (item.IsNull()) continue;
            Rigidbody rb = item.PhysicsController?.MoveRigidbody;
            // The null-conditional chain skips movables that have no physics controller or
            // rigidbody.
            if (rb?.IsSleeping() == true)
            {
                rb.WakeUp();
            }

        }
    }
}
