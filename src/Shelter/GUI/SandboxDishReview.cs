/*
 * Sandbox window that scores a dish container and shows the result in the dish detail panel. It
 * closes on its button, accept or cancel.
 */
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI
{
    public class SandboxDishReview : GUIGenericWindow
    {
        [SerializeField] Button closeButton;
        [SerializeField] GUIDishScoreDetails dishDetails;

        void Awake()
        {
            CloseWindow();

            closeButton.onClick.AddListener(CloseWindow);
        }

        public void OpenWindow(Container dishContainer)
        {
            ShelterCheckoutDishScore checkoutDishScore = Game.CurrentShelterGameService.CheckoutService.CalculateDishScore(dishContainer);
            // With no faction, requirement or order, the panel shows the plain good/bad radiation
            // icons.
            dishDetails.SetData(checkoutDishScore, null, null, null);
            base.OpenWindow(); 
        }

        void Update()
        {
            if (Game.Input.UIAccept.GetButtonDown(false) || Game.Input.UICancel.GetButtonDown(false))
            {
                CloseWindow();
            }
        }


    }
}
