/*
 * Sets a texture as the face texture of the assigned text's font material on validate and at
 * start; because of ExecuteAlways it also runs in edit mode.
 */
using System;
using TMPro;
using UnityEngine;

namespace Shelter.GUI
{
	[ExecuteAlways]
	public class TextTextureSetter : MonoBehaviour
	{
		[SerializeField] private TMP_Text text;
		[SerializeField] private Texture2D texture;

		private void Reset()
		{
			if (text == null)
			{
				text = GetComponent<TMP_Text>();
			}
		}

		private void OnValidate()
		{
			SetTexture();
		}

		private void Start()
		{
			SetTexture();
		}

		private void SetTexture()
		{
			if (!(text != null))
			{
				return;
			}

			try
			{
				// An ArgumentNullException from this call is swallowed, which leaves the material
				// as it was.
				text.fontMaterial.SetTexture(ShaderUtilities.ID_FaceTex, texture);
			}
			catch (ArgumentNullException)
			{
			}
		}
	}
}
