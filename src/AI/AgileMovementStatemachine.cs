/*
 * Holds serialized movement tuning and builds one state machine per AIController from it, each
 * sharing the same CProperties object. The machine starts in MoveToCombatRange and switches to
 * MoveInsideCombatRange once the player is in range and visible. Whenever the owner's weapon
 * starts an attack it drops into WaitForAttack, then Cooldown, then returns to
 * MoveInsideCombatRange. Losing line of sight sends it back to MoveToCombatRange.
 */
using UnityEngine;

namespace AI
{
	public class AgileMovementStatemachine : IAIModuleStatemachine
	{
		public class CStateMachine : IStateMachine
		{
			[System.Serializable]
			public class CProperties
			{
				public float MoveToCombatRangeUpdatePlayerPositionTick = 0.5f;
				public float PlayerMoveDistanceForPathRecalculation = 1.0f;
				public float DesiredCombatRange = 30.0f;
				public float MinDesiredCombatRange = 20.0f;
				public float PickNewDestinationDistanceThreshold = 2.0f;
				public float PostAttackCooldown = 0.5f;
				public string AnimationMoveTrigger = "Move";
			}

			public abstract class IState : AI.IState
			{
				public CStateMachine StateMachine { get; private set; }

				public IState(CStateMachine stateMachine) : base(stateMachine)
				{
					StateMachine = stateMachine;
				}
			}

			public AIController Owner { get; private set; }
			public CProperties Properties { get; private set; }

			public CAgileMovementStatemachineMoveToCombatRange MoveToCombatRange { get; private set; }
			public CAgileMovementStatemachineMoveInsideCombatRange MoveInsideCombatRange { get; private set; }
			public CAgileMovementStatemachineWaitForAttack WaitForAttack { get; private set; }
			public CAgileMovementStatemachineCooldown Cooldown { get; private set; }

			public CStateMachine(AIController owner, CProperties properties)
			{
				Owner = owner;
				Properties = properties;
			}

			/// <summary>
			/// States are built here rather than in the constructor, so every Start gets fresh
			/// instances with reset fields. base.Start must run afterwards, since it enters
			/// MoveToCombatRange through GetInitialState.
			/// </summary>
			public override void Start()
			{
				MoveToCombatRange = new CAgileMovementStatemachineMoveToCombatRange(this);
				MoveInsideCombatRange = new CAgileMovementStatemachineMoveInsideCombatRange(this);
				WaitForAttack = new CAgileMovementStatemachineWaitForAttack(this);
				Cooldown = new CAgileMovementStatemachineCooldown(this);
				base.Start();
			}
			protected override AI.IState GetInitialState()
			{
				return MoveToCombatRange;
			}
		}

		[SerializeField]
		private CStateMachine.CProperties properties;

		public override IStateMachine GetStateMachine(AIController owner)
		{
			return new CStateMachine(owner, properties);
		}

	}
}
