/*
 * Idle substate of the Alive state. On Enter it listens to its AIController, shows the idle accent
 * color and chill face, and sets the idle animator bool. As soon as the controller reports the
 * player within combat distance, it switches to the Combat substate. Exit clears the bool, shows
 * the angry face and stops listening, but leaves the accent color as it is.
 */
namespace AI
{
    public class CAliveSubstateIdle : CAICoreStatemachineAlive.CSubState, IAIControllerListener
    {
        public CAliveSubstateIdle(CAICoreStatemachineAlive.CSubStatemachine stateMachine) : base(stateMachine)
        {
        }



        public override void Enter()
        {
            StateMachine.Owner.RegisterListener(this);
            StateMachine.Owner.SetAccentColor(StateMachine.Owner.IdleColor);
            StateMachine.Owner.SetFaceTexture(StateMachine.Owner.ChillFaceTexture);
            StateMachine.Owner.Animator.SetBool(StateMachine.Owner.IdleTrigger, true);
        }

        public override void Exit()
        {
            StateMachine.Owner.Animator.SetBool(StateMachine.Owner.IdleTrigger, false);
            StateMachine.Owner.SetFaceTexture(StateMachine.Owner.AngryFaceTexture);
            StateMachine.Owner.UnregisterListener(this);
        }

        public override void Update()
        {
        }

        public void OnPlayerEnteredCombatDistance()
        {
            StateMachine.ChangeState(StateMachine.Combat);
        }

        public void OnPlayerLeftCombatDistance()
        {
        }
    }
}
