/*
 * Keeps one screen-space marker per tracked scene object under this GUI root, and exposes the
 * static instance and its graphic raycaster. ShowTimer creates a timer marker for a kitchen timer,
 * and HideTimer or RemoveMarker tears down and forgets the marker for an object.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
    public class EnviroGUI : MonoBehaviour
    {
        [SerializeField]
        EGUITimerMarker timerMarkerTemplate;
        [SerializeField]
        GraphicRaycaster gRaycaster;

        public GUIFader screenshotMode;

        public static EnviroGUI Me { get; private set; }

        void Awake()
        {
            EnviroGUI.Me = this;
        }

        Dictionary<GameObject, EGUIMarker> markersByGameObjects = new Dictionary<GameObject, EGUIMarker>();

        public GraphicRaycaster Raycaster
        {
            get
            {
                return gRaycaster;
            }
        }

        public void ShowTimer(KitchenTimer t)
        {
            // Keyed by the timer's GameObject, so repeat calls for a timer that is already shown
            // do nothing.
            if (!markersByGameObjects.ContainsKey(t.gameObject))
            {
                EGUITimerMarker m = Instantiate(timerMarkerTemplate).GetComponent<EGUITimerMarker>();
                m.transform.SetParent(transform, false);
                m.ShowOver(t);
                markersByGameObjects.Add(t.gameObject, m);
            }
        }

        public void HideTimer(KitchenTimer t)
        {
            RemoveMarker(t.gameObject);
        }

        public void RemoveMarker(GameObject trackedObject)
        {
            EGUIMarker result = null;
            // Untracked objects are ignored; the entry is removed after the marker's own Remove
            // runs.
            if (markersByGameObjects.TryGetValue(trackedObject, out result))
            {
                result.Remove();
                markersByGameObjects.Remove(trackedObject);
            }
        }
    }
}
