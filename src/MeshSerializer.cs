/*
 * Turns a mesh into a byte array and back using one fixed layout: a version int, the name,
 * length-prefixed arrays of vertices, normals, tangents and the first uv set, then the submesh
 * count and each submesh's triangle indices. ReadMesh must read fields in exactly the order
 * WriteMesh writes them, since nothing in the stream marks where one field ends.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// Writes a mesh into bytes for saves and reads it back: vertices, normals, optionally tangents,
/// the first uv set and the triangles of every submesh.
/// </summary>
public static class MeshSerializer
{
	private const int Version = 1;

	public static byte[] WriteMesh(Mesh mesh, bool saveTangents = false)
	{
		using (MemoryStream stream = new MemoryStream())
		using (BinaryWriter writer = new BinaryWriter(stream))
		{
			writer.Write(Version);
			writer.Write(mesh.name ?? string.Empty);

			Vector3[] vertices = mesh.vertices ?? new Vector3[0];
			Vector3[] normals = mesh.normals ?? new Vector3[0];
			// When tangents are not requested a zero count is still written, so the reader always
			// finds the count in the same place.
			Vector4[] tangents = saveTangents && mesh.tangents != null ? mesh.tangents : new Vector4[0];
			Vector2[] uv = mesh.uv ?? new Vector2[0];

			writer.Write(vertices.Length);
			foreach (Vector3 v in vertices)
			{
				WriteVector3(writer, v);
			}
			writer.Write(normals.Length);
			foreach (Vector3 n in normals)
			{
				WriteVector3(writer, n);
			}
			writer.Write(tangents.Length);
			foreach (Vector4 t in tangents)
			{
				writer.Write(t.x);
				writer.Write(t.y);
				writer.Write(t.z);
				writer.Write(t.w);
			}
			writer.Write(uv.Length);
			foreach (Vector2 u in uv)
			{
				writer.Write(u.x);
				writer.Write(u.y);
			}

			int subMeshCount = mesh.subMeshCount;
			writer.Write(subMeshCount);
			for (int i = 0; i < subMeshCount; i++)
			{
				// Each submesh's index count goes before its indices; two submeshes with 6 and 3
				// indices write 2, then 6 and six ints, then 3 and three ints.
				int[] triangles = mesh.GetTriangles(i) ?? new int[0];
				writer.Write(triangles.Length);
				foreach (int index in triangles)
				{
					writer.Write(index);
				}
			}

			writer.Flush();
			return stream.ToArray();
		}
	}

	public static Mesh ReadMesh(byte[] bytes)
	{
		if (bytes == null || bytes.Length == 0)
		{
			return null;
		}

		using (MemoryStream stream = new MemoryStream(bytes))
		using (BinaryReader reader = new BinaryReader(stream))
		{
			// The version is read only to move past it; its value does not change how the rest is
			// read.
			reader.ReadInt32();
			Mesh mesh = new Mesh();
			mesh.name = reader.ReadString();

			Vector3[] vertices = new Vector3[reader.ReadInt32()];
			for (int i = 0; i < vertices.Length; i++)
			{
				vertices[i] = ReadVector3(reader);
			}
			mesh.vertices = vertices;

			Vector3[] normals = new Vector3[reader.ReadInt32()];
			for (int i = 0; i < normals.Length; i++)
			{
				normals[i] = ReadVector3(reader);
			}
			// Channels with a count of 0 are not assigned, so the mesh is left without them.
			if (normals.Length > 0)
			{
				mesh.normals = normals;
			}

			Vector4[] tangents = new Vector4[reader.ReadInt32()];
			for (int i = 0; i < tangents.Length; i++)
			{
				tangents[i] = new Vector4(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
			}
			if (tangents.Length > 0)
			{
				mesh.tangents = tangents;
			}

			Vector2[] uv = new Vector2[reader.ReadInt32()];
			for (int i = 0; i < uv.Length; i++)
			{
				uv[i] = new Vector2(reader.ReadSingle(), reader.ReadSingle());
			}
			if (uv.Length > 0)
			{
				mesh.uv = uv;
			}

			int subMeshCount = reader.ReadInt32();
			// The submesh count is set first because SetTriangles takes a submesh index that must
			// be below it.
			mesh.subMeshCount = subMeshCount;
			for (int s = 0; s < subMeshCount; s++)
			{
				int[] triangles = new int[reader.ReadInt32()];
				for (int i = 0; i < triangles.Length; i++)
				{
					triangles[i] = reader.ReadInt32();
				}
				mesh.SetTriangles(triangles, s);
			}

			// Bounds are not stored, so they are recomputed from the loaded vertices.
			mesh.RecalculateBounds();
			return mesh;
		}
	}

	private static void WriteVector3(BinaryWriter writer, Vector3 v)
	{
		writer.Write(v.x);
		writer.Write(v.y);
		writer.Write(v.z);
	}

	private static Vector3 ReadVector3(BinaryReader reader)
	{
		return new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
	}
}
