/*
 * Base component for modules that build a state machine for an AIController.
 */
using UnityEngine;

namespace AI
{
    public abstract class IAIModuleStatemachine : MonoBehaviour
    {
        public abstract IStateMachine GetStateMachine(AIController owner);
    }
}
