using System;

namespace LanleTix
{
	/// <summary>
	/// A small state machine: one current state gets OnUpdate each Tick; ChangeState leaves it and
	/// enters the next. Exit leaves the current state and calls the owner's exit callback once.
	/// </summary>
	public class FSM
	{
		private readonly Action onExit;
		private State currentState;
		private bool exited;

		public State CurrentState => currentState;

		public FSM(Action onExit)
		{
			this.onExit = onExit;
		}

		public void Initialize(State initialState)
		{
			exited = false;
			currentState = initialState;
			currentState?.OnEnter();
		}

		public void Tick()
		{
			if (exited)
			{
				return;
			}
			currentState?.OnUpdate();
		}

		public void ChangeState(State nextState)
		{
			if (exited)
			{
				return;
			}
			currentState?.OnExit();
			currentState = nextState;
			currentState?.OnEnter();
		}

		public void Exit()
		{
			if (exited)
			{
				return;
			}
			exited = true;
			State leaving = currentState;
			currentState = null;
			leaving?.OnExit();
			onExit?.Invoke();
		}

		/// <summary>
		/// A state of the machine; it keeps the machine it belongs to so it can change state or exit.
		/// </summary>
		public abstract class State
		{
			protected readonly FSM fsm;

			protected State(FSM fsm)
			{
				this.fsm = fsm;
			}

			public virtual void OnEnter()
			{
			}

			public virtual void OnUpdate()
			{
			}

			public virtual void OnExit()
			{
			}

			protected void Exit()
			{
				fsm.Exit();
			}
		}
	}
}
