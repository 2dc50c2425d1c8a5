// Stand-in for the Unity engine: LayerMask with a fixed table of layer names (Unity's built-in ones and the game's).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		/// <summary>
		/// The layer names are fixed in this table, while Unity reads them from the project's layer
		/// settings.
		/// </summary>
		private static readonly string[] layerNames = BuildNames();

		private static string[] BuildNames()
		{
			string[] names = new string[32];
			for (int i = 0; i < names.Length; i++)
			{
				names[i] = "";
			}
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			names[8] = "Ingredient";
			names[9] = "Clickable";
			names[10] = "PredictCollision";
			names[11] = "InMove";
			names[12] = "InContainer";
			names[13] = "IngredientArea";
			names[14] = "IngredientAreaTrigger";
			names[15] = "Paintable";
			names[16] = "WaterSurface";
			names[17] = "Stains";
			names[18] = "ShadowMovable";
			names[19] = "Player";
			names[20] = "EnviroUI";
			return names;
		}

		private int mask;

		public int value
		{
			get { return mask; }
			set { mask = value; }
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask.mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask result = default(LayerMask);
			result.mask = intVal;
			return result;
		}

		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer >= layerNames.Length)
			{
				return "";
			}
			return layerNames[layer];
		}

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
			{
				return -1;
			}
			return Array.IndexOf(layerNames, layerName);
		}

		public static int GetMask(params string[] layerNames)
		{
			if (layerNames == null)
			{
				throw new ArgumentNullException("layerNames");
			}
			int result = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer != -1)
				{
					result |= 1 << layer;
				}
			}
			return result;
		}
	}
}
