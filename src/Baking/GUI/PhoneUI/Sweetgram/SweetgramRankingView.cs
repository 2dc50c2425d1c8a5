/*
 * Shows the bakery ranking in two sections: the first three places use one row prefab and parent,
 * later places another. Rows are pre-spawned in InitView from the list length and reused on each
 * show, where OnShowView sorts entries by points, adds rows if needed and marks the player's own
 * entry. Update scrolls the list with the joystick.
 */
using Baking.GameplayFlow;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.PhoneUI.Sweetgram
{
    public class SweetgramRankingView : SweetgramAppView
    {
        [SerializeField]
        private RectTransform ranking1_3Parent;
        [SerializeField]
        private RectTransform ranking4_50Parent;
        [SerializeField]
        private SweetgramRankingRow ranking1_3Prefab;
        [SerializeField]
        private SweetgramRankingRow ranking4_50Prefab;
        [SerializeField]
        private Scrollbar scrollbar;
        
        private List<SweetgramRankingRow> ranking1_3Objects = new List<SweetgramRankingRow>();
        private List<SweetgramRankingRow> ranking4_50Objects = new List<SweetgramRankingRow>();

        protected override void InitView()
        {
            base.InitView();
            
            // Rows are created at init from the list size then; OnShowView adds rows when the list
            // grows later.
            long rankingCount = Game.Services.GetService<BakingService>().BakeryRanking.GetRankingList(out _).Count;

            // e.g. 5 entries spawn 3 top rows here and 2 rows in the lower section below.
            for (int i = 0; i < 3 && i < rankingCount; i++) // ranking 1-3
            {
                SweetgramRankingRow spawn = Instantiate(ranking1_3Prefab, ranking1_3Parent);
                ranking1_3Objects.Add(spawn);
            }
            for (int i = 3; i < rankingCount; i++) // ranking 4-50
            {
                SweetgramRankingRow spawn = Instantiate(ranking4_50Prefab, ranking4_50Parent);
                ranking4_50Objects.Add(spawn);
            }
        }

        protected override void OnShowView()
        {
            base.OnShowView();
            List<BakeryRankingCell> rankingList = Game.Services.GetService<BakingService>().
                BakeryRanking.GetRankingList(out BakeryRankingCell currentRankingCell);

            // Sorted descending by points, so place i + 1 holds the i-th highest score; LINQ
            // ordering is stable, so ties keep the ranking list's order.
            rankingList = rankingList.OrderByDescending(x => x.Points).ToList();

            for (int i = 0; i < rankingList.Count; i++)
            {
                if (i < 3)
                {
                    // Creates a row only when the index passes the rows spawned so far.
                    if (i >= ranking1_3Objects.Count)
                        ranking1_3Objects.Add(Instantiate(ranking1_3Prefab, ranking1_3Parent));
                    ranking1_3Objects[i].SetData(i + 1, rankingList[i].Name, rankingList[i].Points, rankingList[i] == currentRankingCell);
                }
                else
                {
                    if (i - 3 >= ranking4_50Objects.Count)
                        ranking4_50Objects.Add(Instantiate(ranking4_50Prefab, ranking4_50Parent));
                    // The lower section starts at place 4, so entry i uses row i - 3; e.g. i = 4
                    // fills row 1 and shows rank 5. The player's entry is found by reference
                    // equality with the cell returned by GetRankingList.
                    ranking4_50Objects[i-3].SetData(i + 1, rankingList[i].Name, rankingList[i].Points, rankingList[i] == currentRankingCell);
                }
            }
        }

        private void Update()
        {
            if (Game.Input.JoystickControl)
            {
                float scrollSpeed = 5f;

                // Scrolls only under joystick control, at a fixed speed of 5.
                FakeCanvasPointer.ControlVerticalScroll(scrollbar, scrollSpeed, true, true);
            }
        }
    }
}
