/*
 * Tracks integer health up to MaximumHealth and fills it to maximum on every enable. Every change
 * goes through the CurrentHealth setter, which raises OnHealthChanged with the old and new values
 * before storing the new one. ApplyDamage also raises OnHealthDepleted once when health reaches 0.
 */
using System;
using System.Diagnostics;

using UnityEngine;

namespace Entity
{
    [AddComponentMenu("Entity/Health")]
    public class Health : MonoBehaviour, IDamageable, IHealable
    {
        public event Action<int, int> OnHealthChanged;

        public event Action OnHealthDepleted;


        [SerializeField, Min(0)] private int m_CurrentHealth;
        [SerializeField, Min(0)] private int m_MaximumHealth;



        public int CurrentHealth
        {
            get
            {
                return m_CurrentHealth;
            }

            // Raised before the field changes, so a handler that reads CurrentHealth still sees
            // the old value.
            private set
            {
                OnHealthChanged?.Invoke(m_CurrentHealth, value);
                m_CurrentHealth = value;
            }
        }

        public int MaximumHealth
        {
            get
            {
                return m_MaximumHealth;
            }
        }



        #region Unity Methods

        private void OnEnable()
        {
            CurrentHealth = m_MaximumHealth;
        }

        #endregion Unity Methods



        #region Methods

        /// <summary>
        /// Returns false and does nothing once health is 0. Example: 3 health and 5 damage set -2
        /// and then 0, so OnHealthChanged fires with (3, -2) and then (-2, 0) before
        /// OnHealthDepleted; later calls return false, so depletion is raised once.
        /// </summary>
        public bool ApplyDamage(int _amount)
        {
            if (CurrentHealth <= 0)
            {
                return false;
            }

            CurrentHealth -= _amount;

            if (CurrentHealth <= 0)
            {
                CurrentHealth = 0;
                OnHealthDepleted?.Invoke();
            }

            return true;
        }

        /// <summary>
        /// Caps at MaximumHealth: 8 of 10 healed by 5 gives 10.
        /// </summary>
        public bool ApplyHeal(int _amount)
        {
            if (CurrentHealth + _amount < MaximumHealth)
            {
                CurrentHealth += _amount;
            }
            else
            {
                CurrentHealth = MaximumHealth;
            }

            return true;
        }



        #region Dev Methods

        [Conditional("UNITY_EDITOR")]
        [ContextMenu("#DEV: HealFull")]
        private void DevHealFull()
        {
            CurrentHealth = m_MaximumHealth;
        }

        [Conditional("UNITY_EDITOR")]
        [ContextMenu("#DEV: Kill")]
        private void DevKill()
        {
            ApplyDamage(m_MaximumHealth);
        }

        [Conditional("UNITY_EDITOR")]
        [ContextMenu("#DEV: Damage")]
        private void DevDamage()
        {
            // Integer division: with a maximum of 25 this deals 2.
            ApplyDamage(m_MaximumHealth / 10);
        }

        #endregion Dev Methods

        #endregion Methods
    }
}
