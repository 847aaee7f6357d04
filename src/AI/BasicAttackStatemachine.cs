/*
 * Attack module component: each call to GetStateMachine passes its inspector-edited CProperties to
 * a new CStateMachine for an AIController. The machine cycles through three states. NotAttacking
 * waits for the player to be within AttackRange, Attacking runs the weapon until it reports the
 * attack finished, and Cooldown waits AttackCooldownDuration seconds before going back to
 * NotAttacking.
 */
using System;

using UnityEngine;

namespace AI
{
    public class BasicAttackStatemachine : IAIModuleStatemachine
    {
        /// <summary>
        /// CProperties is a class, so every machine built from this component shares this one
        /// object, and edits to it reach all of them.
        /// </summary>
        [SerializeField] private CStateMachine.CProperties properties = default;



        public override IStateMachine GetStateMachine(AIController owner)
        {
            return new CStateMachine(owner, properties);
        }



        #region Statemachine

        public class CStateMachine : IStateMachine
        {
            public AIController Owner { get; private set; }
            public CProperties Properties { get; private set; }

            public CBasicAttackStatemachineNotAttacking NotAttacking { get; private set; }
            public CBasicAttackStatemachineAttacking Attacking { get; private set; }
            public CBasicAttackStatemachineCooldown Cooldown { get; private set; }

            [Serializable]
            public class CProperties
            {
                /// <summary>
                /// Seconds spent in Cooldown after each shot; AttackRange is in world units and is
                /// compared squared and inclusively.
                /// </summary>
                public float AttackCooldownDuration = 3.0f;
                public float AttackRange = 30.0f;
                public string AnimationChargeTrigger = "Charge";
                public string AnimationShootTrigger = "Shoot";
            }



            public CStateMachine(AIController owner, CProperties properties)
            {
                Owner = owner;
                Properties = properties;

            }

            /// <summary>
            /// States are built here, not in the constructor, so the NotAttacking that
            /// GetInitialState returns is null until Start has run.
            /// </summary>
            public override void Start()
            {
                NotAttacking = new CBasicAttackStatemachineNotAttacking(this);
                Attacking = new CBasicAttackStatemachineAttacking(this);
                Cooldown = new CBasicAttackStatemachineCooldown(this);

                base.Start();
            }

            protected override AI.IState GetInitialState()
            {
                return NotAttacking;
            }

            #region State Classes

            public abstract class IState : AI.IState
            {
                public CStateMachine StateMachine { get; private set; }

                public IState(CStateMachine stateMachine) : base(stateMachine)
                {
                    StateMachine = stateMachine;
                }
            }

            #endregion State Classes

        }
        #endregion Statemachine



    }
}
