/*
 * Combat substate that runs the owner's movement and attack state machines side by side, both
 * built once from the owner's modules. Entering registers for AIController proximity callbacks,
 * starts both machines and sets the combat accent color. Each Update ticks movement before attack,
 * and the player leaving combat distance returns to Idle.
 */
using UnityEngine;

namespace AI
{
	public class CAliveSubstateCombat : CAICoreStatemachineAlive.CSubState, IAIControllerListener
	{
		private IStateMachine m_movementStatemachine;
		private IStateMachine m_attackStatemachine;

		public CAliveSubstateCombat(CAICoreStatemachineAlive.CSubStatemachine stateMachine)
			: base(stateMachine)
		{
			m_movementStatemachine = StateMachine.Owner.MovementStatemachine.GetStateMachine(StateMachine.Owner);
			if (m_movementStatemachine == null)
			{
				Debug.LogError("Missing Movement Statemachine!");
			}
			m_attackStatemachine = StateMachine.Owner.AttackStatemachine.GetStateMachine(StateMachine.Owner);
			if (m_attackStatemachine == null)
			{
				Debug.LogError("Missing Attack Statemachine!");
			}
		}

		public override void Enter()
		{
			StateMachine.Owner.RegisterListener(this);
			m_movementStatemachine.Start();
			m_attackStatemachine.Start();
			StateMachine.Owner.SetAccentColor(StateMachine.Owner.CombatColor);
		}
		public override void Exit()
		{
			// Stopping both machines makes their current states run Exit.
			m_movementStatemachine.Stop();
			m_attackStatemachine.Stop();
			StateMachine.Owner.UnregisterListener(this);
		}
		public override void Update()
		{
			m_movementStatemachine.Update();
			m_attackStatemachine.Update();
		}

		public void OnPlayerEnteredCombatDistance()
		{
		}

		public void OnPlayerLeftCombatDistance()
		{
			StateMachine.ChangeState(StateMachine.Idle);
		}
	}
}
