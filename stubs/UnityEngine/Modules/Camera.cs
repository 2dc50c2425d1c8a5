// Stand-in for the Unity engine: Camera keeps its settings and computes its projections (screen, viewport and world points, rays) from its transform for real; Render draws nothing.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	[Flags]
	public enum DepthTextureMode
	{
		None = 0,
		Depth = 1,
		DepthNormals = 2,
		MotionVectors = 4
	}

	public enum RenderingPath
	{
		UsePlayerSettings = -1,
		VertexLit = 0,
		Forward = 1,
		DeferredLighting = 2,
		DeferredShading = 3
	}

	public enum OpaqueSortMode
	{
		Default,
		FrontToBack,
		NoDistanceSort
	}

	public enum TransparencySortMode
	{
		Default,
		Perspective,
		Orthographic,
		CustomAxis
	}

	public class Camera : Behaviour
	{
		public enum MonoOrStereoscopicEye
		{
			Left,
			Right,
			Mono
		}

		public delegate void CameraCallback(Camera cam);

		public static CameraCallback onPreCull;
		public static CameraCallback onPreRender;
		public static CameraCallback onPostRender;

		private static readonly List<Camera> registry = new List<Camera>();
		private readonly Dictionary<CameraEvent, List<CommandBuffer>> commandBuffers = new Dictionary<CameraEvent, List<CommandBuffer>>();
		private Rect viewportRect = new Rect(0f, 0f, 1f, 1f);
		private float? customAspect;
		private Matrix4x4? customProjection;
		private Matrix4x4? customWorldToCamera;

		public Camera()
		{
			lock (registry)
			{
				registry.Add(this);
			}
		}

		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public int eventMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
		public RenderTexture targetTexture { get; set; }
		public DepthTextureMode depthTextureMode { get; set; }
		public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
		public bool allowHDR { get; set; } = true;
		public bool allowMSAA { get; set; } = true;
		public bool allowDynamicResolution { get; set; }
		public bool useOcclusionCulling { get; set; } = true;
		public bool forceIntoRenderTexture { get; set; }
		public OpaqueSortMode opaqueSortMode { get; set; }
		public TransparencySortMode transparencySortMode { get; set; }
		public int targetDisplay { get; set; }
		public float stereoSeparation { get; set; } = 0.022f;
		public float[] layerCullDistances { get; set; } = new float[32];
		public bool layerCullSpherical { get; set; }
		public bool usePhysicalProperties { get; set; }
		public Vector2 sensorSize { get; set; } = new Vector2(36f, 24f);
		public Vector2 lensShift { get; set; }
		public float focalLength { get; set; } = 50f;

		public Rect rect
		{
			get { return viewportRect; }
			set { viewportRect = value; }
		}

		/// The part of the screen (or target texture) the camera draws to, in pixels.
		public Rect pixelRect
		{
			get
			{
				float w = TargetWidth;
				float h = TargetHeight;
				return new Rect(viewportRect.x * w, viewportRect.y * h, viewportRect.width * w, viewportRect.height * h);
			}
			set
			{
				float w = TargetWidth;
				float h = TargetHeight;
				viewportRect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
			}
		}

		private float TargetWidth
		{
			get { return targetTexture != null ? targetTexture.width : Math.Max(1, Screen.width); }
		}

		private float TargetHeight
		{
			get { return targetTexture != null ? targetTexture.height : Math.Max(1, Screen.height); }
		}

		public int pixelWidth
		{
			get { return (int)pixelRect.width; }
		}

		public int pixelHeight
		{
			get { return (int)pixelRect.height; }
		}

		public int scaledPixelWidth
		{
			// Same as pixelWidth here, so dynamic resolution scaling never reduces it as Unity's
			// can.
			get { return pixelWidth; }
		}

		public int scaledPixelHeight
		{
			get { return pixelHeight; }
		}

		public float aspect
		{
			get
			{
				if (customAspect.HasValue)
				{
					return customAspect.Value;
				}
				Rect r = pixelRect;
				return r.height > 0f ? r.width / r.height : 1f;
			}
			set { customAspect = value; }
		}

		public void ResetAspect()
		{
			customAspect = null;
		}

		public Vector3 velocity
		{
			// Always zero in this stub, whereas Unity reports how fast the camera moved over the
			// last frame.
			get { return Vector3.zero; }
		}

		public int commandBufferCount
		{
			get
			{
				int count = 0;
				foreach (List<CommandBuffer> list in commandBuffers.Values)
				{
					count += list.Count;
				}
				return count;
			}
		}

		/// The enabled camera tagged MainCamera on an active object.
		public static Camera main
		{
			get
			{
				foreach (Camera c in Live())
				{
					if (c.gameObject.CompareTag("MainCamera"))
					{
						return c;
					}
				}
				return null;
			}
		}

		public static Camera current { get; internal set; }

		public static Camera[] allCameras
		{
			get { return Live().ToArray(); }
		}

		public static int allCamerasCount
		{
			get { return Live().Count; }
		}

		public static int GetAllCameras(Camera[] cameras)
		{
			List<Camera> live = Live();
			int count = Math.Min(cameras.Length, live.Count);
			live.CopyTo(0, cameras, 0, count);
			return count;
		}

		private static List<Camera> Live()
		{
			List<Camera> result = new List<Camera>();
			lock (registry)
			{
				for (int i = registry.Count - 1; i >= 0; i--)
				{
					Camera c = registry[i];
					if (c == null)
					{
						registry.RemoveAt(i);
						continue;
					}
					if (c.isActiveAndEnabled)
					{
						result.Add(c);
					}
				}
			}
			result.Reverse();
			result.Sort((a, b) => a.depth.CompareTo(b.depth));
			return result;
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (customProjection.HasValue)
				{
					return customProjection.Value;
				}
				if (orthographic)
				{
					float h = orthographicSize;
					float w = h * aspect;
					return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
				}
				return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			}
			set { customProjection = value; }
		}

		public void ResetProjectionMatrix()
		{
			customProjection = null;
		}

		public Matrix4x4 nonJitteredProjectionMatrix
		{
			// Not a separate matrix in this stub: the getter returns projectionMatrix and the
			// setter overwrites it, so setting this also replaces the projection.
			get { return projectionMatrix; }
			set { projectionMatrix = value; }
		}

		/// World to camera space, where the camera looks down -Z as in Unity (OpenGL convention).
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				if (customWorldToCamera.HasValue)
				{
					return customWorldToCamera.Value;
				}
				Matrix4x4 flip = Matrix4x4.Scale(new Vector3(1f, 1f, -1f));
				return flip * Matrix4x4.TRS(this.transform.position, this.transform.rotation, Vector3.one).inverse;
			}
			set { customWorldToCamera = value; }
		}

		public void ResetWorldToCameraMatrix()
		{
			customWorldToCamera = null;
		}

		public Matrix4x4 cameraToWorldMatrix
		{
			get { return worldToCameraMatrix.inverse; }
		}

		public Matrix4x4 previousViewProjectionMatrix
		{
			// Built from this frame's matrices, unlike Unity, which returns the previous frame's
			// view-projection.
			get { return projectionMatrix * worldToCameraMatrix; }
		}

		// ---- projections ----

		/// x, y in 0..1 over the camera's rect, z the distance along the view direction.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 view = worldToCameraMatrix.MultiplyPoint(position);
			Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
			float w = Math.Abs(clip.w) > 1e-12f ? clip.w : 1e-12f;
			return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -view.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 position, MonoOrStereoscopicEye eye)
		{
			// The eye is ignored in this stub, so stereo cameras get the mono result instead of
			// Unity's per-eye matrices.
			return WorldToViewportPoint(position);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float distance = position.z;
			Matrix4x4 inverseProjection = projectionMatrix.inverse;
			Vector4 nearClip = new Vector4(position.x * 2f - 1f, position.y * 2f - 1f, -1f, 1f);
			Vector4 viewNear = inverseProjection * nearClip;
			Vector3 pointOnNear = new Vector3(viewNear.x, viewNear.y, viewNear.z) / viewNear.w;
			Vector3 view;
			if (orthographic && !customProjection.HasValue)
			{
				view = new Vector3(pointOnNear.x, pointOnNear.y, -distance);
			}
			else
			{
				float scale = Math.Abs(pointOnNear.z) > 1e-12f ? distance / -pointOnNear.z : 0f;
				view = pointOnNear * scale;
			}
			return cameraToWorldMatrix.MultiplyPoint(view);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position, MonoOrStereoscopicEye eye)
		{
			return ViewportToWorldPoint(position);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.width > 0f ? (position.x - r.x) / r.width : 0f, r.height > 0f ? (position.y - r.y) / r.height : 0f, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Vector3 WorldToScreenPoint(Vector3 position, MonoOrStereoscopicEye eye)
		{
			return WorldToScreenPoint(position);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position, MonoOrStereoscopicEye eye)
		{
			return ScreenToWorldPoint(position);
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
			return new Ray(near, (far - near).normalized);
		}

		public Ray ViewportPointToRay(Vector3 position, MonoOrStereoscopicEye eye)
		{
			return ViewportPointToRay(position);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}

		public Ray ScreenPointToRay(Vector3 position, MonoOrStereoscopicEye eye)
		{
			return ScreenPointToRay(position);
		}

		public Ray ScreenPointToRay(Vector2 position)
		{
			return ScreenPointToRay(new Vector3(position.x, position.y, 0f));
		}

		public void CalculateFrustumCorners(Rect viewport, float z, MonoOrStereoscopicEye eye, Vector3[] outCorners)
		{
			Vector2[] corners =
			{
				new Vector2(viewport.xMin, viewport.yMin),
				new Vector2(viewport.xMin, viewport.yMax),
				new Vector2(viewport.xMax, viewport.yMax),
				new Vector2(viewport.xMax, viewport.yMin)
			};
			for (int i = 0; i < 4 && i < outCorners.Length; i++)
			{
				Vector3 world = ViewportToWorldPoint(new Vector3(corners[i].x, corners[i].y, z));
				outCorners[i] = this.transform.InverseTransformPoint(world);
			}
		}

		// ---- rendering (nothing is drawn) ----

		public void Render()
		{
			// Unlike Unity's Render, this draws nothing: it only sets current, raises the static
			// callbacks and runs the command buffers in CameraEvent order with targetTexture
			// active.
			Camera previous = current;
			current = this;
			if (onPreCull != null)
			{
				onPreCull(this);
			}
			if (onPreRender != null)
			{
				onPreRender(this);
			}
			RenderTexture previousTarget = RenderTexture.active;
			List<CameraEvent> events = new List<CameraEvent>(commandBuffers.Keys);
			events.Sort();
			foreach (CameraEvent evt in events)
			{
				foreach (CommandBuffer buffer in commandBuffers[evt].ToArray())
				{
					RenderTexture.active = targetTexture;
					buffer.Execute();
				}
			}
			RenderTexture.active = previousTarget;
			if (onPostRender != null)
			{
				onPostRender(this);
			}
			current = previous;
		}

		public void RenderWithShader(Shader shader, string replacementTag)
		{
			// The shader and tag are ignored; this only does what Render does, so nothing is
			// drawn.
			Render();
		}

		public void SetReplacementShader(Shader shader, string replacementTag)
		{
			replacementShader = shader;
		}

		public void ResetReplacementShader()
		{
			replacementShader = null;
		}

		internal Shader replacementShader { get; private set; }

		public bool RenderToCubemap(Cubemap cubemap, int faceMask = 63)
		{
			// Nothing is drawn into the cubemap; any non-null target reports success.
			return cubemap != null;
		}

		public bool RenderToCubemap(RenderTexture cubemap, int faceMask = 63)
		{
			return cubemap != null;
		}

		public void CopyFrom(Camera other)
		{
			// Copies fewer settings than Unity's CopyFrom: eventMask, occlusion, sorting,
			// physical-camera values and a custom worldToCameraMatrix stay as they were.
			fieldOfView = other.fieldOfView;
			orthographic = other.orthographic;
			orthographicSize = other.orthographicSize;
			nearClipPlane = other.nearClipPlane;
			farClipPlane = other.farClipPlane;
			depth = other.depth;
			cullingMask = other.cullingMask;
			clearFlags = other.clearFlags;
			backgroundColor = other.backgroundColor;
			targetTexture = other.targetTexture;
			depthTextureMode = other.depthTextureMode;
			renderingPath = other.renderingPath;
			allowHDR = other.allowHDR;
			allowMSAA = other.allowMSAA;
			viewportRect = other.viewportRect;
			customAspect = other.customAspect;
			customProjection = other.customProjection;
			this.transform.SetPositionAndRotation(other.transform.position, other.transform.rotation);
		}

		public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
		{
			List<CommandBuffer> list;
			if (!commandBuffers.TryGetValue(evt, out list))
			{
				list = new List<CommandBuffer>();
				commandBuffers[evt] = list;
			}
			list.Add(buffer);
		}

		public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer)
		{
			List<CommandBuffer> list;
			if (commandBuffers.TryGetValue(evt, out list))
			{
				list.Remove(buffer);
			}
		}

		public void RemoveCommandBuffers(CameraEvent evt)
		{
			commandBuffers.Remove(evt);
		}

		public void RemoveAllCommandBuffers()
		{
			commandBuffers.Clear();
		}

		public CommandBuffer[] GetCommandBuffers(CameraEvent evt)
		{
			List<CommandBuffer> list;
			return commandBuffers.TryGetValue(evt, out list) ? list.ToArray() : new CommandBuffer[0];
		}
	}
}
