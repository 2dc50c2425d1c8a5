/*
 * Contest results window. PrepareContestSummary rebuilds the ranking rows, and OpenWindow and
 * CloseWindow pause and resume game time around it. Places 1 to 3 are always listed. If the player
 * placed in the top three, their row sits among them. Otherwise their row is added below, after a
 * divider when they are fifth or lower. Rival rows get distinct random name ids. Accepted is false
 * while the window is open and true once it closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WI;

namespace CS.GUI
{
    public class GUIContestSummary : GUIGenericWindow
    {
        [SerializeField] private GUIContestSummaryLine linePrefab;
        [SerializeField] private GameObject dividerPrefab;
        [SerializeField] private Transform linesParent;

        [SerializeField] private List<GameObject> spawnedLines;

        [SerializeField] private GUIFameSummary fameSummary;

        /// <summary>
        /// The prefix plus a number from 0 to existingParticipants - 1 forms the name id passed to
        /// a rival's row.
        /// </summary>
        private string participantId = "contest_participant_";
        private int existingParticipants = 11;
        public bool Accepted { get; private set; }

        public override void OpenWindow()
        {
            base.OpenWindow();
            LanleTix.Singleton<GameManager>.Me.PauseTime();
            Accepted = false;
        }

        public override void CloseWindow()
        {
            base.CloseWindow();
            LanleTix.Singleton<GameManager>.Me.UnpauseTime();
            Accepted = true;
        }
        private void Update()
        {
            if (Game.Input.Accept.GetButtonDown())
            {
                CloseWindow();
            }
        }

        public void PrepareContestSummary(int place, List<float> results, 
                                          PlayerStats.DayHistory thisDay, PlayerStats.DayHistory previousDay)
        {
            // Removes the rows from any earlier call so repeated summaries do not stack.
            for(int i = 0; i < spawnedLines.Count; ++i)
            {
                Destroy(spawnedLines[i]);
            }
            spawnedLines.Clear();

            // Each pick is removed from this pool, so two rivals never share a name within one
            // summary.
            List<int> participantNumbers = new List<int>();
            for (int i = 0; i < existingParticipants; ++i)
            {
                participantNumbers.Add(i);
            }

            
            for(int i = 1; i <= 3; ++i)
            {
                var line = Instantiate(linePrefab, linesParent);

                // The player's row takes results[3], while rivals take results[i - 1]. At place 2,
                // the rows use results[0], results[3] and results[2]. So results needs four
                // entries whenever the player is in the top three.
                if(i == place)
                {
                    line.SetData(i, "contest_you", results[3], true);
                }
                else
                {
                    // The int overload of Random.Range excludes its maximum, so the index always
                    // falls inside the pool.
                    int random = participantNumbers[Random.Range(0, participantNumbers.Count)];
                    participantNumbers.Remove(random);

                    line.SetData(i, (participantId + random.ToString()), results[i - 1]);
                }

                spawnedLines.Add(line.gameObject);
            }

            if(place > 4)
            {
                spawnedLines.Add(Instantiate(dividerPrefab, linesParent));
            }

            // At place 4 there is no divider, because the row follows place 3 directly. A score of
            // 0 is shown when results has no fourth entry.
            if(place >= 4)
            {
                var line = Instantiate(linePrefab, linesParent);

                if(results.Count >= 4)
                    line.SetData(place, "contest_you", results[3], true);
                else
                    line.SetData(place, "contest_you", 0, true);

                spawnedLines.Add(line.gameObject);
            }

            GUIFameSummary.Args args = new GUIFameSummary.Args()
            {
                fameDelta = (int)thisDay.dailyFame,
                pointsDelta = (int)thisDay.dailyCP,
                previousFame = (int)(previousDay != null ? previousDay.entireFame : 0)
            };
            Game.Coroutines.StartCoroutine(fameSummary.ShowFame(args, 0.5f));
        }

    }

}
