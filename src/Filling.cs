/*
 * MonoBehaviour with no members, holding no data or behavior of its own.
 */
using UnityEngine;

public class Filling : MonoBehaviour
{
}
