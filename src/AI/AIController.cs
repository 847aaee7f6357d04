/*
 * Drives one AI agent as a state machine whose top level has an Alive and a Dead state, and gives
 * those states what they need: its components, inspector colors, face textures and animator
 * parameter names, the movement and attack module components, a line-of-sight test to the player,
 * and per-instance material overrides. AIManager calls OnPlayerEnteredCombatDistance and
 * OnPlayerLeftCombatDistance on it, and these are forwarded to whatever state objects registered
 * as listeners. Init creates the two property blocks that SetAccentColor and SetFaceTexture read
 * and write.
 */
using System.Collections.Generic;

using UnityEngine;

namespace AI
{
    [RequireComponent(typeof(PhysicsNavmeshAgent))]
    [RequireComponent(typeof(Entity.Health))]
    public class AIController : MonbehaviorStateMachine
    {
        /// <summary>
        /// Radius in world units; EnterCombatPlayerDistanceSq squares it so distance checks can
        /// compare against sqrMagnitude.
        /// </summary>
        [SerializeField] private float m_enterCombatPlayerDistance = 50;
        /// <summary>
        /// Added to the player's position to get the point the line-of-sight ray aims at, one unit
        /// above the pivot by default.
        /// </summary>
        [SerializeField] private Vector3 m_playerTargetOffset = Vector3.up;
        /// <summary>
        /// A layer index, not a mask; IsLOSToPlayerFree turns it into a mask that leaves this layer
        /// out.
        /// </summary>
        [SerializeField] private int m_livingEntityLayer = 3;

        /// <summary>
        /// Material slot on m_renderer whose _EmissionColor SetAccentColor overrides.
        /// </summary>
        [SerializeField] private int m_accentMaterialIndex = 1;
        [SerializeField] private Color m_idleColor = Color.cyan;
        [SerializeField] private Color m_disabledColor = Color.red;
        [SerializeField] private Color m_combatColor = Color.magenta;

        /// <summary>
        /// Material slot whose base and emission maps SetFaceTexture overrides.
        /// </summary>
        [SerializeField] private int m_faceMaterialIndex = 2;

        /// <summary>
        /// Animator parameter names exposed through IdleTrigger and DisabledTrigger; the idle
        /// substate sets IdleTrigger as a bool, not as a trigger.
        /// </summary>
        [SerializeField] private string m_animationIdleTrigger = "Idle";
        [SerializeField] private string m_animationDisabledTrigger = "Disabled";

        /// <summary>
        /// Components that build this agent's movement and attack state machines through
        /// GetStateMachine(owner).
        /// </summary>
        [SerializeField] private IAIModuleStatemachine m_movementStatemachine;
        [SerializeField] private IAIModuleStatemachine m_attackStatemachine;

        [SerializeField] private Transform m_viewRayOrigin;
        [SerializeField] private IWeapon m_weapon;

        [SerializeField] private ParticleSystem m_deathEffect;
        [SerializeField] private ParticleSystem m_damageEffect;

        [SerializeField] private Renderer m_renderer;
        [SerializeField] private Texture m_chillFaceTexture;
        [SerializeField] private Texture m_angryFaceTexture;

        [SerializeField] private Animator m_animator;


        private UnityEngine.AI.NavMeshAgent m_navmeshAgent;
        private Entity.Health m_health;

        /// <summary>
        /// Duplicates are refused on registration, so each listener gets one call per notification.
        /// </summary>
        private List<IAIControllerListener> m_listeners = new List<IAIControllerListener>();
        /// <summary>
        /// Per-instance overrides, so changing colors or faces on this agent leaves the shared
        /// materials and other agents untouched.
        /// </summary>
        private MaterialPropertyBlock m_accentMaterialPropertyBlock;
        private MaterialPropertyBlock m_faceMaterialPropertyBlock;



        #region Statemachine

        /// <summary>
        /// Top-level state machine of the controller; the nested IState gives state classes a
        /// StateMachine property typed as this class, so they reach Owner, Alive and Dead without
        /// casting.
        /// </summary>
        public class CStateMachine : IStateMachine
        {
            public AIController Owner { get; private set; }

            public CAICoreStatemachineAlive Alive { get; private set; }
            public CAICoreStatemachineDead Dead { get; private set; }


            public CStateMachine(AIController owner)
            {
                Owner = owner;
            }

            /// <summary>
            /// Both states are built here rather than in the constructor; GetInitialState returns
            /// Alive, which stays null until this has run.
            /// </summary>
            public override void Start()
            {
                Alive = new CAICoreStatemachineAlive(this);
                Dead = new CAICoreStatemachineDead(this);

                base.Start();
            }

            protected override global::AI.IState GetInitialState()
            {
                return Alive;
            }

            #region State Classes

            public abstract class IState : global::AI.IState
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



        #region Getters / Setters

        public PhysicsNavmeshAgent PhysicsNavmeshAgent { get; private set; }

        /// <summary>
        /// Fetched and cached on first use; Unity's bool test also treats a destroyed component as
        /// missing, so it is fetched again then. RequireComponent on PhysicsNavmeshAgent makes sure
        /// a NavMeshAgent is present.
        /// </summary>
        public UnityEngine.AI.NavMeshAgent NavMeshAgent
        {
            get
            {
                if (!m_navmeshAgent)
                {
                    m_navmeshAgent = GetComponent<UnityEngine.AI.NavMeshAgent>();
                }

                return m_navmeshAgent;
            }
        }

        /// <summary>
        /// Same cached fetch as NavMeshAgent; RequireComponent on this class makes sure a Health
        /// component is present.
        /// </summary>
        public Entity.Health Health
        {
            get
            {
                if (!m_health)
                {
                    m_health = GetComponent<Entity.Health>();
                }

                return m_health;
            }
        }

