/*
 * Setup element that copies three mixer lock flags (clear, block, begin) onto every pizza dough
 * machine in the kitchen object container, overwriting whatever values those locks held before.
 */
using Pizza;
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTSSetPizzaDoughMachineLocks : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        [SerializeField]
        private bool clearMixerLock;
        [SerializeField]
        private bool blockMixerLock;
        [SerializeField]
        private bool beginMixerLock;
        
        [ContextMenu("Apply")]
        public void Apply()
        {
            // Without a kitchen container there is nothing to lock, so Apply does nothing.
            if (Game.KitchenServices?.ObjectContainer == null)
            {
                return;
            }

            foreach (PizzaDoughMachine doughMachine in Game.KitchenServices.ObjectContainer.GetObjects<PizzaDoughMachine>(false))
            {
                doughMachine.ClearMixerLock = clearMixerLock;
                doughMachine.BlockMixerLock = blockMixerLock;
                doughMachine.BeginMixerLock = beginMixerLock;
            }
        }
    }
}
