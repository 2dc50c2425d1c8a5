/*
 * Sashimi decorating: shows an attach hologram for the product id on the selected nigiri. On
 * attach it fixes the part onto the nigiri and notifies the stand. It repeats with a similar part
 * when one was found. Only nigiri that report CanAttach can be selected.
 */
using JetBrains.Annotations;
using LanleTix;
using static LanleTix.FSM;

namespace Sushi.NigiriCreation
{
    [UsedImplicitly]
    public class NigiriSashimiDecoratingState : NigiriProductDecoratingState
    {
        protected override NigiriComponent.ComponentType ComponentType => NigiriComponent.ComponentType.Sashimi;

        public NigiriSashimiDecoratingState(FSM fsm, CreationStateContext context, ProductDecorationInput inputSettings)
            : base(fsm, context, inputSettings)
        {
        }

        protected override void OnEnterHighlight(Nigiri selectedNigiri)
        {
            base.OnEnterHighlight(selectedNigiri);
            selectedNigiri.ShowAttachHologram(inputSettings.ProductId);
        }

        protected override void OnExitHighlight(Nigiri selectedNigiri)
        {
            base.OnExitHighlight(selectedNigiri);
            selectedNigiri.HideAttachHologram();
        }

        protected override void OnSelectedNigiriChanged(Nigiri from, Nigiri to)
        {
            from.HideAttachHologram();
            to.ShowAttachHologram(inputSettings.ProductId);
        }

        protected override void TransitionToTheSameState(ProductPart suggestedPart)
        {
            // A similar part found before the move becomes a SelectedProductPart source, so it is
            // the next one outlined and used. With none, the next state uses the AnyPossible
            // source for the same id.
            var input = suggestedPart != null
                ? ProductDecorationInput.GetUseSelectedProduct(suggestedPart)
                : ProductDecorationInput.GetUseAny(inputSettings.ProductId);

            fsm.ChangeState(new NigiriSashimiDecoratingState(fsm, context, input));
        }

        protected override void HandleAttaching(Nigiri nigiri, ProductPart productPart)
        {
            // The part itself becomes part of the nigiri; unlike nori, it is not destroyed here.
            nigiri.AttachProductPart(productPart, true);
            // The stand is notified after each attach.
            Stand.NotifyProductPlacedOnNigiri(nigiri);
        }

        protected override bool IsNigiriValidForSelection_internal(Nigiri nigiri)
        {
            return IsNigiriValidForSelection(nigiri);
        }
        
        public static bool IsNigiriValidForSelection(Nigiri nigiri)
        {
            return nigiri.CanAttach();
        }
    }
}
