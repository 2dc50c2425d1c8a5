/*
 * Applies per-state layout presets to a list of UI elements whenever the recipe button on the same
 * GameObject reports a state change. Each DataCell names one RectTransform and holds one
 * TransformDetails entry per state ID. OnStateChanged takes the entry at the new state's index and
 * skips, hides or shows the element. A shown element can then also be moved and resized. The
 * subscription is made in Awake and removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Pizza
{
    public class GUIPizzaUIElementsPropertiesHandler : MonoBehaviour
    {
        [Serializable]
        public class DataCell
        {
            /// <summary>
            /// Cached GameObject of targetRect, filled on first access of Target and not
            /// serialized.
            /// </summary>
            GameObject target;

            [SerializeField]
            RectTransform targetRect;
            public RectTransform TargetRect
            {
                get
                {
                    return targetRect;
                }
            }

            [SerializeField]
            List<TransformDetails> transformDetails;
            public List<TransformDetails> TransformDetailsList
            {
                get
                {
                    return transformDetails;
                }
            }

            public GameObject Target
            {
                get
                {
                    if (target == null)
                    {
                        target = targetRect.gameObject;
                    }

                    return target;
                }
            }
        }

        [Serializable]
        public class TransformDetails
        {
            [SerializeField]
            bool skipThisStep;
            public bool SkipThisStep
            {
                get
                {
                    return skipThisStep;
                }
            }



            [SerializeField]
            bool changePosition;
            public bool ChangePosition
            {
                get
                {
                    return changePosition;
                }
            }

            [SerializeField]
            Vector2 position;
            public Vector2 Position
            {
                get
                {
                    return position;
                }
                set
                {
                    position = value;
                }
            }



            /// <summary>
            /// Width and height default to -1, which means unset: a size is applied only when
            /// ChangeSize is on and both values are zero or greater.
            /// </summary>
            [SerializeField]
            float width = -1;
            public float Width
            {
                get
                {
                    return width;
                }
                set
                {
                    width = value;
                }
            }

            [SerializeField]
            float height = -1;
            public float Height
            {
                get
                {
                    return height;
                }
                set
                {
                    height = value;
                }
            }



            /// <summary>
            /// On by default, so a new entry shows its element unless it is unticked.
            /// </summary>
            [SerializeField]
            bool enableTarget = true;
            public bool EnableTarget
            {
                get
                {
                    return enableTarget;
                }
            }



            [SerializeField]
            bool changeSize;
            public bool ChangeSize
            {
                get
                {
                    return changeSize;
                }
                set
                {
                    changeSize = value;
                }
            }
        }


        [SerializeField]
        List<DataCell> objectsToMove;

        GUIPizzaCustomMenuRecipeButton targetStateController;
        public GUIPizzaCustomMenuRecipeButton TargetStateController
        {
            get
            {
                // Fetched from the same GameObject on first use and cached; Awake needs one to be
                // present.
                return targetStateController ?? (targetStateController = GetComponent<GUIPizzaCustomMenuRecipeButton>());
            }
        }


        void Awake()
        {
            // Removing before adding keeps the handler attached only once.
            TargetStateController.StateChanged -= OnStateChanged;
            TargetStateController.StateChanged += OnStateChanged;
        }

        void OnDestroy()
        {
            TargetStateController.StateChanged -= OnStateChanged;
        }



        /// <summary>
        /// stateID is used directly as an index into each cell's TransformDetailsList, so entry 0
        /// describes state 0, entry 1 describes state 1, and so on.
        /// </summary>
        public void OnStateChanged(int stateID)
        {
            int i;
            int count = objectsToMove.Count;
            DataCell currentCells;
            TransformDetails currentDetails;
            for (i = 0; i < count; i += 1)
            {
                currentCells = objectsToMove[i];
                // A cell with too few entries is logged and left unchanged, while the other cells
                // are still processed. For example, stateID 2 with a two-entry list logs an error.
                if (currentCells.TransformDetailsList.Count <= stateID)
                {
                    Debug.LogError("Trying to change to state that was is not referenced in script, skipping element");
                }
                else
                {
                    currentDetails = currentCells.TransformDetailsList[stateID];
                    // A skipped step leaves the element as the previous state left it, including
                    // its active flag, position and size.
                    if (currentDetails.SkipThisStep)
                    {
                        continue;
                    }

                    // A disabled entry only deactivates the element; its position and size
                    // settings are ignored.
                    if (!currentDetails.EnableTarget)
                    {
                        currentCells.Target.SetActive(false);
                        continue;
                    }


                    currentCells.Target.SetActive(true);

                    if (currentDetails.ChangePosition)
                    {
                        currentCells.TargetRect.anchoredPosition = currentDetails.Position;
                    }

                    // For example, width 200 and height -1 with ChangeSize on leave the size
                    // unchanged, because the height is negative.
                    if (currentDetails.ChangeSize && currentDetails.Width >= 0 && currentDetails.Height >= 0)
                    {
                        currentCells.TargetRect.sizeDelta = new Vector2(currentDetails.Width, currentDetails.Height);
                    }
                }
            }
        }
    }
}
