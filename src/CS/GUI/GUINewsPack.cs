/*
 * Shows one news entry: image, title, description cut to 250 characters, and a link button, fading
 * in over one second. The description is localized here rather than by its AutoLocalizedText. For
 * that reason it is fetched again on each language change, through a static event subscribed in
 * Awake and removed in OnDestroy. When the title text still equals its localization ID, an error
 * is logged and both fields show "---".
 */
namespace CS.GUI
{
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;

    public class GUINewsPack : MonoBehaviour
    {
        [SerializeField] private Image              image;
        [SerializeField] private AutoLocalizedText  title;
        [SerializeField] private AutoLocalizedText  description;
        [SerializeField] private GUILinkButton      linkButton;
        [SerializeField] private CanvasGroup        group;
        [SerializeField] float                      fadeDuration = 2f;
        private          string                     descriptionID;

        public GUILinkButton LinkButton => linkButton;

        private void Awake()
        {
            Localization.OnLanguageChange += OnLanguageChange;
        }
        private void OnDestroy()
        {
            Localization.OnLanguageChange -= OnLanguageChange;
        }

        public void Init(Sprite newsGraphic, string titleLocID, string descriptionLocID, string externalLink)
        {
            // A null graphic keeps the sprite already on the image.
            if (newsGraphic != null)
            {
                image.sprite = newsGraphic;
            }

            title.text = titleLocID;

            // Automatic localization is turned off for the description, and its text is set only
            // by ReloadDescription.
            description.LocalizeText = false;
            this.descriptionID = descriptionLocID;
            ReloadDescription();

            SetUpButton(externalLink);
            // Starts fully transparent and fades to opaque over one second.
            group.alpha = 0;
            group.DOFade(1, 1);

            
            // A title text that still equals its ID is treated as a missing translation.
            if(title.text == title.TextLocID)
            {
                Debug.LogError("[GUINewsPack] Translation error! Title ID: " + title.text);
                title.text       = "---";
                description.text = "---";
            }
        }

        public void Init(NewsPack newsData)
        {
            // The news entry's steamLink becomes the button URL.
            var steamLink = newsData.steamLink;
            Init(newsData.graphic, newsData.title, newsData.description, steamLink);
        }

        public void SetUpButton(string  url)
        {
            linkButton.SetURL(url);
        }

        private void ReloadDescription()
        {
            string textToTranslate = Localization.Get(descriptionID);

            // Text longer than 250 characters keeps its first 250 plus "...", so 300 characters
            // become 253.
            if (textToTranslate.Length > 250)
            {
                textToTranslate = textToTranslate.Substring(0, 250) + "...";
            }

            description.text = textToTranslate;
        }

        public void OnLanguageChange(string lang)
        {
            ReloadDescription();

            // Runs after ReloadDescription, so on a missing title the new description is replaced
            // by "---".
            if (title.text == title.TextLocID)
            {
                Debug.LogError("[GUINewsPack] Translation error! Title ID: " + title.text);
                title.text = "---";
                description.text = "---";
            }
        }
    }
}
