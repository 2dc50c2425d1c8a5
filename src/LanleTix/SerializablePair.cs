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

		[SerializeField]
		[HideInInspector]
		private string niceName;

		public SerializablePair()
		{
		}

		public SerializablePair(TKey key, TValue value)
		{
			this.key = key;
			this.value = value;
		}

		public TKey Key => key;

		public TValue Value => value;

		/// <summary>
		/// Inspector label of the pair; subclasses show their own.
		/// </summary>
		protected virtual string NiceName => $"{key} | {value}";

		public void UpdateNiceName()
		{
			niceName = NiceName;
		}
	}
}
