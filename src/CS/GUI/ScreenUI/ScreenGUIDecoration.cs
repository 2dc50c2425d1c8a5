/*
 * Drives the kitchen decoration window. Each tab maps by index to a decoration module from
 * DecorationManager, and a fixed pool of choice buttons is refilled for the chosen tab and filter.
 * Show initializes once and then replays the tab action, a delegate chain that stores the tab
 * index, moves the marker, fills the buttons and selects one. Selecting a button updates the buy
 * button and the camera preview. Buying chains straight into installing, which blocks hiding until
 * the module invokes the completion callback. Sandbox mode fills buttons without purchase checks,
 * and only career mode shows the cash text and the filter group.
 */
using System.Collections.Generic;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;
using WI;

namespace CS.GUI.ScreenUI
{
	/// <summary>
	/// View of Kitchen Decoration. Player can preview modification and then decide whether to pay for it or not.
	/// </summary>
	public class ScreenGUIDecoration : ScreenGUIWindowBase
	{
		// Decoration navigation UI
		[SerializeField] ScreenGUIButtonOfDecorationChoice prefabDecoBtn;
		/// <summary>
		/// Created once by SpawnButtons. Each refill hides every entry and reuses them from index
		/// 0, so a tab shows at most as many entries as the pool holds.
		/// </summary>
		readonly List<ScreenGUIButtonOfDecorationChoice> spawnedButtons = new List<ScreenGUIButtonOfDecorationChoice>();
		[SerializeField] RectTransform content;
		/// <summary>
		/// Kept in step with decorationModules by index: MoveSelectionMarker parents the marker to
		/// tabs[i], while ActiveDecoration reads decorationModules[i].
		/// </summary>
		[SerializeField] List<RectTransform> tabs;
		[SerializeField] int defaultTabIndex;
		[SerializeField] GameObject selectionMarker; // cursor used to point active tab
		[SerializeField] RawImage previewImage; // camera screen in area with controls

		// Buying action UI
		[SerializeField] TMPButton btnBuy;
		[SerializeField] ButtonSpriteSet sBuyBtnSprites;

		[SerializeField] Button btnFilterOwned;
		[SerializeField] Button btnFilterNotOwned;
		[SerializeField] TMPro.TextMeshProUGUI tmpPlayerMoneyValue;
		[SerializeField] TooltipAgent tooltipReceiver;
		[SerializeField] GameObject decorationFilterGroup;
		[SerializeField] Scrollbar decorationsScrollbar;

		public GameObject FirePopUpButtonGB;

		ScreenGUIButtonOfDecorationChoice selectedButton;
		List<KitchenDecoration> decorationModules; // [tab index] = module managing decorations of that type
		List<int> activeDecorations;
		bool initialized;

		bool canHide = true; // flag modified to avoid closing menu during decoration building process
		/// <summary>
		/// True lists bought entries and false lists unbought ones. InitData sets it to true on
		/// first initialization.
		/// </summary>
		public bool FilterShowOwned { get; private set; } // player has the option to disable showing unusable decorations
		int selectedTabIndex;

		private System.Action<int> onShowTab;
		private System.Action<int> onSwitchFilter;
		private System.Action onBuy;
		private System.Action onInstallDecoration;
		private System.Action onInstallComplete;

		/// <summary>
		/// Reads selectedTabIndex, which ShowTab sets first in the onShowTab chain, so later
		/// handlers see the new tab.
		/// </summary>
		KitchenDecoration ActiveDecoration => decorationModules[selectedTabIndex];
		public override bool CanHide => canHide;
		int ActiveDecorationID => selectedButton.DecoID;
        #region Window view methods
        public override void Show()
		{
			base.Show();
			// InitView does its work only on the first Show. PrepareView runs every time,
			// rebuilding the current tab and the cash text.
			InitView();
			PrepareView();
		}
		#endregion

		#region Public methods
		public void ShowTabAction(int index)
		{
			onShowTab?.Invoke(index);
		}

		/// <summary>
		/// Runs BuyDecoration and then InstallDecorationAction, so a purchase is installed at once.
		/// </summary>
		public void BuyAction()
		{
			onBuy?.Invoke();
		}

