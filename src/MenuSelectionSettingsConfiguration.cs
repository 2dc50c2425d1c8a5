/*
 * Reads the menu-selection settings from the first MenuSelectionSettingsConfigurationNode in the
 * configuration collection and exposes them as read-only properties.
 */
using System.Collections.Generic;
using System.Linq;
using Configuration;
using UnityEngine;

public class MenuSelectionSettingsConfiguration : ConfigurationsSubsystemBase
{
    public int DishesRequiredForMenuSelection { get; private set; }
    public int MinDishesRequiredForUnlockingMenuSelection { get; private set; }
    public int MinAvailablePromotedProducts { get; private set; }
    public float RewardsMultiplier { get; private set; }
    public IReadOnlyList<int> AvailableRandomRewardingProductsIDs { get; private set; }
    
    public MenuSelectionSettingsConfiguration(ConfigurationNodesCollection configurationNodesCollection) : base(configurationNodesCollection)
    {
        TryFetchDataFromConfigurationNodes(configurationNodesCollection);
    }

    private void TryFetchDataFromConfigurationNodes(ConfigurationNodesCollection configurationNodesCollection)
    {
        // If several nodes of this type exist, only the first is read.
        var menuSelectionSettingsNode = configurationNodesCollection.GetNodes<MenuSelectionSettingsConfigurationNode>().FirstOrDefault();
        DishesRequiredForMenuSelection = menuSelectionSettingsNode.DishesRequiredForMenuSelection;
        MinDishesRequiredForUnlockingMenuSelection = menuSelectionSettingsNode.MinDishesRequiredForUnlockingMenuSelection;
        MinAvailablePromotedProducts = menuSelectionSettingsNode.MinAvailablePromotedProducts;
        RewardsMultiplier = menuSelectionSettingsNode.RewardsMultiplier;
        // The product IDs are copied into a new list, so later changes to the node's list do not
        // show through.
        AvailableRandomRewardingProductsIDs = new List<int>(menuSelectionSettingsNode.AvailableRandomRewardingProductsIDs);
    }
}
