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
				// Unity's overloaded bool check, so a destroyed component is also fetched again.
				if (!filters)
				{
					return filters = GetComponent<PizzaFilters>();
				}
				return filters;
			}
		}

		/// <summary>
		/// Does not call base.Awake.
		/// </summary>
		protected override void Awake()
		{
			backButton.onClick.AddListener(ShowPreviousView);
		}

		protected override void Start()
		{
			base.Start();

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
			// Uses the field, not Filters, so it is null unless Start has already run the getter.
			filters.Show();
		}

		public override void Hide(bool toRight)
		{
			base.Hide(toRight);
			filters.Hide();
		}

		private void ShowPreviousView()
		{
			ViewOnBack.Show(true);
		}
	}
}
