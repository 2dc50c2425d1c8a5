using UnityEngine;

namespace LanleTix
{
	public static partial class Extensions
	{
		/// <summary>
		/// The component on this object or up its movable/transform parents (MovableBackup.TryGetComponent).
		/// </summary>
		public static T TryGetComponent<T>(this GameObject gameObject, bool includeDisabled = true)
		{
			return MovableBackup.TryGetComponent<T>(gameObject, includeDisabled);
		}
	}
}
