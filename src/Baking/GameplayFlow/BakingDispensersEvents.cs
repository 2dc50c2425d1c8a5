/*
 * Event hub for dispenser interactions. For both loose-product dispensers and cake-covering
 * dispensers it exposes hovered, changed, clicked and setup-opened events, plus one event for a
 * covering definition instance picked in a menu. Each Notify method raises its matching event with
 * the given object and does nothing when there are no subscribers. The loose-product and
 * cake-covering events come in parallel pairs, so a listener that cares about both kinds of
 * dispenser subscribes to both events of a pair.
 */
using System;


namespace Baking.GameplayFlow
{
    public class BakingDispensersEvents
    {
        public event Action<LooseProductsDispenser> LooseProductDispenserHovered;
        public event Action<CakeCoveringDispenser> CakeCoveringDispenserHovered;
        public event Action<LooseProductsDispenser> LooseProductDispenserChanged;
        public event Action<CakeCoveringDispenser> CakeCoveringDispenserChanged;
        public event Action<LooseProductsDispenser> LooseProductDispenserClicked;
        public event Action<CakeCoveringDispenser> CakeCoveringDispenserClicked;
        public event Action<LooseProductsDispenser> LooseProductDispenserSetupOpened;
        public event Action<CakeCoveringDispenser> CakeCoveringDispenserSetupOpened;
        /// <summary>
        /// Unlike the others, this event carries the chosen definition instance rather than a
        /// dispenser.
        /// </summary>
        public event Action<CakeCoveringDefinitionInstance>
            CakeCoveringDefinitionInstanceMenuSelected;

        /// <summary>
        /// The argument is forwarded unchanged, including null, and no state is kept between
        /// notifications.
        /// </summary>
        public void NotifyLooseProductDispenserHovered(
            LooseProductsDispenser looseProductsDispenser)
            => LooseProductDispenserHovered?.Invoke(looseProductsDispenser);

        public void NotifyCakeCoveringDispenserHovered(
            CakeCoveringDispenser CakeCoveringDispenser)
            => CakeCoveringDispenserHovered?.Invoke(CakeCoveringDispenser);

        public void NotifyLooseProductDispenserChanged(
            LooseProductsDispenser looseProductsDispenser)
            => LooseProductDispenserChanged?.Invoke(looseProductsDispenser);

        public void NotifyCakeCoveringDispenserChanged(
            CakeCoveringDispenser CakeCoveringDispenser)
            => CakeCoveringDispenserChanged?.Invoke(CakeCoveringDispenser);

        public void NotifyLooseProductDispenserClicked(
            LooseProductsDispenser looseProductsDispenser)
            => LooseProductDispenserClicked?.Invoke(looseProductsDispenser);

        public void NotifyCakeCoveringDispenserClicked(
            CakeCoveringDispenser CakeCoveringDispenser)
            => CakeCoveringDispenserClicked?.Invoke(CakeCoveringDispenser);

        public void NotifyLooseProductDispenserSetupOpened(
            LooseProductsDispenser looseProductsDispenser)
            => LooseProductDispenserSetupOpened?.Invoke(looseProductsDispenser);

        public void NotifyCakeCoveringDispenserSetupOpened(
            CakeCoveringDispenser CakeCoveringDispenser)
            => CakeCoveringDispenserSetupOpened?.Invoke(CakeCoveringDispenser);

        /// <summary>
        /// Listeners receive exactly the instance passed in.
        /// </summary>
        public void NotifyCakeCoveringDefinitionInstanceMenuSelected(
            CakeCoveringDefinitionInstance definitionInstance)
            => CakeCoveringDefinitionInstanceMenuSelected?.Invoke(definitionInstance);
    }
}
