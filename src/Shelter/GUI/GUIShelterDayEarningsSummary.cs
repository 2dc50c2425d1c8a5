/*
 * Builds and animates the end-of-day earnings screen of the shelter day summary. It lists one row
 * per dish sold, a separate list of special order results and failed timed-out orders, and the
 * day's total. OnSummaryBegin fills the rows from the checkout and factions services and puts
 * every animated element into its prepared state. FirstTimeOpenAnimation later plays their entries
 * in a fixed order once the window is fully visible. The details button, or its joystick input,
 * sets a flag that makes NextScreen return the details screen instead of the default next screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Shelter.GUI.DaySummary.Earnings;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI
{
    public class GUIShelterDayEarningsSummary : GUIShelterDaySummaryScreen
    {
        [Header("Summary setup")]
        [SerializeField]
        GUIShelterDaySummaryScreen detailsScreen;

        // Scroll speed configuration
        [SerializeField]
        float scrollSpeed = 10f;
        [Header("Screen setup")]
        [SerializeField]
        ShelterDayEarningsListElement listElementTemplate;
        [SerializeField]
        RectTransform soldDishesParent;
        [SerializeField]
        RectTransform specialOrdersParent;
        [SerializeField]
        GameObject specialOrdersList;
        [SerializeField]
        List<GUIAnimatedEntryElement> specialOrdersHeaderElements;
        [SerializeField]
        TMP_Text totalEarningsText;
        [SerializeField]
        Button detailsButton;
        [SerializeField]
        GameObject header;
        [SerializeField]
        LayoutGroup frameContentLayoutGroup;

        // Animation configuration
        [Header("Animation")]
        [SerializeField]
        CanvasGroup windowCanvasGroup;
        [SerializeField]
        CanvasGroup emptyListPlaceholderCanvasGroup;
        [SerializeField]
        List<GUIAnimatedEntryElement> firstAnimatedEntryElements;
        [SerializeField]
        List<GUIAnimatedEntryElement> lastAnimatedEntryElements;
        [SerializeField]
        CanvasGroup scrollbarCanvasGroup;
        [SerializeField]
        Scrollbar scrollbar;

        /// <summary>
        /// Pooled rows: normal rows are cloned on demand and never destroyed, while special rows
        /// are created once, sized by the configured maximum of active orders.
        /// </summary>
        List<ShelterDayEarningsListElement> spawnedElements = new List<ShelterDayEarningsListElement>();
        List<ShelterDayEarningsListElement> spawnedSpecialOrderElements = new List<ShelterDayEarningsListElement>();
        /// <summary>
        /// Chooses what NextScreen returns; reset to false on every open, so only a details press
        /// during this showing leads to the details screen.
        /// </summary>
        bool shouldGoToDetails = false;

        /// <summary>
        /// Cached realtime waits, so the entry sequence runs regardless of time scale and reuses
        /// the same wait objects every time.
        /// </summary>
        WaitForSecondsRealtime animatedEntryWait = new WaitForSecondsRealtime(0.125f);
        WaitForSecondsRealtime animatedEntryWaitShort = new WaitForSecondsRealtime(0.0625f);
        WaitForSecondsRealtime animatedEntryWaitLong = new WaitForSecondsRealtime(0.25f);
        /// <summary>
        /// Duration of each element's entry and of the scrollbar and empty-placeholder fades.
        /// </summary>
        const float ENTRY_TIME = 0.25f;
        
        public override GUIShelterDaySummaryScreen NextScreen
        {
            get
            {
                if (!shouldGoToDetails)
                {
                    return nextScreen;
                }
                return detailsScreen;
            }
        }

        public override ShelterDaySummaryViewType ViewType => ShelterDaySummaryViewType.Earnings;

        public override bool ShowMoney => true;

        void Awake()
        {
            // The template serves only as the source for clones and stays hidden.
            listElementTemplate.gameObject.SetActive(false);
            detailsButton.onClick.AddListener(GoToDetails);
        }

        void Update()
        {
            if(IsActive)
            {
                HandleInput();
            }
        }

        void HandleInput()
        {
            // The details shortcut and scrollbar steering are handled here only under joystick
            // control.
            if(Game.Input.JoystickControl)
            {
                if(Game.Input.ShelterEarningsSummaryDetails.GetButtonDown())
                {
                    detailsButton?.onClick?.Invoke();
                }
                if(scrollbar.isActiveAndEnabled)
                {
                    FakeCanvasPointer.ControlVerticalScroll(scrollbar, scrollSpeed, true);
                }
            }
        }

        public override void OnSummaryBegin()
        {
            base.OnSummaryBegin();

            // Special order rows are created only on the first summary, one per allowed active
            // order.
            if (spawnedSpecialOrderElements.Count == 0)
            {
                for (int i = 0; i < Game.Configurations.Shelter.Factions.MaxActiveOrdersCount; i++)
                {
                    spawnedSpecialOrderElements.Add(Instantiate(listElementTemplate, specialOrdersParent));
                }
            }

            var dishes = Game.CurrentShelterGameService.CheckoutService.CurrentDishSummaries;
            // The details button appears only when at least one dish was sold.
            detailsButton.gameObject.SetActive(dishes.Count!=0);

            var normalOrderElementIterator = 0;
            var specialOrderElementIterator = 0;
            for (int i = 0; i < dishes.Count; i++)
            {
                var dish = dishes[i];
                // A dish tied to a special order goes into the special list, labelled with the
                // order id and recipe name. Other dishes fill the normal list, which gains a clone
                // whenever the next index reaches its size.
                if (dish.SpecialOrder != null)
                {
                    spawnedSpecialOrderElements[specialOrderElementIterator].SetData
                        (dish.SpecialOrder.IdString + " " + Localization.Get(dish.Recipe), dish.TotalProfit, true);
                    spawnedSpecialOrderElements[specialOrderElementIterator].PrepareForEntry();
                    specialOrderElementIterator++;
                    continue;
                }
                if (normalOrderElementIterator == spawnedElements.Count)
                {
                    spawnedElements.Add(Instantiate(listElementTemplate, soldDishesParent));
                }

                spawnedElements[normalOrderElementIterator].SetData(Localization.Get(dish.Recipe), dish.TotalProfit, true);
                spawnedElements[normalOrderElementIterator].PrepareForEntry();
                normalOrderElementIterator++;
            }

            // Only timed-out orders in the Failed state get a row, labelled with the order id and
            // a localized timeout text. They follow the special order dishes and share the same
            // index counter.
            var timedOutOrders = Game.CurrentShelterGameService.FactionsService.RecentlyTimedOutOrders;
            for (int i = 0; i < timedOutOrders.Count; i++)
            {
                var order = timedOutOrders[i];
                if (order.State != FactionOrderState.Failed)
                {
                    continue;
                }
                
                spawnedSpecialOrderElements[specialOrderElementIterator].SetData
                    (order.IdString + " " + Localization.Get("shelter_specialOrder_timeOut"), order.CashPenalty, true);
                spawnedSpecialOrderElements[specialOrderElementIterator].PrepareForEntry();
                specialOrderElementIterator++;
            }

            // Rows past those filled this time are hidden, which also clears rows left over from a
            // longer earlier day.
            for (int i = normalOrderElementIterator; i < spawnedElements.Count; i++)
            {
                spawnedElements[i].gameObject.SetActive(false);
            }
            
            specialOrdersList.gameObject.SetActive(specialOrderElementIterator > 0);
            for (int i = specialOrderElementIterator; i < spawnedSpecialOrderElements.Count; i++)
            {
                spawnedSpecialOrderElements[i].gameObject.SetActive(false);
            }

            // The last visible row of each list hides its divider.
            UpdateDividers(spawnedElements);
            UpdateDividers(spawnedSpecialOrderElements);

            soldDishesParent.gameObject.SetActive(normalOrderElementIterator > 0);
            // Dish profits and order cash penalties are summed as stored and added together; for
            // example, profits of 50 and 30 and a penalty value of 10 give 90.
            var totalEarnings = dishes.Sum(x => x.TotalProfit) + timedOutOrders.Sum(x => x.CashPenalty);
            totalEarningsText.text = ShelterPresentationUtils.FormatCashColored(totalEarnings, true);

            // The layout group is switched on so the newly filled rows get laid out;
            // FirstTimeOpenAnimation switches it off again before playing entries. The
            // placeholder, scrollbar and every animated group start hidden for that sequence.
            frameContentLayoutGroup.enabled = true;
            emptyListPlaceholderCanvasGroup.alpha = 0;
            scrollbarCanvasGroup.alpha = 0;
            PrepareElements(specialOrdersHeaderElements);
            PrepareElements(firstAnimatedEntryElements);
            PrepareElements(lastAnimatedEntryElements);

            SetHeaderState();
        }

        void UpdateDividers(IReadOnlyList<ShelterDayEarningsListElement> elements)
        {
            // Picks the last row whose own active flag is set; a list with no visible rows is left
            // untouched.
            elements.LastOrDefault(x => x.gameObject.activeSelf)?.SetDividerEnabled(false);
        }

        void GoToDetails()
        {
            shouldGoToDetails = true;
            // Closing with the flag set lets the summary controller's loop, which advances through
            // NextScreen when a screen closes, move to the details screen.
            CloseWindow();
        }

        public override void OpenWindow()
        {
            shouldGoToDetails = false;
            base.OpenWindow();
        }

        /// <summary>
        /// Used for the summary's first screen: the canvas alpha jumps to 1 before opening, so no
        /// fade-in is needed.
        /// </summary>
        public void OpenInstant()
        {
            shouldGoToDetails = false;
            CanvasGroup.alpha = 1;
            base.OpenWindow();
        }

        void PrepareElements(List<GUIAnimatedEntryElement> elements)
        {
            foreach(var element in elements)
            {
                element.Prepare();
            }
        }

        /// <summary>
        /// Entry sequence run by the summary controller after OpenInstant. It plays the first
        /// group, the scrollbar, the placeholder if nothing was listed, the normal rows, the
        /// special header and rows, and then the last group, with realtime pauses in between.
        /// </summary>
        public IEnumerator FirstTimeOpenAnimation()
        {
            // Waits until the window's canvas group is almost fully opaque before any element
            // enters.
            while(windowCanvasGroup.alpha <= 0.99f)
            {
                yield return null;
            }
            // First, pause layout group in order to be able to prepare entries
            frameContentLayoutGroup.enabled = false;

            yield return ShowAnimatedEntryElements(firstAnimatedEntryElements, animatedEntryWait);

            yield return animatedEntryWait;

            scrollbarCanvasGroup.DOFade(1, ENTRY_TIME).SetUpdate(true);

            // Uses activeSelf, the same flag OnSummaryBegin sets on unused rows, to tell whether
            // the day had anything to list.
            bool anyItemActive = spawnedElements.Any(x => x.gameObject.activeSelf) 
                || spawnedSpecialOrderElements.Any(x => x.gameObject.activeSelf);
            if(!anyItemActive)
            {
                emptyListPlaceholderCanvasGroup.DOFade(1, ENTRY_TIME).SetUpdate(true);
            }
            
            yield return animatedEntryWaitShort;

            foreach(var element in spawnedElements)
            {
                if(element.gameObject.activeSelf)
                {
                    yield return ShowAnimatedEntryElements(element.AnimatedElements, animatedEntryWaitShort);
                }
            }

            // The special header is shown only when OnSummaryBegin found at least one special or
            // failed order.
            if (specialOrdersList.activeSelf)
            {
                yield return animatedEntryWaitShort;
                yield return ShowAnimatedEntryElements(specialOrdersHeaderElements, animatedEntryWaitShort);
                yield return animatedEntryWaitShort;
            }

            foreach(var element in spawnedSpecialOrderElements)
            {
                if(element.gameObject.activeSelf)
                {
                    yield return ShowAnimatedEntryElements(element.AnimatedElements, animatedEntryWaitShort);
                }
            }

            // The extra pause before the closing group happens only when rows were shown.
            if(anyItemActive)
            {
                yield return animatedEntryWait;
            }

            yield return ShowAnimatedEntryElements(lastAnimatedEntryElements, animatedEntryWaitLong);

        }

        IEnumerator ShowAnimatedEntryElements(List<GUIAnimatedEntryElement> elements, WaitForSecondsRealtime delay)
        {
            foreach(var element in elements)
            {
                element.PlayEntry(ENTRY_TIME);
                // With a null delay, every element's entry starts in the same frame.
                if (delay!= null)
                {
                    yield return delay;
                }
            }
        }

        void SetHeaderState()
        {
            var showHeader = true;
            // During an active tutorial, the header and its horn sound are skipped only on day 1;
            // any other day, or no tutorial, shows them. A null day inside the tutorial branch
            // counts as not day 1.
            if (Game.CurrentShelterGameService?.Tutorial?.IsActive ?? false)
            {
                showHeader = Game.CurrentShelterGameService?.ShelterTimeManager?.CurrentDay != 1;
            }

            if (showHeader)
            {
                DarkTonic.MasterAudio.MasterAudio.PlaySound("End_Of_Day_Caravan_Horn");
            }

            header.SetActive(showHeader);
        }
    }
}
