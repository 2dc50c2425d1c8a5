/*
 * A base list entry that raises Selected when its button is clicked, carries a name used for
 * search filtering, and toggles an optional selected indicator.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
    public class UIListElement : MonoBehaviour
    {
        public event Action Selected;

        public virtual string SearchFilterName
        {
            get; protected set;
        } = string.Empty;

        [SerializeField]
        private Button selectButton;

        [SerializeField]
        private GameObject selectedIndicator;

        /// <summary>
        /// Each call adds another listener, so calling it twice raises Selected twice per click.
        /// </summary>
        public void Initialize()
        {
            selectButton?.onClick.AddListener(() =>
            {
                Selected?.Invoke();
            });
        }

        public void Deinitialize()
        {
            selectButton.onClick.RemoveAllListeners();
        }

        public virtual void SetSelectedState(bool selected)
        {
            if (selectedIndicator != null)
            {
                selectedIndicator.SetActive(selected);
            }
        }

        /// <summary>
        /// Clears the subscribers so the list's handlers are dropped along with the element.
        /// </summary>
        protected virtual void OnDestroy()
        {
            Selected = null;
        }
    }
}
