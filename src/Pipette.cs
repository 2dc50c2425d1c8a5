/*
 * A container that takes in and releases liquid in fixed doses. The player can cycle the dose size
 * through a list set in the inspector. While it is the player's active item and the game is not
 * paused, Update offers a special action that switches to the next capacity. If the pipette holds
 * fluid and hovers an accepted container, Update also offers a right-click action that runs the
 * context strategy between the two objects. SpillLiquid leaks one dose through the leak
 * controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Baking;
using UnityEngine;

public class Pipette : Container
{
    private static string DUMP_LIQUID_LOC_KEY
    {
        get
        {
            return "DLC_Shelter_dump_liquid";
        }
    }

    public int SingleUseVolume
    {
        get
        {
            return this.singleUseVolume;
        }
    }

    /// <summary>
    /// True when one more dose would exceed the maximum, for example 8 of 10 with a dose of 5.
    /// </summary>
    public bool WouldBeFull
    {
        get
        {
            return base.FluidsQuantity + this.SingleUseVolume > base.FluidsMaxVolume;
        }
    }

    public IReadOnlyList<int> AvailableCapacities
    {
        get
        {
            return this.availableCapacities;
        }
    }

    public WaterSurfaceLeakController LeakController
    {
        get
        {
            return this.waterSurfaceLeakController;
        }
    }

    public override void Update()
    {
        base.Update();
        if (Player.Me.ActiveMovable == this && !GameManager.Paused)
        {
            // The list wraps around: with capacities {1, 5, 10} and a volume of 10, IndexOf gives
            // 2, so nextIndex is 3, which equals Count and resets to 0, giving 1. A volume not in
            // the list gives IndexOf -1, so the first entry comes next.
            int nextIndex = this.availableCapacities.IndexOf(this.SingleUseVolume) + 1;
            if (nextIndex == this.availableCapacities.Count)
            {
                nextIndex = 0;
            }
            int nextCapacity = this.availableCapacities[nextIndex];
            string text = Localization.Get("DLC_Shelter_change_pipette_capacity_to");
            text = text.Replace("[x]", string.Format("{0} ml", nextCapacity));
            if (Game.Input.SpecialAction.GetButtonDown(true, text))
            {
                this.ChangeSingleUseVolume(nextCapacity);
            }
            Clickable hoveredClickable = Game.KitchenServices.KitchenInput.hoveredClickable;
            if (hoveredClickable == null)
            {
                return;
            }
            Type type = hoveredClickable.GetType();
            if (this.IsAnyFluid)
            {
                Container container = hoveredClickable as Container;
                // Accepts a plain Container or one of the listed types. Types are matched exactly,
                // so a subclass of a listed type is rejected.
                if (container != null && (!type.IsSubclassOf(typeof(Container)) || Pipette.ACCEPTABLE_CONTAINER_SUBCLASES.Contains(type)))
                {
                    if (Game.Input.RightClick.GetButton(true, Pipette.DUMP_LIQUID_LOC_KEY))
                    {
                        // The flag stays true while the button is held over an accepted container
                        // and is cleared when it is not held. It keeps its last value when nothing
                        // is hovered or the pipette is empty.
                        this.dumpOnContainers = true;
                        ContextObjectData context = base.GetComponent<ContextObjectData>();
                        ContextObjectData contextObjectData = container.GetComponent<ContextObjectData>();
                        ContextStrategyController.Me.Execute(context, contextObjectData);
                        return;
                    }
                    this.dumpOnContainers = false;
                }
            }
        }
    }

    public void ChangeSingleUseVolume(int desiredValue)
    {
        this.singleUseVolume = desiredValue;
    }

    public Dictionary<ProductPartStats, float> SpillLiquid()
    {
        return base.OnFluidLeak(this.singleUseVolume, this.waterSurfaceLeakController);
    }

    [Header("Pipette")]
    [SerializeField]
    private int singleUseVolume = 5;
    [SerializeField]
    private WaterSurfaceLeakController waterSurfaceLeakController;
    public bool dumpOnContainers;
    [SerializeField]
    private List<int> availableCapacities;
    private static readonly Type[] ACCEPTABLE_CONTAINER_SUBCLASES = new Type[]
    {
        typeof(KneadingMachineContainer),
        typeof(YolkSplitterContainer),
        typeof(MixContainer),
        typeof(ContainerBakingForm)
    };
}
