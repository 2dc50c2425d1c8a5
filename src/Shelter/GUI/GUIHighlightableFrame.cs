/*
 * Highlights a frame by swapping its background sprite and firing highlight events. With joystick
 * control the frame is highlighted while any listed selectable is the EventSystem's selection.
 * Otherwise it is highlighted while the mouse is inside a rect. Highlight and RemoveHighlight act
 * only on a change of state, so each event fires once per transition.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Shelter.GUI
{
public class GUIHighlightableFrame : MonoBehaviour
{
	[SerializeField]
	private Image background;

	[Tooltip("Hovering over this Rect will highlight the frame. If empty, background RectTransform will be used.")]
	public RectTransform mouseHighlightArea;

	[SerializeField]
	private Sprite backgroundNormal;

	[SerializeField]
	private Sprite backgroundHighlighted;

	[SerializeField]
	private UnityEvent onHighlight;

	[SerializeField]
	private UnityEvent onRemoveHighlight;

	[SerializeField]
	private List<Selectable> selectables;

	/// <summary>
	/// Tracks the current highlight, so the events fire once per change rather than every frame.
	/// </summary>
	private bool isHovered;

	private void OnEnable()
	{
		background.sprite = backgroundNormal;
		// Resets to normal on enable without invoking onRemoveHighlight.
		isHovered = false;
	}

	private void Update()
	{
		if (Game.Input.JoystickControl)
		{
			foreach (Selectable selectable in selectables)
			{
				if (EventSystem.current.currentSelectedGameObject == selectable.gameObject)
				{
					Highlight();
					return;
				}
			}
			RemoveHighlight();
			return;
		}
		// Falls back to the background's RectTransform when no area is assigned.
		RectTransform rectTransform = (mouseHighlightArea != null) ? mouseHighlightArea : background.transform as RectTransform;
		// The screen-pixel mouse position goes through the rect's inverse transform, and the
		// result is tested against the rect in local space.
		Vector2 localMousePosition = rectTransform.InverseTransformPoint(Input.mousePosition);
		if (rectTransform.rect.Contains(localMousePosition))
		{
			Highlight();
		}
		else
		{
			RemoveHighlight();
		}
	}

	public void SetUpdateActive(bool active)
	{
		if (base.enabled == active)
		{
			return;
		}
		// Disabling stops the per-frame checks. Re-enabling runs OnEnable, which resets the sprite
		// and flag.
		base.enabled = active;
	}

	public void Highlight()
	{
		if (!isHovered)
		{
			background.sprite = backgroundHighlighted;
			isHovered = true;
			onHighlight?.Invoke();
		}
	}

	public void RemoveHighlight()
	{
		if (isHovered)
		{
			background.sprite = backgroundNormal;
			isHovered = false;
			onRemoveHighlight?.Invoke();
		}
	}
}
}
