/*
 * Alive state of an AIController's core machine, which runs a nested machine of Idle, Disabled and
 * Combat substates. Enter starts that machine in Idle and hooks physics, health and AIManager
 * registration, and Exit undoes each hook. Physics switching on forces Disabled, switching off
 * picks Combat or Idle, and depleted health moves the core machine to Dead.
 */
using UnityEngine;

namespace AI
{
	public class CAICoreStatemachineAlive : AIController.CStateMachine.IState, IPhysicsNavmeshAgentListener
	{
		public abstract class CSubState : IState
		{
			public CSubStatemachine StateMachine { get; private set; }

			public CSubState(CSubStatemachine owningStatemachine) : base(owningStatemachine)
			{
				StateMachine = owningStatemachine;
			}
		}

		public class CSubStatemachine : IStateMachine
		{
			public AIController Owner { get; private set; }
			public CAICoreStatemachineAlive ParentState { get; private set; }
			public CAliveSubstateIdle Idle { get; private set; }
			public CAliveSubstateDisabled Disabled { get; private set; }
			public CAliveSubstateCombat Combat { get; private set; }

			public CSubStatemachine(CAICoreStatemachineAlive parentState)
			{
				ParentState = parentState;
				// Owner is set before the substates are built, because their constructors,
				// Combat's in particular, reach the owner through this machine.
				Owner = ParentState.StateMachine.Owner;
				Idle = new CAliveSubstateIdle(this);
				Disabled = new CAliveSubstateDisabled(this);
				Combat = new CAliveSubstateCombat(this);
			}

			protected override IState GetInitialState()
			{
				return Idle;
			}
		}

		private CSubStatemachine m_subStatemachine;

		public CAICoreStatemachineAlive(AIController.CStateMachine stateMachine) : base(stateMachine)
		{
			m_subStatemachine = new CSubStatemachine(this);
		}

		public override void Enter()
		{
			m_subStatemachine.Start();
			StateMachine.Owner.PhysicsNavmeshAgent.RegisterListener(this);
			StateMachine.Owner.Health.OnHealthDepleted += OnHealthDepleted;
			StateMachine.Owner.Health.OnHealthChanged += OnHealthChanged;
			AIManager.Instance.RegisterAI(StateMachine.Owner);
		}
		public override void Exit()
		{
			m_subStatemachine.Stop();
			StateMachine.Owner.PhysicsNavmeshAgent.UnregisterListener(this);
			StateMachine.Owner.Health.OnHealthDepleted -= OnHealthDepleted;
			StateMachine.Owner.Health.OnHealthChanged -= OnHealthChanged;
			AIManager.Instance.UnregisterAI(StateMachine.Owner);
		}
		public override void Update()
		{
			m_subStatemachine.Update();
		}
		public virtual void OnPhysicsEnabled(bool enabled)
		{
			if (enabled)
			{
				m_subStatemachine.ChangeState(m_subStatemachine.Disabled);
			}
			else
			{
				// Back under navmesh control, the substate is chosen by asking AIManager whether
				// the player is currently within combat distance.
				m_subStatemachine.ChangeState(AIManager.Instance.IsPlayerInCombatDistance(StateMachine.Owner) ? m_subStatemachine.Combat : m_subStatemachine.Idle);
			}
		}

		private void OnHealthDepleted()
		{
			StateMachine.ChangeState(StateMachine.Dead);
		}

		private void OnHealthChanged(int oldValue, int newValue)
		{
			// Only a drop plays the damage effect. For example, 10 to 7 plays it, while 7 to 10 or
			// an unchanged value does not.
			if (newValue < oldValue)
			{
				StateMachine.Owner.DamageEffect.Play();
			}
		}
	}
}
