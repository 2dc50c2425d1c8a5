// Stand-in for the Unity engine: materials, shaders and property blocks keep their values per property, compute shaders keep their inputs and run nothing.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	/// Values kept per property id, shared by Material, MaterialPropertyBlock and the global shader values.
	internal class ShaderValues
	{
		public Dictionary<int, object> values = new Dictionary<int, object>();

		public void Set(int id, object value)
		{
			values[id] = value;
		}

		public T Get<T>(int id, T fallback)
		{
			object value;
			if (values.TryGetValue(id, out value) && value is T)
			{
				return (T)value;
			}
			return fallback;
		}

		public float GetFloat(int id)
		{
			object value;
			if (!values.TryGetValue(id, out value))
			{
				return 0f;
			}
			if (value is float)
			{
				return (float)value;
			}
			if (value is int)
			{
				return (int)value;
			}
			return 0f;
		}

		public bool Has(int id)
		{
			return values.ContainsKey(id);
		}

		public void CopyFrom(ShaderValues other)
		{
			values.Clear();
			foreach (KeyValuePair<int, object> pair in other.values)
			{
				values[pair.Key] = pair.Value is Array ? ((Array)pair.Value).Clone() : pair.Value;
			}
		}
	}

	public enum MaterialGlobalIlluminationFlags
	{
		None = 0,
		RealtimeEmissive = 1,
		BakedEmissive = 2,
		EmissiveIsBlack = 4,
		AnyEmissive = 3
	}

	public class Shader : Object
	{
		private static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();
		private static readonly List<string> propertyNames = new List<string>();
		private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		private static readonly ShaderValues globals = new ShaderValues();
		private static readonly HashSet<string> globalKeywords = new HashSet<string>();
		private readonly HashSet<int> declared = new HashSet<int>();

		static Shader()
		{
			EngineLoop.OnReset += () =>
			{
				globals.values.Clear();
				globalKeywords.Clear();
			};
		}

		public Shader()
		{
		}

		private Shader(string name)
		{
			this.name = name;
		}

		public int maximumLOD { get; set; } = -1;
		public int renderQueue { get; set; } = 2000;
		/// <summary>
		/// isSupported is fixed at true in this stub, unlike Unity, which gives false for a shader
		/// that cannot run on the current graphics device.
		/// </summary>
		public bool isSupported
		{
			get { return true; }
		}
		public static int globalMaximumLOD { get; set; } = int.MaxValue;

		/// Properties this shader declares (filled by data or by callers); a material answers HasProperty from these and its own values.
		public void DeclareProperty(string name)
		{
			declared.Add(PropertyToID(name));
		}

		internal bool Declares(int id)
		{
			return declared.Contains(id);
		}

		public int GetPropertyCount()
		{
			return declared.Count;
		}

		public int FindPropertyIndex(string propertyName)
		{
			int id = PropertyToID(propertyName);
			int index = 0;
			foreach (int d in declared)
			{
				if (d == id)
				{
					return index;
				}
				index++;
			}
			return -1;
		}

		/// Every name asked for gets the same shader object back.
		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			lock (shaders)
			{
				Shader shader;
				// Any non-empty name gets a new shader here, even one no shader carries, unlike
				// Unity, which returns null when no shader of that name exists.
				if (!shaders.TryGetValue(name, out shader) || shader == null)
				{
					shader = new Shader(name);
					shaders[name] = shader;
				}
				return shader;
			}
		}

		public static int PropertyToID(string name)
		{
			lock (propertyIds)
			{
				int id;
				if (!propertyIds.TryGetValue(name ?? string.Empty, out id))
				{
					id = propertyNames.Count + 1;
					propertyIds[name ?? string.Empty] = id;
					propertyNames.Add(name ?? string.Empty);
				}
				return id;
			}
		}

		internal static string IDToName(int id)
		{
			lock (propertyIds)
			{
				return id >= 1 && id <= propertyNames.Count ? propertyNames[id - 1] : null;
			}
		}

		public static void SetGlobalFloat(string name, float value)
		{
			globals.Set(PropertyToID(name), value);
		}

		public static void SetGlobalFloat(int nameID, float value)
		{
			globals.Set(nameID, value);
		}

		public static float GetGlobalFloat(string name)
		{
			return globals.GetFloat(PropertyToID(name));
		}

		public static float GetGlobalFloat(int nameID)
		{
			return globals.GetFloat(nameID);
		}

		public static void SetGlobalInt(string name, int value)
		{
			globals.Set(PropertyToID(name), (float)value);
		}

		public static void SetGlobalInt(int nameID, int value)
		{
			globals.Set(nameID, (float)value);
		}

		public static int GetGlobalInt(string name)
		{
			return (int)globals.GetFloat(PropertyToID(name));
		}

		public static void SetGlobalColor(string name, Color value)
		{
			globals.Set(PropertyToID(name), value);
		}

		public static void SetGlobalColor(int nameID, Color value)
		{
			globals.Set(nameID, value);
		}

		public static Color GetGlobalColor(string name)
		{
			return globals.Get(PropertyToID(name), new Color(0f, 0f, 0f, 0f));
		}

		public static void SetGlobalVector(string name, Vector4 value)
		{
			globals.Set(PropertyToID(name), value);
		}

		public static void SetGlobalVector(int nameID, Vector4 value)
		{
			globals.Set(nameID, value);
		}

		public static Vector4 GetGlobalVector(string name)
		{
			return globals.Get(PropertyToID(name), Vector4.zero);
		}

		public static void SetGlobalTexture(string name, Texture value)
		{
			globals.Set(PropertyToID(name), value);
		}

		public static void SetGlobalTexture(int nameID, Texture value)
		{
			globals.Set(nameID, value);
		}

		public static Texture GetGlobalTexture(string name)
		{
			return globals.Get<Texture>(PropertyToID(name), null);
		}

		public static void SetGlobalMatrix(string name, Matrix4x4 value)
		{
			globals.Set(PropertyToID(name), value);
		}

		public static void SetGlobalMatrix(int nameID, Matrix4x4 value)
		{
			globals.Set(nameID, value);
		}

		public static Matrix4x4 GetGlobalMatrix(string name)
		{
			return globals.Get(PropertyToID(name), Matrix4x4.identity);
		}

		public static void SetGlobalFloatArray(string name, float[] values)
		{
			globals.Set(PropertyToID(name), values.Clone());
		}

		public static void SetGlobalVectorArray(string name, Vector4[] values)
		{
			globals.Set(PropertyToID(name), values.Clone());
		}

		public static void EnableKeyword(string keyword)
		{
			globalKeywords.Add(keyword);
		}

		public static void DisableKeyword(string keyword)
		{
			globalKeywords.Remove(keyword);
		}

		public static bool IsKeywordEnabled(string keyword)
		{
			return globalKeywords.Contains(keyword);
		}

		/// <summary>
		/// Empty body in this stub, whereas Unity prewarms all shader variants currently in memory.
		/// </summary>
		public static void WarmupAllShaders()
		{
		}
	}

	public class Material : Object
	{
		private ShaderValues values = new ShaderValues();
		private List<string> keywords = new List<string>();
		private Dictionary<string, string> tags = new Dictionary<string, string>();
		private Dictionary<string, bool> passes = new Dictionary<string, bool>();
		private int customRenderQueue = -1;

		private static readonly int colorId = Shader.PropertyToID("_Color");
		private static readonly int mainTexId = Shader.PropertyToID("_MainTex");

		private Material()
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
			this.name = string.Empty;
		}

		public Material(Material source)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}
			CopyFrom(source);
			this.name = source.name;
		}

		public Material(string contents)
		{
			this.shader = Shader.Find(contents);
		}

		private void CopyFrom(Material source)
		{
			this.shader = source.shader;
			values.CopyFrom(source.values);
			keywords.Clear();
			keywords.AddRange(source.keywords);
			customRenderQueue = source.customRenderQueue;
			enableInstancing = source.enableInstancing;
			globalIlluminationFlags = source.globalIlluminationFlags;
			doubleSidedGI = source.doubleSidedGI;
			tags.Clear();
			foreach (KeyValuePair<string, string> pair in source.tags)
			{
				tags[pair.Key] = pair.Value;
			}
		}

		public Shader shader { get; set; }
		public bool enableInstancing { get; set; }
		public bool doubleSidedGI { get; set; }
		public MaterialGlobalIlluminationFlags globalIlluminationFlags { get; set; } = MaterialGlobalIlluminationFlags.EmissiveIsBlack;

		public int renderQueue
		{
			get { return customRenderQueue >= 0 ? customRenderQueue : (shader != null ? shader.renderQueue : 2000); }
			set { customRenderQueue = value; }
		}

		public int passCount
		{
			// Counts only the pass names given to SetShaderPassEnabled, and is never below 1;
			// Unity's passCount is the number of passes in the material's shader.
			get { return Math.Max(1, passes.Count); }
		}

		public Color color
		{
			get { return GetColor(colorId); }
			set { SetColor(colorId, value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture(mainTexId); }
			set { SetTexture(mainTexId, value); }
		}

		public Vector2 mainTextureOffset
		{
			get { return GetTextureOffset(mainTexId); }
			set { SetTextureOffset(mainTexId, value); }
		}

		public Vector2 mainTextureScale
		{
			get { return GetTextureScale(mainTexId); }
			set { SetTextureScale(mainTexId, value); }
		}

		public string[] shaderKeywords
		{
			get
			{
				return keywords.ToArray();
			}
			set
			{
				keywords.Clear();
				if (value != null)
				{
					foreach (string k in value)
					{
						EnableKeyword(k);
					}
				}
			}
		}

		public bool HasProperty(string name)
		{
			return HasProperty(Shader.PropertyToID(name));
		}

		public bool HasProperty(int nameID)
		{
			return values.Has(nameID) || (shader != null && shader.Declares(nameID));
		}

		public void SetColor(string name, Color value)
		{
			SetColor(Shader.PropertyToID(name), value);
		}

		public void SetColor(int nameID, Color value)
		{
			values.Set(nameID, value);
		}

		public Color GetColor(string name)
		{
			return GetColor(Shader.PropertyToID(name));
		}

		public Color GetColor(int nameID)
		{
			object value;
			if (values.values.TryGetValue(nameID, out value))
			{
				if (value is Color)
				{
					return (Color)value;
				}
				if (value is Vector4)
				{
					Vector4 v = (Vector4)value;
					return new Color(v.x, v.y, v.z, v.w);
				}
			}
			return nameID == colorId ? Color.white : new Color(0f, 0f, 0f, 0f);
		}

		public void SetFloat(string name, float value)
		{
			SetFloat(Shader.PropertyToID(name), value);
		}

		public void SetFloat(int nameID, float value)
		{
			values.Set(nameID, value);
		}

		public float GetFloat(string name)
		{
			return GetFloat(Shader.PropertyToID(name));
		}

		public float GetFloat(int nameID)
		{
			return values.GetFloat(nameID);
		}

		public void SetInt(string name, int value)
		{
			SetFloat(Shader.PropertyToID(name), value);
		}

		public void SetInt(int nameID, int value)
		{
			SetFloat(nameID, value);
		}

		public int GetInt(string name)
		{
			return (int)GetFloat(name);
		}

		public int GetInt(int nameID)
		{
			return (int)GetFloat(nameID);
		}

		public void SetInteger(string name, int value)
		{
			SetFloat(Shader.PropertyToID(name), value);
		}

		public void SetInteger(int nameID, int value)
		{
			SetFloat(nameID, value);
		}

		public int GetInteger(string name)
		{
			return (int)GetFloat(name);
		}

		public int GetInteger(int nameID)
		{
			return (int)GetFloat(nameID);
		}

		public void SetVector(string name, Vector4 value)
		{
			SetVector(Shader.PropertyToID(name), value);
		}

		public void SetVector(int nameID, Vector4 value)
		{
			values.Set(nameID, value);
		}

		public Vector4 GetVector(string name)
		{
			return GetVector(Shader.PropertyToID(name));
		}

		public Vector4 GetVector(int nameID)
		{
			object value;
			if (values.values.TryGetValue(nameID, out value))
			{
				if (value is Vector4)
				{
					return (Vector4)value;
				}
				if (value is Color)
				{
					Color c = (Color)value;
					return new Vector4(c.r, c.g, c.b, c.a);
				}
			}
			return Vector4.zero;
		}

		public void SetMatrix(string name, Matrix4x4 value)
		{
			SetMatrix(Shader.PropertyToID(name), value);
		}

		public void SetMatrix(int nameID, Matrix4x4 value)
		{
			values.Set(nameID, value);
		}

		public Matrix4x4 GetMatrix(string name)
		{
			return GetMatrix(Shader.PropertyToID(name));
		}

		public Matrix4x4 GetMatrix(int nameID)
		{
			return values.Get(nameID, Matrix4x4.identity);
		}

		public void SetTexture(string name, Texture value)
		{
			SetTexture(Shader.PropertyToID(name), value);
		}

		public void SetTexture(int nameID, Texture value)
		{
			values.Set(nameID, value);
		}

		public Texture GetTexture(string name)
		{
			return GetTexture(Shader.PropertyToID(name));
		}

		public Texture GetTexture(int nameID)
		{
			Texture texture = values.Get<Texture>(nameID, null);
			return texture != null ? texture : null;
		}

		public bool HasTexture(string name)
		{
			return values.Get<Texture>(Shader.PropertyToID(name), null) != null;
		}

		public string[] GetTexturePropertyNames()
		{
			List<string> result = new List<string>();
			foreach (KeyValuePair<int, object> pair in values.values)
			{
				if (pair.Value is Texture)
				{
					result.Add(Shader.IDToName(pair.Key));
				}
			}
			return result.ToArray();
		}

		public int[] GetTexturePropertyNameIDs()
		{
			List<int> result = new List<int>();
			foreach (KeyValuePair<int, object> pair in values.values)
			{
				if (pair.Value is Texture)
				{
					result.Add(pair.Key);
				}
			}
			return result.ToArray();
		}

		private static int StId(int nameID)
		{
			return Shader.PropertyToID(Shader.IDToName(nameID) + "_ST");
		}

		public void SetTextureOffset(string name, Vector2 value)
		{
			SetTextureOffset(Shader.PropertyToID(name), value);
		}

		public void SetTextureOffset(int nameID, Vector2 value)
		{
			Vector4 st = values.Get(StId(nameID), new Vector4(1f, 1f, 0f, 0f));
			values.Set(StId(nameID), new Vector4(st.x, st.y, value.x, value.y));
		}

		public Vector2 GetTextureOffset(string name)
		{
			return GetTextureOffset(Shader.PropertyToID(name));
		}

		public Vector2 GetTextureOffset(int nameID)
		{
			Vector4 st = values.Get(StId(nameID), new Vector4(1f, 1f, 0f, 0f));
			return new Vector2(st.z, st.w);
		}

		public void SetTextureScale(string name, Vector2 value)
		{
			SetTextureScale(Shader.PropertyToID(name), value);
		}

		public void SetTextureScale(int nameID, Vector2 value)
		{
			Vector4 st = values.Get(StId(nameID), new Vector4(1f, 1f, 0f, 0f));
			values.Set(StId(nameID), new Vector4(value.x, value.y, st.z, st.w));
		}

		public Vector2 GetTextureScale(string name)
		{
			return GetTextureScale(Shader.PropertyToID(name));
		}

		public Vector2 GetTextureScale(int nameID)
		{
			Vector4 st = values.Get(StId(nameID), new Vector4(1f, 1f, 0f, 0f));
			return new Vector2(st.x, st.y);
		}

		public void SetFloatArray(string name, float[] array)
		{
			values.Set(Shader.PropertyToID(name), array.Clone());
		}

		public void SetFloatArray(string name, List<float> array)
		{
			values.Set(Shader.PropertyToID(name), array.ToArray());
		}

		public void SetFloatArray(int nameID, float[] array)
		{
			values.Set(nameID, array.Clone());
		}

		public float[] GetFloatArray(string name)
		{
			float[] array = values.Get<float[]>(Shader.PropertyToID(name), null);
			return array != null ? (float[])array.Clone() : null;
		}

		public void SetVectorArray(string name, Vector4[] array)
		{
			values.Set(Shader.PropertyToID(name), array.Clone());
		}

		public void SetVectorArray(string name, List<Vector4> array)
		{
			values.Set(Shader.PropertyToID(name), array.ToArray());
		}

		public void SetVectorArray(int nameID, Vector4[] array)
		{
			values.Set(nameID, array.Clone());
		}

		public Vector4[] GetVectorArray(string name)
		{
			Vector4[] array = values.Get<Vector4[]>(Shader.PropertyToID(name), null);
			return array != null ? (Vector4[])array.Clone() : null;
		}

		public void SetColorArray(string name, Color[] array)
		{
			values.Set(Shader.PropertyToID(name), array.Clone());
		}

		public void SetMatrixArray(string name, Matrix4x4[] array)
		{
			values.Set(Shader.PropertyToID(name), array.Clone());
		}

		public void SetBuffer(string name, ComputeBuffer buffer)
		{
			values.Set(Shader.PropertyToID(name), buffer);
		}

		public void SetBuffer(int nameID, ComputeBuffer buffer)
		{
			values.Set(nameID, buffer);
		}

		public void EnableKeyword(string keyword)
		{
			if (!keywords.Contains(keyword))
			{
				keywords.Add(keyword);
			}
		}

		public void DisableKeyword(string keyword)
		{
			keywords.Remove(keyword);
		}

		public bool IsKeywordEnabled(string keyword)
		{
			return keywords.Contains(keyword);
		}

		public void SetOverrideTag(string tag, string val)
		{
			tags[tag] = val;
		}

		/// <summary>
		/// searchFallbacks is ignored and only tags set with SetOverrideTag are found; Unity also
		/// reads the tags of the shader's subshader, and of fallback shaders when searchFallbacks
		/// is true.
		/// </summary>
		public string GetTag(string tag, bool searchFallbacks, string defaultValue = "")
		{
			string value;
			return tags.TryGetValue(tag, out value) ? value : defaultValue;
		}

		public string GetTag(string tag, bool searchFallbacks)
		{
			return GetTag(tag, searchFallbacks, string.Empty);
		}

		public void SetShaderPassEnabled(string passName, bool enabled)
		{
			passes[passName] = enabled;
		}

		public bool GetShaderPassEnabled(string passName)
		{
			bool enabled;
			return !passes.TryGetValue(passName, out enabled) || enabled;
		}

		/// The shader's passes are not known here: a pass is found only once a caller has named it with SetShaderPassEnabled.
		public int FindPass(string passName)
		{
			int index = 0;
			foreach (string name in passes.Keys)
			{
				if (string.Equals(name, passName, StringComparison.OrdinalIgnoreCase))
				{
					return index;
				}
				index++;
			}
			return -1;
		}

		public string GetPassName(int pass)
		{
			int index = 0;
			foreach (string name in passes.Keys)
			{
				if (index == pass)
				{
					return name;
				}
				index++;
			}
			return string.Empty;
		}

		/// <summary>
		/// Only checks the index against passCount and draws nothing, whereas Unity activates that
		/// pass for immediate-mode rendering.
		/// </summary>
		public bool SetPass(int pass)
		{
			return pass >= 0 && pass < passCount;
		}

		public void CopyPropertiesFromMaterial(Material mat)
		{
			if (mat == null)
			{
				throw new ArgumentNullException("mat");
			}
			CopyFrom(mat);
		}

		/// Blends colours, floats and vectors that both materials hold; the rest is taken from start.
		public void Lerp(Material start, Material end, float t)
		{
			CopyFrom(start);
			foreach (KeyValuePair<int, object> pair in start.values.values)
			{
				object other;
				if (!end.values.values.TryGetValue(pair.Key, out other))
				{
					continue;
				}
				if (pair.Value is float && other is float)
				{
					values.Set(pair.Key, Mathf.Lerp((float)pair.Value, (float)other, t));
				}
				else if (pair.Value is Color && other is Color)
				{
					values.Set(pair.Key, Color.Lerp((Color)pair.Value, (Color)other, t));
				}
				else if (pair.Value is Vector4 && other is Vector4)
				{
					values.Set(pair.Key, Vector4.Lerp((Vector4)pair.Value, (Vector4)other, t));
				}
			}
		}
	}

	public sealed class MaterialPropertyBlock
	{
		private ShaderValues values = new ShaderValues();

		internal ShaderValues Values
		{
			get { return values; }
		}

		public bool isEmpty
		{
			get { return values.values.Count == 0; }
		}

		public void Clear()
		{
			values.values.Clear();
		}

		internal void CopyFrom(MaterialPropertyBlock other)
		{
			values.CopyFrom(other.values);
		}

		public bool HasProperty(string name)
		{
			return values.Has(Shader.PropertyToID(name));
		}

		public bool HasProperty(int nameID)
		{
			return values.Has(nameID);
		}

		public void SetColor(string name, Color value)
		{
			values.Set(Shader.PropertyToID(name), value);
		}

		public void SetColor(int nameID, Color value)
		{
			values.Set(nameID, value);
		}

		public Color GetColor(string name)
		{
			return GetColor(Shader.PropertyToID(name));
		}

		public Color GetColor(int nameID)
		{
			return values.Get(nameID, new Color(0f, 0f, 0f, 0f));
		}

		public void SetFloat(string name, float value)
		{
			values.Set(Shader.PropertyToID(name), value);
		}

		public void SetFloat(int nameID, float value)
		{
			values.Set(nameID, value);
		}

		public float GetFloat(string name)
		{
			return values.GetFloat(Shader.PropertyToID(name));
		}

		public float GetFloat(int nameID)
		{
			return values.GetFloat(nameID);
		}

		public void SetInt(string name, int value)
		{
			values.Set(Shader.PropertyToID(name), (float)value);
		}

		public void SetInt(int nameID, int value)
		{
			values.Set(nameID, (float)value);
		}

		public int GetInt(string name)
		{
			return (int)GetFloat(name);
		}

		public void SetVector(string name, Vector4 value)
		{
			values.Set(Shader.PropertyToID(name), value);
		}

		public void SetVector(int nameID, Vector4 value)
		{
			values.Set(nameID, value);
		}

		public Vector4 GetVector(string name)
		{
			return values.Get(Shader.PropertyToID(name), Vector4.zero);
		}

		public Vector4 GetVector(int nameID)
		{
			return values.Get(nameID, Vector4.zero);
		}

		public void SetMatrix(string name, Matrix4x4 value)
		{
			values.Set(Shader.PropertyToID(name), value);
		}

		public void SetMatrix(int nameID, Matrix4x4 value)
		{
			values.Set(nameID, value);
		}

		public Matrix4x4 GetMatrix(string name)
		{
			return values.Get(Shader.PropertyToID(name), Matrix4x4.identity);
		}

		public void SetTexture(string name, Texture value)
		{
			values.Set(Shader.PropertyToID(name), value);
		}

		public void SetTexture(int nameID, Texture value)
		{
			values.Set(nameID, value);
		}

		public Texture GetTexture(string name)
		{
			return values.Get<Texture>(Shader.PropertyToID(name), null);
		}

		public Texture GetTexture(int nameID)
		{
			return values.Get<Texture>(nameID, null);
		}

		public void SetFloatArray(string name, float[] array)
		{
			values.Set(Shader.PropertyToID(name), array.Clone());
		}

		public void SetVectorArray(string name, Vector4[] array)
		{
			values.Set(Shader.PropertyToID(name), array.Clone());
		}

		public void SetBuffer(string name, ComputeBuffer buffer)
		{
			values.Set(Shader.PropertyToID(name), buffer);
		}
	}

	public enum ComputeBufferType
	{
		Default = 0,
		Raw = 1,
		Append = 2,
		Counter = 4,
		Constant = 8,
		Structured = 16,
		IndirectArguments = 256
	}

	/// A GPU buffer kept in memory: SetData and GetData copy bytes for real.
	public sealed class ComputeBuffer : IDisposable
	{
		private byte[] data;

		public ComputeBuffer(int count, int stride) : this(count, stride, ComputeBufferType.Default)
		{
		}

		public ComputeBuffer(int count, int stride, ComputeBufferType type)
		{
			if (count <= 0 || stride <= 0)
			{
				throw new ArgumentException("ComputeBuffer count and stride must be positive");
			}
			this.count = count;
			this.stride = stride;
			this.type = type;
			data = new byte[count * stride];
		}

		public int count { get; private set; }
		public int stride { get; private set; }
		public ComputeBufferType type { get; private set; }
		public string name { get; set; }

		public bool IsValid()
		{
			return data != null;
		}

		public void Release()
		{
			data = null;
		}

		public void Dispose()
		{
			Release();
		}

		private void CheckValid()
		{
			if (data == null)
			{
				throw new ObjectDisposedException("ComputeBuffer");
			}
		}

		public void SetData(Array source)
		{
			SetData(source, 0, 0, source.Length);
		}

		public void SetData<T>(List<T> source) where T : struct
		{
			SetData(source.ToArray());
		}

		public void SetData(Array source, int managedBufferStartIndex, int computeBufferStartIndex, int count)
		{
			CheckValid();
			int elementSize = Marshal.SizeOf(source.GetType().GetElementType());
			int bytes = Math.Min(count * elementSize, data.Length - computeBufferStartIndex * stride);
			GCHandle pinned = GCHandle.Alloc(source, GCHandleType.Pinned);
			try
			{
				Marshal.Copy(pinned.AddrOfPinnedObject() + managedBufferStartIndex * elementSize, data, computeBufferStartIndex * stride, Math.Max(0, bytes));
			}
			finally
			{
				pinned.Free();
			}
		}

		public void GetData(Array destination)
		{
			GetData(destination, 0, 0, destination.Length);
		}

		public void GetData(Array destination, int managedBufferStartIndex, int computeBufferStartIndex, int count)
		{
			CheckValid();
			int elementSize = Marshal.SizeOf(destination.GetType().GetElementType());
			int bytes = Math.Min(count * elementSize, data.Length - computeBufferStartIndex * stride);
			GCHandle pinned = GCHandle.Alloc(destination, GCHandleType.Pinned);
			try
			{
				Marshal.Copy(data, computeBufferStartIndex * stride, pinned.AddrOfPinnedObject() + managedBufferStartIndex * elementSize, Math.Max(0, bytes));
			}
			finally
			{
				pinned.Free();
			}
		}

		/// <summary>
		/// Empty body in this stub; Unity sets the hidden counter of an Append or Counter buffer to
		/// counterValue.
		/// </summary>
		public void SetCounterValue(uint counterValue)
		{
		}

		public static void CopyCount(ComputeBuffer src, ComputeBuffer dst, int dstOffsetBytes)
		{
			// Writes src.count, the element count given to the constructor, where Unity copies the
			// current value of the hidden append or counter value of src.
			byte[] value = BitConverter.GetBytes(src.count);
			Buffer.BlockCopy(value, 0, dst.data, dstOffsetBytes, 4);
		}
	}

	/// Keeps its kernels and inputs; Dispatch runs nothing (there is no GPU), so buffers keep what was set.
	public sealed class ComputeShader : Object
	{
		private readonly List<string> kernels = new List<string>();
		private readonly Dictionary<int, ShaderValues> kernelValues = new Dictionary<int, ShaderValues>();
		private readonly ShaderValues values = new ShaderValues();
		private readonly HashSet<string> keywords = new HashSet<string>();

		/// Thread group size of every kernel (what [numthreads] says in the shader's source).
		public Vector3Int threadGroupSize { get; set; } = new Vector3Int(8, 8, 1);

		/// <summary>
		/// A name not yet known is added as a new kernel, so the index is never -1 here, unlike
		/// Unity, which throws an ArgumentException when the compute shader has no kernel of that
		/// name.
		/// </summary>
		public int FindKernel(string name)
		{
			int index = kernels.IndexOf(name);
			if (index < 0)
			{
				kernels.Add(name);
				index = kernels.Count - 1;
			}
			return index;
		}

		public bool HasKernel(string name)
		{
			return kernels.Contains(name);
		}

		public void GetKernelThreadGroupSizes(int kernelIndex, out uint x, out uint y, out uint z)
		{
			if (kernelIndex < 0 || kernelIndex >= kernels.Count)
			{
				throw new ArgumentException("Invalid kernel index " + kernelIndex);
			}
			x = (uint)threadGroupSize.x;
			y = (uint)threadGroupSize.y;
			z = (uint)threadGroupSize.z;
		}

		private ShaderValues Kernel(int kernelIndex)
		{
			ShaderValues v;
			if (!kernelValues.TryGetValue(kernelIndex, out v))
			{
				v = new ShaderValues();
				kernelValues[kernelIndex] = v;
			}
			return v;
		}

		public void SetBuffer(int kernelIndex, string name, ComputeBuffer buffer)
		{
			Kernel(kernelIndex).Set(Shader.PropertyToID(name), buffer);
		}

		public void SetBuffer(int kernelIndex, int nameID, ComputeBuffer buffer)
		{
			Kernel(kernelIndex).Set(nameID, buffer);
		}

		public void SetTexture(int kernelIndex, string name, Texture texture)
		{
			Kernel(kernelIndex).Set(Shader.PropertyToID(name), texture);
		}

		public void SetTexture(int kernelIndex, int nameID, Texture texture)
		{
			Kernel(kernelIndex).Set(nameID, texture);
		}

		public void SetFloat(string name, float val)
		{
			values.Set(Shader.PropertyToID(name), val);
		}

		public void SetFloat(int nameID, float val)
		{
			values.Set(nameID, val);
		}

		public void SetInt(string name, int val)
		{
			values.Set(Shader.PropertyToID(name), val);
		}

		public void SetInt(int nameID, int val)
		{
			values.Set(nameID, val);
		}

		public void SetInts(string name, params int[] values)
		{
			this.values.Set(Shader.PropertyToID(name), values.Clone());
		}

		public void SetFloats(string name, params float[] values)
		{
			this.values.Set(Shader.PropertyToID(name), values.Clone());
		}

		public void SetBool(string name, bool val)
		{
			values.Set(Shader.PropertyToID(name), val);
		}

		public void SetBool(int nameID, bool val)
		{
			values.Set(nameID, val);
		}

		public void SetVector(string name, Vector4 val)
		{
			values.Set(Shader.PropertyToID(name), val);
		}

		public void SetVector(int nameID, Vector4 val)
		{
			values.Set(nameID, val);
		}

		public void SetMatrix(string name, Matrix4x4 val)
		{
			values.Set(Shader.PropertyToID(name), val);
		}

		public void EnableKeyword(string keyword)
		{
			keywords.Add(keyword);
		}

		public void DisableKeyword(string keyword)
		{
			keywords.Remove(keyword);
		}

		public bool IsKeywordEnabled(string keyword)
		{
			return keywords.Contains(keyword);
		}

		public void Dispatch(int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ)
		{
			if (kernelIndex < 0 || kernelIndex >= kernels.Count)
			{
				throw new ArgumentException("Invalid kernel index " + kernelIndex);
			}
		}

		public void DispatchIndirect(int kernelIndex, ComputeBuffer argsBuffer, uint argsOffset = 0)
		{
			// argsBuffer and argsOffset are ignored here, whereas Unity reads the three thread
			// group counts from argsBuffer at argsOffset.
			Dispatch(kernelIndex, 1, 1, 1);
		}
	}
}
