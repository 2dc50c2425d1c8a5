/*
 * Drives the on-screen quest list as a scene-wide panel reached through Me. Quest steps are
 * QuestStepItem instances stacked under content, with a separator between consecutive steps; the
 * list can be capped by dropping the oldest steps, and the last step is the current one. Each
 * Report method instantiates a prefab into the current step's content, initializes it, and hands
 * it to the step item whose StepBase matches, falling back to the current step. Two states shape
 * the view. The static Visible flag makes Update fade the panel in or out. Active (maximized or
 * minimized) starts a short animation and then lets Update ease alpha, scale or position toward
 * the targets. The public resetScroll flag is set by many callers and consumed once per frame in
 * Update.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


namespace CS.Quests
{
    using LanleTix;
    using GUI;
    using GUI.ScreenUI;
    using GUI.TV;

    public class QuestsPanel : MonoBehaviour
    {

        /// <summary>
        /// Fade scales and fades the panel, and when minimized hides all steps except the current
        /// one. Move slides the panel between visiblePosition and hiddenPosition.
        /// </summary>
        enum AnimationType
        {
            Fade,
            Move
        }

        enum WindowSizeState
        {
            None ,
            Minimized,
            Maximized
        }

        /// <summary>
        /// Tolerance that IsPanelMinimized applies on each axis of the anchored position.
        /// </summary>
        private const float PANEL_MINIMIZED_POSITION_ACCURACY = 0.01f;

        /// <summary>
        /// Written by MinimizeToLastState, then read and reset to None by MaximizeToLastState.
        /// </summary>
        private WindowSizeState lastSizeState;

        public static QuestsPanel Me
        {
            get
            {
                // Searches the scene only when no instance has assigned itself. Awake assigns me
                // before the object deactivates itself.
                if (me == null)
                    me = FindObjectOfType<QuestsPanel>();

                return me;
            }
            set => me = value;
        }

        public QuestStepItem CurrentQuestStep
        {
            get
            {
                // Never returns without a step: with an empty list it first creates one with an
                // empty description, which takes the header-less path in Init.
                if (questSteps.Count == 0)
                    StartNewQuestStep(string.Empty);
                return questSteps[questSteps.Count - 1];
            }
        }

        protected static QuestsPanel me;

        /// <summary>
        /// When true, StartNewQuestStep removes the oldest steps so that at most limitedQuestCount
        /// remain after the new step is added.
        /// </summary>
        [SerializeField]
        private bool limitQuestCount = false;
        [SerializeField]
        private int limitedQuestCount;
        [SerializeField]
        private bool allowHideWindow = true;
        [SerializeField]
        private bool showMinimizeHintLabel = true;

        [SerializeField]
        private CanvasGroup panelFader;
        [SerializeField]
        private CanvasGroup questsFader;
        [SerializeField]
        private CanvasGroup headerFader;
        /// <summary>
        /// Rate per second for the alpha changes in Update; it also sets the Lerp factors there.
        /// </summary>
        [SerializeField]
        private float fadeSpeed;
        /// <summary>
        /// Alpha change per second in the Switch, Show and Hide routines. For example, a value of 2
        /// makes a full fade take 0.5 s.
        /// </summary>
        [SerializeField]
        private float resetSpeed;
        [SerializeField]
        protected RectTransform panel;
        [SerializeField]
        protected RectTransform content;
        [SerializeField]
        private ScrollRect scrollRect;
        [SerializeField]
        private Scrollbar scroll;

        [SerializeField]
        private QuestStepItem questStepPrefab;
        private QuestStepItem currentQuestStep;

        [SerializeField]
        private QuestItem standardPrefab;
        [SerializeField]
        private QuestItem buyItemsPrefab;
        [SerializeField]
        private QuestItem repairStandsPrefab;
        [SerializeField]
        private QuestItem pickItemPrefab;
        [SerializeField]
        private QuestItem goToPrefab;
        [SerializeField]
        private QuestItem moveToPrefab;
        [SerializeField]
        private QuestItem emptyHandsPrefab;
        [SerializeField]
        private QuestItem seasonPrefab;
        [SerializeField]
        private QuestItem pourPrefab;
        [SerializeField]
        private QuestItem productContainerPrefab;
        [SerializeField]
        private QIIngredientInPizzaDoughMachine ingredientInPizzaDoughMachinePrefab;
        [SerializeField]
        private QIIngredientInPizzaSauceMachine ingredientInPizzaSauceMachinePrefab;
        [SerializeField]
        private QIProductsQuantityInContainer productQuantityInContainerPrefab;
        [SerializeField]
        private QIIngredientOnPizza ingredientOnPizzaPrefab;
        [SerializeField]
        private QIShelterCaravanTrade shelterCaravanTradePrefab;
        [SerializeField]
        private QIWithCounter questWithCounterPrefab;

        [SerializeField]
        private AutoLocalizedText header;
        [SerializeField]
        private AutoLocalizedTextMeshProUGUI headerTextMeshPro;

        [SerializeField]
        private GameObject separatorPrefab;

        /// <summary>
        /// Oldest step first, and the last entry is the current step. When separatorPrefab is set,
        /// separators stays one shorter than questSteps while both are non-empty.
        /// </summary>
        private List<QuestStepItem> questSteps = new List<QuestStepItem>();
        private List<GameObject> separators = new List<GameObject>();

        [Header("Animation")]
        [SerializeField]
        private AnimationType animationType = AnimationType.Move;
        [SerializeField]
        private float animationDuration;

        [SerializeField]
        private Vector2 minScale;
        [SerializeField]
        private Vector2 maxScale;

        [SerializeField]
        private float minAlpha;
        [SerializeField]
        private float maxAlpha;

        [SerializeField]
        private Vector3 visiblePosition;
        [SerializeField]
        private Vector3 hiddenPosition;

        [SerializeField]
        private float holdButtonTime;
        [SerializeField]
        private Image holdButtonImage;

        bool active;
        bool previousDPadValue;

        /// <summary>
        /// Requests a scroll to the bottom. Update applies it once, clears it, and skips
        /// ControlScroll on that frame.
        /// </summary>
        public bool resetScroll;

        /// <summary>
        /// Handle of the running ShowActive animation, null when idle. Update also checks it before
        /// accepting the hold-to-toggle input.
        /// </summary>
        Coroutine animation;

        /// <summary>
        /// Handle of DisactivateRoutine, kept so that Show can cancel a pending deactivation.
        /// </summary>
        Coroutine disactivation;

        public bool Active
        {
            get => active;
            // Setting the property always restarts the animation, even when the value does not
            // change. In Fade mode, the minimized panel keeps only the current step and hides
            // every separator; maximizing shows them again.
            protected set
            {
                active = value;
                ShowActive(active);
                switch (animationType)
                {
                    case AnimationType.Fade:
                        foreach (var item in questSteps)
                        {
                            if (item != CurrentQuestStep)
                                item.gameObject.SetActive(active);
                        }
                        foreach (var item in separators)
                        {
                            item.gameObject.SetActive(active);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Static, so it reflects whichever panel set it last. Update fades panelFader toward zero
        /// while it is false.
        /// </summary>
        public static bool Visible
        {
            get; private set;
        }

        public void Show()
        {
            // Without this, a recent Hide would still deactivate the object once the alpha reached
            // zero.
            if (disactivation != null)
                Game.Coroutines.StopCoroutine(disactivation);

            gameObject.SetActive(true);

            Visible = true;
            Active = true;
        }

        /// <summary>
        /// Unlike Show, this sets the alpha directly and neither activates the object nor changes
        /// Active.
        /// </summary>
        public void ForceShow()
        {
            Visible = true;
            panelFader.alpha = 1f;
            resetScroll = true;
        }

        public void Hide()
        {
            Visible = false;
            // Update lowers panelFader.alpha while Visible is false, and the routine deactivates
            // the object once the alpha reaches zero.
            disactivation = Game.Coroutines.StartCoroutine(DisactivateRoutine());
        }

        IEnumerator DisactivateRoutine()
        {
            while (panelFader.alpha > 0f)
            {
                yield return null;
            }
            gameObject.SetActive(false);

            disactivation = null;
        }

        /// <summary>
        /// Leaves the object active, unlike Hide.
        /// </summary>
        public void ForceHide()
        {
            Visible = false;
            panelFader.alpha = 0f;
        }

        public void SwitchPanelToVisibleImmediate()
        {
            panelFader.alpha = 1f;
            Visible = true;
        }

        public void SwitchPanelToInvisibleImmediate()
        {
            panelFader.alpha = 0f;
            Visible = false;
        }

        /// <summary>
        /// Alpha rises by resetSpeed per second of unscaled time, clamped to 1; starting from 0
        /// with resetSpeed 4, it reaches 1 after about 0.25 s. onEnd runs afterwards, then
        /// nextRoutine runs as a nested coroutine.
        /// </summary>
        public IEnumerator SwitchPanelToVisibleRoutine(Action onEnd = null, IEnumerator nextRoutine = null)
        {
            Visible = true;
            float panelAlpha = panelFader.alpha;
            while (panelAlpha < 1f)
            {
                yield return null;
                panelAlpha = Mathf.Clamp01(panelAlpha + Time.unscaledDeltaTime * resetSpeed);
                panelFader.alpha = panelAlpha;
            }
            onEnd?.Invoke();
            yield return nextRoutine;
        }

        /// <summary>
        /// Visible stays true while the alpha falls and is cleared only at zero, before onEnd runs.
        /// </summary>
        public IEnumerator SwitchPanelToInvisibleRoutine(Action onEnd = null, IEnumerator nextRoutine = null)
        {
            float panelAlpha = panelFader.alpha;
            while (panelFader.alpha > 0f)
            {
                yield return null;
                panelAlpha = Mathf.Clamp01(panelAlpha - Time.unscaledDeltaTime * resetSpeed);
                panelFader.alpha = panelAlpha;
            }
            Visible = false;
            onEnd?.Invoke();
            yield return nextRoutine;
        }

        public void Maximize()
        {
            if (Visible)
            {
                Active = true;
            }
        }

        /// <summary>
        /// Restores the maximized state only if MinimizeToLastState recorded it. A panel that was
        /// maximized, then minimized through MinimizeToLastState, becomes Active again here; a
        /// panel the player had already minimized stays minimized. The record is cleared in both
        /// cases.
        /// </summary>
        public void MaximizeToLastState()
        {
            if (Visible && !Active)
            {
                if (lastSizeState == WindowSizeState.Maximized)
                {
                    Active = true;
                }
                lastSizeState = WindowSizeState.None;
                resetScroll = true;
            }
        }

        public void Minimize()
        {
            if (Visible)
            {
                Active = false;
            }
        }

        public void MinimizeToLastState()
        {
            // Records whether the panel was maximized before minimizing it, so that
            // MaximizeToLastState can restore it.
            if (Visible)
            {
                if (Active)
                {
                    Active = false;
                    lastSizeState = WindowSizeState.Maximized;
                }
                else
                {
                    lastSizeState = WindowSizeState.Minimized;
                }
            }
        }


        void ShowActive(bool active)
        {
            // Stops the running animation first, so only one ShowActive coroutine runs at a time.
            if (animation != null)
                Game.Coroutines.StopCoroutine(animation);
            animation = Game.Coroutines.StartCoroutine(ShowActive(active, animationDuration));
        }

        IEnumerator ShowActive(bool active, float time)
        {
            // The scroll reset is requested before the one-frame wait, so Update applies it, and
            // the start values are read after that frame.
            resetScroll = true;
            yield return null;
            var targetAlpha = active ? maxAlpha : minAlpha;
            var startAlpha = panelFader.alpha;

            var targetScale = active ? maxScale : minScale;
            var startScale = panel.localScale;

            var targetPosition = active ? visiblePosition : hiddenPosition;
            var startPosition = panel.anchoredPosition;

            // timePassed is clamped so the last step lands exactly on the target; with time 0.5,
            // the panel is halfway after 0.25 s. A time of 0 skips the loop entirely.
            float timePassed = 0f;
            while (timePassed < time)
            {
                timePassed += UnityEngine.Time.unscaledDeltaTime;
                timePassed = Mathf.Clamp(timePassed, 0f, time);
                switch (animationType)
                {
                    case AnimationType.Fade:
                        panelFader.alpha = Mathf.Lerp(startAlpha, targetAlpha, timePassed / time);
                        panel.localScale = Vector3.Lerp(startScale, targetScale, timePassed / time);
                        break;
                    case AnimationType.Move:
                        panel.anchoredPosition = Vector3.Lerp(startPosition, targetPosition, timePassed / time);
                        break;
                    default:
                        break;
                }
                yield return null;
            }
            animation = null;
        }

        /// <summary>
        /// Zakończ wybrany krok zadania
        /// </summary>
        /// <param name="step">Obiekt kroku</param>
        public void EndStep(QuestStep step)
        {
            if (questSteps.Count > 0)
            {
                // Matches by reference, so a null step matches the first item that was created
                // without a QuestStep. Only the first match is marked done.
                QuestStepItem qsi = questSteps.FirstOrDefault(x => x.StepBase == step);
                if (qsi != null)
                    qsi.Done = true;
            }
        }

        /// <summary>
        /// Zresetuj panel zadań
        /// </summary>
        /// <param name="headerID">Nowy nagłówek</param>
        public void ResetPanel(string headerID)
        {
            // Destroys every step item and separator before the new header is set.
            for (int i = 0; i < questSteps.Count; i++)
            {
                Destroy(questSteps[i].gameObject);
            }
            questSteps.Clear();

            for (int i = 0; i < separators.Count; i++)
            {
                Destroy(separators[i].gameObject);
            }
            separators.Clear();

            SetHeader(headerID);
        }

        public void SetHeader(string headerID)
        {
            if (header != null)
                header.text = headerID;

            if (headerTextMeshPro != null)
                headerTextMeshPro.text = headerID;

            // Layout groups are rebuilt in reverse GetComponentsInChildren order. Children come
            // after their parents in that list, so they are sized before their parents.
            LayoutGroup[] layouts = headerFader.GetComponentsInChildren<LayoutGroup>();
            for (int i = layouts.Length - 1; i > -1; i--)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(layouts[i].transform as RectTransform);
            }
        }

        /// <summary>
        /// Fades the header and the quest list, not the panel, from 1 to 0 at resetSpeed per second
        /// regardless of their current alpha. It then calls onEnd and runs nextRoutine.
        /// </summary>
        public IEnumerator HideRoutine(IEnumerator nextRoutine, Action onEnd = null)
        {
            float fade = 1f;
            while (fade > 0f)
            {
                yield return null;
                fade -= Time.unscaledDeltaTime * resetSpeed;
                headerFader.alpha = questsFader.alpha = fade;
            }
            if (onEnd != null)
                onEnd();
            yield return nextRoutine;
        }

        /// <summary>
        /// Mirror of HideRoutine, fading from 0 to 1.
        /// </summary>
        public IEnumerator ShowRoutine(IEnumerator nextRoutine, Action onEnd = null)
        {
            float fade = 0f;
            while (fade < 1f)
            {
                yield return null;
                fade += Time.unscaledDeltaTime * resetSpeed;
                headerFader.alpha = questsFader.alpha = fade;
            }
            if (onEnd != null)
                onEnd();
            yield return nextRoutine;
        }

        /// <summary>
        /// Początek kolejnego kroku zadań
        /// </summary>
        /// <param name="descriptionId">ID opisu</param>
        /// <param name="step">Obiekt kroku</param>
        public void StartNewQuestStep(string descriptionId, QuestStep step = null)
        {
            // A separator is created only when a previous step exists, and it takes the panel's
            // current Active state. While the panel is minimized, the previous step is hidden so
            // only the new step shows.
            if (questSteps.Count > 0)
            {
                if (separatorPrefab != null)
                {
                    GameObject separator = Instantiate(separatorPrefab, content);
                    separators.Add(separator);
                    separator.SetActive(Active);
                }

                if (CurrentQuestStep != null && !Active)
                    CurrentQuestStep.gameObject.SetActive(false);
            }
            // Trimming runs after the separator is added. With a limit of 3 and three steps, it
            // removes step 0 and separator 0, leaving two steps and two separators; the new step
            // then makes three steps and two separators.
            while (limitQuestCount && questSteps.Count >= limitedQuestCount)
            {
                Destroy(questSteps[0].gameObject);
                questSteps.RemoveAt(0);

                if (separators.Count > 0)
                {
                    Destroy(separators[0].gameObject);
                    separators.RemoveAt(0);
                }
            }

            QuestStepItem qsi = Instantiate(questStepPrefab, content);
            qsi.Init(descriptionId, step);

            // Show runs before the item joins the list, so the new step becomes CurrentQuestStep
            // only after this line.
            qsi.Show();
            questSteps.Add(qsi);
        }

        void ReportQuest(QuestItem qi)
        {
            // Reading CurrentQuestStep creates a step first if the list is empty.
            CurrentQuestStep.AddQuestItem(qi);
            resetScroll = true;
        }

        protected virtual void ReportQuest(QuestStep step, QuestItem qi)
        {
            // Requires a non-null StepBase to match, so items reported with a null step go to the
            // current step.
            QuestStepItem qsi = questSteps.FirstOrDefault(x => x.StepBase == step && x.StepBase != null);
            if (qsi != null)
            {
                qsi.AddQuestItem(qi);
                // Only additions to the current step request a scroll reset; a matched older step
                // reveals its item without moving the scroll.
                if (qsi == CurrentQuestStep)
                    resetScroll = true;
            }
            else
            {
                ReportQuest(qi);
            }
        }

        /// <summary>
        /// Zgłoszenie jak najmniejszej odległości do obiektu
        /// </summary>
        /// <param name="step">Obiekt kroku</param>
        /// <param name="condition">Warunek</param>
        /// <returns>Zgłoszony wpis</returns>
        public QuestItem ReportQuestGoTo(QuestStep step, CSQCGoTo condition, string customLocalizationKey = "")
        {
            // Every Report method follows this pattern. The prefab field must hold an instance of
            // the cast type, or the cast throws. Reading CurrentQuestStep here also creates a step
            // if none exists.
            QIGoTo qi = (QIGoTo)Instantiate(goToPrefab, CurrentQuestStep.Content);
            qi.Init(condition, customLocalizationKey);
            ReportQuest(step, qi);
            return qi;
        }

        /// <summary>
        /// Zgłoszenie unoszenia obiektu do określonego obszaru
        /// </summary>
        /// <param name="step">Obiekt kroku</param>
        /// <param name="condition">Warunek</param>
        /// <returns>Zgłoszony wpis</returns>
        public QuestItem ReportQuestMoveTo(QuestStep step, CSQCObjectInArea condition)
        {
            QIMoveItemToArea qi = (QIMoveItemToArea)Instantiate(moveToPrefab, CurrentQuestStep.Content);
            qi.Init(condition);
            ReportQuest(step, qi);
            return qi;
        }

        /// <summary>
        /// Zgłoszenie kupna przedmiotów
        /// </summary>
        /// <param name="step">Obiekt kroku</param>
        /// <param name="target">Cel zakupów</param>
        /// <param name="withIds">Identyfikatory kupowanych przedmiotów</param>
        /// <param name="quantity">Ilość kupowanych rzeczy</param>
        ///  <param name="discardExistingObjects">Zaokrąglenie liczby produktów od dołu do najbliższej liczby całkowitej</param>
        /// <returns>Zgłoszony wpis</returns>
        public QuestItem ReportQuestBuyItems(QuestStep step, QIBuyTarget target, List<int> withIds, int quantity, bool discardExistingObjects)
        {
            QIBuyItems qi = (QIBuyItems)Instantiate(buyItemsPrefab, CurrentQuestStep.Content);
            qi.Init(target, withIds, quantity, discardExistingObjects);
            ReportQuest(step, qi);
            return qi;
        }

        /// <summary>
        /// Zgłoszenie naprawienia stojaków
        /// </summary>
        /// <param name="step">Obiekt kroku</param>
        /// <param name="withId">Identyfikatory stojaka</param>
        /// <returns>Zgłoszony wpis</returns>
        public QuestItem ReportQuestRepairStands(QuestStep step, int withId)
        {
            QIRepairStands qi = (QIRepairStands)Instantiate(repairStandsPrefab, CurrentQuestStep.Content);
            qi.Init(withId);
            ReportQuest(step, qi);
            return qi;
        }

        /// <summary>
        /// Zgłoszenie podniesienia obiektu
        /// </summary>
        /// <param name="step">Obiekt kroku</param>
        /// <param name="type">Typ obiektu</param>
        /// <param name="withIds">Identyfikatory przedmiotów</param>
        /// <returns>ZGłoszony wpis</returns>
        public QuestItem ReportQuestPickItem(QuestStep step, ObjectType type, List<int> withIds)
        {
            QIPickItem qi = (QIPickItem)Instantiate(pickItemPrefab, CurrentQuestStep.Content);
            qi.Init(type, withIds);
            ReportQuest(step, qi);
            return qi;
        }

        /// <summary>
        /// Zgłoszenie opróżnienia rąk
        /// </summary>
        /// <param name="step">Obiekt kroku</param>
        /// <returns>Zgłoszony wpis</returns>
        public QuestItem ReportQuestEmptyHands(QuestStep step, string questId)
        {
            QIEmptyHands qi = (QIEmptyHands)Instantiate(emptyHandsPrefab, CurrentQuestStep.Content);
            qi.Init(questId);
            ReportQuest(step, qi);
            return qi;
        }

        /// <summary>
        /// Zgłoszenie przyprawienia potrawy
        /// </summary>
        /// <param name="step">Obiekt kroku</param>
        /// <param name="product">Produkt do przyprawienia</param>
        /// <param name="spice">Przyprawa</param>
        /// <param name="mass">Minimalna masa przyprawy</param>
        /// <returns>Zgłoszony wpis</returns>
        public QuestItem ReportQuestSeasonWithSpices(QuestStep step, string product, string spice, float mass)
        {
            QISeasonWithSpices qi = (QISeasonWithSpices)Instantiate(seasonPrefab, CurrentQuestStep.Content);
            qi.Init(product, spice, mass);
            ReportQuest(step, qi);
            return qi;
        }

        /// <summary>
        /// Zgłoszenie wylania spirytusu do kubłaa
        /// </summary>
        /// <param name="step">Obiekt kroku</param>
        /// <param name="container">Identyfikator Pojemnika</param>
        /// <param name="fluid">Identyfikator cieczy</param>
        /// <param name="mass">Minimalna pojemność cieczy</param>
        /// <returns>Zgłoszony wpis</returns>
        public QuestItem ReportQuestPourFluid(QuestStep step, string container, string fluid, float mass)
        {
            QIPouring qi = (QIPouring)Instantiate(pourPrefab, CurrentQuestStep.Content);
            qi.Init(container, fluid, mass);
            ReportQuest(step, qi);
            return qi;
        }

        /// <summary>
        /// Zgłoszenie włożenia jedzenia do pojemnika
        /// </summary>
        /// <param name="step">Obiekt kroku</param>
        /// <param name="containerId">Identyfikator pojemnika</param>
        /// <param name="productId">Identyfikator produktu</param>
        /// <param name="productMass">Masa produktu</param>
        /// <returns>Obiekt zaraportowany</returns>
        public QuestItem ReportQuestProductInContainer(QuestStep step, int containerId, int productId, float productMass)
        {
            QIProductInContainer qi = (QIProductInContainer)Instantiate(productContainerPrefab, CurrentQuestStep.Content);
            qi.Init(containerId, productId, productMass);
            ReportQuest(step, qi);
            return qi;
        }

        public QuestItem ReportQuestIngredientsInPizzaDoughMachine(QuestStep step, int productID, int gramsWeight, float acceptableErrorMargin, string customLocalizationKey)
        {
            // These prefab fields are declared with the concrete type, so Instantiate returns it
            // and no cast is needed.
            QIIngredientInPizzaDoughMachine qi = Instantiate(ingredientInPizzaDoughMachinePrefab, CurrentQuestStep.Content);
            qi.Init(productID, gramsWeight, acceptableErrorMargin, customLocalizationKey);
            ReportQuest(step, qi);
            return qi;
        }
        public QuestItem ReportQuestIngredientsInPizzaSauceMachine(QuestStep step, int productID, int gramsWeight, string customLocalizationKey)
        {
            QIIngredientInPizzaSauceMachine qi = Instantiate(ingredientInPizzaSauceMachinePrefab, CurrentQuestStep.Content);
            qi.Init(productID, gramsWeight, customLocalizationKey);
            ReportQuest(step, qi);
            return qi;
        }
        public QuestItem ReportQuestProductQuantityInContainer(QuestStep step, int containerID, int productID, int gramsWeight, string customLocalizationKey)
        {
            QIProductsQuantityInContainer qi = Instantiate(productQuantityInContainerPrefab, CurrentQuestStep.Content);
            qi.Init(containerID, productID, gramsWeight, customLocalizationKey);
            ReportQuest(step, qi);
            return qi;
        }
        public QIIngredientOnPizza ReportQuestIngredientOnPizza(QuestStep step, int productID, int gramsWeight, bool insertWeights, string localizationKey)
        {
            QIIngredientOnPizza qi = Instantiate(ingredientOnPizzaPrefab, CurrentQuestStep.Content);
            qi.Init(productID, gramsWeight, insertWeights, localizationKey);
            ReportQuest(step, qi);
            return qi;
        }

        public QIShelterCaravanTrade ReportQuestShelterCaravanTrade(QuestStep step, string descriptionLocalizationKey, string nameLocalizationKey, int targetQuantity)
        {
            QIShelterCaravanTrade qi = Instantiate(shelterCaravanTradePrefab, CurrentQuestStep.Content);
            qi.Init(descriptionLocalizationKey, nameLocalizationKey, targetQuantity);
            ReportQuest(step, qi);
            return qi;
        }

        public QIWithCounter ReportQuestWithCounter(QuestStep step, bool translateDescription, string description, int targetQuantity)
        {
            QIWithCounter qi = Instantiate(questWithCounterPrefab, CurrentQuestStep.Content);
            qi.Init(translateDescription, description, targetQuantity);
            ReportQuest(step, qi);
            return qi;
        }

        /// <summary>
        /// Zgłoszenie ogólnego zadania
        /// </summary>
        /// <param name="step">Obiekt kroku</param>
        /// <param name="ids">Identyfikatory warunków, jakie mogą być ich pomiotem</param>
        /// <param name="targetIds">Opcjonalne identyfikatory opisów, na które dane zadanie ogólne ma być reaktywne w kwestii ich narzuconej kolejnosci. Jeżeli głowne zadanie ogólne jest wykonane, a nie ma wykonanych zadań pobocznych, to próba wysłania wiadomości "enable" do każdego z tych zadań ogólnych</param>
        /// <returns>Zgłoszony wpis</returns>
        public QuestItem ReportStandardQuest(QuestStep step, string[] ids, params string[] targetIds)
        {
            // targetIds arrives as a params array, so it is empty, not null, when the caller
            // passes no extra ids.
            QIStandard qi = (QIStandard)Instantiate(standardPrefab, CurrentQuestStep.Content);
            qi.Init(ids, targetIds);
            ReportQuest(step, qi);
            return qi;
        }

        void ControlScroll()
        {
            // Scroll input is ignored when there is no scrollbar, the screen GUI is active, any
            // generic window is open, or the cursor is over a TV.
            if (scroll == null || ScreenGUI.Me != null && ScreenGUI.Me.IsActive || GUIGenericWindow.AnyWindowActive || TVUI.CursorIsOverAnyTV)
                return;
            FakeCanvasPointer.ControlVerticalScroll(scroll, 1f, false, true);
        }

        protected virtual void Awake()
        {
            // Registering before hiding makes Me work while the panel is inactive; Show activates
            // it again.
            me = this;
            gameObject.SetActive(false);
        }

        protected virtual void Update()
        {
            if (!gameObject.activeSelf)
                return;
            // Uses unscaled time, so the panel keeps animating while Time.timeScale is reduced or
            // zero.
            float delta = Time.unscaledDeltaTime * fadeSpeed;
            if (!Visible)
            {
                panelFader.alpha -= delta;
                // Returning here means neither the scroll reset nor the hold input is processed
                // while the panel is hidden.
                return;
            }
            else if (Active)
            {
                panelFader.alpha += delta;
                switch (animationType)
                {
                    case AnimationType.Fade:
                        // Lerp with a per-frame factor eases toward the target. With fadeSpeed 2
                        // at 60 fps, delta is about 0.033, so each frame closes about 3.3% of the
                        // remaining gap; Move uses three times that factor.
                        panel.localScale = Vector3.Lerp(panel.localScale, maxScale, delta);
                        break;
                    case AnimationType.Move:
                        panel.anchoredPosition = Vector3.Lerp(panel.anchoredPosition, visiblePosition, delta * 3f);
                        break;
                    default:
                        break;
                }
                if (!resetScroll)
                    ControlScroll();
            }
            else
            {
                switch (animationType)
                {
                    case AnimationType.Fade:
                        // When minimized in Fade mode, the alpha eases toward minAlpha instead of
                        // dropping linearly.
                        panelFader.alpha = Mathf.Lerp(panelFader.alpha, minAlpha, delta);
                        panel.localScale = Vector3.Lerp(panel.localScale, minScale, delta);
                        break;
                    case AnimationType.Move:
                        panel.anchoredPosition = Vector3.Lerp(panel.anchoredPosition, hiddenPosition, delta * 3f);
                        break;
                    default:
                        break;
                }
            }

            if (resetScroll)
            {
                // A normalizedPosition of zero is the bottom-left of the scroll range.
                if (scrollRect.IsNull() == false)
                    scrollRect.normalizedPosition = Vector2.zero;
                resetScroll = false;
            }

            // The hold input is read only while no ShowActive animation runs and hiding is
            // allowed.
            if (animation == null && allowHideWindow)
            {
                if (holdButtonImage != null)
                {
                    if (Game.Input.TutorialWindow.GetButtonDown(false, ""))
                    {
                        // The fill image tracks the hold over holdButtonTime and resets to empty
                        // when the tween completes; releasing early kills the tween and empties
                        // the image.
                        holdButtonImage.DOFillAmount(1f, holdButtonTime).OnComplete(() => holdButtonImage.fillAmount = 0f);
                    }
                    else if (Game.Input.TutorialWindow.GetButtonUp(false, ""))
                    {
                        holdButtonImage.DOKill();
                        holdButtonImage.fillAmount = 0f;
                    }
                }
                if (Game.Input.TutorialWindow.GetButtonTimedPressDown(showMinimizeHintLabel, "tut_tutorial_window", holdButtonTime))
                {
                    // Toggling Active restarts the animation, which blocks this input until the
                    // animation finishes.
                    Active = !Active;
                }
            }
        }

        /// <summary>
        /// True when the anchored position is within 0.01 of hiddenPosition on both x and y. Only
        /// Move mode drives the panel toward hiddenPosition.
        /// </summary>
        protected bool IsPanelMinimized() => Mathf.Abs(panel.anchoredPosition.x - hiddenPosition.x) < PANEL_MINIMIZED_POSITION_ACCURACY
                                          && Mathf.Abs(panel.anchoredPosition.y - hiddenPosition.y) < PANEL_MINIMIZED_POSITION_ACCURACY;
    }
}
