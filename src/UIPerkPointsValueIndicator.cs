/*
 * Shows the player's perk points from the baking service in one TextMeshPro label and hides itself
 * in sandbox mode. While enabled it listens for perk point changes and for stats being loaded, and
 * both rewrite the label. When no baking service exists, nothing is subscribed but the label is
 * still filled once.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Baking;

public class UIPerkPointsValueIndicator : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI perkPointsLabel;
    [SerializeField]
    private bool addSpacingInBigNumbers;

    protected virtual void Awake()
    {
        if (GameManager.Me.GameState.HasFlag(GameState.Sandbox))
        {
            gameObject.SetActive(false);
        }
    }

    protected virtual void OnEnable()
    {
        // TryGetService lets the indicator stay enabled without a baking service.
        if (Game.Services.TryGetService<BakingService>(out var bakingService))
        {
            bakingService.PlayerStats.PerkPointsChanged += HandleOnPerkPointsChanged;
            // Loading stats replaces the values wholesale, so the label is refreshed then as well
            // as on single changes.
            bakingService.PlayerStats.OnStatsLoaded += HandleOnStatsLoaded;
        }

        HandleOnPerkPointsChanged();
    }

    private void HandleOnStatsLoaded(BakingPlayerStats bakingPlayerStats)
    {
        // The loaded stats argument is ignored; the value is read again from the service.
        HandleOnPerkPointsChanged();
    }

    protected virtual void OnDisable()
    {
        if (Game.Services.TryGetService<BakingService>(out var bakingService))
        {
            bakingService.PlayerStats.PerkPointsChanged -= HandleOnPerkPointsChanged;
            bakingService.PlayerStats.OnStatsLoaded -= HandleOnStatsLoaded;
        }
    }

    private void HandleOnPerkPointsChanged()
    {
        string moneyText;

        if (addSpacingInBigNumbers)
        {
            moneyText = PresentationUtils.FormatPriceWithSpaces(Game.Services.GetService<BakingService>().PlayerStats.PerkPoints);
        }
        else
        {
            // The null-conditional chain yields "0" when either the service or its player stats is
            // missing.
            moneyText = Game.Services.GetService<BakingService>()?.PlayerStats?.PerkPoints.ToString("F0") ?? "0";
        }

        if (perkPointsLabel != null)
        {
            perkPointsLabel.text = moneyText;
        }
    }
}
