/*
 * Chases the player until the enemy has line of sight and is within DesiredCombatRange, then hands
 * over to MoveInsideCombatRange. Checks run once per MoveToCombatRangeUpdatePlayerPositionTick.
 * The path is requested again only after the player has moved at least
 * PlayerMoveDistanceForPathRecalculation since the last request.
 */
using UnityEngine;

namespace AI
{
	public class CAgileMovementStatemachineMoveToCombatRange : AgileMovementStatemachine.CStateMachine.IState
	{
		/// <summary>
		/// Starting at infinity makes the first path request always go out.
		/// </summary>
		private Vector3 m_prevPlayerPosition = Vector3.positiveInfinity;
		private float m_refreshPlayerPositionTimer;

		public CAgileMovementStatemachineMoveToCombatRange(AgileMovementStatemachine.CStateMachine stateMachine) : base(stateMachine)
		{
		}
		public override void Enter()
		{
			// Zeroing the timer and resetting the last position makes the first Update after every
			// Enter check range and send a path at once.
			m_refreshPlayerPositionTimer = 0.0f;
			m_prevPlayerPosition = Vector3.positiveInfinity;
			StateMachine.Owner.Weapon.OnAttackStarted += OnAttackStarted;
			StateMachine.Owner.Animator.SetBool(StateMachine.Properties.AnimationMoveTrigger, true);
		}

		public override void Exit()
		{
			StateMachine.Owner.Animator.SetBool(StateMachine.Properties.AnimationMoveTrigger, false);
			StateMachine.Owner.Weapon.OnAttackStarted -= OnAttackStarted;
			if (StateMachine.Owner.NavMeshAgent.isActiveAndEnabled)
			{
				// Setting the destination to the current position halts the agent, and the guard
				// skips this while the agent is inactive or disabled.
				StateMachine.Owner.NavMeshAgent.SetDestination(StateMachine.Owner.transform.position);
			}
		}
		public override void Update()
		{
			m_refreshPlayerPositionTimer -= Time.deltaTime;
			if (m_refreshPlayerPositionTimer > 0.0f)
			{
				return;
			}
			m_refreshPlayerPositionTimer = StateMachine.Properties.MoveToCombatRangeUpdatePlayerPositionTick;

			Vector3 playerPos = AIManager.Instance.Player.transform.position;
			Vector3 dirToPlayer = playerPos - StateMachine.Owner.transform.position;
			// Squared distances avoid a square root. With the 30 default, a player 25 away gives
			// 625 ≤ 900 and switches state.
			if (StateMachine.Owner.IsLOSToPlayerFree() && (dirToPlayer.sqrMagnitude <= (StateMachine.Properties.DesiredCombatRange * StateMachine.Properties.DesiredCombatRange)))
			{
				StateMachine.ChangeState(StateMachine.MoveInsideCombatRange);
			}
			else
			{
				if ((m_prevPlayerPosition - playerPos).sqrMagnitude >= (StateMachine.Properties.PlayerMoveDistanceForPathRecalculation * StateMachine.Properties.PlayerMoveDistanceForPathRecalculation))
				{
					StateMachine.Owner.NavMeshAgent.SetDestination(playerPos);
					m_prevPlayerPosition = playerPos;
				}
			}
		}

		private void OnAttackStarted()
		{
			StateMachine.ChangeState(StateMachine.WaitForAttack);
		}
	}
}
