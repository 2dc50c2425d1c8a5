// Stand-in for the Unity engine: Canvas, CanvasGroup and CanvasRenderer keep the state callers set, render
// nothing; RectTransformUtility maps screen points onto rect transforms from their stored placement.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay,
		ScreenSpaceCamera,
		WorldSpace
	}

	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}

	public enum FontStyle
	{
		Normal,
		Bold,
		Italic,
		BoldAndItalic
	}

	public enum HorizontalWrapMode
	{
		Wrap,
		Overflow
	}

	public enum VerticalWrapMode
	{
		Truncate,
		Overflow
	}

	/// A font asset: its name and size; there are no glyphs to draw.
	public class Font : Object
	{
		public Font()
		{
		}

		public Font(string name)
		{
			this.name = name;
		}

		public int fontSize { get; set; } = 16;
	}

	/// The root of a UI tree. A screen-space canvas (overlay or camera) is laid out in screen pixels: its
	/// rect covers the screen, divided by the scale factor.
	public class Canvas : Behaviour
	{
		public static event Action willRenderCanvases;

		private RenderMode mode = RenderMode.ScreenSpaceOverlay;
		private float scale = 1f;

		public RenderMode renderMode
		{
			get
			{
				return mode;
			}
			set
			{
				mode = value;
				FitToScreen();
			}
		}

		public Camera worldCamera { get; set; }

		public int sortingOrder { get; set; }

		public bool overrideSorting { get; set; }

		public int sortingLayerID { get; set; }

		public float referencePixelsPerUnit { get; set; } = 100f;

		public float scaleFactor
		{
			get
			{
				return scale;
			}
			set
			{
				scale = Mathf.Max(0.0001f, value);
				FitToScreen();
			}
		}

		public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;

		public Canvas rootCanvas
		{
			get
			{
				Canvas root = this;
				for (Transform t = transform.parent; t != null; t = t.parent)
				{
					Canvas c = t.GetComponent<Canvas>();
					if (c != null)
					{
						root = c;
					}
				}
				return root;
			}
		}

		public Rect pixelRect => new Rect(0f, 0f, Screen.width, Screen.height);

		/// A root screen-space canvas covers the screen: centred on it, sized to it, scaled by the scale factor.
		internal void FitToScreen()
		{
			RectTransform rt = transform as RectTransform;
			if (rt == null || mode == RenderMode.WorldSpace || !isRootCanvas)
			{
				return;
			}
			rt.anchorMin = Vector2.zero;
			rt.anchorMax = Vector2.zero;
			rt.pivot = new Vector2(0.5f, 0.5f);
			rt.sizeDelta = new Vector2(Screen.width / scale, Screen.height / scale);
			rt.localScale = new Vector3(scale, scale, scale);
			rt.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
		}

		/// Runs the layout rebuilds that were asked for, then tells the listeners the canvases are about to render.
		public static void ForceUpdateCanvases()
		{
			UI.LayoutRebuilder.RebuildPending();
			UI.Graphic.RebuildDirty();
			willRenderCanvases?.Invoke();
		}
	}

	public class CanvasGroup : Behaviour
	{
		private float alphaValue = 1f;

		public float alpha
		{
			get
			{
				return alphaValue;
			}
			set
			{
				alphaValue = Mathf.Clamp01(value);
			}
		}

		public bool interactable { get; set; } = true;

		public bool blocksRaycasts { get; set; } = true;

		public bool ignoreParentGroups { get; set; }

		/// Walks up from a transform through the enabled groups until one ignores its parents; false when
		/// one of them says no.
		internal static bool Allows(Transform from, Func<CanvasGroup, bool> test)
		{
			for (Transform t = from; t != null; t = t.parent)
			{
				foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
				{
					if (!group.enabled)
					{
						continue;
					}
					if (!test(group))
					{
						return false;
					}
					if (group.ignoreParentGroups)
					{
						return true;
					}
				}
			}
			return true;
		}
	}

	/// What a graphic hands to the renderer: a colour, an alpha and materials, kept for reading back.
	public class CanvasRenderer : Component
	{
		private Color color = Color.white;
		private readonly List<Material> materials = new List<Material>();

		public bool cull { get; set; }

		public int materialCount
		{
			get
			{
				return materials.Count;
			}
			set
			{
				while (materials.Count < value)
				{
					materials.Add(null);
				}
				if (materials.Count > value)
				{
					materials.RemoveRange(value, materials.Count - value);
				}
			}
		}

		public void SetColor(Color color)
		{
			this.color = color;
		}

		public Color GetColor()
		{
			return color;
		}

		public void SetAlpha(float alpha)
		{
			color.a = alpha;
		}

		public float GetAlpha()
		{
			return color.a;
		}

		public void SetMaterial(Material material, int index)
		{
			if (materialCount <= index)
			{
				materialCount = index + 1;
			}
			materials[index] = material;
		}

		public Material GetMaterial(int index = 0)
		{
			return index < materials.Count ? materials[index] : null;
		}

		public void Clear()
		{
			materials.Clear();
		}
	}

	public static class RectTransformUtility
	{
		/// Overlay canvases live in screen pixels, so without a camera the ray runs straight into the screen.
		public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
		{
			if (cam != null)
			{
				return cam.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0f));
			}
			return new Ray(new Vector3(screenPos.x, screenPos.y, -100f), Vector3.forward);
		}

		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector3.zero;
			Ray ray = ScreenPointToRay(cam, screenPoint);
			Plane plane = new Plane(rect.rotation * Vector3.back, rect.position);
			float enter;
			if (!plane.Raycast(ray, out enter))
			{
				return false;
			}
			worldPoint = ray.GetPoint(enter);
			return true;
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Vector3 worldPoint;
			if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out worldPoint))
			{
				return false;
			}
			Vector3 local = rect.InverseTransformPoint(worldPoint);
			localPoint = new Vector2(local.x, local.y);
			return true;
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
		{
			return RectangleContainsScreenPoint(rect, screenPoint, null);
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector2 localPoint;
			return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out localPoint) && rect.rect.Contains(localPoint);
		}

		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null)
			{
				return new Vector2(worldPoint.x, worldPoint.y);
			}
			Vector3 screen = cam.WorldToScreenPoint(worldPoint);
			return new Vector2(screen.x, screen.y);
		}
	}
}
