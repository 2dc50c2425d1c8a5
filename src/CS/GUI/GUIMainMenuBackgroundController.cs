/*
 * Instantiates two menu backgrounds from configuration under this object in Awake. In Start it
 * shows only the one chosen by the saved preference, or by the configured default, with matching
 * music and button icons. The background button swaps between the two and the animation button
 * toggles floating elements; each choice is saved to PlayerPrefs as 1 or 0. While GUIMenu reports
 * a window open (MenuWindowHidden false) both buttons are made non-interactive, and true makes
 * them interactive again. Start relies on Awake having spawned both backgrounds.
 */
using Configuration;
using UnityEngine;

namespace CS.GUI
{
    public class GUIMainMenuBackgroundController : MonoBehaviour
    {
        [SerializeField] private SpriteSwapButton animationButton;
        [SerializeField] private SpriteSwapButton backgroundButton;

        private const string ANIMATION_ENABLED_KEY    = "AnimationEnabled";
        private const string DEFAULT_BACKGROUND_KEY   = "DefaultBackgroundEnabled";

        /// <summary>
        /// Always points at mainBackground or eventBackground; all toggling compares against these
        /// two.
        /// </summary>
        private GUIMainMenuBackground currentBackground;

        private GUIMainMenuBackground mainBackground;
        private GUIMainMenuBackground eventBackground;

        private AudioSource currentMusic;

        private ButtonStatesImagesSet defaultbackgroundIconSet;
        private ButtonStatesImagesSet eventBackgroundIconSet;
        private ButtonStatesImagesSet pauseAnimationIconSet;
        private ButtonStatesImagesSet resumeAnimationIconSet;

        /// <summary>
        /// Background children found in Start, used only to deactivate each active one before the
        /// current background is shown.
        /// </summary>
        private GUIMainMenuBackground[] backgrounds;

        private bool isAnimationEnabled = true;

        private void Awake()
        {
            SpawnBackgrounds();
        }

        private void Start()
        {
            animationButton.onClick.AddListener(HandleBackgroundAnimation);
            backgroundButton.onClick.AddListener(ChangeBackgrounds);

            // Needs GUIMenu.Me, which GUIMenu sets in its Awake; the handler is removed in
            // OnDestroy.
            GUIMenu.Me.MenuWindowHidden += HandleMenuButtons;

            defaultbackgroundIconSet = Game.Configurations.Common.MenuBackgrounds.DefaultBackgroundButtonSet;
            eventBackgroundIconSet = Game.Configurations.Common.MenuBackgrounds.CurrentEventBackgroundButtonSet;
            pauseAnimationIconSet = Game.Configurations.Common.MenuBackgrounds.PauseAnimationButtonSet;
            resumeAnimationIconSet = Game.Configurations.Common.MenuBackgrounds.ResumeAnimationButtonSet;

            bool mainBackgroundIsDefault = Game.Configurations.Common.MenuBackgrounds.MainBackgroundIsDefault;

            currentMusic = MusicManager.Me.MenuMusic;

            backgrounds = GetComponentsInChildren<GUIMainMenuBackground>();

            // Falls back to the configured default: if no value is stored and
            // MainBackgroundIsDefault is false, this gives 0 and the event background is used.
            int defaultBackgroundEnabled = PlayerPrefs.GetInt(DEFAULT_BACKGROUND_KEY, mainBackgroundIsDefault ? 1 : 0);
            currentBackground = defaultBackgroundEnabled == 1 ? mainBackground : eventBackground;

            HandleBackgroundChangeButtonSprites(defaultBackgroundEnabled);
            ChangeBackgroundAudio(defaultBackgroundEnabled);

            // Hides every active background so only currentBackground is visible afterwards.
            for (int i = 0; i < backgrounds.Length; i++)
            {
                if (backgrounds[i].gameObject.activeSelf == true)
                {
                    backgrounds[i].gameObject.SetActive(false);
                }
            }

            currentBackground.gameObject.SetActive(true);

            // Animation is on (1) when no value has been stored.
            isAnimationEnabled = PlayerPrefs.GetInt(ANIMATION_ENABLED_KEY, 1) == 1;
            HandleBackgroundAnimationButtonSprites();
            currentBackground.HandleMovableElements(isAnimationEnabled);
        }

        private void OnDestroy()
        {
            animationButton.onClick.RemoveAllListeners();
            backgroundButton.onClick.RemoveAllListeners();

            GUIMenu.Me.MenuWindowHidden -= HandleMenuButtons;
        }

        private void HandleMenuButtons(bool shouldBeEnabled)
        {
            animationButton.UpdateButtonInteractivity(shouldBeEnabled);
            backgroundButton.UpdateButtonInteractivity(shouldBeEnabled);
        }

        private void HandleBackgroundAnimation()
        {
            isAnimationEnabled = !isAnimationEnabled;
            // Only the visible background is updated; the other one receives the current flag when
            // ChangeBackgrounds switches to it.
            currentBackground.HandleMovableElements(isAnimationEnabled);

            int animate = isAnimationEnabled ? 1 : 0;

            HandleBackgroundAnimationButtonSprites();

            PlayerPrefs.SetInt(ANIMATION_ENABLED_KEY, animate);
        }

        private void ChangeBackgrounds()
        {
            currentBackground.gameObject.SetActive(false);
            // Main switches to event, and event switches to main.
            currentBackground = currentBackground == eventBackground ? mainBackground : eventBackground;

            currentBackground.gameObject.SetActive(true);
            currentBackground.HandleMovableElements(isAnimationEnabled);
            int defaultBackgroundEnabled = currentBackground == mainBackground ? 1 : 0;

            HandleBackgroundChangeButtonSprites(defaultBackgroundEnabled);
            ChangeBackgroundAudio(defaultBackgroundEnabled);

            PlayerPrefs.SetInt(DEFAULT_BACKGROUND_KEY, defaultBackgroundEnabled);
        }

        private void HandleBackgroundAnimationButtonSprites()
        {
            // The icon shows the action available: pause while animating, resume while paused.
            ButtonStatesImagesSet buttonSet = isAnimationEnabled ? pauseAnimationIconSet : resumeAnimationIconSet;
            animationButton.UpdateButtonTargetGraphics(buttonSet);
            animationButton.UpdateButtonSprite();
        }

        private void HandleBackgroundChangeButtonSprites(int defaultBackgroundEnabled)
        {
            // Shows the other option: while the default background is shown, the event icon set is
            // displayed, and the reverse.
            ButtonStatesImagesSet buttonSet = defaultBackgroundEnabled == 1 ? eventBackgroundIconSet : defaultbackgroundIconSet;
            backgroundButton.UpdateButtonTargetGraphics(buttonSet);
            backgroundButton.UpdateButtonSprite();
        }

        private void SpawnBackgrounds()
        {
            mainBackground = Instantiate(Game.Configurations.Common.MenuBackgrounds.DefaultData.Background, transform);
            eventBackground = Instantiate(Game.Configurations.Common.MenuBackgrounds.EventsData.Background, transform);
        }

        private void ChangeBackgroundAudio(int defaultBackgroundEnabled)
        {
            // Changes the clip on the shared menu AudioSource before MusicManager starts the menu
            // music.
            currentMusic.clip =  defaultBackgroundEnabled == 1 ? Game.Configurations.Common.MenuBackgrounds.DefaultData.Music
                                                               : Game.Configurations.Common.MenuBackgrounds.EventsData.Music;
            MusicManager.Me.StartMenuMusic();
        }
    }
}
