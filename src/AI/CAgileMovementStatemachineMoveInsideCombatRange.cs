/*
 * Keeps an enemy wandering within a ring around the player and picks a new random point whenever
 * its path nearly runs out. Line of sight is checked once per
 * MoveToCombatRangeUpdatePlayerPositionTick, and if it is blocked, control returns to
 * MoveToCombatRange. A weapon attack start switches to WaitForAttack.
 */
using UnityEngine;

namespace AI
{
	public class CAgileMovementStatemachineMoveInsideCombatRange : AgileMovementStatemachine.CStateMachine.IState
	{
		private Vector3 m_prevPlayerPosition = Vector3.zero;
		private float m_refreshPlayerPositionTimer;

		public CAgileMovementStatemachineMoveInsideCombatRange(AgileMovementStatemachine.CStateMachine stateMachine) : base(stateMachine)
		{
		}

		public override void Enter()
		{
			StateMachine.Owner.Weapon.OnAttackStarted += OnAttackStarted;
			StateMachine.Owner.Animator.SetBool(StateMachine.Properties.AnimationMoveTrigger, true);
		}

		public override void Exit()
		{
			StateMachine.Owner.Animator.SetBool(StateMachine.Properties.AnimationMoveTrigger, false);
			StateMachine.Owner.Weapon.OnAttackStarted -= OnAttackStarted;
			if (StateMachine.Owner.NavMeshAgent.isActiveAndEnabled)
			{
				StateMachine.Owner.NavMeshAgent.SetDestination(StateMachine.Owner.transform.position);
			}
		}
		public override void Update()
		{
			if (StateMachine.Owner.NavMeshAgent.remainingDistance <= StateMachine.Properties.PickNewDestinationDistanceThreshold)
			{
				Vector3 playerPos = AIManager.Instance.Player.transform.position;
				Vector3 startDir = StateMachine.Owner.transform.position - playerPos;
				Vector3 newPoint = Vector3.zero;
				do {
					Vector3 randomDir = Random.insideUnitCircle;
					randomDir = new Vector3(randomDir.x, 0.0f, randomDir.y);
					// The point's distance from the player is MinDesiredCombatRange plus the
					// random length times the band width. With defaults 20 and 30, a length of 0.5
					// gives 20 + 0.5 × 10 = 25.
					newPoint = randomDir.normalized * StateMachine.Properties.MinDesiredCombatRange;
					newPoint += randomDir * (StateMachine.Properties.DesiredCombatRange - StateMachine.Properties.MinDesiredCombatRange);
					newPoint += playerPos;

				} while (Vector3.Dot(startDir, newPoint - playerPos) < 0.0f);

				StateMachine.Owner.NavMeshAgent.SetDestination(newPoint);
			}

			m_refreshPlayerPositionTimer -= Time.deltaTime;
			if (m_refreshPlayerPositionTimer > 0.0f)
			{
				return;
			}
			m_refreshPlayerPositionTimer = StateMachine.Properties.MoveToCombatRangeUpdatePlayerPositionTick;

			if (!StateMachine.Owner.IsLOSToPlayerFree())
			{
				StateMachine.ChangeState(StateMachine.MoveToCombatRange);
			}
		}

		private void OnAttackStarted()
		{
			StateMachine.ChangeState(StateMachine.WaitForAttack);
		}
	}
}
