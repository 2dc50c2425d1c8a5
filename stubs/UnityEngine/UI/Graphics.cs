// Stand-in for the Unity engine: UI graphics (Image, RawImage, Text, masks, mesh effects) keep what callers set
// and read it back; their mesh is a plain quad built on a canvas update, and nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public interface IMeshModifier
	{
		void ModifyMesh(VertexHelper verts);
	}

	public struct UIVertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Vector4 tangent;
		public Color32 color;
		public Vector4 uv0;
		public Vector4 uv1;
		public Vector4 uv2;
		public Vector4 uv3;

		public static UIVertex simpleVert = new UIVertex
		{
			position = Vector3.zero,
			normal = Vector3.back,
			tangent = new Vector4(1f, 0f, 0f, -1f),
			color = new Color32(255, 255, 255, 255),
			uv0 = Vector4.zero,
			uv1 = Vector4.zero,
			uv2 = Vector4.zero,
			uv3 = Vector4.zero
		};
	}

	/// The vertices and triangles of a graphic, which mesh effects read and change.
	public class VertexHelper : IDisposable
	{
		private readonly List<UIVertex> vertices = new List<UIVertex>();
		private readonly List<int> indices = new List<int>();

		public int currentVertCount => vertices.Count;

		public int currentIndexCount => indices.Count;

		public void Clear()
		{
			vertices.Clear();
			indices.Clear();
		}

		public void PopulateUIVertex(ref UIVertex vertex, int i)
		{
			vertex = vertices[i];
		}

		public void SetUIVertex(UIVertex vertex, int i)
		{
			vertices[i] = vertex;
		}

		public void AddVert(UIVertex v)
		{
			vertices.Add(v);
		}

		public void AddVert(Vector3 position, Color32 color, Vector4 uv0)
		{
			UIVertex v = UIVertex.simpleVert;
			v.position = position;
			v.color = color;
			v.uv0 = uv0;
			vertices.Add(v);
		}

		public void AddTriangle(int idx0, int idx1, int idx2)
		{
			indices.Add(idx0);
			indices.Add(idx1);
			indices.Add(idx2);
		}

		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			foreach (int i in indices)
			{
				stream.Add(vertices[i]);
			}
		}

		public void AddUIVertexTriangleStream(List<UIVertex> verts)
		{
			for (int i = 0; i + 2 < verts.Count; i += 3)
			{
				int start = vertices.Count;
				vertices.Add(verts[i]);
				vertices.Add(verts[i + 1]);
				vertices.Add(verts[i + 2]);
				AddTriangle(start, start + 1, start + 2);
			}
		}

		public void Dispose()
		{
			Clear();
		}
	}

	/// The base of every UI graphic. Changes mark it dirty; Canvas.ForceUpdateCanvases rebuilds the dirty
	/// ones (their mesh, passed through the mesh effects on the object).
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		private static readonly HashSet<Graphic> dirtyGraphics = new HashSet<Graphic>();

		[SerializeField]
		private Material m_Material;

		[SerializeField]
		private Color m_Color = Color.white;

		[SerializeField]
		private bool m_RaycastTarget = true;

		private CanvasRenderer cachedCanvasRenderer;
		private UnityAction dirtyLayoutCallback;
		private Coroutine fadeRoutine;
		private readonly VertexHelper mesh = new VertexHelper();

		public static Material defaultGraphicMaterial { get; set; }

		public virtual Color color
		{
			get
			{
				return m_Color;
			}
			set
			{
				if (m_Color != value)
				{
					m_Color = value;
					SetVerticesDirty();
				}
			}
		}

		public virtual bool raycastTarget
		{
			get
			{
				return m_RaycastTarget;
			}
			set
			{
				m_RaycastTarget = value;
			}
		}

		public RectTransform rectTransform => transform as RectTransform;

		/// The nearest enabled canvas above (or on) this object.
		public Canvas canvas
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Canvas c = t.GetComponent<Canvas>();
					if (c != null && c.enabled)
					{
						return c;
					}
				}
				return null;
			}
		}

		public CanvasRenderer canvasRenderer
		{
			get
			{
				if (cachedCanvasRenderer == null)
				{
					cachedCanvasRenderer = GetComponent<CanvasRenderer>();
					if (cachedCanvasRenderer == null)
					{
						cachedCanvasRenderer = gameObject.AddComponent<CanvasRenderer>();
					}
				}
				return cachedCanvasRenderer;
			}
		}

		public virtual Material defaultMaterial => defaultGraphicMaterial;

		public virtual Material material
		{
			get
			{
				return m_Material != null ? m_Material : defaultMaterial;
			}
			set
			{
				if (m_Material != value)
				{
					m_Material = value;
					SetMaterialDirty();
				}
			}
		}

		public virtual Material materialForRendering => material;

		/// <summary>
		/// Unity's base graphic returns a plain white texture here; this stub returns null.
		/// </summary>
		public virtual Texture mainTexture => null;

		/// Order of this graphic among the graphics of its canvas (later ones are drawn on top).
		public int depth
		{
			get
			{
				// Unity reads the canvas renderer's absolute depth, which is -1 until the graphic
				// is drawn; this stub takes the index among the canvas's graphics in hierarchy
				// order, so graphics A, B, C under one canvas give C a depth of 2.
				Canvas c = canvas;
				if (c == null)
				{
					return -1;
				}
				return Array.IndexOf(c.GetComponentsInChildren<Graphic>(), this);
			}
		}

		public virtual void SetAllDirty()
		{
			SetLayoutDirty();
			SetVerticesDirty();
			SetMaterialDirty();
		}

		public virtual void SetLayoutDirty()
		{
			if (rectTransform != null)
			{
				LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
			}
			dirtyLayoutCallback?.Invoke();
		}

		public virtual void SetVerticesDirty()
		{
			dirtyGraphics.Add(this);
		}

		public virtual void SetMaterialDirty()
		{
			dirtyGraphics.Add(this);
		}

		public void RegisterDirtyLayoutCallback(UnityAction action)
		{
			dirtyLayoutCallback += action;
		}

		public void UnregisterDirtyLayoutCallback(UnityAction action)
		{
			dirtyLayoutCallback -= action;
		}

		/// Builds the mesh and lets every enabled mesh effect on the object change it.
		public virtual void Rebuild()
		{
			if (this == null || rectTransform == null)
			{
				return;
			}
			OnPopulateMesh(mesh);
			foreach (Component component in GetComponents<Component>())
			{
				if (component is IMeshModifier modifier && (!(component is Behaviour b) || b.enabled))
				{
					modifier.ModifyMesh(mesh);
				}
			}
			// Unity also hands the finished mesh to the canvas renderer; this stub passes only the
			// material, so the mesh built above stays on the graphic.
			canvasRenderer.SetMaterial(materialForRendering, 0);
		}

		internal static void ClearAll()
		{
			dirtyGraphics.Clear();
		}

		internal static void RebuildDirty()
		{
			Graphic[] pending = new Graphic[dirtyGraphics.Count];
			dirtyGraphics.CopyTo(pending);
			dirtyGraphics.Clear();
			foreach (Graphic g in pending)
			{
				if (g != null && g.IsActive())
				{
					g.Rebuild();
				}
			}
		}

		/// A quad covering the rect in this graphic's colour.
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			Rect r = rectTransform.rect;
			Color32 c = color;
			vh.Clear();
			vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector4(0f, 0f));
			vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector4(0f, 1f));
			vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector4(1f, 1f));
			vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector4(1f, 0f));
			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(2, 3, 0);
		}

		public virtual void SetNativeSize()
		{
		}

		/// False when a canvas group above stops raycasts.
		public virtual bool Raycast(Vector2 sp, Camera eventCamera)
		{
			// Unity walks up the hierarchy and asks every raycast filter on the way, such as a
			// mask or an Image's alpha threshold, besides the canvas groups; this stub checks
			// canvas groups only, and GraphicRaycaster tests masks itself.
			return isActiveAndEnabled && CanvasGroup.Allows(transform, g => g.blocksRaycasts);
		}

		/// Fades the renderer's colour (not the graphic's colour) to the target over the duration.
		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
			CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
		}

		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
		{
			if (!useRGB && !useAlpha)
			{
				return;
			}
			Color start = canvasRenderer.GetColor();
			Color target = new Color(useRGB ? targetColor.r : start.r, useRGB ? targetColor.g : start.g, useRGB ? targetColor.b : start.b, useAlpha ? targetColor.a : start.a);
			if (fadeRoutine != null)
			{
				StopCoroutine(fadeRoutine);
				fadeRoutine = null;
			}
			if (duration <= 0f || !isActiveAndEnabled)
			{
				canvasRenderer.SetColor(target);
				return;
			}
			fadeRoutine = StartCoroutine(Fade(start, target, duration, ignoreTimeScale));
		}

		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			CrossFadeColor(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);
		}

		private IEnumerator Fade(Color from, Color to, float duration, bool ignoreTimeScale)
		{
			float elapsed = 0f;
			while (elapsed < duration)
			{
				elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
				canvasRenderer.SetColor(Color.Lerp(from, to, Mathf.Clamp01(elapsed / duration)));
				yield return null;
			}
			fadeRoutine = null;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetAllDirty();
		}

		protected override void OnDisable()
		{
			dirtyGraphics.Remove(this);
			if (rectTransform != null)
			{
				LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
			}
			base.OnDisable();
		}

		protected override void OnRectTransformDimensionsChange()
		{
			SetVerticesDirty();
		}

		protected override void OnTransformParentChanged()
		{
			SetAllDirty();
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
		[SerializeField]
		private bool m_Maskable = true;

		public bool maskable
		{
			get
			{
				return m_Maskable;
			}
			set
			{
				m_Maskable = value;
			}
		}
	}

	public class Image : MaskableGraphic, ILayoutElement
	{
		public enum Type
		{
			Simple,
			Sliced,
			Tiled,
			Filled
		}

		public enum FillMethod
		{
			Horizontal,
			Vertical,
			Radial90,
			Radial180,
			Radial360
		}

		[SerializeField]
		private Sprite m_Sprite;

		private Sprite overrideSpriteValue;

		[SerializeField]
		private Type m_Type;

		[SerializeField]
		private bool m_PreserveAspect;

		[SerializeField]
		private bool m_FillCenter = true;

		[SerializeField]
		private FillMethod m_FillMethod = FillMethod.Radial360;

		[SerializeField]
		private float m_FillAmount = 1f;

		[SerializeField]
		private bool m_FillClockwise = true;

		[SerializeField]
		private int m_FillOrigin;

		[SerializeField]
		private float m_PixelsPerUnitMultiplier = 1f;

		public Sprite sprite
		{
			get
			{
				return m_Sprite;
			}
			set
			{
				if (m_Sprite != value)
				{
					m_Sprite = value;
					SetAllDirty();
				}
			}
		}

		/// Shown instead of the sprite while set (a selectable's sprite swap uses it).
		public Sprite overrideSprite
		{
			get
			{
				return overrideSpriteValue != null ? overrideSpriteValue : sprite;
			}
			set
			{
				if (overrideSpriteValue != value)
				{
					overrideSpriteValue = value;
					SetAllDirty();
				}
			}
		}

		/// <summary>
		/// The type, fill and aspect settings only mark the vertices dirty: this stub always builds
		/// the base quad, where Unity builds sliced, tiled, filled or aspect-kept geometry from
		/// them.
		/// </summary>
		public Type type
		{
			get
			{
				return m_Type;
			}
			set
			{
				if (m_Type != value)
				{
					m_Type = value;
					SetVerticesDirty();
				}
			}
		}

		public bool preserveAspect
		{
			get
			{
				return m_PreserveAspect;
			}
			set
			{
				m_PreserveAspect = value;
				SetVerticesDirty();
			}
		}

		public bool fillCenter
		{
			get
			{
				return m_FillCenter;
			}
			set
			{
				m_FillCenter = value;
				SetVerticesDirty();
			}
		}

		public FillMethod fillMethod
		{
			get
			{
				return m_FillMethod;
			}
			set
			{
				if (m_FillMethod != value)
				{
					m_FillMethod = value;
					m_FillOrigin = 0;
					SetVerticesDirty();
				}
			}
		}

		public float fillAmount
		{
			get
			{
				return m_FillAmount;
			}
			set
			{
				float clamped = Mathf.Clamp01(value);
				if (m_FillAmount != clamped)
				{
					m_FillAmount = clamped;
					SetVerticesDirty();
				}
			}
		}

		public bool fillClockwise
		{
			get
			{
				return m_FillClockwise;
			}
			set
			{
				m_FillClockwise = value;
				SetVerticesDirty();
			}
		}

		public int fillOrigin
		{
			get
			{
				return m_FillOrigin;
			}
			set
			{
				m_FillOrigin = value;
				SetVerticesDirty();
			}
		}

		/// <summary>
		/// Only stored: Unity rejects raycasts on sprite pixels whose alpha is below this
		/// threshold, while this stub's raycasts never read it.
		/// </summary>
		public float alphaHitTestMinimumThreshold { get; set; }

		public float pixelsPerUnitMultiplier
		{
			get
			{
				return m_PixelsPerUnitMultiplier;
			}
			set
			{
				m_PixelsPerUnitMultiplier = Mathf.Max(0.01f, value);
			}
		}

		/// Sprite pixels per canvas unit.
		public float pixelsPerUnit
		{
			get
			{
				float spritePixelsPerUnit = overrideSprite != null ? overrideSprite.pixelsPerUnit : 100f;
				Canvas c = canvas;
				float referencePixelsPerUnit = c != null ? c.referencePixelsPerUnit : 100f;
				return spritePixelsPerUnit / referencePixelsPerUnit * m_PixelsPerUnitMultiplier;
			}
		}

		public override Texture mainTexture
		{
			get
			{
				if (overrideSprite != null)
				{
					return overrideSprite.texture;
				}
				// With no sprite and no material texture Unity falls back to a white texture; this
				// stub gives null.
				return material != null ? material.mainTexture : null;
			}
		}

		/// Sizes the rect to the sprite's size in pixels.
		public override void SetNativeSize()
		{
			if (overrideSprite == null)
			{
				return;
			}
			Rect r = overrideSprite.rect;
			rectTransform.anchorMax = rectTransform.anchorMin;
			rectTransform.sizeDelta = new Vector2(r.width / pixelsPerUnit, r.height / pixelsPerUnit);
			SetAllDirty();
		}

		public virtual void CalculateLayoutInputHorizontal()
		{
		}

		public virtual void CalculateLayoutInputVertical()
		{
		}

		public virtual float minWidth => 0f;

		/// <summary>
		/// Unity uses the sprite's border size instead for Sliced and Tiled images; this stub
		/// always uses the full sprite rect, so a 200-pixel-wide sprite at a pixelsPerUnit of 1
		/// prefers 200 whatever the type.
		/// </summary>
		public virtual float preferredWidth => overrideSprite != null ? overrideSprite.rect.width / pixelsPerUnit : 0f;

		public virtual float flexibleWidth => -1f;

		public virtual float minHeight => 0f;

		public virtual float preferredHeight => overrideSprite != null ? overrideSprite.rect.height / pixelsPerUnit : 0f;

		public virtual float flexibleHeight => -1f;

		public virtual int layoutPriority => 0;
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField]
		private Texture m_Texture;

		[SerializeField]
		private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		public Texture texture
		{
			get
			{
				return m_Texture;
			}
			set
			{
				if (m_Texture != value)
				{
					m_Texture = value;
					SetAllDirty();
				}
			}
		}

		public Rect uvRect
		{
			get
			{
				return m_UVRect;
			}
			set
			{
				m_UVRect = value;
				SetVerticesDirty();
			}
		}

		public override Texture mainTexture
		{
			get
			{
				if (m_Texture != null)
				{
					return m_Texture;
				}
				return material != null ? material.mainTexture : null;
			}
		}

		public override void SetNativeSize()
		{
			Texture tex = mainTexture;
			if (tex == null)
			{
				return;
			}
			rectTransform.anchorMax = rectTransform.anchorMin;
			rectTransform.sizeDelta = new Vector2(tex.width * uvRect.width, tex.height * uvRect.height);
			SetAllDirty();
		}
	}

	/// A label. Its preferred size is estimated from the characters: half the font size per character
	/// across, a line height of the font size times the line spacing.
	public class Text : MaskableGraphic, ILayoutElement
	{
		[SerializeField]
		private Font m_Font;

		[TextArea(3, 10)]
		[SerializeField]
		protected string m_Text = string.Empty;

		[SerializeField]
		private int m_FontSize = 14;

		[SerializeField]
		private FontStyle m_FontStyle;

		[SerializeField]
		private float m_LineSpacing = 1f;

		[SerializeField]
		private bool m_RichText = true;

		[SerializeField]
		private TextAnchor m_Alignment = TextAnchor.UpperLeft;

		[SerializeField]
		private HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;

		[SerializeField]
		private VerticalWrapMode m_VerticalOverflow = VerticalWrapMode.Truncate;

		public virtual string text
		{
			get
			{
				return m_Text;
			}
			set
			{
				string newText = value ?? string.Empty;
				if (m_Text != newText)
				{
					m_Text = newText;
					SetVerticesDirty();
					SetLayoutDirty();
				}
			}
		}

		public Font font
		{
			get
			{
				return m_Font;
			}
			set
			{
				if (m_Font != value)
				{
					m_Font = value;
					SetAllDirty();
				}
			}
		}

		public int fontSize
		{
			get
			{
				return m_FontSize;
			}
			set
			{
				if (m_FontSize != value)
				{
					m_FontSize = value;
					SetVerticesDirty();
					SetLayoutDirty();
				}
			}
		}

		public FontStyle fontStyle
		{
			get
			{
				return m_FontStyle;
			}
			set
			{
				m_FontStyle = value;
				SetAllDirty();
			}
		}

		public float lineSpacing
		{
			get
			{
				return m_LineSpacing;
			}
			set
			{
				m_LineSpacing = value;
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}

		public bool supportRichText
		{
			get
			{
				return m_RichText;
			}
			set
			{
				m_RichText = value;
				SetVerticesDirty();
			}
		}

		public TextAnchor alignment
		{
			get
			{
				return m_Alignment;
			}
			set
			{
				m_Alignment = value;
				SetVerticesDirty();
			}
		}

		public HorizontalWrapMode horizontalOverflow
		{
			get
			{
				return m_HorizontalOverflow;
			}
			set
			{
				m_HorizontalOverflow = value;
				SetVerticesDirty();
			}
		}

		public VerticalWrapMode verticalOverflow
		{
			get
			{
				return m_VerticalOverflow;
			}
			set
			{
				m_VerticalOverflow = value;
				SetVerticesDirty();
			}
		}

		/// <summary>
		/// Unity returns the font material's texture here; this stub returns null even when a font
		/// is set.
		/// </summary>
		public override Texture mainTexture => null;

		/// The text without rich-text tags, as it would show.
		private string VisibleText()
		{
			if (!m_RichText || m_Text.IndexOf('<') < 0)
			{
				return m_Text;
			}
			return System.Text.RegularExpressions.Regex.Replace(m_Text, "<[^>]+>", string.Empty);
		}

		public virtual void CalculateLayoutInputHorizontal()
		{
		}

		public virtual void CalculateLayoutInputVertical()
		{
		}

		public virtual float minWidth => 0f;

		public virtual float preferredWidth
		{
			get
			{
				int longest = 0;
				foreach (string line in VisibleText().Split('\n'))
				{
					longest = Math.Max(longest, line.Length);
				}
				// Unity measures the font's glyphs with a text generator; this estimate gives
				// "Hello" at font size 14 a width of 5 × 14 × 0.5 = 35, with tags removed first
				// when rich text is on.
				return longest * m_FontSize * 0.5f;
			}
		}

		public virtual float flexibleWidth => -1f;

		public virtual float minHeight => 0f;

		public virtual float preferredHeight
		{
			get
			{
				string visible = VisibleText();
				if (visible.Length == 0)
				{
					return 0f;
				}
				int lines = 0;
				float width = rectTransform != null ? rectTransform.rect.width : 0f;
				float charWidth = m_FontSize * 0.5f;
				foreach (string line in visible.Split('\n'))
				{
					int wrapped = 1;
					if (m_HorizontalOverflow == HorizontalWrapMode.Wrap && width > charWidth)
					{
						// A 40-character line at size 14 (7 per character, 280 across) in a
						// 100-wide rect takes ceil(280 / 100) = 3 lines, adding 42 to the height
						// at a line spacing of 1.
						wrapped = Math.Max(1, (int)Math.Ceiling(line.Length * charWidth / width));
					}
					lines += wrapped;
				}
				return lines * m_FontSize * m_LineSpacing;
			}
		}

		public virtual float flexibleHeight => -1f;

		public virtual int layoutPriority => 0;
	}

	public class Mask : UIBehaviour
	{
		[SerializeField]
		private bool m_ShowMaskGraphic = true;

		public RectTransform rectTransform => transform as RectTransform;

		public bool showMaskGraphic
		{
			get
			{
				return m_ShowMaskGraphic;
			}
			set
			{
				m_ShowMaskGraphic = value;
			}
		}

		public Graphic graphic => GetComponent<Graphic>();

		/// Points outside the mask's rect are masked away.
		public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
		{
			return !isActiveAndEnabled || RectTransformUtility.RectangleContainsScreenPoint(rectTransform, sp, eventCamera);
		}
	}

	public class RectMask2D : UIBehaviour
	{
		public RectTransform rectTransform => transform as RectTransform;

		public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
		{
			return !isActiveAndEnabled || RectTransformUtility.RectangleContainsScreenPoint(rectTransform, sp, eventCamera);
		}
	}

	public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
	{
		public Graphic graphic => GetComponent<Graphic>();

		public abstract void ModifyMesh(VertexHelper vh);

		protected override void OnEnable()
		{
			base.OnEnable();
			if (graphic != null)
			{
				graphic.SetVerticesDirty();
			}
		}

		protected override void OnDisable()
		{
			if (graphic != null)
			{
				graphic.SetVerticesDirty();
			}
			base.OnDisable();
		}
	}

	/// Adds a copy of the mesh behind it, moved by the effect distance and tinted with the effect colour.
	public class Shadow : BaseMeshEffect
	{
		[SerializeField]
		private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

		[SerializeField]
		private Vector2 m_EffectDistance = new Vector2(1f, -1f);

		[SerializeField]
		private bool m_UseGraphicAlpha = true;

		public Color effectColor
		{
			get
			{
				return m_EffectColor;
			}
			set
			{
				m_EffectColor = value;
				if (graphic != null)
				{
					graphic.SetVerticesDirty();
				}
			}
		}

		public Vector2 effectDistance
		{
			get
			{
				return m_EffectDistance;
			}
			set
			{
				m_EffectDistance = value;
				if (graphic != null)
				{
					graphic.SetVerticesDirty();
				}
			}
		}

		public bool useGraphicAlpha
		{
			get
			{
				return m_UseGraphicAlpha;
			}
			set
			{
				// Unity marks the graphic's vertices dirty here as the other setters do; this stub
				// does not, so the change shows only at a rebuild caused by something else.
				m_UseGraphicAlpha = value;
			}
		}

		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive())
			{
				return;
			}
			List<UIVertex> verts = new List<UIVertex>();
			vh.GetUIVertexStream(verts);
			List<UIVertex> output = new List<UIVertex>();
			AddCopy(output, verts, effectDistance.x, effectDistance.y);
			output.AddRange(verts);
			vh.Clear();
			vh.AddUIVertexTriangleStream(output);
		}

		protected void AddCopy(List<UIVertex> output, List<UIVertex> verts, float x, float y)
		{
			foreach (UIVertex source in verts)
			{
				UIVertex v = source;
				v.position = v.position + new Vector3(x, y, 0f);
				Color32 c = m_EffectColor;
				if (m_UseGraphicAlpha)
				{
					c.a = (byte)(c.a * source.color.a / 255);
				}
				v.color = c;
				output.Add(v);
			}
		}
	}

	/// A shadow in the four diagonal directions.
	public class Outline : Shadow
	{
		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive())
			{
				return;
			}
			List<UIVertex> verts = new List<UIVertex>();
			vh.GetUIVertexStream(verts);
			List<UIVertex> output = new List<UIVertex>();
			AddCopy(output, verts, effectDistance.x, effectDistance.y);
			AddCopy(output, verts, effectDistance.x, -effectDistance.y);
			AddCopy(output, verts, -effectDistance.x, effectDistance.y);
			AddCopy(output, verts, -effectDistance.x, -effectDistance.y);
			output.AddRange(verts);
			vh.Clear();
			vh.AddUIVertexTriangleStream(output);
		}
	}

	/// Hits the graphics of its canvas that take raycasts and contain the point, topmost first.
	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster
	{
		private Canvas canvas => GetComponent<Canvas>();

		public override int sortOrderPriority => canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay ? canvas.sortingOrder : base.sortOrderPriority;

		public override int renderOrderPriority => canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay ? canvas.rootCanvas.sortingOrder : base.renderOrderPriority;

		public override Camera eventCamera
		{
			get
			{
				Canvas c = canvas;
				if (c == null || c.renderMode == RenderMode.ScreenSpaceOverlay)
				{
					return null;
				}
				return c.worldCamera != null ? c.worldCamera : Camera.main;
			}
		}

		/// A screen-space canvas is laid out in screen pixels, so its hits are tested without a camera;
		/// a world-space canvas is tested through the event camera.
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			Canvas c = canvas;
			if (c == null)
			{
				return;
			}
			c.FitToScreen();
			// A ScreenSpaceCamera canvas is also tested with no camera here, where Unity uses the
			// canvas's camera for the containment test.
			Camera cam = c.renderMode == RenderMode.WorldSpace ? eventCamera : null;
			Vector2 position = eventData.position;
			Graphic[] graphics = c.GetComponentsInChildren<Graphic>();
			List<RaycastResult> hits = new List<RaycastResult>();
			for (int i = 0; i < graphics.Length; i++)
			{
				Graphic g = graphics[i];
				if (!g.raycastTarget || !g.IsActive() || g.rectTransform == null)
				{
					continue;
				}
				if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, position, cam) || !g.Raycast(position, cam) || !PassesMasks(g.transform, position, cam))
				{
					continue;
				}
				Vector3 worldPoint;
				RectTransformUtility.ScreenPointToWorldPointInRectangle(g.rectTransform, position, cam, out worldPoint);
				float distance = cam != null ? Vector3.Distance(cam.transform.position, worldPoint) : 0f;
				hits.Add(new RaycastResult
				{
					gameObject = g.gameObject,
					module = this,
					distance = distance,
					index = resultAppendList.Count + hits.Count,
					depth = i,
					sortingLayer = c.sortingLayerID,
					sortingOrder = c.sortingOrder,
					worldPosition = worldPoint,
					worldNormal = -g.transform.forward,
					screenPosition = position
				});
			}
			// Unity leaves out graphics that face away from the camera or that the renderer culls,
			// and takes depth from the renderer; this stub keeps every hit and ranks by hierarchy
			// index, last child on top.
			hits.Sort((a, b) => b.depth.CompareTo(a.depth));
			for (int i = 0; i < hits.Count; i++)
			{
				RaycastResult hit = hits[i];
				hit.index = resultAppendList.Count;
				resultAppendList.Add(hit);
			}
		}

		private static bool PassesMasks(Transform from, Vector2 position, Camera cam)
		{
			for (Transform t = from; t != null; t = t.parent)
			{
				Mask mask = t.GetComponent<Mask>();
				if (mask != null && !mask.IsRaycastLocationValid(position, cam))
				{
					return false;
				}
				RectMask2D rectMask = t.GetComponent<RectMask2D>();
				if (rectMask != null && !rectMask.IsRaycastLocationValid(position, cam))
				{
					return false;
				}
			}
			return true;
		}
	}
}
