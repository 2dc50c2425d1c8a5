/*
 * Requests mip levels for a serialized list of streamed textures and reports whether they are
 * loaded; the service raises them before a teleport and lowers them after it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Shelter.EnvironmentScene
{
	public sealed class EnvironmentSceneMipMapsController : MonoBehaviour
	{
		public List<Texture2D> Textures => textures;
		

		[SerializeField]
		private List<Texture2D> textures = new List<Texture2D>();

		private void Awake()
		{
			// This is a global Texture flag, so it applies to every streamed texture, not only
			// this list.
			Texture.streamingTextureDiscardUnusedMips = true;
		}

		public void RequestMipMapLevel(int level, List<Texture2D> texturesToIgnore)
		{
			foreach (var texture in Textures)
			{
				if (texturesToIgnore is null || !texturesToIgnore.Contains(texture))
				{
					texture.requestedMipmapLevel = level;
				}
			}
		}

		public void ClearRequestedMipMapLevel()
		{
			foreach (var texture in Textures)
			{
				texture.ClearRequestedMipmapLevel();
			}
		}

		public bool AreRequestedTexturesMipMapsLoaded()
		{
			return Textures.All(texture => texture.IsRequestedMipmapLevelLoaded());
		}
	}
}
