/*
 * UI element that shows an order result as one of three icons and passes pointer hover and
 * selection to callbacks supplied with its data. ResultUIData reduces the result to its sign.
 * SetData stores the callbacks and switches the icons. Pointer enter and select invoke the hover
 * callback with this element, and pointer exit and deselect invoke the exit callback.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Pizza;
using Shelter;

public class PizzaOrderResultElement : UIBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
	public struct ResultUIData
	{
		public int Result { get; private set; }
		public Action<PizzaOrderResultElement> OnHover { get; private set; }
		public Action<PizzaOrderResultElement> OnHoverExit { get; private set; }

		public ResultUIData(int result, Action<PizzaOrderResultElement> onHover, Action<PizzaOrderResultElement> onHoverExit)
		{
			// Only the sign is kept: 7 becomes 1, -3 becomes -1, and 0 stays 0.
			Result = Math.Sign(result);
			OnHover = onHover;
			OnHoverExit = onHoverExit;
		}
	}

	[SerializeField] private Image resultGood;
	[SerializeField] private Image resultWarning;
	[SerializeField] private Image resultBad;

	private Action<PizzaOrderResultElement> onHover;
	private Action<PizzaOrderResultElement> onHoverExit;


	public void SetData(ResultUIData resultData)
	{
		onHover = resultData.OnHover;
		onHoverExit = resultData.OnHoverExit;

		// Exactly one icon is active: 1 shows resultGood, 0 shows resultBad, and -1 shows
		// resultWarning.
		resultGood.gameObject.SetActive(resultData.Result == 1);
		resultBad.gameObject.SetActive(resultData.Result == 0);
		resultWarning.gameObject.SetActive(resultData.Result == -1);
	}


	private void ShowHover()
	{
		// If no callback was supplied, hovering does nothing.
		onHover?.Invoke(this);
	}

	private void HideHover()
	{
		onHoverExit?.Invoke(this);
	}


	public void OnPointerEnter(PointerEventData eventData)
	{
		ShowHover();
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		HideHover();
	}

	public void OnSelect(BaseEventData eventData)
	{
		ShowHover();
	}

	public void OnDeselect(BaseEventData eventData)
	{
		HideHover();
	}
}
