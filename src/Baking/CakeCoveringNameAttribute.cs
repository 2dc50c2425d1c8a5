/*
 * Marker PropertyAttribute with no members; a custom property drawer can target fields tagged with
 * it.
 */
using UnityEngine;

namespace Baking
{
    public class CakeCoveringNameAttribute : PropertyAttribute
    {
    }
}
