/*
 * Singleton that maps a recipe's order type to an icon sprite and applies it to a UI Image. Init
 * builds the lookup table from the inspector sprites. SetSpecialIcon reads the recipe's modifiers,
 * shows the image only for non-standard orders and tints it with the normal or highlight colour.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpecialOrderIcon : LanleTix.TemporalSingleton<SpecialOrderIcon>
{
    #region Private Fields

    [SerializeField]
    private Sprite eventIcon;
    [SerializeField]
    private Sprite criticIcon;
    [SerializeField]
    private Sprite derperIcon;
    [SerializeField]
    private Sprite gourmetIcon;
    [SerializeField]
    private Sprite hastenedIcon;
    [SerializeField]
    private Color normal;
    [SerializeField]
    private Color highlight;

    private Dictionary<Recipes.OrderType, Sprite> OrdersData;

    #endregion // PrivateFields

    #region Init

    protected override void Init()
    {
        // Standard maps to null because standard orders hide the icon. An order type missing from
        // this table makes the indexer below throw KeyNotFoundException.
        OrdersData = new Dictionary<Recipes.OrderType, Sprite>
        {
            { Recipes.OrderType.Standard, null },
            { Recipes.OrderType.Contest, eventIcon },
            { Recipes.OrderType.Critic, criticIcon },
            { Recipes.OrderType.Derper, derperIcon },
            { Recipes.OrderType.Gourmet, gourmetIcon },
            { Recipes.OrderType.Hastend, hastenedIcon },
        };
    }

    #endregion // Init

    #region Handling

    public void SetSpecialIcon(Recipe recipe, Image icon, bool isHighlight = false)
    {
        // A recipe without modifiers gets a default Standard set written back onto the recipe
        // itself, so later calls see it too.
        if (recipe.recipeModifiers == null)
            recipe.recipeModifiers = new RecipeModifiers(1, 1, 1, 1, 1, 1, 0, true, false, false, Recipes.OrderType.Standard);

        Recipes.OrderType args = recipe.recipeModifiers.RecipeType;
        bool result = args != Recipes.OrderType.Standard;
        Sprite desiredIcon = OrdersData[args];

        // With a null image the lookup still runs, but nothing is displayed.
        if (icon != null)
        {
            icon.gameObject.SetActive(result);
            icon.sprite = desiredIcon;
            icon.color = isHighlight ? highlight : normal;
        }
    }

    #endregion // Handling
}
