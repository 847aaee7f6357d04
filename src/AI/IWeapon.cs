using System;

using UnityEngine;

namespace AI
{
    /// <summary>
    /// Component base that lets a weapon be assigned in the Inspector. The attack and movement
    /// states start it and wait for its start and finish events.
    /// </summary>
    public abstract class IWeapon : MonoBehaviour
    {
        public abstract event Action OnAttackStarted;
        public abstract event Action OnAttackFinished;

        public abstract void BeginAttack(Transform target);
        public abstract void AbortAttack();
    }
}
