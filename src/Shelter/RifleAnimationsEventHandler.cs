/*
 * Forwards an EndZooming call to whoever subscribed to onEndZooming, doing nothing when nobody
 * has.
 */
using System;
using UnityEngine;

namespace Shelter
{
    public class RifleAnimationsEventHandler : MonoBehaviour
    {
        public Action onEndZooming;

        public void EndZooming()
        {
            onEndZooming?.Invoke();
        }
    }
}
