/*
 * Collects save templates from every save-load configuration node and looks one up by game state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
	public class SaveLoadConfiguration : MonoBehaviour
	{
		[SerializeField]
		private List<SaveTemplate> saveTemplates = new List<SaveTemplate>();

		/// <summary>
		/// Appends to the serialized list rather than replacing it, so templates set in the
		/// inspector stay and calling this twice adds the node templates twice.
		/// </summary>
		public void Initialize(ConfigurationNodesCollection configurationNodesCollection)
		{
			List<SaveLoadConfigurationNode> configurationNodes = configurationNodesCollection.GetNodes<SaveLoadConfigurationNode>();
			foreach (SaveLoadConfigurationNode node in configurationNodes)
			{
				saveTemplates.AddRange(node.SaveTemplates);
			}
		}

		/// <summary>
		/// Returns the first template whose Type matches, or null when none does.
		/// </summary>
		public SaveTemplate GetSaveTemplate(GameState gameState)
		{
			return saveTemplates.Find(x => x.Type == gameState);
		}
	}
}
