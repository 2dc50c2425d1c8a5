// Stand-in for the Unity engine: JsonUtility on Newtonsoft.Json with Unity's field rules (public and [SerializeField]
// fields, no properties, no dictionaries, ISerializationCallbackReceiver called around each object); object
// references are written as {"instanceID":n} and read back from that, from an asset path string (see Resources.cs) or
// from an inline object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static string ToJson(object obj)
		{
			return ToJson(obj, false);
		}

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null)
			{
				return "";
			}
			if (obj is Object o && !o)
			{
				return "";
			}
			return UnityJson.ToToken(obj).ToString(prettyPrint ? Formatting.Indented : Formatting.None);
		}

		public static T FromJson<T>(string json)
		{
			return (T)FromJson(json, typeof(T));
		}

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json))
			{
				return null;
			}
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			}
			try
			{
				using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
				{
					// Any type is read here, so JSON text that is a bare array, number or string
					// comes back as an array or primitive value when such a type is asked for.
					// Unity's JsonUtility instead throws an ArgumentException saying that the JSON
					// must represent an object type.
					object result = UnityJson.Serializer.Deserialize(reader, type);
					if (result == null && type.IsValueType)
					{
						result = Activator.CreateInstance(type);
					}
					return result;
				}
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json))
			{
				return;
			}
			if (objectToOverwrite == null)
			{
				throw new ArgumentNullException("objectToOverwrite");
			}
			try
			{
				UnityJson.Populate(JObject.Parse(json), objectToOverwrite);
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
		}
	}

	internal static class UnityJson
	{
		public static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
		{
			ContractResolver = new UnityContractResolver(),
			Converters = new List<JsonConverter> { new ObjectReferenceConverter() },
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
			TypeNameHandling = TypeNameHandling.None,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			MissingMemberHandling = MissingMemberHandling.Ignore,
			Formatting = Formatting.None
		});

		// The top object is written field by field (a UnityEngine.Object inside it becomes a reference).
		public static JObject ToToken(object obj)
		{
			(obj as ISerializationCallbackReceiver)?.OnBeforeSerialize();
			JObject result = new JObject();
			JsonObjectContract contract = Serializer.ContractResolver.ResolveContract(obj.GetType()) as JsonObjectContract;
			if (contract == null)
			{
				return result;
			}
			foreach (JsonProperty p in contract.Properties)
			{
				if (p.Ignored || !p.Readable || p.ShouldSerialize != null && !p.ShouldSerialize(obj))
				{
					continue;
				}
				object value = p.ValueProvider.GetValue(obj);
				result[p.PropertyName] = value == null ? JValue.CreateNull() : JToken.FromObject(value, Serializer);
			}
			return result;
		}

		// Sets the fields of target from a JSON object ("$type" and other "$" keys are skipped).
		public static void Populate(JObject json, object target)
		{
			JObject copy = json;
			foreach (JProperty p in json.Properties())
			{
				if (p.Name.StartsWith("$"))
				{
					copy = (JObject)json.DeepClone();
					foreach (JProperty q in new List<JProperty>(copy.Properties()))
					{
						if (q.Name.StartsWith("$"))
						{
							q.Remove();
						}
					}
					break;
				}
			}
			using (JsonReader reader = copy.CreateReader())
			{
				Serializer.Populate(reader, target);
			}
		}
	}

	internal sealed class UnityContractResolver : DefaultContractResolver
	{
		private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private static readonly Assembly engineAssembly = typeof(Object).Assembly;

		private static bool IsPlainContainer(Type t)
		{
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t.IsArray
				|| Nullable.GetUnderlyingType(t) != null || t == typeof(object)
				|| t.Namespace != null && (t.Namespace.StartsWith("System") || t.Namespace.StartsWith("Newtonsoft"));
		}

		protected override JsonContract CreateContract(Type objectType)
		{
			if (IsPlainContainer(objectType) || objectType.IsInterface || objectType.IsAbstract && !typeof(Object).IsAssignableFrom(objectType))
			{
				return base.CreateContract(objectType);
			}
			JsonObjectContract contract = CreateObjectContract(objectType);
			if (contract.DefaultCreator == null || contract.DefaultCreatorNonPublic)
			{
				Type t = objectType;
				bool hasCtor = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
				contract.DefaultCreator = hasCtor ? () => Activator.CreateInstance(t, true) : () => RuntimeHelpers.GetUninitializedObject(t);
				contract.DefaultCreatorNonPublic = false;
			}
			if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
			{
				contract.OnSerializingCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
				contract.OnDeserializedCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
			}
			return contract;
		}

		protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
		{
			List<JsonProperty> result = new List<JsonProperty>();
			HashSet<string> names = new HashSet<string>();
			bool isUnityObject = typeof(Object).IsAssignableFrom(type);
			for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object); t = t.BaseType)
			{
				bool engine = t.Assembly == engineAssembly;
				if (engine && isUnityObject)
				{
					continue;
				}
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					bool use;
					if (engine)
					{
						use = !Cloner.IsNonSerialized(f) && !f.IsInitOnly && !f.IsLiteral && !typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.Name.Contains("<");
					}
					else
					{
						use = Cloner.IsUserSerialized(f);
					}
					if (!use || !names.Add(f.Name))
					{
						continue;
					}
					JsonProperty p = CreateProperty(f, memberSerialization);
					p.Readable = true;
					p.Writable = true;
					p.Ignored = false;
					p.PropertyName = f.Name;
					result.Add(p);
				}
			}
			if (isUnityObject)
			{
				// Engine objects are read (not written) through their public settable properties: name, enabled, color...
				foreach (PropertyInfo pi in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
				{
					if (pi.DeclaringType.Assembly != engineAssembly || !pi.CanWrite || !pi.CanRead || pi.GetIndexParameters().Length > 0 || pi.SetMethod == null || !pi.SetMethod.IsPublic)
					{
						continue;
					}
					if (!Cloner.IsSerializableType(pi.PropertyType, 0) || !names.Add(pi.Name))
					{
						continue;
					}
					JsonProperty p = CreateProperty(pi, memberSerialization);
					p.Readable = true;
					p.Writable = true;
					p.Ignored = false;
					p.PropertyName = pi.Name;
					p.ShouldSerialize = o => false;
					result.Add(p);
				}
				// ...and through the modules that their getter-only properties hand out (a particle system's main,
				// collision...): each module is read through its own settable properties.
				foreach (PropertyInfo pi in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
				{
					if (pi.DeclaringType.Assembly != engineAssembly || pi.CanWrite || !pi.PropertyType.IsValueType || pi.PropertyType.DeclaringType != pi.DeclaringType || !names.Add(pi.Name))
					{
						continue;
					}
					JsonProperty p = CreateProperty(pi, memberSerialization);
					p.Readable = true;
					p.Writable = true;
					p.Ignored = false;
					p.PropertyName = pi.Name;
					p.ShouldSerialize = o => false;
					p.ValueProvider = new ModuleValueProvider(pi);
					p.Converter = ModuleConverter.Instance;
					result.Add(p);
				}
			}
			return result;
		}
	}

	// A module hands its values on to the object that gave it out, so it is read in place and never set back.
	internal sealed class ModuleValueProvider : IValueProvider
	{
		private readonly PropertyInfo property;

		public ModuleValueProvider(PropertyInfo property)
		{
			this.property = property;
		}

		public object GetValue(object target)
		{
			return property.GetValue(target);
		}

		public void SetValue(object target, object value)
		{
		}
	}

	internal sealed class ModuleConverter : JsonConverter
	{
		public static readonly ModuleConverter Instance = new ModuleConverter();

		public override bool CanWrite
		{
			get { return false; }
		}

		public override bool CanConvert(Type objectType)
		{
			return objectType.IsValueType;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			JObject jo = JObject.Load(reader);
			foreach (JProperty value in jo.Properties())
			{
				PropertyInfo pi = objectType.GetProperty(value.Name, BindingFlags.Instance | BindingFlags.Public);
				if (pi != null && pi.CanWrite)
				{
					pi.SetValue(existingValue, value.Value.ToObject(pi.PropertyType, serializer));
				}
			}
			return existingValue;
		}
	}

	internal sealed class ObjectReferenceConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return typeof(Object).IsAssignableFrom(objectType);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			Object o = value as Object;
			writer.WriteStartObject();
			writer.WritePropertyName("instanceID");
			writer.WriteValue(o ? o.GetInstanceID() : 0);
			writer.WriteEndObject();
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			JToken token = JToken.Load(reader);
			switch (token.Type)
			{
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				case JTokenType.String:
					return AssetReader.ResolveReference((string)token, objectType);
				case JTokenType.Integer:
					return Object.FindByInstanceId((int)token);
				case JTokenType.Object:
					JObject jo = (JObject)token;
					JToken id;
					if (jo.TryGetValue("instanceID", out id) && jo.Count == 1)
					{
						int n = (int)id;
						return n == 0 ? null : Object.FindByInstanceId(n);
					}
					return AssetReader.CreateInline(jo, objectType);
			}
			return null;
		}
	}
}
