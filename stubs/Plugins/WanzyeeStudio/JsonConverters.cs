// Stand-in for WanzyeeStudio's Json.NET converters: Unity Color as {r,g,b,a}, dictionaries with any key type as a list of key/value pairs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace WanzyeeStudio.Json
{
	/// <summary>Writes a Color as {"r":..,"g":..,"b":..,"a":..}; reads that form or an "#RRGGBB[AA]" string.</summary>
	public class ColorConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(Color) || objectType == typeof(Color?);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			var color = (Color)value;
			writer.WriteStartObject();
			writer.WritePropertyName("r");
			writer.WriteValue(color.r);
			writer.WritePropertyName("g");
			writer.WriteValue(color.g);
			writer.WritePropertyName("b");
			writer.WriteValue(color.b);
			writer.WritePropertyName("a");
			writer.WriteValue(color.a);
			writer.WriteEndObject();
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null)
			{
				return objectType == typeof(Color?) ? null : (object)default(Color);
			}
			if (reader.TokenType == JsonToken.String)
			{
				return ParseHex((string)reader.Value);
			}
			var obj = JObject.Load(reader);
			float Channel(string name, float fallback)
			{
				var token = obj.GetValue(name, StringComparison.OrdinalIgnoreCase);
				return token == null ? fallback : token.Value<float>();
			}
			return new Color(Channel("r", 0f), Channel("g", 0f), Channel("b", 0f), Channel("a", 1f));
		}

		private static Color ParseHex(string text)
		{
			var hex = text.TrimStart('#');
			if (hex.Length != 6 && hex.Length != 8)
			{
				throw new JsonSerializationException("Not a color: " + text);
			}
			float Part(int index)
			{
				return int.Parse(hex.Substring(index * 2, 2), NumberStyles.HexNumber) / 255f;
			}
			return new Color(Part(0), Part(1), Part(2), hex.Length == 8 ? Part(3) : 1f);
		}
	}

	/// <summary>Writes any IDictionary as [{"Key":..,"Value":..},...], so keys keep their own type; reads that form or a plain object.</summary>
	public class DictionaryConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return typeof(IDictionary).IsAssignableFrom(objectType);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			writer.WriteStartArray();
			foreach (DictionaryEntry entry in (IDictionary)value)
			{
				writer.WriteStartObject();
				writer.WritePropertyName("Key");
				serializer.Serialize(writer, entry.Key);
				writer.WritePropertyName("Value");
				serializer.Serialize(writer, entry.Value);
				writer.WriteEndObject();
			}
			writer.WriteEndArray();
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null)
			{
				return null;
			}
			var (keyType, valueType) = KeyValueTypes(objectType);
			var concrete = objectType.IsInterface ? typeof(Dictionary<,>).MakeGenericType(keyType, valueType) : objectType;
			var result = (IDictionary)Activator.CreateInstance(concrete);
			var token = JToken.Load(reader);
			if (token is JArray array)
			{
				foreach (var item in array)
				{
					result[item["Key"].ToObject(keyType, serializer)] = item["Value"]?.ToObject(valueType, serializer);
				}
			}
			else if (token is JObject obj)
			{
				foreach (var property in obj.Properties())
				{
					result[new JValue(property.Name).ToObject(keyType, serializer)] = property.Value.ToObject(valueType, serializer);
				}
			}
			return result;
		}

		private static (Type, Type) KeyValueTypes(Type type)
		{
			for (var t = type; t != null; t = t.BaseType)
			{
				if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(Dictionary<,>) || t.GetGenericTypeDefinition() == typeof(IDictionary<,>)))
				{
					var args = t.GetGenericArguments();
					return (args[0], args[1]);
				}
			}
			foreach (var i in type.GetInterfaces())
			{
				if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>))
				{
					var args = i.GetGenericArguments();
					return (args[0], args[1]);
				}
			}
			return (typeof(object), typeof(object));
		}
	}
}
