using UnityEngine;

namespace AI
{
	public class CAgileMovementStatemachineWaitForAttack : AgileMovementStatemachine.CStateMachine.IState
	{
		public CAgileMovementStatemachineWaitForAttack(AgileMovementStatemachine.CStateMachine stateMachine) : base(stateMachine)
		{
		}
		public override void Enter()
		{
			StateMachine.Owner.Weapon.OnAttackFinished += OnAttackFinished;

			// Height is flattened so the enemy only yaws toward the player; a zero vector would
			// give LookRotation nothing to face, so the enemy then keeps its facing.
			Vector3 dir = AIManager.Instance.Player.transform.position - StateMachine.Owner.transform.position;
			dir.y = 0.0f;
			if (dir.sqrMagnitude > 0.0f)
			{
				StateMachine.Owner.transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
			}
		}

		public override void Exit()
		{
			StateMachine.Owner.Weapon.OnAttackFinished -= OnAttackFinished;
		}
		public override void Update()
		{

		}

		private void OnAttackFinished()
		{
			StateMachine.ChangeState(StateMachine.Cooldown);
		}
	}
}