		public void InstallDecorationAction()
		{
			onInstallDecoration?.Invoke();
		}

		/// <summary>
		/// Flips the filter and rebuilds the current tab, then updates which filter button can be
		/// pressed.
		/// </summary>
		public void SwitchFilterAction()
		{
			onSwitchFilter?.Invoke(selectedTabIndex);
			RefreshFilterButtons();
		}

		public void DeselectButtonAction()
		{
			SelectDecoButton(null);
		}
		#endregion
        #region Unity methods
        protected virtual void Update()
		{
			// Runs every frame so the decoration list's scrollbar is driven by FakeCanvasPointer's
			// vertical scroll control.
			FakeCanvasPointer.ControlVerticalScroll(this.decorationsScrollbar, 1, false, true);
		}
		#endregion
		#region ScreenGUI init data
		void InitView()
		{
			// Is already initialized;
			if (initialized)
				return;

			// Set before the rest, so later Show calls skip straight to PrepareView.
			initialized = true;

			// Init
			InitData();

			// /\ init spawned stuff
			SpawnButtons();
			RefreshFilterButtons();

			// \/ register listeners
			SetShowTabAction();
			SetBuyAction();
			SetSwitchFilterAction();
			SetInstallDecorationAction();

			// The cash display and the filter group are active only when GameState has the Career
			// flag.
			tmpPlayerMoneyValue.transform.parent.gameObject.SetActive(LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Career));
			this.decorationFilterGroup.SetActive(LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Career));

