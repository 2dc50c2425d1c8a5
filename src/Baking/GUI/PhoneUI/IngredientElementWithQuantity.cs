/*
 * Extends the simple ingredient panel so that, after the base class applies the data, an optional
 * name label is filled from the entry's localization ID.
 */
using UnityEngine;
using LanleTix;

namespace Baking.GUI.PhoneUI
{
    public class IngredientElementWithQuantity : IngredientPanelSimple
    {
        [SerializeField]
        private AutoLocalizedTextMeshProUGUI ingredientName;

        public override void SetData(IngredientUIData ingredientData)
        {
            base.SetData(ingredientData);

            if (ingredientName.IsNotNull())
            {
                ingredientName.text = ingredientData.LocID;
            }
        }
    }
}
