/*
 * Waits AttackCooldownDuration seconds after a shot, then returns to NotAttacking.
 */
using UnityEngine;

namespace AI
{
    public class CBasicAttackStatemachineCooldown : BasicAttackStatemachine.CStateMachine.IState
    {
        private float m_time;

        public CBasicAttackStatemachineCooldown(BasicAttackStatemachine.CStateMachine stateMachine) : base(stateMachine)
        {
        }



        public override void Enter()
        {
            m_time = StateMachine.Properties.AttackCooldownDuration;
        }

        public override void Exit()
        {
        }

        public override void Update()
        {
            // Example: 3.0 s at 60 fps takes about 180 updates; a duration of 0 or less switches
            // on the first update.
            m_time -= Time.deltaTime;

            if (m_time <= 0)
            {
                StateMachine.ChangeState(StateMachine.NotAttacking);
            }
        }
    }
}
