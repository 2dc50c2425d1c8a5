/*
 * Shows one quest step in the quest panel: a header line plus the quest items the panel adds to
 * it, faded through a CanvasGroup. Init stores the description and step, switches to the
 * header-less layout when the description is empty, and loads the text one frame later.
 * AddQuestItem queues items, and a single coroutine reveals the hidden ones one at a time,
 * timeInterval seconds apart, asking the panel to reset its scroll after each one. Done dims the
 * step to half alpha and swaps the done and not-done object sets, but only while Visible; Show
 * applies the same state when it is called later.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CS.Quests
{
    using GUI.ScreenUI;

    public class QuestStepItem : MonoBehaviour
    {
        /// <summary>
        /// Localization key for the header. An empty value selects the header-less layout in Init,
        /// and ReloadDescription writes the key to the text component.
        /// </summary>
        public string DescriptionID;

        [SerializeField]
        private QuestStep stepBase;

        [SerializeField]
        private AutoLocalizedTextMeshProUGUI tmpDescriptionPro;

        [SerializeField]
        private RectTransform questItemsParent;

        [SerializeField]
        private CanvasGroup fader;

        [SerializeField]
        private float fadeDuration;

        [SerializeField] 
        private VerticalLayoutGroup questConditionsLayoutGroup;

        [SerializeField]
        private int emptyHeaderConditionLayoutGroupLeftPadding;

        [SerializeField]
        private RectTransform headerRectTransform;
        
        [SerializeField]
        private List<GameObject> questDoneActiveObjects = new List<GameObject>();
        
        [SerializeField]
        private List<GameObject> questDoneInactiveObjects = new List<GameObject>();

        /// <summary>
        /// Backing field for Done. Show and Hide read it to choose half alpha and half the fade
        /// time.
        /// </summary>
        private bool done;

        /// <summary>
        /// Items in the order they were added. ShowQuests always reveals the first one that is
        /// still hidden.
        /// </summary>
        private List<QuestItem> questItems = new List<QuestItem>();

        /// <summary>
        /// Seconds before the first reveal, and between consecutive reveals, in ShowQuests.
        /// </summary>
        private float timeInterval = 0.3f;
        private float timeToStartShowingNextItem;
        /// <summary>
        /// True while ShowQuests runs, so a further AddQuestItem does not start a second coroutine.
        /// </summary>
        private bool isAppearing;

        public QuestStep StepBase
        {
            get { return stepBase; }
            private set { stepBase = value; }
        }

        public RectTransform Content => questItemsParent;

        public RectTransform QuestItemsParent => questItemsParent;

        public bool Done
        {
            get => done;
            // When the step is not Visible, only the flag changes here; the dimming and the object
            // swap wait for Show.
            set
            {
                done = value;
                if (Visible && done)
                {
                    fader.DOFade(0.5f, fadeDuration * 0.5f);
                    questDoneInactiveObjects.ForEach(x => x?.SetActive(!Done));
                    questDoneActiveObjects.ForEach(x => x?.SetActive(Done));
                }
            }
        }

        public bool Visible
        {
            get; protected set;
        }

        public void Init(string descriptionId, QuestStep step = null)
        {
            DescriptionID = descriptionId;
            stepBase = step;

            if (string.IsNullOrEmpty(DescriptionID))
            {
                // With no header, the conditions list gets the left padding set in the inspector
                // for that case.
                if (questConditionsLayoutGroup != null)
                {
                    questConditionsLayoutGroup.padding.left = emptyHeaderConditionLayoutGroupLeftPadding;
                }

                if (headerRectTransform != null)
                {
                    headerRectTransform.gameObject.SetActive(false);
                }
            }

            Game.Coroutines.StartWaitForNextFrame(() => // because AutoLocalizedTextMeshProUGUI from header gets initiated later than OnEnable, if we use DescriptionID directly the text from quest prefab and not from quest dictionary is shown
            {
                ReloadDescription("");
            });

            // Done is normally still false here, so the not-done objects are shown and the done
            // objects hidden.
            questDoneInactiveObjects.ForEach(x => x?.SetActive(!Done));
            questDoneActiveObjects.ForEach(x => x?.SetActive(Done));
        }

        public void Show()
        {
            Visible = true;
            // Done steps fade to 0.5 over half the duration; other steps fade to full alpha over
            // the whole duration.
            fader.DOFade(done ? 0.5f : 1, done ? fadeDuration * 0.5f : fadeDuration);
            questDoneInactiveObjects.ForEach(x => x?.SetActive(!done));
            questDoneActiveObjects.ForEach(x => x?.SetActive(done));
        }

        public void Hide()
        {
            Visible = false;
            fader.DOFade(0, done ? fadeDuration * 0.5f : fadeDuration);
        }

        public void AddQuestItem(QuestItem item)
        {
            questItems.Add(item);
            if (!isAppearing)
                Game.Coroutines.StartCoroutine(ShowQuests());
        }

        /// <summary>
        /// Example with timeInterval 0.3 and three items added together: the first appears 0.3 s
        /// after the start, the second at 0.6 s and the third at 0.9 s, measured in unscaled time.
        /// Items added while the loop runs are picked up by its next Any check.
        /// </summary>
        IEnumerator ShowQuests()
        {
            isAppearing = true;
            yield return new WaitForSecondsRealtime(timeInterval);
            while (questItems.Any(x => !x.Visible))
            {
                if (Time.unscaledTime < timeToStartShowingNextItem)
                    yield return null;
                else
                {
                    questItems.First(x => !x.Visible).Show();
                    timeToStartShowingNextItem = Time.unscaledTime + timeInterval;
                    QuestsPanel.Me.resetScroll = true;
                }
            }
            isAppearing = false;
        }

        /// <summary>
        /// The lang argument is not used here; overrides receive it.
        /// </summary>
        public virtual void ReloadDescription(string lang)
        {
            SetDescriptionText(DescriptionID);
        }
        
        protected void SetDescriptionText(string text)
        {
            tmpDescriptionPro.text = text;
        }

        protected virtual void Awake()
        {

        }

        protected virtual void OnDestroy()
        {

        }
    }
}
