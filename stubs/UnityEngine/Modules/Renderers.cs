// Stand-in for the Unity engine: renderers keep their materials (per-renderer instances like Unity), property blocks and settings, and compute their world bounds; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public enum SkinQuality
	{
		Auto = 0,
		Bone1 = 1,
		Bone2 = 2,
		Bone4 = 4
	}

	public enum SpriteDrawMode
	{
		Simple,
		Sliced,
		Tiled
	}

	public enum SpriteMaskInteraction
	{
		None,
		VisibleInsideMask,
		VisibleOutsideMask
	}

	public enum LineTextureMode
	{
		Stretch,
		Tile,
		DistributePerSegment,
		RepeatPerSegment
	}

	public enum LineAlignment
	{
		View,
		TransformZ
	}

	public enum MotionVectorGenerationMode
	{
		Camera,
		Object,
		ForceNoMotion
	}

	public class Renderer : Component
	{
		private Material[] slots = new Material[0];
		private readonly HashSet<Material> ownInstances = new HashSet<Material>();
		private MaterialPropertyBlock propertyBlock;
		private bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set { isEnabled = value; }
		}

		public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
		public bool receiveShadows { get; set; } = true;
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int lightmapIndex { get; set; } = -1;
		public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1f, 1f, 0f, 0f);
		public int rendererPriority { get; set; }
		public uint renderingLayerMask { get; set; } = 1;
		public bool allowOcclusionWhenDynamic { get; set; } = true;
		public bool forceRenderingOff { get; set; }
		public MotionVectorGenerationMode motionVectorGenerationMode { get; set; }
		public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
		public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
		public Transform probeAnchor { get; set; }

		/// Without a camera that draws, a renderer counts as seen when it is enabled on an active object.
		public bool isVisible
		{
			get { return isEnabled && !forceRenderingOff && this.gameObject != null && this.gameObject.activeInHierarchy; }
		}

		/// <summary>
		/// This is always false in this stub, whereas in Unity it turns true once static batching
		/// has combined the renderer.
		/// </summary>
		public bool isPartOfStaticBatch
		{
			get { return false; }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get { return this.transform.localToWorldMatrix; }
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get { return this.transform.worldToLocalMatrix; }
		}

		/// The mesh bounds this renderer draws, in its own space.
		internal virtual Bounds LocalBounds()
		{
			MeshFilter filter = GetComponent<MeshFilter>();
			if (filter != null && filter.sharedMesh != null)
			{
				return filter.sharedMesh.bounds;
			}
			return new Bounds(Vector3.zero, Vector3.zero);
		}

		public Bounds localBounds
		{
			get { return LocalBounds(); }
		}

		public Bounds bounds
		{
			get { return TransformBounds(LocalBounds(), this.transform.localToWorldMatrix); }
		}

		internal static Bounds TransformBounds(Bounds local, Matrix4x4 matrix)
		{
			Vector3 center = matrix.MultiplyPoint3x4(local.center);
			Vector3 e = local.extents;
			Vector3 ext = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				Vector3 axis = matrix.MultiplyVector(i == 0 ? new Vector3(e.x, 0f, 0f) : i == 1 ? new Vector3(0f, e.y, 0f) : new Vector3(0f, 0f, e.z));
				ext.x += Math.Abs(axis.x);
				ext.y += Math.Abs(axis.y);
				ext.z += Math.Abs(axis.z);
			}
			return new Bounds(center, ext * 2f);
		}

		public Material sharedMaterial
		{
			get { return slots.Length > 0 ? slots[0] : null; }
			set
			{
				if (slots.Length == 0)
				{
					slots = new Material[1];
				}
				slots[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])slots.Clone(); }
			set { slots = value != null ? (Material[])value.Clone() : new Material[0]; }
		}

		/// The first read of a slot swaps the shared material for this renderer's own copy, like Unity.
		private Material Instance(int index)
		{
			Material m = slots[index];
			if (m == null || ownInstances.Contains(m))
			{
				return m;
			}
			Material copy = new Material(m);
			copy.name = m.name + " (Instance)";
			ownInstances.Add(copy);
			slots[index] = copy;
			return copy;
		}

		public Material material
		{
			get { return slots.Length > 0 ? Instance(0) : null; }
			set
			{
				sharedMaterial = value;
				if (value != null)
				{
					ownInstances.Add(value);
				}
			}
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < slots.Length; i++)
				{
					Instance(i);
				}
				return (Material[])slots.Clone();
			}
			set
			{
				sharedMaterials = value;
				if (value != null)
				{
					foreach (Material m in value)
					{
						if (m != null)
						{
							ownInstances.Add(m);
						}
					}
				}
			}
		}

		public void GetMaterials(List<Material> m)
		{
			m.Clear();
			m.AddRange(materials);
		}

		public void GetSharedMaterials(List<Material> m)
		{
			m.Clear();
			m.AddRange(slots);
		}

		public void SetMaterials(List<Material> materials)
		{
			this.materials = materials.ToArray();
		}

		public void SetSharedMaterials(List<Material> materials)
		{
			sharedMaterials = materials.ToArray();
		}

		public bool HasPropertyBlock()
		{
			return propertyBlock != null && !propertyBlock.isEmpty;
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			if (properties == null)
			{
				propertyBlock = null;
				return;
			}
			propertyBlock = new MaterialPropertyBlock();
			propertyBlock.CopyFrom(properties);
		}

		/// <summary>
		/// The material index is ignored, so one block covers the whole renderer and replaces any
		/// block set for another slot, unlike Unity, which keeps a separate block per material
		/// slot.
		/// </summary>
		public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
		{
			SetPropertyBlock(properties);
		}

		public void GetPropertyBlock(MaterialPropertyBlock dest)
		{
			dest.Clear();
			if (propertyBlock != null)
			{
				dest.CopyFrom(propertyBlock);
			}
		}

		/// <summary>
		/// The material index is ignored here, so this returns the single block last set, whichever
		/// slot it was set for, unlike Unity, which reads the block of that slot.
		/// </summary>
		public void GetPropertyBlock(MaterialPropertyBlock dest, int materialIndex)
		{
			GetPropertyBlock(dest);
		}
	}

	public class MeshRenderer : Renderer
	{
		public Mesh additionalVertexStreams { get; set; }
		public int subMeshStartIndex
		{
			get { return 0; }
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
		private Dictionary<int, float> blendShapeWeights = new Dictionary<int, float>();
		private Bounds? customBounds;
		private Transform[] boneArray = new Transform[0];

		public Mesh sharedMesh { get; set; }
		public Transform rootBone { get; set; }
		public SkinQuality quality { get; set; }
		public bool updateWhenOffscreen { get; set; }
		public bool skinnedMotionVectors { get; set; } = true;
		public bool forceMatrixRecalculationPerRender { get; set; }

		public Transform[] bones
		{
			get { return (Transform[])boneArray.Clone(); }
			set { boneArray = value != null ? (Transform[])value.Clone() : new Transform[0]; }
		}

		public new Bounds localBounds
		{
			get { return LocalBounds(); }
			set { customBounds = value; }
		}

		internal override Bounds LocalBounds()
		{
			if (customBounds.HasValue)
			{
				return customBounds.Value;
			}
			return sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
		}

		public void SetBlendShapeWeight(int index, float value)
		{
			blendShapeWeights[index] = value;
		}

		public float GetBlendShapeWeight(int index)
		{
			float value;
			return blendShapeWeights.TryGetValue(index, out value) ? value : 0f;
		}

		/// Copies the shared mesh (no skinning: the bones do not bend it here).
		public void BakeMesh(Mesh mesh)
		{
			BakeMesh(mesh, false);
		}

		public void BakeMesh(Mesh mesh, bool useScale)
		{
			if (mesh == null)
			{
				throw new ArgumentNullException("mesh");
			}
			Mesh source = sharedMesh;
			if (source == null)
			{
				mesh.Clear();
				return;
			}
			CombineInstance instance = new CombineInstance();
			instance.mesh = source;
			instance.transform = useScale ? Matrix4x4.Scale(this.transform.lossyScale) : Matrix4x4.identity;
			CombineInstance[] parts = new CombineInstance[source.subMeshCount];
			for (int i = 0; i < parts.Length; i++)
			{
				parts[i] = instance;
				parts[i].subMeshIndex = i;
			}
			mesh.CombineMeshes(parts, false, true);
		}
	}

	public class LineRenderer : Renderer
	{
		private Vector3[] points = new Vector3[2];

		public bool useWorldSpace { get; set; } = true;
		public bool loop { get; set; }
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public float widthMultiplier { get; set; } = 1f;
		public AnimationCurve widthCurve { get; set; }
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public Gradient colorGradient { get; set; }
		public int numCapVertices { get; set; }
		public int numCornerVertices { get; set; }
		public LineTextureMode textureMode { get; set; }
		public LineAlignment alignment { get; set; }
		public bool generateLightingData { get; set; }

		public int positionCount
		{
			get { return points.Length; }
			set
			{
				Vector3[] resized = new Vector3[Math.Max(0, value)];
				Array.Copy(points, resized, Math.Min(points.Length, resized.Length));
				points = resized;
			}
		}

		public void SetPosition(int index, Vector3 position)
		{
			points[index] = position;
		}

		public Vector3 GetPosition(int index)
		{
			return points[index];
		}

		public void SetPositions(Vector3[] positions)
		{
			Array.Copy(positions, points, Math.Min(positions.Length, points.Length));
		}

		public int GetPositions(Vector3[] positions)
		{
			int count = Math.Min(positions.Length, points.Length);
			Array.Copy(points, positions, count);
			return count;
		}

		internal override Bounds LocalBounds()
		{
			if (points.Length == 0)
			{
				return new Bounds(Vector3.zero, Vector3.zero);
			}
			Bounds b = new Bounds(useWorldSpace ? this.transform.InverseTransformPoint(points[0]) : points[0], Vector3.zero);
			foreach (Vector3 p in points)
			{
				b.Encapsulate(useWorldSpace ? this.transform.InverseTransformPoint(p) : p);
			}
			return b;
		}
	}

	/// Keeps the trail's points: one is added on each Update while emitting and moved at least minVertexDistance; points older than time go.
	public class TrailRenderer : Renderer
	{
		private readonly List<Vector3> points = new List<Vector3>();
		private readonly List<float> times = new List<float>();

		public float time { get; set; } = 5f;
		public bool emitting { get; set; } = true;
		public bool autodestruct { get; set; }
		public float minVertexDistance { get; set; } = 0.1f;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public float widthMultiplier { get; set; } = 1f;
		public AnimationCurve widthCurve { get; set; }
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public Gradient colorGradient { get; set; }
		public int numCapVertices { get; set; }
		public int numCornerVertices { get; set; }
		public LineTextureMode textureMode { get; set; }
		public LineAlignment alignment { get; set; }

		public int positionCount
		{
			get
			{
				Trim();
				return points.Count;
			}
		}

		private void Trim()
		{
			float now = Time.time;
			while (times.Count > 0 && now - times[0] > time)
			{
				times.RemoveAt(0);
				points.RemoveAt(0);
			}
		}

		/// Samples the transform; the stand-in's loop has no renderer step, so the readers call this.
		internal void Sample()
		{
			Trim();
			if (!emitting || this.transform == null)
			{
				return;
			}
			Vector3 p = this.transform.position;
			if (points.Count == 0 || (points[points.Count - 1] - p).magnitude >= minVertexDistance)
			{
				points.Add(p);
				times.Add(Time.time);
			}
		}

		public Vector3 GetPosition(int index)
		{
			Trim();
			return points[index];
		}

		public int GetPositions(Vector3[] positions)
		{
			Sample();
			int count = Math.Min(positions.Length, points.Count);
			points.CopyTo(0, positions, 0, count);
			return count;
		}

		public void AddPosition(Vector3 position)
		{
			points.Add(position);
			times.Add(Time.time);
		}

		public void AddPositions(Vector3[] positions)
		{
			foreach (Vector3 p in positions)
			{
				AddPosition(p);
			}
		}

		public void SetPosition(int index, Vector3 position)
		{
			points[index] = position;
		}

		public void Clear()
		{
			points.Clear();
			times.Clear();
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		private Vector2 drawSize = Vector2.one;

		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
		public SpriteDrawMode drawMode { get; set; }
		public SpriteMaskInteraction maskInteraction { get; set; }
		public float adaptiveModeThreshold { get; set; } = 0.5f;

		public Vector2 size
		{
			get
			{
				if (drawMode == SpriteDrawMode.Simple && sprite != null)
				{
					Vector3 s = sprite.bounds.size;
					return new Vector2(s.x, s.y);
				}
				return drawSize;
			}
			set { drawSize = value; }
		}

		internal override Bounds LocalBounds()
		{
			if (sprite == null)
			{
				return new Bounds(Vector3.zero, Vector3.zero);
			}
			Bounds b = sprite.bounds;
			if (drawMode != SpriteDrawMode.Simple)
			{
				b = new Bounds(b.center, new Vector3(drawSize.x, drawSize.y, b.size.z));
			}
			return b;
		}
	}
}
