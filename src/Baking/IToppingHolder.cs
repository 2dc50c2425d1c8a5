/*
 * Holds toppings either as virtual volume by ID or as physical pieces placed with position,
 * rotation and scale. It lists topping types, exposes a scaling transform and signals changes.
 */
namespace Baking
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	public interface IToppingHolder
	{
		event Action ToppingChanged;

		IReadOnlyList<ToppingBase> ToppingTypes { get; }
		Transform ScalingTransform { get; }

		void AddVirtualTopping(int toppingID, float volume);
		void AddPhysicalTopping(int toppingID, float volume, Vector3 position, Quaternion rotation, Vector3 scale);
		void RemoveToppings();
	}
}
