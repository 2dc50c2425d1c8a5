/*
 * Keeps a pool of tutorial grid elements, fills them with the tutorials that the current tutorial
 * state allows, and sorts, filters and links them for joystick navigation. Initialize waits until
 * the tutorial service reports Initialized, then pre-spawns one element per tutorial data entry
 * into the pool. SpawnTutorials returns every active element to the pool, takes one for each
 * tutorial to show, hides the leftovers, then sorts, filters and relinks. ApplySortType and
 * ApplySearch rerun only their own step before relinking. Clicking an element, or accepting it
 * with the joystick, confirms it and raises TutorialPresentationRequested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using Shelter.GUI;
using Shelter.Tutorial;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Shelter.GUI.Handbook {
    
    public class GUIHandbookTutorialsGrid : MonoBehaviour {
        
        [SerializeField] private GUIHandbookTutorialsGridElement tutorialElementTemplate;
        
        [SerializeField] private Transform elementsParent;
        
        [SerializeField] private ScrollRect gridScrollRect;
        [SerializeField] private GUIJoystickScrollViewUpdater gridJoystickScrollUpdater;

        /// <summary>
        /// Selectables above the grid: the first is the Up target of the top visible element, and
        /// each of them gets that element as its Down target.
        /// </summary>
        [SerializeField] private List<Selectable> upSelectables;
        
        [SerializeField] private float scrollSpeed;

        /// <summary>
        /// Elements not in use, kept hidden; elements move between this list and activeElements
        /// instead of being recreated.
        /// </summary>
        private List<GUIHandbookTutorialsGridElement> pooledElements = new List<GUIHandbookTutorialsGridElement>();
        /// <summary>
        /// Elements holding the tutorials now listed, in display order once SortContent has run.
        /// </summary>
        private List<GUIHandbookTutorialsGridElement> activeElements = new List<GUIHandbookTutorialsGridElement>();
        
        /// <summary>
        /// The last search text; it starts empty, and an empty search splits into no parts, so
        /// every element matches.
        /// </summary>
        private string currentSearchValue = String.Empty;

        public event Action<ShelterTutorialConfigurationData> TutorialPresentationRequested;
        
        public GenericGridContentSortType CurrentSortType { get; private set; }
        /// <summary>
        /// The last element that reported Selected; deselecting does not clear it.
        /// </summary>
        public GUIHandbookTutorialsGridElement SelectedElement { get; private set; }
        /// <summary>
        /// The element last clicked or accepted; HandleOnViewTutorialClicked sets it.
        /// </summary>
        public GUIHandbookTutorialsGridElement ConfirmedElement { get; private set; }
        
        #region Public methods
        public void Initialize() {
            // Runs on the game's coroutine runner, so the pool fills only after the tutorial
            // service has finished initializing.
            Game.Coroutines.StartCoroutine(InitRoutine());
        }

        private System.Collections.IEnumerator InitRoutine() {
            while (Game.CurrentShelterGameService.Tutorial.Initialized == false) {
                yield return null;
            }
            
            // The pool matches the size of the whole tutorial collection, so SpawnTutorials can
            // usually reuse elements rather than instantiate new ones.
            int numExpectedTutorials = Game.CurrentShelterGameService.Tutorial.GlobalData.TutorialDataCollection.Count;
            for (int i = 0; i < numExpectedTutorials; i++) {
                GUIHandbookTutorialsGridElement instance = SpawnElement();
                pooledElements.Add(instance);
            }
            
        }

        public void SpawnTutorials() {
            // prepare collection for adding new elements
            pooledElements.AddRange(activeElements);
            activeElements.Clear();

            // tutorial disable
            bool isTutorialActive = Game.CurrentShelterGameService.Tutorial.IsActive;
            // The day-five flag is also true whenever the main tutorial is active.
            bool isDayFiveTutorialActive = isTutorialActive || Game.CurrentShelterGameService.Tutorial.DayFiveController.IsActive;

            // reset flags for sandbox
            if (GameManager.Me.IsSandboxMode) {
                isTutorialActive = false;
                isDayFiveTutorialActive = false;
            }
            
            // The service picks the tutorials to list based on the two flags and returns them
            // through tutorialsToShow.
            Game.CurrentShelterGameService.Tutorial.GlobalData.GetTutorialsForTutorialWindow(out List<ShelterTutorialConfigurationData> tutorialsToShow, isTutorialActive, isDayFiveTutorialActive);

            foreach (var tutorialConfigurationData in tutorialsToShow) {
                GUIHandbookTutorialsGridElement instance = GetNextTutorialElement();
                instance.Setup(tutorialConfigurationData);

                activeElements.Add(instance);
            }

            // Elements still in the pool are hidden; for example, with 10 pooled and 7 to show, 3
            // are hidden.
            pooledElements.ForEach(x => x.gameObject.SetActive(false));
            
            // The order matters: sorting sets sibling order, filtering then hides non-matching
            // elements, and navigation links only the visible ones.
            SortContent();
            FilterContent();
            SetupGridElementsNavigation();
        }

        public void ApplySortType(GenericGridContentSortType sortType) {
            CurrentSortType = sortType;
            SortContent();

            SetupGridElementsNavigation();
        }
            
        public void ApplySearch(string searchValue) {
            currentSearchValue = searchValue;
            FilterContent();

            SetupGridElementsNavigation();
        }

        /// <summary>
        /// Acts as a click on the first element in sorted order, whether or not the search filter
        /// has hidden it.
        /// </summary>
        public void ConfirmFirstElement() {
            if (activeElements.Count > 0) {
                HandleOnViewTutorialClicked(activeElements[0]);
            }
        }
            
        #endregion

        protected virtual void OnDestroy() {
            activeElements.ForEach(x => {
                x.ViewTutorialClicked -= HandleOnViewTutorialClicked;
                x.Selected -= HandleOnGridElementSelected;
            });
        }

        public void HandleUpdate() {
            
            if (Game.Input.JoystickControl) {
                // In joystick mode the scroll updater gets the active elements; otherwise the
                // scrollbar follows the fake canvas pointer.
                gridJoystickScrollUpdater.Update(activeElements.Select(x => x.gameObject), false);
            }
            else {
                FakeCanvasPointer.ControlVerticalScroll(gridScrollRect.verticalScrollbar, scrollSpeed);
            }

            // Every active element is updated, including ones the filter has hidden.
            foreach (var tutorialElement in activeElements) {
                tutorialElement.HandleUpdate();
            }
        }

        #region Elements management

        private GUIHandbookTutorialsGridElement GetNextTutorialElement() {
            GUIHandbookTutorialsGridElement element = null;

            // An empty pool means a new instance is made; otherwise the last pooled element is
            // taken from the end of the list and re-enabled.
            if (pooledElements.Count < 1) {
                element = SpawnElement();
            }
            else {
                element = pooledElements[pooledElements.Count - 1];
                pooledElements.RemoveAt(pooledElements.Count - 1);

                element.gameObject.SetActiveWithNullCheck(true);
            }

            return element;
        }

        private GUIHandbookTutorialsGridElement SpawnElement() {
            GUIHandbookTutorialsGridElement element = Instantiate(tutorialElementTemplate, elementsParent);
            // Subscriptions are made once, at spawn, and stay while the element moves between the
            // pool and the active list.
            element.ViewTutorialClicked += HandleOnViewTutorialClicked;
            element.Selected += HandleOnGridElementSelected;

            return element;
        }
        
        private void HandleOnViewTutorialClicked(GUIHandbookTutorialsGridElement gridElement) {
            // Only one element is confirmed at a time, and it is also the only one left selected;
            // every other active element is cleared.
            ConfirmedElement = gridElement;

            foreach (var activeElement in activeElements) {
                activeElement.SetConfirmed(activeElement == ConfirmedElement);
                activeElement.SetSelected(activeElement == ConfirmedElement);
            }
            
            TutorialPresentationRequested?.Invoke(gridElement.TutorialConfigurationData);
        }
        
        private void HandleOnGridElementSelected(GUIHandbookTutorialsGridElement gridElement) {
            SelectedElement = gridElement;                
        }
        #endregion
        
        #region Sorting

        /// <summary>
        /// A sort type outside these four leaves the list order untouched; in every case sibling
        /// order is then rewritten from the list.
        /// </summary>
        private void SortContent() {
            
            switch (CurrentSortType) {
                case GenericGridContentSortType.DateNewest: {
                    activeElements.Sort(GUIHandbookTutorialsGridSort.DateNewestSort);
                    break;
                }
                
                case GenericGridContentSortType.DateOldest: {
                    activeElements.Sort(GUIHandbookTutorialsGridSort.DateOldestSort);
                    break;
                }
                case GenericGridContentSortType.NameAscending: {
                    activeElements.Sort(GUIHandbookTutorialsGridSort.NameAscendingSort);
                    break;
                }
                case GenericGridContentSortType.NameDescending: {
                    activeElements.Sort(GUIHandbookTutorialsGridSort.NameDescendingSort);
                    break;
                }
            }

            UpdateElementsSiblingIndexesByOrderInCollection();
        }

        #endregion

        #region Filter

        private void FilterContent() {
            // Splits on spaces, drops blank pieces and lowercases the rest; for example, "  Fire
            // pit" gives fire and pit.
            List<string> searchParts = new List<string>(currentSearchValue.Split(' '));
            for (int i = 0; i < searchParts.Count; i++) {
                if (string.IsNullOrWhiteSpace(searchParts[i]) == true) {
                    searchParts.RemoveAt(i);
                    // Steps back so that the piece which moved into slot i is checked too.
                    i--;
                }
                else {
                    searchParts[i] = searchParts[i].ToLowerInvariant();
                }
            }
           
            // An element stays visible only if its lowercased translated name contains every part;
            // for example, "fire pit" matches "pit of fire" but not "fire".
            foreach (var gridElement in activeElements) {
                bool isValid = true;
                
                foreach (var searchPartToCheck in searchParts) {
                    if (gridElement.TranslatedName.Contains(searchPartToCheck) == false) {
                        isValid = false;
                        break;
                    }
                }

                gridElement.gameObject.SetActiveWithNullCheck(isValid);
            }
        }
        
        #endregion

        /// <summary>
        /// Moving each element to last sibling in list order makes the transform order equal the
        /// list order; for example, the list C, A, B ends as siblings C, A, B.
        /// </summary>
        private void UpdateElementsSiblingIndexesByOrderInCollection() {
            for (int i = 0; i < activeElements.Count; i++) {
                activeElements[i].transform.SetAsLastSibling();
            }
        }

        private void SetupGridElementsNavigation() {
            List<GUIHandbookTutorialsGridElement> visibleElements = activeElements.Where(x => x.gameObject.activeSelf).ToList();
            for (int i = 0; i < visibleElements.Count; i++) {
                // Up and down wrap around: with 3 elements, up from index 0 goes to 2 and down
                // from 2 goes to 0. Hidden elements are skipped.
                int elementIndexUp = i - 1 < 0 ? visibleElements.Count - 1 : i - 1;
                // With one visible element, both indexes are 0, so Up and Down point to that
                // element itself.
                int elementIndexDown = (i + 1) % visibleElements.Count;
                
                var selectableUp = elementIndexUp >= 0 && elementIndexUp < visibleElements.Count ? visibleElements[elementIndexUp].Selectable : null;
                var selectableDown = elementIndexDown >= 0 && elementIndexDown < visibleElements.Count ? visibleElements[elementIndexDown].Selectable : null;

                // The top element's Up goes to the first upSelectable when there is one, in place
                // of wrapping to the bottom element.
                selectableUp = i == 0 && upSelectables.Count > 0 ? upSelectables[0] : selectableUp;

                // Left and right are set to nothing, so horizontal input does not move between
                // grid elements.
                visibleElements[i].Selectable.navigation = new Navigation {
                    mode = Navigation.Mode.Explicit,
                    selectOnUp = selectableUp,
                    selectOnRight = null,
                    selectOnDown = selectableDown,
                    selectOnLeft = null
                };
            }

            // Each upSelectable's Down goes to the top visible element; with no visible elements,
            // its navigation is written back unchanged.
            for (int i = 0; i < upSelectables.Count; i++) {
                var nav = upSelectables[i].navigation;
                if (visibleElements.Count > 0) {
                    nav.selectOnDown = visibleElements[0].Selectable;
                }

                upSelectables[i].navigation = nav;
            }
        }
    }
}