        public Animator Animator
        {
            get
            {
                return m_animator;
            }
        }

        public IWeapon Weapon
        {
            get
            {
                return m_weapon;
            }
        }

        public IAIModuleStatemachine MovementStatemachine
        {
            get
            {
                return m_movementStatemachine;
            }
        }

        public IAIModuleStatemachine AttackStatemachine
        {
            get
            {
                return m_attackStatemachine;
            }
        }

        /// <summary>
        /// Example: the default 50 gives 2500, which AIManager compares with the squared distance
        /// from AI to player.
        /// </summary>
        public float EnterCombatPlayerDistanceSq
        {
            get
            {
                return m_enterCombatPlayerDistance * m_enterCombatPlayerDistance;
            }
        }

        public ParticleSystem DeathEffect
        {
            get
            {
                return m_deathEffect;
            }
        }

        public ParticleSystem DamageEffect
        {
            get
            {
                return m_damageEffect;
            }
        }

        public Color IdleColor
        {
            get
            {
                return m_idleColor;
            }
        }

        public Color DisabledColor
        {
            get
            {
                return m_disabledColor;
            }
        }

        public Color CombatColor
        {
            get
            {
                return m_combatColor;
            }
        }

        public Texture ChillFaceTexture
        {
            get
            {
                return m_chillFaceTexture;
            }
        }

        public Texture AngryFaceTexture
        {
            get
            {
                return m_angryFaceTexture;
            }
        }

        public string IdleTrigger
        {
            get
            {
                return m_animationIdleTrigger;
            }
        }

        public string DisabledTrigger
        {
            get
            {
                return m_animationDisabledTrigger;
            }
        }

        #endregion Getters / Setters



        /// <summary>
        /// The property blocks must exist before any state calls SetAccentColor or SetFaceTexture,
        /// so they are created and assigned to their slots before base.Init().
        /// </summary>
        protected override void Init()
        {
            PhysicsNavmeshAgent = GetComponent<PhysicsNavmeshAgent>();

            m_accentMaterialPropertyBlock = new MaterialPropertyBlock();
            m_faceMaterialPropertyBlock = new MaterialPropertyBlock();

            m_renderer.SetPropertyBlock(m_accentMaterialPropertyBlock, m_accentMaterialIndex);
            m_renderer.SetPropertyBlock(m_faceMaterialPropertyBlock, m_faceMaterialIndex);

            base.Init();
        }

        /// <summary>
        /// True when nothing blocks the segment from m_viewRayOrigin to the player's position plus
        /// m_playerTargetOffset. The mask ~(1 &lt;&lt; layer) covers every layer except
        /// m_livingEntityLayer (with 3, all but bit 3), so colliders on that layer never block the
        /// view, and trigger colliders are ignored. Needs AIManager.Instance with a found player.
        /// </summary>
        public bool IsLOSToPlayerFree()
        {
            return Physics.Linecast(m_viewRayOrigin.transform.position, AIManager.Instance.Player.transform.position + m_playerTargetOffset, ~(1 << m_livingEntityLayer), QueryTriggerInteraction.Ignore) == false;
        }

        /// <summary>
        /// Each call returns a new CStateMachine bound to this controller.
        /// </summary>
        protected override IStateMachine GetStateMachine()
        {
            return new CStateMachine(this);
        }



        #region Listeners

        public void RegisterListener(IAIControllerListener listener)
        {
            if (m_listeners.Contains(listener))
            {
                return;
            }

            m_listeners.Add(listener);
        }

        public void UnregisterListener(IAIControllerListener listener)
        {
            m_listeners.Remove(listener);
        }

        /// <summary>
        /// AIManager calls this on every distance sweep while the player is in range, not only when
        /// the player enters, so listeners can get it repeatedly. The loop runs backwards so a
        /// listener that unregisters itself during the call does not make the loop skip another.
        /// </summary>
        public void OnPlayerEnteredCombatDistance()
        {
            for (int i = m_listeners.Count - 1; i >= 0; i--)
            {
                m_listeners[i].OnPlayerEnteredCombatDistance();
            }
        }

        /// <summary>
        /// Same repeated, backward-iterating dispatch for a player out of range.
        /// </summary>
        public void OnPlayerLeftCombatDistance()
        {
            for (int i = m_listeners.Count - 1; i >= 0; i--)
            {
                m_listeners[i].OnPlayerLeftCombatDistance();
            }
        }

        #endregion Listeners



        #region Material / Effect Changes

        /// <summary>
        /// Reads the slot's current block first so other overrides on it survive, then changes only
        /// _EmissionColor and writes the block back.
        /// </summary>
        public void SetAccentColor(Color col)
        {
            m_renderer.GetPropertyBlock(m_accentMaterialPropertyBlock, m_accentMaterialIndex);
            m_accentMaterialPropertyBlock.SetColor("_EmissionColor", col);
            m_renderer.SetPropertyBlock(m_accentMaterialPropertyBlock, m_accentMaterialIndex);
        }

        /// <summary>
        /// The same texture goes into both _BaseMap and _EmissionMap, so the face's lit color and
        /// its glow change together.
        /// </summary>
        public void SetFaceTexture(Texture texture)
        {
            m_renderer.GetPropertyBlock(m_faceMaterialPropertyBlock, m_faceMaterialIndex);
            m_faceMaterialPropertyBlock.SetTexture("_BaseMap", texture);
            m_faceMaterialPropertyBlock.SetTexture("_EmissionMap", texture);
            m_renderer.SetPropertyBlock(m_faceMaterialPropertyBlock, m_faceMaterialIndex);
        }

        #endregion Material / Effect Changes
    }
}
