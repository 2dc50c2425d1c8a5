/*
 * Shows a tutorial input prompt through TextMeshPro fields. The action name always goes to the
 * icon label. The caption label is written only when a new localization ID arrives, and only if
 * that label is assigned.
 */
using DG.Tweening;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

using static GameManager;


namespace CS.GUI
{
    public class GUIInputTutorialTMP : GUIInputTutorial
    {
        [UnityEngine.SpaceAttribute(30), Header("To use TMP, leave regular text empty, and fill those TMP in")]
        [SerializeField] protected AutoLocalizedTextMeshProUGUI tmpLabel;
        [SerializeField] protected AutoLocalizedTextMeshProUGUI tmpIconLabel;

        public override void SetText(string actionName, string labeLocID)
        {
            tmpIconLabel.text = actionName;

            // currentLocID is shared with the base class. Comparing against it skips rewriting the
            // caption when the same ID is set again, for example on every refresh.
            if (tmpLabel && labeLocID != currentLocID)
            {
                currentLocID  = labeLocID;
                tmpLabel.text = labeLocID;
            }
        }
    }
}
