/*
 * Tutorial highlight for a recipe, with Apply exposed in the inspector context menu; it adds
 * nothing to the base behaviour.
 */
using CS.CookingSchool;
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI
{
    public class CSTSShelterTutorialRecipeHighlight :
        CSTSUIHighlightBase<UIShelterTutorialRecipeHighlightData>
    {
        [ContextMenu("Apply")]
        public override void Apply()
        {
            base.Apply();       
        }
    }
}
