/*
 * Empty marker component that CreateColliderCopy adds to each collider copy.
 */
using UnityEngine;

public class DecorationItemColliderInstance : MonoBehaviour
{
}
