/*
 * Quests app view type, adding nothing to what MobileAppView provides.
 */
namespace Sushi.GUI.Phone
{
    using Baking.GUI.PhoneUI;
    using UnityEngine;
    using UnityEngine.UI;

    public class SushiQuestsAppView : MobileAppView
    {
        
    }
}
