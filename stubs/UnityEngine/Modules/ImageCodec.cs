// Stand-in for the Unity engine: the PNG and JPG reading and writing behind Texture2D (pixels bottom row first, as Unity keeps them).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	internal static partial class ImageCodec
	{
		private static readonly byte[] pngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };
		private static uint[] crcTable;

		public static Color[] Decode(byte[] data, out int width, out int height)
		{
			width = 0;
			height = 0;
			if (data == null || data.Length < 8)
			{
				return null;
			}
			try
			{
				if (StartsWith(data, pngSignature))
				{
					return DecodePng(data, out width, out height);
				}
				if (data[0] == 0xFF && data[1] == 0xD8)
				{
					return DecodeJpg(data, out width, out height);
				}
			}
			catch (Exception)
			{
				width = 0;
				height = 0;
			}
			return null;
		}

		private static bool StartsWith(byte[] data, byte[] prefix)
		{
			if (data.Length < prefix.Length)
			{
				return false;
			}
			for (int i = 0; i < prefix.Length; i++)
			{
				if (data[i] != prefix[i])
				{
					return false;
				}
			}
			return true;
		}

		// ---- PNG ----

		private static uint Crc(byte[] buffer, int offset, int count, uint crc = 0xFFFFFFFFu)
		{
			if (crcTable == null)
			{
				uint[] table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
					{
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					}
					table[n] = c;
				}
				crcTable = table;
			}
			for (int i = 0; i < count; i++)
			{
				crc = crcTable[(crc ^ buffer[offset + i]) & 0xFF] ^ (crc >> 8);
			}
			return crc;
		}

		private static void WriteBigEndian(Stream s, uint v)
		{
			s.WriteByte((byte)(v >> 24));
			s.WriteByte((byte)(v >> 16));
			s.WriteByte((byte)(v >> 8));
			s.WriteByte((byte)v);
		}

		private static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] chunk = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++)
			{
				chunk[i] = (byte)type[i];
			}
			Array.Copy(data, 0, chunk, 4, data.Length);
			WriteBigEndian(s, (uint)data.Length);
			s.Write(chunk, 0, chunk.Length);
			WriteBigEndian(s, Crc(chunk, 0, chunk.Length) ^ 0xFFFFFFFFu);
		}

		public static byte[] EncodePng(int width, int height, Color[] pixels, bool alpha)
		{
			int channels = alpha ? 4 : 3;
			MemoryStream raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					Color c = pixels[y * width + x];
					raw.WriteByte(Texture2D.ToByte(c.r));
					raw.WriteByte(Texture2D.ToByte(c.g));
					raw.WriteByte(Texture2D.ToByte(c.b));
					if (alpha)
					{
						raw.WriteByte(Texture2D.ToByte(c.a));
					}
				}
			}
			MemoryStream compressed = new MemoryStream();
			using (ZLibStream z = new ZLibStream(compressed, CompressionLevel.Optimal, true))
			{
				raw.Position = 0;
				raw.CopyTo(z);
			}
			MemoryStream output = new MemoryStream();
			output.Write(pngSignature, 0, pngSignature.Length);
			MemoryStream header = new MemoryStream();
			WriteBigEndian(header, (uint)width);
			WriteBigEndian(header, (uint)height);
			header.WriteByte(8);
			header.WriteByte((byte)(channels == 4 ? 6 : 2));
			header.WriteByte(0);
			header.WriteByte(0);
			header.WriteByte(0);
			WriteChunk(output, "IHDR", header.ToArray());
			WriteChunk(output, "IDAT", compressed.ToArray());
			WriteChunk(output, "IEND", new byte[0]);
			return output.ToArray();
		}

		private static int ReadBigEndian(byte[] d, int o)
		{
			return (d[o] << 24) | (d[o + 1] << 16) | (d[o + 2] << 8) | d[o + 3];
		}

		private static Color[] DecodePng(byte[] data, out int width, out int height)
		{
			width = 0;
			height = 0;
			int bitDepth = 0;
			int colorType = 0;
			int interlace = 0;
			byte[] palette = null;
			byte[] transparency = null;
			MemoryStream idat = new MemoryStream();
			int pos = 8;
			while (pos + 8 <= data.Length)
			{
				int length = ReadBigEndian(data, pos);
				string type = new string(new char[] { (char)data[pos + 4], (char)data[pos + 5], (char)data[pos + 6], (char)data[pos + 7] });
				int start = pos + 8;
				if (type == "IHDR")
				{
					width = ReadBigEndian(data, start);
					height = ReadBigEndian(data, start + 4);
					bitDepth = data[start + 8];
					colorType = data[start + 9];
					interlace = data[start + 12];
				}
				else if (type == "PLTE")
				{
					palette = new byte[length];
					Array.Copy(data, start, palette, 0, length);
				}
				else if (type == "tRNS")
				{
					transparency = new byte[length];
					Array.Copy(data, start, transparency, 0, length);
				}
				else if (type == "IDAT")
				{
					idat.Write(data, start, length);
				}
				else if (type == "IEND")
				{
					break;
				}
				pos = start + length + 4;
			}
			// An interlaced PNG gives null here, so loading it fails, while Unity's own image
			// loading reads interlaced PNG files.
			if (width <= 0 || height <= 0 || interlace != 0)
			{
				return null;
			}
			int channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 3 ? 1 : colorType == 4 ? 2 : 4;
			int bitsPerPixel = channels * bitDepth;
			int stride = (width * bitsPerPixel + 7) / 8;
			int bpp = Math.Max(1, bitsPerPixel / 8);
			byte[] raw = new byte[(stride + 1) * height];
			idat.Position = 0;
			using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
			{
				int read = 0;
				while (read < raw.Length)
				{
					int n = z.Read(raw, read, raw.Length - read);
					if (n <= 0)
					{
						return null;
					}
					read += n;
				}
			}
			byte[] prev = new byte[stride];
			byte[] line = new byte[stride];
			Color[] result = new Color[width * height];
			float max = (1 << bitDepth) - 1;
			for (int y = 0; y < height; y++)
			{
				int filter = raw[y * (stride + 1)];
				Array.Copy(raw, y * (stride + 1) + 1, line, 0, stride);
				for (int i = 0; i < stride; i++)
				{
					int a = i >= bpp ? line[i - bpp] : 0;
					int b = prev[i];
					int c = i >= bpp ? prev[i - bpp] : 0;
					int add;
					switch (filter)
					{
						case 1:
							add = a;
							break;
						case 2:
							add = b;
							break;
						case 3:
							add = (a + b) / 2;
							break;
						case 4:
						{
							int p = a + b - c;
							int pa = Math.Abs(p - a);
							int pb = Math.Abs(p - b);
							int pc = Math.Abs(p - c);
							add = pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
							break;
						}
						default:
							add = 0;
							break;
					}
					line[i] = (byte)(line[i] + add);
				}
				int row = height - 1 - y;
				for (int x = 0; x < width; x++)
				{
					float[] v = new float[channels];
					for (int ch = 0; ch < channels; ch++)
					{
						int sample;
						if (bitDepth == 8)
						{
							sample = line[x * channels + ch];
						}
						else if (bitDepth == 16)
						{
							int o = (x * channels + ch) * 2;
							sample = (line[o] << 8) | line[o + 1];
						}
						else
						{
							int bit = (x * channels + ch) * bitDepth;
							sample = (line[bit / 8] >> (8 - bitDepth - bit % 8)) & ((1 << bitDepth) - 1);
						}
						v[ch] = colorType == 3 ? sample : sample / max;
					}
					Color color;
					switch (colorType)
					{
						case 0:
							color = new Color(v[0], v[0], v[0], 1f);
							break;
						case 2:
							color = new Color(v[0], v[1], v[2], 1f);
							break;
						case 3:
						{
							int index = (int)v[0];
							if (palette == null || index * 3 + 2 >= palette.Length)
							{
								return null;
							}
							float alpha = transparency != null && index < transparency.Length ? transparency[index] / 255f : 1f;
							color = new Color(palette[index * 3] / 255f, palette[index * 3 + 1] / 255f, palette[index * 3 + 2] / 255f, alpha);
							break;
						}
						case 4:
							color = new Color(v[0], v[0], v[0], v[1]);
							break;
						default:
							color = new Color(v[0], v[1], v[2], v[3]);
							break;
					}
					result[row * width + x] = color;
				}
				byte[] swap = prev;
				prev = line;
				line = swap;
			}
			return result;
		}
	}
}
