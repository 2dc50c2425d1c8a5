/*
 * Relays cake interactions and cake edits to listeners. Whoever changes a cake calls the matching
 * Notify method, which raises the event for that subject with the cake. If nobody has subscribed,
 * the call does nothing. Seven events carry the Cake itself; the covering-hover event carries a
 * CakeCovering instead.
 */
using System;

namespace Baking.GameplayFlow
{
    public class BakingCakeEvents
    {
        public event Action<Cake> CakeHovered;
        public event Action<Cake> CakeStackChanged;
        public event Action<Cake> CakeToppingChanged;
        public event Action<Cake> CakeCoveringChanged;
        public event Action<Cake> CakeItemDecorationChanged;
        public event Action<Cake> CakeFillingChanged;
        public event Action<Cake> CakeCreamDecorationChanged;
        public event Action<CakeCovering> CakeCoveringHovered;

        /// <summary>
        /// The null-conditional invoke turns a notification with no subscribers into a no-op rather
        /// than an exception.
        /// </summary>
        public void NotifyCakeHovered(Cake cake) => CakeHovered?.Invoke(cake);
        public void NotifyCakeStackChanged(Cake cake) => CakeStackChanged?.Invoke(cake);
        public void NotifyCakeToppingChanged(Cake cake) => CakeToppingChanged?.Invoke(cake);
        public void NotifyCakeCoveringChanged(Cake cake) => CakeCoveringChanged?.Invoke(cake);
        public void NotifyCakeItemDecorationChanged(Cake cake) => CakeItemDecorationChanged?.Invoke(cake);
        public void NotifyCakeFillingChanged(Cake cake) => CakeFillingChanged?.Invoke(cake);
        public void NotifyCakeCreamDecorationChanged(Cake cake) => CakeCreamDecorationChanged?.Invoke(cake);
        public void NotifyCakeCoveringHovered(CakeCovering cakeCovering) => CakeCoveringHovered?.Invoke(cakeCovering);
    }
}
