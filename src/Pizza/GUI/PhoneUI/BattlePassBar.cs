/*
 * Draws the prestige progress bar. Init looks up the pizza service and binds to its player stats;
 * while enabled, the bar subscribes to PrestigeChanged and redraws from the prestige it receives,
 * and it unsubscribes on disable and destroy. If Init is never called or the service is missing,
 * nothing is bound and the bar keeps its scene state.
 */
using Configuration;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pizza.GUI.PhoneUI
{
    /// <summary>
    /// Bar in the quests view that shows how far the player's prestige has gone from the current
    /// prestige level towards the next one.
    /// </summary>
    public class BattlePassBar : MonoBehaviour
    {
        [SerializeField]
        private Image barFill;
        [SerializeField]
        private TMP_Text currentLevelText;
        [SerializeField]
        private TMP_Text nextLevelText;
        [SerializeField]
        private TMP_Text progressText;

        private PizzaPlayerStats playerStats;

        public float Progress { get; private set; }

        public void Init()
        {
            if (Game.Services.TryGetService(out PizzaService pizzaService))
            {
                Bind(pizzaService.PlayerStats);
            }
        }

        private void OnEnable()
        {
            if (playerStats != null)
            {
                // Removing before adding keeps a single subscription if Bind already subscribed
                // during this enable.
                playerStats.PrestigeChanged -= Refresh;
                playerStats.PrestigeChanged += Refresh;
                Refresh(playerStats.Prestige);
            }
        }

        private void OnDisable()
        {
            if (playerStats != null)
            {
                playerStats.PrestigeChanged -= Refresh;
            }
        }

        private void OnDestroy()
        {
            Bind(null);
        }

        private void Bind(PizzaPlayerStats stats)
        {
            if (playerStats != null)
            {
                playerStats.PrestigeChanged -= Refresh;
            }

            playerStats = stats;

            // While disabled only the reference is stored; OnEnable subscribes and draws later.
            if (playerStats != null && isActiveAndEnabled)
            {
                playerStats.PrestigeChanged += Refresh;
                Refresh(playerStats.Prestige);
            }
        }

        /// <summary>
        /// The fill goes from the current level's prestige (empty) to the next level's (full);
        /// past the last level the bar stays full.
        /// </summary>
        private void Refresh(int prestige)
        {
            var progressConfiguration = Game.Configurations.Pizza.Progress;
            PrestigeLevelInfo current = progressConfiguration.GetCurrentPrestigeLevelInfo(prestige);
            PrestigeLevelInfo next = progressConfiguration.GetNextPrestigeLevelInfo(prestige);

            // No current level counts as starting from 0.
            int from = current?.Prestige ?? 0;
            // No next level, or a next threshold not above the current one, counts as full; this
            // also keeps the division below from dividing by zero.
            if (next == null || next.Prestige <= from)
            {
                Progress = 1f;
            }
            else
            {
                // Current level at 100, next at 300 and prestige 250 give (250 - 100) / 200 =
                // 0.75.
                Progress = Mathf.Clamp01((prestige - from) / (float)(next.Prestige - from));
            }

            if (barFill != null)
            {
                barFill.fillAmount = Progress;
            }
            if (currentLevelText != null)
            {
                currentLevelText.SetText((current?.Level ?? 0).ToString());
            }
            if (nextLevelText != null)
            {
                nextLevelText.SetText(next != null ? next.Level.ToString() : string.Empty);
            }
            if (progressText != null)
            {
                // Past the last level only the prestige is shown, without a target.
                progressText.SetText(next != null ? $"{prestige}/{next.Prestige}" : prestige.ToString());
            }
        }
    }
}
