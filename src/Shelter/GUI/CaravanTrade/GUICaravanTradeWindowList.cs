/*
 * Shows trade entries in a scroll list that reuses pooled element instances: SetElements and
 * AddElement put data into existing instances and clone the template only when more are needed,
 * while RemoveElement clears an instance's data and hides it without destroying it. Instances
 * whose search string does not contain the search text are hidden, and SearchString order sets
 * their position among the content children. Selection is recorded only in
 * Element_IsSelectedChanged, which each spawned element reports to, and that selection drives the
 * hint panel and action button. Initialize must run before Start, because Start and Update use the
 * quantity popup; while it is shown, element buttons are disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;

namespace Shelter.GUI.CaravanTrade
{
	/// <summary>
	/// A native list component for in-caravan window tabs. Element instances are spawned on-demand.
	/// </summary>
	public class GUICaravanTradeWindowList : MonoBehaviour
	{
		public event Action<GUICaravanTradeWindowList, GUICaravanTradeListElement> SelectedElementChanged;
		public event Action<GUICaravanTradeWindowList, GUICaravanTradeListElement> BeforeRemoveElement;
		public event Action<GUICaravanTradeWindowList> ElementsInteractableChanged;
		public event Action SpawnedElementsDataSet;
		
		[SerializeField] private GUICaravanTradeListElement listElementTemplate;
		[SerializeField] private ScrollRect contentScrollRect;
		[SerializeField] private RectTransform contentParent;
		[SerializeField] private CanvasGroup hintCanvasGroup;
		[SerializeField] private GUIHighlightableFrame highlightableFrame;
		[SerializeField] private Sprite backgroundNormal;
		[SerializeField] private Sprite backgroundHighlighted;
		[SerializeField] private GUIJoystickScrollViewUpdater scrollViewUpdater;
		[SerializeField] private Button actionButton;

		[SerializeField] private float contentScrollRectRefreshNormalizedPosition;
		
		/// <summary>
		/// Holds every instance ever spawned, including hidden ones with no data;
		/// Element_PriorityInListChanged reorders it, which changes which instance SetElements
		/// fills for each index.
		/// </summary>
		public List<GUICaravanTradeListElement> spawnedElements = new List<GUICaravanTradeListElement>();

		private GUICaravanTradeListElement selectedElement;
		private GUICaravanTradeQuantityPopup quantityPopup;
		
		public bool IsActionLocked { get; private set; }
		/// <summary>
		/// Builds a new list of active instances on every access, so indexes used through it count
		/// only visible entries and shift as soon as an instance is hidden.
		/// </summary>
		public IReadOnlyList<GUICaravanTradeListElement> SpawnedElements => spawnedElements.Where(x => x.gameObject.activeSelf).ToList();
		public bool AnyElementActive => spawnedElements.Find(x => x.gameObject.activeSelf) != null;
		
		private const float DimmedAlpha = 0.2f;
		
		public GUICaravanTradeListElement SelectedElement
		{
			get => selectedElement;
			// The setter never writes the field itself; it only flips IsSelected on an element,
			// and the field is updated when Element_IsSelectedChanged receives that element's
			// notification.
			set
			{
				if (value == null)
				{
					if (selectedElement != null)
					{
						selectedElement.IsSelected = false;
					}
				}
				else
				{
					value.IsSelected = true;
				}
			}
		}

		public RectTransform ContentParent => contentParent;

		private void Start()
		{
			// Keeps the template itself out of the list.
			listElementTemplate.gameObject.SetActive(false);
			
			actionButton.onClick.AddListener(ActionButton_onClick);

			// quantityPopup must already be set through Initialize, or these subscriptions throw.
			quantityPopup.Shown += QuantityPopupOnShown;
			quantityPopup.Hidden += QuantityPopupOnHidden;
		}

		private void OnDestroy()
		{
			quantityPopup.Shown -= QuantityPopupOnShown;
			quantityPopup.Hidden -= QuantityPopupOnHidden;
		}

		private void QuantityPopupOnShown()
		{
			foreach (var element in SpawnedElements)
			{
				element.Button.interactable = false;
			}
			
			ElementsInteractableChanged?.Invoke(this);
		}

		private void QuantityPopupOnHidden()
		{
			foreach (var element in SpawnedElements)
			{
				element.Button.interactable = true;
			}
			
			ElementsInteractableChanged?.Invoke(this);

			// Select the element again.
			if (quantityPopup.ElementData != null)
			{
				var data = quantityPopup.ElementData;
				// Finds the visible entry that opened the popup so focus can return to it.
				var element = SpawnedElements.FirstOrDefault(x => x.Data == data);
				if (element != null)
				{
					if (data.IsSufficientQuantity())
					{
						element.IsSelected = true;
						EventSystem.current.SetSelectedGameObject(element.Button.gameObject);
					}
					else
					{
						// When the entry can no longer trade, for example after its whole stock
						// was used, focus falls back to the first visible instance in pool order,
						// not necessarily the topmost row.
						if (SpawnedElements.Count > 0)
						{
							SpawnedElements[0].IsSelected = true;
							EventSystem.current.SetSelectedGameObject(SpawnedElements[0].Button.gameObject);
						}
					}
				}
			}
		}

		private void OnEnable()
		{
			UpdatePanelHighlight();
			UpdateHintState();
		}

		public void Initialize(GUICaravanTradeQuantityPopup quantityPopup)
		{
			this.quantityPopup = quantityPopup;
		}

		public GUICaravanTradeListElement FindFirstActiveElement()
		{
			// Picks the active instance with the lowest sibling index, the topmost visible row;
			// returns null when nothing is visible.
			int index = int.MaxValue;
			GUICaravanTradeListElement selectedElement = null;

			foreach (var element in SpawnedElements)
			{
				if (element.transform.GetSiblingIndex() < index)
				{
					index = element.transform.GetSiblingIndex();
					selectedElement = element;
				}
			}

			return selectedElement;
		}
		
		private void Update()
		{
			if (quantityPopup.IsActive)
			{
				return;
			}
			
			// The scroll view follows the focused element only while a joystick is in use and the
			// camera's vertical axis is at rest, so the scroll updater does not run while that
			// axis is moved.
			if (Game.Input.JoystickControl && Game.Input.CameraVertical.GetAxis(false) == 0)
			{
				this.scrollViewUpdater.Update(SpawnedElements.Select(element => element.gameObject), forceScrollViewUpdate: false);	
			}

			highlightableFrame.SetUpdateActive(!quantityPopup.IsActive);
		}

		public void AddElement(GUICaravanTradeListElementData elementData, string searchInputText)
		{
			// Fill in the first existing instance first.
			for (int i = 0; i < SpawnedElements.Count; i++)
			{
				// Only visible instances are checked here; an instance without data is normally
				// hidden, since DoesItemMatchSearch fails for null data. This path returns without
				// sorting or raising SpawnedElementsDataSet.
				if (SpawnedElements[i].Data == null)
				{
					SpawnedElements[i].SetData(elementData);
					SpawnedElements[i].gameObject.SetActive(DoesItemMatchSearch(SpawnedElements[i], searchInputText));
					return;
				}
			}
			
			// Spawn a new instance.
			var spawnedElement = SpawnNewElement();
			
			// Fill it in with the data.
			spawnedElement.SetData(elementData);
			spawnedElement.gameObject.SetActive(DoesItemMatchSearch(spawnedElement, searchInputText));
			
			// Sort the items.
			SortItems();
			
			SpawnedElementsDataSet?.Invoke();
		}

		public void RemoveElement(GUICaravanTradeListElementData elementData)
		{
			if (SelectedElement != null && SelectedElement.Data == elementData)
			{
				// Clears the selection before the data is removed, so listeners never see a
				// selected entry without data.
				SelectedElement = null;
			}

			for (int i = 0; i < SpawnedElements.Count; i++)
			{
				if (SpawnedElements[i].Data == elementData)
				{
					// Raised while the instance still holds its data.
					BeforeRemoveElement?.Invoke(this, SpawnedElements[i]);
					
					SpawnedElements[i].SetData(null);
					SpawnedElements[i].gameObject.SetActive(false);

					// After hiding, index i in the shrunk active list points at the entry that
					// followed the removed one. Example: visible A, B, C and C is removed at i =
					// 2: the next search finds nothing, and the previous search starts at min(2,
					// 1) = 1 and selects B.
					if (!TrySelectNextElement(i))
					{
						TrySelectPreviousElement(i);
					}
					
					SortItems();
					return;
				}
			}
		}

		private bool TrySelectNextElement(int beginIndex)
		{
			for (int i = beginIndex; i < SpawnedElements.Count; i++)
			{
				if (SpawnedElements[i].gameObject.activeSelf)
				{
					if (SpawnedElements[i].Data != null)
					{
						SpawnedElements[i].IsSelected = true;
						EventSystem.current.SetSelectedGameObject(SpawnedElements[i].Button.gameObject);
						return true;
					}
				}
			}

			return false;
		}

		private bool TrySelectPreviousElement(int beginIndex)
		{
			for (int i = Math.Min(beginIndex, SpawnedElements.Count - 1); i >= 0; i--)
			{
				if (SpawnedElements[i].gameObject.activeSelf)
				{
					if (SpawnedElements[i].Data != null)
					{
						SpawnedElements[i].IsSelected = true;
						EventSystem.current.SetSelectedGameObject(SpawnedElements[i].Button.gameObject);
						return true;
					}
				}
			}

			return false;
		}

		private GUICaravanTradeListElement SpawnNewElement()
		{
			var spawnedElement = Instantiate(listElementTemplate, ContentParent);
			
			spawnedElement.IsSelectedChanged += Element_IsSelectedChanged;
			spawnedElement.PriorityInListChanged += Element_PriorityInListChanged;
			spawnedElement.SetActionLock(false);
			
			spawnedElements.Add(spawnedElement);
			
			return spawnedElement;
		}

		public void SetElements(IReadOnlyList<GUICaravanTradeListElementData> dataList, string searchInputText)
		{
			for (int i = 0; i < dataList.Count; i++)
			{
				// Grows the pool so every data item has an instance.
				if (i >= spawnedElements.Count)
				{
					SpawnNewElement();
				}

				spawnedElements[i].SetData(dataList[i]);
				spawnedElements[i].gameObject.SetActive(DoesItemMatchSearch(spawnedElements[i], searchInputText));
			}

			// Surplus instances are emptied and hidden rather than destroyed.
			for (int i = dataList.Count; i < spawnedElements.Count; i++)
			{
				spawnedElements[i].SetData(null);
				spawnedElements[i].gameObject.SetActive(false);
			}

			SelectedElement = null;
			
			// ScrollRect treats 1 as the top and 0 as the bottom of the content.
			contentScrollRect.verticalNormalizedPosition = contentScrollRectRefreshNormalizedPosition;
			
			// Elements were reassigned, so sorting is required.
			SortItems();

			SpawnedElementsDataSet?.Invoke();
		}

		public void FilterItems(string searchInputText)
		{
			for (int i = 0; i < spawnedElements.Count; i++)
			{
				var element = spawnedElements[i];
				if (element.Data != null)
				{
					bool itemMatchesSearch = DoesItemMatchSearch(spawnedElements[i], searchInputText);
					spawnedElements[i].gameObject.SetActive(itemMatchesSearch);
				}
			}

			if (selectedElement != null && !selectedElement.gameObject.activeSelf)
			{
				SelectedElement = null;
			}
		}

		public void SortItems()
		{
			// Exchange sort over content children in ascending SearchString order; child 0 is
			// never compared or moved.
			for (int i = 1; i < contentParent.childCount - 1; i++)
			{
				for (int j = i + 1; j < contentParent.childCount; j++)
				{
					// Children are fetched again on every pass because the previous swap may have
					// moved them.
					var x = contentParent.GetChild(i).GetComponent<GUICaravanTradeListElement>();
					var y = contentParent.GetChild(j).GetComponent<GUICaravanTradeListElement>();

					// Children without a list element or without data keep their place.
					if (!x.IsNull() && !y.IsNull() && !x.Data.IsNull() && !y.Data.IsNull())
					{
						// Get old positions.
						int xOldPosition = x.gameObject.transform.GetSiblingIndex();
						int yOldPosition = y.gameObject.transform.GetSiblingIndex();

						if (x.Data.SearchString.CompareTo(y.Data.SearchString) > 0)
						{
							// Set new positions.
							x.transform.SetSiblingIndex(yOldPosition);
							y.transform.SetSiblingIndex(xOldPosition);
						}
					}
				}
			}
		}

		private bool DoesItemMatchSearch(GUICaravanTradeListElement item, string searchText)
		{
			// Case-insensitive substring test; an empty search text matches every instance that
			// has data.
			return item.Data != null && item.Data.SearchString.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0;
		}
		
		private void Element_IsSelectedChanged(GUICaravanTradeListElement element, bool isSelected)
		{
			// Match selected nulls.
			if (SelectedElement == element && !isSelected)
			{
				selectedElement = null;
				SelectedElementChanged?.Invoke(this, null);
			}

			// Update selected element.
			if (isSelected && element != selectedElement)
			{
				// The previous element is deselected before the field moves, so only one element
				// is recorded as selected.
				if (SelectedElement != null)
				{
					SelectedElement.IsSelected = false;
				}

				selectedElement = element;
				
				SelectedElementChanged?.Invoke(this, element);
			}

			UpdatePanelHighlight();
		}

		private void Element_PriorityInListChanged()
		{
			// Orders by descending PriorityInList, then moving each instance to the end in that
			// order makes the child order match the sorted list.
			spawnedElements.Sort((x, y) => y.PriorityInList.CompareTo(x.PriorityInList));
			spawnedElements.ForEach(x => x.transform.SetAsLastSibling());
		}

		private void UpdatePanelHighlight()
		{
			UpdateHintState();
		}

		public void SetActionLock(bool isLocked)
		{
			IsActionLocked = isLocked;
			UpdateHintState();

			// Hidden instances are locked too, so a reused instance keeps the lock.
			foreach (var element in spawnedElements)
			{
				element.SetActionLock(isLocked);
			}
		}

		private void UpdateHintState()
		{
			hintCanvasGroup.interactable = !IsActionLocked;
			
			// The hint dims to DimmedAlpha whenever no selected element can act, even when not
			// locked.
			hintCanvasGroup.alpha = CanPerformAction() ? 1 : DimmedAlpha;
			
			actionButton.interactable = CanPerformAction();
		}

		public void PerformActionOnSelectedElement()
		{
			if (selectedElement != null)
			{
				selectedElement.TryPerformAction();
			}
		}

		private bool CanPerformAction()
		{
			return SelectedElement != null && SelectedElement.CanPerformAction();
		}

		private void ActionButton_onClick()
		{
			// Calls the data's Action directly, unlike PerformActionOnSelectedElement, which goes
			// through the element's TryPerformAction.
			selectedElement?.Data?.Action();
		}
	}
}
