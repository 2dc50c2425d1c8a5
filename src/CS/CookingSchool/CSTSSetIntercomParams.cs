/*
 * Setup step that writes its text parameters into one communicate of a CSTSIntercom, so that
 * intercom passes them along when it shows its communicates. SetTextParams lets code replace the
 * parameters before Apply runs.
 */
namespace CS.CookingSchool
{
    using System;
    using UnityEngine;
    
    public class CSTSSetIntercomParams : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        [SerializeField] CSTSIntercom targetIntercom;
        [SerializeField] int targetCommunicate;
        public string[] textParams;
        
        public void Apply()
        {
            try
            {            
                // The List indexer throws ArgumentOutOfRangeException when targetCommunicate is
                // negative or not below the count; it is logged with this object's hierarchy path
                // instead of propagating.
                targetIntercom.communicates[targetCommunicate].textParams = textParams;
            }
            catch (ArgumentOutOfRangeException e)
            {
                Debug.LogError(e.Message + "\n" + gameObject.GetGameObjectPath());
            }
        }

        public void SetTextParams(params string[] textParams)
        {
            this.textParams = textParams;
        }
    }
}
