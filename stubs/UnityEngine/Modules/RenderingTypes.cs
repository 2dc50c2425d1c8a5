// Stand-in for the Unity engine: UnityEngine.Rendering types; CommandBuffer records its commands and runs the ones that move pixels (copies, clears, global values) when executed or when its camera renders.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off,
		On,
		TwoSided,
		ShadowsOnly
	}

	public enum ReflectionProbeUsage
	{
		Off,
		BlendProbes,
		BlendProbesAndSkybox,
		Simple
	}

	public enum LightProbeUsage
	{
		Off = 0,
		BlendProbes = 1,
		UseProxyVolume = 2,
		CustomProvided = 4
	}

	public enum ReflectionProbeMode
	{
		Baked,
		Realtime,
		Custom
	}

	public enum ReflectionProbeRefreshMode
	{
		OnAwake,
		EveryFrame,
		ViaScripting
	}

	public enum ReflectionProbeTimeSlicingMode
	{
		AllFacesAtOnce,
		IndividualFaces,
		NoTimeSlicing
	}

	public enum ReflectionProbeClearFlags
	{
		Skybox = 1,
		SolidColor = 2
	}

	public enum TextureDimension
	{
		Unknown = -1,
		None = 0,
		Any = 1,
		Tex2D = 2,
		Tex3D = 3,
		Cube = 4,
		Tex2DArray = 5,
		CubeArray = 6
	}

	public enum IndexFormat
	{
		UInt16,
		UInt32
	}

	public enum GraphicsTier
	{
		Tier1,
		Tier2,
		Tier3
	}

	public enum CameraEvent
	{
		BeforeDepthTexture,
		AfterDepthTexture,
		BeforeDepthNormalsTexture,
		AfterDepthNormalsTexture,
		BeforeGBuffer,
		AfterGBuffer,
		BeforeLighting,
		AfterLighting,
		BeforeFinalPass,
		AfterFinalPass,
		BeforeForwardOpaque,
		AfterForwardOpaque,
		BeforeImageEffectsOpaque,
		AfterImageEffectsOpaque,
		BeforeSkybox,
		AfterSkybox,
		BeforeForwardAlpha,
		AfterForwardAlpha,
		BeforeImageEffects,
		AfterImageEffects,
		AfterEverything,
		BeforeReflections,
		AfterReflections,
		BeforeHaloAndLensFlares,
		AfterHaloAndLensFlares
	}

	public enum BuiltinRenderTextureType
	{
		PropertyName = -4,
		BufferPtr = -3,
		RenderTexture = -2,
		BindableTexture = -1,
		None = 0,
		CurrentActive = 1,
		CameraTarget = 2,
		Depth = 3,
		DepthNormals = 4,
		ResolvedDepth = 5,
		GBuffer0 = 10,
		GBuffer1 = 11,
		GBuffer2 = 12,
		GBuffer3 = 13,
		Reflections = 14,
		MotionVectors = 15
	}

	public struct RenderTargetIdentifier
	{
		internal readonly BuiltinRenderTextureType type;
		internal readonly int nameID;
		internal readonly Texture texture;

		public RenderTargetIdentifier(BuiltinRenderTextureType type)
		{
			this.type = type;
			nameID = -1;
			texture = null;
		}

		public RenderTargetIdentifier(string name) : this(Shader.PropertyToID(name))
		{
		}

		public RenderTargetIdentifier(int nameID)
		{
			type = BuiltinRenderTextureType.PropertyName;
			this.nameID = nameID;
			texture = null;
		}

		public RenderTargetIdentifier(Texture tex)
		{
			type = tex == null ? BuiltinRenderTextureType.None : BuiltinRenderTextureType.RenderTexture;
			nameID = -1;
			texture = tex;
		}

		public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type)
		{
			return new RenderTargetIdentifier(type);
		}

		public static implicit operator RenderTargetIdentifier(string name)
		{
			return new RenderTargetIdentifier(name);
		}

		public static implicit operator RenderTargetIdentifier(int nameID)
		{
			return new RenderTargetIdentifier(nameID);
		}

		public static implicit operator RenderTargetIdentifier(Texture tex)
		{
			return new RenderTargetIdentifier(tex);
		}

		public static implicit operator RenderTargetIdentifier(RenderTexture rt)
		{
			return new RenderTargetIdentifier(rt);
		}

		public override string ToString()
		{
			return "Type " + type + " NameID " + nameID;
		}
	}

	public class CommandBuffer : IDisposable
	{
		private readonly List<Action<Dictionary<int, RenderTexture>>> commands = new List<Action<Dictionary<int, RenderTexture>>>();

		public string name { get; set; } = string.Empty;

		public int sizeInBytes
		{
			// Counts a flat 16 bytes per recorded command in this stub, whereas Unity reports the
			// real size of the encoded buffer.
			get { return commands.Count * 16; }
		}

		public void Clear()
		{
			commands.Clear();
		}

		public void Release()
		{
			commands.Clear();
		}

		public void Dispose()
		{
			Release();
		}

		/// Runs the recorded commands; temporary render textures live for one run.
		internal void Execute()
		{
			Dictionary<int, RenderTexture> temporaries = new Dictionary<int, RenderTexture>();
			foreach (Action<Dictionary<int, RenderTexture>> command in commands)
			{
				command(temporaries);
			}
			foreach (RenderTexture rt in temporaries.Values)
			{
				RenderTexture.ReleaseTemporary(rt);
			}
		}

		private static Texture Resolve(RenderTargetIdentifier id, Dictionary<int, RenderTexture> temporaries)
		{
			switch (id.type)
			{
				case BuiltinRenderTextureType.RenderTexture:
				case BuiltinRenderTextureType.BindableTexture:
					return id.texture;
				case BuiltinRenderTextureType.PropertyName:
				{
					RenderTexture rt;
					if (temporaries.TryGetValue(id.nameID, out rt))
					{
						return rt;
					}
					return Shader.GetGlobalTexture(Shader.IDToName(id.nameID) ?? string.Empty);
				}
				case BuiltinRenderTextureType.CurrentActive:
					return RenderTexture.active;
				case BuiltinRenderTextureType.CameraTarget:
					return Camera.current != null ? Camera.current.targetTexture : null;
				default:
					return null;
			}
		}

		public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer = 0, FilterMode filter = FilterMode.Point, RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default, int antiAliasing = 1, bool enableRandomWrite = false)
		{
			commands.Add(t =>
			{
				RenderTexture rt = RenderTexture.GetTemporary(width, height, depthBuffer, format, readWrite, antiAliasing);
				rt.filterMode = filter;
				t[nameID] = rt;
			});
		}

		public void GetTemporaryRT(int nameID, RenderTextureDescriptor desc, FilterMode filter = FilterMode.Point)
		{
			commands.Add(t =>
			{
				RenderTexture rt = RenderTexture.GetTemporary(desc);
				rt.filterMode = filter;
				t[nameID] = rt;
			});
		}

		public void ReleaseTemporaryRT(int nameID)
		{
			commands.Add(t =>
			{
				RenderTexture rt;
				if (t.TryGetValue(nameID, out rt))
				{
					t.Remove(nameID);
					RenderTexture.ReleaseTemporary(rt);
				}
			});
		}

		public void SetRenderTarget(RenderTargetIdentifier rt)
		{
			commands.Add(t => RenderTexture.active = Resolve(rt, t) as RenderTexture);
		}

		/// <summary>
		/// The depth target is ignored in this stub and only the colour target is set active,
		/// whereas Unity binds both targets.
		/// </summary>
		public void SetRenderTarget(RenderTargetIdentifier color, RenderTargetIdentifier depth)
		{
			SetRenderTarget(color);
		}

		/// <summary>
		/// The mip level is ignored in this stub, so the whole texture is the target, unlike Unity,
		/// which renders into the chosen mip.
		/// </summary>
		public void SetRenderTarget(RenderTargetIdentifier rt, int mipLevel)
		{
			SetRenderTarget(rt);
		}

		public void ClearRenderTarget(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1f)
		{
			commands.Add(t => GL.Clear(clearDepth, clearColor, backgroundColor, depth));
		}

		/// Copies source into dest when there is no material (a shader's work cannot be done here); dest becomes the active target.
		public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat = null, int pass = -1)
		{
			commands.Add(t =>
			{
				RenderTexture target = Resolve(dest, t) as RenderTexture;
				if (mat == null)
				{
					Graphics.Copy(Resolve(source, t), target);
				}
				RenderTexture.active = target;
			});
		}

		public void Blit(Texture source, RenderTargetIdentifier dest, Material mat = null, int pass = -1)
		{
			Blit(new RenderTargetIdentifier(source), dest, mat, pass);
		}

		/// <summary>
		/// Scale and offset are ignored in this stub, so this is a plain copy, whereas Unity
		/// applies them to the source coordinates.
		/// </summary>
		public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Vector2 scale, Vector2 offset)
		{
			Blit(source, dest, null, -1);
		}

		/// <summary>
		/// Records a command that does nothing in this stub, whereas Unity draws the renderer with
		/// the material when the buffer runs.
		/// </summary>
		public void DrawRenderer(Renderer renderer, Material material, int submeshIndex = 0, int shaderPass = -1)
		{
			commands.Add(t =>
			{
			});
		}

		/// <summary>
		/// Records a command that does nothing in this stub, whereas Unity draws the mesh with the
		/// matrix and material when the buffer runs.
		/// </summary>
		public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex = 0, int shaderPass = -1, MaterialPropertyBlock properties = null)
		{
			commands.Add(t =>
			{
			});
		}

		public void SetGlobalFloat(string name, float value)
		{
			commands.Add(t => Shader.SetGlobalFloat(name, value));
		}

		public void SetGlobalFloat(int nameID, float value)
		{
			commands.Add(t => Shader.SetGlobalFloat(nameID, value));
		}

		public void SetGlobalVector(string name, Vector4 value)
		{
			commands.Add(t => Shader.SetGlobalVector(name, value));
		}

		public void SetGlobalVector(int nameID, Vector4 value)
		{
			commands.Add(t => Shader.SetGlobalVector(nameID, value));
		}

		public void SetGlobalColor(string name, Color value)
		{
			commands.Add(t => Shader.SetGlobalColor(name, value));
		}

		public void SetGlobalMatrix(string name, Matrix4x4 value)
		{
			commands.Add(t => Shader.SetGlobalMatrix(name, value));
		}

		public void SetGlobalTexture(string name, RenderTargetIdentifier value)
		{
			commands.Add(t => Shader.SetGlobalTexture(name, Resolve(value, t)));
		}

		public void SetGlobalTexture(int nameID, RenderTargetIdentifier value)
		{
			commands.Add(t => Shader.SetGlobalTexture(nameID, Resolve(value, t)));
		}

		public void EnableShaderKeyword(string keyword)
		{
			commands.Add(t => Shader.EnableKeyword(keyword));
		}

		public void DisableShaderKeyword(string keyword)
		{
			commands.Add(t => Shader.DisableKeyword(keyword));
		}
	}

}
