/*
 * Base panel for a single game mode. The two-argument Init binds a menu button to the mode and
 * keeps a callback that reports this instance as the selected mode. Show activates the content,
 * then refreshes the navigation, banner, description and play button, and finally notifies the
 * owner. Hide deselects the button and hides the content. Play raises OnPlay unless a subclass
 * overrides it. SetNavigation chains the active option rows and the play button from top to bottom
 * for controller input.
 */
namespace CS.GUI.GameModes
{
    using System;
    using System.Collections.Generic;
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;
    using System.Linq;

    public class GUIGameMode : MonoBehaviour, IGUIInitializable
    {
        [SerializeField]
        public bool IsKitchenSelectionAvailable = true;
        [Serializable]
        public class OnPlayGameModeEvent : UnityEvent { }
        [SerializeField]
        protected GameState gameType;
        [SerializeField]
        protected GameModeData gameModeData;
        [SerializeField]
        protected GUIGameModeButton selectionButton;
        [SerializeField]
        protected CanvasGroup content;
        [SerializeField]
        protected Image banner;
        [SerializeField]
        protected AutoLocalizedTextMeshProUGUI descriptionText;
        [SerializeField]
        protected TextButton playButton;
        [SerializeField]
        private List<Selectable> selectables;

        [SerializeField]
        private GameObject parametersParent;

        private Action onSelectGameMode;

        public OnPlayGameModeEvent OnPlay;

        public GameObject ParametersParent
        {
            get { return parametersParent; }
        }

        public GUIGameModeButton SelectionButton
        {
            get { return selectionButton; }
        }

        public GameState GameModeType
        {
            get
            {
                return gameType;
            }
        }
        public bool Initialized { get; set; }

        /// <summary>
        /// Only the first call has an effect because Initialized guards it; the button's select
        /// action becomes Show, and the parameterless Init hook runs last, once the button is set
        /// up.
        /// </summary>
        public void Init(GUIGameModeButton button, Action<GUIGameMode> onChangeGameMode)
        {
            if (!Initialized)
            {
                Initialized = true;

                selectionButton = button;
                selectionButton.SetData(gameModeData.icon, gameModeData.iconHighlight, gameModeData.nameLocID, Show);
                // The callback is wrapped so that later calls report this instance without the
                // caller passing it again.
                onSelectGameMode = () => onChangeGameMode(this);
                Init();
            }
        }

        public virtual void Show()
        {
            // The content is shown first, so its option rows count as visible for the navigation.
            content.gameObject.SetActive(true);
            SetNavigation();
            ReloadBanner();
            ReloadDescription();
            ReloadPlayButton();
            // Runs last, so the owner learns of the change once the panel is fully refreshed; the
            // two-argument Init must have run first, since only it assigns this delegate.
            onSelectGameMode();
        }

        /// <summary>
        /// highlightSelection indexes the visible list, with the play button at the end; for
        /// example, two active rows give [row0, row1, play], so index 2 focuses play.
        /// </summary>
        public void SetNavigation(int highlightSelection = 0)
        {
            var visibleSelectables = new List<Selectable>();
            // Inactive rows are filtered out so that up/down navigation never lands on a hidden
            // control.
            visibleSelectables.AddRange(selectables.Where(s => s.gameObject.activeInHierarchy));
            visibleSelectables.Add(playButton);

            SetVerticalNavigation(visibleSelectables);

            // Focus moves only under joystick control, and only when the menu's current mode is
            // this panel.
            if (Game.Input.JoystickControl && GUIMenu.Me.GameModesUI.CurrentGameMode == this)
            {
                EventSystem.current.SetSelectedGameObject(visibleSelectables[highlightSelection].gameObject);
            }
        }

        public virtual void Hide()
        {
            selectionButton.DeselectButton();
            content.gameObject.SetActive(false);
        }

        protected virtual void Play()
        {

            OnPlay.Invoke();


        }

        private void ReloadBanner()
        {
            // Banner lookup order: first an entry whose key matches Localization.language as a
            // string, then one matching the system language, then the default banner.
            Sprite localizedSprite = gameModeData.localizedBannerSprites.Find(element => element.Key.ToString() == Localization.language)?.Value;
            if (localizedSprite == null)
            {
                localizedSprite = gameModeData.localizedBannerSprites.Find(element => element.Key == Application.systemLanguage)?.Value;
            }
            banner.sprite = localizedSprite == null ? gameModeData.banner : localizedSprite;
        }

        private void ReloadDescription()
        {
            descriptionText.text = gameModeData.descriptionLocID;
        }

        void ReloadPlayButton()
        {
            // Listeners are cleared first, so repeated Show calls leave exactly one Play handler.
            playButton.onClick.RemoveAllListeners();
            playButton.onClick.AddListener(Play);
            playButton.SetText("play");
        }

        private void SetVerticalNavigation(List<Selectable> selectables)
        {
            // With items A, B, C: A goes down to B, B goes up to A and down to C, and C goes up to
            // B; the ends get null, and left/right links are cleared.
            for (int i = 0; i < selectables.Count; i++)
            {
                var nav = selectables[i].navigation;
                nav.mode = Navigation.Mode.Explicit;
                nav.selectOnUp = (i > 0) ?  selectables[i - 1] : null;
                nav.selectOnDown = (i < selectables.Count - 1) ? selectables[i + 1] : null;
                nav.selectOnRight = null;
                nav.selectOnLeft = null;
                selectables[i].navigation = nav;
            }
        }

        /// <summary>
        /// Hook for subclasses, called once from the two-argument Init after the button is bound.
        /// </summary>
        public virtual void Init() { }
    }
}
