/*
 * Creates an asset holding pizza progression data: ingredient unlock priorities as int pairs, and
 * the PrestigeLevelInfo records. Both are exposed through ReadOnlyCollection wrappers built on
 * each access.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using LanleTix;

namespace Configuration
{
	[CreateAssetMenu(
	fileName = "PizzaProgressConfigurationNode",
	menuName = "Configuration/Pizza/Pizza Progress Configuration Node")]

	public class PizzaProgressConfigurationNode : ScriptableObjectConfigurationNode
	{
		/// <summary>
		/// Concrete [Serializable] subclass of SerializablePair&lt;int, int&gt;, so that Unity can
		/// store it in a list field.
		/// </summary>
		[System.Serializable]
		public class IngredientUnlockPriority : SerializablePair<int, int> { }

		public ReadOnlyCollection<IngredientUnlockPriority> IngredientsUnlockPriority => ingredientsUnlockPriority.AsReadOnly();
		public ReadOnlyCollection<PrestigeLevelInfo> PrestigeLevels => prestigeLevels.AsReadOnly();


		[SerializeField]
		private List<IngredientUnlockPriority> ingredientsUnlockPriority = new List<IngredientUnlockPriority>();
		[SerializeField]
		private List<PrestigeLevelInfo> prestigeLevels;
	}
}
