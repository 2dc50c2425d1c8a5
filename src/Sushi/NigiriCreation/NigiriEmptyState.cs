/*
 * Minimal state that only waits for a right-click press and then leaves through the base Exit. It
 * does not read or change the stand.
 */
using JetBrains.Annotations;
using LanleTix;
using static LanleTix.FSM;

namespace Sushi.NigiriCreation
{
    [UsedImplicitly]
    public class NigiriEmptyState : State
    {
        private readonly CreationStateContext context;
        
        public NigiriEmptyState(FSM fsm, CreationStateContext context) : base(fsm)
        {
            this.context = context;
        }
        
        public override void OnUpdate()
        {
            HandleExiting();
        }
        
        private void HandleExiting()
        {
            if (Game.Input.RightClick.GetButtonDown(true, "pizza_exit_decorate"))
            {
                // Exit is the base State member; this state adds nothing around it.
                Exit();
            }
        }
    }
}
