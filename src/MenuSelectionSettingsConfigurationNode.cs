/*
 * ScriptableObject configuration asset, created from the CS/MenuSelectionSettings asset menu,
 * exposing read-only menu-selection settings: required dish counts, a minimum of promoted
 * products, a rewards multiplier and a list of product IDs.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "MenuSelectionConfiguration", menuName = "CS/MenuSelectionSettings")]
public class MenuSelectionSettingsConfigurationNode :
    Configuration.ScriptableObjectConfigurationNode,
    Configuration.IConfigurationNode
{
    [SerializeField]
    private int dishesRequiredForMenuSelection;
    public int DishesRequiredForMenuSelection => dishesRequiredForMenuSelection;
    
    [SerializeField]
    private int minDishesRequiredForUnlockingMenuSelection;
    public int MinDishesRequiredForUnlockingMenuSelection => minDishesRequiredForUnlockingMenuSelection;

    [SerializeField]
    private int minAvailablePromotedProducts;
    public int MinAvailablePromotedProducts => minAvailablePromotedProducts;

    [SerializeField]
    private float rewardsMultiplier;
    public float RewardsMultiplier => rewardsMultiplier;

    [SerializeField]
    private List<int> availableRandomRewardingProductsIDs;
    /// <summary>
    /// Exposed as IReadOnlyList so callers cannot change the serialized list through this property.
    /// </summary>
    public IReadOnlyList<int> AvailableRandomRewardingProductsIDs => availableRandomRewardingProductsIDs;
}
