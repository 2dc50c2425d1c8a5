/*
 * Lets the player turn a cake stack about a rotate object's x axis while the rotate key is held
 * either way. ExecuteContext chooses the input axis, using StrategyRotateHorizontal when a pastry
 * syringe strategy exists, and StrategyAltRotateHorizontal otherwise. It then reparents the
 * stack's bottom cake under the rotate object of the container it sits on. Update turns that
 * object, and OnComplete detaches the cake again.
 */
using System;
using UnityEngine;


public class RotateStand : BaseContextStrategy
{
    public bool HintKeyDown
    {
        get
        {
            // True while the axis is pushed in either direction.
            return InputAxis.GetButton(Rewired.AxisRange.Positive, true, "tut_rotate_stand") || InputAxis.GetButton(Rewired.AxisRange.Negative, true, "tut_rotate_stand");
        }
    }

    private InputAxis DefaultInputAxis
    {
        get
        {
            return Game.Input.StrategyAltRotateHorizontal;
        }
    }
    
    private InputAxis InputAxisForPastrySyringe
    {
        get
        {
            return Game.Input.StrategyRotateHorizontal;
        }
    }
    
    private InputAxis InputAxis { get; set; }

    private const float RotateSpeedConst = 150;

    private Transform rotateObject;
    private Baking.Cake cake;

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Strategy.Input = 1;

        cake = destData.GetComponent<Baking.Cake>();
        if (ContextStrategyController.Me != null && ContextStrategyController.Me.GetContext<PastrySyringeStrategy>() != null)
        {
            InputAxis = InputAxisForPastrySyringe;
        }
        else
        {
            InputAxis = DefaultInputAxis;
        }


        if (cake != null)
        {
            if (cake.StackingComponent.StackBottomCake.AttachedMovable is Container container)
            {
				// Keeps its earlier value when the bottom cake's movable is not a Container. It is
				// null when the container has no rotate component, which reparents the cake to the
				// scene root.
				rotateObject = container.GetComponent<Context.Utils.RotateContainerComponent>()?.ObjectRotate;
            }

			cake.StackingComponent.StackBottomCake.transform.SetParent(rotateObject);
        }

        Initialize();

        return this;
    }

    protected override void Update()
    {
        if (!CanExecuteContext())
            return;

        if (HintKeyDown && rotateObject != null)
        {
            // Turns at the axis value times 150 degrees per second. Example: axis 0.5 over a 0.02
            // s smoothed frame turns 1.5 degrees.
            rotateObject.Rotate(Vector3.right * (InputAxis.GetAxis( false) * RotateSpeedConst * Time.smoothDeltaTime));
        }
    }

    protected override void OnComplete()
    {
        base.OnComplete();

        // Returns the bottom cake to the scene root.
        if (cake != null)
            cake.StackingComponent.StackBottomCake.transform.SetParent(null);
    }
}
