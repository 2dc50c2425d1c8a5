/*
 * Gives lazy access to two pizza UI parts. A serialized reference is used when set. Otherwise the
 * skip-day GUI is searched among GUIKitchen's children, inactive ones included, and the tutorial
 * controller is fetched from the kitchen services container. A null result is looked up again on
 * the next read.
 */
using CS.GUI;
using LanleTix;

namespace Pizza
{
	public class PizzaUI : TemporalSingleton<PizzaUI>
	{
        [UnityEngine.SerializeField]
        GUIPizzaSkipDay guiSkipDay;
        public GUIPizzaSkipDay SkipDay
        {
            get
            {
                if (guiSkipDay == null)
                {
                    guiSkipDay = GUIKitchen.Me.transform.GetComponentInChildren<GUIPizzaSkipDay>(true);
                }
                return guiSkipDay;
            }
        }

        [UnityEngine.SerializeField]
        UIPizzaTutorialMessageController tutorialMessageController;
        public UIPizzaTutorialMessageController TutorialMessageController
        {
            get
            {
                if (tutorialMessageController == null)
                {
                    tutorialMessageController = Game.KitchenServices?.ObjectContainer?.GetObject<UIPizzaTutorialMessageController>();
                }
                return tutorialMessageController;
            }
        }
    }
}
