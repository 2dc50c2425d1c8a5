/*
 * Tags a Unity object with one nigiri component type, which is set in the inspector and read
 * through Type.
 */
using UnityEngine;

namespace Sushi
{
    public class NigiriComponent : MonoBehaviour
    {
        [SerializeField] private ComponentType type;

        public ComponentType Type => type;

        public enum ComponentType
        {
            /// <summary>
            /// Invalid is zero, so an unset field holds it, and the NigiriStandHelpers switches
            /// throw on it.
            /// </summary>
            Invalid = 0,
            Sashimi = 1,
            Nori = 2,
            Wasabi = 3,
            Rice = 4,
        }
    }
}
