/*
 * Shows an NPC dialogue hint in a normal or compact layout, anchored to the top or bottom of the
 * screen. It shows the NPC's name, affiliation and portrait, and reveals the localized message
 * with a typewriter effect. Show positions the chosen view, fills it from NPC data, fades the
 * views and starts the reveal through ReloadCurrentMessageLabel, which also reruns on a language
 * change. The trigger button first completes a running reveal and then hides the hint; left click
 * only completes it. Hide stops coroutines and fades both views out.
 */
using System.Collections;
using System.Collections.Generic;
using Shelter.Tutorial;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI
{
    public class GUIShelterNPCHintView : MonoBehaviour
    {
        public enum Positioning
        {
            Top, Bottom
        }

        [SerializeField] private RectTransform normalViewTransform = null;
        [SerializeField] private RectTransform compactViewTransform = null;
        [SerializeField] private Vector2 referenceResolution = new Vector2();
        [SerializeField] private Vector2 topOffset = new Vector2();
        [SerializeField] private Vector2 bottomOffset = new Vector2();
        [SerializeField] private GameObject blocker = null;
        [SerializeField] private GameObject skipHintNormalParent = null;
        [SerializeField] private GameObject skipHintCompactParent = null;

        [SerializeField] private float typewriterCharsPerSecond = 100f;

        [SerializeField] private GUIFader normalFader = null;
        [SerializeField] private GUIFader compactFader = null;
        [SerializeField] private Image normalPortrait = null;
        [SerializeField] private Image compactPortrait = null;

        [SerializeField] private AutoLocalizedTextMeshProUGUI normalHintTitle = null;
        [SerializeField] private AutoLocalizedTextMeshProUGUI compactHintTitle = null;
        [SerializeField] private AutoLocalizedTextMeshProUGUI normalHintMsg = null;
        [SerializeField] private AutoLocalizedTextMeshProUGUI compactHintMsg = null;
        [SerializeField] private AutoLocalizedTextMeshProUGUI normalHintTitle2 = null;
        [SerializeField] private AutoLocalizedTextMeshProUGUI compactHintTitle2 = null;

        [SerializeField] private List<Button> skipButtons = null;

        /// <summary>
        /// True while either fader's ToFadeOut is false.
        /// </summary>
        public bool Active => !normalFader.ToFadeOut || !compactFader.ToFadeOut;

        string currentMessageId;
        AutoLocalizedTextMeshProUGUI currentMessageLabel;

        bool skipTypewriter;

        Coroutine typewriterCoroutine;

        void Start()
        {
            // Both views start faded out instantly; Hide then also clears the blocker.
            compactFader.InstantFadeOut();
            normalFader.InstantFadeOut();
            Hide();
            foreach (var btn in skipButtons)
            {
                btn.onClick.AddListener(Hide);
            }
            Localization.OnLanguageChange += HandleOnLanguageChange;
        }

        void OnDestroy()
        {
            Localization.OnLanguageChange -= HandleOnLanguageChange;
        }

        void Update()
        {
            if (Active && Game.Input.BakingTutorialTrigger.GetButtonDown())
            {
                // A press during an unskipped reveal only completes it. skipTypewriter stays true
                // after a skip, so the next press hides. After a reveal ends on its own, the
                // coroutine reference is null and a single press hides.
                if (typewriterCoroutine != null && !skipTypewriter)
                {
                    skipTypewriter = true;
                }
                else
                {
                    Hide();
                }
            }
            if (Active && typewriterCoroutine != null && Game.Input.LeftClick.GetButtonDown())
            {
                skipTypewriter = true;
            }
        }

        public void Show(Positioning positioning, bool useCompactMode, bool blockInputAndShowSkip, int npcId, string msgID, Vector2 offset = new Vector2())
        {
            // coeff flips vertical offsets for top anchoring, so a positive offset.y moves the
            // view down, away from the top edge.
            var coeff = 1;
            var t = useCompactMode ? compactViewTransform : normalViewTransform;

            switch (positioning)
            {
                case Positioning.Top:
                    t.anchorMin = new Vector2(0.5f, 1);
                    t.anchorMax = new Vector2(0.5f, 1);
                    t.pivot = new Vector2(0.5f, 1);
                    t.anchoredPosition = topOffset;
                    coeff = -1;
                    break;
                case Positioning.Bottom:
                    t.anchorMin = new Vector2(0.5f, 0);
                    t.anchorMax = new Vector2(0.5f, 0);
                    t.pivot = new Vector2(0.5f, 0);
                    t.anchoredPosition = bottomOffset;
                    break;
            }

            // offset is a fraction of the reference resolution: x is scaled by half the width, y
            // by the full height. With 1920x1080, an offset of (0.5, 0.1) and Top, this adds (480,
            // -108) to topOffset.
            var scaledOffset = new Vector2(offset.x * referenceResolution.x / 2f, offset.y * referenceResolution.y * coeff);
            t.anchoredPosition += scaledOffset;

            this.currentMessageId = msgID;
            // If no data is found, the titles and portrait keep their old values. The message then
            // goes to whichever label was chosen last, or nowhere if none was.
            if (Game.Configurations.Shelter.NPC.GetNPCData(npcId, out var data))
            {
                if (!useCompactMode)
                {
                    normalHintTitle.text = data.NameLoc;
                    normalHintTitle2.text = data.AffiliationLocId;
                    currentMessageLabel = normalHintMsg;
                    normalPortrait.sprite = data.NormalPortrait?.LoadAsset<Sprite>();
                }
                else
                {
                    compactHintTitle.text = data.NameLoc;
                    compactHintTitle2.text = data.AffiliationLocId;
                    currentMessageLabel = compactHintMsg;
                    compactPortrait.sprite = data.CompactPortrait?.LoadAsset<Sprite>();
                }
            }

            // Fade(true) goes to the chosen layout's fader and Fade(false) to the other one.
            normalFader.Fade(!useCompactMode);
            compactFader.Fade(useCompactMode);

            blocker.SetActive(blockInputAndShowSkip);
            skipHintNormalParent.SetActive(blockInputAndShowSkip);
            skipHintCompactParent.SetActive(blockInputAndShowSkip);

            ReloadCurrentMessageLabel();

        }

        public void Hide()
        {
            // Also stops the typewriter, so the text stays at however many characters were already
            // revealed.
            StopAllCoroutines();
            normalFader.FadeOut();
            compactFader.FadeOut();
            blocker.SetActive(false);
        }

        void HandleOnLanguageChange(string language)
        {
            ReloadCurrentMessageLabel();
        }

        void ReloadCurrentMessageLabel()
        {
            if (currentMessageLabel != null && !string.IsNullOrEmpty(currentMessageId))
            {
                var txt = LocalizationHelpers.GetTextFilledWithSprites(Localization.Get(currentMessageId));
                currentMessageLabel.text = txt;
                // Restarts the reveal from zero characters, for example after a language change.
                if (typewriterCoroutine != null)
                {
                    StopCoroutine(typewriterCoroutine);
                }
                typewriterCoroutine = StartCoroutine(TypewriterEffect(currentMessageLabel));
            }
        }

        IEnumerator TypewriterEffect(AutoLocalizedTextMeshProUGUI text)
        {
            text.maxVisibleCharacters = 0;
            var elapsedSeconds = 0f;
            skipTypewriter = false;
            // Waits a frame for the new text, then ForceMeshUpdate makes textInfo.characterCount
            // reflect it.
            yield return null;
            text.ForceMeshUpdate();
            var characterCount = text.textInfo.characterCount;
            while (text.maxVisibleCharacters < characterCount)
            {
                if (skipTypewriter)
                {
                    text.maxVisibleCharacters = characterCount;
                    yield break;
                }
                // Unscaled time keeps the reveal moving when Time.timeScale is 0. At 100
                // characters per second, 0.25 s shows 25 characters, and a 60-character message
                // takes about 0.6 s.
                elapsedSeconds += Time.unscaledDeltaTime;
                text.maxVisibleCharacters = Mathf.RoundToInt(elapsedSeconds * typewriterCharsPerSecond);
                yield return null;
            }
            // Reached only when the reveal ends on its own; the skip path leaves the reference
            // set.
            typewriterCoroutine = null;
        }
    }
}
