using System;
using UnityEngine;

namespace LanleTix
{
	/// <summary>
	/// A key and a value that the inspector can edit, for lists that stand in for dictionaries.
	/// </summary>
	[Serializable]
	public class SerializablePair<TKey, TValue>
	{
		[SerializeField]
		protected TKey key;

		[SerializeField]
		protected TValue value;

		public TKey Key => key;

		public TValue Value => value;
	}
}
