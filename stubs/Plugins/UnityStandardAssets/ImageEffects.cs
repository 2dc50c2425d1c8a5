// Stand-in for Unity's Standard Assets image effects (CinematicEffects, ImageEffects): they keep their settings and draw nothing.
using UnityEngine;

namespace UnityStandardAssets.CinematicEffects
{
	public class DepthOfField : MonoBehaviour
	{
		public enum QualityPreset
		{
			Simple,
			Low,
			Medium,
			High,
			VeryHigh,
			Ultra,
			Custom
		}

		public QualityPreset quality = QualityPreset.High;
		public Transform focusTransform;
		public float focusPlane = 2f;
		public float focusRange = 2f;
		public float fStops = 5f;
		public float nearRadius = 8f;
		public float radius = 8f;
		public float farRadius = 8f;

		/// <summary>Sets the blur radius of the near, middle and far ranges at once; reads the middle one.</summary>
		public float Radious
		{
			get => radius;
			set
			{
				nearRadius = value;
				radius = value;
				farRadius = value;
			}
		}
	}
}

namespace UnityStandardAssets.ImageEffects
{
	/// <summary>Base of the shader-driven effects: holds the shader and makes a material for it on demand.</summary>
	public class ImageEffectBase : MonoBehaviour
	{
		public Shader shader;
		private Material effectMaterial;

		protected Material material
		{
			get
			{
				if (effectMaterial == null)
				{
					effectMaterial = new Material(shader);
				}
				return effectMaterial;
			}
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnDisable()
		{
			if (effectMaterial != null)
			{
				DestroyImmediate(effectMaterial);
				effectMaterial = null;
			}
		}
	}
}
