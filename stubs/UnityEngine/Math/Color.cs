// Stand-in for the Unity engine: Color, Color32 and ColorUtility compute for real.
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// Color holds float channels and does per-channel arithmetic and blends on them. Color32 holds
	/// bytes, and converting a Color to it clamps each channel to 0..1, scales by 255 and rounds to
	/// the nearest even value on a tie, so 0.5 becomes 128. ColorUtility turns a colour name or
	/// #RGB, #RGBA, #RRGGBB or #RRGGBBAA into one packed 0xRRGGBBAA value, which FromRgba unpacks
	/// through Color32 into a Color. Its hex output goes back through the same Color32 conversion.
	/// </summary>
	[Serializable]
	public struct Color : IEquatable<Color>
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public Color(float r, float g, float b)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			a = 1f;
		}

		public float this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return r;
					case 1: return g;
					case 2: return b;
					case 3: return a;
					default: throw new IndexOutOfRangeException("Invalid Color index(" + index + ")!");
				}
			}
			set
			{
				switch (index)
				{
					case 0: r = value; break;
					case 1: g = value; break;
					case 2: b = value; break;
					case 3: a = value; break;
					default: throw new IndexOutOfRangeException("Invalid Color index(" + index + ")!");
				}
			}
		}

		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
		public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
		public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color yellow { get { return new Color(1f, 0.921568632f, 0.0156862754f, 1f); } }
		public static Color cyan { get { return new Color(0f, 1f, 1f, 1f); } }
		public static Color magenta { get { return new Color(1f, 0f, 1f, 1f); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
		public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
		public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

		public float grayscale { get { return 0.299f * r + 0.587f * g + 0.114f * b; } }
		/// <summary>
		/// Math.Max returns NaN when either argument is NaN, so one NaN channel makes this NaN.
		/// Unity's Mathf.Max returns its second argument whenever a &gt; b is false, so there a NaN
		/// in r or g is passed over.
		/// </summary>
		public float maxColorComponent { get { return Math.Max(Math.Max(r, g), b); } }

		public Color linear
		{
			get { return new Color(Mathf.GammaToLinearSpace(r), Mathf.GammaToLinearSpace(g), Mathf.GammaToLinearSpace(b), a); }
		}

		public Color gamma
		{
			get { return new Color(Mathf.LinearToGammaSpace(r), Mathf.LinearToGammaSpace(g), Mathf.LinearToGammaSpace(b), a); }
		}

		public static Color Lerp(Color a, Color b, float t)
		{
			return LerpUnclamped(a, b, Mathf.Clamp01(t));
		}

		public static Color LerpUnclamped(Color a, Color b, float t)
		{
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		public static void RGBToHSV(Color rgbColor, out float H, out float S, out float V)
		{
			float max = Math.Max(rgbColor.r, Math.Max(rgbColor.g, rgbColor.b));
			float min = Math.Min(rgbColor.r, Math.Min(rgbColor.g, rgbColor.b));
			float delta = max - min;
			V = max;
			S = max > 0f ? delta / max : 0f;
			if (delta <= 0f)
			{
				H = 0f;
				return;
			}
			float h;
			if (max == rgbColor.r)
			{
				h = (rgbColor.g - rgbColor.b) / delta;
			}
			else if (max == rgbColor.g)
			{
				h = 2f + (rgbColor.b - rgbColor.r) / delta;
			}
			else
			{
				h = 4f + (rgbColor.r - rgbColor.g) / delta;
			}
			h /= 6f;
			if (h < 0f)
			{
				h += 1f;
			}
			H = h;
		}

		public static Color HSVToRGB(float H, float S, float V)
		{
			return HSVToRGB(H, S, V, true);
		}

		public static Color HSVToRGB(float H, float S, float V, bool hdr)
		{
			Color c = new Color(V, V, V, 1f);
			if (S == 0f)
			{
				return Clip(c, hdr);
			}
			float h = (H - (float)Math.Floor(H)) * 6f;
			int sector = (int)Math.Floor(h);
			float f = h - sector;
			float p = V * (1f - S);
			float q = V * (1f - S * f);
			float t = V * (1f - S * (1f - f));
			switch (sector)
			{
				case 0: c = new Color(V, t, p, 1f); break;
				case 1: c = new Color(q, V, p, 1f); break;
				case 2: c = new Color(p, V, t, 1f); break;
				case 3: c = new Color(p, q, V, 1f); break;
				case 4: c = new Color(t, p, V, 1f); break;
				default: c = new Color(V, p, q, 1f); break;
			}
			return Clip(c, hdr);
		}

		private static Color Clip(Color c, bool hdr)
		{
			if (!hdr)
			{
				c.r = Mathf.Clamp01(c.r);
				c.g = Mathf.Clamp01(c.g);
				c.b = Mathf.Clamp01(c.b);
			}
			return c;
		}

		public static Color operator +(Color a, Color b) { return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a); }
		public static Color operator -(Color a, Color b) { return new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a); }
		public static Color operator *(Color a, Color b) { return new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a); }
		public static Color operator *(Color a, float b) { return new Color(a.r * b, a.g * b, a.b * b, a.a * b); }
		public static Color operator *(float b, Color a) { return new Color(a.r * b, a.g * b, a.b * b, a.a * b); }
		public static Color operator /(Color a, float b) { return new Color(a.r / b, a.g / b, a.b / b, a.a / b); }

		public static bool operator ==(Color lhs, Color rhs)
		{
			return (Vector4)lhs == (Vector4)rhs;
		}

		public static bool operator !=(Color lhs, Color rhs)
		{
			return !(lhs == rhs);
		}

		public static implicit operator Vector4(Color c) { return new Vector4(c.r, c.g, c.b, c.a); }
		public static implicit operator Color(Vector4 v) { return new Color(v.x, v.y, v.z, v.w); }

		public bool Equals(Color other)
		{
			return r.Equals(other.r) && g.Equals(other.g) && b.Equals(other.b) && a.Equals(other.a);
		}

		public override bool Equals(object other)
		{
			return other is Color c && Equals(c);
		}

		public override int GetHashCode()
		{
			return ((Vector4)this).GetHashCode();
		}

		public override string ToString()
		{
			return ToString("F3");
		}

		public string ToString(string format)
		{
			IFormatProvider p = CultureInfo.InvariantCulture.NumberFormat;
			return "RGBA(" + r.ToString(format, p) + ", " + g.ToString(format, p) + ", " + b.ToString(format, p) + ", " + a.ToString(format, p) + ")";
		}
	}

	[Serializable]
	public struct Color32 : IEquatable<Color32>
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte r, byte g, byte b, byte a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public byte this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return r;
					case 1: return g;
					case 2: return b;
					case 3: return a;
					default: throw new IndexOutOfRangeException("Invalid Color32 index(" + index + ")!");
				}
			}
			set
			{
				switch (index)
				{
					case 0: r = value; break;
					case 1: g = value; break;
					case 2: b = value; break;
					case 3: a = value; break;
					default: throw new IndexOutOfRangeException("Invalid Color32 index(" + index + ")!");
				}
			}
		}

		private static byte ToByte(float f)
		{
			return (byte)Math.Round(Mathf.Clamp01(f) * 255f);
		}

		public static implicit operator Color32(Color c)
		{
			return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
		}

		public static implicit operator Color(Color32 c)
		{
			return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
		}

		public static Color32 Lerp(Color32 a, Color32 b, float t)
		{
			return LerpUnclamped(a, b, Mathf.Clamp01(t));
		}

		public static Color32 LerpUnclamped(Color32 a, Color32 b, float t)
		{
			return new Color32((byte)(a.r + (b.r - a.r) * t), (byte)(a.g + (b.g - a.g) * t), (byte)(a.b + (b.b - a.b) * t), (byte)(a.a + (b.a - a.a) * t));
		}

		public bool Equals(Color32 other)
		{
			return r == other.r && g == other.g && b == other.b && a == other.a;
		}

		public override bool Equals(object other)
		{
			return other is Color32 c && Equals(c);
		}

		public override int GetHashCode()
		{
			return r | (g << 8) | (b << 16) | (a << 24);
		}

		public override string ToString()
		{
			return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")";
		}
	}

	public static class ColorUtility
	{
		private static readonly string[] names = { "red", "cyan", "blue", "darkblue", "lightblue", "purple", "yellow", "lime", "fuchsia", "white", "silver", "grey", "gray", "black", "orange", "brown", "maroon", "green", "olive", "navy", "teal", "aqua", "magenta" };
		private static readonly uint[] values = { 0xFF0000FF, 0x00FFFFFF, 0x0000FFFF, 0x0000A0FF, 0xADD8E6FF, 0x800080FF, 0xFFFF00FF, 0x00FF00FF, 0xFF00FFFF, 0xFFFFFFFF, 0xC0C0C0FF, 0x808080FF, 0x808080FF, 0x000000FF, 0xFFA500FF, 0xA52A2AFF, 0x800000FF, 0x008000FF, 0x808000FF, 0x000080FF, 0x008080FF, 0x00FFFFFF, 0xFF00FFFF };

		public static bool TryParseHtmlString(string htmlString, out Color color)
		{
			color = new Color(0f, 0f, 0f, 1f);
			if (string.IsNullOrEmpty(htmlString))
			{
				return false;
			}
			string s = htmlString.Trim();
			if (s[0] != '#')
			{
				int idx = Array.IndexOf(names, s.ToLowerInvariant());
				if (idx < 0)
				{
					return false;
				}
				color = FromRgba(values[idx]);
				return true;
			}
			string hex = s.Substring(1);
			uint v;
			if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v))
			{
				return false;
			}
			switch (hex.Length)
			{
				case 3:
					v = Expand(v, 3) << 8 | 0xFF;
					break;
				case 4:
					v = Expand(v, 4);
					break;
				case 6:
					v = v << 8 | 0xFF;
					break;
				case 8:
					break;
				default:
					return false;
			}
			color = FromRgba(v);
			return true;
		}

		// Turns each hex digit of a short form (#RGB, #RGBA) into a doubled byte.
		private static uint Expand(uint v, int digits)
		{
			uint result = 0;
			for (int i = digits - 1; i >= 0; i--)
			{
				uint d = (v >> (i * 4)) & 0xF;
				result = result << 8 | d << 4 | d;
			}
			return result;
		}

		private static Color FromRgba(uint v)
		{
			return new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
		}

		public static string ToHtmlStringRGB(Color color)
		{
			Color32 c = color;
			return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2");
		}

		public static string ToHtmlStringRGBA(Color color)
		{
			Color32 c = color;
			return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2") + c.a.ToString("X2");
		}
	}
}
