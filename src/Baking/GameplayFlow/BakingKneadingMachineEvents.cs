/*
 * Gives kneading machine stands one place to announce a switch click, the machine turning on, a
 * broken tool, and finished dough or batter. Each Notify method raises its matching event with the
 * stand that caused it, and listeners subscribe only to the events they need.
 */
namespace Baking.GameplayFlow
{
    public class BakingKneadingMachineEvents
    {
        public event System.Action<KneadingMachineStand> KneadingMachineSwitchClicked;
        public event System.Action<KneadingMachineStand> KneadingMachineTurnedOn;
        public event System.Action<KneadingMachineStand> KneadingMachineToolBroken;
        public event System.Action<KneadingMachineStand> KneadingMachineDoughMade;
        public event System.Action<KneadingMachineStand> KneadingMachineBatterMade;

        /// <summary>
        /// Because the event is raised with ?.Invoke, a call with no subscribers does nothing.
        /// Handlers run at once on the caller in subscription order, so an exception in one skips
        /// the rest and reaches the caller.
        /// </summary>
        public void NotifyKneadingMachineSwitchClicked(KneadingMachineStand kneadingMachineStand)
        {
            KneadingMachineSwitchClicked?.Invoke(kneadingMachineStand);
        }

        public void NotifyKneadingMachineTurnedOn(KneadingMachineStand kneadingMachineStand)
        {
            KneadingMachineTurnedOn?.Invoke(kneadingMachineStand);
        }

        public void NotifyKneadingMachineToolBroken(KneadingMachineStand kneadingMachineStand)
        {
            KneadingMachineToolBroken?.Invoke(kneadingMachineStand);
        }

        public void NotifyKneadingMachineDoughMade(KneadingMachineStand kneadingMachineStand)
        {
            KneadingMachineDoughMade?.Invoke(kneadingMachineStand);
        }

        public void NotifyKneadingMachineBatterMade(KneadingMachineStand kneadingMachineStand)
        {
            KneadingMachineBatterMade?.Invoke(kneadingMachineStand);
        }
    }
}
