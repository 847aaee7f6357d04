/*
 * Minimal state machine with one current state, swapped by ChangeState, which exits the old state
 * before entering the new one. Null means idle: Update does nothing, and Stop clears the state
 * through ChangeState, so the last state still exits.
 */
using UnityEngine;

namespace AI
{
	public abstract class IStateMachine
	{
		private IState m_currentState;

		protected abstract IState GetInitialState();

		public virtual void Start()
		{
			m_currentState = GetInitialState();
			if (m_currentState != null)
			{
				m_currentState.Enter();
			}
		}

		public virtual void Stop()
		{
			ChangeState(null);
		}

		public void Update()
		{
			if (m_currentState == null)
			{
				return;
			}
			m_currentState.Update();
		}

		/// <summary>
		/// Passing the current state exits it and then enters it again.
		/// </summary>
		public void ChangeState(IState newState)
		{
			if (m_currentState != null)
			{
				m_currentState.Exit();
			}
			m_currentState = newState;
			if (m_currentState != null)
			{
				m_currentState.Enter();
			}
		}
	}

	public abstract class IState
	{
		protected IStateMachine m_stateMachine;

		public IState(IStateMachine stateMachine)
		{
			m_stateMachine = stateMachine;
		}

		public abstract void Enter();
		public abstract void Exit();
		public abstract void Update();
	}
}
