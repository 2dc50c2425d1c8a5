// Stand-in for the Unity engine: Terrain keeps a real heightmap (TerrainData) and samples heights and normals from it; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// Heights are kept normalized (0..1) on a square grid and scaled by size.y, as in Unity.
	public sealed class TerrainData : Object
	{
		private float[,] heights = new float[33, 33];
		private Vector3 terrainSize = new Vector3(1000f, 600f, 1000f);

		public int heightmapResolution
		{
			get { return heights.GetLength(0); }
			set
			{
				int resolution = Math.Max(33, Math.Min(4097, value));
				heights = new float[resolution, resolution];
			}
		}

		public Vector3 size
		{
			get { return terrainSize; }
			set { terrainSize = value; }
		}

		public Vector3 heightmapScale
		{
			get
			{
				int r = heightmapResolution - 1;
				return new Vector3(terrainSize.x / r, terrainSize.y, terrainSize.z / r);
			}
		}

		public Bounds bounds
		{
			get
			{
				float max = 0f;
				foreach (float h in heights)
				{
					max = Math.Max(max, h);
				}
				Vector3 s = new Vector3(terrainSize.x, max * terrainSize.y, terrainSize.z);
				return new Bounds(s * 0.5f, s);
			}
		}

		/// Height in world units at a heightmap sample.
		public float GetHeight(int x, int y)
		{
			int r = heightmapResolution;
			x = Math.Max(0, Math.Min(r - 1, x));
			y = Math.Max(0, Math.Min(r - 1, y));
			return heights[y, x] * terrainSize.y;
		}

		/// <summary>
		/// There is no range check here, so a block past the heightmap edge fails with the array's
		/// IndexOutOfRangeException, whereas Unity checks the range itself.
		/// </summary>
		public float[,] GetHeights(int xBase, int yBase, int width, int height)
		{
			float[,] result = new float[height, width];
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					result[y, x] = heights[yBase + y, xBase + x];
				}
			}
			return result;
		}

		public void SetHeights(int xBase, int yBase, float[,] heights)
		{
			for (int y = 0; y < heights.GetLength(0); y++)
			{
				for (int x = 0; x < heights.GetLength(1); x++)
				{
					this.heights[yBase + y, xBase + x] = Math.Max(0f, Math.Min(1f, heights[y, x]));
				}
			}
		}

		/// Bilinear height in world units at normalized coordinates (0..1 over the terrain).
		public float GetInterpolatedHeight(float x, float y)
		{
			int r = heightmapResolution - 1;
			float fx = Math.Max(0f, Math.Min(1f, x)) * r;
			float fy = Math.Max(0f, Math.Min(1f, y)) * r;
			int x0 = Math.Min(r - 1, (int)fx);
			int y0 = Math.Min(r - 1, (int)fy);
			float tx = fx - x0;
			float ty = fy - y0;
			float h0 = heights[y0, x0] + (heights[y0, x0 + 1] - heights[y0, x0]) * tx;
			float h1 = heights[y0 + 1, x0] + (heights[y0 + 1, x0 + 1] - heights[y0 + 1, x0]) * tx;
			return (h0 + (h1 - h0) * ty) * terrainSize.y;
		}

		/// Surface normal from the height slopes at normalized coordinates.
		public Vector3 GetInterpolatedNormal(float x, float y)
		{
			int r = heightmapResolution - 1;
			float step = 1f / r;
			float dx = (GetInterpolatedHeight(x + step, y) - GetInterpolatedHeight(x - step, y)) / (2f * step * terrainSize.x);
			float dz = (GetInterpolatedHeight(x, y + step) - GetInterpolatedHeight(x, y - step)) / (2f * step * terrainSize.z);
			return new Vector3(-dx, 1f, -dz).normalized;
		}

		public float GetSteepness(float x, float y)
		{
			return Vector3.Angle(GetInterpolatedNormal(x, y), Vector3.up);
		}
	}

	public sealed class Terrain : Behaviour
	{
		public TerrainData terrainData { get; set; }
		public bool drawHeightmap { get; set; } = true;
		public bool drawTreesAndFoliage { get; set; } = true;
		public float basemapDistance { get; set; } = 1000f;
		public float detailObjectDistance { get; set; } = 80f;
		public float treeDistance { get; set; } = 5000f;
		public float heightmapPixelError { get; set; } = 5f;
		public Material materialTemplate { get; set; }
		public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.TwoSided;

		public static Terrain activeTerrain
		{
			get
			{
				Terrain[] all = activeTerrains;
				return all.Length > 0 ? all[0] : null;
			}
		}

		public static Terrain[] activeTerrains
		{
			get { return FindObjectsOfType<Terrain>(); }
		}

		public Vector3 GetPosition()
		{
			return this.transform.position;
		}

		/// Height of the surface under worldPosition, relative to the terrain's own position.
		public float SampleHeight(Vector3 worldPosition)
		{
			if (terrainData == null)
			{
				return 0f;
			}
			Vector3 local = worldPosition - this.transform.position;
			Vector3 s = terrainData.size;
			return terrainData.GetInterpolatedHeight(s.x > 0f ? local.x / s.x : 0f, s.z > 0f ? local.z / s.z : 0f);
		}

		/// <summary>
		/// Empty in this stub, whereas Unity pushes pending terrain changes to rendering.
		/// </summary>
		public void Flush()
		{
		}
	}

}
