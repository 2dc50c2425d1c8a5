/*
 * Hides or shows an environment by toggling only the direct children's active state, so this
 * object and its component stay active.
 */
using UnityEngine;

namespace Shelter.EnvironmentScene
{
    public sealed class EnvironmentSceneDeactivator : MonoBehaviour
    {
        public void Deactivate()
        {
            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(false);
            }
        }
        
        public void Activate()
        {
            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(true);
            }
        }
    }
}
