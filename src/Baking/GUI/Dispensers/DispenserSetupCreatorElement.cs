/*
 * Fills the list entry for a customizable covering definition. It sets the definition's name and a
 * description chosen by covering type, and the window places this entry first in the list.
 */
using TMPro;
using UnityEngine;

namespace Baking.GUI.Dispensers
{
    public class DispenserSetupCreatorElement : DispenserSetupElementBase
    {
        [SerializeField]
        private string frostingDescriptionLocID = "DLC_CC_frst_cst_dsc";
        [SerializeField]
        private string icingDescriptionLocID = "DLC_CC_icing_cst_dsc";

        [SerializeField]
        private AutoLocalizedText descriptionLabel;

        public void SetData(CakeCoveringDefinitionInstance cakeCoveringDefinitionInstance)
        {
            CakeCoveringDefinitionInstance = cakeCoveringDefinitionInstance;
            SetNameLabel(CakeCoveringDefinitionInstance.OriginalDefinition.LocID);
            // Icing picks the icing description. Every other type, frosting included, uses the
            // frosting one.
            SetDescriptionLabel(cakeCoveringDefinitionInstance.CakeCoveringType == CakeCoveringType.Icing ? icingDescriptionLocID : frostingDescriptionLocID);
        }

        private void SetNameLabel(string locID)
        {
            if (nameLabel != null)
            {
                nameLabel.text = locID;
            }
        }

        private void SetDescriptionLabel(string locID)
        {
            if (descriptionLabel != null)
            {
                descriptionLabel.text = locID;
            }
        }
    }
}