			// /\ first call
			selectedTabIndex = defaultTabIndex;
		}

		void PrepareView()
		{
			// Refresh window
			ShowTabAction(selectedTabIndex);
			RefreshPlayerMoneyValue();
		}

		void SpawnButtons()
		{
			// Ten buttons are instantiated under content. Each reports clicks to SelectDecoButton
			// and, when it has a tooltip, points it at the shared tooltipReceiver.
			for (int k=0;k<10;k++)
			{
				ScreenGUIButtonOfDecorationChoice spawnedButton = Instantiate(prefabDecoBtn, content);
				spawnedButton.SetClickAction(SelectDecoButton);
				if(!spawnedButton.Tooltip.IsNull())
				{
					spawnedButton.Tooltip.receiver = tooltipReceiver;
				}
				this.spawnedButtons.Add(spawnedButton);
			}
		}

		void InitData()
		{
			// Tab indices index straight into this list, so its order lines up with the tabs list.
			decorationModules = DecorationManager.Me.GetAllDecorations();
			activeDecorations = KitchenSceneSetter.Me.KitchenDecoration.Select(x => x.CurrentID).ToList();
			// The window starts on the owned filter; later Shows keep whichever filter was last
			// chosen.
			FilterShowOwned = true;
		}

		/// <summary>
		/// Fills the pool for a non-sandbox tab. The owned filter lists bought entries, all
		/// clickable; the other filter lists entries not yet bought, clickable only when unlocked.
		/// A module of any other type leaves every button hidden.
		/// </summary>
		void PrepareButtons(int tabIndex)
		{
			// Hiding everything first clears entries left over from the previous tab or filter.
			this.spawnedButtons.ForEach(btn => btn.gameObject.SetActive(false));

			int iteratorIndex = 0;
			if (FilterShowOwned)
			{
				if (this.decorationModules[tabIndex] is KitchenSceneDecoration)
				{
					foreach (KitchenSceneDecoration.DecorationLevel v in (this.decorationModules[tabIndex] as KitchenSceneDecoration).levels)
					{
						if (DecorationManager.Me.IsDecorationBought(v.ID))
						{
							this.spawnedButtons[iteratorIndex].gameObject.SetActive(true);
							this.spawnedButtons[iteratorIndex].SetData(v.ID, v.LocKey, v.RealPrice);
							this.spawnedButtons[iteratorIndex].SetInteractable(true);
							iteratorIndex++;
						}
					}
				}
				else if (this.decorationModules[tabIndex] is KitchenSpecialDecorationManager)
				{
					foreach (KitchenSpecialDecoration v in (this.decorationModules[tabIndex] as KitchenSpecialDecorationManager).SpecialDecorations)
					{
						if (DecorationManager.Me.IsDecorationBought(v.ID))
						{
							this.spawnedButtons[iteratorIndex].gameObject.SetActive(true);
							this.spawnedButtons[iteratorIndex].SetData(v.ID, v.LocKey, v.RealPrice);
							this.spawnedButtons[iteratorIndex].SetInteractable(true);
							iteratorIndex++;
						}
					}
				}
			}
			else
			{
				if (this.decorationModules[tabIndex] is KitchenSceneDecoration)
				{
					foreach (KitchenSceneDecoration.DecorationLevel v in (this.decorationModules[tabIndex] as KitchenSceneDecoration).levels)
					{
						if (!DecorationManager.Me.IsDecorationBought(v.ID))
						{
							this.spawnedButtons[iteratorIndex].gameObject.SetActive(true);
							this.spawnedButtons[iteratorIndex].SetData(v.ID, v.LocKey, v.RealPrice);
							if (DecorationManager.Me.IsDecorationUnlocked(v.ID))
							{
								this.spawnedButtons[iteratorIndex].SetInteractable(true);
							}
							else
							{
								// A locked scene decoration shows the Level of the first
								// experience threshold whose DecorationIDs contain its ID; for
								// example, an ID listed under the level 5 threshold shows 5.
								int level = Constants.Me.ExperienceLevelsThreshold.FirstOrDefault(x => x.DecorationIDs.Contains(v.ID)).Level;
								this.spawnedButtons[iteratorIndex].SetInteractable(false, level);
							}
							iteratorIndex++;
						}
					}
				}
				else if (this.decorationModules[tabIndex] is KitchenSpecialDecorationManager)
				{
					foreach (KitchenSpecialDecoration v in (this.decorationModules[tabIndex] as KitchenSpecialDecorationManager).SpecialDecorations)
					{
						if (!DecorationManager.Me.IsDecorationBought(v.ID))
						{
							this.spawnedButtons[iteratorIndex].gameObject.SetActive(true);
							this.spawnedButtons[iteratorIndex].SetData(v.ID, v.LocKey, v.RealPrice);
							if (DecorationManager.Me.IsDecorationUnlocked(v.ID))
							{
								this.spawnedButtons[iteratorIndex].SetInteractable(true);
							}
							else
							{
								// Locked special decorations get no level hint.
								this.spawnedButtons[iteratorIndex].SetInteractable(false);
							}
							iteratorIndex++;
						}
					}
				}
			}
		}

		/// <summary>
		/// Sandbox ignores purchase and unlock state and lists every entry of the tab, but only
		/// under the owned filter; with the other filter, all buttons stay hidden.
		/// </summary>
		void PrepareSandboxButtons(int tabIndex)
		{
			this.spawnedButtons.ForEach(btn => btn.gameObject.SetActive(false));

			int iteratorIndex = 0;
			if (this.decorationModules[tabIndex] is KitchenSceneDecoration)
			{
				List<KitchenSceneDecoration.DecorationLevel> levels = (this.decorationModules[tabIndex] as KitchenSceneDecoration).levels;
				if (FilterShowOwned)
				{
					foreach (KitchenSceneDecoration.DecorationLevel v in levels)
					{
						this.spawnedButtons[iteratorIndex].gameObject.SetActive(true);
						this.spawnedButtons[iteratorIndex].SetData(v.ID, v.LocKey, v.RealPrice);
						this.spawnedButtons[iteratorIndex].SetInteractable(true);
						iteratorIndex++;
					}
				}
			}
			else if (this.decorationModules[tabIndex] is KitchenSpecialDecorationManager && FilterShowOwned)
			{
				foreach (KitchenSpecialDecoration v in (this.decorationModules[tabIndex] as KitchenSpecialDecorationManager).SpecialDecorations)
				{
					this.spawnedButtons[iteratorIndex].gameObject.SetActive(true);
					this.spawnedButtons[iteratorIndex].SetData(v.ID, v.LocKey, v.RealPrice);
					this.spawnedButtons[iteratorIndex].SetInteractable(true);
					iteratorIndex++;
				}
			}
		}

		#endregion

		#region Listener actions
		/// <summary>
		/// First handler in onShowTab, so the handlers after it see the new index through
		/// ActiveDecoration.
		/// </summary>
		void ShowTab(int index)
		{
			this.selectedTabIndex = index;
		}

		void SwitchFilter(int tabIndex)
		{
			this.FilterShowOwned = !FilterShowOwned;
		}

		void BuyDecoration()
		{
			// Buys the selected decoration and reports the active module's type to achievements.
			// The onBuy chain then installs it.
			DecorationManager.Me.BuyDecoration(this.selectedButton.DecoID);
			LanleTix.Singleton<AchievementsManager>.Me.ExecuteEvent(AchievementsManager.Action.Decoration, this.ActiveDecoration.type);
		}

		void InstallDecoration()
		{
			// Hiding stays blocked until the module invokes onInstallComplete, whose last handler
			// sets canHide back to true.
			canHide = false;
			this.ActiveDecoration.Install(this.selectedButton.DecoID, onInstallComplete);
		}
        #region after install
        void RefreshViewAfterBuying()
		{
			// After a purchase from the unbought list, this switches to the owned list, so the new
			// item appears there and is selected. The cash text is refreshed only on this path.
			if (!FilterShowOwned)
			{
				SwitchFilterAction();
				RefreshPlayerMoneyValue();
			}
		}
        #endregion
        #endregion
        #region Set listeners
        void SetShowTabAction()
		{
			// Order matters: ShowTab stores the index, the marker moves, the buttons are refilled
			// for the game mode, and then a button is selected from the refilled pool.
			this.onShowTab = new System.Action<int>(ShowTab);
			this.onShowTab += new System.Action<int>(MoveSelectionMarker);
			if (LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox))
			{
				this.onShowTab += new System.Action<int>(PrepareSandboxButtons);
			}
			else
			{
				this.onShowTab += new System.Action<int>(PrepareButtons);
			}
			this.onShowTab += new System.Action<int>(SelectActiveDecoButton);
		}

		void SetBuyAction()
		{
			this.onBuy = new System.Action(BuyDecoration);
			this.onBuy += new System.Action(InstallDecorationAction);
		}

		void SetInstallDecorationAction()
		{
			this.onInstallDecoration = new System.Action(InstallDecoration);
			// On completion, the view switches after a purchase, the installed button is
			// re-marked, and hiding is allowed again.
			this.onInstallComplete = new System.Action(RefreshViewAfterBuying);
			this.onInstallComplete += new System.Action(RefreshDecoButtons);
			this.onInstallComplete += new System.Action(AllowHideOnDecorationInstallFinished);
		}

		void SetSwitchFilterAction()
		{
			// Runs the same refill and selection as the tab chain, preceded by the filter flip.
			this.onSwitchFilter = new System.Action<int>(SwitchFilter);
			if (LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox))
			{
				this.onSwitchFilter += new System.Action<int>(PrepareSandboxButtons);
			}
			else
			{
				this.onSwitchFilter += new System.Action<int>(PrepareButtons);
			}
			this.onSwitchFilter += new System.Action<int>(SelectActiveDecoButton);
		}
		#endregion
		#region Refreshing view
		void RefreshBuyButton()
		{
			// If no button is selected, hide this button
			if (selectedButton == null)
			{
				btnBuy.gameObject.SetActive(false);
				return;
			}

			btnBuy.gameObject.SetActive(true);
			// Cleared on every refresh, so each selection leaves at most one click handler.
			btnBuy.onClick.RemoveAllListeners();

			// If DecorationManager is bought show button to install it
			if (DecorationManager.Me.IsDecorationBought(selectedButton.DecoID) || LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox))
			{
				btnBuy.interactable = true;
				btnBuy.image.sprite = sBuyBtnSprites.Selected;
				// The decoration already installed in this tab gets the in-use label and no click
				// handler.
				if (ActiveDecoration.CurrentID == selectedButton.DecoID)
				{
					btnBuy.SetText("ui_deco_inuse");
				}
				else
				{
					btnBuy.SetText("ui_deco_install");
                    btnBuy.onClick.AddListener(InstallDecorationAction);
				}
			}

			else
			{
				// If DecorationManager is unlocked and player has enought cash to buy it, show "buy" button
				if (DecorationManager.Me.IsDecorationUnlocked(selectedButton.DecoID) && PlayerStats.Me.Cash >= selectedButton.DecoPrice)
				{
					btnBuy.interactable = true;
					btnBuy.image.sprite = sBuyBtnSprites.Selected;
                    btnBuy.onClick.AddListener(BuyAction);
				}
                else
                {
					// Else disable this button
					btnBuy.interactable = false;
					btnBuy.image.sprite = sBuyBtnSprites.Deselected;
				}

				// /\ IMPORTANT SET OF BINDED TEXT VALUE! ;) 
				btnBuy.SetText(selectedButton.DecoPrice + LanleTix.Singleton<TextIconsBank>.Me.textIconMoneyWhite, false);
			}
		}

		void RefreshCameraPreview(string name)
		{
			this.previewImage.texture = KitchenSceneSetter.Me.GetDecorationSprite(name);
		}

		void RefreshDecoButtons()
		{
			// Marks as active only the button whose ID equals the current tab's installed
			// decoration.
			this.spawnedButtons.ForEach(btn => btn.SetDecorationActive(btn.DecoID == ActiveDecoration.CurrentID));
		}

		void RefreshFilterButtons()
		{
			// The button for the filter already shown is disabled, so only the other one can be
			// pressed.
			this.btnFilterOwned.interactable = !FilterShowOwned;
			this.btnFilterNotOwned.interactable = FilterShowOwned;
		}

		void RefreshPlayerMoneyValue()
		{
			tmpPlayerMoneyValue.SetText(PlayerStats.Me.Cash + LanleTix.Singleton<TextIconsBank>.Me.textIconMoneyBlue);
		}

		void AllowHideOnDecorationInstallFinished()
		{
			this.canHide = true;
		}
		#endregion
		#region Control of selected button
		// Select button
		void SelectDecoButton(ScreenGUIButtonOfDecorationChoice btn)
		{
			// Starts from null, so an argument not in the pool, including null, leaves nothing
			// selected.
			this.selectedButton = null;

			foreach (ScreenGUIButtonOfDecorationChoice screenGUIButtonOfDecorationChoice in this.spawnedButtons)
			{
				screenGUIButtonOfDecorationChoice.SetSelected(screenGUIButtonOfDecorationChoice == btn);
				if (screenGUIButtonOfDecorationChoice == btn)
				{
					this.selectedButton = screenGUIButtonOfDecorationChoice;
				}
			}

			RefreshBuyButton();
			RefreshDecoButtons();

			if (this.selectedButton != null)
			{
				RefreshCameraPreview(DecorationManager.Me.GetPreviewNameByID(btn.DecoID));
			}
		}

		// Select button by DecorationManager ID
		void SelectDecoButton(int ID)
		{
			// An ID with no listed button leaves the current selection and the buy button
			// untouched.
			ScreenGUIButtonOfDecorationChoice btn = spawnedButtons.FirstOrDefault(x => x.DecoID == ID);
			if (btn != null)
			{
				SelectDecoButton(btn);
			}
		}

		/// <summary>
		/// Under the owned filter, this selects the installed decoration if its button is listed.
		/// Under the unbought filter, it selects the first visible, clickable button, or clears the
		/// selection when there is none.
		/// </summary>
		void SelectActiveDecoButton(int tabIndex)
		{
			if (FilterShowOwned)
			{
				if (ActiveDecoration != null)
				{
					SelectDecoButton(ActiveDecoration.CurrentID);
				}
			}
			else
			{
				SelectDecoButton(spawnedButtons.FirstOrDefault(x => x.gameObject.activeSelf && x.IsInteractable));
			}
		}
		#endregion
		void MoveSelectionMarker(int tabIndex)
		{
			this.selectionMarker.transform.SetParent(this.tabs[tabIndex]);
			// As first sibling the marker is drawn before the tab's other children, so it sits
			// behind them. A zero local position places it at the tab's pivot.
			this.selectionMarker.transform.SetAsFirstSibling();
			this.selectionMarker.transform.localPosition = Vector3.zero;
		}
	}
}
