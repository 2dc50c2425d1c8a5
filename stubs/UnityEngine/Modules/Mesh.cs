// Stand-in for the Unity engine: Mesh is a real data holder (vertices, triangles per submesh, normals, uvs, colours, bounds, blend shapes); MeshFilter hands out per-filter instances like Unity.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public enum MeshTopology
	{
		Triangles = 0,
		Quads = 2,
		Lines = 3,
		LineStrip = 4,
		Points = 5
	}

	public struct BoneWeight
	{
		public float weight0;
		public float weight1;
		public float weight2;
		public float weight3;
		public int boneIndex0;
		public int boneIndex1;
		public int boneIndex2;
		public int boneIndex3;
	}

	public struct CombineInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
		public Vector4 lightmapScaleOffset;
		public Vector4 realtimeLightmapScaleOffset;
	}

	public sealed class Mesh : Object
	{
		private Vector3[] vertexArray = new Vector3[0];
		private Vector3[] normalArray = new Vector3[0];
		private Vector4[] tangentArray = new Vector4[0];
		private Color[] colorArray = new Color[0];
		private Vector2[][] uvChannels = { new Vector2[0], new Vector2[0], new Vector2[0], new Vector2[0], new Vector2[0], new Vector2[0], new Vector2[0], new Vector2[0] };
		private List<int[]> subMeshes = new List<int[]> { new int[0] };
		private List<MeshTopology> topologies = new List<MeshTopology> { MeshTopology.Triangles };
		private BoneWeight[] boneWeightArray = new BoneWeight[0];
		private Matrix4x4[] bindposeArray = new Matrix4x4[0];
		private List<string> blendShapeNames = new List<string>();
		private Bounds meshBounds;

		public Mesh()
		{
			name = string.Empty;
		}

		internal Mesh Copy()
		{
			Mesh copy = new Mesh();
			copy.name = name;
			copy.vertexArray = (Vector3[])vertexArray.Clone();
			copy.normalArray = (Vector3[])normalArray.Clone();
			copy.tangentArray = (Vector4[])tangentArray.Clone();
			copy.colorArray = (Color[])colorArray.Clone();
			for (int i = 0; i < uvChannels.Length; i++)
			{
				copy.uvChannels[i] = (Vector2[])uvChannels[i].Clone();
			}
			copy.subMeshes = new List<int[]>();
			foreach (int[] s in subMeshes)
			{
				copy.subMeshes.Add((int[])s.Clone());
			}
			copy.topologies = new List<MeshTopology>(topologies);
			copy.boneWeightArray = (BoneWeight[])boneWeightArray.Clone();
			copy.bindposeArray = (Matrix4x4[])bindposeArray.Clone();
			copy.blendShapeNames.AddRange(blendShapeNames);
			copy.meshBounds = meshBounds;
			copy.indexFormat = indexFormat;
			return copy;
		}

		public IndexFormat indexFormat { get; set; }
		/// <summary>
		/// Always true here, while in Unity it turns false after UploadMeshData(true) or for a mesh
		/// imported without read/write access.
		/// </summary>
		public bool isReadable
		{
			get { return true; }
		}

		public int vertexCount
		{
			get { return vertexArray.Length; }
		}

		public int subMeshCount
		{
			get { return subMeshes.Count; }
			set
			{
				while (subMeshes.Count < value)
				{
					subMeshes.Add(new int[0]);
					topologies.Add(MeshTopology.Triangles);
				}
				while (subMeshes.Count > value && subMeshes.Count > 0)
				{
					subMeshes.RemoveAt(subMeshes.Count - 1);
					topologies.RemoveAt(topologies.Count - 1);
				}
			}
		}

		public Bounds bounds
		{
			get { return meshBounds; }
			set { meshBounds = value; }
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])vertexArray.Clone(); }
			set
			{
				// No vertex limit is kept here, while Unity refuses more than 65535 vertices while
				// indexFormat is UInt16.
				vertexArray = value != null ? (Vector3[])value.Clone() : new Vector3[0];
				RecalculateBounds();
			}
		}

		public Vector3[] normals
		{
			get { return (Vector3[])normalArray.Clone(); }
			set { normalArray = CheckLength(value); }
		}

		public Vector4[] tangents
		{
			get { return (Vector4[])tangentArray.Clone(); }
			set { tangentArray = CheckLength(value); }
		}

		public Color[] colors
		{
			get { return (Color[])colorArray.Clone(); }
			set { colorArray = CheckLength(value); }
		}

		public Color32[] colors32
		{
			get
			{
				Color32[] result = new Color32[colorArray.Length];
				for (int i = 0; i < result.Length; i++)
				{
					result[i] = Texture2D.ToColor32(colorArray[i]);
				}
				return result;
			}
			set
			{
				Color[] converted = new Color[value != null ? value.Length : 0];
				for (int i = 0; i < converted.Length; i++)
				{
					converted[i] = Texture2D.FromColor32(value[i]);
				}
				colorArray = CheckLength(converted);
			}
		}

		public Vector2[] uv
		{
			get { return GetChannel(0); }
			set { SetChannel(0, value); }
		}

		public Vector2[] uv2
		{
			get { return GetChannel(1); }
			set { SetChannel(1, value); }
		}

		public Vector2[] uv3
		{
			get { return GetChannel(2); }
			set { SetChannel(2, value); }
		}

		public Vector2[] uv4
		{
			get { return GetChannel(3); }
			set { SetChannel(3, value); }
		}

		public BoneWeight[] boneWeights
		{
			get { return (BoneWeight[])boneWeightArray.Clone(); }
			set { boneWeightArray = CheckLength(value); }
		}

		public Matrix4x4[] bindposes
		{
			get { return (Matrix4x4[])bindposeArray.Clone(); }
			set { bindposeArray = value != null ? (Matrix4x4[])value.Clone() : new Matrix4x4[0]; }
		}

		public int blendShapeCount
		{
			get { return blendShapeNames.Count; }
		}

		/// All submeshes' indices in one array; setting it makes one submesh.
		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				for (int i = 0; i < subMeshes.Count; i++)
				{
					if (topologies[i] == MeshTopology.Triangles)
					{
						all.AddRange(subMeshes[i]);
					}
				}
				return all.ToArray();
			}
			set
			{
				subMeshes = new List<int[]> { CheckIndices(value) };
				topologies = new List<MeshTopology> { MeshTopology.Triangles };
				RecalculateBounds();
			}
		}

		private T[] CheckLength<T>(T[] value)
		{
			if (value == null || value.Length == 0)
			{
				return new T[0];
			}
			if (value.Length != vertexArray.Length)
			{
				Debug.LogError("Mesh.vertices is too small. The supplied vertex array has less vertices than are referenced by the attribute array.");
				return new T[0];
			}
			return (T[])value.Clone();
		}

		private int[] CheckIndices(int[] indices)
		{
			if (indices == null)
			{
				return new int[0];
			}
			foreach (int i in indices)
			{
				if (i < 0 || i >= vertexArray.Length)
				{
					Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
					return new int[0];
				}
			}
			return (int[])indices.Clone();
		}

		private Vector2[] GetChannel(int channel)
		{
			return (Vector2[])uvChannels[channel].Clone();
		}

		private void SetChannel(int channel, Vector2[] value)
		{
			uvChannels[channel] = CheckLength(value);
		}

		public void Clear()
		{
			Clear(true);
		}

		/// <summary>
		/// keepVertexLayout is ignored here, while in Unity it decides whether the vertex attribute
		/// layout is kept through the clear.
		/// </summary>
		public void Clear(bool keepVertexLayout)
		{
			vertexArray = new Vector3[0];
			normalArray = new Vector3[0];
			tangentArray = new Vector4[0];
			colorArray = new Color[0];
			for (int i = 0; i < uvChannels.Length; i++)
			{
				uvChannels[i] = new Vector2[0];
			}
			subMeshes = new List<int[]> { new int[0] };
			topologies = new List<MeshTopology> { MeshTopology.Triangles };
			boneWeightArray = new BoneWeight[0];
			meshBounds = new Bounds(Vector3.zero, Vector3.zero);
		}

		public void RecalculateBounds()
		{
			if (vertexArray.Length == 0)
			{
				meshBounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Vector3 min = vertexArray[0];
			Vector3 max = vertexArray[0];
			foreach (Vector3 v in vertexArray)
			{
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
			meshBounds = new Bounds((min + max) * 0.5f, max - min);
		}

		/// Area-weighted face normals summed per vertex.
		public void RecalculateNormals()
		{
			Vector3[] result = new Vector3[vertexArray.Length];
			int[] tris = triangles;
			for (int i = 0; i + 2 < tris.Length; i += 3)
			{
				Vector3 n = Vector3.Cross(vertexArray[tris[i + 1]] - vertexArray[tris[i]], vertexArray[tris[i + 2]] - vertexArray[tris[i]]);
				result[tris[i]] += n;
				result[tris[i + 1]] += n;
				result[tris[i + 2]] += n;
			}
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = result[i].normalized;
			}
			normalArray = result;
		}

		public void RecalculateTangents()
		{
			Vector4[] result = new Vector4[vertexArray.Length];
			Vector2[] uvs = uvChannels[0];
			int[] tris = triangles;
			Vector3[] tan = new Vector3[vertexArray.Length];
			for (int i = 0; uvs.Length == vertexArray.Length && i + 2 < tris.Length; i += 3)
			{
				Vector3 e1 = vertexArray[tris[i + 1]] - vertexArray[tris[i]];
				Vector3 e2 = vertexArray[tris[i + 2]] - vertexArray[tris[i]];
				Vector2 d1 = uvs[tris[i + 1]] - uvs[tris[i]];
				Vector2 d2 = uvs[tris[i + 2]] - uvs[tris[i]];
				float r = d1.x * d2.y - d2.x * d1.y;
				if (Math.Abs(r) < 1e-12f)
				{
					continue;
				}
				Vector3 t = (e1 * d2.y - e2 * d1.y) / r;
				tan[tris[i]] += t;
				tan[tris[i + 1]] += t;
				tan[tris[i + 2]] += t;
			}
			for (int i = 0; i < result.Length; i++)
			{
				Vector3 n = i < normalArray.Length ? normalArray[i] : Vector3.up;
				Vector3 t = (tan[i] - n * Vector3.Dot(n, tan[i])).normalized;
				// The w component is always 1 here, while Unity sets it to 1 or -1 from the
				// handedness of the UV mapping.
				result[i] = new Vector4(t.x, t.y, t.z, 1f);
			}
			tangentArray = result;
		}

		public void RecalculateUVDistributionMetrics()
		{
		}

		public void MarkDynamic()
		{
		}

		public void MarkModified()
		{
		}

		/// <summary>
		/// Empty here, while in Unity passing true frees the CPU-side copy and makes the mesh
		/// unreadable.
		/// </summary>
		public void UploadMeshData(bool markNoLongerReadable)
		{
		}

		public void Optimize()
		{
		}

		public void OptimizeIndexBuffers()
		{
		}

		public void OptimizeReorderVertexBuffer()
		{
		}

		public void SetVertices(List<Vector3> inVertices)
		{
			vertices = inVertices.ToArray();
		}

		public void SetVertices(Vector3[] inVertices)
		{
			vertices = inVertices;
		}

		public void GetVertices(List<Vector3> vertices)
		{
			vertices.Clear();
			vertices.AddRange(vertexArray);
		}

		public void SetNormals(List<Vector3> inNormals)
		{
			normals = inNormals.ToArray();
		}

		public void SetNormals(Vector3[] inNormals)
		{
			normals = inNormals;
		}

		public void GetNormals(List<Vector3> normals)
		{
			normals.Clear();
			normals.AddRange(normalArray);
		}

		public void SetTangents(List<Vector4> inTangents)
		{
			tangents = inTangents.ToArray();
		}

		public void GetTangents(List<Vector4> tangents)
		{
			tangents.Clear();
			tangents.AddRange(tangentArray);
		}

		public void SetColors(List<Color> inColors)
		{
			colors = inColors.ToArray();
		}

		public void SetColors(Color[] inColors)
		{
			colors = inColors;
		}

		public void SetColors(List<Color32> inColors)
		{
			colors32 = inColors.ToArray();
		}

		public void GetColors(List<Color> colors)
		{
			colors.Clear();
			colors.AddRange(colorArray);
		}

		public void SetUVs(int channel, List<Vector2> uvs)
		{
			SetChannel(channel, uvs.ToArray());
		}

		public void SetUVs(int channel, Vector2[] uvs)
		{
			SetChannel(channel, uvs);
		}

		/// <summary>
		/// Only x and y are kept, because every channel here holds Vector2 (the Vector4 overload
		/// below does the same), while Unity stores the full three- or four-component UVs.
		/// </summary>
		public void SetUVs(int channel, List<Vector3> uvs)
		{
			Vector2[] converted = new Vector2[uvs.Count];
			for (int i = 0; i < converted.Length; i++)
			{
				converted[i] = new Vector2(uvs[i].x, uvs[i].y);
			}
			SetChannel(channel, converted);
		}

		public void SetUVs(int channel, List<Vector4> uvs)
		{
			Vector2[] converted = new Vector2[uvs.Count];
			for (int i = 0; i < converted.Length; i++)
			{
				converted[i] = new Vector2(uvs[i].x, uvs[i].y);
			}
			SetChannel(channel, converted);
		}

		public void GetUVs(int channel, List<Vector2> uvs)
		{
			uvs.Clear();
			uvs.AddRange(uvChannels[channel]);
		}

		public void SetTriangles(int[] triangles, int submesh)
		{
			SetTriangles(triangles, submesh, true);
		}

		public void SetTriangles(int[] triangles, int submesh, bool calculateBounds, int baseVertex = 0)
		{
			SetIndices(triangles, MeshTopology.Triangles, submesh, calculateBounds, baseVertex);
		}

		public void SetTriangles(List<int> triangles, int submesh)
		{
			SetTriangles(triangles.ToArray(), submesh, true);
		}

		public void SetTriangles(List<int> triangles, int submesh, bool calculateBounds, int baseVertex = 0)
		{
			SetTriangles(triangles.ToArray(), submesh, calculateBounds, baseVertex);
		}

		public int[] GetTriangles(int submesh)
		{
			CheckSubmesh(submesh);
			return topologies[submesh] == MeshTopology.Triangles ? (int[])subMeshes[submesh].Clone() : new int[0];
		}

		public void GetTriangles(List<int> triangles, int submesh)
		{
			triangles.Clear();
			triangles.AddRange(GetTriangles(submesh));
		}

		public void SetIndices(int[] indices, MeshTopology topology, int submesh)
		{
			SetIndices(indices, topology, submesh, true, 0);
		}

		public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds, int baseVertex = 0)
		{
			if (submesh < 0)
			{
				throw new IndexOutOfRangeException("Invalid submesh index");
			}
			// Grows subMeshCount to reach the index here, while Unity logs an error unless
			// subMeshCount was already set high enough.
			if (submesh >= subMeshes.Count)
			{
				subMeshCount = submesh + 1;
			}
			int[] shifted = indices != null ? (int[])indices.Clone() : new int[0];
			for (int i = 0; i < shifted.Length; i++)
			{
				shifted[i] += baseVertex;
			}
			subMeshes[submesh] = CheckIndices(shifted);
			topologies[submesh] = topology;
			if (calculateBounds)
			{
				RecalculateBounds();
			}
		}

		public void SetIndices(List<int> indices, MeshTopology topology, int submesh, bool calculateBounds = true, int baseVertex = 0)
		{
			SetIndices(indices.ToArray(), topology, submesh, calculateBounds, baseVertex);
		}

		public int[] GetIndices(int submesh)
		{
			CheckSubmesh(submesh);
			return (int[])subMeshes[submesh].Clone();
		}

		public MeshTopology GetTopology(int submesh)
		{
			CheckSubmesh(submesh);
			return topologies[submesh];
		}

		public uint GetIndexCount(int submesh)
		{
			CheckSubmesh(submesh);
			return (uint)subMeshes[submesh].Length;
		}

		private void CheckSubmesh(int submesh)
		{
			if (submesh < 0 || submesh >= subMeshes.Count)
			{
				throw new IndexOutOfRangeException("Submesh index " + submesh + " is out of bounds.");
			}
		}

		/// <summary>
		/// Only the name is stored here and frameWeight and the delta arrays are ignored, while
		/// Unity keeps each frame's deltas and checks their lengths and the frame weights.
		/// </summary>
		public void AddBlendShapeFrame(string shapeName, float frameWeight, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
		{
			if (!blendShapeNames.Contains(shapeName))
			{
				blendShapeNames.Add(shapeName);
			}
		}

		public string GetBlendShapeName(int shapeIndex)
		{
			return blendShapeNames[shapeIndex];
		}

		public int GetBlendShapeIndex(string blendShapeName)
		{
			return blendShapeNames.IndexOf(blendShapeName);
		}

		public void ClearBlendShapes()
		{
			blendShapeNames.Clear();
		}

		/// Appends the meshes' data, moved by each instance's matrix when useMatrices is set.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true, bool hasLightmapData = false)
		{
			List<Vector3> v = new List<Vector3>();
			List<Vector3> n = new List<Vector3>();
			List<Vector2> uv0 = new List<Vector2>();
			List<Color> c = new List<Color>();
			List<int[]> subs = new List<int[]>();
			List<int> merged = new List<int>();
			foreach (CombineInstance instance in combine)
			{
				Mesh mesh = instance.mesh;
				if (mesh == null)
				{
					continue;
				}
				int offset = v.Count;
				foreach (Vector3 p in mesh.vertexArray)
				{
					v.Add(useMatrices ? instance.transform.MultiplyPoint3x4(p) : p);
				}
				if (mesh.normalArray.Length == mesh.vertexArray.Length)
				{
					foreach (Vector3 p in mesh.normalArray)
					{
						n.Add(useMatrices ? instance.transform.MultiplyVector(p).normalized : p);
					}
				}
				if (mesh.uvChannels[0].Length == mesh.vertexArray.Length)
				{
					uv0.AddRange(mesh.uvChannels[0]);
				}
				if (mesh.colorArray.Length == mesh.vertexArray.Length)
				{
					c.AddRange(mesh.colorArray);
				}
				int[] source = instance.subMeshIndex < mesh.subMeshes.Count ? mesh.subMeshes[instance.subMeshIndex] : new int[0];
				int[] shifted = new int[source.Length];
				for (int i = 0; i < source.Length; i++)
				{
					shifted[i] = source[i] + offset;
				}
				if (mergeSubMeshes)
				{
					merged.AddRange(shifted);
				}
				else
				{
					subs.Add(shifted);
				}
			}
			// Only vertices, normals, the first UV channel and colours carry over here, and
			// hasLightmapData is ignored, while Unity also combines tangents, the other UV
			// channels, bone weights and lightmap data.
			Clear();
			vertexArray = v.ToArray();
			if (n.Count == v.Count)
			{
				normalArray = n.ToArray();
			}
			if (uv0.Count == v.Count)
			{
				uvChannels[0] = uv0.ToArray();
			}
			if (c.Count == v.Count)
			{
				colorArray = c.ToArray();
			}
			if (mergeSubMeshes)
			{
				subs.Add(merged.ToArray());
			}
			subMeshes = subs.Count > 0 ? subs : new List<int[]> { new int[0] };
			topologies = new List<MeshTopology>();
			foreach (int[] s in subMeshes)
			{
				topologies.Add(MeshTopology.Triangles);
			}
			RecalculateBounds();
		}
	}

	public class MeshFilter : Component
	{
		private Mesh shared;
		private Mesh instance;

		public Mesh sharedMesh
		{
			get { return shared; }
			set { shared = value; }
		}

		/// The first read copies the shared mesh into this filter's own instance, as Unity does.
		public Mesh mesh
		{
			get
			{
				if (instance != null && instance == shared)
				{
					return instance;
				}
				instance = shared != null ? shared.Copy() : new Mesh();
				if (shared != null)
				{
					instance.name = shared.name + " Instance";
				}
				shared = instance;
				return instance;
			}
			set
			{
				shared = value;
				instance = value;
			}
		}
	}
}
