/*
 * Turns a plain callback into a debug tab. DrawContent invokes the action when there is one, and
 * CanDraw is true unless a predicate was given and returns false. DrawDebugAction exposes the
 * action so it can be matched when unregistering.
 */
using System;

namespace DebugOptions
{
    public class InjectableDebugDrawer : IInjectableDebugDrawer
    {
        private Func<bool> canDraw;

        private readonly Action drawDebugAction;
        
        public string DebugName { get; }
        
        public bool CanDraw => canDraw?.Invoke() ?? true;
        public Action DrawDebugAction => drawDebugAction;

        public InjectableDebugDrawer(Action action, string desiredDebugName, Func<bool> canDraw = null)
        {
            drawDebugAction = action;
            DebugName = desiredDebugName;
            this.canDraw = canDraw;
        }


        public void DrawContent()
        {
            drawDebugAction?.Invoke();
        }
    }
}
