/*
 * Substate entered when physics is switched on. Entering sets the disabled accent color and raises
 * the owner's DisabledTrigger animator bool, which Exit clears again.
 */
using UnityEngine;

namespace AI
{
	public class CAliveSubstateDisabled : CAICoreStatemachineAlive.CSubState
	{
		public CAliveSubstateDisabled(CAICoreStatemachineAlive.CSubStatemachine stateMachine)
			: base(stateMachine)
		{
		}

		public override void Enter()
		{
			StateMachine.Owner.SetAccentColor(StateMachine.Owner.DisabledColor);
			StateMachine.Owner.Animator.SetBool(StateMachine.Owner.DisabledTrigger, true);
		}

		public override void Exit()
		{
			StateMachine.Owner.Animator.SetBool(StateMachine.Owner.DisabledTrigger, false);
		}

		public override void Update()
		{
		}
	}
}
