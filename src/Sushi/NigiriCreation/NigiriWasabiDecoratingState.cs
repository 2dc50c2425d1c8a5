/*
 * Adds a fixed number of grams of wasabi per press to the selected nigiri, taking it from one
 * wasabi blob. After each press the state re-enters itself with a blob that still holds enough, or
 * returns to shaping. Right click cancels to shaping. Only nigiri that report CanAddWasabi can be
 * selected.
 */
using JetBrains.Annotations;
using LanleTix;
using static LanleTix.FSM;

namespace Sushi.NigiriCreation
{
    /// <summary>
    /// This is created for enabling user to add wasabi to already places nigiris.
    /// </summary>
    [UsedImplicitly]
    public class NigiriWasabiDecoratingState : NigiriCreationState
    {
        private readonly BlobProductPart wasabiBlob;
        /// <summary>
        /// Null when no provider exists for the blob's ID, because TryGetProvider wraps
        /// Dictionary.TryGetValue; each use goes through ?.
        /// </summary>
        private readonly ContextProductProvider wasabiProvider;
        /// <summary>
        /// Read from the configuration on every access.
        /// </summary>
        private float GramsPerDecoration => Game.Configurations.Sushi.Nigiri.WasabiGramsPerOneNigiriDecoration;

        public NigiriWasabiDecoratingState(FSM fsm, CreationStateContext context, BlobProductPart wasabiBlob) :
            base(fsm, context)
        {
            this.wasabiBlob = wasabiBlob;
            Products.TryGetProvider(wasabiBlob.ID, out wasabiProvider);
        }


        protected override void OnEnterHighlight(Nigiri selectedNigiri)
        {
            selectedNigiri.ShowOutline(true);
        }

        protected override void OnExitHighlight(Nigiri selectedNigiri)
        {
            selectedNigiri.ShowOutline(false);
        }

        protected override void OnSelectedNigiriChanged(Nigiri from, Nigiri to)
        {
            from.ShowOutline(false);
            to.ShowOutline(true);
        }

        public override void OnUpdate()
        {
            // Switching runs before the selection is read, so input acts on the nigiri selected
            // this frame.
            Stand.InteractionComponent.HandleSwitchingSelectedNigiri(IsNigiriValidForSelection_internal);
            
            Nigiri selectedNigiri = Stand.InteractionComponent.GetSelectedNigiri();

            // Cancel takes precedence; because of the else-if, at most one of the two actions runs
            // per frame.
            if (Game.Input.RightClick.GetButtonDown(true, "cancel_decorating"))
            {
                fsm.ChangeState(new NigiriShapingState(fsm, context));
            }
            else if (Game.Input.SpecialAction.GetButtonDown(true, "DLC_Sushi_nigiriAddWasabi"))
            {
                AddWasabi(selectedNigiri);
                TransitionStates();
            }
        }

        private void TransitionStates()
        {
            // The current blob is reused while it holds at least one portion; otherwise the first
            // provider blob with enough is used, or null. For example, with 2 grams per
            // decoration, a blob holding 5 is reused, while one holding 1.5 gives way to another
            // blob holding 2 or more.
            BlobProductPart nextWasabi = wasabiBlob.stats.quantity >= GramsPerDecoration
                ? wasabiBlob
                : wasabiProvider?.GetFirstOrDefault(x => x.stats.quantity >= GramsPerDecoration) as BlobProductPart;

            // Re-entering needs both a usable blob and the wasabi component still being usable on
            // the stand.
            if (nextWasabi != null && NigiriStandHelpers.CanUseComponentOnStand(
                NigiriComponent.ComponentType.Wasabi, Stand))
            {
                fsm.ChangeState(new NigiriWasabiDecoratingState(fsm, context, nextWasabi));
                return;
            }
                
            fsm.ChangeState(new NigiriShapingState(fsm, context));
        }

        private void AddWasabi(Nigiri selectedNigiri)
        {
            // The nigiri receives stats built with CloneMass from the blob's stats for the
            // configured grams, before that mass is taken from the blob.
            selectedNigiri.AddWasabi(wasabiBlob.stats.CloneMass(GramsPerDecoration), true);
            BlobProductHelpers.RemoveMassFromBlob(wasabiBlob, GramsPerDecoration, out bool hideOutlineNeeded);
            if (hideOutlineNeeded)
            {
                // The blob leaves the provider's existing instances when the helper flags it.
                wasabiProvider?.RemoveExistingInstance(wasabiBlob);
            }
        }

        protected override bool IsNigiriValidForSelection_internal(Nigiri nigiri)
        {
            return IsNigiriValidForSelection(nigiri);
        }

        public static bool IsNigiriValidForSelection(Nigiri nigiri)
        {
            return nigiri.CanAddWasabi();
        }
    }
}
