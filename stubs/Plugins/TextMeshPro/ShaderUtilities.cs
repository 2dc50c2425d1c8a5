// Stand-in for TextMeshPro (TMPro): ShaderUtilities hands out the shader property ids of the text material.
using UnityEngine;

namespace TMPro
{
	public static class ShaderUtilities
	{
		public static int ID_FaceTex = Shader.PropertyToID("_FaceTex");
	}
}
