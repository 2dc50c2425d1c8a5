/*
 * Connects the dough machine's three physical switches to its actions. Start subscribes the clear
 * and mix clicks and the blocker's on and off events to machine calls, and takes each switch's
 * CanClick from the machine. OnDestroy removes the same handlers. Starting a mix sets up the dough
 * ingredients before dough creation begins.
 */
namespace Pizza
{
    using UnityEngine;

    [RequireComponent(typeof(PizzaDoughMachine))]
    public class PizzaDoughMachineSwitches : MonoBehaviour
    {
        [SerializeField] Switch clearMixerContainerSwitch;
        [SerializeField] Switch blockDoughMachineSwitch;
        [SerializeField] Switch beginMixProcessSwitch;
        public PizzaDoughMachine PizzaDoughMachine { get; private set; }

        void Start()
        {
            // RequireComponent keeps the machine on this object, so the lookup finds it.
            PizzaDoughMachine = GetComponent<PizzaDoughMachine>(); ;

            clearMixerContainerSwitch.OnClick += ClearMixerContainer;
            blockDoughMachineSwitch.OnSwitchOn += BlockDoughMachineSwitchOn;
            blockDoughMachineSwitch.OnSwitchOff += BlockDoughMachineSwitchOff;
            beginMixProcessSwitch.OnClick += BeginMixProcess;

            clearMixerContainerSwitch.CanClick = PizzaDoughMachine.CanClear;
            beginMixProcessSwitch.CanClick = PizzaDoughMachine.CanMix;
            blockDoughMachineSwitch.CanClick = PizzaDoughMachine.CanSwitchBlocker;
        }

        void OnDestroy()
        {
            clearMixerContainerSwitch.OnClick -= ClearMixerContainer;
            blockDoughMachineSwitch.OnSwitchOn -= BlockDoughMachineSwitchOn;
            blockDoughMachineSwitch.OnSwitchOff -= BlockDoughMachineSwitchOff;
            beginMixProcessSwitch.OnClick -= BeginMixProcess;
        }

        void ClearMixerContainer()
        {
            PizzaDoughMachine.BeginProcessOfCleaningMixerContainer();
        }

        /// <summary>
        /// The switch locks itself and passes its own Unlock as the callback. It cannot be flipped
        /// again until the machine calls that callback.
        /// </summary>
        void BlockDoughMachineSwitchOn()
        {
            blockDoughMachineSwitch.Lock();
            PizzaDoughMachine.BlockMixerContainer(blockDoughMachineSwitch.Unlock);
        }

        void BlockDoughMachineSwitchOff()
        {
            // Same locking as switching on; the lock is released through the callback given to
            // UnblockMixerContainer.
            blockDoughMachineSwitch.Lock();
            PizzaDoughMachine.UnblockMixerContainer(blockDoughMachineSwitch.Unlock);
        }

        void BeginMixProcess()
        {
            PizzaDoughMachine.SetupDoughIngredients();
            PizzaDoughMachine.BeginProcessOfCreatingDough();
        }
    }
}
