// Stand-in for the Unity engine: Rect, RectInt and RectOffset compute for real.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Rect : IEquatable<Rect>
	{
		private float xMinValue;
		private float yMinValue;
		private float widthValue;
		private float heightValue;

		public Rect(float x, float y, float width, float height)
		{
			xMinValue = x;
			yMinValue = y;
			widthValue = width;
			heightValue = height;
		}

		public Rect(Vector2 position, Vector2 size)
		{
			xMinValue = position.x;
			yMinValue = position.y;
			widthValue = size.x;
			heightValue = size.y;
		}

		public Rect(Rect source)
		{
			this = source;
		}

		public static Rect zero { get { return new Rect(0f, 0f, 0f, 0f); } }

		public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax)
		{
			return new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
		}

		public void Set(float x, float y, float width, float height)
		{
			xMinValue = x;
			yMinValue = y;
			widthValue = width;
			heightValue = height;
		}

		public float x { get { return xMinValue; } set { xMinValue = value; } }
		public float y { get { return yMinValue; } set { yMinValue = value; } }
		public float width { get { return widthValue; } set { widthValue = value; } }
		public float height { get { return heightValue; } set { heightValue = value; } }

		public Vector2 position
		{
			get { return new Vector2(xMinValue, yMinValue); }
			set
			{
				xMinValue = value.x;
				yMinValue = value.y;
			}
		}

		public Vector2 size
		{
			get { return new Vector2(widthValue, heightValue); }
			set
			{
				widthValue = value.x;
				heightValue = value.y;
			}
		}

		public Vector2 center
		{
			get { return new Vector2(xMinValue + widthValue / 2f, yMinValue + heightValue / 2f); }
			set
			{
				xMinValue = value.x - widthValue / 2f;
				yMinValue = value.y - heightValue / 2f;
			}
		}

		public Vector2 min
		{
			get { return new Vector2(xMin, yMin); }
			set
			{
				xMin = value.x;
				yMin = value.y;
			}
		}

		public Vector2 max
		{
			get { return new Vector2(xMax, yMax); }
			set
			{
				xMax = value.x;
				yMax = value.y;
			}
		}

		public float xMin
		{
			// In Unity, xMin is the stored x and xMax is x plus width. This stub takes the smaller
			// and larger of the two, so a negative width acts as flipped in xMin, xMax, min, max,
			// Contains, Overlaps and the setters that read them. The same holds for yMin and yMax
			// below.
			get { return Math.Min(xMinValue, xMinValue + widthValue); }
			set
			{
				float oldMax = xMax;
				xMinValue = value;
				widthValue = oldMax - xMinValue;
			}
		}

		public float yMin
		{
			get { return Math.Min(yMinValue, yMinValue + heightValue); }
			set
			{
				float oldMax = yMax;
				yMinValue = value;
				heightValue = oldMax - yMinValue;
			}
		}

		public float xMax
		{
			get { return Math.Max(xMinValue, xMinValue + widthValue); }
			set { widthValue = value - xMinValue; }
		}

		public float yMax
		{
			get { return Math.Max(yMinValue, yMinValue + heightValue); }
			set { heightValue = value - yMinValue; }
		}

		public bool Contains(Vector2 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}

		public bool Contains(Vector3 point)
		{
			return Contains(new Vector2(point.x, point.y));
		}

		/// <summary>
		/// allowInverse is ignored in this stub. The result is the same either way because the
		/// edges above are already ordered. In Unity the flag decides whether a negative width or
		/// height is honoured.
		/// </summary>
		public bool Contains(Vector3 point, bool allowInverse)
		{
			return Contains(point);
		}

		public bool Overlaps(Rect other)
		{
			return other.xMax > xMin && other.xMin < xMax && other.yMax > yMin && other.yMin < yMax;
		}

		/// <summary>
		/// allowInverse is ignored here too, for the same reason as in Contains.
		/// </summary>
		public bool Overlaps(Rect other, bool allowInverse)
		{
			return Overlaps(other);
		}

		public static Vector2 NormalizedToPoint(Rect rectangle, Vector2 normalizedRectCoordinates)
		{
			return new Vector2(Mathf.Lerp(rectangle.x, rectangle.xMax, normalizedRectCoordinates.x), Mathf.Lerp(rectangle.y, rectangle.yMax, normalizedRectCoordinates.y));
		}

		public static Vector2 PointToNormalized(Rect rectangle, Vector2 point)
		{
			return new Vector2(Mathf.InverseLerp(rectangle.x, rectangle.xMax, point.x), Mathf.InverseLerp(rectangle.y, rectangle.yMax, point.y));
		}

		public static bool operator ==(Rect lhs, Rect rhs)
		{
			return lhs.xMinValue == rhs.xMinValue && lhs.yMinValue == rhs.yMinValue && lhs.widthValue == rhs.widthValue && lhs.heightValue == rhs.heightValue;
		}

		public static bool operator !=(Rect lhs, Rect rhs)
		{
			return !(lhs == rhs);
		}

		public bool Equals(Rect other)
		{
			return this == other;
		}

		public override bool Equals(object other)
		{
			return other is Rect r && this == r;
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1);
		}

		public override string ToString()
		{
			IFormatProvider p = CultureInfo.InvariantCulture.NumberFormat;
			return "(x:" + x.ToString("F2", p) + ", y:" + y.ToString("F2", p) + ", width:" + width.ToString("F2", p) + ", height:" + height.ToString("F2", p) + ")";
		}
	}

	[Serializable]
	public struct RectInt : IEquatable<RectInt>
	{
		public int x;
		public int y;
		public int width;
		public int height;

		public RectInt(int xMin, int yMin, int width, int height)
		{
			x = xMin;
			y = yMin;
			this.width = width;
			this.height = height;
		}

		public RectInt(Vector2Int position, Vector2Int size)
		{
			x = position.x;
			y = position.y;
			width = size.x;
			height = size.y;
		}

		public int xMin { get { return Math.Min(x, x + width); } }
		public int yMin { get { return Math.Min(y, y + height); } }
		public int xMax { get { return Math.Max(x, x + width); } }
		public int yMax { get { return Math.Max(y, y + height); } }
		public Vector2Int position { get { return new Vector2Int(x, y); } set { x = value.x; y = value.y; } }
		public Vector2Int size { get { return new Vector2Int(width, height); } set { width = value.x; height = value.y; } }
		public Vector2 center { get { return new Vector2(x + width / 2f, y + height / 2f); } }
		public Vector2Int min { get { return new Vector2Int(xMin, yMin); } }
		public Vector2Int max { get { return new Vector2Int(xMax, yMax); } }

		public bool Contains(Vector2Int position)
		{
			return position.x >= xMin && position.y >= yMin && position.x < xMax && position.y < yMax;
		}

		public bool Overlaps(RectInt other)
		{
			return other.xMin < xMax && other.xMax > xMin && other.yMin < yMax && other.yMax > yMin;
		}

		public bool Equals(RectInt other)
		{
			return x == other.x && y == other.y && width == other.width && height == other.height;
		}

		public override bool Equals(object other)
		{
			return other is RectInt r && Equals(r);
		}

		public override int GetHashCode()
		{
			return x ^ (y << 8) ^ (width << 16) ^ (height << 24);
		}

		public override string ToString()
		{
			return "(x:" + x + ", y:" + y + ", width:" + width + ", height:" + height + ")";
		}
	}

	[Serializable]
	public class RectOffset
	{
		public int left;
		public int right;
		public int top;
		public int bottom;

		public RectOffset()
		{
		}

		public RectOffset(int left, int right, int top, int bottom)
		{
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom = bottom;
		}

		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }

		public Rect Add(Rect rect)
		{
			return new Rect(rect.x - left, rect.y - top, rect.width + horizontal, rect.height + vertical);
		}

		public Rect Remove(Rect rect)
		{
			return new Rect(rect.x + left, rect.y + top, rect.width - horizontal, rect.height - vertical);
		}

		public override string ToString()
		{
			return "RectOffset (l:" + left + " r:" + right + " t:" + top + " b:" + bottom + ")";
		}
	}
}
