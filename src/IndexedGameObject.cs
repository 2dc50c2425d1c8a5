/*
 * Gives a GameObject an integer Index for other code to read.
 */
using UnityEngine;

public class IndexedGameObject : MonoBehaviour
{
    public int Index;
}
