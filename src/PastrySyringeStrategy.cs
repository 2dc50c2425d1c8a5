/*
 * Lets the player pipe cream onto the destination cake with the syringe held as the source object.
 * Each Update raycasts from the syringe, moves a sight marker to the hit and routes input.
 * Pressing on this cake lowers the syringe to a fixed height above the surface, holding a button
 * draws line or shape cream, and releasing both buttons raises the syringe again. While a vertical
 * tween runs, it sets IsBlocked on the shared control-circle strategy. On completion the piped
 * cream is baked onto the cake and a decoration change is announced.
 */
using DG.Tweening;
using UnityEngine;
using LanleTix;

public class PastrySyringeStrategy : BaseContextStrategy
{
	public float		 Context_OffsetY { get; set; }
	public float		 Context_MoveDuration { get; set; }

	private Baking.ISyringeTool syringeTool;
	private Baking.ISightProjector sightProjector;
	private IMovable movable;
	private Baking.Cake cake;

	private Vector3 defaultSyringePosition;
	private Vector3 defaultSightPosition;

	/// <summary>
	/// Entry in the controller's execution list whose context is a ControlCircleStrategy. Its
	/// IsBlocked flag acts as the lock for the vertical tweens.
	/// </summary>
	private StrategyData controlStrategy;

	/// <summary>
	/// True only after a downward tween finishes; cleared at the start of every up or down move.
	/// </summary>
	private bool isAbleToWhipingCream;

	/// <summary>
	/// Last non-null hit, kept across frames for the sight marker, the gizmo and the height used by
	/// MoveDown.
	/// </summary>
	private RaycastHit currentRaycastHit;

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

		this.Context_OffsetY = GetFloatPropertyValue(strategy, "Context_OffsetY");
		this.Context_MoveDuration = GetFloatPropertyValue(strategy, "Context_MoveDuration");

        this.syringeTool = this.SrcData.GetComponent<Baking.ISyringeTool>();
		this.sightProjector = this.SrcData.GetComponent<Baking.ISightProjector>();
		this.movable = this.SrcData.GetComponent<IMovable>();
		this.cake = this.DestData.GetComponent<Baking.Cake>();

		this.controlStrategy = LanleTix.Singleton<ContextStrategyController>.Me.StrategiesToExecute.Find(x => x.Context is ControlCircleStrategy);

		this.SetupSyringeTool();
		this.SetupSightProjector();

		this.Initialize(false);

        Game.Services.GetService<Baking.BakingService>()?.OthersEvents?.NotifyPastrySyringeContextEntered();

