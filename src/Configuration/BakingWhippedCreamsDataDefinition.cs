/*
 * Serializable, non-asset bundle of whipped cream settings: the cream definitions, a combined
 * cream component template and a fade time. It is embedded as a field of whichever object holds it
 * and is editable through that object's Inspector.
 */
using Baking.Cream;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
	[Serializable]
	public class BakingWhippedCreamsDataDefinition
	{
		public List<CreamDataDefinition> CreamDataDefinitionsCollection => creamDataDefinitionsCollection;
		public CombinedCreamComponent CombinedCreamObjectTemplate => combinedCreamObjectTemplate;
		public float DecorationPhasesFadingTime => decorationPhasesFadingTime;

		[SerializeField]
		private List<CreamDataDefinition> creamDataDefinitionsCollection;

		[SerializeField]
		private CombinedCreamComponent combinedCreamObjectTemplate;

		[SerializeField]
		private float decorationPhasesFadingTime;
	}
}
