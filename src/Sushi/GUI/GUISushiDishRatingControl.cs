/*
 * Shows a dish rating as a sprite, a colour and a localized label. A score is first mapped to a
 * DishRating through the sushi dish evaluation config, and then the records set in the inspector
 * are searched for the one to display.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI
{
	public class GUISushiDishRatingControl : MonoBehaviour
	{
		#region Fields

		[SerializeField, UsedImplicitly] private Image image;
		[SerializeField, UsedImplicitly] private AutoLocalizedTextMeshProUGUI label;
		[SerializeField, UsedImplicitly] private List<Record> records = new List<Record>();

		#endregion

		#region Methods

		public void Show(float score)
		{
			var configData = Game.Configurations.Sushi.DishEvaluation.ConfigData;

			var customerRating = configData.GetCustomerRating(score);

			Show(customerRating);
		}

		public void Show(DishRating rating)
		{
			// Scans from the end and uses the first record whose rating is at or below the given
			// rating, so the records are expected in ascending order. For example, with records
			// for ratings 1, 3 and 5, a rating of 4 picks the record for 3. If no record matches,
			// the image and label keep their previous values.
			for (int i = records.Count - 1; i >= 0; i--)
			{
				var record = records[i];

				if (rating >= record.DishRating)
				{
					image.sprite = record.RatingSprite;
					image.color = record.RatingColor;
					label.text = record.RatingLocId;

					return;
				}
			}
		}

		#endregion


		#region Nested Types

		[Serializable]
		private class Record
		{
			#region Properties

			public DishRating DishRating =>
				dishRating;

			public Sprite RatingSprite =>
				ratingSprite;

			public Color RatingColor =>
				ratingColor;

			public string RatingLocId =>
				ratingLocId;

			#endregion

			#region Fields

			[SerializeField] private DishRating dishRating;
			[SerializeField] private Sprite ratingSprite;
			[SerializeField] private Color ratingColor;
			[SerializeField] private string ratingLocId;

			#endregion
		}

		#endregion
	}
}
