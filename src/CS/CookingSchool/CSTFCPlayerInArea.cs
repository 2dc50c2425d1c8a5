using UnityEngine;

namespace CS.CookingSchool
{
	// on GO and children there should be colliders. It will mark true if the whole CENTER (skiping Y) of player will be located in any of them.
	public class CSTFCPlayerInArea : MonoBehaviour, ICookSchoolTaskFinishCondition
	{
		/// <summary>
		/// Collects colliders on each call, so areas added at runtime are included.
		/// </summary>
		public bool Check()
		{
			var colliders = GetComponentsInChildren<Collider>();

			// GetComponentsInChildren returns an empty array rather than null, so with no
			// colliders the loop runs zero times and returns false.
			if(colliders == null)
			{
				Debug.LogError("CSTFCPlayerInArea has no collider attached");
				return false;
			}

			var result = false;
			foreach (var col in colliders)
			{
				var box = col.bounds;

				var playerCenterSkippingY = Player.Me.transform.position;
				// Setting y to the box centre makes the test 2D, so any height passes.
				playerCenterSkippingY.y = box.center.y;

				result |= box.Contains(playerCenterSkippingY);
			}

			return result;
		}
	}
}
