/*
 * Serializable pairing of a tutorial configuration with a flag that decides whether
 * CompleteTutorial shows the tutorial at once or only offers it as available.
 */
#region

using System;
using Baking;
using UnityEngine;

#endregion

[Serializable]
public class BakingTutorialTriggerData
{
    #region Variables

    [SerializeField] private BakingTutorialConfigurationData tutorialConfigurationData;
    [SerializeField] private bool isImmediateTrigger;

    #endregion

    #region Accessors

    public BakingTutorialConfigurationData TutorialConfigurationData => tutorialConfigurationData;
    public bool IsImmediateTrigger => isImmediateTrigger;

    public string TutorialID => TutorialConfigurationData.ID;

    #endregion
}
