// Stand-in for the Unity engine: an asset bundle is a folder with one file per asset (format: see Resources.cs),
// or a JSON file / byte array holding { "assetName": { asset JSON }, ... }. The manifest is the asset
// "AssetBundleManifest" with "$type": "AssetBundleManifest" and "bundles": { "bundle": ["dependency", ...] }.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		private static readonly List<AssetBundle> loaded = new List<AssetBundle>();

		private string source;
		// asset path ("assets/<bundle>/<relative path>", lower case) -> file, or inline JSON
		private readonly Dictionary<string, string> files = new Dictionary<string, string>();
		private readonly Dictionary<string, JToken> inline = new Dictionary<string, JToken>();
		private readonly Dictionary<string, List<Object>> cache = new Dictionary<string, List<Object>>();

		private AssetBundle()
		{
		}

		internal static void ResetAll()
		{
			loaded.Clear();
		}

		public bool isStreamedSceneAssetBundle
		{
			get
			{
				return false;
			}
		}

		// ---- loading bundles ----

		public static AssetBundle LoadFromFile(string path)
		{
			return LoadFromFile(path, 0u, 0ul);
		}

		public static AssetBundle LoadFromFile(string path, uint crc)
		{
			return LoadFromFile(path, crc, 0ul);
		}

		/// <summary>
		/// crc and offset are ignored here: no checksum is compared and the file is read from its
		/// start, whereas Unity verifies a nonzero crc and reads the bundle beginning at offset.
		/// </summary>
		public static AssetBundle LoadFromFile(string path, uint crc, ulong offset)
		{
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}
			string full = Path.GetFullPath(path);
			if (loaded.Any(b => b.source == full))
			{
				Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
				return null;
			}
			AssetBundle bundle;
			if (Directory.Exists(full))
			{
				bundle = new AssetBundle();
				bundle.name = Path.GetFileName(full.TrimEnd('/', '\\'));
				string prefix = "assets/" + bundle.name.ToLowerInvariant() + "/";
				foreach (string f in Directory.EnumerateFiles(full, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
				{
					if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".manifest", StringComparison.OrdinalIgnoreCase))
					{
						continue;
					}
					bundle.files[prefix + Path.GetRelativePath(full, f).Replace('\\', '/').ToLowerInvariant()] = f;
				}
			}
			else if (File.Exists(full))
			{
				bundle = FromJson(File.ReadAllBytes(full), Path.GetFileName(full), path);
				if (bundle == null)
				{
					return null;
				}
			}
			else
			{
				Debug.LogError("Unable to open archive file: " + path);
				return null;
			}
			bundle.source = full;
			loaded.Add(bundle);
			return bundle;
		}

		private static AssetBundle FromJson(byte[] data, string name, string path)
		{
			JObject jo;
			try
			{
				string text = new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');
				jo = JObject.Parse(text);
			}
			catch (Exception)
			{
				Debug.LogError("Unable to read header from archive file: " + path);
				return null;
			}
			AssetBundle bundle = new AssetBundle();
			bundle.name = name;
			string prefix = "assets/" + name.ToLowerInvariant() + "/";
			foreach (JProperty p in jo.Properties())
			{
				bundle.inline[prefix + p.Name.ToLowerInvariant() + (p.Value is JObject ? ".json" : ".txt")] = p.Value;
			}
			return bundle;
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			return LoadFromFileAsync(path, 0u, 0ul);
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc)
		{
			return LoadFromFileAsync(path, crc, 0ul);
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc, ulong offset)
		{
			AssetBundleCreateRequest request = new AssetBundleCreateRequest();
			request.finish = () => request.bundle = LoadFromFile(path, crc, offset);
			request.Schedule();
			return request;
		}

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			return LoadFromMemory(binary, 0u);
		}

		/// <summary>
		/// crc is ignored here, unlike Unity, which verifies it when it is nonzero.
		/// </summary>
		public static AssetBundle LoadFromMemory(byte[] binary, uint crc)
		{
			AssetBundle bundle = binary == null ? null : FromJson(binary, "memory", "memory");
			if (bundle != null)
			{
				bundle.source = "memory:" + bundle.GetInstanceID();
				loaded.Add(bundle);
			}
			return bundle;
		}

		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
		{
			return LoadFromMemoryAsync(binary, 0u);
		}

		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary, uint crc)
		{
			AssetBundleCreateRequest request = new AssetBundleCreateRequest();
			request.finish = () => request.bundle = LoadFromMemory(binary, crc);
			request.Schedule();
			return request;
		}

		/// <summary>
		/// The whole stream is copied into memory at once and is not disposed here, while Unity
		/// reads from the stream for as long as the bundle stays loaded, so there it must stay
		/// open.
		/// </summary>
		public static AssetBundle LoadFromStream(Stream stream)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				stream.CopyTo(ms);
				return LoadFromMemory(ms.ToArray());
			}
		}

		public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles()
		{
			return loaded.ToArray();
		}

		public static void UnloadAllAssetBundles(bool unloadAllObjects)
		{
			foreach (AssetBundle b in loaded.ToArray())
			{
				b.Unload(unloadAllObjects);
			}
		}

		// ---- assets ----

		private IEnumerable<string> Keys
		{
			get
			{
				return files.Keys.Concat(inline.Keys);
			}
		}

		private static string Stem(string key)
		{
			string n = key.Substring(key.LastIndexOf('/') + 1);
			int dot = n.LastIndexOf('.');
			return dot > 0 ? n.Substring(0, dot) : n;
		}

		private List<string> Match(string name)
		{
			string n = (name ?? "").Replace('\\', '/').ToLowerInvariant();
			List<string> exact = Keys.Where(k => k == n || k.EndsWith("/" + n)).ToList();
			if (exact.Count > 0)
			{
				return exact;
			}
			return Keys.Where(k => Stem(k) == n || k.Substring(0, k.Length - (k.Length - k.LastIndexOf('/') - 1 - Stem(k).Length)).EndsWith("/" + n)).ToList();
		}

		public bool Contains(string name)
		{
			return Match(name).Count > 0;
		}

		public string[] GetAllAssetNames()
		{
			return Keys.OrderBy(k => k, StringComparer.Ordinal).ToArray();
		}

		/// <summary>
		/// Always empty, as isStreamedSceneAssetBundle is always false: bundles here never hold
		/// scenes, unlike Unity scene bundles, which list their scene paths.
		/// </summary>
		public string[] GetAllScenePaths()
		{
			return new string[0];
		}

		public Object LoadAsset(string name)
		{
			return LoadAsset(name, typeof(Object));
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return LoadAsset(name, typeof(T)) as T;
		}

		public Object LoadAsset(string name, Type type)
		{
			if (isDestroyed)
			{
				throw new MissingReferenceException("The AssetBundle has been unloaded.");
			}
			if (name == null)
			{
				throw new NullReferenceException("The input asset name cannot be null.");
			}
			List<string> keys = Match(name);
			if (keys.Count == 0)
			{
				return null;
			}
			string key = keys.Count == 1 ? keys[0] : AssetReader.PickFile(keys, type);
			return LoadKey(key, type ?? typeof(Object));
		}

		private Object LoadKey(string key, Type type)
		{
			List<Object> list;
			if (cache.TryGetValue(key, out list))
			{
				list.RemoveAll(o => !o);
				foreach (Object o in list)
				{
					Object fit = AssetReader.Fit(o, type);
					if (fit != null)
					{
						return fit;
					}
				}
			}
			else
			{
				list = new List<Object>();
				cache[key] = list;
			}
			string stem = Stem(key);
			string file;
			if (files.TryGetValue(key, out file))
			{
				return AssetReader.LoadFile(file, OriginalStem(file), type, this, o => list.Add(o));
			}
			JToken token = inline[key];
			if (token is JObject jo)
			{
				return AssetReader.LoadJson(jo, (string)jo["name"] ?? stem, type, this, o => list.Add(o), key);
			}
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				TextAsset t = new TextAsset(token.Type == JTokenType.String ? (string)token : token.ToString());
				t.name = stem;
				list.Add(t);
				return t;
			}
			if (AssetReader.IsArtType(type))
			{
				Object p = AssetReader.CreatePlaceholder(type, stem);
				if (p != null)
				{
					list.Add(AssetReader.Owner(p));
				}
				return p;
			}
			return null;
		}

		private static string OriginalStem(string file)
		{
			return Path.GetFileNameWithoutExtension(file);
		}

		public Object[] LoadAllAssets()
		{
			return LoadAllAssets(typeof(Object));
		}

		public T[] LoadAllAssets<T>() where T : Object
		{
			return LoadAllAssets(typeof(T)).Cast<T>().ToArray();
		}

		public Object[] LoadAllAssets(Type type)
		{
			List<Object> result = new List<Object>();
			HashSet<string> seen = new HashSet<string>();
			foreach (string key in GetAllAssetNames())
			{
				// Keys that differ only by extension are tried once, first in ordinal order, so a
				// later file that has the wanted type is skipped; Unity returns every asset of the
				// type.
				string withoutExt = key.Substring(0, key.Length - (key.Length - key.LastIndexOf('/') - 1 - Stem(key).Length));
				if (!seen.Add(withoutExt))
				{
					continue;
				}
				Object o = LoadKey(key, type);
				if (o != null && type.IsInstanceOfType(o))
				{
					result.Add(o);
				}
			}
			return Resources.ToTypedArray(result, type);
		}

		public AssetBundleRequest LoadAssetAsync(string name)
		{
			return LoadAssetAsync(name, typeof(Object));
		}

		public AssetBundleRequest LoadAssetAsync<T>(string name)
		{
			return LoadAssetAsync(name, typeof(T));
		}

		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			AssetBundleRequest request = new AssetBundleRequest();
			request.finish = () =>
			{
				Object o = LoadAsset(name, type);
				request.result = o;
				request.results = o == null ? new Object[0] : new[] { o };
			};
			request.Schedule();
			return request;
		}

		public AssetBundleRequest LoadAllAssetsAsync()
		{
			return LoadAllAssetsAsync(typeof(Object));
		}

		public AssetBundleRequest LoadAllAssetsAsync<T>()
		{
			return LoadAllAssetsAsync(typeof(T));
		}

		public AssetBundleRequest LoadAllAssetsAsync(Type type)
		{
			AssetBundleRequest request = new AssetBundleRequest();
			request.finish = () =>
			{
				request.results = LoadAllAssets(type);
				request.result = request.results.FirstOrDefault();
			};
			request.Schedule();
			return request;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
			{
				foreach (List<Object> list in cache.Values)
				{
					foreach (Object o in list)
					{
						if (o)
						{
							EngineLoop.DestroyNow(o);
						}
					}
				}
			}
			cache.Clear();
			loaded.Remove(this);
			isDestroyed = true;
		}

		public AsyncOperation UnloadAsync(bool unloadAllLoadedObjects)
		{
			AsyncOperation op = new AsyncOperation();
			op.finish = () => Unload(unloadAllLoadedObjects);
			op.Schedule();
			return op;
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle bundle;

		public AssetBundle assetBundle
		{
			get
			{
				return bundle;
			}
		}
	}

	public class AssetBundleRequest : ResourceRequest
	{
		internal Object[] results = new Object[0];

		public new Object asset
		{
			get
			{
				return result;
			}
		}

		public Object[] allAssets
		{
			get
			{
				return results;
			}
		}
	}

	public class AssetBundleManifest : Object
	{
		private readonly Dictionary<string, string[]> dependencies = new Dictionary<string, string[]>();

		internal AssetBundleManifest()
		{
		}

		internal void Read(JObject jo)
		{
			JObject bundles = jo["bundles"] as JObject;
			if (bundles == null)
			{
				return;
			}
			foreach (JProperty p in bundles.Properties())
			{
				JArray deps = p.Value as JArray;
				dependencies[p.Name] = deps == null ? new string[0] : deps.Select(d => (string)d).ToArray();
			}
		}

		public string[] GetAllAssetBundles()
		{
			return dependencies.Keys.OrderBy(k => k, StringComparer.Ordinal).ToArray();
		}

		/// <summary>
		/// Always empty because the manifest here reads no variants, while Unity lists the bundles
		/// that have a variant.
		/// </summary>
		public string[] GetAllAssetBundlesWithVariant()
		{
			return new string[0];
		}

		public string[] GetDirectDependencies(string assetBundleName)
		{
			string[] deps;
			return dependencies.TryGetValue(assetBundleName ?? "", out deps) ? (string[])deps.Clone() : new string[0];
		}

		public string[] GetAllDependencies(string assetBundleName)
		{
			List<string> result = new List<string>();
			Stack<string> todo = new Stack<string>(GetDirectDependencies(assetBundleName).Reverse());
			while (todo.Count > 0)
			{
				string d = todo.Pop();
				if (d == assetBundleName || result.Contains(d))
				{
					continue;
				}
				result.Add(d);
				foreach (string dd in GetDirectDependencies(d).Reverse())
				{
					todo.Push(dd);
				}
			}
			return result.ToArray();
		}
	}
}
