/*
 * Runs the in-game store window: it lists price entries as spawned button rows, lets the player
 * pick one and buys it by creating the object at the player's spawn point. ShowList clears and
 * respawns the rows. SortButtons orders them by the static sort mode and rebuilds their sibling
 * order and explicit up/down navigation. React tracks the selected row, and BuyPressed routes to
 * MakePurchase, which spawns the object, plays a sound, raises the static OnBuy and closes the
 * window. OpenWindow and OpenPlateCheckoutWindow set up the store and plate modes. OpenWindow
 * subscribes to controller changes, and CloseWindow removes that handler. Update refreshes input,
 * buy-button state, content height and row visibility each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BC.GamingPlatforms;
using Configuration;
using CS.Quests;
using DarkTonic.MasterAudio;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI
{
	public class GUIBoxOfStuff : GUIGenericWindow
	{
		public GUIBoxOfStuffButton CurrentSelectedButton
		{
			get
			{
				return this.currentSelectedButton;
			}
		}

		public bool PlatesModeOn { get; private set; }

		/// <summary>
		/// Raised after a purchase creates an object, with that object as argument; being static,
		/// handlers receive buys from every store window instance.
		/// </summary>
		public static event Action<Clickable> OnBuy;

		public void SetTabIndexToOpen(int tabIndex)
		{
			this.storeTabs.SetCurrentTab(tabIndex);
		}

		public override void OpenWindow()
		{
			if (QuestsPanel.Me != null)
			{
				QuestsPanel.Me.MinimizeToLastState();
			}
			// Besides the phone setting, this lets Update drive mouse-wheel scrolling, which it
			// does only while PhoneScrollable is false.
			Game.Input.PhoneScrollable = false;
			base.OpenWindow();
			this.storeTabs.Show();
			this.plateTabs.Hide();
			this.storeTabs.ShowStoreTabByNumber(this.storeTabs.CurrentTab);
			if (GUIKitchen.Me.money)
			{
				GUIKitchen.Me.money.ShowNeutral();
			}
			this.PlatesModeOn = false;
			this.previewPanel.SetActive(false);
			this.SetCursorAtOpen();
			this.isCheckout = false;
			this.ordering.SetHighlight(GUIBoxOfStuff.currentSortMode);
			this.titleText.text = Localization.Get("header_store");
			this.SetHeight(this.regularModeHeight);
			// Added on every open and removed in CloseWindow, so opens and closes must pair up or
			// the handler piles up; the subscription happens before the null-service return below.
			Game.Input.OnControllerChanged += this.MeOnOnControllerChanged;
			KitchenServices kitchenServices = Game.KitchenServices;
			IKitchenInputService kitchenInput = (kitchenServices != null) ? kitchenServices.KitchenInput : null;
			if (kitchenInput == null)
			{
				return;
			}
			// A joystick shows the controller cursor (first argument); any other controller shows
			// the pointer cursor instead.
			kitchenInput.SetCursor(Game.Input.JoystickControl, !Game.Input.JoystickControl);
		}

		/// <summary>
		/// Plate mode skips OpenWindow's quest-panel, phone-scroll and controller-change steps.
		/// isCheckout becomes true, which is passed on to container creation on purchase.
		/// </summary>
		public void OpenPlateCheckoutWindow()
		{
			base.OpenWindow();
			this.storeTabs.Hide();
			this.plateTabs.Show();
			this.plateTabs.ShowPlateStyleByNumber(this.plateTabs.CurrentTab);
			this.PlatesModeOn = true;
			this.previewPanel.SetActive(true);
			// currentPlateCategory starts at -1, so a window with no recorded category falls back
			// to category 2.
			this.ShowCheckout((this.currentPlateCategory >= 0) ? this.currentPlateCategory : 2);
			this.previewImage.enabled = false;
			this.SetCursorAtOpen();
			this.isCheckout = true;
			this.ordering.SetHighlight(GUIBoxOfStuff.currentSortMode);
			if (this.currentSelectedButton)
			{
				// Re-runs selection without deselect so the preview image and plate sub-id match a
				// row that stayed selected.
				this.React(this.currentSelectedButton, false);
			}
			this.titleText.text = Localization.Get("header_plates");
			this.SetHeight(this.plateModeHeight);
		}

		public override void CloseWindow()
		{
			if (QuestsPanel.Me != null)
			{
				QuestsPanel.Me.MaximizeToLastState();
			}
			Game.Input.OnControllerChanged -= this.MeOnOnControllerChanged;
			Game.Input.PhoneScrollable = true;
			base.CloseWindow();
		}

		private void SetCursorAtOpen()
		{
			// Dereferences KitchenServices and KitchenInput without the null checks used
			// elsewhere, so both must exist whenever a window opens.
			Game.KitchenServices.KitchenInput.SetCursor(false, true);
		}

		private void SetHeight(float height)
		{
			((RectTransform)base.transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
		}

		private void Awake()
		{
			// The tracker is given a lambda rather than the list itself because SortButtons
			// replaces spawnedElements with a new list; the lambda always reads the current one.
			this.tracker = base.gameObject.AddComponent<GUIBoxOfStuff.StuffTracker>();
			this.tracker.RetakeControl = true;
			this.tracker.Init(() => this.spawnedElements, null, this.scroll);
			// One slot per store tab, indexed by storeTabs.CurrentTab in the save and restore
			// methods.
			this.lastRecordedContentsOfStoreTabs = new object[this.storeTabs.tabCount];
			this.lastRecordedScrollValuesOfStoreTabs = new float[this.storeTabs.tabCount];
			for (int i = 0; i < this.lastRecordedContentsOfStoreTabs.Length; i++)
			{
				this.lastRecordedScrollValuesOfStoreTabs[i] = 1f;
			}
		}

		private void Update()
		{
			this.ProcessInput();
			this.ordering.SetHighlight(GUIBoxOfStuff.currentSortMode);
			if (GUIKitchen.Me.money)
			{
				GUIKitchen.Me.money.BumpVisibility();
			}
			// Sandbox mode counts as affordable here through the button's CanAfford, so the buy
			// button enables even without the money.
			this.buyButton.interactable = (this.currentSelectedButton && this.currentSelectedButton.CanAfford);
			this.buyText.color = (this.buyButton.interactable ? GUIKitchen.Me.ActiveTextColor : GUIKitchen.Me.DisabledTextColor);
			if (!Game.Input.JoystickControl && !Game.Input.PhoneScrollable)
			{
				FakeCanvasPointer.ControlVerticalScroll(this.scroll, this.scrollSpeed, false, true);
			}
			this.UpdateSize();
			this.UpdateVisibilities();
		}

		/// <summary>
		/// A right-click close returns at once, so the joystick buy check is skipped on that frame.
		/// </summary>
		private void ProcessInput()
		{
			if (Game.Input.SortNext.GetButtonDown(true, "sortby_switch"))
			{
				this.SwitchSorting(true);
			}
			if (Game.Input.SortPrevious.GetButtonDown(true, "sortby_switch"))
			{
				this.SwitchSorting(false);
			}
			if (Player.Me.HasAbilityForSchool(PlayerActionAbility.RightClickShop) && Game.Input.RightClick.GetButtonDown(false, string.Empty))
			{
				this.CloseWindow();
				return;
			}
			if (Player.Me.HasAbilityForSchool(PlayerActionAbility.BuyProducts) && Game.Input.JoystickControl && Game.Input.SpecialAction.GetButtonDown(true, "tut_buyitems"))
			{
				this.BuyPressed();
			}
		}

		private void Clear()
		{
			foreach (GUIBoxOfStuffButton guiboxOfStuffButton in this.spawnedElements)
			{
				UnityEngine.Object.Destroy(guiboxOfStuffButton.gameObject);
			}
			this.spawnedElements.Clear();
		}

		private void MeOnOnControllerChanged(ControllerType controllerType)
		{
			KitchenServices kitchenServices = Game.KitchenServices;
			IKitchenInputService kitchenInput = (kitchenServices != null) ? kitchenServices.KitchenInput : null;
			if (kitchenInput == null)
			{
				return;
			}
			kitchenInput.SetCursor(controllerType == ControllerType.Joystick, controllerType != ControllerType.Joystick);
		}

		/// <summary>
		/// Click callback given to every spawned row; deselect is allowed, so clicking the selected
		/// row a second time clears the selection.
		/// </summary>
		public void React(GUIBoxOfStuffButton button)
		{
			this.React(button, true);
		}

		/// <summary>
		/// In plate mode the selection yields currentPlateSubid as Id % 100, for example Id 312
		/// gives 12; in store mode deselecting forgets the remembered row of the current tab.
		/// </summary>
		private void React(GUIBoxOfStuffButton button, bool canDeselect)
		{
			if (this.currentSelectedButton != null)
			{
				this.currentSelectedButton.SetHighlighted(false);
			}
			// Captured before the change so the tracker's scroll is refreshed only when the
			// preview panel's visibility actually changed.
			bool activeSelf = this.previewPanel.activeSelf;
			if (canDeselect && button == this.currentSelectedButton)
			{
				this.currentSelectedButton = null;
				this.previewImage.enabled = false;
				if (this.PlatesModeOn)
				{
					this.currentPlateSubid = -1;
				}
				else
				{
					this.lastRecordedContentsOfStoreTabs[this.storeTabs.CurrentTab] = null;
				}
			}
			else
			{
				this.currentSelectedButton = button;
				if (button != null)
				{
					button.SetHighlighted(true);
				}
				if (button.PreviewSprite && this.PlatesModeOn)
				{
					this.previewImage.enabled = true;
					this.previewImage.sprite = button.PreviewSprite;
				}
				else
				{
					this.previewImage.enabled = false;
				}
				if (this.PlatesModeOn && button.PriceData != null)
				{
					this.currentPlateSubid = button.PriceData.Id % 100;
				}
			}
			this.UpdateSize();
			if (this.previewPanel.activeSelf != activeSelf)
			{
				this.tracker.RefreshScroll();
			}
		}

		public void BuyPressed()
		{
			if (this.currentSelectedButton != null)
			{
				this.MakePurchase(this.currentSelectedButton);
			}
		}

		/// <summary>
		/// Each spawning branch creates the object only when the player holds no movable, yet
		/// closes the window either way. A type other than CONTAINERS, TOOLS, PRODUCTS or DUMMY
		/// returns with the window left open.
		/// </summary>
		private void MakePurchase(GUIBoxOfStuffButton button)
		{
			if (button.PriceData == null)
			{
				return;
			}
			if (button.PriceData.AssetBundleType == AssetBundleType.CONTAINERS)
			{
				if (Player.Me.ActiveMovable == null)
				{
					Container container = Game.KitchenServices.ObjectsFactory.CreateContainer(this.RollFromDuplicates(button.PriceData.AssetBundleType, button.PriceData.Id), Player.Me.MainSpawnPoint, false, true, this.isCheckout);
					if (container != null)
					{
						MasterAudio.PlaySound("Purchasing", 1f, null, 0f, null, null, false, false);
						Action<Clickable> onBuy = GUIBoxOfStuff.OnBuy;
						if (onBuy != null)
						{
							onBuy(container);
						}
					}
				}
				this.CloseWindow();
				return;
			}
			if (button.PriceData.AssetBundleType == AssetBundleType.TOOLS)
			{
				if (Player.Me.ActiveMovable == null)
				{
					Tool tool = Game.KitchenServices.ObjectsFactory.CreateTool(this.RollFromDuplicates(button.PriceData.AssetBundleType, button.PriceData.Id), Player.Me.MainSpawnPoint, false, true);
					if (tool != null)
					{
						GamingPlatformManager.StatsAchievements.UnlockAchievement("BUY_TOOL");
						MasterAudio.PlaySound("Purchasing", 1f, null, 0f, null, null, false, false);
						Action<Clickable> onBuy = GUIBoxOfStuff.OnBuy;
						if (onBuy != null)
						{
							onBuy(tool);
						}
					}
				}
				this.CloseWindow();
				return;
			}
			if (button.PriceData.AssetBundleType != AssetBundleType.DUMMY)
			{
				if (button.PriceData.AssetBundleType == AssetBundleType.PRODUCTS)
				{
					if (Player.Me.ActiveMovable == null)
					{
						// Product duplicates are looked up under PARTS, so a shopDuplicates entry
						// must use that type to affect product purchases.
						Product product = LanleTix.TemporalSingleton<ProductsManager>.Me.CreateProduct(this.RollFromDuplicates(AssetBundleType.PARTS, button.PriceData.Id), Player.Me.MainSpawnPoint, true);
						if (product != null)
						{
							MasterAudio.PlaySound("Purchasing", 1f, null, 0f, null, null, false, false);
							Action<Clickable> onBuy = GUIBoxOfStuff.OnBuy;
							if (onBuy != null)
							{
								onBuy(product);
							}
						}
					}
					this.CloseWindow();
				}
				return;
			}
			if (Player.Me.ActiveMovable == null)
			{
				DummyMovable dummyMovable = Game.KitchenServices.ObjectsFactory.CreateDummy(button.PriceData.Id, Player.Me.MainSpawnPoint, false, true);
				if (dummyMovable != null)
				{
					MasterAudio.PlaySound("Purchasing", 1f, null, 0f, null, null, false, false);
					Action<Clickable> onBuy = GUIBoxOfStuff.OnBuy;
					if (onBuy != null)
					{
						onBuy(dummyMovable);
					}
				}
			}
			this.CloseWindow();
		}

		/// <summary>
		/// Check predicate passed to each row's Click; unlike the row's CanAfford property it has
		/// no sandbox exception.
		/// </summary>
		private bool CanPurchaseTheObjectInThisRow(GUIBoxOfStuffButton button)
		{
			return PresentationUtils.CanAfford(button.PriceData);
		}

		/// <summary>
		/// Records either the selected row's PriceData or, with nothing selected, the scroll value;
		/// never both in one call. An out-of-range tab is ignored.
		/// </summary>
		public void SaveCurrentRowSelectionForStoreTab()
		{
			int currentTab = this.storeTabs.CurrentTab;
			if (currentTab < 0 || this.lastRecordedContentsOfStoreTabs == null || this.lastRecordedScrollValuesOfStoreTabs == null || currentTab >= this.lastRecordedContentsOfStoreTabs.Length)
			{
				return;
			}
			if (this.currentSelectedButton)
			{
				this.lastRecordedContentsOfStoreTabs[currentTab] = this.currentSelectedButton.PriceData;
				return;
			}
			this.lastRecordedScrollValuesOfStoreTabs[currentTab] = this.scroll.value;
		}

		/// <summary>
		/// Restores the saved row by reference equality on PriceData and reselects it. Otherwise it
		/// restores the scroll value and focuses the first row without selecting it.
		/// </summary>
		public void FocusOnPreviouslySelectedRowInStoreTab()
		{
			int currentTab = this.storeTabs.CurrentTab;
			if (currentTab < 0 || this.lastRecordedContentsOfStoreTabs == null || this.lastRecordedScrollValuesOfStoreTabs == null || currentTab >= this.lastRecordedContentsOfStoreTabs.Length)
			{
				return;
			}
			object lastRecordedContent = this.lastRecordedContentsOfStoreTabs[currentTab];
			bool rowFound = false;
			if (lastRecordedContent != null)
			{
				foreach (GUIBoxOfStuffButton guiboxOfStuffButton in this.spawnedElements)
				{
					if (guiboxOfStuffButton.PriceData == lastRecordedContent)
					{
						rowFound = true;
						base.StartCoroutine(this.FocusOnRow(guiboxOfStuffButton, true));
						break;
					}
				}
			}
			if (!rowFound)
			{
				this.scroll.value = this.lastRecordedScrollValuesOfStoreTabs[currentTab];
				int firstRowIndex = 0;
				if (firstRowIndex < this.spawnedElements.Count)
				{
					base.StartCoroutine(this.FocusOnRow(this.spawnedElements[firstRowIndex], false));
				}
			}
		}

		private GUIBoxOfStuffButton SpawnButton(string stringID, Action<GUIBoxOfStuffButton> action, Predicate<GUIBoxOfStuffButton> checker, PricesConfigurationData.PriceData priceData)
		{
			GUIBoxOfStuffButton button = UnityEngine.Object.Instantiate<GUIBoxOfStuffButton>(this.buttonTemplate).GetComponent<GUIBoxOfStuffButton>();
			// worldPositionStays is false so the row takes local layout coordinates under the
			// content panel rather than keeping the template's world position.
			button.transform.SetParent(this.contentPanel, false);
			button.SetData(stringID, action, checker, priceData);
			this.spawnedElements.Add(button);
			return button;
		}

		/// <summary>
		/// A null list leaves an empty store. Shelter virtual shop items get no row. Indices first
		/// follow input order (0, 1, 2...) and are then reassigned by SortButtons.
		/// </summary>
		public void ShowList(List<PricesConfigurationData.PriceData> pricesDataCollection)
		{
			this.Clear();
			int lastIndex = -1;
			if (pricesDataCollection != null)
			{
				foreach (PricesConfigurationData.PriceData priceData in pricesDataCollection)
				{
					if (!(Game.Configurations.Common.Prices.GetContent(priceData) is Shelter.ShelterVirtualShopItem))
					{
						this.SpawnButton(this.GetName(priceData.AssetBundleType, priceData.Id), new Action<GUIBoxOfStuffButton>(this.React), new Predicate<GUIBoxOfStuffButton>(this.CanPurchaseTheObjectInThisRow), priceData).Index = ++lastIndex;
					}
				}
			}
			this.tracker.NegatePreviousSelected();
			this.SortButtons();
		}

		/// <summary>
		/// Builds the label key from type and id, for example TOOLS with id 7 gives "tool_7";
		/// PARTS, PRODUCTS and unknown types all share the "product_" prefix.
		/// </summary>
		private string GetName(AssetBundleType type, int id)
		{
			switch (type)
			{
			case AssetBundleType.CONTAINERS:
				return "container_" + id;
			case AssetBundleType.TOOLS:
				return "tool_" + id;
			case AssetBundleType.PARTS:
				return "product_" + id;
			case AssetBundleType.PRODUCTS:
				return "product_" + id;
			case AssetBundleType.DUMMY:
				return "dummy_" + id;
			default:
				return "product_" + id;
			}
		}

		/// <summary>
		/// When the id is in a duplicates group for the current game state, a random member of that
		/// group is spawned, which may be the id itself; otherwise the id is used unchanged.
		/// </summary>
		private int RollFromDuplicates(AssetBundleType type, int id)
		{
			List<int> duplicates = this.GetDuplicates(type, id);
			if (duplicates.Count > 0)
			{
				return duplicates.RandomElement<int>();
			}
			return id;
		}

		/// <summary>
		/// Returns false when any row already carries the label of a group member, the id itself
		/// included; ids with no group always pass.
		/// </summary>
		private bool CanBeShownCheckWithDuplicates(AssetBundleType type, int id)
		{
			List<int> duplicates = this.GetDuplicates(type, id);
			if (duplicates.Count > 0)
			{
				foreach (int id2 in duplicates)
				{
					string name = this.GetName(type, id2);
					if (this.spawnedElements.Any((GUIBoxOfStuffButton d) => d.LabelID == name))
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Takes the first shopDuplicates entry whose type matches, whose ids include id and whose
		/// gameState list includes the current game state. It returns that entry's own list, so
		/// callers must not alter it.
		/// </summary>
		private List<int> GetDuplicates(AssetBundleType type, int id)
		{
			DuplicatesToRoll duplicatesToRoll = this.itemsToRollData.shopDuplicates.FirstOrDefault((DuplicatesToRoll d) => d.type == type && d.ids.Contains(id) && d.gameState.Contains(LanleTix.Singleton<GameManager>.Me.GameState));
			if (duplicatesToRoll != null)
			{
				return duplicatesToRoll.ids;
			}
			return new List<int>();
		}

		public void ShowCheckout(int category)
		{
		}

		public void SortButtons()
		{
			this.SortButtons(GUIBoxOfStuff.currentSortMode);
		}

		/// <summary>
		/// The chosen mode is stored statically, so it persists across openings and instances. LINQ
		/// OrderBy is stable, so rows with equal names or prices keep their previous relative
		/// order.
		/// </summary>
		public void SortButtons(GUIBoxOfStuff.SortMode sm)
		{
			GUIBoxOfStuff.currentSortMode = sm;
			if (sm == GUIBoxOfStuff.SortMode.Name)
			{
				this.spawnedElements = (from x in this.spawnedElements
				orderby x.DisplayedName
				select x).ToList<GUIBoxOfStuffButton>();
			}
			else if (sm == GUIBoxOfStuff.SortMode.NameDescending)
			{
				this.spawnedElements = (from x in this.spawnedElements
				orderby x.DisplayedName descending
				select x).ToList<GUIBoxOfStuffButton>();
			}
			else if (sm == GUIBoxOfStuff.SortMode.Price)
			{
				this.spawnedElements = (from x in this.spawnedElements
				orderby x.DisplayedPrice
				select x).ToList<GUIBoxOfStuffButton>();
			}
			else if (sm == GUIBoxOfStuff.SortMode.PriceDescending)
			{
				this.spawnedElements = (from x in this.spawnedElements
				orderby x.DisplayedPrice descending
				select x).ToList<GUIBoxOfStuffButton>();
			}
			int count = this.spawnedElements.Count;
			// All Index values are rewritten before navigation is built because the lambdas below
			// compare other rows' Index against j. Moving each row to last sibling in list order
			// makes the on-screen order match the list.
			for (int i = 0; i < count; i++)
			{
				this.spawnedElements[i].Index = i;
				this.spawnedElements[i].transform.SetAsLastSibling();
			}
			if (count > 1)
			{
				int j = 0;
				while (j < count)
				{
					this.spawnedElements[j].Index = j;
					this.spawnedElements[j].transform.SetAsLastSibling();
					if (count > 1)
					{
						// Down goes to the first later interactable row and up to the last earlier
						// one. With none in that direction the row points to itself, so there is
						// no wrap-around. For example, with three interactable rows, row 2 goes
						// down to itself and row 0 goes up to itself.
						Navigation navigation = this.spawnedElements[j].button.navigation;
						navigation.mode = Navigation.Mode.Explicit;
						int downIndex = (j + 1) % count;
						GUIBoxOfStuffButton nextInteractable = this.spawnedElements.FirstOrDefault((GUIBoxOfStuffButton x) => x.Index > j && x.button.IsInteractable());
						if (nextInteractable != null)
						{
							downIndex = nextInteractable.Index % count;
						}
						else
						{
							downIndex = j;
						}
						int upIndex = (j - 1) % count;
						GUIBoxOfStuffButton previousInteractable = this.spawnedElements.LastOrDefault((GUIBoxOfStuffButton x) => x.Index < j && x.button.IsInteractable());
						if (previousInteractable != null)
						{
							upIndex = previousInteractable.Index % count;
						}
						else
						{
							upIndex = j;
						}
						if (upIndex < 0)
						{
							upIndex += count;
						}
						navigation.selectOnDown = this.spawnedElements[downIndex].button;
						navigation.selectOnUp = this.spawnedElements[upIndex].button;
						this.spawnedElements[j].button.navigation = navigation;
					}
					j++;
				}
			}
			if (this.currentSelectedButton != null)
			{
				// Re-focuses the selection because sorting may have moved it to another index.
				base.StartCoroutine(this.FocusOnRow(this.currentSelectedButton, true));
			}
			this.UpdateSize();
		}

		public void SetSortMode(GUIBoxOfStuff.SortMode sm)
		{
			this.SortButtons(sm);
		}

		/// <summary>
		/// Steps through SortMode in declaration order and wraps at both ends: from PriceDescending
		/// (3) moving right gives 4, which becomes 0 (Name), and from Name moving left gives -1,
		/// which becomes 3.
		/// </summary>
		public void SwitchSorting(bool isRight = true)
		{
			List<GUIBoxOfStuff.SortMode> sortModes = Enum.GetValues(typeof(GUIBoxOfStuff.SortMode)).OfType<GUIBoxOfStuff.SortMode>().ToList<GUIBoxOfStuff.SortMode>();
			int sortModeIndex = sortModes.IndexOf(GUIBoxOfStuff.currentSortMode);
			if (!isRight)
			{
				sortModeIndex--;
			}
			else
			{
				sortModeIndex++;
			}
			sortModeIndex = ((sortModeIndex > sortModes.Count - 1) ? 0 : ((sortModeIndex < 0) ? (sortModes.Count - 1) : sortModeIndex));
			this.SetSortMode(sortModes[sortModeIndex]);
		}

		/// <summary>
		/// Height is rows times the template's minimum height plus the gaps between rows; for
		/// example 5 rows at 60 with spacing 4 gives 5*60 + 4*4 = 316. It is applied only when it
		/// differs from the current height.
		/// </summary>
		private void UpdateSize()
		{
			RectTransform rectTransform = (RectTransform)this.contentPanel;
			float y = rectTransform.sizeDelta.y;
			float minHeight = this.buttonTemplate.GetComponent<LayoutElement>().minHeight;
			int count = this.spawnedElements.Count;
			float contentHeight = this.spawnedElements.Count * minHeight;
			contentHeight += (count - 1) * rectTransform.GetComponent<HorizontalOrVerticalLayoutGroup>().spacing;
			if (contentHeight != y)
			{
				rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, contentHeight);
			}
		}

		/// <summary>
		/// The visible band extends 50 scaled units past the viewport's top and bottom markers, so
		/// rows just outside it stay drawn. Only each row's content child is toggled, so the layout
		/// does not shift.
		/// </summary>
		private void UpdateVisibilities()
		{
			float visibleTop = this.viewportTop.position.y + 50f * GUIKitchen.Me.Scale;
			float visibleBottom = this.viewportBottom.position.y - 50f * GUIKitchen.Me.Scale;
			foreach (GUIBoxOfStuffButton guiboxOfStuffButton in this.spawnedElements)
			{
				guiboxOfStuffButton.SetVisible(guiboxOfStuffButton.transform.position.y < visibleTop && guiboxOfStuffButton.transform.position.y > visibleBottom);
			}
		}

		/// <summary>
		/// Selects the row in the EventSystem at once and sets the scroll one frame later. The
		/// index is read after the wait, so it reflects the list order at that point.
		/// </summary>
		private IEnumerator FocusOnRow(GUIBoxOfStuffButton match, bool withReaction = true)
		{
			if (withReaction)
			{
				this.React(match, false);
			}
			EventSystem.current.SetSelectedGameObject(match.gameObject);
			yield return null;
			int index = this.spawnedElements.IndexOf(match);
			int count = this.spawnedElements.Count;
			this.scroll.value = PresentationUtils.GetNormalizedPositionOnListScroll(index, count);
			yield break;
		}

		[ContextMenu("Sort products to ignore")]
		public void SortProductsToIgnore()
		{
			this.productsToIgnore.Sort();
		}

		[ContextMenu("Sort lists to ignore")]
		public void SortLists()
		{
			this.productsToIgnore.Sort();
			this.containersToIgnore.Sort();
			this.toolsToIgnore.Sort();
		}

		[SerializeField]
		private Text titleText;

		[SerializeField]
		private Transform contentPanel;

		[SerializeField]
		private GUIBoxOfStuffTabContols storeTabs;

		[SerializeField]
		private GUIBoxOfStuffTabContols plateTabs;

		[SerializeField]
		private GUIBoxOfStuffOrderingControls ordering;

		[SerializeField]
		private Scrollbar scroll;

		/// <summary>
		/// Speed passed to FakeCanvasPointer for mouse-wheel scrolling in Update.
		/// </summary>
		[SerializeField]
		private float scrollSpeed = 3.5f;

		public float regularModeHeight = 807f;

		public float plateModeHeight = 773f;

		private GUIBoxOfStuff.StuffTracker tracker;

		/// <summary>
		/// Shared by every instance and kept between openings; ordering highlights follow it each
		/// frame.
		/// </summary>
		public static GUIBoxOfStuff.SortMode currentSortMode;

		private List<GUIBoxOfStuffButton> spawnedElements = new List<GUIBoxOfStuffButton>();

		[SerializeField]
		private GameObject previewPanel;

		[SerializeField]
		private Image previewImage;

		[SerializeField]
		private Button buyButton;

		[SerializeField]
		private Text buyText;

		[SerializeField]
		private Transform viewportTop;

		[SerializeField]
		private Transform viewportBottom;

		/// <summary>
		/// -1 means no category recorded, which makes plate checkout open category 2.
		/// </summary>
		private int currentPlateCategory = -1;

		/// <summary>
		/// Last two digits of the selected plate's price Id, or -1 when no plate is selected.
		/// </summary>
		private int currentPlateSubid = -1;

		[SerializeField]
		private GUIBoxOfStuffButton buttonTemplate;

		private bool isCheckout;

		/// <summary>
		/// Per store tab, the PriceData of the last selected row, matched later by reference; null
		/// means nothing remembered.
		/// </summary>
		private object[] lastRecordedContentsOfStoreTabs;

		private float[] lastRecordedScrollValuesOfStoreTabs;

		private GUIBoxOfStuffButton currentSelectedButton;

		public ShopItemsData itemsToRollData;

		public List<int> productsToIgnore;

		public List<int> containersToIgnore;

		public List<int> toolsToIgnore;

		public List<int> productsToShowInTutorial;

		public List<int> containersToShowInTutorial;

		public List<int> toolsToShowInTutorial;

		[SerializeField]
		public GameObject tutorialEmptyObject;

		private float _predDPadValue;

		public enum SortMode
		{
			Name,
			NameDescending,
			Price,
			PriceDescending
		}

		public class StuffTracker : GUIScrollSelectionTracker<GUIBoxOfStuffButton>
		{
		}
	}
}
