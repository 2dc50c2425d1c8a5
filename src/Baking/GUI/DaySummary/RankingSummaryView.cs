/*
 * Builds the baking-mode ranking table. On first opening, it creates rival rows and one player row
 * under the scroll view content; on every opening, it fills them from the bakery ranking list. The
 * player's cell is found by reference in the list, its row is moved to that list position, and the
 * header texts show the player's rank, daily points and total points. Rival rows are filled in
 * list order, and the pool grows when needed. With a joystick, the list scrolls every frame.
 */
using CS.GUI;
using TMPro;
using UnityEngine;
using System.Collections.Generic;
using Baking.GameplayFlow;
using UnityEngine.UI;

namespace Baking.GUI.DaySummary
{
    public class RankingSummaryView : ConditionalAppearanceWindow
    {
        [SerializeField]
        [Header("Ranking Summary View")]
        private TextMeshProUGUI tmpRank;
        [SerializeField]
        private TextMeshProUGUI tmpDailyPoints;
        [SerializeField]
        private TextMeshProUGUI tmpTotalPoints;
        [SerializeField]
        private RankingInfoElement prefabCPURankingRow;
        [SerializeField]
        private RankingInfoPlayerElement prefabPlayerRankingRow;
        [SerializeField]
        private ScrollRect scrollRect;

        private List<RankingInfoElement> spawnedElements;
        private RankingInfoPlayerElement playerElement;
        [SerializeField]
        private float scrollSpeed = 30f;

        protected override bool ShouldHideCursorForJoystick => true;

        /// <summary>
        /// Set once InitializeView has made the row pool, so rows are reused across openings.
        /// </summary>
        private bool Initialized { get; set; }

	    /// <summary>
	    /// Resolved through the service locator on every access, not cached.
	    /// </summary>
	    private BakeryRanking Ranking => Game.Services.GetService<BakingService>().BakeryRanking;

        public override bool ShouldShowWindow()
        {
            return LanleTix.Singleton<GameManager>.Me.GameState == GameState.Baking;
        }

        public override void OpenWindow()
        {
            // Rows must exist before SetData runs, since it indexes spawnedElements and
            // playerElement.
            if (!Initialized)
            {
                InitializeView();
            }

            base.OpenWindow();
            SetData();
        }

        protected void Update()
        {
            if (Game.Input.JoystickControl)
            {
                FakeCanvasPointer.ControlVerticalScroll(scrollRect.verticalScrollbar, scrollSpeed);
            }
        }

        private void InitializeView()
        {
            spawnedElements = new List<RankingInfoElement>();
            // Caps the rows made up front. The loop re-reads the ranking list on each pass and
            // stops at the smaller of 50 and the list length.
            int elementMaxValue = 50;
            for (int i = 0; i < elementMaxValue && i < Ranking.GetRankingList(out BakeryRankingCell playerStats).Count; i++)
            {
                RankingInfoElement element = Instantiate(prefabCPURankingRow, scrollRect.content);
                spawnedElements.Add(element);
            }

            playerElement = Instantiate(prefabPlayerRankingRow, scrollRect.content);

            Initialized = true;
        }

        private void SetData()
        {
            List<BakeryRankingCell> rankingInfo = Ranking.GetRankingList(out BakeryRankingCell playerInfo);
            int enumeratorIndex = 0;
            for (int i = 0; i < rankingInfo.Count; i++)
            {
                if (rankingInfo[i] == playerInfo)
                {
                    // Sibling order follows list order. The player row, created last, moves to
                    // index i, so rival rows before it keep their places and the rest shift down
                    // by one.
                    playerElement.transform.SetSiblingIndex(i);
                    // On day 0, the previous rank is taken as the list length (last place): with
                    // 20 cells and the player at position 12, the change is -8.
                    playerElement.SetData(Game.CurrentBakingGameService.BakingTime.CurrentDay == 0 ? rankingInfo.Count : Game.Services.GetService<BakingService>().PlayerStats.RankingPositionAtDayStart, rankingInfo[i].Position, rankingInfo[i].Name, rankingInfo[i].Points);
                    tmpRank.text = rankingInfo[i].Position.ToString();
                    tmpDailyPoints.text = Game.Services.GetService<BakingService>().PlayerStats.DailyLikePoints.ToString();
                    tmpTotalPoints.text = rankingInfo[i].Points.ToString();
                }
                else
                {
                    // Rival rows are numbered by list index plus one, not by the cell's Position;
                    // a row is added here when the list holds more rivals than the rows made so far.
                    if (enumeratorIndex >= spawnedElements.Count)
                    {
                        spawnedElements.Add(Instantiate(prefabCPURankingRow, scrollRect.content));
                    }
                    spawnedElements[enumeratorIndex].SetData(i + 1, rankingInfo[i].Name, rankingInfo[i].Points);
                    enumeratorIndex++;
                }
            }
        }
    }
}
