/*
 * Shared flow for decorating a nigiri with a product part. The constructor picks which clickable
 * to outline from the source type. Each update lets the player switch between valid nigiri,
 * attach, or cancel back to shaping. Attaching takes a part from the chosen source and moves it
 * through ActionsManager to a temporary spawn point at the nigiri's attach position. When the part
 * arrives, the subclass applies it and the state either repeats through TransitionToTheSameState
 * or returns to shaping.
 */
using JetBrains.Annotations;
using LanleTix;
using static LanleTix.FSM;

namespace Sushi.NigiriCreation
{
	[UsedImplicitly]
	public abstract class NigiriProductDecoratingState : NigiriCreationState
	{
		/// <summary>
		/// Chosen once in the constructor; it is outlined on enter and un-outlined on exit.
		/// </summary>
		private readonly Clickable highlightActiveClickable;
		/// <summary>
		/// Set when a placement starts and never cleared here; the state is replaced from the
		/// move's success callback.
		/// </summary>
		private bool isDuringPlacing;

		protected readonly ProductDecorationInput inputSettings;

		protected abstract NigiriComponent.ComponentType ComponentType { get; }

		protected NigiriProductDecoratingState(FSM fsm, CreationStateContext context, ProductDecorationInput inputSettings)
			: base(fsm, context)
		{
			this.inputSettings = inputSettings;
			// GetProvider indexes a dictionary, so a product id with no provider throws
			// KeyNotFoundException here.
			var provider = context.Products.GetProvider(inputSettings.ProductId);

			switch (this.inputSettings.ProductSource)
			{
				case ProductSourceType.SelectedProductPart:
					highlightActiveClickable = inputSettings.SelectedProductPart;
					break;
				case ProductSourceType.FromSpawner:
					highlightActiveClickable = provider.Spawner;
					break;
				case ProductSourceType.AnyPossible:
					// AnyPossible outlines an existing instance if there is one (peeked, not
					// removed) and otherwise the spawner, matching what AttachProduct will use.
					highlightActiveClickable = provider.HasExistingInstance()
						? (Clickable) provider.PeekExistingInstance()
						: provider.Spawner;
					break;
				default:
					throw new System.ArgumentOutOfRangeException();
			}
		}

		protected abstract void TransitionToTheSameState(ProductPart suggestedPart);
		protected abstract void HandleAttaching(Nigiri nigiri, ProductPart productPart);

		protected override void OnEnterHighlight(Nigiri selectedNigiri)
		{
			highlightActiveClickable.ShowOutline(true);
		}

		protected override void OnExitHighlight(Nigiri selectedNigiri)
		{
			highlightActiveClickable.ShowOutline(false);
		}

		public override void OnUpdate()
		{
			if (isDuringPlacing)
			{
				return;
			}

			Stand.InteractionComponent.HandleSwitchingSelectedNigiri(IsNigiriValidForSelection_internal);

			if (Game.Input.SpecialAction.GetButtonDown(true, "nigiri_attach_product"))
			{
				AttachProduct();
			}
			
			if (Game.Input.RightClick.GetButtonDown(true, "cancel_decorating"))
			{
				fsm.ChangeState(new NigiriShapingState(fsm, context));
			}
		}

		private void AttachProduct()
		{
			var provider = context.Products.GetProvider(inputSettings.ProductId);

			switch (inputSettings.ProductSource)
			{
				case ProductSourceType.SelectedProductPart:
					// The part is removed from the provider before the move, so it no longer
					// counts as an existing instance.
					provider.RemoveExistingInstance(inputSettings.SelectedProductPart);
					Attach(inputSettings.SelectedProductPart);
					break;
				case ProductSourceType.FromSpawner:
					// Attach is passed as the callback that receives the newly created instance.
					provider.CreateInstance(Attach);
					break;
				case ProductSourceType.AnyPossible:
					if (provider.HasExistingInstance())
					{
						// Pop takes the same instance the constructor peeked and outlined.
						Attach(provider.PopExistingInstance());
					}
					else
					{
						provider.CreateInstance(Attach);
					}

					break;
				default:
					throw new System.ArgumentOutOfRangeException();
			}
		}

		private void Attach(ProductPart productPart)
		{
			isDuringPlacing = true;
			var nigiri = Stand.InteractionComponent.GetSelectedNigiri();
			var localPos = nigiri.GetAttachableLocalPosition(productPart);
			// TransformPoint converts the nigiri-local attach position to world space for the
			// temporary spawn point.
			var spawnPoint = SpawnPoint.CreateTemporarySpawnPointDestroyedOnRegisterMovable(
				nigiri.transform.TransformPoint(localPos));

			var provider = context.Products.GetProvider(inputSettings.ProductId);
			// The search runs before the move, over the provider's remaining parts. In the
			// selected and popped cases the attached part has already been removed from that list.
			SushiProductComparisonHelpers.TryFindSimilarProduct(productPart, provider.ExistingParts, out var similarPart);

			Singleton<ActionsManager>.Me.Move(productPart, spawnPoint,
				() =>
				{
					// The subclass applies the part first, so the transition check sees the stand
					// after the attach.
					HandleAttaching(nigiri, productPart);
					TransitionToNextState(similarPart);
				},
				() => { UnityEngine.Debug.LogError("this move should never fail"); });
		}

		private void TransitionToNextState(ProductPart suggestedPart)
		{
			var provider = context.Products.GetProvider(inputSettings.ProductId);
			// The state repeats only if the component is still usable on the stand and another
			// part is available, either a similar one or a creatable one. Otherwise it goes to
			// shaping.
			if (NigiriStandHelpers.CanUseComponentOnStand(ComponentType, Stand))
			{
				if (suggestedPart != null || provider.CanCreateInstance())
				{
					TransitionToTheSameState(suggestedPart);
					return;
				}
			}

			fsm.ChangeState(new NigiriShapingState(fsm, context));
		}
	}
}
