/*
 * Reads three switch ids from the strategy's properties and collects the Switch components under
 * the destination. Each frame while CanExecuteContext holds, every switch whose id matches is
 * clicked when its bound input is pressed: id 1 by LeftClick, id 2 by SortNext, id 3 by
 * SortPrevious. The switch array is captured once, at execution.
 */
using UnityEngine;

using System;

using LanleTix;

/// <summary>
/// Context strategy that triggers via input the switches of the prefabs applied on the <see cref="WorkstandService"/>.
/// </summary>
public class WorkStandServiceStrategy : BaseContextStrategy
{
    private Switch[] _switches;

    /// <summary>
    /// Float properties because strategies store numbers as floats; ExecuteContext converts them to
    /// the integer ids below.
    /// </summary>
    public float Context_Id_1 { get; set; }
    public float Context_Id_2 { get; set; }
    public float Context_Id_3 { get; set; }

    private int _id_1;
    private int _id_2;
    private int _id_3;


    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Context_Id_1 = GetFloatPropertyValue(strategy, nameof(Context_Id_1));
        Context_Id_2 = GetFloatPropertyValue(strategy, nameof(Context_Id_2));
        Context_Id_3 = GetFloatPropertyValue(strategy, nameof(Context_Id_3));

        // Convert.ToInt32 rounds to the nearest even integer on ties, so 2.5 gives 2 and 3.5 gives
        // 4.
        _id_1 = Convert.ToInt32(Context_Id_1);
        _id_2 = Convert.ToInt32(Context_Id_2);
        _id_3 = Convert.ToInt32(Context_Id_3);

        // By default GetComponentsInChildren skips inactive children, and switches added later are
        // not seen.
        _switches = destData.GetComponentsInChildren<Switch>();

        Initialize();
        return this;
    }

    protected override void Update()
    {
        if (!CanExecuteContext()) return;

        foreach (Switch switchComponent in _switches)
        {
            // The && short-circuits, so an input is queried only for switches whose id matches;
            // several switches with one id all toggle on a single press.
            if (switchComponent.id == _id_1 && Game.Input.LeftClick.GetButtonDown(true, "context_Sink1"))
            {
                switchComponent.OnLeftClick();
            }

            if (switchComponent.id == _id_2 && Game.Input.SortNext.GetButtonDown(true, "context_Sink3"))
            {
                switchComponent.OnLeftClick();
            }

            if (switchComponent.id == _id_3 && Game.Input.SortPrevious.GetButtonDown(true, "context_Sink2"))
            {
                switchComponent.OnLeftClick();
            }
        }
    }
}
