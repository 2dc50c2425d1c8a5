/*
 * Shows the per-stage results of a finished pizza order together with an overall star score. The
 * nested ResultSetUIData turns a score cell into display data. It maps Bronze, Silver and Gold to
 * 1, 2 and 3 stars and builds one result per stage, with hover actions that open the archived
 * summary view's popup. SetData pushes results into the element slots and derives the overall
 * score as three minus each non-success result. OverrideScore sets the score directly.
 */
using Baking.GUI.PhoneUI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Pizza.GUI.PhoneUI {

    public class PizzaOrderResultSet : UIBehaviour {

        public struct ResultSetUIData {
            /// <summary>
            /// Number of blank results created when no score cell is given.
            /// </summary>
            private const int defaultResultCount = 3;

            public string IngredientLocID { get; private set; }
            public PizzaOrderResultElement.ResultUIData[] Results { get; private set; }
            public int Stars { get; private set; }

            public ResultSetUIData(int productID, int score, PizzaOrderResultElement.ResultUIData[] results) {
                // Localization key built from the product id; id 12 gives "product_12".
                IngredientLocID = $"product_{productID}";
                Stars = score;
                Results = results;
            }

            public ResultSetUIData(OrderSummaryDataScoreCell ordersSummaryDataScoreCell, ProductGroup ingredientProductGroup = null) {
                if (ingredientProductGroup != null) {
                    IngredientLocID = $"product_{ingredientProductGroup.id}";
                }
                else {
                    IngredientLocID = string.Empty;
                }

                if (ordersSummaryDataScoreCell != null) {
                    // Any score type other than Bronze, Silver or Gold counts as 0 stars.
                    Stars = ordersSummaryDataScoreCell.Score switch {
                        OrderSummaryData.ScoreType.Bronze => 1,
                        OrderSummaryData.ScoreType.Silver => 2,
                        OrderSummaryData.ScoreType.Gold => 3,
                        _ => 0,
                    };
                    Results = CreateResultsData(ordersSummaryDataScoreCell.StagesResult);
                }
                else {
                    Stars = 0;
                    // Without a score cell, three blank results are created with a default result
                    // value and no hover actions.
                    Results = new PizzaOrderResultElement.ResultUIData[defaultResultCount];
                    for (int i = 0; i < Results.Length; i++) {
                        Results[i] = new PizzaOrderResultElement.ResultUIData(default, null, null);
                    }
                }
            }

            public static Action<PizzaOrderResultElement> CreateOnHover(string text, int value = int.MinValue) {
                // Without a value the popup body uses the _desc suffix. A value of 1 uses _success
                // and any other value uses _fail. For key "dough" with value 0, the popup shows
                // "dough_title" and "dough_fail".
                var suffix = (value == int.MinValue) ? descSufix : ((value == 1) ? successSufix : failSufix);

                return x => {
                    // The summary view is looked up when the hover happens, not when the action is
                    // created.
                    PhoneController.Me.GetView<OrdersApp, ArchivedOrderSummaryView>().HoverPopup.Show(text + titleSufix, text + suffix);
                };
            }

            public static Action<PizzaOrderResultElement> CreateOnHoverExit() {
                return x => {
                    PhoneController.Me.GetView<OrdersApp, ArchivedOrderSummaryView>().HoverPopup.Hide();
                };
            }

            /// <summary>
            /// Maps true to 1 and false to 0, the result values SetData counts as success or
            /// failure.
            /// </summary>
            public static int CreateResult(bool result) => (result == true) ? 1 : 0;

            /// <summary>
            /// Builds one result per stage in list order. Each stage's boolean sets both the result
            /// value and the hover suffix.
            /// </summary>
            private static PizzaOrderResultElement.ResultUIData[] CreateResultsData(List<OrderSummaryDataScoreCell.StringWithScore> stagesResult) {
                var result = new PizzaOrderResultElement.ResultUIData[stagesResult.Count];

                int i = 0;
                foreach (var stage in stagesResult) {
                    result[i] = new PizzaOrderResultElement.ResultUIData(
                        CreateResult(stage.Value),
                        CreateOnHover(stage.Key, (stage.Value == true) ? 1 : 0),
                        CreateOnHoverExit());
                    i++;
                }
                return result;
            }


            /// <summary>
            /// Mean of the star counts rounded up, so stars 3, 2 and 2 give 7 / 3 ≈ 2.33 and the
            /// method returns 3. A null or empty sequence gives 0.
            /// </summary>
            public static int GetAverageStarResult(IEnumerable<ResultSetUIData> results) {
                if (results == null || results.Count() == 0) {
                    return 0;
                }

                return (int) Mathf.Ceil((float) results.Select(x => x.Stars).Sum() / results.Count());
            }
        }

        /// <summary>
        /// results[i] is drawn by resultsSet[i]; a null slot is skipped.
        /// </summary>
        [SerializeField] private PizzaOrderResultElement[] resultsSet;
        [SerializeField] private PizzaScoreUI overallScore;

        public PizzaOrderResultElement[] ResultsSet => resultsSet;

        private const string titleSufix = "_title";
        private const string descSufix = "_desc";
        private const string successSufix = "_success";
        private const string failSufix = "_fail";

        public void SetData(PizzaOrderResultElement.ResultUIData[] results) {

            if (results == null) {
                throw new InvalidDataSourceException("Cannot convert null to order results set");
            }

            // A length mismatch is only logged. Results beyond the slot count are ignored, and
            // slots with no matching result keep their previous data.
            if (results.Length != resultsSet.Length) {
                Debug.LogError($"Wrong length of data passed to method.\nShoud be: {resultsSet.Length}, is: {results.Length}.");
            }

            // Starts at three stars and loses one for each result other than 1; results 1, 0 and 1
            // give 2.
            int overallScoreVal = 3;
            for (int i = 0; i < results.Length && i < resultsSet.Length; i++) {
                resultsSet[i]?.SetData(results[i]);
                if (results[i].Result != 1) {
                    overallScoreVal--;
                }
            }


            // The score element takes its value wrapped in a single-element array.
            overallScore?.SetData(new int[] { overallScoreVal });
        }


        /// <summary>
        /// Replaces the score computed in SetData; calling SetData again computes it anew.
        /// </summary>
        public void OverrideScore(int score) {
            overallScore.SetData(new int[] { score });
        }
    }

}
