/*
 * Popup for content looked up by contentID, with a looping visual setup driven by configuration.
 * Awake creates copies of the configured blur material, video material and render texture, sets
 * their starting values, stores the menu music volume and connects the buttons. Show mutes menu
 * music and plays the video at full volume. Hide and BackToPrevious tween canvas alpha, blur
 * radius, dim colour and video colour to their end values and fade the audio back, running the
 * base method only when the tween ends. Accept input or the wishlist button opens the configured
 * store URL.
 */
using System;
using BC.GamingPlatforms;
using Configuration;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.EventSystems;

namespace CS.GUI
{
    public class GUIMainMenuInformationPopup : GUISingleInitWindow
    {
        /// <summary>
        /// Shader property names passed to Material.SetFloat, SetColor and SetTexture.
        /// </summary>
        private const string BlurMaterialRadiusKey = "_Radius";
        private const string BlurMaterialColorKey = "_Color";
        private const string VideoPlayerMaterialTextureKey = "_MainTex";
        private const string VideoPlayerMaterialColorKey = "_Color";

        [SerializeField] private VideoPlayer videoPlayer;
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private Image dimBackground;
        [SerializeField] private Button closeButton;
        [SerializeField] private Button addToWishListButton;
        [SerializeField] private Image videoPlayerImage;
        [SerializeField] private string contentID;
        /// <summary>
        /// GUIMenu reads this key and BlockPopup to decide whether the popup opens; it stores 1
        /// under the key the first time it opens it.
        /// </summary>
        [SerializeField] private string playerPrefsKey;
        [SerializeField] private bool blockPopup;
        [SerializeField] private bool openInDefaultBrowser;

        /// <summary>
        /// Captured in Awake before Show mutes the music; HideSequence fades back to it. It is 0
        /// when no MusicManager exists.
        /// </summary>
        private float initialMainMenuMusicVolume;

        public UIMainMenuInformationPopupConfigurationData ConfigurationData { get; private set; }

        public string PlayerPrefsKey => playerPrefsKey;

        public bool BlockPopup => blockPopup;

        public override void Hide()
        {
            // base.Hide is deferred until the fade-out ends or is killed.
            HideSequence(base.Hide);
        }

        public override void BackToPrevious()
        {
            HideSequence(base.BackToPrevious);
        }

        public override void Show(Action onBack, Action onHide)
        {
            base.Show(onBack, onHide);
            SetVisibleOfAddToWishlistButton();

            if (videoPlayer != null)
            {
                // Immediate, with no tween: menu music goes to 0 and video audio track 0 goes to
                // full volume.
                SetDirectSoundsVolume(0f, 1f);
                videoPlayer.Play();
            }
        }

        protected override void Update()
        {
            base.Update();
            // Update only runs while this window is active, so Accept opens the store page only
            // while the popup is shown.
            if (Game.Input.Accept.GetButtonDown())
            {
                OpenStorePage();
            }
        }

        private void Awake()
        {
            // Set once here, then read by HideSequence, SetSoundsVolume and OpenStorePage.
            ConfigurationData = Game.Configurations.Common.UIConfigurations.GetMainMenuInformationPopupConfigurationDataByContentID(contentID);

            Material   blurMaterial          = ConfigurationData.BlurBackgroundMaterial;
            Material   videoPlayerMaterial   = ConfigurationData.VideoPlayerMaterial;
            float      blurDefaultRadius     = ConfigurationData.DefaultBlurBackgroundMaterialValue;
            Color      defaultDimColor       = ConfigurationData.DefaultDimColor;
            Color      defaultVideoPlayerColor = ConfigurationData.DefaultVideoPlayerColor;
            RenderTexture videoPlayerRenderTexture = ConfigurationData.VideoPlayerRenderTexture;

            // new Material copies the configured asset, so the tweens change only this popup's
            // material.
            dimBackground.material = new Material(blurMaterial);
            dimBackground.material.SetFloat(BlurMaterialRadiusKey, blurDefaultRadius);
            dimBackground.material.SetColor(BlurMaterialColorKey,  defaultDimColor);

            if (videoPlayer != null)
            {
                // A new render texture with the configured texture's settings, which the video
                // plays into.
                videoPlayer.targetTexture = new RenderTexture(videoPlayerRenderTexture);

                videoPlayerImage.material = new Material(videoPlayerMaterial);
                // The image samples the video's target texture through its own material copy.
                videoPlayerImage.material.SetTexture(VideoPlayerMaterialTextureKey, videoPlayer.targetTexture);
                videoPlayerImage.material.SetColor(VideoPlayerMaterialColorKey, defaultVideoPlayerColor);
            }

            initialMainMenuMusicVolume = MusicManager.Me?.MainMenuVolume ?? 0f;

            // Closing goes through the overridden Hide, so it fades out too.
            closeButton?.onClick.AddListener(Hide);
            addToWishListButton?.onClick.AddListener(OpenStorePage);
        }

