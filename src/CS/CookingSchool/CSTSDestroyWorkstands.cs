/*
 * A setup step, also usable on first play, that knocks out the workstands whose id is in
 * standsToDestroy by setting their health to zero.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTSDestroyWorkstands : MonoBehaviour, IFirstPlaySetupElement, ICookSchoolTaskSetupElement
    {
        [SerializeField]
        private bool applyAfterLoad;

        public List<int> standsToDestroy;

        /// <summary>
        /// Every Apply refills this with all active workstands in the scene.
        /// </summary>
        private List<WorkStand> allWorkStands = new List<WorkStand>();

        public bool ApplyAfterLoad
        {
            get
            {
                return applyAfterLoad;
            }
            set
            {
                applyAfterLoad = value;
            }
        }

        public void Apply()
        {
            allWorkStands = Object.FindObjectsOfType<WorkStand>().ToList();
            foreach (WorkStand workStand in allWorkStands)
            {
                if (standsToDestroy.Contains(workStand.id))
                {
                    DestructibleBase component = workStand.GetComponent<DestructibleBase>();
                    // Stands without a DestructibleBase are skipped and stay intact.
                    if (component != null)
                    {
                        // Only the health is zeroed; whatever happens next is left to the
                        // destructible component.
                        component.CurrentHP = 0f;
                    }
                }
            }
        }
    }
}
