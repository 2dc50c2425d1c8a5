/*
 * MonoBehaviour component in the CS.Toilet.Custom namespace that declares no members.
 */
using UnityEngine;

namespace CS.Toilet.Custom
{
    public class ToiletDoor : MonoBehaviour
    {

    }
}
