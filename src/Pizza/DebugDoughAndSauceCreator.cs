/*
 * An empty MonoBehaviour with no fields or methods, so attaching it adds no behaviour.
 */
using UnityEngine;

namespace Pizza
{
    public class DebugDoughAndSauceCreator : MonoBehaviour
    {
    }
}
