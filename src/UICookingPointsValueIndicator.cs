/*
 * Shows the player's cooking points in one TextMeshPro label and hides itself in sandbox mode. As
 * in the cash panel, it subscribes to point changes at once during a game, or waits for the scene
 * load to finish first. The label is refreshed when enabled and on each change.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using WI;

public class UICookingPointsValueIndicator : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI perkPointsLabel;


    [SerializeField]
    private bool addSpacingInBigNumbers;

    protected virtual void Awake()
    {
        // Deactivating here also stops OnEnable, so no subscriptions are made in sandbox mode.
        if (GameManager.Me.GameState.HasFlag(GameState.Sandbox))
        {
            gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        if (!GameManager.DuringGame)
        {
            GameManager.Me.OnLoadSceneComplete += HandleOnLoadSceneComplete;
        }
        else
        {
            PlayerStats.Me.CookingPointsChanged += HandleOnCookingPointsChanged;
        }

        // Fills the label immediately rather than waiting for the first change event.
        HandleOnCookingPointsChanged();
    }

    protected virtual void OnDisable()
    {
        // Removing a handler that was never added leaves the event unchanged, so both removals are
        // harmless.
        GameManager.Me.OnLoadSceneComplete -= HandleOnLoadSceneComplete;
        PlayerStats.Me.CookingPointsChanged -= HandleOnCookingPointsChanged;

        HandleOnCookingPointsChanged();
    }

    private void HandleOnCookingPointsChanged()
    {
        string moneyText;

        if (addSpacingInBigNumbers)
        {
            // Spacing in big numbers is chosen per instance through the serialized flag.
            moneyText = PresentationUtils.FormatPriceWithSpaces(PlayerStats.Me.cookingPoints);
        }
        else
        {
            moneyText = PlayerStats.Me.cookingPoints.ToString("F0");
        }


        if (perkPointsLabel != null)
        {
            perkPointsLabel.text = moneyText;
        }
    }

    private void HandleOnLoadSceneComplete()
    {
        // One-shot: it removes itself, then switches to listening for point changes.
        GameManager.Me.OnLoadSceneComplete -= HandleOnLoadSceneComplete;
        PlayerStats.Me.CookingPointsChanged += HandleOnCookingPointsChanged;
        HandleOnCookingPointsChanged();
    }
}
