// Stand-in for the Unity engine: textures keep a real pixel buffer (get/set pixels, PNG/JPG encode and load, raw data), render textures keep the pixels copied or cleared into them; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		R16 = 9,
		DXT1 = 10,
		DXT5 = 12,
		RGBA4444 = 13,
		BGRA32 = 14,
		RHalf = 15,
		RGHalf = 16,
		RGBAHalf = 17,
		RFloat = 18,
		RGFloat = 19,
		RGBAFloat = 20,
		RG16 = 62,
		R8 = 63
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Depth = 1,
		ARGBHalf = 2,
		Shadowmap = 3,
		RGB565 = 4,
		ARGB4444 = 5,
		ARGB1555 = 6,
		Default = 7,
		ARGB2101010 = 8,
		DefaultHDR = 9,
		ARGB64 = 10,
		ARGBFloat = 11,
		RGFloat = 12,
		RGHalf = 13,
		RFloat = 14,
		RHalf = 15,
		R8 = 16,
		ARGBInt = 17,
		RGInt = 18,
		RInt = 19,
		BGRA32 = 20,
		RGB111110Float = 22,
		RG32 = 23,
		RGBAUShort = 24,
		RG16 = 25,
		R16 = 28
	}

	public enum RenderTextureReadWrite
	{
		Default,
		Linear,
		sRGB
	}

	public enum FilterMode
	{
		Point,
		Bilinear,
		Trilinear
	}

	public enum TextureWrapMode
	{
		Repeat,
		Clamp,
		Mirror,
		MirrorOnce
	}

	public enum RenderTextureMemoryless
	{
		None = 0,
		Color = 1,
		Depth = 2,
		MSAA = 4
	}

	public enum SpriteMeshType
	{
		FullRect,
		Tight
	}

	public enum SpritePackingMode
	{
		Tight,
		Rectangle
	}

	public class Texture : Object
	{
		private static int nextUpdate;

		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public virtual FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public virtual TextureWrapMode wrapMode
		{
			get { return wrapModeU; }
			set
			{
				wrapModeU = value;
				wrapModeV = value;
				wrapModeW = value;
			}
		}
		public TextureWrapMode wrapModeU { get; set; }
		public TextureWrapMode wrapModeV { get; set; }
		public TextureWrapMode wrapModeW { get; set; }
		public int anisoLevel { get; set; } = 1;
		public float mipMapBias { get; set; }
		public Rendering.TextureDimension dimension { get; protected set; } = Rendering.TextureDimension.Tex2D;
		public virtual bool isReadable
		{
			// Always true in this stub, whereas Unity returns false for a texture that was made
			// non-readable.
			get { return true; }
		}
		public virtual int mipmapCount
		{
			get { return 1; }
		}
		public uint updateCount { get; private set; }

		public Vector2 texelSize
		{
			get { return new Vector2(width > 0 ? 1f / width : 0f, height > 0 ? 1f / height : 0f); }
		}

		public IntPtr GetNativeTexturePtr()
		{
			// Wraps the instance ID as a pointer, whereas Unity returns a handle of the graphics
			// API, so native code cannot use this value.
			return new IntPtr(GetInstanceID());
		}

		public void IncrementUpdateCount()
		{
			updateCount = (uint)(++nextUpdate);
		}

		/// <summary>
		/// Only stored in this stub: nothing drops mip levels by this limit as Unity does.
		/// </summary>
		public static int masterTextureLimit { get; set; }
		public static bool streamingTextureDiscardUnusedMips { get; set; }
		public static bool streamingTextureForceLoadAll { get; set; }
		public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;

		/// The pixel buffer of textures that have one (Texture2D, RenderTexture); others are blank.
		internal virtual Color[] PixelBuffer()
		{
			return null;
		}

		internal static Color Sample(Color[] pixels, int w, int h, int x, int y)
		{
			if (pixels == null || w <= 0 || h <= 0)
			{
				return new Color(0f, 0f, 0f, 0f);
			}
			x = Math.Max(0, Math.Min(w - 1, x));
			y = Math.Max(0, Math.Min(h - 1, y));
			return pixels[y * w + x];
		}

		/// Copies a region of pixels between textures, scaling by nearest pixel when sizes differ.
		internal static void CopyPixels(Texture src, int sx, int sy, int sw, int sh, Texture dst, int dx, int dy, int dw, int dh)
		{
			Color[] from = src != null ? src.PixelBuffer() : null;
			Color[] to = dst != null ? dst.PixelBuffer() : null;
			if (to == null || dw <= 0 || dh <= 0)
			{
				return;
			}
			for (int y = 0; y < dh; y++)
			{
				int ty = dy + y;
				if (ty < 0 || ty >= dst.height)
				{
					continue;
				}
				for (int x = 0; x < dw; x++)
				{
					int tx = dx + x;
					if (tx < 0 || tx >= dst.width)
					{
						continue;
					}
					Color c = from == null ? new Color(0f, 0f, 0f, 0f) : Sample(from, src.width, src.height, sx + x * sw / dw, sy + y * sh / dh);
					to[ty * dst.width + tx] = dst.Store(c);
				}
			}
			dst.IncrementUpdateCount();
		}

		/// The colour as this texture's format keeps it (8-bit formats round, formats without alpha drop it).
		internal virtual Color Store(Color c)
		{
			return c;
		}
	}

	public enum AnisotropicFiltering
	{
		Disable,
		Enable,
		ForceEnable
	}

	public class Texture2D : Texture
	{
		private Color[] pixels;
		private int texWidth;
		private int texHeight;
		private int mipCount = 1;

		private static Texture2D white;
		private static Texture2D black;
		private static Texture2D gray;
		private static Texture2D red;
		private static Texture2D normal;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false)
		{
		}

		private Texture2D() : this(4, 4, TextureFormat.RGBA32, false, false)
		{
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false)
		{
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
		{
			format = textureFormat;
			this.linear = linear;
			Allocate(width, height, mipChain);
			Color blank = Store(new Color(0.804f, 0.804f, 0.804f, 0.804f));
			for (int i = 0; i < pixels.Length; i++)
			{
				pixels[i] = blank;
			}
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, int mipCount, bool linear) : this(width, height, textureFormat, mipCount > 1, linear)
		{
		}

		private void Allocate(int w, int h, bool mipChain)
		{
			if (w < 0 || h < 0)
			{
				throw new ArgumentException("Texture has negative size");
			}
			texWidth = w;
			texHeight = h;
			pixels = new Color[w * h];
			int count = 1;
			if (mipChain)
			{
				int size = Math.Max(w, h);
				while (size > 1)
				{
					size /= 2;
					count++;
				}
			}
			mipCount = count;
			IncrementUpdateCount();
		}

		public TextureFormat format { get; private set; }
		public bool linear { get; private set; }
		public bool alphaIsTransparency { get; set; }
		public int requestedMipmapLevel { get; set; }
		public bool streamingMipmaps { get; set; }

		/// Every mip is in memory here, so a requested level is always loaded.
		public bool IsRequestedMipmapLevelLoaded()
		{
			return true;
		}

		public void ClearRequestedMipmapLevel()
		{
			requestedMipmapLevel = 0;
		}

		public override int width
		{
			get { return texWidth; }
			set { throw new NotSupportedException("Texture2D width is read only; use Reinitialize"); }
		}

		public override int height
		{
			get { return texHeight; }
			set { throw new NotSupportedException("Texture2D height is read only; use Reinitialize"); }
		}

		public override int mipmapCount
		{
			get { return mipCount; }
		}

		internal override Color[] PixelBuffer()
		{
			return pixels;
		}

		public static Texture2D whiteTexture
		{
			get { return Solid(ref white, "UnityWhite", Color.white); }
		}

		public static Texture2D blackTexture
		{
			get { return Solid(ref black, "UnityBlack", new Color(0f, 0f, 0f, 1f)); }
		}

		public static Texture2D grayTexture
		{
			get { return Solid(ref gray, "UnityGrey", new Color(0.5f, 0.5f, 0.5f, 1f)); }
		}

		public static Texture2D redTexture
		{
			get { return Solid(ref red, "UnityRed", Color.red); }
		}

		public static Texture2D normalTexture
		{
			get { return Solid(ref normal, "UnityNormalMap", new Color(0.5f, 0.5f, 1f, 1f)); }
		}

		private static Texture2D Solid(ref Texture2D slot, string name, Color color)
		{
			if (slot == null)
			{
				slot = new Texture2D(4, 4, TextureFormat.RGBA32, false);
				slot.name = name;
				for (int i = 0; i < slot.pixels.Length; i++)
				{
					slot.pixels[i] = slot.Store(color);
				}
			}
			return slot;
		}

		private bool HasAlpha
		{
			get
			{
				switch (format)
				{
					case TextureFormat.RGB24:
					case TextureFormat.RGB565:
					case TextureFormat.DXT1:
					case TextureFormat.R16:
					case TextureFormat.R8:
					case TextureFormat.RHalf:
					case TextureFormat.RGHalf:
					case TextureFormat.RFloat:
					case TextureFormat.RGFloat:
					case TextureFormat.RG16:
						return false;
					default:
						return true;
				}
			}
		}

		private bool IsFloat
		{
			get
			{
				return format == TextureFormat.RFloat || format == TextureFormat.RGFloat || format == TextureFormat.RGBAFloat || format == TextureFormat.RHalf || format == TextureFormat.RGHalf || format == TextureFormat.RGBAHalf;
			}
		}

		internal override Color Store(Color c)
		{
			if (format == TextureFormat.Alpha8)
			{
				return new Color(1f, 1f, 1f, Quantize(c.a));
			}
			if (!HasAlpha)
			{
				c.a = 1f;
			}
			if (format == TextureFormat.R8 || format == TextureFormat.R16 || format == TextureFormat.RFloat || format == TextureFormat.RHalf)
			{
				c.g = 0f;
				c.b = 0f;
			}
			else if (format == TextureFormat.RG16 || format == TextureFormat.RGFloat || format == TextureFormat.RGHalf)
			{
				c.b = 0f;
			}
			if (!IsFloat)
			{
				c = new Color(Quantize(c.r), Quantize(c.g), Quantize(c.b), Quantize(c.a));
			}
			return c;
		}

		private static float Quantize(float v)
		{
			return ToByte(v) / 255f;
		}

		internal static byte ToByte(float v)
		{
			if (v <= 0f || float.IsNaN(v))
			{
				return 0;
			}
			if (v >= 1f)
			{
				return 255;
			}
			return (byte)Math.Round(v * 255f);
		}

		private int Wrap(int v, int size, TextureWrapMode mode)
		{
			if (size <= 0)
			{
				return 0;
			}
			switch (mode)
			{
				case TextureWrapMode.Repeat:
					v %= size;
					return v < 0 ? v + size : v;
				case TextureWrapMode.Mirror:
				{
					int period = size * 2;
					v %= period;
					if (v < 0)
					{
						v += period;
					}
					return v < size ? v : period - 1 - v;
				}
				case TextureWrapMode.MirrorOnce:
					if (v < 0)
					{
						v = -v - 1;
					}
					return Math.Min(v, size - 1);
				default:
					return Math.Max(0, Math.Min(size - 1, v));
			}
		}

		public Color GetPixel(int x, int y)
		{
			if (texWidth == 0 || texHeight == 0)
			{
				return new Color(0f, 0f, 0f, 0f);
			}
			return pixels[Wrap(y, texHeight, wrapModeV) * texWidth + Wrap(x, texWidth, wrapModeU)];
		}

		/// <summary>
		/// The mip level is ignored in this stub and every read comes from level 0, whereas Unity
		/// reads the requested mip.
		/// </summary>
		public Color GetPixel(int x, int y, int mipLevel)
		{
			return GetPixel(x, y);
		}

		public Color GetPixelBilinear(float u, float v)
		{
			float fx = u * texWidth - 0.5f;
			float fy = v * texHeight - 0.5f;
			int x0 = (int)Math.Floor(fx);
			int y0 = (int)Math.Floor(fy);
			float tx = fx - x0;
			float ty = fy - y0;
			Color bottom = Color.LerpUnclamped(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
			Color top = Color.LerpUnclamped(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
			return Color.LerpUnclamped(bottom, top, ty);
		}

		public Color[] GetPixels()
		{
			return (Color[])pixels.Clone();
		}

		/// <summary>
		/// The mip level is ignored here and the level 0 pixels are returned, unlike Unity.
		/// </summary>
		public Color[] GetPixels(int miplevel)
		{
			return GetPixels();
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			CheckBlock(x, y, blockWidth, blockHeight);
			Color[] result = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
			{
				Array.Copy(pixels, (y + j) * texWidth + x, result, j * blockWidth, blockWidth);
			}
			return result;
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel)
		{
			return GetPixels(x, y, blockWidth, blockHeight);
		}

		public Color32[] GetPixels32()
		{
			Color32[] result = new Color32[pixels.Length];
			for (int i = 0; i < pixels.Length; i++)
			{
				result[i] = ToColor32(pixels[i]);
			}
			return result;
		}

		public Color32[] GetPixels32(int miplevel)
		{
			return GetPixels32();
		}

		internal static Color32 ToColor32(Color c)
		{
			return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
		}

		internal static Color FromColor32(Color32 c)
		{
			return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
		}

		private void CheckBlock(int x, int y, int w, int h)
		{
			if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > texWidth || y + h > texHeight)
			{
				throw new ArgumentException("Texture rectangle is out of bounds (" + x + "," + y + "," + w + "," + h + ") for " + texWidth + "x" + texHeight);
			}
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= texWidth || y >= texHeight)
			{
				x = Wrap(x, texWidth, wrapModeU);
				y = Wrap(y, texHeight, wrapModeV);
			}
			if (texWidth > 0 && texHeight > 0)
			{
				pixels[y * texWidth + x] = Store(color);
			}
		}

		/// <summary>
		/// The mip level is ignored here and level 0 is written, unlike Unity.
		/// </summary>
		public void SetPixel(int x, int y, Color color, int mipLevel)
		{
			SetPixel(x, y, color);
		}

		public void SetPixels(Color[] colors)
		{
			SetPixels(0, 0, texWidth, texHeight, colors);
		}

		/// <summary>
		/// The mip level is ignored here and level 0 is written, unlike Unity.
		/// </summary>
		public void SetPixels(Color[] colors, int miplevel)
		{
			SetPixels(colors);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			CheckBlock(x, y, blockWidth, blockHeight);
			if (colors == null || colors.Length < blockWidth * blockHeight)
			{
				throw new ArgumentException("Array size must be at least width*height");
			}
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					pixels[(y + j) * texWidth + x + i] = Store(colors[j * blockWidth + i]);
				}
			}
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel)
		{
			SetPixels(x, y, blockWidth, blockHeight, colors);
		}

		public void SetPixels32(Color32[] colors)
		{
			SetPixels32(0, 0, texWidth, texHeight, colors);
		}

		public void SetPixels32(Color32[] colors, int miplevel)
		{
			SetPixels32(colors);
		}

		public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
		{
			Color[] converted = new Color[colors.Length];
			for (int i = 0; i < colors.Length; i++)
			{
				converted[i] = FromColor32(colors[i]);
			}
			SetPixels(x, y, blockWidth, blockHeight, converted);
		}

		/// <summary>
		/// Only bumps updateCount, since pixels are already live in memory; no mip levels are
		/// rebuilt, whereas Unity regenerates them.
		/// </summary>
		public void Apply()
		{
			IncrementUpdateCount();
		}

		public void Apply(bool updateMipmaps)
		{
			IncrementUpdateCount();
		}

		/// <summary>
		/// makeNoLongerReadable is ignored in this stub, so the texture stays readable, unlike
		/// Unity.
		/// </summary>
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
			IncrementUpdateCount();
		}

		public bool Resize(int width, int height)
		{
			Allocate(width, height, mipCount > 1);
			return true;
		}

		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
		{
			this.format = format;
			Allocate(width, height, hasMipMap);
			return true;
		}

		public bool Reinitialize(int width, int height)
		{
			return Resize(width, height);
		}

		public bool Reinitialize(int width, int height, TextureFormat format, bool hasMipMap)
		{
			return Resize(width, height, format, hasMipMap);
		}

		/// <summary>
		/// Empty in this stub, so the format and pixels stay unchanged, whereas Unity converts the
		/// texture to a compressed format.
		/// </summary>
		public void Compress(bool highQuality)
		{
		}

		/// Copies from the active render texture (blank when none is active: nothing renders the screen).
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			// recalculateMipMaps is ignored here; with no active render texture this stub writes
			// opaque black, whereas Unity reads from the screen.
			RenderTexture from = RenderTexture.active;
			int sx = (int)source.x;
			int sy = (int)source.y;
			int w = (int)source.width;
			int h = (int)source.height;
			for (int j = 0; j < h; j++)
			{
				for (int i = 0; i < w; i++)
				{
					int tx = destX + i;
					int ty = destY + j;
					if (tx < 0 || ty < 0 || tx >= texWidth || ty >= texHeight)
					{
						continue;
					}
					Color c = from != null ? Sample(from.PixelBuffer(), from.width, from.height, sx + i, sy + j) : new Color(0f, 0f, 0f, 1f);
					pixels[ty * texWidth + tx] = Store(c);
				}
			}
		}

		public void ReadPixels(Rect source, int destX, int destY)
		{
			ReadPixels(source, destX, destY, true);
		}

		/// Raw bytes in the texture's format (8-bit formats a byte per channel, float formats 4 bytes, half formats 2).
		public byte[] GetRawTextureData()
		{
			// Only level 0 is written even when mipmapCount is above 1, whereas Unity's raw data
			// holds every mip. Compressed and packed formats such as DXT1, DXT5, RGB565 and
			// ARGB4444 take the default layout of four bytes per pixel, not their real encoding.
			int channels;
			int size;
			Layout(out channels, out size);
			byte[] result = new byte[pixels.Length * channels * size];
			int o = 0;
			for (int i = 0; i < pixels.Length; i++)
			{
				for (int c = 0; c < channels; c++)
				{
					float v = Channel(pixels[i], c);
					if (size == 1)
					{
						result[o] = ToByte(v);
					}
					else if (size == 2)
					{
						if (format == TextureFormat.R16)
						{
							BitConverter.TryWriteBytes(new Span<byte>(result, o, 2), (ushort)Math.Round(Math.Max(0f, Math.Min(1f, v)) * 65535f));
						}
						else
						{
							BitConverter.TryWriteBytes(new Span<byte>(result, o, 2), (Half)v);
						}
					}
					else
					{
						BitConverter.TryWriteBytes(new Span<byte>(result, o, 4), v);
					}
					o += size;
				}
			}
			return result;
		}

		/// <summary>
		/// Expects the same layout that GetRawTextureData writes: level 0 only, with compressed and
		/// packed formats at four bytes per pixel, unlike Unity's real layouts.
		/// </summary>
		public void LoadRawTextureData(byte[] data)
		{
			int channels;
			int size;
			Layout(out channels, out size);
			if (data == null || data.Length < pixels.Length * channels * size)
			{
				throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
			}
			int o = 0;
			for (int i = 0; i < pixels.Length; i++)
			{
				float[] v = new float[4];
				for (int c = 0; c < channels; c++)
				{
					if (size == 1)
					{
						v[c] = data[o] / 255f;
					}
					else if (size == 2)
					{
						v[c] = format == TextureFormat.R16 ? BitConverter.ToUInt16(data, o) / 65535f : (float)BitConverter.ToHalf(data, o);
					}
					else
					{
						v[c] = BitConverter.ToSingle(data, o);
					}
					o += size;
				}
				pixels[i] = Store(FromChannels(v, channels));
			}
		}

		private void Layout(out int channels, out int size)
		{
			switch (format)
			{
				case TextureFormat.Alpha8:
				case TextureFormat.R8:
					channels = 1;
					size = 1;
					break;
				case TextureFormat.R16:
				case TextureFormat.RHalf:
					channels = 1;
					size = 2;
					break;
				case TextureFormat.RFloat:
					channels = 1;
					size = 4;
					break;
				case TextureFormat.RG16:
					channels = 2;
					size = 1;
					break;
				case TextureFormat.RGHalf:
					channels = 2;
					size = 2;
					break;
				case TextureFormat.RGFloat:
					channels = 2;
					size = 4;
					break;
				case TextureFormat.RGB24:
					channels = 3;
					size = 1;
					break;
				case TextureFormat.RGBAHalf:
					channels = 4;
					size = 2;
					break;
				case TextureFormat.RGBAFloat:
					channels = 4;
					size = 4;
					break;
				default:
					channels = 4;
					size = 1;
					break;
			}
		}

		private float Channel(Color c, int index)
		{
			switch (format)
			{
				case TextureFormat.Alpha8:
					return c.a;
				case TextureFormat.ARGB32:
					return index == 0 ? c.a : index == 1 ? c.r : index == 2 ? c.g : c.b;
				case TextureFormat.BGRA32:
					return index == 0 ? c.b : index == 1 ? c.g : index == 2 ? c.r : c.a;
				default:
					return c[index];
			}
		}

		private Color FromChannels(float[] v, int channels)
		{
			switch (format)
			{
				case TextureFormat.Alpha8:
					return new Color(1f, 1f, 1f, v[0]);
				case TextureFormat.ARGB32:
					return new Color(v[1], v[2], v[3], v[0]);
				case TextureFormat.BGRA32:
					return new Color(v[2], v[1], v[0], v[3]);
				default:
					return new Color(v[0], channels > 1 ? v[1] : 0f, channels > 2 ? v[2] : 0f, channels > 3 ? v[3] : 1f);
			}
		}

		public byte[] EncodeToPNG()
		{
			return ImageCodec.EncodePng(texWidth, texHeight, pixels, HasAlpha);
		}

		public byte[] EncodeToJPG(int quality)
		{
			return ImageCodec.EncodeJpg(texWidth, texHeight, pixels, quality);
		}

		public byte[] EncodeToJPG()
		{
			return EncodeToJPG(75);
		}

		/// Reads PNG or JPG data; the texture takes the image's size.
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			// markNonReadable is ignored in this stub and the texture stays readable, unlike
			// Unity.
			int w;
			int h;
			Color[] decoded = ImageCodec.Decode(data, out w, out h);
			if (decoded == null)
			{
				return false;
			}
			if (format != TextureFormat.RGB24 && format != TextureFormat.RGBA32 && format != TextureFormat.ARGB32)
			{
				format = TextureFormat.RGBA32;
			}
			Allocate(w, h, mipCount > 1);
			for (int i = 0; i < decoded.Length; i++)
			{
				pixels[i] = Store(decoded[i]);
			}
			return true;
		}

		public bool LoadImage(byte[] data)
		{
			return LoadImage(data, false);
		}

		public static Texture2D CreateExternalTexture(int width, int height, TextureFormat format, bool mipChain, bool linear, IntPtr nativeTex)
		{
			// nativeTex is ignored in this stub: a new in-memory texture is returned, whereas
			// Unity wraps the native texture.
			return new Texture2D(width, height, format, mipChain, linear);
		}
	}

	public static class ImageConversion
	{
		public static byte[] EncodeToPNG(this Texture2D tex)
		{
			return tex.EncodeToPNG();
		}

		public static byte[] EncodeToJPG(this Texture2D tex, int quality)
		{
			return tex.EncodeToJPG(quality);
		}

		public static byte[] EncodeToJPG(this Texture2D tex)
		{
			return tex.EncodeToJPG();
		}

		public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
		{
			return tex.LoadImage(data, markNonReadable);
		}

		public static bool LoadImage(this Texture2D tex, byte[] data)
		{
			return tex.LoadImage(data);
		}
	}

	public struct RenderTextureDescriptor
	{
		public int width;
		public int height;
		public int msaaSamples;
		public int volumeDepth;
		public int mipCount;
		public int depthBufferBits;
		public RenderTextureFormat colorFormat;
		public Rendering.TextureDimension dimension;
		public bool sRGB;
		public bool useMipMap;
		public bool autoGenerateMips;
		public bool enableRandomWrite;
		public RenderTextureMemoryless memoryless;

		public RenderTextureDescriptor(int width, int height) : this(width, height, RenderTextureFormat.Default, 0)
		{
		}

		public RenderTextureDescriptor(int width, int height, RenderTextureFormat colorFormat) : this(width, height, colorFormat, 0)
		{
		}

		public RenderTextureDescriptor(int width, int height, RenderTextureFormat colorFormat, int depthBufferBits)
		{
			this.width = width;
			this.height = height;
			this.colorFormat = colorFormat;
			this.depthBufferBits = depthBufferBits;
			msaaSamples = 1;
			volumeDepth = 1;
			mipCount = -1;
			dimension = Rendering.TextureDimension.Tex2D;
			sRGB = false;
			useMipMap = false;
			autoGenerateMips = true;
			enableRandomWrite = false;
			memoryless = RenderTextureMemoryless.None;
		}
	}

	/// Nothing renders into it; it keeps the pixels that Blit, CopyTexture and GL.Clear put there.
	public class RenderTexture : Texture
	{
		private static readonly List<RenderTexture> pool = new List<RenderTexture>();

		static RenderTexture()
		{
			EngineLoop.OnReset += () =>
			{
				lock (pool)
				{
					pool.Clear();
				}
				active = null;
			};
		}
		private Color[] pixels;
		private RenderTextureDescriptor desc;
		private bool created;

		private RenderTexture() : this(256, 256, 24)
		{
		}

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default, RenderTextureReadWrite.Default)
		{
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth, format, RenderTextureReadWrite.Default)
		{
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
		{
			desc = new RenderTextureDescriptor(width, height, format, depth);
			desc.sRGB = readWrite == RenderTextureReadWrite.sRGB;
		}

		public RenderTexture(RenderTextureDescriptor desc)
		{
			this.desc = desc;
		}

		public RenderTexture(RenderTexture textureToCopy)
		{
			desc = textureToCopy.desc;
			filterMode = textureToCopy.filterMode;
			wrapMode = textureToCopy.wrapMode;
		}

		public static RenderTexture active { get; set; }

		public override int width
		{
			get { return desc.width; }
			set
			{
				desc.width = value;
				pixels = null;
			}
		}

		public override int height
		{
			get { return desc.height; }
			set
			{
				desc.height = value;
				pixels = null;
			}
		}

		public int depth
		{
			get { return desc.depthBufferBits; }
			set { desc.depthBufferBits = value; }
		}

		public RenderTextureFormat format
		{
			get { return desc.colorFormat; }
			set { desc.colorFormat = value; }
		}

		public int antiAliasing
		{
			get { return desc.msaaSamples; }
			set { desc.msaaSamples = value; }
		}

		public bool enableRandomWrite
		{
			get { return desc.enableRandomWrite; }
			set { desc.enableRandomWrite = value; }
		}

		public bool useMipMap
		{
			get { return desc.useMipMap; }
			set { desc.useMipMap = value; }
		}

		public bool autoGenerateMips
		{
			get { return desc.autoGenerateMips; }
			set { desc.autoGenerateMips = value; }
		}

		public int volumeDepth
		{
			get { return desc.volumeDepth; }
			set { desc.volumeDepth = value; }
		}

		public new Rendering.TextureDimension dimension
		{
			get { return desc.dimension; }
			set { desc.dimension = value; }
		}

		public bool sRGB
		{
			get { return desc.sRGB; }
		}

		public RenderTextureMemoryless memorylessMode
		{
			get { return desc.memoryless; }
			set { desc.memoryless = value; }
		}

		public RenderTextureDescriptor descriptor
		{
			get { return desc; }
			set
			{
				desc = value;
				pixels = null;
			}
		}

		public RenderBuffer colorBuffer
		{
			get { return new RenderBuffer(this); }
		}

		public RenderBuffer depthBuffer
		{
			get { return new RenderBuffer(this); }
		}

		internal override Color[] PixelBuffer()
		{
			int size = Math.Max(0, desc.width) * Math.Max(0, desc.height);
			if (pixels == null || pixels.Length != size)
			{
				pixels = new Color[size];
			}
			return pixels;
		}

		internal override Color Store(Color c)
		{
			switch (desc.colorFormat)
			{
				case RenderTextureFormat.RFloat:
				case RenderTextureFormat.RHalf:
				case RenderTextureFormat.RInt:
					return new Color(c.r, 0f, 0f, 1f);
				case RenderTextureFormat.R8:
				case RenderTextureFormat.R16:
					return new Color(Texture2D.ToByte(c.r) / 255f, 0f, 0f, 1f);
				case RenderTextureFormat.RGFloat:
				case RenderTextureFormat.RGHalf:
				case RenderTextureFormat.RGInt:
					return new Color(c.r, c.g, 0f, 1f);
				case RenderTextureFormat.RG16:
				case RenderTextureFormat.RG32:
					return new Color(Texture2D.ToByte(c.r) / 255f, Texture2D.ToByte(c.g) / 255f, 0f, 1f);
				case RenderTextureFormat.ARGB32:
				case RenderTextureFormat.BGRA32:
				case RenderTextureFormat.Default:
					return new Color(Texture2D.ToByte(c.r) / 255f, Texture2D.ToByte(c.g) / 255f, Texture2D.ToByte(c.b) / 255f, Texture2D.ToByte(c.a) / 255f);
				default:
					return c;
			}
		}

		internal void Fill(Color color)
		{
			Color[] buffer = PixelBuffer();
			Color stored = Store(color);
			for (int i = 0; i < buffer.Length; i++)
			{
				buffer[i] = stored;
			}
			IncrementUpdateCount();
		}

		public bool Create()
		{
			PixelBuffer();
			created = true;
			return true;
		}

		public bool IsCreated()
		{
			return created;
		}

		public void Release()
		{
			created = false;
			pixels = null;
		}

		/// <summary>
		/// Empty in this stub, so the pixels stay as they were.
		/// </summary>
		public void DiscardContents()
		{
		}

		public void DiscardContents(bool discardColor, bool discardDepth)
		{
		}

		public void MarkRestoreExpected()
		{
		}

		/// <summary>
		/// Empty in this stub, so no mip levels are built, whereas Unity generates them from level
		/// 0.
		/// </summary>
		public void GenerateMips()
		{
		}

		public void SetGlobalShaderProperty(string propertyName)
		{
			Shader.SetGlobalTexture(propertyName, this);
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default, int antiAliasing = 1)
		{
			RenderTextureDescriptor d = new RenderTextureDescriptor(width, height, format, depthBuffer);
			d.msaaSamples = antiAliasing;
			d.sRGB = readWrite == RenderTextureReadWrite.sRGB;
			return GetTemporary(d);
		}

		/// Reuses a released temporary texture of the same description, like Unity's pool.
		public static RenderTexture GetTemporary(RenderTextureDescriptor desc)
		{
			lock (pool)
			{
				for (int i = 0; i < pool.Count; i++)
				{
					RenderTexture candidate = pool[i];
					if (candidate != null && candidate.desc.Equals(desc))
					{
						pool.RemoveAt(i);
						return candidate;
					}
				}
			}
			RenderTexture texture = new RenderTexture(desc);
			texture.name = "TempBuffer";
			texture.Create();
			return texture;
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
			if (temp == null)
			{
				return;
			}
			lock (pool)
			{
				if (!pool.Contains(temp))
				{
					pool.Add(temp);
				}
			}
		}

		public static bool SupportsStencil(RenderTexture rt)
		{
			return rt != null && rt.depth >= 24;
		}
	}

	public class Cubemap : Texture
	{
		private Cubemap() : this(64, TextureFormat.RGBA32, false)
		{
		}

		/// <summary>
		/// mipChain is ignored here and mipmapCount stays 1. This stub keeps no pixel buffer, so
		/// copies into or out of a cubemap give blank pixels.
		/// </summary>
		public Cubemap(int width, TextureFormat format, bool mipChain)
		{
			this.width = width;
			this.height = width;
			this.format = format;
			dimension = Rendering.TextureDimension.Cube;
		}

		public TextureFormat format { get; private set; }
	}

	/// Slices of equal size, each a real pixel buffer (CopyTexture fills them).
	public sealed class Texture2DArray : Texture
	{
		private Color[][] slices;

		private Texture2DArray() : this(4, 4, 1, TextureFormat.RGBA32, false, false)
		{
		}

		public Texture2DArray(int width, int height, int depth, TextureFormat textureFormat, bool mipChain) : this(width, height, depth, textureFormat, mipChain, false)
		{
		}

		/// <summary>
		/// mipChain is ignored in this stub, so mipmapCount stays 1.
		/// </summary>
		public Texture2DArray(int width, int height, int depth, TextureFormat textureFormat, bool mipChain, bool linear)
		{
			if (depth <= 0)
			{
				throw new ArgumentException("Texture2DArray depth must be positive");
			}
			this.width = width;
			this.height = height;
			this.depth = depth;
			format = textureFormat;
			this.linear = linear;
			dimension = Rendering.TextureDimension.Tex2DArray;
			slices = new Color[depth][];
			for (int i = 0; i < depth; i++)
			{
				slices[i] = new Color[width * height];
			}
		}

		public int depth { get; private set; }
		public TextureFormat format { get; private set; }
		public bool linear { get; private set; }

		/// <summary>
		/// Code that treats the array as a plain texture, such as CopyPixels, sees only slice 0.
		/// </summary>
		internal override Color[] PixelBuffer()
		{
			return slices[0];
		}

		internal Color[] Slice(int element)
		{
			return slices[element];
		}

		public Color[] GetPixels(int arrayElement)
		{
			return (Color[])slices[arrayElement].Clone();
		}

		public Color[] GetPixels(int arrayElement, int miplevel)
		{
			return GetPixels(arrayElement);
		}

		public void SetPixels(Color[] colors, int arrayElement)
		{
			if (colors == null || colors.Length != slices[arrayElement].Length)
			{
				throw new ArgumentException("SetPixels: the array must hold width*height colours");
			}
			Array.Copy(colors, slices[arrayElement], colors.Length);
		}

		public void SetPixels(Color[] colors, int arrayElement, int miplevel)
		{
			SetPixels(colors, arrayElement);
		}

		public void Apply()
		{
			IncrementUpdateCount();
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false)
		{
			IncrementUpdateCount();
		}
	}

	/// The old movie texture: plays silently for its duration.
	public sealed class MovieTexture : Texture
	{
		private float startTime;
		private float pausedAt;
		private bool playing;

		public AudioClip audioClip { get; set; }
		public bool loop { get; set; }
		public float duration { get; set; }

		public bool isReadyToPlay
		{
			// Always true in this stub, whereas Unity reports whether enough of the movie has
			// loaded to play.
			get { return true; }
		}

		public bool isPlaying
		{
			get
			{
				if (playing && !loop && duration > 0f && Time.time - startTime >= duration)
				{
					playing = false;
				}
				return playing;
			}
		}

		public void Play()
		{
			startTime = Time.time - pausedAt;
			pausedAt = 0f;
			playing = true;
		}

		public void Pause()
		{
			if (playing)
			{
				pausedAt = Time.time - startTime;
				playing = false;
			}
		}

		public void Stop()
		{
			playing = false;
			pausedAt = 0f;
		}
	}

	public sealed class Sprite : Object
	{
		private Vector2[] spriteVertices;
		private ushort[] spriteTriangles;

		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect { get; private set; }
		public Vector2 textureRectOffset { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }
		public Vector4 border { get; private set; }
		public bool packed { get; private set; }
		public SpritePackingMode packingMode { get; private set; }
		public Texture2D associatedAlphaSplitTexture { get; private set; }

		/// Sprite in local units: the rect size over pixelsPerUnit, placed so that the pivot is at the origin.
		public Bounds bounds
		{
			get
			{
				float ppu = pixelsPerUnit > 0f ? pixelsPerUnit : 100f;
				Vector2 size = new Vector2(rect.width / ppu, rect.height / ppu);
				Vector2 center = new Vector2(size.x * 0.5f - pivot.x / ppu, size.y * 0.5f - pivot.y / ppu);
				return new Bounds(new Vector3(center.x, center.y, 0f), new Vector3(size.x, size.y, 0.2f));
			}
		}

		public Vector2[] uv
		{
			get
			{
				float tw = texture != null && texture.width > 0 ? texture.width : 1f;
				float th = texture != null && texture.height > 0 ? texture.height : 1f;
				Rect r = textureRect;
				return new Vector2[]
				{
					new Vector2(r.xMin / tw, r.yMax / th),
					new Vector2(r.xMax / tw, r.yMax / th),
					new Vector2(r.xMax / tw, r.yMin / th),
					new Vector2(r.xMin / tw, r.yMin / th)
				};
			}
		}

		public Vector2[] vertices
		{
			get
			{
				if (spriteVertices != null)
				{
					return (Vector2[])spriteVertices.Clone();
				}
				Bounds b = bounds;
				return new Vector2[]
				{
					new Vector2(b.min.x, b.max.y),
					new Vector2(b.max.x, b.max.y),
					new Vector2(b.max.x, b.min.y),
					new Vector2(b.min.x, b.min.y)
				};
			}
		}

		public ushort[] triangles
		{
			get { return spriteTriangles != null ? (ushort[])spriteTriangles.Clone() : new ushort[] { 0, 1, 2, 2, 3, 0 }; }
		}

		public void OverrideGeometry(Vector2[] vertices, ushort[] triangles)
		{
			spriteVertices = (Vector2[])vertices.Clone();
			spriteTriangles = (ushort[])triangles.Clone();
		}

		/// pivot is normalized (0..1) over the rect, as in Unity.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default(Vector4), bool generateFallbackPhysicsShape = false)
		{
			// extrude, meshType and generateFallbackPhysicsShape are ignored in this stub, so the
			// sprite is always the quad of its rect. Unity builds a tight outline mesh for
			// SpriteMeshType.Tight.
			if (texture == null)
			{
				return null;
			}
			if (rect.xMin < 0f || rect.yMin < 0f || rect.xMax > texture.width || rect.yMax > texture.height)
			{
				Debug.LogError("Could not create sprite (" + rect.x + ", " + rect.y + ", " + rect.width + ", " + rect.height + ") from a " + texture.width + "x" + texture.height + " texture.");
				return null;
			}
			Sprite sprite = new Sprite();
			sprite.texture = texture;
			sprite.rect = rect;
			sprite.textureRect = rect;
			sprite.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			sprite.pixelsPerUnit = pixelsPerUnit;
			sprite.border = border;
			return sprite;
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
		{
			return Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, border, false);
		}
	}
}
