/*
 * Detaches itself to the scene root on Start, leaving its parent's hierarchy.
 */
using UnityEngine;

namespace CS.CookingSchool
{
    public class CookSchoolDontHideObject : MonoBehaviour
    {

        private void Start()
        {
            transform.SetParent(null);
        }
    }
}
