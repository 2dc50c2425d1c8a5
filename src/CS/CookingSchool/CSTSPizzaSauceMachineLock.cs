/*
 * Setup-or-finale element that pushes two serialized lock flags onto every pizza sauce machine in
 * the kitchen object container; AtFinale decides whether the owning task runs it at setup or at
 * finale.
 */
using Pizza;
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTSPizzaSauceMachineLock : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        [SerializeField]
        private bool bemarLockedState;
        [SerializeField]
        private bool machineLockedState;
        [SerializeField]
        private bool atFinale;

        public bool AtFinale => atFinale;
        
        [ContextMenu("Apply")]
        public void Apply()
        {
            // Does nothing when kitchen services or their object container are absent.
            if (Game.KitchenServices?.ObjectContainer == null)
            {
                return;
            }

            foreach (var element in Game.KitchenServices.ObjectContainer.GetObjects<PizzaSauceMachine>(false))
            {
                element.SetBemarInMachineLocked(bemarLockedState);
                element.MachineUseIsLocked = machineLockedState;
            }
        }
    }
}
