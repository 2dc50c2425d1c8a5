/*
 * Contract for objects whose initialization finishes asynchronously and reports completion through
 * a callback.
 */
using System;
using UnityEngine;

namespace Initialization
{
	public interface IInitializable
	{
		bool Initialized { get; }

		void Initialize(Action initialized);
		void Deinitialize();
	}
}
