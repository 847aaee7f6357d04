/*
 * First-person controller for a Rigidbody: PlayerInput callbacks store the move and look values
 * and trigger jumps. Update turns the body left and right and tilts the camera up and down from
 * the look value. FixedUpdate refreshes the grounded flag, accelerates horizontal velocity toward
 * the move input at up to m_MaxSpeed, and applies its own gravity in place of the built-in one.
 * ApplyForce knocks the body away and takes movement control off, and a coroutine then hands
 * control back over time.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace Player
{
    [AddComponentMenu("Player/Movement")]
    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(PlayerInput))]
    public class Movement : MonoBehaviour
    {
        [Space]
        [SerializeField, Min(0)] private float m_MaxAcceleration = 10.0f;
        [SerializeField, Min(0)] private float m_MaxDeceleration = 20.0f;
        [SerializeField, Min(0)] private float m_MaxSpeed = 10.0f;

        [Space]
        [SerializeField, Min(0)] private float m_JumpForce = 50.0f;
        [SerializeField, Min(0)] private float m_JumpGravityMultiplier = 1.0f;
        /// <summary>
        /// Gravity scale while rising or at zero vertical velocity, and while falling; 2.5 makes
        /// falls pull at 2.5 times Physics.gravity.
        /// </summary>
        [SerializeField, Min(0)] private float m_FallGravityMultiplier = 2.5f;

        [SerializeField, Min(0)] private LayerMask m_GroundedLayerMask = default;

        [Space]
        [SerializeField, Min(0)] private float m_RotationSpeed = 0.1f;
        /// <summary>
        /// Camera pitch limit in degrees on either side of level.
        /// </summary>
        [SerializeField, Min(0)] private float m_MaxRotation = 90.0f;

        [Space]
        [SerializeField] private Rigidbody m_Rigidbody = default;
        [SerializeField] private Camera m_PlayerCamera = default;
        [SerializeField] private SphereCollider m_GroundedCheck = default;

        private Vector2 m_MovementDirection = Vector2.zero;
        private Vector2 m_LookDelta = Vector2.zero;

        private float m_GravityMultiplier = 1.0f;
        /// <summary>
        /// Scales only the movement acceleration, not gravity or turning; ApplyForce sets it to 0
        /// and RegainControl brings it back to 1.
        /// </summary>
        private float m_InputInfluence = 1.0f;

        private bool m_IsGrounded = false;

        private System.Collections.IEnumerator m_RegainControlCoroutine = null;



        #region Unity Methods

        private void Awake()
        {
            // Built-in gravity is off because ApplyGravity adds its own scaled gravity every
            // FixedUpdate.
            m_Rigidbody.useGravity = false;

            Cursor.lockState = CursorLockMode.Locked;

            if (m_PlayerCamera == null)
            {
                m_PlayerCamera = Camera.main;
            }
        }

        private void Update()
        {
            // Look input is a per-frame delta, so it is not scaled by frame time again; for example
            // a speed of 0.1 and a delta of 10 give 1 degree.
            var rotationDelta = m_RotationSpeed * m_LookDelta;

            RotateToward(rotationDelta.x);
            RotateCamera(rotationDelta.y);
        }

        private void FixedUpdate()
        {
            CheckGroundedState();

            var worldSpaceMovement = transform.TransformDirection(m_MovementDirection.ToVector3XZ()) * m_MaxSpeed;
            AccelerateToward(worldSpaceMovement.ToXZ());

            ApplyGravity();
        }

        #endregion Unity Methods



        #region Movement

        /// <summary>
        /// The sphere is placed at the check collider's transform position plus its center, with
        /// its radius as set, and only layers in m_GroundedLayerMask count.
        /// </summary>
        private void CheckGroundedState()
        {
            if (Physics.CheckSphere(m_GroundedCheck.transform.position + m_GroundedCheck.center, m_GroundedCheck.radius, m_GroundedLayerMask))
            {
                m_IsGrounded = true;
            }
            else
            {
                m_IsGrounded = false;
            }
        }

        private void ApplyGravity()
        {
            ApplyGravityModifiers();

            m_Rigidbody.AddForce(Physics.gravity * m_GravityMultiplier, ForceMode.Acceleration);
        }

        private void ApplyGravityModifiers()
        {
            if (m_Rigidbody.velocity.y >= 0)
            {
                m_GravityMultiplier = m_JumpGravityMultiplier;
            }
            else
            {
                m_GravityMultiplier = m_FallGravityMultiplier;
            }
        }

        /// <summary>
        /// Works out the acceleration that would reach the target in one physics step, then clamps
        /// it. Example with fixedDeltaTime 0.02: from rest toward 10 units/s, the difference of 10
        /// gives 500, clamped to 10. Moving at 10 toward a stop, the difference of -10 has a
        /// negative dot product with the velocity, so the limit becomes 20.
        /// </summary>
        private void AccelerateToward(Vector2 _targetVelocity)
        {
            float maxAcceleration = m_MaxAcceleration;

            Vector2 currentVelocity = m_Rigidbody.velocity.ToXZ();
            Vector2 velocityDifference = _targetVelocity - currentVelocity;

            if (Vector2.Dot(currentVelocity, velocityDifference) < 0)
            {
                maxAcceleration = m_MaxDeceleration;
            }

            Vector2 desiredAcceleration = velocityDifference / Time.fixedDeltaTime;
            desiredAcceleration = Vector2.ClampMagnitude(desiredAcceleration, maxAcceleration);

            m_Rigidbody.AddForce(desiredAcceleration.ToVector3XZ() * m_InputInfluence, ForceMode.Acceleration);
        }

        private void RotateToward(float _rotationAmount)
        {
            transform.Rotate(new Vector3(0, _rotationAmount, 0), Space.Self);
        }

        /// <summary>
        /// Pitch is kept within ±m_MaxRotation. eulerAngles.x is read in the range 0 to 360, so
        /// with a limit of 90 a result from 90 to 180 is set to 90 and one from 180 to 270 to -90,
        /// while values such as -5 or 365 pass through unchanged.
        /// </summary>
        private void RotateCamera(float _rotationAmount)
        {
            // Negated so that a positive vertical look delta gives a negative x rotation, which
            // tilts the camera up.
            _rotationAmount *= -1;

            float currentRotation = m_PlayerCamera.transform.localRotation.eulerAngles.x + _rotationAmount;

            if (currentRotation >= m_MaxRotation && currentRotation <= 180)
            {
                currentRotation = m_MaxRotation;
            }
            else if (currentRotation <= 360 - m_MaxRotation && currentRotation >= 180)
            {
                currentRotation = -m_MaxRotation;
            }

            m_PlayerCamera.transform.localRotation = Quaternion.Euler(new Vector3(currentRotation, 0, 0));
        }

        /// <summary>
        /// A new hit stops any running regain coroutine, so the no-control wait starts over from
        /// this call.
        /// </summary>
        public void ApplyForce(Vector3 _force, float _noControlDuration, float _controlRegainTime)
        {
            m_InputInfluence = 0.0f;

            m_Rigidbody.AddForce(_force, ForceMode.Impulse);

            if (m_RegainControlCoroutine != null)
            {
                StopCoroutine(m_RegainControlCoroutine);
            }

            m_RegainControlCoroutine = RegainControl(_noControlDuration, _controlRegainTime);
            StartCoroutine(m_RegainControlCoroutine);
        }

        /// <summary>
        /// After the wait, influence rises from 0 toward 1 over _regainControlDuration and is
        /// updated once per fixed step.
        /// </summary>
        private System.Collections.IEnumerator RegainControl(float _noControlDuration, float _regainControlDuration)
        {
            yield return new WaitForSeconds(_noControlDuration);

            float time = 0.0f;

            while (time < _regainControlDuration)
            {
                yield return new WaitForFixedUpdate();

                time += Time.deltaTime;

                m_InputInfluence = Mathf.Lerp(0.0f, 1.0f, Extensions.Remap(time, 0.0f, _regainControlDuration, 0.0f, 1.0f));
            }

            // Full control at the end, also when _regainControlDuration is 0 or less and the loop
            // never runs.
            m_InputInfluence = 1.0f;
            m_RegainControlCoroutine = null;
        }

        /// <summary>
        /// Uses the grounded flag from the last FixedUpdate.
        /// </summary>
        private void Jump()
        {
            if (!m_IsGrounded)
            {
                return;
            }

            m_Rigidbody.AddForce(Vector3.up * m_JumpForce, ForceMode.Impulse);
        }

        #endregion Movement



        #region Input

        /// <summary>
        /// The stored value is used every FixedUpdate until the next callback replaces it.
        /// </summary>
        public void OnMove(InputAction.CallbackContext _callbackContext)
        {
            m_MovementDirection = _callbackContext.ReadValue<Vector2>();
        }

        public void OnLook(InputAction.CallbackContext _callbackContext)
        {
            m_LookDelta = _callbackContext.ReadValue<Vector2>();
        }

        public void OnJump(InputAction.CallbackContext _callbackContext)
        {
            // Only the performed phase jumps, so started and canceled callbacks do nothing.
            if (_callbackContext.performed)
            {
                Jump();
            }
        }

        #endregion Input
    }
}