        private void OnDestroy()
        {
            closeButton?.onClick.RemoveAllListeners();
            addToWishListButton?.onClick.RemoveAllListeners();
        }

        private void HideSequence(Action callback)
        {
            float     endCanvasGroupAlpha        = ConfigurationData.EndCanvasGroupAlpha;
            float     endBlurBackgroundValue     = ConfigurationData.EndBlurBackgroundMaterialValue;
            Color     endDimBackgroundColor      = ConfigurationData.EndDimColor;
            Color     endVideoPlayerColor        = ConfigurationData.EndVideoPlayerColor;
            float     transitionTime             = ConfigurationData.TransitionTime;

            // The first tween is appended and the others joined, so all four run in parallel over
            // transitionTime.
            Sequence callBackSequence = DOTween.Sequence();
            callBackSequence
               .Append(DOTween.To(() => canvasGroup.alpha,
                                  value => canvasGroup.alpha = value,
                                  endCanvasGroupAlpha,
                                  transitionTime));
            callBackSequence
               .Join(DOTween.To(() => dimBackground.material.GetFloat(BlurMaterialRadiusKey),
                                value => dimBackground.material.SetFloat(BlurMaterialRadiusKey, value),
                                endBlurBackgroundValue, transitionTime));
            callBackSequence
               .Join(DOTween.To(() => dimBackground.material.GetColor(BlurMaterialColorKey),
                                value => dimBackground.material.SetColor(BlurMaterialColorKey, value),
                                endDimBackgroundColor,
                                transitionTime));
            callBackSequence
               .Join(DOTween.To(() => videoPlayerImage.material.GetColor(VideoPlayerMaterialColorKey),
                                value => videoPlayerImage.material.SetColor(VideoPlayerMaterialColorKey, value),
                                endVideoPlayerColor,
                                transitionTime));

            if (videoPlayer != null)
            {
                // The audio fade is a separate sequence that starts at the same time as the visual
                // fade.
                SetSoundsVolume(initialMainMenuMusicVolume, 0f);
            }

            // The callback runs on completion and also on kill, so an interrupted fade still
            // finishes the hide; it runs only once even if a completed sequence is later killed.
            bool callbackInvoked = false;
            Action invokeOnce = () =>
            {
                if (callbackInvoked) return;
                callbackInvoked = true;
                callback?.Invoke();
            };
            callBackSequence
               .OnComplete(() => invokeOnce());
            callBackSequence
               .OnKill(()     => invokeOnce());
        }

        private void SetSoundsVolume(float menuMusicVolume, float videoPlayerVolume)
        {
            float transitionTime = ConfigurationData.TransitionTime;

            Sequence setVolumeSequence = DOTween.Sequence();
            setVolumeSequence
               .Append(DOTween.To(() => MusicManager.Me?.MainMenuVolume ?? 0f,
                                  value => MusicManager.Me?.UpdateVolume(value),
                                  menuMusicVolume,
                                  transitionTime));
            // Only audio track 0 of the video is changed.
            setVolumeSequence
               .Join(DOTween.To(() => videoPlayer.GetDirectAudioVolume(0),
                                value => videoPlayer.SetDirectAudioVolume(0, value),
                                videoPlayerVolume,
                                transitionTime));

            // DOTween kills a sequence after it completes by default, so this sets the exact end
            // volumes both after a full fade and after an interrupted one.
            setVolumeSequence
               .OnKill(() =>
                {
                    MusicManager.Me?.UpdateVolume(menuMusicVolume);
                    videoPlayer.SetDirectAudioVolume(0, videoPlayerVolume);
                });
        }

        private void SetDirectSoundsVolume(float menuMusicVolume, float videoPlayerVolume)
        {
            MusicManager.Me?.UpdateVolume(menuMusicVolume);
            videoPlayer.SetDirectAudioVolume(0, videoPlayerVolume);
        }

        private void SetVisibleOfAddToWishlistButton()
        {
            addToWishListButton?.gameObject.SetActive(true);
        }

        private void OpenStorePage()
        {
            // Either hands the URL to the operating system through Process.Start, or uses the
            // gaming platform's web browser.
            if (openInDefaultBrowser) System.Diagnostics.Process.Start(ConfigurationData.DlcStorePageUrl);
            else GamingPlatformManager.WebBrowser.OpenWebPage(ConfigurationData.DlcStorePageUrl);
        }
    }
}
