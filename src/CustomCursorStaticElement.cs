/*
 * An empty component: it adds no fields or behaviour, only its type on the GameObject.
 */
using UnityEngine;

public class CustomCursorStaticElement : MonoBehaviour
{
}
