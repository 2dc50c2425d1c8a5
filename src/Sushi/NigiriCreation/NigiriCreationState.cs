/*
 * Abstract base for creation states that act on one selected nigiri of the stand. OnEnter sets the
 * initial selection with the subclass's validity predicate, subscribes to selection changes and
 * highlights the selection. OnExit unsubscribes and removes that highlight. Subclasses that
 * override OnEnter or OnExit must call the base methods to keep the subscription balanced.
 */
using JetBrains.Annotations;
using LanleTix;
using static LanleTix.FSM;

namespace Sushi.NigiriCreation
{
    [UsedImplicitly]
    public abstract class NigiriCreationState : State
    {
        protected readonly CreationStateContext context;
        public CreationStateContext Context => context;

        protected NigiriCreationStand Stand => context.Stand;
        protected ProductProviderCollection Products => context.Products;
        protected NigiriStandInteractionComponent StandInteractionComponent => Stand.InteractionComponent;
        protected Clickable HoveredClickable => Stand.InteractionComponent.CurrentHoveredClickable;

        protected NigiriCreationState(FSM fsm, CreationStateContext context) : base(fsm)
        {
            this.context = context;
        }

        public override void OnEnter()
        {
            // The selection is set before subscribing, so this initial choice does not raise
            // OnSelectedNigiriChanged here.
            Stand.InteractionComponent.SetInitialSelectedNigiri(IsNigiriValidForSelection_internal);
            Stand.InteractionComponent.SelectedNigiriChanged += OnSelectedNigiriChanged;
            OnEnterHighlight(Stand.InteractionComponent.GetSelectedNigiri());
        }

        public override void OnExit()
        {
            Stand.InteractionComponent.SelectedNigiriChanged -= OnSelectedNigiriChanged;
            // The highlight is removed from whatever nigiri is selected at exit time, which may
            // differ from the one highlighted on enter.
            OnExitHighlight(Stand.InteractionComponent.GetSelectedNigiri());
        }

        protected abstract void OnEnterHighlight(Nigiri selectedNigiri);
        protected abstract void OnExitHighlight(Nigiri selectedNigiri);
        protected abstract void OnSelectedNigiriChanged(Nigiri from, Nigiri to);
        protected abstract bool IsNigiriValidForSelection_internal(Nigiri nigiri);
    }
}
