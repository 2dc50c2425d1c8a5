/*
 * Excludes colliders on layer 9 and Unity's Default layer 0 from collision prediction; other
 * layers use the base rules.
 */
using UnityEngine;

public class BakingCakeTrayCollisionPredictController : CollisionPredictionController
{
	protected override bool CanDetectCollsion(Collider other)
	{
		if (other.gameObject.layer == 9 || other.gameObject.layer == 0)
		{
			return false;
		}
		return base.CanDetectCollsion(other);
	}
}
