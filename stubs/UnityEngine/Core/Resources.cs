// Stand-in for the Unity engine: Resources reads the data files that ship with the game.
//
// Data file format (Resources and asset bundles alike):
// - Resources.Load<T>("A/B") reads <Resources.root>/A/B.<ext> (name matched without its last extension, any case;
//   the default root is <program folder>/Resources). Loaded assets are cached: the same path gives the same object.
// - A ".json" file holds one asset as a JSON object of its serialized fields (public and [SerializeField] fields,
//   as JsonUtility writes them). "$type" (full or short type name) names the concrete type when the caller asks
//   for a base type or calls the untyped Load; without it the asked type is used. A ".json" without "$type" asked
//   untyped, and any other file, is a TextAsset (text and bytes of the file).
// - A prefab is a ".json" with "$type": "GameObject": { "name", "active", "tag", "layer", "localPosition",
//   "localEulerAngles", "localScale", "components": [ { "$type": "Script", fields... } ], "children": [ prefab... ] }.
//   A Transform/RectTransform entry in "components" sets the existing transform. Engine components also take
//   their public settable properties (e.g. "enabled", "color"). Asking for a component type gives that component
//   of the prefab.
// - A field that references an asset holds a string: an asset path ("A/B" for Resources; inside a bundle, first an
//   asset name of the same bundle, then of another loaded bundle), "./" or "./Child/Grandchild" for an object inside the same prefab (the field's
//   type picks GameObject, Transform or the component), {"instanceID": n} for a live object, or an inline JSON object.
// - Art (Texture, Sprite, Mesh, AudioClip, Material, ParticleSystem... any engine or plugin type) needs no file: it
//   comes back as a blank placeholder of the asked type named after the path; a ".json" file may set its properties.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private byte[] data;
		private string textValue;

		public TextAsset() : this("")
		{
		}

		public TextAsset(string text)
		{
			textValue = text ?? "";
			data = Encoding.UTF8.GetBytes(textValue);
		}

		internal TextAsset(byte[] bytes)
		{
			data = bytes ?? new byte[0];
		}

		public string text
		{
			get
			{
				if (textValue == null)
				{
					textValue = new UTF8Encoding(false).GetString(data);
					if (textValue.Length > 0 && textValue[0] == '\uFEFF')
					{
						textValue = textValue.Substring(1);
					}
				}
				return textValue;
			}
		}

		public byte[] bytes
		{
			get
			{
				return data;
			}
		}

		public long dataSize
		{
			get
			{
				return data.Length;
			}
		}

		public override string ToString()
		{
			return text;
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object result;

		public Object asset
		{
			get
			{
				return result;
			}
		}
	}

	public static class Resources
	{
		private static string rootPath;
		private static readonly Dictionary<string, List<Object>> cache = new Dictionary<string, List<Object>>();

		// Stand-in only: the folder that holds the game's Resources files.
		public static string root
		{
			get
			{
				return rootPath ?? Path.Combine(AppContext.BaseDirectory, "Resources");
			}
			set
			{
				rootPath = value;
				cache.Clear();
			}
		}

		internal static void ResetCache()
		{
			cache.Clear();
		}

		private static string Normalize(string path)
		{
			return (path ?? "").Replace('\\', '/').Trim().Trim('/');
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			string p = Normalize(path);
			string key = p.ToLowerInvariant();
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
			string file = FindFile(p, type);
			string name = p.Contains("/") ? p.Substring(p.LastIndexOf('/') + 1) : p;
			Object result;
			if (file != null)
			{
				result = AssetReader.LoadFile(file, name, type, null, o => list.Add(o));
			}
			else
			{
				result = AssetReader.IsArtType(type) ? AssetReader.CreatePlaceholder(type, name) : null;
				if (result != null)
				{
					list.Add(AssetReader.Owner(result));
				}
			}
			return result;
		}

		private static string FindFile(string path, Type type)
		{
			string dir = root;
			string stem = path;
			int slash = path.LastIndexOf('/');
			if (slash >= 0)
			{
				dir = Path.Combine(root, path.Substring(0, slash));
				stem = path.Substring(slash + 1);
			}
			if (!Directory.Exists(dir))
			{
				dir = FindDirectoryIgnoringCase(root, slash >= 0 ? path.Substring(0, slash) : "");
				if (dir == null)
				{
					return null;
				}
			}
			List<string> candidates = new List<string>();
			foreach (string f in Directory.EnumerateFiles(dir))
			{
				string n = Path.GetFileName(f);
				if (n.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}
				if (string.Equals(Path.GetFileNameWithoutExtension(n), stem, StringComparison.OrdinalIgnoreCase) || string.Equals(n, stem, StringComparison.OrdinalIgnoreCase))
				{
					candidates.Add(f);
				}
			}
			return AssetReader.PickFile(candidates, type);
		}

		private static string FindDirectoryIgnoringCase(string baseDir, string relative)
		{
			string current = baseDir;
			foreach (string part in relative.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				if (!Directory.Exists(current))
				{
					return null;
				}
				string next = Directory.EnumerateDirectories(current).FirstOrDefault(d => string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase));
				if (next == null)
				{
					return null;
				}
				current = next;
			}
			return Directory.Exists(current) ? current : null;
		}

		public static Object[] LoadAll(string path)
		{
			return LoadAll(path, typeof(Object));
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			return LoadAll(path, typeof(T)).Cast<T>().ToArray();
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			string p = Normalize(path);
			string dir = p.Length == 0 ? root : Path.Combine(root, p);
			if (!Directory.Exists(dir))
			{
				dir = FindDirectoryIgnoringCase(root, p);
			}
			List<Object> result = new List<Object>();
			if (dir == null)
			{
				Object single = Load(p, type);
				if (single != null)
				{
					result.Add(single);
				}
				return ToTypedArray(result, type);
			}
			HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (string f in Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
			{
				if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}
				string rel = Path.GetRelativePath(root, f).Replace('\\', '/');
				string assetPath = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
				if (!seen.Add(assetPath))
				{
					continue;
				}
				Object o = Load(assetPath, type);
				if (o != null && type.IsInstanceOfType(o))
				{
					result.Add(o);
				}
			}
			return ToTypedArray(result, type);
		}

		internal static Object[] ToTypedArray(List<Object> list, Type type)
		{
			if (!typeof(Object).IsAssignableFrom(type))
			{
				return list.ToArray();
			}
			Array array = Array.CreateInstance(type, list.Count);
			for (int i = 0; i < list.Count; i++)
			{
				array.SetValue(list[i], i);
			}
			return (Object[])array;
		}

		public static ResourceRequest LoadAsync(string path)
		{
			return LoadAsync(path, typeof(Object));
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return LoadAsync(path, typeof(T));
		}

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			ResourceRequest request = new ResourceRequest();
			request.finish = () => request.result = Load(path, type);
			request.Schedule();
			return request;
		}

		public static T GetBuiltinResource<T>(string path) where T : Object
		{
			return (T)GetBuiltinResource(typeof(T), path);
		}

		public static Object GetBuiltinResource(Type type, string path)
		{
			return Load("__builtin__/" + Normalize(path), type);
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			return FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray();
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> result = new List<Object>();
			foreach (Object o in Object.AllLiveObjects())
			{
				if (type.IsInstanceOfType(o))
				{
					result.Add(o);
				}
			}
			return ToTypedArray(result, type);
		}

		public static Object InstanceIDToObject(int instanceID)
		{
			return Object.FindByInstanceId(instanceID);
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (List<Object> list in cache.Values)
			{
				list.Remove(assetToUnload);
			}
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.finish = () => GC.Collect();
			op.Schedule();
			return op;
		}
	}

	// Reads asset files (see the format at the top of this file) for Resources and AssetBundle.
	internal static class AssetReader
	{
		private sealed class Context
		{
			public AssetBundle bundle;
			public GameObject prefabRoot;
		}

		[ThreadStatic]
		private static Stack<Context> contexts;
		private static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
		private static readonly Assembly engineAssembly = typeof(Object).Assembly;

		private static Context Current
		{
			get
			{
				return contexts != null && contexts.Count > 0 ? contexts.Peek() : null;
			}
		}

		private static void Push(AssetBundle bundle, GameObject prefabRoot)
		{
			if (contexts == null)
			{
				contexts = new Stack<Context>();
			}
			contexts.Push(new Context { bundle = bundle, prefabRoot = prefabRoot });
		}

		private static void Pop()
		{
			contexts.Pop();
		}

		// Placeholders are made for engine and plugin types; the game's own scripts and GameObjects need a file.
		public static bool IsArtType(Type type)
		{
			if (type == typeof(GameObject) || type == typeof(Object) || type == typeof(TextAsset) || type == typeof(Component) || type == typeof(ScriptableObject))
			{
				return false;
			}
			if (type == typeof(MonoBehaviour) || type == typeof(Behaviour) || type == typeof(Transform) || type == typeof(RectTransform) || type == typeof(AssetBundleManifest))
			{
				return false;
			}
			string assembly = type.Assembly.GetName().Name;
			return type.Assembly == engineAssembly || assembly != "Assembly-CSharp" && !assembly.EndsWith("Tests") && !assembly.StartsWith("System");
		}

		// The object that owns a loaded asset in the cache (a component's prefab).
		public static Object Owner(Object o)
		{
			Component c = o as Component;
			return c != null ? c.gameObject : o;
		}

		// The cached asset seen as the asked type, or null.
		public static Object Fit(Object o, Type type)
		{
			if (type.IsInstanceOfType(o))
			{
				return o;
			}
			GameObject go = o as GameObject;
			if (go != null && (typeof(Component).IsAssignableFrom(type) || type.IsInterface))
			{
				return go.GetComponent(type);
			}
			return null;
		}

		public static string PickFile(List<string> candidates, Type type)
		{
			if (candidates.Count == 0)
			{
				return null;
			}
			if (candidates.Count == 1)
			{
				return candidates[0];
			}
			string json = candidates.FirstOrDefault(f => f.EndsWith(".json", StringComparison.OrdinalIgnoreCase));
			if (type == typeof(TextAsset))
			{
				return candidates.FirstOrDefault(f => f.EndsWith(".txt", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".bytes", StringComparison.OrdinalIgnoreCase)) ?? json ?? candidates[0];
			}
			return json ?? candidates[0];
		}

		public static Type ResolveType(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			Type type;
			if (typeCache.TryGetValue(name, out type))
			{
				return type;
			}
			type = Type.GetType(name, false);
			if (type == null)
			{
				type = engineAssembly.GetType("UnityEngine." + name, false);
			}
			if (type == null)
			{
				type = Messages.FindType(name);
			}
			if (type != null)
			{
				typeCache[name] = type;
			}
			return type;
		}

		// Loads one asset file as the asked type; register is called with the new asset before its fields are read.
		public static Object LoadFile(string file, string name, Type requested, AssetBundle bundle, Action<Object> register)
		{
			if (file.EndsWith(".json", StringComparison.OrdinalIgnoreCase) && requested != typeof(TextAsset))
			{
				JObject jo = null;
				try
				{
					jo = JObject.Parse(File.ReadAllText(file));
				}
				catch (Exception e)
				{
					Debug.LogError("Could not read asset file " + file + ": " + e.Message);
				}
				if (jo != null)
				{
					return LoadJson(jo, name, requested, bundle, register, file);
				}
			}
			if (requested.IsAssignableFrom(typeof(TextAsset)))
			{
				TextAsset t = new TextAsset(File.ReadAllBytes(file));
				t.name = name;
				register?.Invoke(t);
				return t;
			}
			if (IsArtType(requested))
			{
				Object p = CreatePlaceholder(requested, name);
				if (p != null)
				{
					register?.Invoke(Owner(p));
				}
				return p;
			}
			return null;
		}

		public static Object LoadJson(JObject jo, string name, Type requested, AssetBundle bundle, Action<Object> register, string source)
		{
			Type declared = ResolveType((string)jo["$type"]);
			if (jo["$type"] != null && declared == null)
			{
				Debug.LogError("Unknown $type '" + jo["$type"] + "' in asset " + (source ?? name));
				return null;
			}
			if (declared == null)
			{
				if (requested == typeof(Object) || requested == typeof(TextAsset))
				{
					TextAsset t = new TextAsset(jo.ToString());
					t.name = name;
					register?.Invoke(t);
					return t;
				}
				declared = requested;
			}
			bool componentOfPrefab = declared == typeof(GameObject) && (typeof(Component).IsAssignableFrom(requested) || requested.IsInterface);
			if (!requested.IsAssignableFrom(declared) && !componentOfPrefab)
			{
				if (typeof(Component).IsAssignableFrom(declared) && requested == typeof(GameObject))
				{
					componentOfPrefab = false;
				}
				else
				{
					return null;
				}
			}
			Object created = Create(jo, declared, name, bundle, register);
			return created == null ? null : Fit(created, requested) ?? (requested == typeof(GameObject) ? Owner(created) : null);
		}

		private static Object Create(JObject jo, Type declared, string name, AssetBundle bundle, Action<Object> register)
		{
			if (declared == typeof(GameObject) || typeof(Component).IsAssignableFrom(declared))
			{
				JObject prefab = jo;
				if (declared != typeof(GameObject))
				{
					prefab = new JObject();
					prefab["name"] = name;
					prefab["components"] = new JArray(jo);
				}
				GameObject go = BuildPrefab(prefab, name, bundle, register);
				return declared == typeof(GameObject) ? go : (Object)go.GetComponent(declared);
			}
			if (declared == typeof(AssetBundleManifest))
			{
				AssetBundleManifest manifest = new AssetBundleManifest();
				manifest.name = name;
				manifest.Read(jo);
				register?.Invoke(manifest);
				return manifest;
			}
			if (declared == typeof(TextAsset))
			{
				TextAsset t = new TextAsset((string)jo["text"] ?? "");
				t.name = name;
				register?.Invoke(t);
				return t;
			}
			Object obj;
			if (typeof(ScriptableObject).IsAssignableFrom(declared))
			{
				obj = ScriptableObject.CreateBlank(declared);
			}
			else
			{
				obj = CreatePlaceholder(declared, name);
			}
			if (obj == null)
			{
				return null;
			}
			obj.name = name;
			register?.Invoke(obj);
			Push(bundle, null);
			try
			{
				UnityJson.Populate(jo, obj);
			}
			catch (Exception e)
			{
				Debug.LogError("Could not read the fields of asset " + name + ": " + e.Message);
			}
			finally
			{
				Pop();
			}
			ScriptableObject so = obj as ScriptableObject;
			if (so != null)
			{
				so.Created();
			}
			return obj;
		}

		private static GameObject BuildPrefab(JObject jo, string name, AssetBundle bundle, Action<Object> register)
		{
			List<KeyValuePair<object, JObject>> pending = new List<KeyValuePair<object, JObject>>();
			GameObject root;
			EngineLoop.creatingAssets++;
			try
			{
				root = BuildNode(jo, name, pending);
				register?.Invoke(root);
				Push(bundle, root);
				try
				{
					foreach (KeyValuePair<object, JObject> pair in pending)
					{
						try
						{
							UnityJson.Populate(pair.Value, pair.Key);
						}
						catch (Exception e)
						{
							Debug.LogError("Could not read the fields of " + pair.Key.GetType().Name + " in prefab " + name + ": " + e.Message);
						}
					}
				}
				finally
				{
					Pop();
				}
			}
			finally
			{
				EngineLoop.creatingAssets--;
			}
			return root;
		}

		private static readonly string[] transformKeys = { "localPosition", "localEulerAngles", "localRotation", "localScale" };

		private static GameObject BuildNode(JObject jo, string defaultName, List<KeyValuePair<object, JObject>> pending)
		{
			string name = (string)jo["name"] ?? defaultName;
			GameObject go = new GameObject(name);
			JToken token;
			if (jo.TryGetValue("tag", out token))
			{
				go.tag = (string)token;
			}
			if (jo.TryGetValue("layer", out token))
			{
				go.layer = (int)token;
			}
			JObject transformValues = new JObject();
			foreach (string key in transformKeys)
			{
				if (jo.TryGetValue(key, out token))
				{
					transformValues[key] = token;
				}
			}
			if (transformValues.Count > 0)
			{
				pending.Add(new KeyValuePair<object, JObject>(go.transform, transformValues));
			}
			HashSet<Component> claimed = new HashSet<Component>(ReferenceEqualityComparer.Instance);
			JArray components = jo["components"] as JArray;
			if (components != null)
			{
				foreach (JObject cj in components.OfType<JObject>())
				{
					Type type = ResolveType((string)cj["$type"]);
					if (type == null || !typeof(Component).IsAssignableFrom(type))
					{
						Debug.LogError("Unknown component type '" + cj["$type"] + "' in prefab " + defaultName);
						continue;
					}
					Component c;
					if (type == typeof(Transform))
					{
						c = go.transform;
					}
					else if (type == typeof(RectTransform))
					{
						c = go.AddComponent<RectTransform>();
					}
					else
					{
						c = go.components.FirstOrDefault(x => x.GetType() == type && !claimed.Contains(x) && !(x is Transform)) ?? go.AddComponent(type);
					}
					if (c == null)
					{
						continue;
					}
					claimed.Add(c);
					pending.Add(new KeyValuePair<object, JObject>(c, cj));
				}
			}
			JArray children = jo["children"] as JArray;
			if (children != null)
			{
				foreach (JObject ch in children.OfType<JObject>())
				{
					GameObject child = BuildNode(ch, "GameObject", pending);
					child.transform.parentRef = go.transform;
					go.transform.children.Add(child.transform);
				}
			}
			if (jo.TryGetValue("active", out token) && token.Type == JTokenType.Boolean && !(bool)token)
			{
				go.SetActive(false);
			}
			return go;
		}

		// A blank object of the asked type (abstract types get a concrete engine subtype).
		public static Object CreatePlaceholder(Type type, string name)
		{
			Type concrete = type;
			if (concrete.IsAbstract || concrete.IsInterface)
			{
				concrete = engineAssembly.GetTypes()
					.Where(t => type.IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && t.IsPublic)
					.OrderBy(t => t.Name.StartsWith(type.Name) ? 0 : 1)
					.ThenBy(t => t.Name.Length)
					.FirstOrDefault();
				if (concrete == null)
				{
					return null;
				}
			}
			if (typeof(Component).IsAssignableFrom(concrete))
			{
				EngineLoop.creatingAssets++;
				try
				{
					GameObject go = new GameObject(name);
					return go.AddComponent(concrete);
				}
				finally
				{
					EngineLoop.creatingAssets--;
				}
			}
			Object obj = Construct(concrete);
			if (obj != null)
			{
				obj.name = name;
			}
			return obj;
		}

		private static Object Construct(Type type)
		{
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				try
				{
					return (Object)Activator.CreateInstance(type, true);
				}
				catch (TargetInvocationException)
				{
				}
			}
			foreach (ConstructorInfo ctor in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).OrderBy(c => c.GetParameters().Length))
			{
				ParameterInfo[] ps = ctor.GetParameters();
				object[] args = new object[ps.Length];
				for (int i = 0; i < ps.Length; i++)
				{
					Type pt = ps[i].ParameterType;
					if (pt == typeof(int))
					{
						args[i] = 1;
					}
					else if (pt == typeof(string))
					{
						args[i] = "";
					}
					else if (pt.IsValueType)
					{
						args[i] = Activator.CreateInstance(pt);
					}
				}
				try
				{
					return (Object)ctor.Invoke(args);
				}
				catch (Exception)
				{
				}
			}
			Object blank = (Object)RuntimeHelpers.GetUninitializedObject(type);
			typeof(Object).GetConstructor(Type.EmptyTypes).Invoke(blank, null);
			return blank;
		}

		// A reference written as a string in a data file.
		public static Object ResolveReference(string reference, Type type)
		{
			if (string.IsNullOrEmpty(reference))
			{
				return null;
			}
			Context ctx = Current;
			if (reference == "." || reference.StartsWith("./"))
			{
				if (ctx == null || ctx.prefabRoot == null)
				{
					Debug.LogWarning("Reference '" + reference + "' is only valid inside a prefab.");
					return null;
				}
				string inner = reference.Length <= 2 ? "" : reference.Substring(2);
				Transform t = inner.Length == 0 ? ctx.prefabRoot.transform : ctx.prefabRoot.transform.Find(inner);
				if (t == null)
				{
					Debug.LogWarning("Reference '" + reference + "' not found in prefab " + ctx.prefabRoot.name);
					return null;
				}
				return Fit(t.gameObject, type);
			}
			if (ctx != null && ctx.bundle != null && ctx.bundle.Contains(reference))
			{
				Object fromBundle = ctx.bundle.LoadAsset(reference, type);
				if (fromBundle != null)
				{
					return fromBundle;
				}
			}
			if (ctx != null && ctx.bundle != null)
			{
				// An asset of another bundle resolves while that bundle is loaded (the manifest loads a bundle's dependencies with it).
				foreach (AssetBundle other in AssetBundle.GetAllLoadedAssetBundles())
				{
					Object fromOther = other != ctx.bundle && other.Contains(reference) ? other.LoadAsset(reference, type) : null;
					if (fromOther != null)
					{
						return fromOther;
					}
				}
			}
			Object o = Resources.Load(reference, type);
			if (o == null)
			{
				Debug.LogWarning("Asset reference '" + reference + "' (" + type.Name + ") not found.");
			}
			return o;
		}

		// An asset written inline as a JSON object in a field.
		public static Object CreateInline(JObject jo, Type type)
		{
			Context ctx = Current;
			Type declared = ResolveType((string)jo["$type"]) ?? type;
			if (!type.IsAssignableFrom(declared) && !(declared == typeof(GameObject) && typeof(Component).IsAssignableFrom(type)))
			{
				return null;
			}
			Object o = Create(jo, declared, (string)jo["name"] ?? declared.Name, ctx == null ? null : ctx.bundle, null);
			return o == null ? null : Fit(o, type);
		}
	}
}
