// Stand-in for the cakeslice outline effect: Outline components mark renderers, OutlineEffect keeps its settings; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace cakeslice
{
	public class Outline : MonoBehaviour
	{
		public int color;
		public bool eraseRenderer;

		public Renderer Renderer => GetComponent<Renderer>();

		private void OnEnable()
		{
			OutlineEffect.Outlines.Add(this);
		}

		private void OnDisable()
		{
			OutlineEffect.Outlines.Remove(this);
		}
	}

	public class OutlineEffect : MonoBehaviour
	{
		/// <summary>The enabled outlines the effect would draw.</summary>
		public static readonly HashSet<Outline> Outlines = new HashSet<Outline>();

		public float lineThickness = 1.25f;
		public float lineIntensity = 0.5f;
		public float fillAmount = 0.2f;
		public Color lineColor0 = Color.red;
		public Color lineColor1 = Color.green;
		public Color lineColor2 = Color.blue;
		public bool additiveRendering;
		public bool backfaceCulling = true;
		public bool cornerOutlines;
		public bool addLinesBetweenColors;
		public bool scaleWithScreenSize = true;
		public float alphaCutoff = 0.5f;
		public bool flipY;
		public Camera sourceCamera;
	}
}
