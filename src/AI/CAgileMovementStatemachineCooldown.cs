/*
 * Waits PostAttackCooldown seconds after an attack, counted down by frame time from Enter, then
 * returns to MoveInsideCombatRange. With 0.5 at 60 frames per second, that takes about 30 frames.
 */
using UnityEngine;

namespace AI
{
	public class CAgileMovementStatemachineCooldown : AgileMovementStatemachine.CStateMachine.IState
	{
		private float m_cooldown;
		public CAgileMovementStatemachineCooldown(AgileMovementStatemachine.CStateMachine stateMachine) : base(stateMachine)
		{
		}
		public override void Enter()
		{
			m_cooldown = StateMachine.Properties.PostAttackCooldown;
		}

		public override void Exit()
		{
		}
		public override void Update()
		{
			m_cooldown -= Time.deltaTime;
			if (m_cooldown <= 0.0f)
			{
				StateMachine.ChangeState(StateMachine.MoveInsideCombatRange);
			}
		}
	}
}
