/*
 * A container heat trigger for water, whose box colliders grow and shrink with the water level and
 * whose thermal type follows the fluids in the container. When the container sits in any heat
 * trigger, that trigger's heat is reported. Products that belong to a container holding fluid do
 * not lose their heat on trigger exit.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WaterHeatTrigger : ContainerHeatTrigger
{
    public WaterSurface waterSurface;
    float startingColliderHeight = 0.025f;

    public override float Heat
    {
        get
        {
            if (containerAttached != null && containerAttached.PhysicsController.CurrentHeatTrigger != null)
                return containerAttached.PhysicsController.CurrentHeatTrigger.Heat;
            return base.Heat;
        }
    }

    public override GoodnesType ThermalGoodnesType
    {
        get
        {
            // When the container holds any fluid, the fluids decide the thermal type instead of
            // the serialized one.
            if (waterSurface.ownerContainer.IsAnyFluid)
                return waterSurface.ownerContainer.FluidsGoodnesType;
            return base.ThermalGoodnesType;
        }
    }

    public override void OnTriggerExit(Collider c)
    {
        if (containerAttached != null && containerAttached.IsAnyFluid)
        {
            var product = MovableBackup.TryGetComponent<ProductPart>(c.gameObject, true);
            // Parts of a fluid-filled container remain heated even when they leave the trigger.
            if (product != null && containerAttached.parts.Contains(product))
                return;
        }

        base.OnTriggerExit(c);
    }
    private void Start()
    {
        // Only box colliders count here, and the first box's height becomes the base added to the
        // water level.
        triggers = new List<Collider>(GetComponents<BoxCollider>());
        if (Triggers.Count > 0)
        {
            var boxCollider = Triggers.First() as BoxCollider;
            startingColliderHeight = boxCollider.size.y;
        }

        UpdateWaterHeatTriggerHeight();
    }

    public void UpdateWaterHeatTriggerHeight()
    {
        var waterlevel = waterSurface.Active ? waterSurface.GetHeight() : 0f;
        if (Triggers.Count > 0)
        {
            foreach (var col in Triggers)
            {
                BoxCollider boxCollider;
                if ((boxCollider = col as BoxCollider) != null)
                {
                    var newSize = boxCollider.size;
                    var newOffset = boxCollider.center;
                    // Example: water level 0.1 and a base height of 0.025 give a size of 0.125 and
                    // a centre of 0.05. An inactive surface gives a level of 0, leaving only the
                    // base height.
                    newSize.y = Mathf.Abs(waterlevel + startingColliderHeight);
                    newOffset.y = Mathf.Abs(waterlevel / 2);
                    boxCollider.size = newSize;
                    boxCollider.center = newOffset;
                }
            }

            return;
        }

        // Without box colliders, the object is scaled to the water level instead, but only for
        // levels above 0.01.
        if (Mathf.Abs(waterlevel) > 0.01f)
            transform.localScale = new Vector3(transform.localScale.x, waterlevel, transform.localScale.z);
    }
}
