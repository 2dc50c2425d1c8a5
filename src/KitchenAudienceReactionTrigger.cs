/*
 * Listens for finished orders at the checkout and turns each order's star count into an audience
 * reaction. Two star thresholds set in the inspector choose between the positive, neutral and
 * negative reactions, which KitchenAudienceController plays.
 */
using UnityEngine;

/// <summary>
/// This class defines when to trigger different reactions the kitchen audience.
/// Manage the events to trigger the game logic.
/// </summary>
public class KitchenAudienceReactionTrigger : MonoBehaviour
{

    #region Data


    /// <summary>
    /// This holds the two inspector thresholds. The positive minimum is checked before the neutral
    /// one.
    /// </summary>
    [System.Serializable]
    class DishCheckoutReactionData
    {
        [SerializeField]
        private int positiveReactionMinimumStarCount;

        [SerializeField]
        private int neutralReactionMinimumStarCount;

        public int PositiveReactionMinimumStarCount => positiveReactionMinimumStarCount;

        public int NeutralReactionMinimumStarCount => neutralReactionMinimumStarCount;
    }

    #endregion

    #region Properties

    private KitchenAudienceController KitchenAudience => kitchenAudience;

    private DishCheckoutReactionData DishCheckoutData => dishCheckoutData;

    #endregion

    [SerializeField]
    private KitchenAudienceController kitchenAudience;
    
    [Header("[ Settings ]")]
    [SerializeField]
    private DishCheckoutReactionData dishCheckoutData;
    
    
    #region Unity methods
    
    protected virtual void Start()
    {
        AttachToEvents();
    }

    protected virtual void OnDestroy()
    {
        DetachFromEvents();
    }

    #endregion
    
    #region Events

    private void AttachToEvents()
    {
        // OnBringOutOrder is accessed through the type, so it is a static event. The handler stays
        // registered until DetachFromEvents runs.
        CheckoutStand.OnBringOutOrder += CheckoutStandonBringOutOrder;
    }
    
    private void DetachFromEvents()
    {
        // OnDestroy must remove the handler. Otherwise the static event keeps calling into a
        // destroyed object.
        CheckoutStand.OnBringOutOrder -= CheckoutStandonBringOutOrder;
    }
    
    #endregion


    #region Event listener

    /// <summary>
    /// The first threshold met wins. With a positive minimum of 3 and a neutral minimum of 2, three
    /// or more stars cheer, two are neutral and one or zero are negative. If the neutral minimum is
    /// set above the positive one, no order can reach the neutral branch.
    /// </summary>
    private void CheckoutStandonBringOutOrder(Recipes.RecipeScoreData recipeHistory)
    {
        // Trigger different reactions depending on the min required star count.
        if (recipeHistory.stars >= DishCheckoutData.PositiveReactionMinimumStarCount)
        {
            KitchenAudience.TriggerPositiveReaction();
        }
        else if (recipeHistory.stars >= DishCheckoutData.NeutralReactionMinimumStarCount)
        {
            KitchenAudience.TriggerNeutralReaction();
        }
        else
        {
            KitchenAudience.TriggerNegativeReaction();
        }
    }
        
    #endregion



} // End of the kitchen audience reaction trigger class.
