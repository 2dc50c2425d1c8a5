/*
 * Hub state: the player selects a nigiri, holds the shape input to shape it, or left-clicks a
 * hovered stand component to switch to rice creation or to sashimi, nori or wasabi decorating.
 * Right click leaves. Any non-null nigiri can be selected. OnUpdate checks exit, selection
 * switching and component selection in that order and returns after the first one that acts, so
 * only one happens per frame. Shaping and the outline update run only when none of them did.
 */
using JetBrains.Annotations;
using LanleTix;
using static LanleTix.FSM;

namespace Sushi.NigiriCreation
{
	[UsedImplicitly]
	public class NigiriShapingState : NigiriCreationState
	{
		/// <summary>
		/// True from a shape button press until the button is released, the selection changes, or
		/// the nigiri can no longer be shaped. While it is true, PerformShape runs every update.
		/// </summary>
		private bool shapingInputActive;

		/// <summary>
		/// One instance per state. It receives the current nigiri on enter and on every selection
		/// change, and is updated each frame and told on exit.
		/// </summary>
		private readonly ShapingStateOutlineLogic outlineLogic = new ShapingStateOutlineLogic();

		public NigiriShapingState(FSM fsm, CreationStateContext context) : base(fsm, context)
		{
		}

		public override void OnEnter()
		{
			base.OnEnter();
			StandInteractionComponent.ShowVirtualCursor();
		}

		public override void OnExit()
		{
			base.OnExit();
			outlineLogic.OnExit();
			StandInteractionComponent.HideVirtualCursor();
		}

		protected override void OnEnterHighlight(Nigiri selectedNigiri)
		{
			selectedNigiri.ShowOutline(true);
			outlineLogic.SetCurrentNigiri(selectedNigiri);
		}

		protected override void OnExitHighlight(Nigiri selectedNigiri)
		{
			selectedNigiri.ShowOutline(false);
		}

		protected override void OnSelectedNigiriChanged(Nigiri from, Nigiri to)
		{
			// Guarded because the previous selection may be null.
			if (from != null)
			{
				from.ShowOutline(false);
			}
			to.ShowOutline(true);
			outlineLogic.SetCurrentNigiri(to);
			
			// Changing nigiri stops shaping, so a held button does not carry over to the new
			// nigiri.
			shapingInputActive = false;
		}

		protected override bool IsNigiriValidForSelection_internal(Nigiri nigiri)
		{
			return nigiri != null;
		}
		
		public override void OnUpdate()
		{
			if (HandleExiting())
			{
				return;
			}

			// If the selection switches this frame, shaping and the outline update are skipped for
			// that frame.
			if (StandInteractionComponent.HandleSwitchingSelectedNigiri(IsNigiriValidForSelection_internal))
			{
				return;
			}

			if (HandleSelectingPartForAttaching())
			{
				return;
			}

			HandleShaping();

			outlineLogic.OnUpdate(context, HoveredClickable);
		}

		private void HandleShaping()
		{
			var nigiri = StandInteractionComponent.GetSelectedNigiri();
			if (nigiri == null)
			{
				shapingInputActive = false;
				return;
			}

			if (!nigiri.CanShape())
			{
				shapingInputActive = false;
				return;
			}
			
			if (Game.Input.SpecialAction.GetButtonDown(true, "shape_nigiri"))
			{
				shapingInputActive = true;
			}
			else if(Game.Input.SpecialAction.GetButtonUp(false, ""))
			{
				shapingInputActive = false;
			}
			
			if (shapingInputActive)
			{
				nigiri.PerformShape();
			}
		}

		private bool HandleSelectingPartForAttaching()
		{
			var clickable = HoveredClickable;

			if (clickable == null)
			{
				return false;
			}

			// Only clickables with a NigiriComponent can start decorating, and that component's
			// Type picks the next state.
			if (!clickable.gameObject.TryGetComponent<NigiriComponent>(out var createStation))
			{
				return false;
			}
			
			// The stand-level check and the clickable-level check must both pass before the left
			// click is read.
			if(NigiriStandHelpers.CanUseComponentOnStand(createStation.Type, Stand) && NigiriStandHelpers.CanUseClickableToChangeState(createStation.Type, clickable))
			{
				if (Game.Input.LeftClick.GetButtonDown(true, "decorate_with_this"))
				{
					ChangeStateUsingClickable(createStation.Type, clickable);
					return true;
				}
			}

			return false;
		}

		private void ChangeStateUsingClickable(NigiriComponent.ComponentType componentType,
			Clickable clickable)
		{
			switch (componentType)
			{
				case NigiriComponent.ComponentType.Sashimi:
					fsm.ChangeState(new NigiriSashimiDecoratingState(fsm, context,
						NigiriStandHelpers.GetProductDecorationStateInput(clickable)));
					break;
				case NigiriComponent.ComponentType.Nori:
					fsm.ChangeState(new NigiriNoriDecoratingState(fsm, context,
						NigiriStandHelpers.GetProductDecorationStateInput(clickable)));
					break;
				case NigiriComponent.ComponentType.Wasabi:
					// Wasabi and rice pass the clickable cast to BlobProductPart; sashimi and nori
					// build a ProductDecorationInput from it.
					fsm.ChangeState(new NigiriWasabiDecoratingState(fsm, context, (BlobProductPart) clickable));
					break;
				case NigiriComponent.ComponentType.Rice:
					fsm.ChangeState(new NigiriCreateState(fsm, context, (BlobProductPart) clickable));
					break;
				// Invalid and unknown types throw.
				case NigiriComponent.ComponentType.Invalid:
				default:
					throw new System.ArgumentOutOfRangeException();
			}
		}

		private bool HandleExiting()
		{
			if (Game.Input.RightClick.GetButtonDown(true, "pizza_exit_decorate"))
			{
				Exit();
				return true;
			}

			return false;
		}
	}
}
