/*
 * Base panel for modes that may need a purchased DLC. Show asks the platform's in-app purchase
 * service whether DlcID is owned, then wires the shared play button either to Play or to BuyDLC.
 * Subclasses set DlcID before calling Show, and override ShowBuyView and ShowPlayView to lock or
 * unlock their own controls.
 */
using BC.GamingPlatforms;
using CS.Analytics.Events;
using FENRATRA.Analytics;
using FENRATRA.Analytics.Templates;

namespace CS.GUI.GameModes
{
    public class GUIDLCGameMode : GUIGameMode
    {
        public bool ShouldCheckDlcStatus { get; set; } = true;
        public string DlcID { get; set; } = string.Empty;

        private const string PLAY = "play";
        private const string BUY  = "boxofstuff_buy";
        
        public override void Show()
        {
            base.Show();
            
            // With the check turned off or no DlcID set, the else branch always shows the play
            // view, so the mode is playable.
            if (ShouldCheckDlcStatus && !string.IsNullOrEmpty(DlcID))
            {
                playButton?.onClick.RemoveAllListeners();
                
                // Play is offered only when the query succeeds and also reports ownership; a
                // failed query falls through to the buy view.
                if (GamingPlatformManager.InAppPurchases.IsDlcPurchased(DlcID, out var dlcIsPurchased) &&
                    dlcIsPurchased)
                {
                    ShowPlayView();
                }
                else
                {
                    ShowBuyView();
                }
            }
            else
            {
                ShowPlayView();
            }
        }

        public override void Hide()
        {
            base.Hide();
            // Puts the play label back, so a panel last shown in the buy view does not keep the
            // buy text.
            playButton?.SetText(PLAY);
        }

        protected virtual void ShowBuyView()
        {
            AnalyticsWrapper.Instance.SendEvent(new ElementVisible($"{DlcID}_buy_button"));
            
            playButton?.SetText(BUY);
            // Listeners are cleared before adding, so repeated Show calls leave exactly one
            // handler on the button.
            playButton?.onClick.RemoveAllListeners();
            playButton?.onClick.AddListener(BuyDLC);
        }
        
        protected virtual void ShowPlayView()
        {
            playButton?.SetText(PLAY);
            playButton?.onClick.RemoveAllListeners();
            playButton?.onClick.AddListener(Play);
        }
        
        public void BuyDLC()
		{
            GamingPlatformManager.InAppPurchases.PurchaseDlc(DlcID);
            Game.Coroutines.StartCoroutine(MainMenuGameModeBuyTrackAnalyticEvent.CheckBuy(DlcID));
            AnalyticsWrapper.Instance.SendEvent(new MainMenuGameModeBuyTrackAnalyticEvent(DlcID));
        }
    }
}
