/*
 * Component that builds and starts a fresh state machine on each enable, stops it on disable, and
 * ticks it every frame.
 */
using UnityEngine;

namespace AI
{
	public abstract class MonbehaviorStateMachine : MonoBehaviour
	{
		protected IStateMachine m_stateMachine;

		protected abstract IStateMachine GetStateMachine();

		protected virtual void Init()
		{
			m_stateMachine = GetStateMachine();
			m_stateMachine.Start();
		}

		void OnEnable() { Init(); }
		void OnDisable() { m_stateMachine.Stop(); }

		private void Update()
		{
			m_stateMachine.Update();
		}
	}
}
