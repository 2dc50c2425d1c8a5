// Stand-in for the Unity engine: Graphics, GL, Gizmos, lights, projectors, probes and render settings keep state; copies between textures (Blit without material, CopyTexture, clears) move real pixels, nothing else is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public static class Graphics
	{
		public static RenderBuffer activeColorBuffer
		{
			get { return new RenderBuffer(RenderTexture.active); }
		}

		public static RenderBuffer activeDepthBuffer
		{
			get { return new RenderBuffer(RenderTexture.active); }
		}

		public static GraphicsTier activeTier { get; set; } = GraphicsTier.Tier3;

		/// Copies source into dest (scaled); with a material the shader's work cannot be done here, so dest keeps its pixels.
		public static void Blit(Texture source, RenderTexture dest)
		{
			Copy(source, dest);
		}

		public static void Blit(Texture source, RenderTexture dest, Vector2 scale, Vector2 offset)
		{
			// Scale and offset are ignored in this stub; Unity applies them to the source
			// coordinates, but here the whole source is always stretched over the whole dest.
			Copy(source, dest);
		}

		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
		{
			if (mat == null)
			{
				Copy(source, dest);
			}
		}

		public static void Blit(Texture source, Material mat, int pass = -1)
		{
			if (mat == null)
			{
				Copy(source, RenderTexture.active);
			}
		}

		internal static void Copy(Texture source, RenderTexture dest)
		{
			if (source == null || dest == null)
			{
				return;
			}
			Texture.CopyPixels(source, 0, 0, source.width, source.height, dest, 0, 0, dest.width, dest.height);
		}

		public static void CopyTexture(Texture src, Texture dst)
		{
			if (src == null || dst == null)
			{
				throw new ArgumentNullException(src == null ? "src" : "dst");
			}
			if (src.width != dst.width || src.height != dst.height)
			{
				Debug.LogError("Graphics.CopyTexture called with mismatching texture sizes");
				return;
			}
			Texture.CopyPixels(src, 0, 0, src.width, src.height, dst, 0, 0, dst.width, dst.height);
		}

		/// Copies one slice (element) of src into one slice of dst; sizes must match.
		public static void CopyTexture(Texture src, int srcElement, Texture dst, int dstElement)
		{
			if (src == null || dst == null)
			{
				throw new ArgumentNullException(src == null ? "src" : "dst");
			}
			if (src.width != dst.width || src.height != dst.height)
			{
				Debug.LogError("Graphics.CopyTexture called with mismatching texture sizes");
				return;
			}
			Color[] from = src is Texture2DArray ? ((Texture2DArray)src).Slice(srcElement) : src.PixelBuffer();
			Color[] to = dst is Texture2DArray ? ((Texture2DArray)dst).Slice(dstElement) : dst.PixelBuffer();
			if (from == null || to == null)
			{
				return;
			}
			for (int i = 0; i < to.Length && i < from.Length; i++)
			{
				to[i] = dst.Store(from[i]);
			}
			dst.IncrementUpdateCount();
		}

		public static void CopyTexture(Texture src, int srcElement, int srcMip, Texture dst, int dstElement, int dstMip)
		{
			// Mip levels are ignored, so level 0 is always what gets copied.
			CopyTexture(src, srcElement, dst, dstElement);
		}

		public static void CopyTexture(Texture src, int srcElement, int srcMip, int srcX, int srcY, int srcWidth, int srcHeight, Texture dst, int dstElement, int dstMip, int dstX, int dstY)
		{
			// Element and mip arguments are ignored, and there is no null or size check as in the
			// other overloads; only the pixel region is copied.
			Texture.CopyPixels(src, srcX, srcY, srcWidth, srcHeight, dst, dstX, dstY, srcWidth, srcHeight);
		}

		public static void SetRenderTarget(RenderTexture rt)
		{
			RenderTexture.active = rt;
		}

		public static void SetRenderTarget(RenderTexture rt, int mipLevel)
		{
			// The mip level is ignored; the whole texture becomes the target.
			RenderTexture.active = rt;
		}

		public static void SetRenderTarget(RenderBuffer colorBuffer, RenderBuffer depthBuffer)
		{
			// The depth buffer is ignored; only the colour buffer's texture becomes active.
			RenderTexture.active = colorBuffer.Owner;
		}

		public static void SetRenderTarget(RenderBuffer[] colorBuffers, RenderBuffer depthBuffer)
		{
			RenderTexture.active = colorBuffers != null && colorBuffers.Length > 0 ? colorBuffers[0].Owner : depthBuffer.Owner;
		}

		/// <summary>
		/// Binds nothing in this stub; Unity binds the texture or buffer as a random-write target
		/// for shaders.
		/// </summary>
		public static void SetRandomWriteTarget(int index, RenderTexture uav)
		{
		}

		public static void SetRandomWriteTarget(int index, ComputeBuffer uav, bool preserveCounterValue = false)
		{
		}

		public static void ClearRandomWriteTargets()
		{
		}

		public static void ExecuteCommandBuffer(CommandBuffer buffer)
		{
			buffer.Execute();
		}

		public static void DrawTexture(Rect screenRect, Texture texture)
		{
		}

		public static void DrawTexture(Rect screenRect, Texture texture, Material mat, int pass = -1)
		{
		}

		public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Material mat = null, int pass = -1)
		{
		}

		public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation)
		{
		}

		public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation, int materialIndex)
		{
		}

		public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix)
		{
		}

		public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix, int materialIndex)
		{
		}

		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer, Camera camera = null, int submeshIndex = 0, MaterialPropertyBlock properties = null, bool castShadows = true, bool receiveShadows = true, bool useLightProbes = true)
		{
		}

		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera = null, int submeshIndex = 0, MaterialPropertyBlock properties = null, bool castShadows = true, bool receiveShadows = true, bool useLightProbes = true)
		{
		}

		public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices, int count = -1, MaterialPropertyBlock properties = null, ShadowCastingMode castShadows = ShadowCastingMode.On, bool receiveShadows = true, int layer = 0, Camera camera = null, LightProbeUsage lightProbeUsage = LightProbeUsage.BlendProbes)
		{
		}

		public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, List<Matrix4x4> matrices, MaterialPropertyBlock properties = null, ShadowCastingMode castShadows = ShadowCastingMode.On, bool receiveShadows = true, int layer = 0, Camera camera = null, LightProbeUsage lightProbeUsage = LightProbeUsage.BlendProbes)
		{
		}

		public static void DrawProceduralNow(MeshTopology topology, int vertexCount, int instanceCount = 1)
		{
		}
	}

	public struct RenderBuffer
	{
		private readonly RenderTexture owner;

		internal RenderBuffer(RenderTexture owner)
		{
			this.owner = owner;
		}

		internal RenderTexture Owner
		{
			get { return owner; }
		}

		public IntPtr GetNativeRenderBufferPtr()
		{
			return owner != null ? owner.GetNativeTexturePtr() : IntPtr.Zero;
		}
	}

	/// Immediate-mode drawing draws nothing; its matrix stack and Clear (of the active render texture) work.
	public static class GL
	{
		private static readonly Stack<Matrix4x4> modelViews = new Stack<Matrix4x4>();
		private static readonly Stack<Matrix4x4> projections = new Stack<Matrix4x4>();

		public const int TRIANGLES = 4;
		public const int TRIANGLE_STRIP = 5;
		public const int QUADS = 7;
		public const int LINES = 1;
		public const int LINE_STRIP = 2;

		public static Matrix4x4 modelview { get; set; } = Matrix4x4.identity;
		public static Matrix4x4 projection { get; private set; } = Matrix4x4.identity;
		public static bool wireframe { get; set; }
		public static bool sRGBWrite { get; set; }
		public static bool invertCulling { get; set; }

		public static void PushMatrix()
		{
			modelViews.Push(modelview);
			projections.Push(projection);
		}

		public static void PopMatrix()
		{
			if (modelViews.Count > 0)
			{
				modelview = modelViews.Pop();
				projection = projections.Pop();
			}
		}

		public static void LoadIdentity()
		{
			modelview = Matrix4x4.identity;
		}

		public static void LoadOrtho()
		{
			projection = Matrix4x4.Ortho(0f, 1f, 0f, 1f, -1f, 100f);
			modelview = Matrix4x4.identity;
		}

		public static void LoadPixelMatrix()
		{
			RenderTexture target = RenderTexture.active;
			float w = target != null ? target.width : Screen.width;
			float h = target != null ? target.height : Screen.height;
			LoadPixelMatrix(0f, w, 0f, h);
		}

		public static void LoadPixelMatrix(float left, float right, float bottom, float top)
		{
			projection = Matrix4x4.Ortho(left, right, bottom, top, -1f, 100f);
			modelview = Matrix4x4.identity;
		}

		public static void LoadProjectionMatrix(Matrix4x4 mat)
		{
			projection = mat;
		}

		public static void MultMatrix(Matrix4x4 m)
		{
			modelview = modelview * m;
		}

		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1f)
		{
			// Depth is never cleared, and with no active render texture nothing happens, whereas
			// Unity clears the screen in that case.
			if (clearColor && RenderTexture.active != null)
			{
				RenderTexture.active.Fill(backgroundColor);
			}
		}

		public static void ClearWithSkybox(bool clearDepth, Camera camera)
		{
		}

		public static void Begin(int mode)
		{
		}

		public static void End()
		{
		}

		public static void Vertex(Vector3 v)
		{
		}

		public static void Vertex3(float x, float y, float z)
		{
		}

		public static void TexCoord(Vector3 v)
		{
		}

		public static void TexCoord2(float x, float y)
		{
		}

		public static void Color(Color c)
		{
		}

		public static void Flush()
		{
		}

		public static void IssuePluginEvent(IntPtr callback, int eventID)
		{
		}
	}

	/// Editor drawing: keeps colour and matrix, draws nothing.
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static Texture exposure { get; set; }
		public static float probeSize { get; set; } = 0.5f;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawRay(Vector3 from, Vector3 direction)
		{
		}

		public static void DrawRay(Ray r)
		{
		}

		public static void DrawSphere(Vector3 center, float radius)
		{
		}

		public static void DrawWireSphere(Vector3 center, float radius)
		{
		}

		public static void DrawCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawMesh(Mesh mesh, Vector3 position = default(Vector3), Quaternion rotation = default(Quaternion), Vector3 scale = default(Vector3))
		{
		}

		public static void DrawMesh(Mesh mesh, int submeshIndex, Vector3 position = default(Vector3), Quaternion rotation = default(Quaternion), Vector3 scale = default(Vector3))
		{
		}

		public static void DrawWireMesh(Mesh mesh, Vector3 position = default(Vector3), Quaternion rotation = default(Quaternion), Vector3 scale = default(Vector3))
		{
		}

		public static void DrawIcon(Vector3 center, string name)
		{
		}

		public static void DrawIcon(Vector3 center, string name, bool allowScaling)
		{
		}

		public static void DrawGUITexture(Rect screenRect, Texture texture)
		{
		}

		public static void DrawFrustum(Vector3 center, float fov, float maxRange, float minRange, float aspect)
		{
		}
	}

	public enum LightType
	{
		Spot = 0,
		Directional = 1,
		Point = 2,
		Area = 3,
		Rectangle = 3,
		Disc = 4
	}

	public enum LightShadows
	{
		None,
		Hard,
		Soft
	}

	public enum LightRenderMode
	{
		Auto,
		ForcePixel,
		ForceVertex
	}

	[Flags]
	public enum LightmapBakeType
	{
		Realtime = 4,
		Baked = 2,
		Mixed = 1
	}

	public sealed class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float bounceIntensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
		public float spotAngle { get; set; } = 30f;
		public float innerSpotAngle { get; set; } = 21.8f;
		public float colorTemperature { get; set; } = 6570f;
		public bool useColorTemperature { get; set; }
		public LightShadows shadows { get; set; }
		public float shadowStrength { get; set; } = 1f;
		public float shadowBias { get; set; } = 0.05f;
		public float shadowNormalBias { get; set; } = 0.4f;
		public float shadowNearPlane { get; set; } = 0.2f;
		public int cullingMask { get; set; } = -1;
		public LightRenderMode renderMode { get; set; }
		public LightmapBakeType lightmapBakeType { get; set; } = LightmapBakeType.Realtime;
		public Texture cookie { get; set; }
		public float cookieSize { get; set; } = 10f;
		public Flare flare { get; set; }
		public Vector2 areaSize { get; set; } = Vector2.one;
		public int renderingLayerMask { get; set; } = -1;

		public static Light[] GetLights(LightType type, int layer)
		{
			List<Light> result = new List<Light>();
			foreach (Light light in FindObjectsOfType<Light>())
			{
				if (light.type == type && (light.cullingMask & (1 << layer)) != 0)
				{
					result.Add(light);
				}
			}
			return result.ToArray();
		}
	}

	public sealed class Flare : Object
	{
	}

	public sealed class Projector : Behaviour
	{
		public Material material { get; set; }
		public float nearClipPlane { get; set; } = 0.1f;
		public float farClipPlane { get; set; } = 100f;
		public float fieldOfView { get; set; } = 60f;
		public float aspectRatio { get; set; } = 1f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 10f;
		public int ignoreLayers { get; set; }
	}

	public sealed class Skybox : Behaviour
	{
		public Material material { get; set; }
	}

	public sealed class LightProbes : Object
	{
		public int count
		{
			get { return positions.Length; }
		}

		public Vector3[] positions { get; private set; } = new Vector3[0];

		/// <summary>
		/// Does nothing, and positions stays empty, so count is always zero in this stub.
		/// </summary>
		public static void Tetrahedralize()
		{
		}

		public static void TetrahedralizeAsync()
		{
		}
	}

	public enum AmbientMode
	{
		Skybox = 0,
		Trilight = 1,
		Flat = 3,
		Custom = 4
	}

	public enum FogMode
	{
		Linear = 1,
		Exponential = 2,
		ExponentialSquared = 3
	}

	public enum DefaultReflectionMode
	{
		Skybox,
		Custom
	}

	public sealed class RenderSettings : Object
	{
		public static bool fog { get; set; }
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
		public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static float fogDensity { get; set; } = 0.01f;
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300f;
		public static AmbientMode ambientMode { get; set; } = AmbientMode.Skybox;
		public static Color ambientSkyColor { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1f);
		public static Color ambientEquatorColor { get; set; } = new Color(0.114f, 0.125f, 0.133f, 1f);
		public static Color ambientGroundColor { get; set; } = new Color(0.047f, 0.043f, 0.035f, 1f);
		public static float ambientIntensity { get; set; } = 1f;
		public static float reflectionIntensity { get; set; } = 1f;
		public static int reflectionBounces { get; set; } = 1;
		public static DefaultReflectionMode defaultReflectionMode { get; set; }
		public static int defaultReflectionResolution { get; set; } = 128;
		public static Texture customReflection { get; set; }
		public static Material skybox { get; set; }
		public static Light sun { get; set; }
		public static Color subtractiveShadowColor { get; set; } = new Color(0.42f, 0.478f, 0.627f, 1f);
		public static float haloStrength { get; set; } = 0.5f;
		public static float flareStrength { get; set; } = 1f;
		public static float flareFadeSpeed { get; set; } = 3f;

		/// The flat ambient colour is the sky colour, as in Unity.
		public static Color ambientLight
		{
			get { return ambientSkyColor; }
			set { ambientSkyColor = value; }
		}
	}

	public static class DynamicGI
	{
		private static readonly Dictionary<Renderer, Color> emissive = new Dictionary<Renderer, Color>();

		public static float indirectScale { get; set; } = 1f;
		public static float updateThreshold { get; set; } = 1f;
		public static bool synchronousMode { get; set; }

		public static void SetEmissive(Renderer renderer, Color color)
		{
			if (renderer != null)
			{
				emissive[renderer] = color;
			}
		}

		internal static Color GetEmissive(Renderer renderer)
		{
			Color color;
			return emissive.TryGetValue(renderer, out color) ? color : new Color(0f, 0f, 0f, 0f);
		}

		/// <summary>
		/// Does nothing in this stub; values stored by SetEmissive are only read back through
		/// GetEmissive.
		/// </summary>
		public static void UpdateEnvironment()
		{
		}
	}

	public sealed class LightmapData
	{
		public Texture2D lightmapColor { get; set; }
		public Texture2D lightmapDir { get; set; }
		public Texture2D shadowMask { get; set; }
	}

	public enum LightmapsMode
	{
		NonDirectional,
		CombinedDirectional
	}

	/// Keeps its settings; RenderProbe reports a render that is finished at once (nothing to render).
	public sealed class ReflectionProbe : Behaviour
	{
		private int nextRender = 1;

		public ReflectionProbeMode mode { get; set; } = ReflectionProbeMode.Baked;
		public ReflectionProbeRefreshMode refreshMode { get; set; }
		public ReflectionProbeTimeSlicingMode timeSlicingMode { get; set; }
		public ReflectionProbeClearFlags clearFlags { get; set; } = ReflectionProbeClearFlags.Skybox;
		public Vector3 size { get; set; } = new Vector3(10f, 10f, 10f);
		public Vector3 center { get; set; }
		public float intensity { get; set; } = 1f;
		public float blendDistance { get; set; } = 1f;
		public int importance { get; set; } = 1;
		public bool boxProjection { get; set; }
		public int resolution { get; set; } = 128;
		public bool hdr { get; set; } = true;
		public float shadowDistance { get; set; } = 100f;
		public Color backgroundColor { get; set; }
		public int cullingMask { get; set; } = -1;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public Texture bakedTexture { get; set; }
		public Texture customBakedTexture { get; set; }
		public RenderTexture realtimeTexture { get; set; }

		public Texture texture
		{
			get
			{
				if (mode == ReflectionProbeMode.Realtime)
				{
					return realtimeTexture;
				}
				return mode == ReflectionProbeMode.Custom ? customBakedTexture : bakedTexture;
			}
		}

		public Bounds bounds
		{
			get { return new Bounds(this.transform.position + center, size); }
		}

		public int RenderProbe()
		{
			return RenderProbe(null);
		}

		public int RenderProbe(RenderTexture targetTexture)
		{
			if (targetTexture != null)
			{
				realtimeTexture = targetTexture;
			}
			return nextRender++;
		}

		public bool IsFinishedRendering(int renderId)
		{
			return renderId > 0 && renderId < nextRender;
		}

		public void Reset()
		{
			size = new Vector3(10f, 10f, 10f);
			center = Vector3.zero;
			intensity = 1f;
		}
	}
}
