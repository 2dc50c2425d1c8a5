/*
 * Setup element for first play and for cooking school that hands its product, container and tool
 * ID lists to the kitchen's box of stuff as the items to show during the tutorial. ApplyAfterLoad
 * tells the caller whether to run it after loading, and it can also be set from code.
 */
namespace CS.CookingSchool
{
    using System.Collections.Generic;
    using CS.GUI;
    using UnityEngine;
    
    public class CSTSShowInBoxOfStuffItems : MonoBehaviour, IFirstPlaySetupElement, ICookSchoolTaskSetupElement
    {
        [SerializeField] bool applyAfterLoad;
    
        [SerializeField] List<int> productIds;
        [SerializeField] List<int> containerIds;
        [SerializeField] List<int> toolIds;
    
        public bool ApplyAfterLoad
        {
            get => applyAfterLoad;
            set => applyAfterLoad = value;
        }
    
        public void Apply()
        {
            // All three lists are assigned together, so an empty list here sets an empty selection
            // for that kind of item.
            GUIKitchen.Me.boxOfStuff.productsToShowInTutorial = productIds;
            GUIKitchen.Me.boxOfStuff.containersToShowInTutorial = containerIds;
            GUIKitchen.Me.boxOfStuff.toolsToShowInTutorial = toolIds;
        }
    }
}
