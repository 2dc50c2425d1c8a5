/*
 * Builds the customer part of the day summary from the checkout stand's sold-pastry records: one
 * row per record, totals across all records, and social reactions summed over all customers.
 * ShouldShowWindow must run before OpenWindow. It destroys the old rows, zeroes the reaction
 * counters, makes a fresh row list and fetches the checkout process that OpenWindow reads.
 * OpenWindow builds rows only while that list is empty, so opening again without a new
 * ShouldShowWindow keeps the existing rows. Update lets a joystick scroll the list.
 */
using System.Collections.Generic;
using System.Linq;
using Baking.Checkout;
using static Baking.BakingClient;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Baking.GUI.DaySummary
{
	public class CustomersSummaryView : CS.GUI.ConditionalAppearanceWindow
	{
		#region SERIALIZED

		[SerializeField]
		[Header("Customers Summary View")]
		private CustomersSummaryViewItem customersSummaryViewItemTemplate;

		[SerializeField]
		private Transform customersSummaryViewItemsParent;

		[SerializeField]
		private Color customersSummaryViewItemFirstColor;

		[SerializeField]
		private Color customersSummaryViewItemSecondColor;

		[SerializeField]
		private TextMeshProUGUI customers;

		[SerializeField]
		private TextMeshProUGUI portions;

		[SerializeField]
		private TextMeshProUGUI income;

		[SerializeField]
		private Image incomeNone;

		[SerializeField]
		private CustomersSummaryViewSocialReactions socialReactions;

		[SerializeField]
		private TextMeshProUGUI score;

		[SerializeField]
		private Image scoreNone;

		[SerializeField]
		private ScrollRect scrollRect;

		[SerializeField]
		private float scrollSpeed = 30f;

		#endregion

		#region NON_SERIALIZED

		/// <summary>
		/// Rows made by AddItem, kept so Clear can destroy their game objects before the next fill;
		/// null until the first ShouldShowWindow.
		/// </summary>
		private List<CustomersSummaryViewItem> customersSummaryViewItems;

		private BakingCheckoutProcess bakingCheckoutProcess;

		#endregion

		protected override bool ShouldHideCursorForJoystick => true;

		public override bool ShouldShowWindow()
		{
			// Clear must run before the list is replaced, or the previous rows would stay in the
			// hierarchy with nothing left to destroy them.
			Clear();
			// Zeroes every reaction type, so types that no record mentions later stay hidden.
			socialReactions.Clear();

			// create empty list
			customersSummaryViewItems = new List<CustomersSummaryViewItem>();

			// get data
			bakingCheckoutProcess =
				Game.KitchenServices?.ObjectContainer?.GetObject<BakingCheckoutStand>()?.CheckoutProcessManager;

			// validations
			if (customersSummaryViewItems == null || bakingCheckoutProcess == null ||
			    !bakingCheckoutProcess.SoldPastriesData.Any()) { return false; }

			return true;
		}

		public override void OpenWindow()
		{
			if (!customersSummaryViewItems.Any())
			{
				// Row ids are 1-based and backgrounds alternate: index 0 gets the first color,
				// index 1 the second, index 2 the first again.
				for (int i = 0; i < bakingCheckoutProcess.SoldPastriesData.Count; i++)
				{
					BakingCheckoutSoldPastriesData data = bakingCheckoutProcess.SoldPastriesData[i];

					// A preference is null when the pastries were not bought; otherwise it is true
					// when the cake type carries its own flag or the Any flag. Row income is
					// truncated, so 12.7 shows as 12.
					CustomersSummaryViewItem.CustomersSummaryViewItemData itemData =
						new CustomersSummaryViewItem.CustomersSummaryViewItemData
						{
							BackgroundColor = (i % 2 == 0
								? customersSummaryViewItemFirstColor
								: customersSummaryViewItemSecondColor),
							Id = $"{i + 1}",
							Hashtags = data.Hashtags,
							Portions = $"{data.Portions}",
							CookiesPreferences = data.PastriesWasBought
								? data.CakeType.HasFlag(IdentifyCakeTypesByClient.Cookies) ||
								  data.CakeType.HasFlag(IdentifyCakeTypesByClient.Any)
								: null,
							CakePreferences = data.PastriesWasBought
								? data.CakeType.HasFlag(IdentifyCakeTypesByClient.Cake) ||
								  data.CakeType.HasFlag(IdentifyCakeTypesByClient.Any)
								: null,
							Income = $"{(int)data.Income}",
							Score = $"{data.Score}",
							SocialQualityReactions = data.SocialQualityReactions,
							SocialDecorationReactions = data.SocialDecorationReactions
						};
					AddItem(itemData);
				}
			}

			// Totals are the customer count and summed portions. Income is summed and then
			// truncated (12.7 + 5.6 = 18.3 shows 18). Score is rounded with Mathf.RoundToInt,
			// which sends halves to the even integer (7.5 gives 8, 6.5 gives 6).
			customers?.SetText($"{bakingCheckoutProcess.SoldPastriesData.Count}");
			portions?.SetText($"{bakingCheckoutProcess.SoldPastriesData.Sum(value => value.Portions)}");
			income?.SetText($"{(int)bakingCheckoutProcess.SoldPastriesData.Sum(value => value.Income)}");
			score?.SetText($"{Mathf.RoundToInt(bakingCheckoutProcess.SoldPastriesData.Sum(value => value.Score))}");
			
			// Outside the Baking state the income and score texts are hidden and their "none"
			// images are shown instead; each row applies the same rule.
			bool isGameStateBaking = GameManager.Me.GameState == GameState.Baking;
			income?.gameObject.SetActive(isGameStateBaking);
			incomeNone?.gameObject.SetActive(!isGameStateBaking);
			score?.gameObject.SetActive(isGameStateBaking);
			scoreNone?.gameObject.SetActive(!isGameStateBaking);

			// Social
			Dictionary<SocialReactionType, int> socialReactionsDictionary = new Dictionary<SocialReactionType, int>();

			// Quality and decoration reactions from every record are summed per reaction type into
			// one dictionary; two customers with 2 and 3 of a type give 5.
			foreach (BakingCheckoutSoldPastriesData data in bakingCheckoutProcess.SoldPastriesData)
			{
				foreach (KeyValuePair<SocialReactionType, int> socialQualityReaction in data
					.SocialQualityReactions)
				{
					if (!socialReactionsDictionary.ContainsKey(socialQualityReaction.Key))
					{
						socialReactionsDictionary.Add(socialQualityReaction.Key, socialQualityReaction.Value);
					}
					else
					{
						socialReactionsDictionary[socialQualityReaction.Key] += socialQualityReaction.Value;
					}
				}

				foreach (KeyValuePair<SocialReactionType, int> socialDecorationReaction in data
					.SocialDecorationReactions)
				{
					if (!socialReactionsDictionary.ContainsKey(socialDecorationReaction.Key))
					{
						socialReactionsDictionary.Add(socialDecorationReaction.Key, socialDecorationReaction.Value);
					}
					else
					{
						socialReactionsDictionary[socialDecorationReaction.Key] += socialDecorationReaction.Value;
					}
				}
			}

			// Set overwrites each type's counter, so only types present in the dictionary move
			// away from the zero that Clear wrote.
			foreach (KeyValuePair<SocialReactionType, int> socialReaction in socialReactionsDictionary)
			{
				socialReactions.Set(socialReaction.Key, socialReaction.Value);
			}

			base.OpenWindow();
		}

		/// <summary>
		/// Instantiates the row template under the rows parent, fills it and records it so Clear
		/// can destroy it later.
		/// </summary>
		private void AddItem(CustomersSummaryViewItem.CustomersSummaryViewItemData data)
		{
			var instance =
				Instantiate(customersSummaryViewItemTemplate, customersSummaryViewItemsParent);

			instance.Set(data);
			customersSummaryViewItems.Add(instance);
		}
		
		protected virtual void Update()
		{
			// scroll
			if (Game.Input.JoystickControl)
			{
				FakeCanvasPointer.ControlVerticalScroll(scrollRect.verticalScrollbar, scrollSpeed, true);
			}
		}

		private void Clear()
		{
			// The list is null before the first ShouldShowWindow, so there is nothing to destroy
			// then.
			if (customersSummaryViewItems.IsNotNull())
			{
				foreach (CustomersSummaryViewItem customersSummaryViewItem in customersSummaryViewItems)
				{
					Destroy(customersSummaryViewItem.gameObject);
				}

				customersSummaryViewItems.Clear();
			}
		}
	}
}
