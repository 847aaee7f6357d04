// Stand-in for Unity's Input System package, not the package itself: the host hands input to the
// scripts' callbacks by building the callback context.
namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
    }

    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public class InputAction
    {
        public struct CallbackContext
        {
            private readonly object m_value;

            public CallbackContext(object value, InputActionPhase phase)
            {
                m_value = value;
                this.phase = phase;
            }

            public InputActionPhase phase { get; }
            public bool performed => phase == InputActionPhase.Performed;

            public T ReadValue<T>() where T : struct => m_value is T value ? value : default;
        }
    }
}
