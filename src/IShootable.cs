/*
 * A target that receives shots with hit data and damage, and reports whether it blocks piercing
 * shots.
 */
using UnityEngine;

public interface IShootable
{
	bool BlockPiercingShots();

	void GetShot(RaycastHit hitPoint, float damage);
}
