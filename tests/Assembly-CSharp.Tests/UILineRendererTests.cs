/*
 * Tests two UI components through the engine. A mesh-modifier on the line renderer's object
 * records the triangles the renderer builds. The screenshot mask is checked against a render
 * texture filled with a known colour. Each test resets the engine loop first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

[Collection("Engine")]
public class UILineRendererTests
{
	private class MeshReader : MonoBehaviour, IMeshModifier
	{
		public readonly List<UIVertex> Vertices = new List<UIVertex>();

		/// <summary>
		/// Copies the whole triangle stream, six vertices per quad, replacing what the last rebuild
		/// left.
		/// </summary>
		public void ModifyMesh(VertexHelper verts)
		{
			Vertices.Clear();
			var stream = new List<UIVertex>();
			verts.GetUIVertexStream(stream);
			Vertices.AddRange(stream);
		}
	}

	[Fact]
	public void EachPairOfPointsGetsASegmentOfTheLinesThickness()
	{
		EngineLoop.Reset();
		var graph = new GameObject("Graph", typeof(RectTransform));
		var line = graph.AddComponent<UILineRenderer>();
		var reader = graph.AddComponent<MeshReader>();

		line.Points = new[] { new Vector2(0f, 0f), new Vector2(10f, 0f), new Vector2(10f, 10f) };
		Canvas.ForceUpdateCanvases();

		// Each segment of (0,0), (10,0), (10,10) is one quad. The horizontal one sits one unit
		// either side of y=0, and the vertical one one unit either side of x=10.
		Assert.Equal(2 * 6, reader.Vertices.Count);
		Assert.Equal(new Vector3(0f, -1f, 0f), reader.Vertices[0].position);
		Assert.Equal(new Vector3(10f, 1f, 0f), reader.Vertices[2].position);
		Assert.Equal(new Vector3(11f, 0f, 0f), reader.Vertices[6].position);
		Assert.Equal(new Vector3(9f, 10f, 0f), reader.Vertices[8].position);

		line.Points = new[] { new Vector2(0f, 0f), new Vector2(1f, 1f), new Vector2(2f, 4f), new Vector2(3f, 9f), new Vector2(4f, 16f) };
		Canvas.ForceUpdateCanvases();

		Assert.Equal(4 * 6, reader.Vertices.Count);
		// Vertices 18 and 19 straddle the last segment's start (3,9), and 20 and 22 its end
		// (4,16).
		Assert.Equal(3f, (reader.Vertices[18].position + reader.Vertices[19].position).x / 2f, 3);
		Assert.Equal(16f, (reader.Vertices[20].position + reader.Vertices[22].position).y / 2f, 3);
	}

	[Fact]
	public void TheScreenshotMaskShowsWhatIsOnTheScreenAtEachSnapshot()
	{
		EngineLoop.Reset();
		var mask = new GameObject("Mask", typeof(RectTransform), typeof(RawImage)).AddComponent<GUIScreenshotMask>();
		var screen = new RenderTexture(Screen.width, Screen.height, 24);
		// The previous active texture is restored in finally, even when an assertion fails.
		RenderTexture previous = RenderTexture.active;
		RenderTexture.active = screen;
		try
		{
			// Two colours in turn show that each snapshot takes the current frame, not a kept one.
			foreach (Color shown in new[] { Color.red, Color.blue })
			{
				var frame = new Texture2D(1, 1);
				frame.SetPixel(0, 0, shown);
				frame.Apply();
				Graphics.Blit(frame, screen);

				mask.CreateSnapshot(true);

				Assert.Equal(shown, mask.Snapshot.GetPixel(Screen.width / 2, Screen.height / 2));
				Assert.Same(mask.Snapshot, mask.GetComponent<RawImage>().texture);
			}
		}
		finally
		{
			RenderTexture.active = previous;
		}
	}
}
