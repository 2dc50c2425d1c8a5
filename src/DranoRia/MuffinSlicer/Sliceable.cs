/*
 * Sorts the mesh by the signed distance of each vertex to the plane. Triangles wholly on one side
 * go to that side's builder, triangles that cross the plane are clipped into one polygon per side,
 * and the crossing points are collected. Each builder then closes its side with a cap and becomes
 * a new Mesh, which is put on a copy of the GameObject. The pieces are copies, so they keep this
 * component and can be sliced again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DranoRia.MuffinSlicer
{
	/// <summary>
	/// Cuts the mesh of its GameObject along a plane in local space. When the plane crosses the mesh,
	/// two copies of the GameObject are made, each holding one closed side, and handed to the
	/// ISliceHandlers of the original (with none, the original is destroyed). When it misses, the
	/// original alone is returned.
	/// </summary>
	public class Sliceable : MonoBehaviour, ISliceable
	{
		/// <summary>
		/// How far (in the mesh's units) the plane has to reach into the mesh on each side to cut it.
		/// </summary>
		private const float MinCutDepth = 0.0001f;

		[SerializeField]
		private int cutCount;

		public int CutCount
		{
			get
			{
				return cutCount;
			}
			set
			{
				cutCount = value;
			}
		}

		public Vector4 GetPlaneInLocalSpace(Vector3 position, Vector3 normal)
		{
			// The plane is moved into the mesh's space because vertex positions are local;
			// InverseTransformDirection ignores scale.
			Vector3 localPoint = transform.InverseTransformPoint(position);
			Vector3 localNormal = transform.InverseTransformDirection(normal);
			return MuffinSliceCommon.planeFromPointAndNormal(localPoint, localNormal);
		}

		public List<GameObject> Slice(Vector4 planeInLocalSpace, bool mixCut = false)
		{
			List<GameObject> results = new List<GameObject>();
			MeshFilter meshFilter = GetComponent<MeshFilter>();
			// Having nothing to cut gives an empty list, unlike a miss, which returns the
			// original.
			if (meshFilter == null || meshFilter.sharedMesh == null)
			{
				return results;
			}
			Mesh source = meshFilter.sharedMesh;
			Mesh front;
			Mesh back;
			if (!SplitMesh(source, planeInLocalSpace, out front, out back))
			{
				results.Add(gameObject);
				return results;
			}
			results.Add(CreatePiece(front));
			results.Add(CreatePiece(back));
			ISliceHandler[] handlers = GetComponents<ISliceHandler>();
			// With handlers, the original stays alive and is passed to each handler alongside the
			// pieces.
			if (handlers.Length > 0)
			{
				foreach (ISliceHandler handler in handlers)
				{
					handler.handleSlice(results.ToArray(), gameObject);
				}
			}
			else
			{
				Destroy(gameObject);
			}
			return results;
		}

		private GameObject CreatePiece(Mesh mesh)
		{
			// Instantiate copies every component, and the local placement is then copied so each
			// piece sits exactly where the original was.
			GameObject piece = Instantiate(gameObject, transform.parent);
			piece.name = gameObject.name;
			piece.transform.localPosition = transform.localPosition;
			piece.transform.localRotation = transform.localRotation;
			piece.transform.localScale = transform.localScale;
			piece.GetComponent<MeshFilter>().sharedMesh = mesh;
			MeshCollider meshCollider = piece.GetComponent<MeshCollider>();
			if (meshCollider != null)
			{
				// The collider gets the same mesh, so physics matches the piece's shape.
				meshCollider.sharedMesh = mesh;
			}
			return piece;
		}

		/// <summary>
		/// Returns false when no vertex lies beyond MinCutDepth on one side of the plane.
		/// </summary>
		private static bool SplitMesh(Mesh source, Vector4 plane, out Mesh front, out Mesh back)
		{
			front = null;
			back = null;
			Vector3[] vertices = source.vertices;
			Vector3[] normals = source.normals;
			Vector2[] uvs = source.uv;
			int[] triangles = source.triangles;
			bool hasNormals = normals != null && normals.Length == vertices.Length;
			bool hasUVs = uvs != null && uvs.Length == vertices.Length;
			float[] distances = new float[vertices.Length];
			for (int i = 0; i < vertices.Length; i++)
			{
				distances[i] = MuffinSliceCommon.distanceToPlane(plane, vertices[i]);
			}
			// A plane that only touches the mesh (along a face, within rounding) leaves nothing on one side.
			if (!System.Array.Exists(distances, d => d > MinCutDepth) || !System.Array.Exists(distances, d => d < -MinCutDepth))
			{
				return false;
			}
			MeshBuilder frontBuilder = new MeshBuilder(hasNormals, hasUVs);
			MeshBuilder backBuilder = new MeshBuilder(hasNormals, hasUVs);
			List<Vector3> cutPoints = new List<Vector3>();
			// The triangle list is read three indices at a time; leftover indices are ignored.
			for (int t = 0; t + 2 < triangles.Length; t += 3)
			{
				int[] corners = { triangles[t], triangles[t + 1], triangles[t + 2] };
				switch (Classify(distances, corners))
				{
					case PlaneTriResult.PTR_FRONT:
						frontBuilder.AddTriangle(Corner(corners[0]), Corner(corners[1]), Corner(corners[2]));
						break;
					case PlaneTriResult.PTR_BACK:
						backBuilder.AddTriangle(Corner(corners[0]), Corner(corners[1]), Corner(corners[2]));
						break;
					default:
						SplitTriangle(corners, distances, frontBuilder, backBuilder, cutPoints);
						break;
				}
			}
			// Vertices beyond the plane on both sides don't guarantee triangles on both sides when
			// those vertices belong to no triangle, so the result is checked again.
			if (frontBuilder.IsEmpty || backBuilder.IsEmpty)
			{
				return false;
			}
			Vector3 planeNormal = new Vector3(plane.x, plane.y, plane.z);
			// The front piece lies on the positive side, so its cap faces along the negative
			// normal, toward where the back piece was; the back cap faces the other way.
			frontBuilder.AddCap(cutPoints, -planeNormal);
			backBuilder.AddCap(cutPoints, planeNormal);
			front = frontBuilder.ToMesh(source.name);
			back = backBuilder.ToMesh(source.name);
			return true;

			Vertex Corner(int index)
			{
				return new Vertex(vertices[index], hasNormals ? normals[index] : Vector3.zero, hasUVs ? uvs[index] : Vector2.zero);
			}

			void SplitTriangle(int[] corners, float[] dist, MeshBuilder frontSide, MeshBuilder backSide, List<Vector3> cut)
			{
				List<Vertex> frontPolygon = new List<Vertex>();
				List<Vertex> backPolygon = new List<Vertex>();
				for (int i = 0; i < 3; i++)
				{
					int a = corners[i];
					int b = corners[(i + 1) % 3];
					Vertex va = Corner(a);
					// A corner exactly on the plane goes into both polygons.
					if (dist[a] >= 0f)
					{
						frontPolygon.Add(va);
					}
					if (dist[a] <= 0f)
					{
						backPolygon.Add(va);
					}
					if (dist[a] * dist[b] < 0f)
					{
						// Example: a distance of 0.2 at a and -0.1 at b gives f = 0.2 / 0.3 ≈
						// 0.667, so the crossing is two thirds of the way from a to b, where the
						// distance is 0.
						float f = dist[a] / (dist[a] - dist[b]);
						Vertex crossing = Vertex.Lerp(va, Corner(b), f);
						frontPolygon.Add(crossing);
						backPolygon.Add(crossing);
						cut.Add(crossing.position);
					}
				}
				// Corners at (0.2, -0.1, -0.1) give a front triangle and a back quad, which
				// AddPolygon fans into two triangles.
				frontSide.AddPolygon(frontPolygon);
				backSide.AddPolygon(backPolygon);
			}
		}

		private static PlaneTriResult Classify(float[] distances, int[] corners)
		{
			bool anyFront = false;
			bool anyBack = false;
			foreach (int corner in corners)
			{
				// A corner exactly on the plane counts for neither side, so a triangle lying in
				// the plane is classed as front.
				anyFront |= distances[corner] > 0f;
				anyBack |= distances[corner] < 0f;
			}
			if (anyFront && anyBack)
			{
				return PlaneTriResult.PTR_SPLIT;
			}
			return anyBack ? PlaneTriResult.PTR_BACK : PlaneTriResult.PTR_FRONT;
		}

		private struct Vertex
		{
			public Vector3 position;
			public Vector3 normal;
			public Vector2 uv;

			public Vertex(Vector3 position, Vector3 normal, Vector2 uv)
			{
				this.position = position;
				this.normal = normal;
				this.uv = uv;
			}

			public static Vertex Lerp(Vertex a, Vertex b, float t)
			{
				// The normal is renormalised after blending; positions and UVs blend by the same
				// fraction.
				return new Vertex(Vector3.Lerp(a.position, b.position, t), Vector3.Lerp(a.normal, b.normal, t).normalized, Vector2.Lerp(a.uv, b.uv, t));
			}
		}

		private class MeshBuilder
		{
			private readonly List<Vector3> positions = new List<Vector3>();
			private readonly List<Vector3> normals = new List<Vector3>();
			private readonly List<Vector2> uvs = new List<Vector2>();
			private readonly List<int> triangles = new List<int>();
			private readonly bool withNormals;
			private readonly bool withUVs;

			public MeshBuilder(bool withNormals, bool withUVs)
			{
				this.withNormals = withNormals;
				this.withUVs = withUVs;
			}

			public bool IsEmpty
			{
				get
				{
					// Vertices are never shared: every triangle adds three new ones.
					return triangles.Count == 0;
				}
			}

			public void AddTriangle(Vertex a, Vertex b, Vertex c)
			{
				triangles.Add(AddVertex(a));
				triangles.Add(AddVertex(b));
				triangles.Add(AddVertex(c));
			}

			public void AddPolygon(List<Vertex> polygon)
			{
				for (int i = 1; i + 1 < polygon.Count; i++)
				{
					AddTriangle(polygon[0], polygon[i], polygon[i + 1]);
				}
			}

			/// <summary>
			/// Closes the cut face with a fan around the centre of the cut points, facing outward.
			/// </summary>
			public void AddCap(List<Vector3> cutPoints, Vector3 outward)
			{
				if (cutPoints.Count < 3)
				{
					return;
				}
				VectorAccumulator accumulator = new VectorAccumulator();
				foreach (Vector3 point in cutPoints)
				{
					accumulator.addFigure(point);
				}
				Vector3 centre = accumulator.mean;
				// Up is crossed with the outward normal unless the normal is nearly vertical,
				// where that cross product would be near zero, so right is used instead; axisX and
				// axisY then span the cap plane.
				Vector3 axisX = Vector3.Cross(outward, Mathf.Abs(outward.y) < 0.9f ? Vector3.up : Vector3.right).normalized;
				Vector3 axisY = Vector3.Cross(outward, axisX);
				List<Vector3> ring = new List<Vector3>(cutPoints);
				// Sorting by angle around the centre puts the cut points in order around the ring.
				ring.Sort((p, q) => Angle(p).CompareTo(Angle(q)));
				for (int i = 0; i < ring.Count; i++)
				{
					Vector3 p = ring[i];
					Vector3 q = ring[(i + 1) % ring.Count];
					// All cap vertices use the outward normal; the centre maps to UV (0.5, 0.5)
					// and the rim points to (0, 0).
					Vertex vc = new Vertex(centre, outward, new Vector2(0.5f, 0.5f));
					Vertex vp = new Vertex(p, outward, Vector2.zero);
					Vertex vq = new Vertex(q, outward, Vector2.zero);
					// Unity treats clockwise triangles as front-facing, so each fan triangle's
					// winding is flipped when needed so that it faces outward.
					if (Vector3.Dot(Vector3.Cross(p - centre, q - centre), outward) >= 0f)
					{
						AddTriangle(vc, vq, vp);
					}
					else
					{
						AddTriangle(vc, vp, vq);
					}
				}

				float Angle(Vector3 point)
				{
					Vector3 offset = point - centre;
					return Mathf.Atan2(Vector3.Dot(offset, axisY), Vector3.Dot(offset, axisX));
				}
			}

			private int AddVertex(Vertex vertex)
			{
				positions.Add(vertex.position);
				normals.Add(vertex.normal);
				uvs.Add(vertex.uv);
				return positions.Count - 1;
			}

			public Mesh ToMesh(string name)
			{
				Mesh mesh = new Mesh();
				mesh.name = name;
				// Vertices are assigned before triangles, because Unity rejects triangle indices
				// beyond the current vertex count.
				mesh.vertices = positions.ToArray();
				if (withNormals)
				{
					mesh.normals = normals.ToArray();
				}
				if (withUVs)
				{
					mesh.uv = uvs.ToArray();
				}
				mesh.triangles = triangles.ToArray();
				mesh.RecalculateBounds();
				// Normals are recalculated only when the source had none; otherwise the copied and
				// interpolated normals are kept.
				if (!withNormals)
				{
					mesh.RecalculateNormals();
				}
				return mesh;
			}
		}
	}
}
