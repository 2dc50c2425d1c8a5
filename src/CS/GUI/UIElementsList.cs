/*
 * A generic list of UI elements that rebuilds on demand, reuses hidden elements from a pool,
 * filters them by a whitespace-separated search text and tracks one selected element. Populate
 * returns the current elements to the pool and lets a subclass's CreateElements add new ones
 * through CreateElementInstance. It then orders them by sibling index, collects their Selectables,
 * applies the filter and, at end of frame, rewires navigation among the visible ones. Selection
 * comes from element clicks or from callers and is reported through ElementSelected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI
{
    public class UIElementsList<T> : MonoBehaviour where T : UIListElement
    {
        [SerializeField]
        private T elementTemplate;

        [SerializeField]
        private Transform spawnParent;

        [SerializeField]
        private UIScrollRectFocusOnObject scrollRectFocusOnObject;

        /// <summary>
        /// When set, selecting an element also makes it the EventSystem's selected object.
        /// </summary>
        [SerializeField]
        private bool setSelectedOnInteraction = true;

        /// <summary>
        /// When set, selecting an element updates the selected-state visuals of every list element.
        /// </summary>
        [SerializeField]
        private bool setSelectedStateOnInteraction = true;

        public event Action<T> ElementSelected;

        public event Action ElementsNavigationUpdated;

        public T SelectedElement
        {
            get; private set;
        }

        /// <summary>
        /// Null when the list is empty; the same holds for the other first and last accessors.
        /// </summary>
        public T FirstElement
        {
            get
            {
                return ListElements.Count > 0 ? ListElements[0] : null;
            }
        }

        public T LastElement
        {
            get
            {
                return ListElements.Count > 0 ? ListElements[ListElements.Count - 1] : null;
            }
        }

        public Selectable FirstSelectable
        {
            get
            {
                return ListElementsSelectables.Count > 0 ? ListElementsSelectables[0] : null;
            }
        }

        public Selectable LastSelectable
        {
            get
            {
                return ListElementsSelectables.Count > 0 ? ListElementsSelectables[ListElementsSelectables.Count - 1] : null;
            }
        }

        public IReadOnlyList<T> ListElementsRead
        {
            get
            {
                return ListElements;
            }
        }

        public string SearchFilter
        {
            get; private set;
        }

        protected List<T> ListElements
        {
            get; private set;
        } = new List<T>();

        protected List<Selectable> ListElementsSelectables
        {
            get; private set;
        } = new List<Selectable>();

        protected Transform SpawnParent
        {
            get
            {
                return spawnParent;
            }
        }

        /// <summary>
        /// The search terms in lowercase; an empty array lets every element pass the filter.
        /// </summary>
        private string[] LowercaseSearchStrings
        {
            get; set;
        } = new string[0];

        /// <summary>
        /// Elements left over from earlier Populate calls, kept inactive and reused last-in,
        /// first-out.
        /// </summary>
        private List<T> PooledElements
        {
            get; set;
        } = new List<T>();

        public virtual void SelectElement(GameObject gameObjectToSelect)
        {
            if (gameObjectToSelect == null)
            {
                return;
            }

            T element = gameObjectToSelect.GetComponent<T>();

            if (element != null)
            {
                SelectElement(element);
            }
        }

        /// <summary>
        /// A null element is allowed: every element is marked unselected and ElementSelected
        /// reports null.
        /// </summary>
        public virtual void SelectElement(T element)
        {
            SelectedElement = element;

            if (setSelectedStateOnInteraction)
            {
                foreach (T listElement in ListElements)
                {
                    listElement.SetSelectedState(listElement == SelectedElement);
                }
            }

            if (element != null)
            {
                if (setSelectedOnInteraction)
                {
                    EventSystem.current.SetSelectedGameObject(element.gameObject);
                }

                if (scrollRectFocusOnObject != null)
                {
                    // Scrolling is deferred to end of frame, and the null check is repeated there
                    // because the field is read again when the callback runs.
                    Game.Coroutines.StartWaitForEndOfFrame(() =>
                    {
                        scrollRectFocusOnObject?.FocusOnObject(element.GetComponent<RectTransform>());
                    });
                }
            }

            ElementSelected?.Invoke(SelectedElement);
        }

        public void Populate()
        {
            // Old elements go to the pool and are hidden and unselected. Reused ones become
            // visible again only through the search filter step below.
            PooledElements.AddRange(ListElements);
            ListElements.ForEach((element) =>
            {
                element.gameObject.SetActive(false);
            });

            ListElements.ForEach((element) =>
            {
                element.SetSelectedState(false);
            });

            ListElements.Clear();

            CreateElements();

            // CreateElementInstance moves each element to the last sibling, so this order normally
            // matches creation order.
            ListElements.Sort(TransformSiblingBasedComparer);

            CollectSelectables();

            UpdateElementsVisibilityBySearchFilter();

            // Navigation is rebuilt at end of frame, after the filter has set the active states,
            // and it links only active selectables.
            Game.Coroutines.StartWaitForEndOfFrame(UpdateElementsNavigation);

            LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
        }

        public void SetSearchFilter(string searchFilter)
        {
            SearchFilter = searchFilter ?? string.Empty;
            // A null separator splits on any whitespace. For example, "Big  Cheese" becomes "big"
            // and "cheese", and an element is then shown only if its name contains both.
            LowercaseSearchStrings = SearchFilter.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            for (int index = 0; index < LowercaseSearchStrings.Length; ++index)
            {
                LowercaseSearchStrings[index] = LowercaseSearchStrings[index].ToLowerInvariant();
            }

            UpdateElementsVisibilityBySearchFilter();
            Game.Coroutines.StartWaitForEndOfFrame(UpdateElementsNavigation);
        }

        protected virtual void Update()
        {
            if (Game.Input.CurrentControllerType != Rewired.ControllerType.Mouse)
            {
                // With a non-mouse controller, the scroll view is kept on whichever list
                // selectable is currently selected, every frame; selections outside the list are
                // ignored.
                GameObject currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;
                Selectable currentSelectedSelectable = ListElementsSelectables.Find((element) => element.gameObject == currentSelectedGameObject);
                if (scrollRectFocusOnObject != null && currentSelectedSelectable != null)
                {
                    scrollRectFocusOnObject.FocusOnObject(currentSelectedSelectable.GetComponent<RectTransform>());
                }
            }
        }

        protected virtual void CreateElements()
        {

        }

        /// <summary>
        /// Pooled elements are taken from the end and are not reactivated here. New ones are
        /// instantiated under spawnParent and wired once to SelectElement, and that link stays when
        /// they are pooled and reused.
        /// </summary>
        protected T CreateElementInstance()
        {
            T element = null;
            if (PooledElements.Count > 0)
            {
                element = PooledElements[PooledElements.Count - 1];
                element.transform.SetAsLastSibling();
                PooledElements.RemoveAt(PooledElements.Count - 1);
            }
            else
            {
                element = Instantiate(elementTemplate, spawnParent);
                element.transform.SetAsLastSibling();
                element.Initialize();

                element.Selected += () => SelectElement(element);
            }

            ListElements.Add(element);
            return element;
        }

        private void UpdateElementsVisibilityBySearchFilter()
        {
            foreach (T element in ListElements)
            {
                bool shouldBeActive = true;
                // An element with an empty name is hidden by any non-empty filter and shown when
                // the filter is empty.
                string filterName = element.SearchFilterName.ToLowerInvariant();
                foreach (string lowercaseSearchString in LowercaseSearchStrings)
                {
                    if (!filterName.Contains(lowercaseSearchString))
                    {
                        shouldBeActive = false;
                        break;
                    }
                }

                element.gameObject.SetActive(shouldBeActive);
            }
        }

        private void CollectSelectables()
        {
            ListElementsSelectables.Clear();
            foreach (T listElement in ListElements)
            {
                Selectable selectable = listElement.GetComponent<Selectable>();
                if (selectable != null)
                {
                    ListElementsSelectables.Add(selectable);
                }
            }
        }

        private void UpdateElementsNavigation()
        {
            List<Selectable> activeSelectables = new List<Selectable>();
            foreach (Selectable selectable in ListElementsSelectables)
            {
                if (selectable.gameObject.activeSelf)
                {
                    activeSelectables.Add(selectable);
                }
            }

            activeSelectables.ToArray().SetAutoNavigation(true, true);

            ElementsNavigationUpdated?.Invoke();
        }

        /// <summary>
        /// Orders elements by their position among siblings, ascending.
        /// </summary>
        private int TransformSiblingBasedComparer(T first, T second)
        {
            return first.transform.GetSiblingIndex().CompareTo(second.transform.GetSiblingIndex());
        }
    }
}
