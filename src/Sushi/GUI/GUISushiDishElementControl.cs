/*
 * A selectable entry for one dish element, together with its data struct. The control shows an
 * icon and stores the element's evaluation data. A button click raises SelectTriggered through
 * Select, and the owning list decides the selection and calls SetSelected, which switches the
 * button between the focus and normal presets. The struct carries the icon and the evaluation
 * data; one of its constructors leaves the icon null.
 */
using System;
using JetBrains.Annotations;
using Sushi.DishEvaluation;
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI
{
	public struct GUISushiDishElementControlData
	{
		public readonly Sprite iconSprite;
		public readonly DishElementEvaluationData evaluationData;

		public GUISushiDishElementControlData([NotNull] DishElementEvaluationData evaluationData)
		{
			// Used when no icon is available; Refresh then sets the image sprite to null.
			iconSprite = null;
			this.evaluationData = evaluationData;
		}

		public GUISushiDishElementControlData(Sprite iconSprite, [NotNull] DishElementEvaluationData evaluationData)
		{
			this.iconSprite = iconSprite;
			this.evaluationData = evaluationData;
		}
	}

	public class GUISushiDishElementControl : MonoBehaviour
	{
		#region Fields

		[SerializeField, UsedImplicitly] private Image iconImage;
		[SerializeField, UsedImplicitly] private CS.GUI.ExtendableButton selectButton;

		#endregion


		#region Events

		public event Action<GUISushiDishElementControl> SelectTriggered;

		#endregion


		#region Properties

		public DishElementEvaluationData EvaluationData { get; private set; }

		public bool IsSelected { get; private set; }

		#endregion


		#region Methods

		public void Select()
		{
			// Only reports the request; IsSelected changes only when the owner calls SetSelected.
			SelectTriggered?.Invoke(this);
		}

		public void SetSelected(bool selected)
		{
			IsSelected = selected;
			selectButton.SetPresetAnimated(IsSelected ? Settings.CS.ButtonPreset.Focus : Settings.CS.ButtonPreset.Normal);
		}

		public void Refresh(GUISushiDishElementControlData data)
		{
			Refresh(data.iconSprite, data.evaluationData);
		}
		
		public void Refresh(Sprite iconSprite,[NotNull] DishElementEvaluationData evaluationData)
		{
			iconImage.sprite = iconSprite;
			EvaluationData = evaluationData;
		}

		#endregion


		#region Life-Cycle Methods

		private void Awake()
		{
			// Added in Awake and removed in OnDestroy, pairing the registration with the object's
			// lifetime.
			selectButton.onClick.AddListener(SelectButtonOnClick);
		}

		private void OnDestroy()
		{
			selectButton.onClick.RemoveListener(SelectButtonOnClick);
		}


		private void SelectButtonOnClick()
		{
			Select();
		}

		#endregion
	}
}
