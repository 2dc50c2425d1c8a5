/*
 * Accepts a colour amount in millilitres and takes callbacks for beginning and terminating
 * actions.
 */
namespace Baking
{
	using System;
	using UnityEngine;

	public interface IDyeable
	{
		void AddColor(Color color, float milliliters);
		void BeginingAction(Action callback);
		void TerminatingAction(Action callback);
	}
}
