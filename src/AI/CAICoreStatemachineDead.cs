/*
 * Terminal state. Entering spawns the owner's death effect at its position and rotation, then
 * destroys the owner's GameObject, and Exit and Update do nothing.
 */
using UnityEngine;

namespace AI
{
	public class CAICoreStatemachineDead : AIController.CStateMachine.IState
	{
		public CAICoreStatemachineDead(AIController.CStateMachine stateMachine) : base(stateMachine)
		{
		}

		public override void Enter()
		{
			Object.Instantiate(StateMachine.Owner.DeathEffect, StateMachine.Owner.transform.position, StateMachine.Owner.transform.rotation);
			Object.Destroy(StateMachine.Owner.gameObject);
		}

		public override void Exit()
		{
		}

		public override void Update()
		{
		}
	}
}
