/*
 * Makes this GameObject the EventSystem's selected object while the pointer is over it or any
 * listed child selectable is Highlighted or Pressed. When neither holds, it clears the selection,
 * but only if this object is the one selected. Children are looked up and subscribed on enable and
 * released on disable, so edits to the list take effect at the next enable. Pointer enter and
 * exit, and every child state change, all lead to UpdateState.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using LanleTix;

namespace CS.GUI
{
    public class ParentSelectable : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private readonly List<IExtendableSelectable> childSelectables = new List<IExtendableSelectable>();
        private bool isHoveredByPointer;

        [SerializeField]
        private List<GameObject> childSelectableObjects;

        private void OnEnable()
        {
            foreach (GameObject childObject in childSelectableObjects)
            {
                // Entries that are null or have no IExtendableSelectable are skipped silently.
                if(childObject != null && childObject.TryGetComponent(out IExtendableSelectable childSelectable))
                {
                    childSelectable.SelectionStateChanged += OnChildSelectionStateChanged;
                    childSelectables.Add(childSelectable);
                }
            }

            UpdateState();
        }

        private void OnDisable()
        {
            foreach (IExtendableSelectable childSelectable in childSelectables)
            {
                childSelectable.SelectionStateChanged -= OnChildSelectionStateChanged;
            }

            // Cleared so the next OnEnable does not add the same children, or subscribe to them,
            // twice.
            childSelectables.Clear();
        }

        private void OnChildSelectionStateChanged(bool instant)
        {
            UpdateState();
        }

        private void UpdateState()
        {
            // Dereferenced without a check, so an EventSystem must exist in the scene.
            EventSystem eventSystem = EventSystem.current;

            bool selected = isHoveredByPointer;

            if (!selected)
            {
                selected = CheckChildrenState();
            }

            // Clears the selection only when it belongs to this object, so another object's
            // selection is left alone.
            if (!selected && eventSystem.currentSelectedGameObject == gameObject)
            {
                eventSystem.SetSelectedGameObject(null);
            }
            else if(selected && eventSystem.currentSelectedGameObject != gameObject)
            {
                eventSystem.SetSelectedGameObject(gameObject);
            }
        }

        private bool CheckChildrenState()
        {
            for (int i = 0; i < childSelectables.Count; i++)
            {
                SelectionState childState = childSelectables[i].CurrentSelectionState;
                // Normal, Disabled and any other state do not count.
                if (childState is SelectionState.Highlighted or SelectionState.Pressed)
                {
                    return true;
                }
            }

            return false;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            isHoveredByPointer = true;
            UpdateState();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            isHoveredByPointer = false;
            UpdateState();
        }
    }
}
