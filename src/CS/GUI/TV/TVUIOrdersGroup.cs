/*
 * Holds one row of TV icons that share a RecipeType. Each icon is parented under gridParent at
 * sibling index 0, so the newest shows first. When the row is active, insertion is animated
 * through each icon's GUIContentMover. When it is inactive, icons are placed at once and
 * changedInactive makes the next Update finish all moves. It also supplies the outline and
 * animation calls used by TVUIOrdersChoice's perk flow. It uses the same short enable, snapshot
 * and disable cycle on its ContentSizeFitter.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI.TV
{
    public class TVUIOrdersGroup : MonoBehaviour
    {
        /// <summary>
        /// A group stays None until the spawner calls SetRecipeType.
        /// </summary>
        public enum RecipeTypes
        {
            None,
            Order,
            PinnedRecipe // recipe template
        }

        public RecipeTypes RecipeType { get; private set; }

        /// <summary>
        /// Kept in insertion order, the reverse of the on-screen order, because each new icon takes
        /// sibling index 0.
        /// </summary>
        [SerializeField] private List<ITVDisplayable> orderIcons = new();

        [SerializeField] private Transform gridParent;

        /// <summary>
        /// Unlike the getter, the setter fetches the fitter from gridParent when the field is still
        /// unset.
        /// </summary>
        private bool ContentFitterActive
        {
            get => contentFitter.enabled;
            set
            {
                if (Extensions.IsNull(contentFitter))
                {
                    contentFitter = gridParent.GetComponent<ContentSizeFitter>();
                }

                if (contentFitter.enabled != value)
                {
                    contentFitter.enabled = value;
                    if (contentFitter.enabled)
                    {
                        Game.Coroutines.StartWaitForSeconds(SaveAndDisableContentFitter, 0.1f);
                    }
                }
            }
        }

        private UnityEngine.UI.ContentSizeFitter contentFitter;
        private bool                             changedInactive;
        private Recipe                           firstRecipe;

        /// <summary>
        /// True outlines order icons, skipping those in overtime unless ignoreOverTime is set;
        /// false clears every order icon. Pinned template icons are left alone.
        /// </summary>
        public void TriggerHighlights(bool v, bool ignoreOverTime = false)
        {
            if (v)
            {
                foreach (ITVDisplayable iTvDisplayable in orderIcons)
                {
                    if (iTvDisplayable is TVUIOrderIcon)
                    {
                        var orderIcon = iTvDisplayable as TVUIOrderIcon;
                        if (!orderIcon.GetRecipe().IsInOvertime || ignoreOverTime)
                        {
                            orderIcon.TriggerOutline(true);
                        }
                    }
                }
            }
            else
            {
                foreach (ITVDisplayable iTvDisplayable in orderIcons)
                {
                    if (iTvDisplayable is TVUIOrderIcon)
                    {
                        (iTvDisplayable as TVUIOrderIcon).TriggerOutline(false);
                    }
                }
            }
        }

        public int OrdersCount => orderIcons.Count;

        private void Awake()
        {
            contentFitter = gridParent.GetComponent<UnityEngine.UI.ContentSizeFitter>();
        }

        private void Update()
        {
            if (changedInactive)
            {
                changedInactive = false;
                FixMovers();
            }
        }

        private void OnEnable()
        {
            ContentFitterActive = true;
        }

        public void AnimateAll()
        {
            foreach (ITVDisplayable iTvDisplayable in orderIcons)
            {
                if (iTvDisplayable is TVUIOrderIcon)
                {
                    (iTvDisplayable as TVUIOrderIcon).anim.StartAnimation();
                }
            }
        }

        public void StopAnimate()
        {
            foreach (ITVDisplayable iTvDisplayable in orderIcons)
            {
                if (iTvDisplayable is TVUIOrderIcon)
                {
                    (iTvDisplayable as TVUIOrderIcon).anim.StopAnimation();
                }
            }
        }

        /// <summary>
        /// Existing movers are collected before the new icon is added, so the list passed to
        /// SetIconContent excludes it. An inactive group places the icon at once and sets
        /// changedInactive.
        /// </summary>
        public void AddOrder(ITVDisplayable order)
        {
            List<GUIContentMover> exs = gameObject.activeInHierarchy == false ? null : ReInitExistingContents();
            orderIcons.Add(order);
            if (gameObject.activeInHierarchy == false)
            {
                changedInactive = true;
                SetIconContentImmediate(order);
            }
            else
            {
                SetIconContent(order, exs);
            }

            ContentFitterActive = true;
        }

        /// <summary>
        /// Returns right after the first match, so the list is not enumerated again after removal;
        /// recipes are compared with ==.
        /// </summary>
        public bool RemoveOrder(Recipe recipe)
        {
            foreach (ITVDisplayable iTvDisplayable in orderIcons)
            {
                if (iTvDisplayable.GetRecipe() == recipe)
                {
                    RemoveOrderIcon(iTvDisplayable);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Destroys the icon objects but keeps this group, leaving OrdersCount at 0.
        /// </summary>
        public void ClearOrders()
        {
            foreach (ITVDisplayable iTvDisplayable in orderIcons)
            {
                Destroy(iTvDisplayable.GetTransform().gameObject);
            }
            orderIcons.Clear();
        }

        public void SetRecipeType(RecipeTypes desiredType)
        {
            RecipeType = desiredType;
        }

        private void RemoveOrderIcon(ITVDisplayable icon)
        {
            if (!Extensions.IsNull(icon))
            {
                orderIcons.Remove(icon);
                Destroy(icon.GetTransform().gameObject);
                return;
            }

            Debug.LogError("Icon is null, return");
        }

        /// <summary>
        /// Movers not yet pre-enabled are prepared with InitNextTime. Every non-null mover is
        /// returned as context for the new icon's move.
        /// </summary>
        private List<GUIContentMover> ReInitExistingContents()
        {
            var otherGUIMovers = new List<GUIContentMover>();
            foreach (ITVDisplayable orderIcon in orderIcons)
            {
                if (Extensions.IsNull(orderIcon))
                {
                    Debug.LogError("OrderIcon is null, skip item");
                    continue;
                }

                GUIContentMover existingMover = orderIcon.GetContentMover();
                if (!existingMover.preEnabled)
                {
                    existingMover.InitNextTime(gridParent, orderIcon.GetTransform());
                }

                otherGUIMovers.Add(existingMover);
            }

            return otherGUIMovers;
        }

        /// <summary>
        /// The mover is hidden and pre-enabled, then shown one frame later. It starts its move with
        /// the existing movers and the new count, or just ends the move if the group went inactive
        /// during that frame.
        /// </summary>
        private void SetIconContent(ITVDisplayable icon, List<GUIContentMover> existingContents)
        {
            var GUIContentMover = icon.GetContentMover();
            GUIContentMover.gameObject.SetActive(false);
            Transform transform = icon.GetTransform();
            transform.SetParent(gridParent, false);
            transform.SetSiblingIndex(0);

            GUIContentMover.PreEnable();
            Game.Coroutines.StartWaitForNextFrame(() =>
            {
                GUIContentMover.gameObject.SetActive(true);
                if (gameObject.activeInHierarchy)
                {
                    GUIContentMover.InitFirstTime(existingContents, gridParent, OrdersCount);
                }
                else
                {
                    GUIContentMover.EndMove();
                }
            });
        }

        private void SetIconContentImmediate(ITVDisplayable icon)
        {
            Transform iconTransform = icon.GetTransform();
            iconTransform.SetParent(gridParent, false);
            iconTransform.SetSiblingIndex(0);
        }

        /// <summary>
        /// Ends every move, then forces a canvas update so the layout shows final positions at
        /// once.
        /// </summary>
        public void FixMovers()
        {
            foreach (ITVDisplayable orderIcon in orderIcons)
            {
                orderIcon.GetContentMover().EndMove();
            }

            Canvas.ForceUpdateCanvases();
        }

        /// <summary>
        /// Any enabled mover counts as a move possibly unfinished, so the group is flagged for
        /// FixMovers.
        /// </summary>
        public void CheckIfGroupIsStill()
        {
            foreach (ITVDisplayable orderIcon in orderIcons)
            {
                if (orderIcon.GetContentMover().enabled)
                {
                    changedInactive = true;
                }
            }
        }

        /// <summary>
        /// Returns early if the fitter was never found; otherwise it keeps the fitted size after
        /// disabling, as in TVUIOrdersChoice.
        /// </summary>
        private void SaveAndDisableContentFitter()
        {
            if (Extensions.IsNull(contentFitter))
            {
                return;
            }

            RectTransform rectTransform = contentFitter.transform as RectTransform;
            Vector2 newSizeDelta = rectTransform.sizeDelta;
            ContentFitterActive = false;
            rectTransform.sizeDelta = newSizeDelta;
        }
    }
}
