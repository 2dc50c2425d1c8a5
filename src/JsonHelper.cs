using System;
using UnityEngine;

/// <summary>
/// JsonUtility reads only objects, so a top-level JSON array is wrapped in an object first.
/// Parse errors surface as JsonUtility's ArgumentException.
/// </summary>
public static class JsonHelper
{
	public static T[] FromJson<T>(string json)
	{
		Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>("{\"Items\":" + json + "}");
		return wrapper.Items;
	}

	[Serializable]
	private class Wrapper<T>
	{
		public T[] Items;
	}
}
