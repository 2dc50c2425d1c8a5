/*
 * End-of-day summary window showing day number, experience, cash totals and one row per order sold
 * today. OpenWindow fills the text fields, sizes the pooled row list and resets the scroll before
 * the base window opens. Closing either opens the custom menu first, with the final close passed
 * to it as a callback, or fades straight out; Ended turns true only after that fade. With a
 * joystick, Update lets UIAccept close the window and drives vertical scrolling.
 */
namespace Pizza.GUI.DaySummary
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;
    using LanleTix;
    using WI;

    public class PizzaDaySummaryView : CS.GUI.GUIGenericWindow
    {
        private static readonly int EMPTY_STATE_ANIM_HASH = Animator.StringToHash("EmptyState");
        private static readonly int BASE_STATE_ANIM_HASH = Animator.StringToHash("DefaultView");
        private static readonly int TRANSITION_ANIM_HASH = Animator.StringToHash("AnimateCustomMenu");

        [SerializeField] private GameObject detailsPrefab;
        [SerializeField] private Transform contentParent;
        [SerializeField] private Button closeButton;
        
        //DAY COUNTER
        [SerializeField] private TMPro.TextMeshProUGUI DayCountTxt;
        
        //EXPERIENCE TAB 
        [SerializeField] private TMPro.TextMeshProUGUI TotalExpTxt;
        [SerializeField] private TMPro.TextMeshProUGUI EarnedExpTxt;
        [SerializeField] private TMPro.TextMeshProUGUI QuestDoneTxt;
        
        //CASH TAB
        [SerializeField] private TMPro.TextMeshProUGUI TotalCashTxt;
        [SerializeField] private TMPro.TextMeshProUGUI EarnedCashTxt;
        [SerializeField] private TMPro.TextMeshProUGUI SpentCashTxt;
        [SerializeField] private PizzaDaySummaryCashSummary CashIncomeSummary;
        
        
        // PIZZA TAB
        [SerializeField] private TMPro.TextMeshProUGUI PizzaSoldTxt;
        [SerializeField] private CanvasGroup daySummaryCanvasGroup;
        private List<PizzaDaySummaryPizzaElement> spawnedElements = new List<PizzaDaySummaryPizzaElement>();

        [HeaderAttribute("Scroll Rect control settings")] 
        [SerializeField] private float scrollSpeed;

        private ScrollRect scrollView;
        private Animator anim;
        
        public bool Ended { get; internal set; }
        /// <summary>
        /// True once the canvas group has faded in to within 0.1 of full opacity, e.g. alpha 0.95.
        /// </summary>
        private bool canProceedToCustomMenu => System.Math.Abs(daySummaryCanvasGroup.alpha - 1f) < 0.1f;

        /// <summary>
        /// Set when closing starts, so a second joystick accept cannot close again while the custom
        /// menu or fade runs.
        /// </summary>
        private bool isInCustomMenuView;
        
        protected override bool ShouldHideCursorForJoystick
        {
            get { return true; }
        }


        private void Awake()
        {
            // Registered here and unregistered in OnDestroy; the window then starts hidden until
            // OpenWindow.
            Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
            scrollView = GetComponentInChildren<ScrollRect>();

            closeButton.onClick.AddListener(CloseWindow);
            gameObject.SetActive(false);
            anim = GetComponent<Animator>();
            
            Game.Input.OnControllerChanged += OnControllerChanged;
        }

        private void OnControllerChanged(Rewired.ControllerType obj)
        {
            CheckCursor(true);
        }


        private void Update()
        {
            if (Game.Input.JoystickControl)
            {
                if (!isInCustomMenuView && canProceedToCustomMenu && Game.Input.UIAccept.GetButtonDown())
                {
                    CloseWindow();
                }

                FakeCanvasPointer.ControlVerticalScroll(scrollView.verticalScrollbar, scrollSpeed);
            }
        }
        
        private void OnDestroy()
        {
            Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
            Game.Input.OnControllerChanged -= OnControllerChanged;
        }

        public override void OpenWindow()
        {
            Ended = false;
            SetupData();
            // Data and rows are prepared before base.OpenWindow, so the window never shows stale
            // values.
            HandleScores();
            
            scrollView.content.localPosition = Vector3.zero;
            
            base.OpenWindow();
            if (Game.Input.JoystickControl)
            {
                CheckCursor(true);
            }
            
            anim.Play(BASE_STATE_ANIM_HASH);
        }

        private void SetupData()
        {
            DayCountTxt.text = Game.CurrentPizzaGameService.PizzaTime.CurrentDay.ToString();
            

            if (Game.Services.TryGetService<PizzaService>(out var service))
            {
                TotalExpTxt.text = service.PlayerStats.Prestige.ToString();
                EarnedExpTxt.text = service.PlayerStats.DailyPrestige.ToString();
                QuestDoneTxt.text = service.QuestsManager.QuestsCompletedDailyCounter.ToString();
            }
            else
            {
                // Experience fields stay blank when no pizza service is available.
                TotalExpTxt.text = "";
                EarnedExpTxt.text = "";
                QuestDoneTxt.text = "";
            }

            TotalCashTxt.text = PlayerStats.Me.Cash.ToString();
            int cashEarned = Mathf.FloorToInt(PlayerStats.Me.GetDailyCashByType(PlayerStats.IncomeTypes));
            int cashSpent = Mathf.FloorToInt(PlayerStats.Me.GetDailyCashByType(PlayerStats.ExpenseTypes));
            // DUMMY-type cash is counted with the spent total.
            cashSpent += Mathf.FloorToInt(PlayerStats.Me.GetDailyCashByType(PlayerStats.CashType.DUMMY));

            EarnedCashTxt.text = cashEarned.ToString();
            SpentCashTxt.text = cashSpent.ToString();
            
            // Earned and spent are added, not subtracted, so the sign of the sum sets the colour:
            // e.g. 120 and -150 give -30. FloorToInt rounds down, so -45.5 becomes -46.
            var income = cashEarned + cashSpent;
            
            CashIncomeSummary.SetData(income);
            
            
            // Placeholder; HandleScores replaces it with the order count when the pizza service
            // exists.
            PizzaSoldTxt.text = "0";
        }
        
        private void HandleScores()
        {
            if (Game.Services.TryGetService<PizzaService>(out var service))
            {
                var data = service.OrdersSummaryManager.GetOrdersByDay(Game.CurrentPizzaGameService.PizzaTime.CurrentDay);
                PizzaSoldTxt.text = data.Count().ToString();
                HandlePrefabs(data.Count());
                SetPrefabsData(data);
            }
        }

        private void SetPrefabsData(IEnumerable<OrderSummaryData> ordersData)
        {
            var counter = 1;
            
            // Rows are numbered from 1, and the first n pooled rows are shown and filled in order.
            for (int i = 0; i < ordersData.Count(); i++)
            {
                spawnedElements[i].gameObject.SetActive(true);
                spawnedElements[i].SetData(counter + i,ordersData.ElementAt(i));
            }
        }
        
        private void HandlePrefabs(int prefabsToHandle)
        {
            var currentPrefabsCount = spawnedElements.Count;
            // Rows are only ever added, never destroyed. With 5 pooled rows and 7 orders, 2 are
            // created; with 3 orders, none are.
            var toCreateCount = System.Math.Max(prefabsToHandle - currentPrefabsCount, 0);
            
            for (int i = 0; i < toCreateCount; i++)
            {
                spawnedElements.Add(Instantiate(detailsPrefab, contentParent).GetComponent<PizzaDaySummaryPizzaElement>());
            }

            // Every row is hidden here; SetPrefabsData then shows exactly as many as there are
            // orders.
            for (int i = spawnedElements.Count - 1; i >= 0; i--)
            {
                spawnedElements[i].gameObject.SetActive(false);
            }
        }

        public override void CloseWindow()
        {
            void DaySummaryEnded()
            {
                Game.UIFacade.FadeOutIn(() =>
                {
                    isInCustomMenuView = false;
                    Ended = true;
                    base.CloseWindow();
                });
            }

            isInCustomMenuView = true;
            
            PizzaCustomMenuService pizzaCustomMenuService = null;
            if (Game.Services.TryGetService<PizzaService>(out PizzaService baseService) &&
                baseService.CustomMenuService != null)
            {
                pizzaCustomMenuService = baseService.CustomMenuService;
            }
            
            // The custom menu opens only if the recipe threshold is reached, the menu is enabled
            // and the tutorial is finished; otherwise the summary fades out at once.
            if (pizzaCustomMenuService?.MenuItemsManager?.IsRecipeThresholdReached == true
                && pizzaCustomMenuService?.IsMenuEnabled == true
                && TemporalSingleton<PizzaTutorialController>.Me.IsTutorialFinished)
            {
                CS.GUI.GUIKitchen.Me.PizzaCustomMenu.OpenWindow(DaySummaryEnded);
                anim.Play(TRANSITION_ANIM_HASH);
                return;
            }

            DaySummaryEnded();
        }
    }
}
