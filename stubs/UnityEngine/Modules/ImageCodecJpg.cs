// Stand-in for the Unity engine: baseline JPG writing (4:4:4) and reading (baseline, any sampling) for Texture2D.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	internal static partial class ImageCodec
	{
		private static readonly int[] zigZag =
		{
			0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 32, 25, 18, 11, 4, 5,
			12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13, 6, 7, 14, 21, 28,
			35, 42, 49, 56, 57, 50, 43, 36, 29, 22, 15, 23, 30, 37, 44, 51,
			58, 59, 52, 45, 38, 31, 39, 46, 53, 60, 61, 54, 47, 55, 62, 63
		};

		private static readonly int[] baseLuminance =
		{
			16, 11, 10, 16, 24, 40, 51, 61, 12, 12, 14, 19, 26, 58, 60, 55,
			14, 13, 16, 24, 40, 57, 69, 56, 14, 17, 22, 29, 51, 87, 80, 62,
			18, 22, 37, 56, 68, 109, 103, 77, 24, 35, 55, 64, 81, 104, 113, 92,
			49, 64, 78, 87, 103, 121, 120, 101, 72, 92, 95, 98, 112, 100, 103, 99
		};

		private static readonly int[] baseChrominance =
		{
			17, 18, 24, 47, 99, 99, 99, 99, 18, 21, 26, 66, 99, 99, 99, 99,
			24, 26, 56, 99, 99, 99, 99, 99, 47, 66, 99, 99, 99, 99, 99, 99,
			99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99,
			99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99
		};

		private static readonly byte[] dcLumBits = { 0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0 };
		private static readonly byte[] dcLumVals = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
		private static readonly byte[] dcChrBits = { 0, 3, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0 };
		private static readonly byte[] dcChrVals = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
		private static readonly byte[] acLumBits = { 0, 2, 1, 3, 3, 2, 4, 3, 5, 5, 4, 4, 0, 0, 1, 0x7d };
		private static readonly byte[] acLumVals =
		{
			0x01, 0x02, 0x03, 0x00, 0x04, 0x11, 0x05, 0x12, 0x21, 0x31, 0x41, 0x06, 0x13, 0x51, 0x61, 0x07,
			0x22, 0x71, 0x14, 0x32, 0x81, 0x91, 0xa1, 0x08, 0x23, 0x42, 0xb1, 0xc1, 0x15, 0x52, 0xd1, 0xf0,
			0x24, 0x33, 0x62, 0x72, 0x82, 0x09, 0x0a, 0x16, 0x17, 0x18, 0x19, 0x1a, 0x25, 0x26, 0x27, 0x28,
			0x29, 0x2a, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49,
			0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69,
			0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x83, 0x84, 0x85, 0x86, 0x87, 0x88, 0x89,
			0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5, 0xa6, 0xa7,
			0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3, 0xc4, 0xc5,
			0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda, 0xe1, 0xe2,
			0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf1, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8,
			0xf9, 0xfa
		};
		private static readonly byte[] acChrBits = { 0, 2, 1, 2, 4, 4, 3, 4, 7, 5, 4, 4, 0, 1, 2, 0x77 };
		private static readonly byte[] acChrVals =
		{
			0x00, 0x01, 0x02, 0x03, 0x11, 0x04, 0x05, 0x21, 0x31, 0x06, 0x12, 0x41, 0x51, 0x07, 0x61, 0x71,
			0x13, 0x22, 0x32, 0x81, 0x08, 0x14, 0x42, 0x91, 0xa1, 0xb1, 0xc1, 0x09, 0x23, 0x33, 0x52, 0xf0,
			0x15, 0x62, 0x72, 0xd1, 0x0a, 0x16, 0x24, 0x34, 0xe1, 0x25, 0xf1, 0x17, 0x18, 0x19, 0x1a, 0x26,
			0x27, 0x28, 0x29, 0x2a, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48,
			0x49, 0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68,
			0x69, 0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x82, 0x83, 0x84, 0x85, 0x86, 0x87,
			0x88, 0x89, 0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5,
			0xa6, 0xa7, 0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3,
			0xc4, 0xc5, 0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda,
			0xe2, 0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8,
			0xf9, 0xfa
		};

		private static float[,] cosTable;

		private static float[,] Cosines()
		{
			if (cosTable == null)
			{
				float[,] t = new float[8, 8];
				for (int x = 0; x < 8; x++)
				{
					for (int u = 0; u < 8; u++)
					{
						t[x, u] = (float)Math.Cos((2 * x + 1) * u * Math.PI / 16.0) * (u == 0 ? (float)Math.Sqrt(0.5) : 1f);
					}
				}
				cosTable = t;
			}
			return cosTable;
		}

		/// Canonical Huffman codes (code, length) for each symbol.
		private static void BuildCodes(byte[] bits, byte[] vals, out int[] codes, out int[] lengths)
		{
			codes = new int[256];
			lengths = new int[256];
			int code = 0;
			int k = 0;
			for (int len = 1; len <= 16; len++)
			{
				for (int i = 0; i < bits[len - 1]; i++)
				{
					codes[vals[k]] = code;
					lengths[vals[k]] = len;
					k++;
					code++;
				}
				code <<= 1;
			}
		}

		private sealed class BitWriter
		{
			private readonly Stream stream;
			private int buffer;
			private int count;

			public BitWriter(Stream stream)
			{
				this.stream = stream;
			}

			public void Write(int code, int length)
			{
				for (int i = length - 1; i >= 0; i--)
				{
					buffer = (buffer << 1) | ((code >> i) & 1);
					count++;
					if (count == 8)
					{
						Emit();
					}
				}
			}

			private void Emit()
			{
				stream.WriteByte((byte)buffer);
				if (buffer == 0xFF)
				{
					stream.WriteByte(0);
				}
				buffer = 0;
				count = 0;
			}

			public void Flush()
			{
				while (count != 0)
				{
					Write(1, 1);
				}
			}
		}

		private static void Marker(Stream s, int marker, byte[] payload)
		{
			s.WriteByte(0xFF);
			s.WriteByte((byte)marker);
			if (payload != null)
			{
				s.WriteByte((byte)((payload.Length + 2) >> 8));
				s.WriteByte((byte)(payload.Length + 2));
				s.Write(payload, 0, payload.Length);
			}
		}

		private static int[] ScaledTable(int[] table, int quality)
		{
			quality = Math.Max(1, Math.Min(100, quality));
			int scale = quality < 50 ? 5000 / quality : 200 - quality * 2;
			int[] result = new int[64];
			for (int i = 0; i < 64; i++)
			{
				result[i] = Math.Max(1, Math.Min(255, (table[i] * scale + 50) / 100));
			}
			return result;
		}

		public static byte[] EncodeJpg(int width, int height, Color[] pixels, int quality)
		{
			int[] qLum = ScaledTable(baseLuminance, quality);
			int[] qChr = ScaledTable(baseChrominance, quality);
			MemoryStream s = new MemoryStream();
			Marker(s, 0xD8, null);
			Marker(s, 0xE0, new byte[] { 0x4A, 0x46, 0x49, 0x46, 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 });
			byte[] dqt = new byte[130];
			for (int i = 0; i < 64; i++)
			{
				dqt[1 + i] = (byte)qLum[zigZag[i]];
				dqt[66 + i] = (byte)qChr[zigZag[i]];
			}
			dqt[65] = 1;
			Marker(s, 0xDB, dqt);
			Marker(s, 0xC0, new byte[] { 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 3, 1, 0x11, 0, 2, 0x11, 1, 3, 0x11, 1 });
			MemoryStream dht = new MemoryStream();
			WriteTable(dht, 0x00, dcLumBits, dcLumVals);
			WriteTable(dht, 0x10, acLumBits, acLumVals);
			WriteTable(dht, 0x01, dcChrBits, dcChrVals);
			WriteTable(dht, 0x11, acChrBits, acChrVals);
			Marker(s, 0xC4, dht.ToArray());
			Marker(s, 0xDA, new byte[] { 3, 1, 0x00, 2, 0x11, 3, 0x11, 0, 63, 0 });
			int[][] dcCodes = new int[2][];
			int[][] dcLengths = new int[2][];
			int[][] acCodes = new int[2][];
			int[][] acLengths = new int[2][];
			BuildCodes(dcLumBits, dcLumVals, out dcCodes[0], out dcLengths[0]);
			BuildCodes(dcChrBits, dcChrVals, out dcCodes[1], out dcLengths[1]);
			BuildCodes(acLumBits, acLumVals, out acCodes[0], out acLengths[0]);
			BuildCodes(acChrBits, acChrVals, out acCodes[1], out acLengths[1]);
			BitWriter writer = new BitWriter(s);
			int[] previousDc = new int[3];
			float[] block = new float[64];
			for (int by = 0; by < height; by += 8)
			{
				for (int bx = 0; bx < width; bx += 8)
				{
					for (int component = 0; component < 3; component++)
					{
						for (int y = 0; y < 8; y++)
						{
							for (int x = 0; x < 8; x++)
							{
								int px = Math.Min(width - 1, bx + x);
								int py = height - 1 - Math.Min(height - 1, by + y);
								Color c = pixels[py * width + px];
								float r = Texture2D.ToByte(c.r);
								float g = Texture2D.ToByte(c.g);
								float b = Texture2D.ToByte(c.b);
								float v;
								if (component == 0)
								{
									v = 0.299f * r + 0.587f * g + 0.114f * b;
								}
								else if (component == 1)
								{
									v = -0.168736f * r - 0.331264f * g + 0.5f * b + 128f;
								}
								else
								{
									v = 0.5f * r - 0.418688f * g - 0.081312f * b + 128f;
								}
								block[y * 8 + x] = v - 128f;
							}
						}
						int table = component == 0 ? 0 : 1;
						int[] coefficients = ForwardDct(block, table == 0 ? qLum : qChr);
						int diff = coefficients[0] - previousDc[component];
						previousDc[component] = coefficients[0];
						int size = BitSize(diff);
						writer.Write(dcCodes[table][size], dcLengths[table][size]);
						writer.Write(Magnitude(diff, size), size);
						int run = 0;
						for (int k = 1; k < 64; k++)
						{
							int value = coefficients[zigZag[k]];
							if (value == 0)
							{
								run++;
								continue;
							}
							while (run > 15)
							{
								writer.Write(acCodes[table][0xF0], acLengths[table][0xF0]);
								run -= 16;
							}
							int bits = BitSize(value);
							int symbol = (run << 4) | bits;
							writer.Write(acCodes[table][symbol], acLengths[table][symbol]);
							writer.Write(Magnitude(value, bits), bits);
							run = 0;
						}
						if (run > 0)
						{
							writer.Write(acCodes[table][0], acLengths[table][0]);
						}
					}
				}
			}
			writer.Flush();
			Marker(s, 0xD9, null);
			return s.ToArray();
		}

		private static void WriteTable(Stream s, int classAndId, byte[] bits, byte[] vals)
		{
			s.WriteByte((byte)classAndId);
			s.Write(bits, 0, 16);
			s.Write(vals, 0, vals.Length);
		}

		private static int BitSize(int value)
		{
			value = Math.Abs(value);
			int size = 0;
			while (value > 0)
			{
				size++;
				value >>= 1;
			}
			return size;
		}

		private static int Magnitude(int value, int size)
		{
			return value >= 0 ? value : value + (1 << size) - 1;
		}

		private static int[] ForwardDct(float[] block, int[] quant)
		{
			float[,] c = Cosines();
			float[] temp = new float[64];
			int[] result = new int[64];
			for (int y = 0; y < 8; y++)
			{
				for (int u = 0; u < 8; u++)
				{
					float sum = 0f;
					for (int x = 0; x < 8; x++)
					{
						sum += block[y * 8 + x] * c[x, u];
					}
					temp[y * 8 + u] = sum * 0.5f;
				}
			}
			for (int u = 0; u < 8; u++)
			{
				for (int v = 0; v < 8; v++)
				{
					float sum = 0f;
					for (int y = 0; y < 8; y++)
					{
						sum += temp[y * 8 + u] * c[y, v];
					}
					result[v * 8 + u] = (int)Math.Round(sum * 0.5f / quant[v * 8 + u]);
				}
			}
			return result;
		}

		private static void InverseDct(int[] coefficients, float[] output)
		{
			float[,] c = Cosines();
			float[] temp = new float[64];
			for (int v = 0; v < 8; v++)
			{
				for (int x = 0; x < 8; x++)
				{
					float sum = 0f;
					for (int u = 0; u < 8; u++)
					{
						sum += coefficients[v * 8 + u] * c[x, u];
					}
					temp[v * 8 + x] = sum * 0.5f;
				}
			}
			for (int x = 0; x < 8; x++)
			{
				for (int y = 0; y < 8; y++)
				{
					float sum = 0f;
					for (int v = 0; v < 8; v++)
					{
						sum += temp[v * 8 + x] * c[y, v];
					}
					output[y * 8 + x] = sum * 0.5f;
				}
			}
		}

		// ---- reading ----

		private sealed class HuffmanTable
		{
			public readonly int[] maxCode = new int[18];
			public readonly int[] valueOffset = new int[18];
			public byte[] values;

			public HuffmanTable(byte[] bits, byte[] vals)
			{
				values = vals;
				int code = 0;
				int k = 0;
				for (int len = 1; len <= 16; len++)
				{
					valueOffset[len] = k - code;
					code += bits[len - 1];
					k += bits[len - 1];
					maxCode[len] = bits[len - 1] > 0 ? code - 1 : -1;
					code <<= 1;
				}
				maxCode[17] = int.MaxValue;
			}
		}

		private sealed class BitReader
		{
			private readonly byte[] data;
			private int position;
			private int buffer;
			private int count;

			public BitReader(byte[] data, int position)
			{
				this.data = data;
				this.position = position;
			}

			public int Position
			{
				get { return position; }
			}

			public int Bit()
			{
				if (count == 0)
				{
					buffer = NextByte();
					count = 8;
				}
				count--;
				return (buffer >> count) & 1;
			}

			private int NextByte()
			{
				if (position >= data.Length)
				{
					return 0;
				}
				int b = data[position];
				if (b == 0xFF)
				{
					int next = position + 1 < data.Length ? data[position + 1] : 0;
					if (next == 0)
					{
						position += 2;
						return 0xFF;
					}
					return 0;
				}
				position++;
				return b;
			}

			public int Bits(int n)
			{
				int v = 0;
				for (int i = 0; i < n; i++)
				{
					v = (v << 1) | Bit();
				}
				return v;
			}

			public int Decode(HuffmanTable table)
			{
				int code = 0;
				for (int len = 1; len <= 16; len++)
				{
					code = (code << 1) | Bit();
					if (code <= table.maxCode[len])
					{
						return table.values[code + table.valueOffset[len]];
					}
				}
				throw new InvalidDataException("Bad Huffman code");
			}

			/// Skips to the restart marker and clears the bit buffer.
			public void Restart()
			{
				count = 0;
				while (position + 1 < data.Length && !(data[position] == 0xFF && data[position + 1] >= 0xD0 && data[position + 1] <= 0xD7))
				{
					position++;
				}
				position += 2;
			}
		}

		private sealed class JpgComponent
		{
			public int id;
			public int h;
			public int v;
			public int quant;
			public int dcTable;
			public int acTable;
			public int dc;
			public float[] plane;
			public int planeWidth;
		}

		private static int Extend(int value, int size)
		{
			return size == 0 ? 0 : value < (1 << (size - 1)) ? value - (1 << size) + 1 : value;
		}

		private static Color[] DecodeJpg(byte[] data, out int width, out int height)
		{
			width = 0;
			height = 0;
			int[][] quant = new int[4][];
			HuffmanTable[] dcTables = new HuffmanTable[4];
			HuffmanTable[] acTables = new HuffmanTable[4];
			List<JpgComponent> components = new List<JpgComponent>();
			int restartInterval = 0;
			int pos = 2;
			while (pos + 4 <= data.Length)
			{
				if (data[pos] != 0xFF)
				{
					pos++;
					continue;
				}
				int marker = data[pos + 1];
				if (marker == 0xFF)
				{
					pos++;
					continue;
				}
				if (marker == 0xD9)
				{
					break;
				}
				int length = (data[pos + 2] << 8) | data[pos + 3];
				int start = pos + 4;
				int end = pos + 2 + length;
				switch (marker)
				{
					case 0xDB:
					{
						int p = start;
						while (p < end)
						{
							int precision = data[p] >> 4;
							int id = data[p] & 15;
							p++;
							int[] table = new int[64];
							for (int i = 0; i < 64; i++)
							{
								table[zigZag[i]] = precision == 0 ? data[p + i] : (data[p + 2 * i] << 8) | data[p + 2 * i + 1];
							}
							p += precision == 0 ? 64 : 128;
							quant[id] = table;
						}
						break;
					}
					case 0xC0:
					case 0xC1:
					{
						height = (data[start + 1] << 8) | data[start + 2];
						width = (data[start + 3] << 8) | data[start + 4];
						int count = data[start + 5];
						for (int i = 0; i < count; i++)
						{
							int o = start + 6 + i * 3;
							JpgComponent c = new JpgComponent();
							c.id = data[o];
							c.h = data[o + 1] >> 4;
							c.v = data[o + 1] & 15;
							c.quant = data[o + 2];
							components.Add(c);
						}
						break;
					}
					case 0xC2:
					case 0xC3:
					case 0xC5:
					case 0xC6:
					case 0xC7:
					case 0xC9:
					case 0xCA:
					case 0xCB:
					case 0xCD:
					case 0xCE:
					case 0xCF:
						return null;
					case 0xC4:
					{
						int p = start;
						while (p < end)
						{
							int tableClass = data[p] >> 4;
							int id = data[p] & 15;
							byte[] bits = new byte[16];
							Array.Copy(data, p + 1, bits, 0, 16);
							int total = 0;
							for (int i = 0; i < 16; i++)
							{
								total += bits[i];
							}
							byte[] vals = new byte[total];
							Array.Copy(data, p + 17, vals, 0, total);
							p += 17 + total;
							if (tableClass == 0)
							{
								dcTables[id] = new HuffmanTable(bits, vals);
							}
							else
							{
								acTables[id] = new HuffmanTable(bits, vals);
							}
						}
						break;
					}
					case 0xDD:
						restartInterval = (data[start] << 8) | data[start + 1];
						break;
					case 0xDA:
					{
						int count = data[start];
						for (int i = 0; i < count; i++)
						{
							int id = data[start + 1 + i * 2];
							int tables = data[start + 2 + i * 2];
							JpgComponent c = components.Find(x => x.id == id);
							if (c != null)
							{
								c.dcTable = tables >> 4;
								c.acTable = tables & 15;
							}
						}
						return DecodeScan(data, end, width, height, components, quant, dcTables, acTables, restartInterval);
					}
				}
				pos = end;
			}
			return null;
		}

		private static Color[] DecodeScan(byte[] data, int pos, int width, int height, List<JpgComponent> components, int[][] quant, HuffmanTable[] dcTables, HuffmanTable[] acTables, int restartInterval)
		{
			if (width <= 0 || height <= 0 || components.Count == 0)
			{
				return null;
			}
			int hMax = 1;
			int vMax = 1;
			foreach (JpgComponent c in components)
			{
				hMax = Math.Max(hMax, c.h);
				vMax = Math.Max(vMax, c.v);
			}
			int mcusX = (width + 8 * hMax - 1) / (8 * hMax);
			int mcusY = (height + 8 * vMax - 1) / (8 * vMax);
			foreach (JpgComponent c in components)
			{
				c.planeWidth = mcusX * c.h * 8;
				c.plane = new float[c.planeWidth * mcusY * c.v * 8];
			}
			BitReader reader = new BitReader(data, pos);
			int[] coefficients = new int[64];
			float[] samples = new float[64];
			int mcu = 0;
			for (int my = 0; my < mcusY; my++)
			{
				for (int mx = 0; mx < mcusX; mx++)
				{
					if (restartInterval > 0 && mcu > 0 && mcu % restartInterval == 0)
					{
						reader.Restart();
						foreach (JpgComponent c in components)
						{
							c.dc = 0;
						}
					}
					mcu++;
					foreach (JpgComponent c in components)
					{
						int[] q = quant[c.quant];
						for (int by = 0; by < c.v; by++)
						{
							for (int bx = 0; bx < c.h; bx++)
							{
								Array.Clear(coefficients, 0, 64);
								int size = reader.Decode(dcTables[c.dcTable]);
								c.dc += Extend(reader.Bits(size), size);
								coefficients[0] = c.dc * q[0];
								for (int k = 1; k < 64;)
								{
									int symbol = reader.Decode(acTables[c.acTable]);
									int run = symbol >> 4;
									int bits = symbol & 15;
									if (bits == 0)
									{
										if (run != 15)
										{
											break;
										}
										k += 16;
										continue;
									}
									k += run;
									if (k > 63)
									{
										break;
									}
									coefficients[zigZag[k]] = Extend(reader.Bits(bits), bits) * q[zigZag[k]];
									k++;
								}
								InverseDct(coefficients, samples);
								int ox = (mx * c.h + bx) * 8;
								int oy = (my * c.v + by) * 8;
								for (int y = 0; y < 8; y++)
								{
									for (int x = 0; x < 8; x++)
									{
										c.plane[(oy + y) * c.planeWidth + ox + x] = samples[y * 8 + x] + 128f;
									}
								}
							}
						}
					}
				}
			}
			Color[] result = new Color[width * height];
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					float[] v = new float[3];
					for (int i = 0; i < Math.Min(3, components.Count); i++)
					{
						JpgComponent c = components[i];
						int sx = x * c.h / hMax;
						int sy = y * c.v / vMax;
						v[i] = c.plane[sy * c.planeWidth + sx];
					}
					Color color;
					if (components.Count >= 3)
					{
						float yy = v[0];
						float cb = v[1] - 128f;
						float cr = v[2] - 128f;
						color = new Color(Clamp255(yy + 1.402f * cr), Clamp255(yy - 0.344136f * cb - 0.714136f * cr), Clamp255(yy + 1.772f * cb), 1f);
					}
					else
					{
						float g = Clamp255(v[0]);
						color = new Color(g, g, g, 1f);
					}
					result[(height - 1 - y) * width + x] = color;
				}
			}
			return result;
		}

		private static float Clamp255(float v)
		{
			return Math.Max(0f, Math.Min(255f, (float)Math.Round(v))) / 255f;
		}
	}
}
