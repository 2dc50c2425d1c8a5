/*
 * Shows, per mutant type cell, whether the type is locked or how large its population is against
 * the configured maximum, coloured by population level. Awake caches the maximum for the "/max"
 * part; Show does nothing in sandbox mode.
 */
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using Shelter;
using Shelter.Mutants;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI.Hovers
{
public class GUIHoverMutantsPopulation : GUIObjectHover
{
    [SerializeField] List<MutantTypePopulationDataCell> dataCells;
    [SerializeField] Color enabledColor;
    [SerializeField] Color disabledColor;
    
    [System.Serializable]
    private class MutantTypePopulationDataCell
    {
        public TMP_Text count;
        public TMP_Text mutantName;
        public Image mutantIcon;
        public MutantType mutantType;
        public GameObject textObject;
        public GameObject crossObject;
    }
    
    private int maxPopulationSize;
    private const string maxAmountColorFormat = "<color=#E7E1B9>{0}</color>";
    private const string lowPopulationLevelColorFormat = "<color=#FF3D3D>{0}</color>";
    private const string averagePopulationLevelColorFormat = "<color=#FFDB75>{0}</color>";
    private const string highPopulationLevelColorFormat = "<color=#2ABE00>{0}</color>";
    /// <summary>
    /// The index of a population threshold selects a format here, so each threshold index must be
    /// 0, 1 or 2.
    /// </summary>
    private static readonly string[] populationLevelsFormats = new[] { lowPopulationLevelColorFormat, averagePopulationLevelColorFormat, highPopulationLevelColorFormat };

    private void Awake()
    {
        maxPopulationSize = Game.Configurations.Shelter.Mutants.MaxMutantsPopulationNumber;
    }
    
    public void Show () 
    {
        if (GameManager.Me.IsSandboxMode)
        {
            return;
        }
        
        gameObject.SetActive(true);

        foreach (var dataCell in dataCells)
        {
            // Locked types show the cross, hide the count and take the disabled colour.
            if (!ShelterMutantsManager.Me.UnlockedMutants[dataCell.mutantType])
            {
                dataCell.crossObject.SetActive(true);
                dataCell.textObject.SetActive(false);
                dataCell.mutantName.color = disabledColor;
                dataCell.mutantIcon.color = disabledColor;
            }
            else
            {
                dataCell.crossObject.SetActive(false);
                dataCell.textObject.SetActive(true);
                dataCell.mutantName.color =  enabledColor;
                dataCell.mutantIcon.color = enabledColor;
                // The population is capped at the configured maximum, read fresh here rather than
                // from the cached field.
                var population = Mathf.Min(ShelterMutantSpawnersManager.Me.GetMutantPopulation(dataCell.mutantType), Game.Configurations.Shelter.Mutants.MaxMutantsPopulationNumber);
                string format  = string.Empty;
                // Keeps the format of the last threshold whose bottomThreshold is at or below the
                // population, so thresholds are expected in rising order. For example, with
                // thresholds 0, 10 and 30, a population of 15 matches indices 0 and 1 and gets the
                // average format. If none match, the format stays empty and so does the population
                // text.
                for (int i = 0; i < Game.Configurations.Shelter.Mutants.PopulationThresholdInfos.Count; i++)
                {
                    if (population >= Game.Configurations.Shelter.Mutants.PopulationThresholdInfos[i].bottomThreshold)
                    {
                        format = populationLevelsFormats[i];
                    }
                }
                var populationText = string.Format(format, population);
                var maxText = string.Format(maxAmountColorFormat, maxPopulationSize);
                // Gives "population/max", each part wrapped in its own colour format.
                dataCell.count.text = populationText + "/" + maxText;
            }
        }
    }
}
}
