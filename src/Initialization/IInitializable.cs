using UnityEngine;

namespace Initialization
{
	public interface IInitializable
	{
		/// <summary>
		/// Must become true before the initialized callback is invoked, or a queue waiting on it
		/// never completes.
		/// </summary>
		bool Initialized { get; }

		void Initialize(System.Action initialized);
		void Deinitialize();
	}
}
