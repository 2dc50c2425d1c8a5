/*
 * Runs the multi-screen day summary. On Awake it registers itself with the kitchen object
 * container and starts inactive, and on destroy it unregisters. In the baking sandbox state it
 * turns off fade-in and fade-out. Each screen change copies the current window's WindowNameLocID
 * into the title and its shadow. Opening fills the summary label with the current baking day.
 */
using CS.GUI;
using UnityEngine;
using LanleTix;

namespace Baking.GUI.DaySummary
{
    public class BakingDaySummaryView : MultiScreenView
    {
        [SerializeField]
        private string daySummaryLocID = "DLC_CC_UI_day_summary";
        
        [SerializeField, Header("Baking Day Summary View")]
        private AutoLocalizedTextMeshProUGUI tmpTitle;

        [SerializeField]
        private AutoLocalizedTextMeshProUGUI tmpTitleShadow;

        [SerializeField]
        private AutoLocalizedTextMeshProUGUI tmpDaySummaryLabel;

        [SerializeField]
        private AutoLocalizedTextMeshProUGUI tmpDaySummaryLabelShadow;

        protected override bool ShouldHideCursorForJoystick => true;

        private void Awake()
        {
            Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
            gameObject.SetActive(false);
        }

        protected virtual void OnDestroy()
        {
            Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
        }

        protected override void InitView()
        {
            base.InitView();

            if(Singleton<GameManager>.Me.GameState == GameState.BakingSandbox)
            {
                // In the sandbox both fades are switched off, so screens change with no fade.
                FadeOut = FadeIn = false;
            }

            OnScreenChange += UpdateTitle;
        }
        private void UpdateTitle()
        {
            tmpTitle.text = tmpTitleShadow.text = CurrentWindow.WindowNameLocID;
        }

        public override void OpenWindow()
        {
            base.OpenWindow();
            // The localized template has "[X]" replaced by the day number. For example, a template
            // "Day [X]" with CurrentDay 3 gives "Day 3". The same string goes to the label and to
            // its shadow.
            var text = Localization.Get(daySummaryLocID).Replace("[X]", Game.CurrentBakingGameService.BakingTime.CurrentDay.ToString());
            tmpDaySummaryLabel.text = text;
            tmpDaySummaryLabelShadow.text = text;
        }
    }
}
