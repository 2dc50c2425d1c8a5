/*
 * Declares a Unity component with no members of its own.
 */
using UnityEngine;

namespace DranoRia.MuffinSlicer
{
    public class SlicerModified : MonoBehaviour
    {
    }
}