		return this;
    }

	private void SetupSyringeTool()
    {
		// Recorded height that MoveUp returns the syringe to.
		this.defaultSyringePosition = this.movable.PhysicsController.MoveRigidbody.position;
    }

	private void SetupSightProjector()
    {
		// Local position saved so OnComplete can put the sight back.
		this.defaultSightPosition = sightProjector.SightController.transform.localPosition;
		this.sightProjector.SightController.Initialize(this.movable, -0.1f);
		this.sightProjector.SightController.EnableSight();
    }

	protected override void Update()
    {
        if (!this.CanExecuteContext())
        {
            return;
        }

        RaycastHit? raycastHit = this.syringeTool.HandleRaycast();
		if (raycastHit == null)
        {
			// Losing the hit ends any stroke in progress.
			this.syringeTool.CreamComponentsController.Break();
		}

		// The sight is placed before HandleInput stores the new hit, so it uses the hit from the
		// previous frame.
		UpdateSightProjector(raycastHit);
		HandleInput(raycastHit);
    }

	private void HandleInput(RaycastHit? raycastHit)
    {
		bool ChangePickModeButtonDown = Game.Input.ChangePickMode.GetButtonDown(true, "DLC_CC_cream_erase");
		bool LeftClickButton = Game.Input.LeftClick.GetButton(true, "DLC_CC_cream_tracing");
        bool SpecialActionButton = Game.Input.SpecialAction.GetButton(true, "DLC_CC_shape_cream_start");

        if (ChangePickModeButtonDown)
		{
			this.syringeTool.CreamComponentsController.Erase();
		}

		// Releasing both draw buttons while lowered ends the stroke and raises the syringe.
		if (this.isAbleToWhipingCream && !LeftClickButton && !SpecialActionButton)
        {
			this.syringeTool.CreamComponentsController.Break();
			this.MoveUp();
		}

        if (raycastHit != null)
        {
			this.currentRaycastHit = raycastHit.Value;
			Baking.Cake detectedCake = currentRaycastHit.transform?.GetComponentInParent<Baking.Cake>();

			if (detectedCake != null)
			{
				// Finds which cake in the stack owns the hit collider, starting from the stack's
				// bottom cake. If none matches, it falls back to the cake found in the hierarchy.
				Baking.Cake firstCakeDetected = detectedCake.StackingComponent.StackBottomCake.PhysicsComponent.GetCakeByCollider(this.currentRaycastHit.collider);
				if (firstCakeDetected == null)
				{
					firstCakeDetected = detectedCake;
				}

                if (firstCakeDetected == this.cake)
				{
                    var mouseButton0Down = Game.Input.LeftClick.GetButtonDown(true, "DLC_CC_cream_tracing_start");
                    var pKeyDown = Game.Input.SpecialAction.GetButtonDown(true, "DLC_CC_shape_cream_start");

                    // A fresh press only lowers the syringe. Drawing starts on later frames, once
                    // the lowering tween has set isAbleToWhipingCream.
                    if ((mouseButton0Down || pKeyDown) && !this.controlStrategy.Context.IsBlocked)
                    {
						this.MoveDown();
                    }
					else if (LeftClickButton && this.isAbleToWhipingCream)
                    {
						this.syringeTool.CreamComponentsController.Execute<Baking.Cream.LineCreamComponent>(this.currentRaycastHit.point, this.cake.DecorationComponent.transform);
                    }

                    // Shape cream is placed whenever the special button is held over this cake,
                    // even when the syringe is not lowered.
                    if (SpecialActionButton)
                    {
                        this.syringeTool.CreamComponentsController.Execute<Baking.Cream.ShapeCreamComponent>(this.currentRaycastHit.point, this.cake.DecorationComponent.transform);
                    }
				}
			}
            else
            {
				// A hit on anything that is not a cake ends the stroke.
				this.syringeTool.CreamComponentsController.Break();
			}
		}
	}

	private void UpdateSightProjector(RaycastHit? raycastHit)
	{
		if (raycastHit == null)
        {
			this.sightProjector.SightController.DisableSight();
		}
        else
        {
			this.sightProjector.SightController.EnableSight();
		}

		// On a miss, the hidden sight stays at the last stored hit point.
		this.sightProjector.SightController.transform.position = this.currentRaycastHit.point;
	}

    private void MoveDown()
	{
        if (this.controlStrategy.Context.IsBlocked)
        {
            return;
        }

		// Example: a hit at y 1.00 with OffsetY 0.05 moves the syringe to y 1.05, with x and z
		// unchanged.
		Vector3 targetPosition = this.movable.PhysicsController.MoveRigidbody.position.With(y: this.currentRaycastHit.point.y + this.Context_OffsetY);

		this.controlStrategy.Context.IsBlocked = true;
		this.isAbleToWhipingCream = false;


		this.movable.PhysicsController.MoveRigidbody.DOMoveY(targetPosition.y, this.Context_MoveDuration).OnComplete(() =>
		{
			this.controlStrategy.Context.IsBlocked = false;
			// Drawing becomes possible only once the syringe has reached the surface height.
			this.isAbleToWhipingCream = true;
		});

	}

	private void MoveUp()
    {
        if (this.controlStrategy.Context.IsBlocked)
        {
            return;
        }

		this.controlStrategy.Context.IsBlocked = true;
		this.isAbleToWhipingCream = false;

		// The up tween does not restore isAbleToWhipingCream, so drawing stays disabled until the
		// next lowering.
		this.movable.PhysicsController.MoveRigidbody.DOMoveY(this.defaultSyringePosition.y, this.Context_MoveDuration)
			.OnComplete(() =>
			{
				this.controlStrategy.Context.IsBlocked = false;
			});
	}

	protected override void OnComplete()
	{
		base.OnComplete();
		// The sight is torn down and returned to its saved local position before the cream is
		// baked onto the cake.
		this.sightProjector.SightController.Deinitialize();
		this.sightProjector.SightController.DisableSight();
		this.sightProjector.SightController.transform.localPosition = this.defaultSightPosition;
		this.syringeTool.CreamComponentsController.Bake(this.cake);

		Game.Services.GetService<Baking.BakingService>().CakeEvents.NotifyCakeCreamDecorationChanged(this.cake);
	}


    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;

		// Editor marker at the last stored hit point.
		Gizmos.DrawWireSphere(currentRaycastHit.point, 0.025f);
    }
}
