/*
 * Nori decorating: shows a nori hologram on the selected nigiri and, on attach, wraps nori around
 * it and destroys the nori part. Only nigiri that report CanWrapNori can be selected.
 */
using JetBrains.Annotations;
using UnityEngine;
using LanleTix;
using static LanleTix.FSM;

namespace Sushi.NigiriCreation
{
    [UsedImplicitly]
    public class NigiriNoriDecoratingState : NigiriProductDecoratingState
    {
        protected override NigiriComponent.ComponentType ComponentType => NigiriComponent.ComponentType.Nori;

        public NigiriNoriDecoratingState(FSM fsm, CreationStateContext context, ProductDecorationInput inputSettings)
            : base(fsm, context, inputSettings)
        {
        }

        protected override void OnEnterHighlight(Nigiri selectedNigiri)
        {
            base.OnEnterHighlight(selectedNigiri);
            selectedNigiri.ShowNoriHologram();
        }

        protected override void OnExitHighlight(Nigiri selectedNigiri)
        {
            base.OnExitHighlight(selectedNigiri);
            selectedNigiri.HideNoriHologram();
        }

        protected override void OnSelectedNigiriChanged(Nigiri from, Nigiri to)
        {
            from.HideNoriHologram();
            to.ShowNoriHologram();
        }

        protected override void TransitionToTheSameState(ProductPart suggestedPart)
        {
            // The suggested part is not used. The next state always uses the AnyPossible source
            // for the same product id, so the next nori comes from an existing instance or from
            // the spawner.
            fsm.ChangeState(new NigiriNoriDecoratingState(fsm, context, ProductDecorationInput.GetUseAny(inputSettings.ProductId)));
        }

        protected override void HandleAttaching(Nigiri nigiri, ProductPart productPart)
        {
            nigiri.WrapNori();
            // The part's object is destroyed after wrapping, whereas sashimi is kept as an
            // attached part.
            Object.Destroy(productPart.gameObject);
        }

        protected override bool IsNigiriValidForSelection_internal(Nigiri nigiri)
        {
            return IsNigiriValidForSelection(nigiri);
        }
        
        /// <summary>
        /// Public and static, so the check can be called without a state instance.
        /// </summary>
        public static bool IsNigiriValidForSelection(Nigiri nigiri)
        {
            return nigiri.CanWrapNori();
        }
    }
}
