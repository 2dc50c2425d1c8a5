using UnityEngine;

namespace TextMeshProExtensions.Link
{
	using System.Collections.Generic;
	using TMPro;

	[CreateAssetMenu(fileName = "TMP_LinkHandler Module", menuName = "TextMeshPro Extensions/Link Handler/Modules/Color", order = 99)]
	public class TMP_LHM_Color : TMP_LinkHandlerModule
	{
		[SerializeField]
		protected Color32 color;
		private List<Color32[]> textVertColorsCopy;

		public override void OnPointerEnterLink(TMP_LinkInfo linkInfo)
		{
			// One 4-color buffer per link character, indexed by position within the link so exit
			// can restore them.
			textVertColorsCopy = new List<Color32[]>();

			for (int i = 0; i < linkInfo.linkTextLength; i++)
			{
				int characterIndex = linkInfo.linkTextfirstCharacterIndex + i;
				// Get the index of the mesh used by this character.
				TMP_CharacterInfo thisCharInfo = linkInfo.textComponent.textInfo.characterInfo[characterIndex];

				// Get the index of the material / sub text object used by this character.
				int meshIndex = thisCharInfo.materialReferenceIndex;
				int vertexIndex = thisCharInfo.vertexIndex;

				// Get the vertex colors of the mesh used by this character.
				Color32[] vertexColors = linkInfo.textComponent.textInfo.meshInfo[meshIndex].colors32;

				// Each character quad has four vertices, so four colors are copied from its first
				// vertex index.
				Color32[] copyBuffer = new Color32[4];
				// Clones color buffer to revert back.
				System.Array.Copy(vertexColors, vertexIndex, copyBuffer, 0, 4);

				textVertColorsCopy.Add(copyBuffer);

				// Writes the hover color into the character's vertices.
				if (thisCharInfo.isVisible)
				{
					for (int j = 0; j < 4; j++)
					{
						vertexColors[vertexIndex + j] = color;
					}
				}
			}
		}


		public override void OnPointerOverLink(TMP_LinkInfo linkInfo)
		{
		}


		public override void OnPointerExitLink(TMP_LinkInfo linkInfo)
		{
			// Returns the class to its original colors.
			for (int i = 0; i < linkInfo.linkTextLength; i++)
			{
				int characterIndex = linkInfo.linkTextfirstCharacterIndex + i;

				// Get the index of the mesh used by this character.
				TMP_CharacterInfo thisCharInfo = linkInfo.textComponent.textInfo.characterInfo[characterIndex];

				// Get the index of the material / sub text object used by this character.
				int meshIndex = thisCharInfo.materialReferenceIndex;
				int vertexIndex = thisCharInfo.vertexIndex;

				// Get the vertex colors of the mesh used by this character.
				Color32[] vertexColors = linkInfo.textComponent.textInfo.meshInfo[meshIndex].colors32;

				// Make sure we can write colors, probably might not even enter this because of not visible property.
				if (thisCharInfo.isVisible)
				{
					// Write the stored color buffer back into the class color buffer
					for (int j = 0; j < 4; j++)
					{
						// Expects the buffers saved on enter for the same link; exit without a
						// prior enter fails.
						vertexColors[vertexIndex + j] = textVertColorsCopy[i][j];
					}
				}
			}
		}

		/// <summary>
		/// Builds a runtime instance with the color set, for use without an asset.
		/// </summary>
		public static TMP_LHM_Color CreateInstance(Color32 color)
		{
			var hoverColor = ScriptableObject.CreateInstance<TMP_LHM_Color>();

			hoverColor.color = color;

			return hoverColor;
		}
	}
}
