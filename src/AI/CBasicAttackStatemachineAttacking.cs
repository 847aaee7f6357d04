/*
 * Attack state that starts the owner's weapon on the player's transform, shows the charge
 * animation and waits for the weapon's OnAttackFinished event, then fires the shoot trigger and
 * moves to Cooldown.
 */
namespace AI
{
    public class CBasicAttackStatemachineAttacking : BasicAttackStatemachine.CStateMachine.IState
    {
        public CBasicAttackStatemachineAttacking(BasicAttackStatemachine.CStateMachine stateMachine) : base(stateMachine)
        {
        }



        public override void Enter()
        {
            StateMachine.Owner.Weapon.BeginAttack(AIManager.Instance.Player.transform);
            StateMachine.Owner.Weapon.OnAttackFinished += OnAttackFinished;
            StateMachine.Owner.Animator.SetBool(StateMachine.Properties.AnimationChargeTrigger, true);
        }

        /// <summary>
        /// Unsubscribing here means a finish event that arrives after the state was left cannot
        /// switch the machine again; AbortAttack runs on every exit, whether the attack finished or
        /// was cut short.
        /// </summary>
        public override void Exit()
        {
            StateMachine.Owner.Animator.SetBool(StateMachine.Properties.AnimationChargeTrigger, false);
            StateMachine.Owner.Weapon.OnAttackFinished -= OnAttackFinished;
            StateMachine.Owner.Weapon.AbortAttack();
        }

        public override void Update()
        {
        }

        private void OnAttackFinished()
        {
            StateMachine.Owner.Animator.SetBool(StateMachine.Properties.AnimationChargeTrigger, false);
            StateMachine.Owner.Animator.SetTrigger(StateMachine.Properties.AnimationShootTrigger);
            StateMachine.ChangeState(StateMachine.Cooldown);
        }
    }
}
