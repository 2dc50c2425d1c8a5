/*
 * A sort button for a handbook grid that carries an enum sort type, fades a tooltip in on hover or
 * selection and out on exit or deselection, and reports clicks through Clicked. The non-generic
 * class fixes the enum to GenericGridContentSortType so Unity can use it as a component. The
 * selected look is set from outside through SetSelected.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;

namespace Shelter.GUI.Handbook
{
	public class GUIHandbookSortControl : GUIHandbookSortControl<GenericGridContentSortType> { }
	
	public class GUIHandbookSortControl<T> : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler where T : Enum
	{
		public event Action<GUIHandbookSortControl<T>> Clicked;
		
		public T SortType => sortType;

		[SerializeField]
		private Button targetButton;
		
		[SerializeField]
		private GameObject selectedPresentation;
		
		[SerializeField]
		private GameObject deselectedPresentation;
		
		[SerializeField]
		private CanvasGroup tooltipCanvasGroup;
		
		[SerializeField]
		private float tooltipAnimationSeconds = 0.5f;
		
		[SerializeField]
		private T sortType;

		/// <summary>
		/// Each fade runs from the tooltip's current alpha over tooltipAnimationSeconds, and hover
		/// and selection share the same in and out fades.
		/// </summary>
		public void OnPointerEnter(PointerEventData eventData)
		{
			if (!tooltipCanvasGroup.IsNull())
			{
				tooltipCanvasGroup.DOFade(1f, tooltipAnimationSeconds);
			}
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			if (!tooltipCanvasGroup.IsNull())
			{
				tooltipCanvasGroup.DOFade(0f, tooltipAnimationSeconds);
			}
		}

		public void OnSelect(BaseEventData eventData)
		{
			if (!tooltipCanvasGroup.IsNull())
			{
				tooltipCanvasGroup.DOFade(1f, tooltipAnimationSeconds);
			}
		}

		public void OnDeselect(BaseEventData eventData)
		{
			if (!tooltipCanvasGroup.IsNull())
			{
				tooltipCanvasGroup.DOFade(0f, tooltipAnimationSeconds);
			}
		}

		public void SetSelected(bool selected)
		{
			selectedPresentation.SetActiveWithNullCheck(selected);
			deselectedPresentation.SetActiveWithNullCheck(!selected);
		}

		/// <summary>
		/// The click listener is tied to the enabled state, so it is attached once per enable and
		/// removed on disable.
		/// </summary>
		protected virtual void OnEnable()
		{
			if (!targetButton.IsNull())
			{
				targetButton.onClick.AddListener(TargetButtonOnClick);
			}
		}

		protected virtual void OnDisable()
		{
			if (!targetButton.IsNull())
			{
				targetButton.onClick.RemoveListener(TargetButtonOnClick);
			}
		}

		private void TargetButtonOnClick()
		{
			Clicked?.Invoke(this);
		}
	}
}
