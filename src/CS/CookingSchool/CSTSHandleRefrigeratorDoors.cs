/*
 * A setup step that opens or closes the refrigerator doors according to Open.
 */
using UnityEngine;

namespace CS.CookingSchool
{
    internal class CSTSHandleRefrigeratorDoors : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        private Refrigerator frige;

        public bool Open;

        public void Apply()
        {
            // The refrigerator is looked up again if Start found none or it has been destroyed. If
            // there is no refrigerator at all, Apply does nothing.
            if (frige == null)
            {
                FindFrige();
            }
            if (frige != null)
            {
                frige.TriggerDoors(Open);
            }
        }

        private void FindFrige()
        {
            frige = Object.FindObjectOfType<Refrigerator>();
        }

        private void Start()
        {
            FindFrige();
        }
    }
}
