/*
 * Shows the player's cash in a legacy Text label, a TextMeshPro label, or both, and hides itself
 * in sandbox mode. Outside a game it waits for the scene load to finish before listening to cash
 * changes, and during a game it listens at once. Every cash change rewrites the labels.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using WI;

public class MoneyPanel : MonoBehaviour
{
    [SerializeField]
    private Text moneyLabel;
    [SerializeField]
    private TextMeshProUGUI tmpMoneyLabel;

    [SerializeField]
    private bool addSpacingInBigNumbers;

    private void Awake()
    {
        // Deactivating here also stops OnEnable, so no events are subscribed in sandbox mode.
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
            PlayerStats.Me.OnCashChanged += OnCashChanged;
        }

        Refresh();
    }

    private void OnDisable()
    {
        // Both handlers are removed whichever branch subscribed, since removing a delegate that
        // was never added leaves a C# event unchanged.
        GameManager.Me.OnLoadSceneComplete -= HandleOnLoadSceneComplete;
        PlayerStats.Me.OnCashChanged -= OnCashChanged;
    }

    private void OnCashChanged(float moneyDelta, PlayerStats.CashType cashType)
    {
        Refresh();
    }

    private void Refresh()
    {
        string moneyText;

        if (addSpacingInBigNumbers)
        {
            moneyText = PresentationUtils.FormatPriceWithSpaces(PlayerStats.Me.Cash);
        }
        else
        {
            // "F0" prints the value with no decimal places.
            moneyText = PlayerStats.Me.Cash.ToString("F0");
        }

        if (moneyLabel != null)
        {
            moneyLabel.text = moneyText;
        }

        if (tmpMoneyLabel != null)
        {
            tmpMoneyLabel.text = moneyText;
        }
    }

    private void HandleOnLoadSceneComplete()
    {
        // Unsubscribes itself so the cash subscription is made only once per load.
        GameManager.Me.OnLoadSceneComplete -= HandleOnLoadSceneComplete;
        PlayerStats.Me.OnCashChanged += OnCashChanged;
        Refresh();
    }
}
