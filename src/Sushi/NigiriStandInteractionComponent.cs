/*
 * Tracks which nigiri on a creation stand is selected, storing it as an index into the stand's
 * spawn points rather than as a reference. Activation picks the first filled spawn point and hooks
 * hover outlining. Callers then use the predicate-based methods to pick an initial nigiri or to
 * cycle through matching ones from input. Every selection change made through SetSelectedNigiri
 * raises SelectedNigiriChanged with the old and new nigiri. The stepping methods wrap around the
 * spawn point list and stop when they come back to the current index.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Sushi
{
    public class NigiriStandInteractionComponent : SushiStandVirtualCursorController {
        /// <summary>
        /// Marks "no nigiri selected"; the stepping loops also use it as the wrap-around sentinel.
        /// </summary>
        private const int INVALID_INDEX = -1;

        public delegate void SelectedNigiriChangedHandler(Nigiri from, Nigiri to);

        public event SelectedNigiriChangedHandler SelectedNigiriChanged;

        [SerializeField] private NigiriCreationStand stand;

        private int currentNigiriSpawnPointIndex = INVALID_INDEX;

        [CanBeNull]
        public Nigiri GetSelectedNigiri()
        {
            if (currentNigiriSpawnPointIndex == INVALID_INDEX)
            {
                return null;
            }

            // Reads the nigiri live from the spawn point, so it reflects whatever currently
            // occupies that slot.
            return (Nigiri)stand.SlotSpawnPointManager.SpawnPoints[currentNigiriSpawnPointIndex].spawn;
        }

        private void SetSelectedNigiri(int index)
        {
            // The old value is read before the index changes so the event can report both nigiri.
            Nigiri from = GetSelectedNigiri();

            currentNigiriSpawnPointIndex = index;

            Nigiri to = GetSelectedNigiri();

            SelectedNigiriChanged?.Invoke(from, to);
        }

        public override void Activate()
        {
            base.Activate();

            // Outlining only runs while the component is active; Deactivate removes the same
            // handler.
            HoveredClickableChanged += OnHoveredClickableChanged;
            stand.SlotSpawnPointManager.GetFirstFilledSpawnPoint(out int nigiriSpawnPointIndex);
            SetSelectedNigiri(nigiriSpawnPointIndex);
        }

        public override void Deactivate()
        {
            base.Deactivate();

            HoveredClickableChanged -= OnHoveredClickableChanged;
        }

        private void OnHoveredClickableChanged(Clickable from, Clickable to)
        {
            // Only clickables that carry a NigiriComponent get outlined, so other hovered objects
            // are left alone.
            if (from != null)
            {
                if (from.GetComponent<NigiriComponent>() != null)
                {
                    from.ShowOutline(false);
                }
            }

            if (to != null)
            {
                if (to.GetComponent<NigiriComponent>() != null)
                {
                    to.ShowOutline(true);
                }
            }
        }

        public void SetInitialSelectedNigiri(Func<Nigiri, bool> predicate)
        {
            Nigiri    nigiri    = GetSelectedNigiri();
            // Keeps the current selection when it already satisfies the predicate, so reopening
            // keeps the player's choice.
            bool isNigiriSetAndMatchesCriteria = nigiri != null && predicate(nigiri);

            if (isNigiriSetAndMatchesCriteria)
            {
                return;
            }

            SelectFirstValidNigiri(predicate);
        }

        private void SelectFirstValidNigiri(Func<Nigiri, bool> predicate)
        {
            // The index is reset directly, so no change event fires for the reset itself. With -1,
            // SelectNextNigiri scans from slot 0 to the end without wrapping, and leaves nothing
            // selected if no nigiri matches.
            currentNigiriSpawnPointIndex = INVALID_INDEX;
            SelectNextNigiri(predicate);
        }

        public bool IsThereNigiriMatchingCriteria(Func<Nigiri, bool> predicate)
        {
            foreach (SpawnPoint spawnPoint in stand.SlotSpawnPointManager.SpawnPoints)
            {
                Nigiri nigiri = (Nigiri)spawnPoint.spawn;

                if (nigiri != null && predicate(nigiri))
                {
                    return true;
                }
            }

            return false;
        }

        public bool HandleSwitchingSelectedNigiri(Func<Nigiri, bool> filterPredicate)
        {
            // Joystick players cycle with the pick-range buttons; others use the horizontal move
            // axis. Each press moves one step, and true means the input was consumed.
            if (Game.Input.JoystickControl)
            {
                if (Game.Input.PickRangeUp.GetButtonDown(true, "change_nigiri"))
                {
                    SelectNextNigiri(filterPredicate);
                    return true;
                }

                if (Game.Input.PickRangeDown.GetButtonDown(true, "change_nigiri"))
                {
                    SelectPreviousNigiri(filterPredicate);
                    return true;
                }
            }
            else
            {
                if (Game.Input.MoveHorizontal.GetButtonDown(Rewired.AxisRange.Positive, true, "change_nigiri"))
                {
                    SelectNextNigiri(filterPredicate);
                    return true;
                }

                if (Game.Input.MoveHorizontal.GetButtonDown(Rewired.AxisRange.Negative, true, "change_nigiri"))
                {
                    SelectPreviousNigiri(filterPredicate);
                    return true;
                }
            }

            return false;
        }

        private void SelectPreviousNigiri(Func<Nigiri, bool> predicate, bool loopValue = true)
        {
            // Wrapping example with 4 spawn points and current index 1: it checks 0, reaches -1
            // and jumps to 4, then the decrement gives 3, then 2, and it stops on reaching 1. If
            // nothing else matches, the selection stays unchanged.
            for (int i = currentNigiriSpawnPointIndex - 1; i >= INVALID_INDEX; i--)
            {
                if (loopValue && i == INVALID_INDEX)
                {
                    i = stand.SlotSpawnPointManager.SpawnPoints.Count;
                    continue;
                }

                // Arriving back at the starting index means a full lap found no other match.
                if (currentNigiriSpawnPointIndex == i)
                {
                    break;
                }

                Nigiri nigiri = (Nigiri)stand.SlotSpawnPointManager.SpawnPoints[i].spawn;

                if (nigiri != null && predicate(nigiri))
                {
                    SetSelectedNigiri(i);
                    break;
                }
            }
        }

        private void SelectNextNigiri(Func<Nigiri, bool> predicate, bool loopValue = true)
        {
            // Wrapping example with 4 spawn points and current index 2: it checks 3, reaches 4 and
            // jumps to -1, then the increment gives 0, then 1, and it stops at 2.
            for (int i = currentNigiriSpawnPointIndex + 1; i <= stand.SlotSpawnPointManager.SpawnPoints.Count; i++)
            {
                if(loopValue && i == stand.SlotSpawnPointManager.SpawnPoints.Count)
                {
                    // Starting from "none selected", the scan already began at 0, so wrapping
                    // would only repeat it.
                    if (currentNigiriSpawnPointIndex == INVALID_INDEX)
                    {
                        break;
                    }

                    i = INVALID_INDEX;
                    continue;
                }

                if (currentNigiriSpawnPointIndex == i)
                {
                    break;
                }

                Nigiri nigiri = (Nigiri)stand.SlotSpawnPointManager.SpawnPoints[i].spawn;

                if (nigiri != null && predicate(nigiri))
                {
                    SetSelectedNigiri(i);
                    break;
                }
            }
        }
    }
}
