/*
 * Switches an agent between navmesh control, with the NavMeshAgent on and the Rigidbody kinematic,
 * and free physics, with the agent off and the body simulated. A strong enough hit from a moving
 * rigidbody turns physics on and pushes the body. FixedUpdate turns physics off again once the
 * body has nearly stopped, unless EnablePhysics(true) or SetAllowDisablePhysics(false) forbade it.
 * Listeners are told of every switch, including the one made on enable.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.AI;

namespace AI
{
    [RequireComponent(typeof(NavMeshAgent))]
    [RequireComponent(typeof(Rigidbody))]
    public class PhysicsNavmeshAgent : MonoBehaviour
    {
        /// <summary>
        /// Compared with the magnitude of Collision.impulse, squared on both sides.
        /// </summary>
        [SerializeField] private float m_minCollisionImpulseForPhysicalReaction = 1.0f;
        [SerializeField] private float m_minCollisionPartnerVelocityForPhysicalReaction = 0.1f;

        /// <summary>
        /// Physics is switched off only when linear speed is below this value and angular speed
        /// below the next one, both compared squared; for example, a velocity of (0.6, 0, 0.6) has
        /// sqrMagnitude 0.72 &lt; 1 and passes the first test.
        /// </summary>
        [SerializeField] private float m_disablePhysicsVelocityThreshold = 1.0f;
        [SerializeField] private float m_disablePhysicsAngularVelocityThreshold = 2.0f;


        private NavMeshAgent m_navMeshAgent;
        private Rigidbody m_rigidBody;

        private bool m_physicsEnabled = false;

        private List<IPhysicsNavmeshAgentListener> m_listeners = new List<IPhysicsNavmeshAgentListener>();
        private Vector3 m_collisionImpulsePosition = Vector3.zero;
        private Vector3 m_collisionImpulse = Vector3.zero;
        /// <summary>
        /// While false, FixedUpdate never returns the agent to navmesh control.
        /// </summary>
        private bool m_allowDisablePhysics = true;



        #region Init

        private void Init()
        {
            m_navMeshAgent = GetComponent<NavMeshAgent>();
            m_rigidBody = GetComponent<Rigidbody>();

            SetPhysicsEnabled(false);
        }

        #endregion Init



        #region Unity Methods

        /// <summary>
        /// Each enable returns the agent to navmesh control.
        /// </summary>
        private void OnEnable()
        {
            Init();
        }

        private void FixedUpdate()
        {
            if (m_allowDisablePhysics == false)
            {
                return;
            }

            if (m_physicsEnabled == false)
            {
                return;
            }

            if (m_rigidBody.velocity.sqrMagnitude >= m_disablePhysicsVelocityThreshold * m_disablePhysicsVelocityThreshold)
            {
                return;
            }

            if (m_rigidBody.angularVelocity.sqrMagnitude >= m_disablePhysicsAngularVelocityThreshold * m_disablePhysicsAngularVelocityThreshold)
            {
                return;
            }

            SetPhysicsEnabled(false);
        }

        /// <summary>
        /// Hits are ignored while physics is already on; otherwise the other object needs a
        /// rigidbody, at least one contact, an impulse of at least the minimum and a speed above
        /// the minimum.
        /// </summary>
        private void OnCollisionEnter(Collision other)
        {
            if (m_physicsEnabled)
            {
                return;
            }

            var otherBody = other.rigidbody;

            if (!otherBody || other.contactCount < 1)
            {
                return;
            }

            if (other.impulse.sqrMagnitude < m_minCollisionImpulseForPhysicalReaction * m_minCollisionImpulseForPhysicalReaction)
            {
                return;
            }

            if (other.rigidbody.velocity.magnitude <= m_minCollisionPartnerVelocityForPhysicalReaction)
            {
                return;
            }

            m_collisionImpulsePosition = other.contacts[0].point;
            // The push is the other body's momentum (velocity times mass), not Collision.impulse,
            // applied as an impulse at the first contact point. Physics is turned on first so the
            // body is non-kinematic when the force is added.
            m_collisionImpulse = otherBody.velocity * otherBody.mass;

            SetPhysicsEnabled(true);
            m_rigidBody.AddForceAtPosition(m_collisionImpulse, m_collisionImpulsePosition, ForceMode.Impulse);
        }

        #endregion Unity Methods



        #region Listeners

        public void RegisterListener(IPhysicsNavmeshAgentListener listener)
        {
            if (m_listeners.Contains(listener))
            {
                return;
            }

            m_listeners.Add(listener);
        }

        public void UnregisterListener(IPhysicsNavmeshAgentListener listener)
        {
            m_listeners.Remove(listener);
        }

        #endregion Listeners



        #region Control

        /// <summary>
        /// EnablePhysics(false) also turns physics on, but lets FixedUpdate switch it off again.
        /// </summary>
        public void EnablePhysics(bool keepEnabled)
        {
            m_allowDisablePhysics = !keepEnabled;
            SetPhysicsEnabled(true);
        }

        public void SetAllowDisablePhysics(bool allow)
        {
            m_allowDisablePhysics = allow;
        }

        private void SetPhysicsEnabled(bool enable)
        {
            m_navMeshAgent.enabled = enable == false;
            m_rigidBody.isKinematic = enable == false;

            m_physicsEnabled = enable;

            // Backward loop so a listener that unregisters itself during its callback does not
            // make another get skipped.
            for (int i = m_listeners.Count - 1; i >= 0; i--)
            {
                m_listeners[i].OnPhysicsEnabled(enable);
            }
        }

        #endregion Control
    }
}
