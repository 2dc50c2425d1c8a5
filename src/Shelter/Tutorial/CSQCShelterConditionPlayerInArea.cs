/*
 * Passes while the player's position lies inside any collider on this object or its children.
 */
using System.Linq;
using CS.CookingSchool;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSQCShelterConditionPlayerInArea : MonoBehaviour, ICookSchoolTaskFinishCondition
    {
        private Collider[] triggers;

        private void Awake()
        {
            triggers = GetComponentsInChildren<Collider>();
        }

        public bool Check()
        {
            if (!triggers.Any())
                return false;

            var playerInside = false;

            foreach (var trigger in triggers)
            {
                Player p = Player.Me;
                var pos = p.transform.position;
                // Bounds is the world-space axis-aligned box, so a rotated or non-box collider
                // covers a wider area than its shape.
                playerInside |= trigger.bounds.Contains(pos);
            }

            return playerInside;
        }
    }
}
