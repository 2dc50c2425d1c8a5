/*
 * Wraps a list of IConfigurationNode objects and looks nodes up by type, either through a generic
 * cast or a runtime Type check. Each lookup scans in the order the list was given and returns
 * either the first match or every match.
 */
using System;
using System.Collections.Generic;

namespace Configuration
{
	public class ConfigurationNodesCollection
	{
		private List<IConfigurationNode> ConfigurationNodes { get; set; }

		public ConfigurationNodesCollection(List<IConfigurationNode> configurationNodes)
		{
			// The list is copied, so later changes to the caller's list do not affect lookups.
			ConfigurationNodes = new List<IConfigurationNode>(configurationNodes);
		}

		public T GetNode<T>() where T : class, IConfigurationNode
		{
			for (int i = 0; i < ConfigurationNodes.Count; i++)
			{
                // The as cast matches the type itself, its subclasses and any node implementing it
                // as an interface; GetFirstNode below runs the same scan.
                T configNode = ConfigurationNodes[i] as T;

				if (configNode != null)
				{
					return configNode;
				}
			}

			return default(T);
		}

		public IConfigurationNode GetNode(Type nodeType)
		{
			for (int i = 0; i < ConfigurationNodes.Count; i++)
			{
				// A null nodeType matches nothing, so this returns null and GetNodes(Type) returns
				// an empty list.
				if (nodeType != null && nodeType.IsAssignableFrom(ConfigurationNodes[i].GetType()))
				{
					return ConfigurationNodes[i];
				}
			}

			return null;
		}

		public List<T> GetNodes<T>() where T : class, IConfigurationNode
		{
			var configurationNodes = new List<T>();

			for (int i = 0; i < ConfigurationNodes.Count; i++)
			{
				T configNode = ConfigurationNodes[i] as T;

				if (configNode != null)
				{
					configurationNodes.Add(configNode);
				}
			}

			return configurationNodes;
		}

		public List<IConfigurationNode> GetNodes(Type nodeType)
		{
			var configurationNodes = new List<IConfigurationNode>();

			for (int i = 0; i < ConfigurationNodes.Count; i++)
			{
				if (nodeType != null && nodeType.IsAssignableFrom(ConfigurationNodes[i].GetType()))
				{
					configurationNodes.Add(ConfigurationNodes[i]);
				}
			}

			return configurationNodes;
		}

		public T GetFirstNode<T>() where T : class, IConfigurationNode
		{
			for (int i = 0; i < ConfigurationNodes.Count; i++)
			{
                T configNode = ConfigurationNodes[i] as T;

                if (configNode != null)
				{
					return configNode;
				}
			}

			return default(T);
		}
	}
}
