/*
 * Fills the handbook's perk page by binding a fixed, serialized list of perk elements to the
 * shelter's available perks by position; the elements' activate and deactivate requests then
 * unlock or force-lock the perk. Binding happens both before the handbook opens and each time the
 * view becomes active, and the bindings are dropped after close.
 */
using System.Collections.Generic;
using CS;
using CS.GUI;
using UnityEngine;
using UnityEngine.EventSystems;
using LanleTix;

namespace Shelter.GUI.Handbook
{
	public class GUIHandbookPerksView : GUIHandbookViewBase
	{
		[SerializeField]
		private List<GUIHandbookPerkElement> availablePerkElements = new List<GUIHandbookPerkElement>();

		[SerializeField]
		private GameObject selectInputHint;

		public override void HandbookBeforeOpen()
		{
			base.HandbookBeforeOpen();
			InitializePerksElements();
		}

		public override void BecameActiveView()
		{
			base.BecameActiveView();

			selectInputHint.SetActiveWithNullCheck(true);
			// Needs at least one perk element, since the first one is selected for navigation.
			EventSystem.current.SetSelectedGameObject(availablePerkElements[0].gameObject);
			InitializePerksElements();
		}

		public override void BecameInactiveView()
		{
			base.BecameInactiveView();
			
			selectInputHint.SetActiveWithNullCheck(false);
		}

		public override void HandbookAfterClose()
		{
			base.HandbookAfterClose();
			
			foreach (var availablePerkElement in availablePerkElements)
			{
				availablePerkElement.ClearData();
				availablePerkElement.ActivateClicked -= HandleOnActivateClicked;
				availablePerkElement.DeactivateClicked -= HandleOnDeactivateClicked;
				availablePerkElement.SetSelected(false);
			}
		}

		/// <summary>
		/// Element input is polled only while this view is active and a joystick is in use.
		/// </summary>
		public override void HandleUpdate()
		{
			if (IsActiveView && Game.Input.JoystickControl)
			{
				HandleInput();
				
				foreach (var availablePerkElement in availablePerkElements)
				{
					availablePerkElement.HandleUpdate();
				}
			}
		}

		/// <summary>
		/// A count mismatch is logged and only the shorter length is bound, leaving any extra
		/// elements untouched. Removing each handler before adding it keeps a single subscription,
		/// even though this runs on open and on every activation.
		/// </summary>
		private void InitializePerksElements()
		{
			var shelterAvailablePerks = ShelterSkillSystem.Me.GetShelterAvailablePerks();
			
			if (shelterAvailablePerks.Count != availablePerkElements.Count)
			{
				Debug.LogError("Wrong number of available perk elements and available perks ids to present!");
			}
			
			var minLength = Mathf.Min(shelterAvailablePerks.Count, availablePerkElements.Count);
			for (var i = 0; i < minLength; i++)
			{
				availablePerkElements[i].SetData(shelterAvailablePerks[i]);
				
				availablePerkElements[i].ActivateClicked -= HandleOnActivateClicked;
				availablePerkElements[i].DeactivateClicked -= HandleOnDeactivateClicked;
				availablePerkElements[i].ActivateClicked += HandleOnActivateClicked;
				availablePerkElements[i].DeactivateClicked += HandleOnDeactivateClicked;
			}
		}

		/// <summary>
		/// The element offers activation only for bought perks, through its button visibility and
		/// its controller check.
		/// </summary>
		private void HandleOnActivateClicked(GUIHandbookPerkElement perkElement)
		{
			perkElement.AssignedPerk.Unlock();
		}

		private void HandleOnDeactivateClicked(GUIHandbookPerkElement perkElement)
		{
			perkElement.AssignedPerk.ForceSetUnlock(false);
		}
		
		private void HandleInput()
		{
			if (availablePerkElements.Count > 0 &&
			    !availablePerkElements[0].IsNull())
			{
				GUISelectionUtils.TrySelectDefaultElementForJoystick(availablePerkElements[0].gameObject);
			}
		}
	}
}
