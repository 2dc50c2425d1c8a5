/*
 * Sends an analytics event each time the Button on the same GameObject is clicked, reporting the
 * configured button name under the key "button". The click listener is added on enable and removed
 * on disable, so a disabled component reports nothing. Without a Button, the component destroys
 * itself.
 */
using System.Collections.Generic;
using UnityEngine;
using FENRATRA.Analytics.Interfaces;
using UnityEngine.UI;

namespace FENRATRA.Analytics.Templates
{
    public class TrackGUIButtonClick : MonoBehaviour, IAnalyticsEvent
    {
        const string BUTTON_KEY = "button";

        [SerializeField] private string buttonName;
        private Button trackedButton;

        private void Awake()
        {
            trackedButton = GetComponent<Button>();
            if(trackedButton == null)
            {
                Destroy(this);
            }
        }

        private void OnEnable()
        {
            // Guards the frame between Awake's deferred Destroy and actual removal, when
            // trackedButton is null.
            if(trackedButton != null)
            {
                trackedButton.onClick.AddListener(HandleButtonClicked);
            }
        }

        private void OnDisable()
        {
            if (trackedButton != null)
            {
                trackedButton.onClick.RemoveListener(HandleButtonClicked);
            }
        }

        private void HandleButtonClicked()
        {
            // Goes through AnalyticsWrapper, so the click is reported only if the config has a
            // tracked entry for this type.
            this.Send();
        }

        public Dictionary<string, object> ConvertData()
        {
            return new Dictionary<string, object>
            {
                {BUTTON_KEY, buttonName }
            };
        }
    }
}
