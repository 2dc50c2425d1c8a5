// Stand-in for the post-processing stack (UnityEngine.PostProcessing): profiles keep their effect models and settings; no effect is rendered.
using System;

namespace UnityEngine.PostProcessing
{
	[Serializable]
	public abstract class PostProcessingModel
	{
		[SerializeField]
		private bool m_Enabled;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				m_Enabled = value;
				if (value)
				{
					OnValidate();
				}
			}
		}

		public abstract void Reset();

		public virtual void OnValidate()
		{
		}
	}

	[Serializable]
	public class AntialiasingModel : PostProcessingModel
	{
		public enum Method
		{
			Fxaa,
			Taa
		}

		public enum FxaaPreset
		{
			ExtremePerformance,
			Performance,
			Default,
			Quality,
			ExtremeQuality
		}

		[Serializable]
		public struct FxaaSettings
		{
			public FxaaPreset preset;
		}

		[Serializable]
		public struct TaaSettings
		{
			public float jitterSpread;
			public float sharpen;
			public float stationaryBlending;
			public float motionBlending;
		}

		[Serializable]
		public struct Settings
		{
			public Method method;
			public FxaaSettings fxaaSettings;
			public TaaSettings taaSettings;

			public static Settings defaultSettings
			{
				get
				{
					return new Settings
					{
						method = Method.Fxaa,
						fxaaSettings = new FxaaSettings { preset = FxaaPreset.Default },
						taaSettings = new TaaSettings { jitterSpread = 0.75f, sharpen = 0.3f, stationaryBlending = 0.95f, motionBlending = 0.85f }
					};
				}
			}
		}

		[SerializeField]
		private Settings m_Settings = Settings.defaultSettings;

		public Settings settings
		{
			get { return m_Settings; }
			set { m_Settings = value; }
		}

		public override void Reset()
		{
			m_Settings = Settings.defaultSettings;
		}
	}

	[Serializable]
	public class AmbientOcclusionModel : PostProcessingModel
	{
		public enum SampleCount
		{
			Lowest = 3,
			Low = 6,
			Medium = 10,
			High = 16
		}

		[Serializable]
		public struct Settings
		{
			public float intensity;
			public float radius;
			public SampleCount sampleCount;
			public bool downsampling;
			public bool forceForwardCompatibility;
			public bool ambientOnly;
			public bool highPrecision;

			public static Settings defaultSettings
			{
				get
				{
					return new Settings { intensity = 1f, radius = 0.3f, sampleCount = SampleCount.Medium, downsampling = true, ambientOnly = true };
				}
			}
		}

		[SerializeField]
		private Settings m_Settings = Settings.defaultSettings;

		public Settings settings
		{
			get { return m_Settings; }
			set { m_Settings = value; }
		}

		public override void Reset()
		{
			m_Settings = Settings.defaultSettings;
		}
	}

	[Serializable]
	public class ScreenSpaceReflectionModel : PostProcessingModel
	{
		public enum SSRResolution
		{
			High = 0,
			Low = 2
		}

		public enum SSRReflectionBlendType
		{
			PhysicallyBased,
			Additive
		}

		[Serializable]
		public struct ReflectionSettings
		{
			public SSRReflectionBlendType blendType;
			public SSRResolution reflectionQuality;
			public float maxDistance;
			public int iterationCount;
			public int stepSize;
			public float widthModifier;
			public float reflectionBlur;
			public bool reflectBackfaces;
		}

		[Serializable]
		public struct IntensitySettings
		{
			public float reflectionMultiplier;
			public float fadeDistance;
			public float fresnelFade;
			public float fresnelFadePower;
		}

		[Serializable]
		public struct ScreenEdgeMask
		{
			public float intensity;
		}

		[Serializable]
		public struct Settings
		{
			public ReflectionSettings reflection;
			public IntensitySettings intensity;
			public ScreenEdgeMask screenEdgeMask;

			public static Settings defaultSettings
			{
				get
				{
					return new Settings
					{
						reflection = new ReflectionSettings { blendType = SSRReflectionBlendType.PhysicallyBased, reflectionQuality = SSRResolution.Low, maxDistance = 100f, iterationCount = 256, stepSize = 3, widthModifier = 0.5f, reflectionBlur = 1f },
						intensity = new IntensitySettings { reflectionMultiplier = 1f, fadeDistance = 100f, fresnelFade = 1f, fresnelFadePower = 1f },
						screenEdgeMask = new ScreenEdgeMask { intensity = 0.03f }
					};
				}
			}
		}

		[SerializeField]
		private Settings m_Settings = Settings.defaultSettings;

		public Settings settings
		{
			get { return m_Settings; }
			set { m_Settings = value; }
		}

		public override void Reset()
		{
			m_Settings = Settings.defaultSettings;
		}
	}

	[Serializable]
	public class BloomModel : PostProcessingModel
	{
		[Serializable]
		public struct BloomSettings
		{
			public float intensity;
			public float threshold;
			public float softKnee;
			public float radius;
			public bool antiFlicker;

			public float thresholdLinear
			{
				get { return Mathf.GammaToLinearSpace(threshold); }
				set { threshold = Mathf.LinearToGammaSpace(value); }
			}
		}

		[Serializable]
		public struct LensDirtSettings
		{
			public Texture texture;
			public float intensity;
		}

		[Serializable]
		public struct Settings
		{
			public BloomSettings bloom;
			public LensDirtSettings lensDirt;

			public static Settings defaultSettings
			{
				get
				{
					return new Settings
					{
						bloom = new BloomSettings { intensity = 0.5f, threshold = 1.1f, softKnee = 0.5f, radius = 4f, antiFlicker = false },
						lensDirt = new LensDirtSettings { texture = null, intensity = 3f }
					};
				}
			}
		}

		[SerializeField]
		private Settings m_Settings = Settings.defaultSettings;

		public Settings settings
		{
			get { return m_Settings; }
			set { m_Settings = value; }
		}

		public override void Reset()
		{
			m_Settings = Settings.defaultSettings;
		}
	}

	[Serializable]
	public class ColorGradingModel : PostProcessingModel
	{
		public enum Tonemapper
		{
			None,
			ACES,
			Neutral
		}

		[Serializable]
		public struct TonemappingSettings
		{
			public Tonemapper tonemapper;
			public float neutralBlackIn;
			public float neutralWhiteIn;
			public float neutralBlackOut;
			public float neutralWhiteOut;
			public float neutralWhiteLevel;
			public float neutralWhiteClip;
		}

		[Serializable]
		public struct BasicSettings
		{
			public float postExposure;
			public float temperature;
			public float tint;
			public float hueShift;
			public float saturation;
			public float contrast;
		}

		/// <summary>
		/// Only tonemapping and basic settings are kept here, while the stack's color grading
		/// settings also carry channel mixer, color wheels and curves, and nothing bakes a lookup
		/// texture from them.
		/// </summary>
		[Serializable]
		public struct Settings
		{
			public TonemappingSettings tonemapping;
			public BasicSettings basic;

			public static Settings defaultSettings
			{
				get
				{
					return new Settings
					{
						tonemapping = new TonemappingSettings { tonemapper = Tonemapper.Neutral, neutralWhiteIn = 10f, neutralWhiteOut = 10f, neutralWhiteLevel = 5.3f, neutralWhiteClip = 10f },
						basic = new BasicSettings { postExposure = 0f, temperature = 0f, tint = 0f, hueShift = 0f, saturation = 1f, contrast = 1f }
					};
				}
			}
		}

		[SerializeField]
		private Settings m_Settings = Settings.defaultSettings;

		public Settings settings
		{
			get { return m_Settings; }
			set { m_Settings = value; }
		}

		public override void Reset()
		{
			m_Settings = Settings.defaultSettings;
		}
	}

	[Serializable]
	public class DepthOfFieldModel : PostProcessingModel
	{
		public enum KernelSize
		{
			Small,
			Medium,
			Large,
			VeryLarge
		}

		[Serializable]
		public struct Settings
		{
			public float focusDistance;
			public float aperture;
			public float focalLength;
			public bool useCameraFov;
			public KernelSize kernelSize;

			public static Settings defaultSettings
			{
				get
				{
					return new Settings { focusDistance = 10f, aperture = 5.6f, focalLength = 50f, useCameraFov = false, kernelSize = KernelSize.Medium };
				}
			}
		}

		[SerializeField]
		private Settings m_Settings = Settings.defaultSettings;

		public Settings settings
		{
			get { return m_Settings; }
			set { m_Settings = value; }
		}

		public override void Reset()
		{
			m_Settings = Settings.defaultSettings;
		}
	}

	/// <summary>
	/// Only six effect models live on this profile, while the post-processing stack's profile also
	/// holds others, such as fog, motion blur, eye adaptation, chromatic aberration, grain,
	/// vignette and user LUT.
	/// </summary>
	public class PostProcessingProfile : ScriptableObject
	{
		public DepthOfFieldModel depthOfField = new DepthOfFieldModel();
		public AntialiasingModel antialiasing = new AntialiasingModel();
		public AmbientOcclusionModel ambientOcclusion = new AmbientOcclusionModel();
		public ScreenSpaceReflectionModel screenSpaceReflection = new ScreenSpaceReflectionModel();
		public BloomModel bloom = new BloomModel();
		public ColorGradingModel colorGrading = new ColorGradingModel();
	}

	/// Holds the camera's profile; the effects are not rendered.
	public class PostProcessingBehaviour : MonoBehaviour
	{
		public PostProcessingProfile profile;
	}
}
