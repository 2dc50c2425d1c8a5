/*
 * Connects two push buttons to a RiceCooker: the cook button starts cooking only when CanCookRice
 * passes, and the empty button empties the machine. Both buttons are locked from CookRiceBegan
 * until RiceCooked, and the cook button's CanClick picks the cursor from the cooker's error flags.
 * Every listener added in Awake is removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Sushi
{
    public class RiceCookerInputController : MonoBehaviour
    {
        [SerializeField] private RiceCooker owner;
        [SerializeField] private PushButton cookRiceButton;
        [SerializeField] private PushButton emptyMachineButton;

        protected virtual void Awake()
        {
            if (cookRiceButton != null)
            {
                cookRiceButton.OnClick.AddListener(CookRiceButtonOnClick);
                if (owner != null)
                {
                    // Assigned only with an owner, because the callback reads the owner's state.
                    cookRiceButton.CanClick = CookRiceButtonCanClick;
                }
            }

            if (emptyMachineButton != null)
            {
                emptyMachineButton.OnClick.AddListener(HandleEmptyMachineButtonOnSwitchOn);
            }

            if (owner != null)
            {
                owner.CookRiceBegan += HandleOnCookRiceBegan;
                owner.RiceCooked += HandleOnRiceCooked;
            }
        }

        protected virtual void OnDestroy()
        {
            if (cookRiceButton != null)
            {
                cookRiceButton.OnClick.RemoveListener(CookRiceButtonOnClick);
            }

            if (emptyMachineButton != null)
            {
                emptyMachineButton.OnClick.RemoveListener(HandleEmptyMachineButtonOnSwitchOn);
            }
            if (owner != null)
            {
                owner.CookRiceBegan -= HandleOnCookRiceBegan;
                owner.RiceCooked -= HandleOnRiceCooked;
            }
        }

        /* Button functions*/

        private void CookRiceButtonOnClick()
        {
            // Checking first avoids the exception CookRice throws when preconditions fail.
            if (owner.CanCookRice())
                owner.CookRice();
        }
        
        private void HandleEmptyMachineButtonOnSwitchOn()
        {
            owner.EmptyContent();
        }
        
        /// <summary>
        /// Locking both buttons while cooking prevents emptying or restarting a running batch.
        /// </summary>
        private void HandleOnCookRiceBegan()
        {
            if (emptyMachineButton != null)
            {
                emptyMachineButton.SetIsLocked(true);
            }

            if (cookRiceButton != null)
            {
                cookRiceButton.SetIsLocked(true);
            }
        }

        /// <summary>
        /// RiceCooked is the only event that unlocks the buttons again.
        /// </summary>
        private void HandleOnRiceCooked(int cookedRiceId, float cookedRiceQuantity)
        {
            if (emptyMachineButton != null)
            {
                emptyMachineButton.SetIsLocked(false);
            }

            if (cookRiceButton != null)
            {
                cookRiceButton.SetIsLocked(false);
            }
        }

        private bool CookRiceButtonCanClick(out CustomCursor canMake, out CustomCursor cantMake)
        {
            var cookerCanCookRice = owner.CanCookRice(out RiceCookerError result);

            canMake = CustomCursor.SwitchButton;
            // Cursor chosen from the combined error flags; if that maps to the enum's zero value,
            // BlockPicking is used instead.
            cantMake = SushiPresentationUtils.GetCustomCursorForRiceCookerError(result);
            if (cantMake == 0)
                cantMake = CustomCursor.BlockPicking;

            return cookerCanCookRice;
        }
        
    }
}
