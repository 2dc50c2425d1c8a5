/*
 * Creates an asset holding the list of rival bakery data entries. The list is returned directly,
 * so callers can change it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
	[CreateAssetMenu(fileName = "RivalBakeryConfigurationNode", menuName = "Configuration/Baking/Rival Bakeries", order = 114)]
	public class RivalBakeryConfigurationNode : ScriptableObjectConfigurationNode
	{
		public List<RivalBakeryData> RivalBakeries => rivalBakeries;

		[SerializeField] private List<RivalBakeryData> rivalBakeries = new List<RivalBakeryData>();
	}
}
