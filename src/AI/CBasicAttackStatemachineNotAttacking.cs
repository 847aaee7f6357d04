/*
 * Waits until the player is within AttackRange of the owner, then switches to Attacking.
 */
using UnityEngine;

namespace AI
{
    public class CBasicAttackStatemachineNotAttacking : BasicAttackStatemachine.CStateMachine.IState
    {
        public CBasicAttackStatemachineNotAttacking(BasicAttackStatemachine.CStateMachine stateMachine) : base(stateMachine)
        {
        }

        /// <summary>
        /// Checking on Enter as well lets an agent coming out of Cooldown with the player still in
        /// range attack at once instead of a frame later.
        /// </summary>
        public override void Enter()
        {
            if (IsPlayerInRange() == true)
            {
                StateMachine.ChangeState(StateMachine.Attacking);
            }
        }

        public override void Exit()
        {
        }

        public override void Update()
        {
            if (IsPlayerInRange() == true)
            {
                StateMachine.ChangeState(StateMachine.Attacking);
            }
        }



        /// <summary>
        /// Squared and inclusive: the default range 30 gives 900, so a player exactly 30 units away
        /// counts. Needs AIManager.Instance with a found player.
        /// </summary>
        private bool IsPlayerInRange()
        {
            var sqrDistance = (AIManager.Instance.Player.transform.position - StateMachine.Owner.transform.position).sqrMagnitude;

            return sqrDistance <= StateMachine.Properties.AttackRange * StateMachine.Properties.AttackRange;
        }
    }
}
