/*
 * A tab button that opens a handbook view: it raises Clicked with itself and shows one of three
 * presentations, with locked taking precedence over selected or deselected.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;

namespace Shelter.GUI.Handbook
{
	public class GUIHandbookViewButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		public event Action<GUIHandbookViewButton> Clicked;
		
		public GUIHandbookViewBase TargetHandbookView => targetHandbookView;
		
		public bool IsSelected { get; private set; }

		public bool IsLocked { get; private set; }

		[SerializeField]
		private Button clickButton;
		
		[SerializeField]
		private GUIHandbookViewBase targetHandbookView;
		
		[SerializeField]
		private GameObject selectedPresentation;
		
		[SerializeField]
		private GameObject deselectedPresentation;
		
		[SerializeField]
		private GameObject lockedPresentation;
		
		[SerializeField]
		private GameObject hoverIndicator;

		/// <summary>
		/// The hover indicator starts hidden and is hidden again on disable, so a pointer exit
		/// missed while disabled cannot leave it showing.
		/// </summary>
		private void Awake()
		{
			hoverIndicator.SetActive(false);
		}

		public void SetSelected()
		{
			IsSelected = true;
			UpdatePresentationsActiveState();
		}

		public void SetDeselected()
		{
			IsSelected = false;
			UpdatePresentationsActiveState();
		}

		/// <summary>
		/// Locked buttons get no hover feedback, though clicks still raise Clicked whatever
		/// IsLocked holds.
		/// </summary>
		public void OnPointerEnter(PointerEventData eventData)
		{
			hoverIndicator.SetActive(!IsLocked);
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			hoverIndicator.SetActive(false);
		}

		public void SetLocked(bool isLocked)
		{
			IsLocked = isLocked;
			UpdatePresentationsActiveState();
		}

		protected virtual void OnEnable()
		{
			clickButton.onClick.AddListener(ClickButtonOnClick);
		}

		protected virtual void OnDisable()
		{
			clickButton.onClick.RemoveListener(ClickButtonOnClick);
			hoverIndicator.SetActive(false);
		}

		private void ClickButtonOnClick()
		{
			Clicked?.Invoke(this);
		}
		
		/// <summary>
		/// When locked, both the selected and deselected presentations are off and only the locked
		/// one shows.
		/// </summary>
		private void UpdatePresentationsActiveState()
		{
			selectedPresentation.SetActive(IsSelected && !IsLocked);
			deselectedPresentation.SetActive(!IsSelected && !IsLocked);
			lockedPresentation.SetActiveWithNullCheck(IsLocked);
		}
	}
}
