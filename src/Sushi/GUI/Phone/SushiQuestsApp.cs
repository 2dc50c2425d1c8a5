/*
 * Quests phone app type, adding nothing to what MobileApp provides.
 */
namespace Sushi.GUI.Phone
{
    using Baking.GUI.PhoneUI;
    using UnityEngine;

    public class SushiQuestsApp : MobileApp
    {

    }        
}
