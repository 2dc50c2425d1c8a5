/*
 * Phone-app view that wraps a PizzaFilters component. The back button and a successful filter
 * apply both return to ViewOnBack, and Show/Hide forward to the filters.
 */
using Baking.GUI.PhoneUI;
using UnityEngine;
using UnityEngine.UI;

namespace Pizza.GUI.PhoneUI
{
	public class PizzaFiltersView : MobileAppView
	{
		[SerializeField]
		private Button backButton;

		private PizzaFilters filters;
		public PizzaFilters Filters
		{
			get
			{
				// Lazy lookup; the Unity null check also re-fetches the component if the cached
				// one was destroyed.
				if (!filters)
				{
					return filters = GetComponent<PizzaFilters>();
				}
				return filters;
			}
		}

		protected override void Awake()
		{
			backButton.onClick.AddListener(ShowPreviousView);
		}

		protected override void Start()
		{
			base.Start();

			// Subscribed in Start and removed in OnDestroy, so the callback is active only for the
			// component's lifetime.
			Filters.AfterApplyFilterCallback += ShowPreviousView;
		}

		protected override void OnDestroy()
		{
			RemoveButtonListeners();
			Filters.AfterApplyFilterCallback -= ShowPreviousView;
		}

		private void RemoveButtonListeners()
		{
			backButton.onClick.RemoveAllListeners();
		}

		public override void Show(bool fromRight)
		{
			base.Show(fromRight);
			// Uses Filters, so the component is fetched even if Start has not run yet.
			Filters.Show();
		}

		public override void Hide(bool toRight)
		{
			base.Hide(toRight);
			Filters.Hide();
		}

		private void ShowPreviousView()
		{
			ViewOnBack.Show(true);
		}
	}
}
