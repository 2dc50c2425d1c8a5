/*
 * Quest condition that holds when product parts of mainProductId carry each listed spice at or
 * above its required quantity. Start collects those parts. Apply posts one quest per spice unless
 * dontCreateQuest is set, then subscribes to the buy and cut events, so that buying a product with
 * that id refreshes the part list. With quests, each spice that is met finishes its own quest, and
 * Check succeeds once all the quests are done. Without quests, a single part must meet every
 * spice.
 */
using CS.GUI;
using CS.GUI.TV;
using CS.Quests;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CS.CookingSchool
{
	public class CSTFCProductPartsWithSpices : CSQuestCondition
	{
		[SerializeField]
		private bool dontCreateQuest;

		[SerializeField]
		private int mainProductId;

		[SerializeField]
		private List<int> spiceIds;

		/// <summary>
		/// Matched to spiceIds by index, so both lists need entries up to the length of spiceIds.
		/// </summary>
		[SerializeField]
		private List<float> spiceQuantities;

		List<ProductPart> products = new List<ProductPart>();

		void Start()
		{
			products = FindObjectsOfType<ProductPart>().Where(x => x.ID == mainProductId).ToList();
		}

		public override void Apply()
		{
			base.Apply();

			if (!dontCreateQuest)
			{
				for (int i = 0; i < spiceIds.Count; i++)
				{
					createdQuests.Add(QuestsPanel.Me.ReportQuestSeasonWithSpices(TargetStep, "product_" + mainProductId, "product_" + spiceIds[i], spiceQuantities[i]));
				}
			}
			Register();
		}

		public override bool Check()
		{
			foreach(var p in products)
			{
				// Quantities are rounded to the nearest whole number first, so 2.6 counts as 3 and
				// meets a required 3.
				var spices = p.virtualProductPartStats.Select(x => new KeyValuePair<int, float>(x.productID, Mathf.Round(x.quantity))).ToList();
				var counter = 0;

				for(var i = 0; i < spiceIds.Count; i++)
				{
					if(spices.Any(x => x.Key == spiceIds[i] && x.Value >= spiceQuantities[i]))
					{
						if (!dontCreateQuest)
						{
							// Indexes createdQuests by spice position, matching the order in which
							// Apply added the quests.
							createdQuests[i].FinishQuest();
						}
						else
						{
							counter += 1;
						}
						// Unsubscribes from the events at the first spice met on any part, so
						// later buys no longer refresh the list.
						Unregister();
					}
				}
				// The counter restarts for each part, so every spice must be on the same part.
				if(dontCreateQuest && counter == spiceIds.Count)
				{
					return true;
				}
			}

			if (!dontCreateQuest)
			{
				if (createdQuests.All(x => x.Done))
				{
					return true;
				}
			}

			return false;
		}

		private void OnBuy(Clickable p)
		{
			if(p is Product && (p as Product).ID == mainProductId)
			{
				products = FindObjectsOfType<ProductPart>().Where(x => x.ID == mainProductId).ToList();
			}
		}

		private void Register()
		{
			Product.OnBuy += OnBuy;
			GUIBoxOfStuff.OnBuy += OnBuy;
			KnifeBetter.OnCut += HandleOnCut;
		}

		private void Unregister()
		{
			Product.OnBuy -= OnBuy;
			GUIBoxOfStuff.OnBuy -= OnBuy;
			KnifeBetter.OnCut -= HandleOnCut;
		}

		private void OnDestroy()
		{
			Unregister();
		}

		private void HandleOnCut(ProductPart productPart)
		{
		}
	}
}
