/*
 * Runs one charged attack at a time: BeginAttack stores the target, resets the timer and raises
 * OnAttackStarted; Update counts the timer down by frame time and, once it reaches zero, clears
 * the target, pushes a target that has a Player.Movement away from the weapon and raises
 * OnAttackFinished. AbortAttack clears the target, which stops Update before either the push or
 * the finish event.
 */
using System;

using UnityEngine;

namespace AI
{
    /// <summary>
    /// Charges for a while, then knocks the target player back.
    /// </summary>
    public class KnockbackWeapon : IWeapon
    {
        [SerializeField] private float m_chargeTime = 1.0f;
        [SerializeField] private float m_knockbackForce = 20.0f;
        [SerializeField] private float m_noControlDuration = 0.5f;
        [SerializeField] private float m_controlRegainTime = 1.0f;

        public override event Action OnAttackStarted;
        public override event Action OnAttackFinished;

        /// <summary>
        /// Null while no attack runs.
        /// </summary>
        private Transform m_target;
        private float m_chargeTimer;



        #region Attack

        public override void BeginAttack(Transform target)
        {
            m_target = target;
            // A second call during a charge restarts the timer for the new target.
            m_chargeTimer = m_chargeTime;
            OnAttackStarted?.Invoke();
        }

        public override void AbortAttack()
        {
            // Also called after a normal finish, when there is nothing left to cancel.
            m_target = null;
        }

        #endregion Attack



        #region Unity Methods

        private void Update()
        {
            if (m_target == null)
            {
                return;
            }

            m_chargeTimer -= Time.deltaTime;
            if (m_chargeTimer > 0.0f)
            {
                return;
            }

            var target = m_target;
            // Cleared before the push and the event, so a handler that begins a new attack is not
            // undone.
            m_target = null;

            var movement = target.GetComponent<Player.Movement>();
            if (movement)
            {
                var direction = (target.position - transform.position).normalized;
                movement.ApplyForce(direction * m_knockbackForce, m_noControlDuration, m_controlRegainTime);
            }

            OnAttackFinished?.Invoke();
        }

        #endregion Unity Methods
    }
}
