// Stand-in for the cakeslice outline effect: Outline components mark renderers, OutlineEffect keeps its settings; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace cakeslice
{
	public class Outline : MonoBehaviour
	{
		public int color;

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
		public float fillAmount = 0.2f;
		public float alphaCutoff = 0.5f;
		public bool flipY;
	}
}
