/*
 * Debug window that shows how a dish's score was built. SetAllInformation fills the component
 * dropdown from a RecipeScoreData and triggers the first display. Picking a component rebuilds
 * five text pages for it in the static DebugToSet list, and the quality dropdown picks which page
 * is shown. Picking the extra final entry shows the recipe totals instead. Every selection scrolls
 * the view back to the top.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Recipes.Scoring;

    public class CheckoutDebug : MonoBehaviour
    {

        private Recipes.RecipeScoreData _recipe;
        private Container _container;
        public GameObject DebugWindow;

        public GameObject TextPrefab;

        public GameObject TextParent;
        public Dropdown dishcomponentDropdown;
        public Dropdown qualityScoreDropdown;
        public Text textObject;
        public ScrollRect scrollRect;

        private List<GameObject> createdObjects = new List<GameObject>();

        private int currentDC;
        private List<Recipes.Scoring.ComponentDetailedScore> components = new List<Recipes.Scoring.ComponentDetailedScore>();
        /// <summary>
        /// Static, so every CheckoutDebug instance reads and overwrites the same pages. getDCInfo
        /// refills it in a fixed order: overview, thermal, taste, technical, temperature.
        /// </summary>
        public static List<string> DebugToSet = new List<string>();
        public void ChangeDishComponent()
        {

            currentDC = dishcomponentDropdown.value;
            scrollRect.verticalNormalizedPosition = 1f;
        // Values below components.Count select a component, and the next one is the FinalScore
        // entry. With 3 components, value 3 shows the totals.
        if (currentDC < components.Count) {
                getDCInfo(components[currentDC]);
                // Runs after getDCInfo so the quality dropdown indexes the freshly built pages.
                ChangeQualityType();
            }
            else {
            textObject.text = "Taste SCORE: " + _recipe.QualityScore + "\nUnwanted products penalty : " + _recipe.QuantityPenalty + "\nRealization SCORE: " + _recipe.realizationScore + "\nOverall SCORE: " + _recipe.finalScore + "\n";
            }

        }
        public void ChangeQualityType()
        {
            scrollRect.verticalNormalizedPosition = 1f;
            // On the summary entry the pages are not rebuilt, so this leaves the totals text in
            // place.
            if (currentDC < components.Count)
                textObject.text = DebugToSet[qualityScoreDropdown.value];
        }

        public void SetAllInformation(Recipes.RecipeScoreData recipeScore,Recipe recipe, Container c, bool clearComponents = true)
        {
            _recipe = recipeScore;
            _container = c;
            // After clearing, option i of the dish dropdown matches components[i]. With false, new
            // components and options are appended after the existing ones.
            if (clearComponents)
            {
                components.Clear();
                DebugToSet.Clear();
                dishcomponentDropdown.ClearOptions();
            }
            foreach (ComponentDetailedScore dc in recipeScore.dishComponentsScores)
            {
                components.Add(dc);
                Dropdown.OptionData data = new Dropdown.OptionData();
                data.text = recipe.ID.ToString() + " : " + dc.ComponentBasicData.ComponentID.ToString();
                dishcomponentDropdown.options.Add(data);
            }
            // Added after the components, so its index is one past the last component.
            Dropdown.OptionData finalScoreOption = new Dropdown.OptionData();
            finalScoreOption.text = "FinalScore: ";
            dishcomponentDropdown.options.Add(finalScoreOption);
            // Refreshes the text for whatever the dropdown currently selects.
            ChangeDishComponent();
        }
        public void getDCInfo(Recipes.Scoring.ComponentDetailedScore dc)
        {
            DebugToSet.Clear();
            string temporaryLog = "";
            // The page uses Unity rich-text color tags, which render only if the Text component
            // has rich text enabled.
            temporaryLog = temporaryLog + " "+"<color=green>Actual component ID:</color> " + dc.ComponentBasicData.ComponentID;

            temporaryLog = temporaryLog + " \nComponent Score Weight: " + dc.ComponentWeight;

            temporaryLog += "\n\n  <color=red>Score:</color>\n";
            temporaryLog = temporaryLog + " " +"Total Quality Score:" + " " + dc.ComponentBasicData.finalScore;

            temporaryLog = temporaryLog + " \nTaste score:" + " "+ dc.ComponentBasicData.finalTasteScore + "\nThermal score:" + " " + dc.ComponentBasicData.finalThermalScore;
            temporaryLog = temporaryLog + "\nTechnical score:" + " " + dc.ComponentBasicData.finalTechnicalScore + "\n" + "Temperature score:" + " " + dc.ComponentBasicData.finalTemperatureScore;


            temporaryLog = temporaryLog + "\n\nQualityScoreWeights: " + "\n" + "Taste" + " - " + dc.ComponentBasicData.tasteScoreWeight + "\n" + "Thermal" + " - " + dc.ComponentBasicData.thermalScoreWeight + "\nTechnical" + " - "
            + dc.ComponentBasicData.technicalScoreWeight + "\n" + "Temperature" + " - " + dc.ComponentBasicData.temperatureScoreWeight;



            temporaryLog += "\n___________________________________________________________________________________";
            temporaryLog += "\n\n  Parts: \n";
            temporaryLog += dc.GlobalLog;
            // Page 0 holds the component's weights, its per-category scores and the global log.
            DebugToSet.Add(temporaryLog);

            temporaryLog = "";
            // Pages 1 to 4 each pair one category's final score with that category's log.
            temporaryLog = temporaryLog +"   <color=brown>Thermal - " +dc.ComponentBasicData.finalThermalScore + "</color>"+"\n\n";

            temporaryLog+=dc.ThermalLog;
            DebugToSet.Add(temporaryLog);


            temporaryLog = "";
            temporaryLog = temporaryLog + "   <color=brown>Taste - "+ dc.ComponentBasicData.finalTasteScore + " </color>"+ "\n\n";
            temporaryLog +=dc.TasteLog;
            DebugToSet.Add(temporaryLog);


            temporaryLog = "";
            temporaryLog = temporaryLog + "   <color=brown>Technical - " + dc.ComponentBasicData.finalTechnicalScore + "</color>" + "\n\n";
            temporaryLog += dc.TechnicalLog;
            DebugToSet.Add(temporaryLog);

            temporaryLog = "";
            temporaryLog = temporaryLog +"   <color=brown>Temperature - " + dc.ComponentBasicData.finalTemperatureScore + "</color>" + "\n\n";
            temporaryLog += dc.TemperatureLog;
            DebugToSet.Add(temporaryLog);
        }
        public void SetText()
        {
            // Hides the whole debug window.
            DebugWindow.SetActive(false);
        }

        void OnDisable()
        {
            // Destroys any objects tracked in createdObjects and starts a fresh list, so none are
            // destroyed twice.
            foreach(GameObject g in createdObjects)
            {
                Destroy(g);
            }
            createdObjects = new List<GameObject>();
        }
    }
