/*
 * Runs every registered predicate in LateUpdate and keeps the crosshair's active state the
 * opposite of whether any predicate returned true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CS.GUI
{
	/// <summary>
	/// Hides the crosshair while any registered predicate answers true, and shows it again when none
	/// does.
	/// </summary>
	public class GUICrosshairHider : MonoBehaviour
	{
		[SerializeField]
		private GameObject crosshair;

		private readonly List<Func<bool>> shouldHidePredicates = new List<Func<bool>>();

		public void AddShouldHidePredicate(Func<bool> predicate)
		{
			// The same delegate is kept only once; removing one that was never added does nothing.
			if (predicate != null && !shouldHidePredicates.Contains(predicate))
			{
				shouldHidePredicates.Add(predicate);
			}
		}

		public void RemoveShouldHidePredicate(Func<bool> predicate)
		{
			shouldHidePredicates.Remove(predicate);
		}

		private void LateUpdate()
		{
			if (crosshair == null)
			{
				return;
			}

			bool hide = false;
			foreach (Func<bool> predicate in shouldHidePredicates)
			{
				// Checking stops at the first true, so later predicates are not called that frame.
				if (predicate())
				{
					hide = true;
					break;
				}
			}

			// SetActive is called only when the state has to change.
			if (crosshair.activeSelf == hide)
			{
				crosshair.SetActive(!hide);
			}
		}
	}
}
