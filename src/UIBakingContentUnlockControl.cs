/*
 * Drives an unlock button for one piece of baking content. Setup stores the content type and ID,
 * and RefreshView then looks up the bake point cost and whether the player can afford it, enabling
 * the button and playing the matching animator state. Clicks are forwarded through UnlockClicked
 * only while the control is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Baking;
using System;

public class UIBakingContentUnlockControl : MonoBehaviour
{
    [SerializeField]
    private Button unlockButton;
    [SerializeField]
    private TextMeshProUGUI unlockBakePointsLabel;
    [SerializeField]
    private string purchasePossibleAnimationName = "Normal";
    [SerializeField]
    private string purchaseImpossibleAnimationName = "Disabled";

    [SerializeField]
    private Animator stateAnimator;

    public ContentUnlockType UnlockType { get; private set; }
    public int UnlockID { get; private set; }

    public event Action UnlockClicked;

    /// <summary>
    /// Must run before RefreshView, because both lookups use UnlockType and UnlockID.
    /// </summary>
    public void Setup(ContentUnlockType contentUnlockType, int unlockID)
    {
        UnlockType = contentUnlockType;
        UnlockID = unlockID;
    }

    public void RefreshView()
    {
        // The cost label is written whether or not the player can afford it.
        unlockBakePointsLabel.text = GetProductUnlockBakePoints().ToString();

        // The animator state names come from serialized fields, by default "Disabled" when
        // unaffordable and "Normal" otherwise.
        if (!HasEnoughBakePointsForUnlock())
        {
            unlockButton.interactable = false;
            stateAnimator.Play(purchaseImpossibleAnimationName);
        }
        else
        {
            unlockButton.interactable = true;
            stateAnimator.Play(purchasePossibleAnimationName);
        }
    }

    /// <summary>
    /// Adding in OnEnable and removing in OnDisable keeps exactly one listener while the object is
    /// active.
    /// </summary>
    protected virtual void OnEnable()
    {
        unlockButton.onClick.AddListener(HandleUnlockButtonOnClick);
    }

    protected virtual void OnDisable()
    {
        unlockButton.onClick.RemoveListener(HandleUnlockButtonOnClick);
    }

    private void HandleUnlockButtonOnClick()
    {
        // The null check allows clicks when nothing has subscribed.
        UnlockClicked?.Invoke();
    }

    private int GetProductUnlockBakePoints()
    {
        // Cost comes from static configuration, while affordability below is asked of the running
        // BakingService.
        return Game.Configurations.Baking.ContentUnlock.GetContentUnlockBakePoints(UnlockType, UnlockID);
    }

    private bool HasEnoughBakePointsForUnlock()
    {
        return Game.Services.GetService<BakingService>().ContentUnlock.HasEnoughBakePointsToUnlock(UnlockType, UnlockID);
    }
}
