// Stand-in for Sycoforge Easy Decal: decals keep their settings and projector mesh; DynamicMesh really merges meshes; nothing is projected.
using System.Collections.Generic;
using UnityEngine;

namespace ch.sycoforge.Decal
{
	public enum SourceMode
	{
		Clone,
		Instance
	}

	public class DecalTextureAtlas : ScriptableObject
	{
		public Material Material;
	}

	public abstract class DecalBase : MonoBehaviour
	{
		private static GameObject decalRoot;

		/// <summary>Parent object of generated decal geometry, made on first use.</summary>
		public static GameObject DecalRoot
		{
			get
			{
				if (decalRoot == null)
				{
					decalRoot = new GameObject("Decal Root");
				}
				return decalRoot;
			}
		}

		public SourceMode Source = SourceMode.Clone;
		public DecalTextureAtlas Atlas;
		public float Distance = 0.005f;

		public Matrix4x4 LocalToWorldMatrix => transform.localToWorldMatrix;
	}

	public class EasyDecal : DecalBase
	{
		private Projectors.Projector projector;

		/// <summary>The projector that made this decal's mesh, a box projector by default.</summary>
		public Projectors.Projector Projector
		{
			get => projector ?? (projector = new Projectors.BoxProjector());
			set => projector = value;
		}
	}
}

namespace ch.sycoforge.Decal.Projectors
{
	public delegate void CandidateProcessHandler(List<Collider> colliders);

	public abstract class Projector
	{
		/// <summary>The projected geometry in the decal's local space.</summary>
		public Mesh Mesh { get; set; }
	}

	public class BoxProjector : Projector
	{
		public event CandidateProcessHandler OnCandidatesProcessed;

	}
}

namespace ch.sycoforge.Decal.Projectors.Geometry
{
	public enum RecreationMode
	{
		Off,
		Always
	}

	/// <summary>Collects triangles of several meshes, moved through world space into one target space.</summary>
	public class DynamicMesh
	{
		private readonly List<Vector3> vertices = new List<Vector3>();
		private readonly List<Vector3> normals = new List<Vector3>();
		private readonly List<Vector2> uvs = new List<Vector2>();
		private readonly List<int> triangles = new List<int>();

		public GameObject Root { get; }
		public RecreationMode Mode { get; }

		public DynamicMesh(GameObject root, RecreationMode mode)
		{
			Root = root;
			Mode = mode;
		}

		public void Add(Mesh mesh, Matrix4x4 localToWorld, Matrix4x4 worldToTarget)
		{
			if (mesh == null)
			{
				return;
			}
			var matrix = worldToTarget * localToWorld;
			var offset = vertices.Count;
			var sourceVertices = mesh.vertices;
			var sourceNormals = mesh.normals;
			var sourceUvs = mesh.uv;
			for (var i = 0; i < sourceVertices.Length; i++)
			{
				vertices.Add(matrix.MultiplyPoint3x4(sourceVertices[i]));
				normals.Add(i < sourceNormals.Length ? matrix.MultiplyVector(sourceNormals[i]).normalized : Vector3.up);
				uvs.Add(i < sourceUvs.Length ? sourceUvs[i] : Vector2.zero);
			}
			foreach (var index in mesh.triangles)
			{
				triangles.Add(index + offset);
			}
		}

		public Mesh ConvertToMesh(Mesh target, bool keepData)
		{
			var mesh = target ?? new Mesh();
			mesh.vertices = vertices.ToArray();
			mesh.normals = normals.ToArray();
			mesh.uv = uvs.ToArray();
			mesh.triangles = triangles.ToArray();
			if (!keepData)
			{
				vertices.Clear();
				normals.Clear();
				uvs.Clear();
				triangles.Clear();
			}
			return mesh;
		}
	}
}
