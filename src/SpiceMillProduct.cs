/*
 * Infinite spice mill that also serves as a pizza decoration input provider. While it sits in a
 * spice-mill decoration spawn point, a left click enters decoration through the flow manager and
 * the pickup button lifts it to the player; anywhere else it behaves as its base product.
 */
using DG.Tweening;
using Pizza.Decoration;
using UnityEngine;

public class SpiceMillProduct : InfiniteSpiceProduct, IPizzaDecorationInputProvider
{
    [SerializeField]
    private InfiniteProductActionExecutable selfActionExecutable;

    [SerializeField]
    private string normalSpawnActionName;

    [SerializeField]
    private string mediumSpawnActionName;

    public bool IsRememberedByDecorationStand => true;
    public bool CanEnterDecoration => IsInDecorationSpawnPoint;
    public int DecorationProductId => ID;
    public bool IsEmpty => false;

    private bool IsInDecorationSpawnPoint => OwnerSpawnPoint is PizzaDecorationSpiceMillSpawnPoint;
    private PizzaDecorationSpiceMillSpawnPoint DecorationSpawnPoint => OwnerSpawnPoint as PizzaDecorationSpiceMillSpawnPoint;

    /// <summary>
    /// Both spawn methods trigger named context actions on the mill's own executable and do nothing
    /// when none is assigned.
    /// </summary>
    public void SpawnNormalAmount()
    {
        selfActionExecutable?.InvokeContextAction(normalSpawnActionName, null);
    }

    public void SpawnMediumAmount()
    {
        selfActionExecutable?.InvokeContextAction(mediumSpawnActionName, null);
    }

    public override void OnLeftClick()
    {
        if(DecorationSpawnPoint != null)
        {
            PizzaDecorationFlowManager flowManager = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDecorationFlowManager>();

            // With no flow manager the click is dropped and never reaches the base handler.
            if (flowManager == null)
                return;

            flowManager.EnterDecorationFromInputProvider(this);
        }
        else
        {
            base.OnLeftClick();
        }
    }

    public override void Update()
    {
        base.Update();

        if (IsHovered && !IsAttachedToMovableInHand && DecorationSpawnPoint != null && Game.Input.SpecialAction.GetButtonDown(true,"tut_pickup"))
        {
            PickToPlayer();
        }
    }

    /// <summary>
    /// Picks with the last flag true when the hands are empty and false when a container is held;
    /// otherwise nothing happens.
    /// </summary>
    private void PickToPlayer()
    {
        if(Player.Me.ActiveMovable == null)
        {
            LanleTix.Singleton<ActionsManager>.Me.Pick(this, null, null, true, true);
        }
        else if(Player.Me.ActiveContainer != null)
        {
            LanleTix.Singleton<ActionsManager>.Me.Pick(this, null, null, true, false);
        }
    }

    public PizzaDecorationInputSystemType GetInputType()
    {
        return PizzaDecorationInputSystemType.SpiceMill;
    }

    public void AfterOnPizzaPlace()
    {
        
    }
}
