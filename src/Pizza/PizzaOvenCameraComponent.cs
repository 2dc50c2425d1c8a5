/*
 * Tracks which oven spot a stand's camera faces and moves it left or right between spots the pizza
 * peel can use. Horizontal input asks GetNextPizzaSpotID for the nearest usable spot in that
 * direction, and MoveBetweenSpots pans the camera there, committing the new index only when the
 * pan completes. OvenSpotCondition decides whether a spot is usable: a peel carrying a pizza needs
 * an empty, trash-free spot, and an empty peel needs a spot holding a pizza.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pizza
{
    public class PizzaOvenCameraComponent
    {

        public event Action OnViewChange;
        public event Action<bool> OnBeforeViewChange;
        public event Action OnMoveBetweenPizzas;

        private List<PizzaOvenSpot> OvenSpots = new List<PizzaOvenSpot>();  
        private int currentSpotIndex;

        public Stand CorelatedStand { get; private set; }

        public int CurrentSpotIndex => currentSpotIndex;

        /// <summary>
        /// The spots are kept even when the stand is null, because the check comes after the
        /// assignment and only logs.
        /// </summary>
        public void Init(Stand stand, List<PizzaOvenSpot> spots)
        {
            OvenSpots = spots;
            CorelatedStand = stand;
            if (CorelatedStand == null)
            {
                Debug.LogError("No corelated stand for pizza decoration flow manager");
                return;
            }
        }

        /// <summary>
        /// Null unless the stand is a PizzaOvenStand with a flow manager.
        /// </summary>
        public PizzaPeel TryGetPizzaPeel()
        {
            var pizzaOvenstand = CorelatedStand as PizzaOvenStand;

            if(pizzaOvenstand != null)
            {
                return pizzaOvenstand.PizzaOvenFlowManager?.PizzaPeel;
            }

            return null;
        }

        /// <summary>
        /// Scans outward from the neighbouring spot in one direction and returns the first usable
        /// one, or the current index if none qualifies. For example, with four spots, current 1 and
        /// next true, it tests 2 and then 3.
        /// </summary>
        int GetNextPizzaSpotID(bool next)
        {
            int newSpotIndex = next ? CurrentSpotIndex + 1 : CurrentSpotIndex - 1;
            int indexStep = next ? 1 : -1;

            for (int i = newSpotIndex; next ? i < OvenSpots.Count : i >= 0; i += indexStep)
            {
                if (OvenSpotCondition(OvenSpots[i], TryGetPizzaPeel()))
                {
                    return i;
                }
            }

            return CurrentSpotIndex;
        }

        /// <summary>
        /// Any other combination, such as an empty peel facing an empty spot, gives false; a null
        /// peel also logs an error.
        /// </summary>
        public bool OvenSpotCondition(PizzaOvenSpot pizzaOvenSpot, PizzaPeel pizzaPeel)
        {
            if (pizzaPeel != null)
            {
                if (pizzaPeel.AttachedPizza != null
                    && pizzaOvenSpot.CurrentPizza == null)
                {
                    if (pizzaOvenSpot.IsTrashOnSpawnPoint)
                    {
                        return false;
                    }

                    return true;
                }
                else if (pizzaPeel.AttachedPizza == null
                    && pizzaOvenSpot.CurrentPizza != null)
                {
                    return true;
                }
            }
            else
            {
                Debug.LogError("PizzaPeel is null!");
            }

            return false;
        }

        public void ResetCameraView(PizzaOvenSpot ovenSpot, Action<int> callback)
        {
            // IndexOf gives -1 when the spot is not in the list, and the callback receives
            // whatever index is set here.
            currentSpotIndex = OvenSpots.IndexOf(ovenSpot);
            CorelatedStand?.Lock(ovenSpot.WhereToMoveCamera, () => callback.Invoke(currentSpotIndex), 0.7f);
        }

        public bool HandleCameraMovement()
        {
            return HandleHorizontalMovement();
        }

        bool HandleHorizontalMovement()
        {
            float horizontalInput = Game.Input.MoveHorizontal.GetAxisRaw(true, "DLC_Pizza_change_oven_spot");

            if (horizontalInput != 0)
            {
                int nextSpotIndex = GetNextPizzaSpotID(horizontalInput > 0f);
                if (nextSpotIndex != CurrentSpotIndex)
                {
                    // The outline of the pizza being left is hidden before the camera pans away.
                    if(OvenSpots[currentSpotIndex].CurrentPizza != null)
                    {
                        OvenSpots[currentSpotIndex].CurrentPizza.ShowOutline(false);
                    }

                    MoveBetweenSpots(nextSpotIndex);
                    return true;
                }
            }
            return false;
        }
        
        void MoveBetweenSpots(int nextSpotIndex, Action onEnd = null)
        {
            // Out-of-range indexes are ignored, so the camera does not move and no event fires.
            if(nextSpotIndex < 0 || nextSpotIndex > (OvenSpots.Count - 1))
            {
                return;
            }

            // currentSpotIndex changes only in the completion callback, so during the pan
            // CurrentSpotIndex still names the old spot.
            CorelatedStand?.TryRotateAndMoveCamera(OvenSpots[nextSpotIndex].WhereToMoveCamera, 0, null, () =>
            {
                currentSpotIndex = nextSpotIndex;
                OnMoveBetweenPizzas?.Invoke();
                onEnd?.Invoke();
            });
        }

        /// <summary>
        /// True when at least two spots match the peel: two empty spots if it carries a pizza, or
        /// two spots with pizzas if it is empty. A null peel gives false.
        /// </summary>
        internal bool CanChangeSpot(PizzaPeel pizzaPeel)
        {
            if(pizzaPeel != null)
            {
                if(pizzaPeel.AttachedPizza != null)
                {
                    return OvenSpots.Where(spot => spot.CurrentPizza == null).Count() >= 2;
                }
                else
                {
                    return OvenSpots.Where(spot => spot.CurrentPizza != null).Count() >= 2;
                }
            }

            return false;
        }
    }
}
