/*
 * Saves and restores the dough machine's process state. BeforeSave copies the machine's state,
 * timer, dough ingredients, danger flag, cage rotation and load list from the machine found in the
 * kitchen object container. AfterLoad writes them back. For a machine caught mid-process, it sets
 * the preceding state and calls the matching begin method so the process runs again. Nothing is
 * copied when the services or the machine are absent, and the pack carries no binary data.
 */
using System.Collections.Generic;

namespace Pizza
{
    using UnityEngine;

    public class PizzaDoughMachineSave : ISavePack
    {
        public PizzaDoughMachineState MachineState;
        public float MixingProcessTime;
        /// <summary>
        /// Assigned straight from the machine, so the pack refers to the same dictionary instance;
        /// the same holds for CurrentLoadWithVolume.
        /// </summary>
        public Dictionary<int, float> DoughIngriedients;
        public bool IncludeDangerousObjects;
        public Quaternion CageRotation;
        public List<int> CurrentLoadWithVolume;

        public void AfterLoad()
        {
            var pizzaDoughMachine = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDoughMachine>();

            if (pizzaDoughMachine != null)
            {
                pizzaDoughMachine.MachineState = MachineState;
                pizzaDoughMachine.CurrentTimerValue = MixingProcessTime;
                pizzaDoughMachine.DoughIngredients = DoughIngriedients;
                pizzaDoughMachine.IncludeDangerousObjects = IncludeDangerousObjects;
                pizzaDoughMachine.CageRotation = CageRotation;
                pizzaDoughMachine.CurrentLoadWithVolume = CurrentLoadWithVolume;

                // Only these four exact flag combinations get extra handling. Any other state is
                // left as restored, with nothing restarted.
                switch (pizzaDoughMachine.MachineState)
                {
                    // Idle and blocked: only the cage is closed again.
                    case PizzaDoughMachineState.Idle | PizzaDoughMachineState.Blocked:
                        pizzaDoughMachine.CloseCage();
                        break;

                    // Interrupted mixing: the state steps back to Idle | Blocked, then mixing
                    // begins again and the cage closes.
                    case PizzaDoughMachineState.Blocked | PizzaDoughMachineState.Mixing:
                        pizzaDoughMachine.MachineState = PizzaDoughMachineState.Idle | PizzaDoughMachineState.Blocked;
                        pizzaDoughMachine.BeginProcessOfCreatingDough();
                        pizzaDoughMachine.CloseCage();

                        break;

                    // Interrupted dividing: the state steps back to Blocked | Mixing, and dividing
                    // restarts with the saved ingredients and danger flag.
                    case PizzaDoughMachineState.Blocked | PizzaDoughMachineState.Dividing:
                        pizzaDoughMachine.MachineState = PizzaDoughMachineState.Blocked | PizzaDoughMachineState.Mixing;
                        pizzaDoughMachine.BeginProcessOfDividingDough(DoughIngriedients, IncludeDangerousObjects);

                        pizzaDoughMachine.CloseCage();
                        break;

                    // Interrupted cleaning: the state steps back to Idle | Unblocked before
                    // cleaning restarts. The cage is not closed in this case.
                    case PizzaDoughMachineState.Unblocked | PizzaDoughMachineState.Cleaning:
                        pizzaDoughMachine.MachineState = PizzaDoughMachineState.Idle | PizzaDoughMachineState.Unblocked;
                        pizzaDoughMachine.BeginProcessOfCleaningMixerContainer();

                        break;
                }
            }
        }

        public void BeforeSave()
        {
            var machine = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDoughMachine>();

            if (machine!=null)
            {
                MachineState = machine.MachineState;
                MixingProcessTime = machine.CurrentTimerValue;
                DoughIngriedients = machine.DoughIngredients;
                IncludeDangerousObjects = machine.IncludeDangerousObjects;
                CageRotation = machine.CageRotation;
                CurrentLoadWithVolume = machine.CurrentLoadWithVolume;
            }
        }

        /// <summary>
        /// Returning false, with int.MinValue and null data, reports that the pack has no binary
        /// part.
        /// </summary>
        public bool BinaryData(out int id, out byte[] data)
        {
            data = null;
            id = int.MinValue;
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data)
        {
        }
    }
}
