/*
 * Deactivates its own GameObject at Start whenever the game manager reports sandbox mode.
 */
using LanleTix;
using UnityEngine;

namespace Sushi
{
    public class SandboxDisabler : MonoBehaviour
    {
        void Start()
        {
            if (LanleTix.Singleton<GameManager>.Me.IsSandboxMode)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
