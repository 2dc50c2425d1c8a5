/*
 * Connects the machine's push buttons to a PizzaSauceMachine: the start button runs MakeSauce with
 * the default timer and uses CanMakeSauceStartButton as its click check, and the empty button
 * clears the machine's contents. Both buttons are locked when a sauce run begins and unlocked when
 * it ends. Each subscription made in Awake is removed in OnDestroy, and every reference is
 * null-checked before use.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Pizza {
	
	public class PizzaSauceMachineInputController : MonoBehaviour {
		[SerializeField]
		private PizzaSauceMachine sauceMachine;
		
		[SerializeField]
		private PushButton makeSauceButton;
		
		[SerializeField]
		private PushButton emptyMachineButton;
		
		protected virtual void Awake() {
			if (this.makeSauceButton != null) {
				this.makeSauceButton.OnClick.AddListener(HandleMakeSauceButtonOnSwitchOn);
				if (this.sauceMachine != null) {
					// The click check is attached only when both the button and the machine are
					// assigned.
					this.makeSauceButton.CanClick = new CanClickHandler(this.sauceMachine.CanMakeSauceStartButton);
				}
			}
			if (this.emptyMachineButton != null) {
				this.emptyMachineButton.OnClick.AddListener(HandleEmptyMachineButtonOnSwitchOn);
			}
			if (this.sauceMachine != null) {
				this.sauceMachine.MakeSauceBegan += HandleOnMakeSauceBegan;
				this.sauceMachine.MakeSauceEnd += HandleOnMakeSauceEnd;
			}
		}
		
		protected virtual void OnDestroy() {
			if (this.makeSauceButton != null) {
				this.makeSauceButton.OnClick.RemoveListener(HandleMakeSauceButtonOnSwitchOn);
			}
			if (this.emptyMachineButton != null) {
				this.emptyMachineButton.OnClick.RemoveListener(HandleEmptyMachineButtonOnSwitchOn);
			}
			if (this.sauceMachine != null) {
				this.sauceMachine.MakeSauceBegan -= HandleOnMakeSauceBegan;
				this.sauceMachine.MakeSauceEnd -= HandleOnMakeSauceEnd;
			}
		}
		
		private void HandleMakeSauceButtonOnSwitchOn() {
			// -1 selects the default run time, with the perk halving.
			this.sauceMachine.MakeSauce(-1f);
		}
		
		private void HandleEmptyMachineButtonOnSwitchOn() {
			this.sauceMachine.EmptyContent();
		}

		private void HandleOnMakeSauceBegan() {
			// Locks both buttons for the whole run, released in HandleOnMakeSauceEnd.
			this.emptyMachineButton?.SetIsLocked(true);
			this.makeSauceButton?.SetIsLocked(true);
		}

		private void HandleOnMakeSauceEnd(PizzaSauceStats pizzaSauce, float quantity) {
			this.emptyMachineButton?.SetIsLocked(false);
			this.makeSauceButton?.SetIsLocked(false);
		}
	}
}
