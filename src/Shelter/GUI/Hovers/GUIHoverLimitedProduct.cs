/*
 * Shows a limited product's name key, icon, count, radiation and unit quantity, unless a weapon is
 * equipped in Shelter state. The hover stays forced visible while a pipette context strategy is
 * active, and Update shows the pickup hint while a LimitedProduct is hovered.
 */
using System;
using System.Linq;
using CS.GUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI.Hovers
{
    public class GUIHoverLimitedProduct : GUIObjectHover
    {
        [SerializeField] private TMP_Text itemCount;
        [SerializeField] private Image itemCountBackground;
        [SerializeField] private TMP_Text itemRadiation;
        [SerializeField] private GameObject radiation;
        [SerializeField] private AutoLocalizedTextMeshProUGUI productName;
        [SerializeField] private Image productIcon;
        [SerializeField] private TMP_Text productWeight;
        [SerializeField] private AutoLocalizedTextMeshProUGUI productUnit;

        public override bool ShouldForceVisible
        {
            get
            {
                if (ContextStrategyController.Me.CurrentContextRelation != null)
                {
                    // Only "PipetteContextStrategy" forces visibility here, not the skewer
                    // strategy that the container hover also checks.
                    if (ContextStrategyController.Me.CurrentContextRelation.UpdateStrategies.Where( x => x.Name.Equals("PipetteContextStrategy")).FirstOrDefault() != null)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public void Show(LimitedProduct limitedProduct)
        {
            if (GameManager.Me.GameState.HasFlag(GameState.Shelter) && Game.CurrentShelterGameService?.WeaponManager?.CurrentWeapon != null)
            {
                return;
            }

            productName.text = "product_" + limitedProduct.ID;
            productIcon.sprite = limitedProduct.group.icon;
            // The count badge shows only for a positive count outside sandbox mode, though the
            // count text is written either way.
            itemCountBackground.gameObject.SetActive(limitedProduct.Count > 0 && !GameManager.Me.IsSandboxMode);
            itemCount.text = limitedProduct.Count.ToString();
            itemRadiation.text = limitedProduct.Radiation.ToString();
            // The radiation line shows only for a positive value.
            radiation.SetActive(limitedProduct.Radiation > 0);
            // Besides returning the unit key, this call writes the group's stats quantity into
            // productWeight.
            string localization = GetDesiredUnitId(limitedProduct);
            productUnit.text = localization;
            // The object is activated only after every field is filled.
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Jeżeli dany produkt jest płynem, zwróć string quantity_ml jeżeli nie, zwróć string quantity_g
        /// </summary>
        /// <returns>String - quantity_ml lub quantity_g</returns>
        string GetDesiredUnitId (LimitedProduct limitedProduct)
        {
            var quantity = limitedProduct.group.stats.quantity;
            string output = "";
            productWeight.text = quantity.ToString();
            if (limitedProduct.group.type == ProductType.Liquid)
            {
                output = "quantity_ml";
            }
            else
            {
                output = "quantity_g";
            }
            return output;
        }

        protected override void Update()
        {
            base.Update();
            if (Game.KitchenServices.KitchenInput.CurrentHovered is LimitedProduct )
            {
                Game.Input.LeftClick.ShowUIHint("tut_pickup");
            }
        }
    }
}
