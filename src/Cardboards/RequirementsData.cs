/*
 * Defines the dish requirement kinds; each supplies a display sprite and a DishMeetRequirements
 * check on a recipe. Product-type and temperature sprites come from IconsBank. Specific product
 * and seasoning sprites are the product group's icon from ProductsManager.
 */
using System;
using UnityEngine;
using LanleTix;

namespace Cardboards
{
    /// <summary>
    /// Subclasses supply both members; the base holds no state.
    /// </summary>
    [Serializable]
    public abstract class BaseDishRequirement
    {
        public abstract Sprite PresentationSprite { get; }

        public abstract bool DishMeetRequirements(Recipe recipe);
    }

    public class ProductTypeDishRequirement : BaseDishRequirement
    {
        /// <summary>
        /// Looked up from IconsBank on every read, not stored.
        /// </summary>
        public override Sprite PresentationSprite => Singleton<IconsBank>.Me.GetProductTypeIcon(ProductType).Icon;

        /// <summary>
        /// The icon and the requirement both come from ProductType; the condition is stored
        /// alongside it for callers.
        /// </summary>
        public DishProductType ProductType { get; private set; }

        public DishProductTypeCondition ProductTypeCondition { get; private set; }


        public ProductTypeDishRequirement(DishProductType productType, DishProductTypeCondition productTypeCondition)
        {
            ProductType = productType;
            ProductTypeCondition = productTypeCondition;
        }

        public override bool DishMeetRequirements(Recipe recipe)
        {
            return false;
        }
    }

    public class SpecifiedProductDishRequirement : BaseDishRequirement
    {
        /// <summary>
        /// Read from ProductsManager each time, so the sprite follows whatever group is registered
        /// under ProductID.
        /// </summary>
        public override Sprite PresentationSprite => TemporalSingleton<ProductsManager>.Me.GetProductGroup(ProductID).icon;

        public int ProductID { get; private set; }



        public SpecifiedProductDishRequirement(int productID)
        {
            ProductID = productID;
        }

        public override bool DishMeetRequirements(Recipe recipe)
        {
            return false;
        }
    }

    public class SpecifiedSeasoningDishRequirement : BaseDishRequirement
    {
        public override Sprite PresentationSprite => TemporalSingleton<ProductsManager>.Me.GetProductGroup(SeasoningID).icon;

        public int SeasoningID { get; private set; }

        public int SeasoningsToCheck { get; private set; }



        public SpecifiedSeasoningDishRequirement(int seasoningID)
        {
            SeasoningID = seasoningID;
        }

        public override bool DishMeetRequirements(Recipe recipe)
        {
            return false;
        }
    }

    public class TemperatureDishRequirement : BaseDishRequirement
    {
        /// <summary>
        /// Looks the temperature icon up from RequiredTemperature on every read.
        /// </summary>
        public override Sprite PresentationSprite => Singleton<IconsBank>.Me.GetTemperatureIcon(RequiredTemperature).icon;

        public float RequiredTemperature { get; private set; }



        public override bool DishMeetRequirements(Recipe recipe)
        {
            return false;
        }
    }
}
