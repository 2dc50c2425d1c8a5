/*
 * Base view for archived dish tiles in the scroll view, holding the shared labels, rating control
 * and info button. Each frame, it opens details from the gamepad only when joystick control is on
 * and this tile is selected. When the info button is also shown, the accept input invokes the
 * button's click.
 */
using CS.GUI;
using DSV.Defaults;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Sushi.GUI.Phone.Orders
{
    public abstract class GUIArchiveDishTile<T> : DSVItem<T>
    {
        [SerializeField] protected Button infoButton;
        [SerializeField] protected AutoLocalizedTextMeshProUGUI titleLabel;
        [SerializeField] protected TMP_Text xpRewardLabel;
        [SerializeField] protected TMP_Text moneyRewardLabel;
        [SerializeField] protected GUISushiDishRatingControl dishRating;

        protected void Update()
        {
            if (!Game.Input.JoystickControl || EventSystem.current.currentSelectedGameObject != gameObject)
            {
                return;
            }

            if (infoButton.gameObject.activeSelf && Game.Input.UIAccept.GetButtonDown(true, "DLC_CC_show_details"))
            {
                infoButton.onClick.Invoke();
            }
        }
    }
}
