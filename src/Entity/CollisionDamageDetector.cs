/*
 * Turns collisions with anything not tagged Player into damage, scaled from the collision impulse,
 * on the IDamageable of the same object.
 */
using UnityEngine;

namespace Entity
{
    public class CollisionDamageDetector : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private IDamageable m_Damageable;

        [Header("Data")]
        [SerializeField, Min(0.0f)] private float m_ImpulseDamageThreshold;
        [SerializeField, Min(0.0f)] private float m_ImpulseDamageMultiplier = 1.0f;



        private void Awake()
        {
            // Replaces any inspector value; when none is found, the damage call is skipped.
            m_Damageable = GetComponent<IDamageable>();
        }

        private void OnCollisionEnter(Collision _collision)
        {
            if (_collision.transform.CompareTag("Player"))
            {
                return;
            }

            if (_collision.impulse.magnitude < m_ImpulseDamageThreshold)
            {
                return;
            }

            // Example: an impulse of 4.2 with multiplier 1 rounds up to 5 damage; any positive
            // product gives at least 1.
            m_Damageable?.ApplyDamage(Mathf.CeilToInt(_collision.impulse.magnitude * m_ImpulseDamageMultiplier));
        }
    }
}
