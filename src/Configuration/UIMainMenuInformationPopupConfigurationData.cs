/*
 * Serializable, read-only settings for the main-menu information popup that belongs to one content
 * ID. Besides the content ID it holds the blur and video materials, the video render texture and a
 * transition time. Canvas alpha, blur value, dim color and video color each come as a default and
 * end pair. A store page URL is also kept. Every value is set only through serialization and
 * exposed by a getter.
 */
using UnityEngine;

namespace Configuration
{
    [System.Serializable]
    public class UIMainMenuInformationPopupConfigurationData
    {
        /// <summary>
        /// The key that UIConfigurations matches when looking up an entry; two entries with the
        /// same ID make that lookup throw.
        /// </summary>
        [SerializeField]
        private string contentID;

        [SerializeField]
        private Material blurBackgroundMaterial;
        [SerializeField]
        private Material videoPlayerMaterial;

        [SerializeField]
        private RenderTexture videoPlayerRenderTexture;

        /// <summary>
        /// Each default value here has a matching end value below, so the two fields always need to
        /// be set together.
        /// </summary>
        [SerializeField]
        private float defaultCanvasGroupAlpha;
        [SerializeField]
        private float endCanvasGroupAlpha;
        [SerializeField]
        private float defaultBlurBackgroundMaterialValue;
        [SerializeField]
        private float endBlurBackgroundMaterialValue;
        [SerializeField]
        private Color defaultDimColor;
        [SerializeField]
        private Color endDimColor;
        [SerializeField]
        private Color defaultVideoPlayerColor;
        [SerializeField]
        private Color endVideoPlayerColor;
        /// <summary>
        /// Shared by all the default and end pairs above.
        /// </summary>
        [SerializeField]
        private float transitionTime;

        [SerializeField]
        private string dlcStorePageUrl;

        public Material BlurBackgroundMaterial { get { return blurBackgroundMaterial; } }
        public Material VideoPlayerMaterial { get { return videoPlayerMaterial; } }
        public RenderTexture VideoPlayerRenderTexture { get { return videoPlayerRenderTexture; } }
        public float DefaultCanvasGroupAlpha { get { return defaultCanvasGroupAlpha; } }
        public float EndCanvasGroupAlpha { get { return endCanvasGroupAlpha; } }
        public float DefaultBlurBackgroundMaterialValue { get { return defaultBlurBackgroundMaterialValue; } }
        public float EndBlurBackgroundMaterialValue { get { return endBlurBackgroundMaterialValue; } }
        public Color DefaultDimColor { get { return defaultDimColor; } }
        public Color EndDimColor { get { return endDimColor; } }
        public Color DefaultVideoPlayerColor { get { return defaultVideoPlayerColor; } }
        public Color EndVideoPlayerColor { get { return endVideoPlayerColor; } }
        public float TransitionTime { get { return transitionTime; } }
        public string ContentID { get { return contentID; } }
        public string DlcStorePageUrl { get { return dlcStorePageUrl; } }
    }
}
