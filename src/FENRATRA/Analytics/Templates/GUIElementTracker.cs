/*
 * Base component for events tied to a UI element's visibility. On Awake it looks for an
 * IGUITrackerObservable on itself or a parent, and removes itself when none is found or no element
 * name is set. While enabled, it subscribes HandleWindowVisibilityChange to the observable's
 * action, and it unsubscribes on disable. Subclasses decide how to read the raised parameters and
 * what data to report.
 */
using UnityEngine;

using System.Collections.Generic;
using FENRATRA.Analytics.Interfaces;

namespace FENRATRA.Analytics.Templates
{
    public abstract class GUIElementTracker : MonoBehaviour, IAnalyticsEvent
    {
        [SerializeField] protected string elementName;
        private IGUITrackerObservable observable;
        protected abstract string ELEMENT_KEY { get; }


        private void Awake()
        {
            observable = GetComponentInParent<IGUITrackerObservable>();
            if(observable == null || string.IsNullOrEmpty(elementName))
            {
                Destroy(this);
            }
        }

        private void OnEnable()
        {
            // Destroy takes effect at the end of the frame, so OnEnable can still run after Awake.
            // This check covers the case where no observable was found.
            if(observable != null)
            {
                observable.ObservableAction += HandleWindowVisibilityChange;
            }
        }

        private void OnDisable()
        {
            if(observable != null)
            {
                observable.ObservableAction -= HandleWindowVisibilityChange;
            }
        }

        protected abstract void HandleWindowVisibilityChange(object[] parameters);

        /// <summary>
        /// True only for a non-null, non-empty array, so handlers can safely read the first
        /// element.
        /// </summary>
        protected bool HasParams(object[] parameters)
        {
            return parameters != null && parameters.Length > 0;
        }

        public abstract Dictionary<string, object> ConvertData();
    }
}
