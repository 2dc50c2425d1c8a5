/*
 * Turns a SimpleTag into a toggle: each click on the required Button flips IsSelected and drives
 * the required GUISelectionAnimatorLocker into the matching select or deselect state.
 */
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.PhoneUI
{
	[RequireComponent(typeof(GUISelectionAnimatorLocker))]
	[RequireComponent(typeof(Button))]
	public class FilterTagButton : SimpleTag
	{
		private GUISelectionAnimatorLocker animationLocker;

		private Button tagButton;

		public bool IsSelected { get; private set; }

		public void OnClick()
		{
			if (IsSelected)
			{
				Deselect();
			}
			else
			{
				Select();
			}
		}

		public void Select()
		{
			IsSelected = true;
			animationLocker.Select();
		}

		public void Deselect()
		{
			IsSelected = false;
			animationLocker.Deselect();
		}

		private void Awake()
		{
			// Components are cached and the click listener is added here, so Select and Deselect
			// depend on Awake having run.
			animationLocker = GetComponent<GUISelectionAnimatorLocker>();
			tagButton = GetComponent<Button>();
			tagButton.onClick.AddListener(OnClick);
		}

		/// <summary>
		/// Re-applies the selected look when the tag is enabled again; a deselected tag gets no
		/// call.
		/// </summary>
		private void OnEnable()
		{
			if (IsSelected)
			{
				animationLocker.Select();
			}
		}
	}
}
