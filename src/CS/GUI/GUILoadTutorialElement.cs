/*
 * Shows one tutorial save in the load list and passes clicks back to the list through the callback
 * that SetData stores.
 */
using UnityEngine;
using System;

namespace CS.GUI
{
    public class GUILoadTutorialElement : MonoBehaviour
    {
        public GUILoadTutorialPhase.TutorialPhaseData Data { get; set; }

        [SerializeField]
        AutoLocalizedText title;
        [SerializeField]
        AutoLocalizedText description;

        Action<GUILoadTutorialElement> onClick;

        public void SetData(GUILoadTutorialPhase.TutorialPhaseData data, Action<GUILoadTutorialElement> onClick)
        {
            Data = data;
            this.onClick = onClick;

            // Both texts get key strings built from the prefix and ID: prefix "intercom_fdt_" with
            // ID 3 gives "intercom_fdt_3" for the title and "intercom_fdt_3_desc" for the
            // description.
            title.text = data.TitleLocalizationKeyPrefix + Data.ID;
            description.text = data.TitleLocalizationKeyPrefix + Data.ID + "_desc";
        }

        public void ClickAction()
        {
            onClick?.Invoke(this);
        }
    }
}
