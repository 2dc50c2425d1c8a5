/*
 * Tutorial highlight for pinning a recipe, with Apply exposed in the inspector context menu; it
 * adds nothing to the base behaviour.
 */
using CS.CookingSchool;
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI
{
    public class CSTSShelterTutorialPinRecipeHighlight :
        CSTSUIHighlightBase<UIShelterTutorialPinRecipeHighlightData>
    {
        [ContextMenu("Apply")]
        public override void Apply()
        {
            base.Apply();          
        }
    }
}
