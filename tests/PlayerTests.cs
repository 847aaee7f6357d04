/*
 * Tests the player's movement: look input turns the body and pitches the camera, and the body
 * walks where it faces with capped acceleration and deceleration. It also covers jumping, gravity
 * that differs between rising and falling, and knockback that takes control away and then hands it
 * back. Each test builds a fresh scene and feeds Scene.Input values into OnMove, OnLook, OnJump or
 * ApplyForce. It then advances time through Host and reads velocity or rotation.
 */
using Arena;

using UnityEngine;
using UnityEngine.InputSystem;

using Xunit;

namespace Tests
{
    public class PlayerTests
    {
        /// <summary>
        /// Unity reports Euler angles in 0 to 360, so a pitch of -20 reads as 340.
        /// </summary>
        private static float Pitch(Scene scene)
        {
            return scene.Camera.transform.localRotation.eulerAngles.x;
        }

        [Fact]
        public void PlayerWalksWhereItFacesAndLooksAround()
        {
            var scene = Scene.Build();
            Host.Frame(0.02f);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

            // The asserts expect a tenth of a degree per unit each frame. Over the 0.4 s run, 45
            // units reach 90 degrees of yaw, and 10 units upward reach 340.
            scene.Movement.OnLook(Scene.Input(new Vector2(45, 10)));
            Host.Run(0.4f);
            scene.Movement.OnLook(Scene.Input(Vector2.zero));
            Assert.Equal(90, scene.Player.transform.rotation.eulerAngles.y, 1);
            Assert.Equal(340, Pitch(scene), 1);

            // After the 90-degree turn, forward input moves the body along +x at a top speed of
            // 10.
            scene.Movement.OnMove(Scene.Input(new Vector2(0, 1)));
            Host.Run(2);
            Assert.Equal("(10.00, 0.00, 0.00)", scene.PlayerBody.velocity.ToString());

            // A look delta is per frame, so a short frame turns as far as a long one.
            scene.Movement.OnLook(Scene.Input(new Vector2(10, 0)));
            Host.Frame(0.01f);
            scene.Movement.OnLook(Scene.Input(Vector2.zero));
            Assert.Equal(91, scene.Player.transform.rotation.eulerAngles.y, 1);
        }

        [Fact]
        public void AccelerationAndDecelerationAreCapped()
        {
            var scene = Scene.Build();
            scene.Movement.OnMove(Scene.Input(new Vector2(0, 1)));
            // Reaching 5 in 0.5 s is 10 per second squared. Letting go then drops 2 in 0.1 s,
            // which is 20 per second squared.
            Host.Run(0.5f);
            Assert.Equal(5, scene.PlayerBody.velocity.z, 2);

            scene.Movement.OnMove(Scene.Input(Vector2.zero));
            Host.Run(0.1f);
            Assert.Equal(3, scene.PlayerBody.velocity.z, 2);
        }

        [Fact]
        public void CameraPitchClampsBothWays()
        {
            // Each frame looks 10 degrees past the limit of 90, from 5 degrees inside it.
            var scene = Scene.Build();
            // Looking up from -85 would reach -95, which is clamped to -90 and read back as 270.
            scene.Camera.transform.localRotation = Quaternion.Euler(new Vector3(-85, 0, 0));
            scene.Movement.OnLook(Scene.Input(new Vector2(0, 100)));
            Host.Frame(0.02f);
            Assert.Equal(270, Pitch(scene), 1);

            scene.Camera.transform.localRotation = Quaternion.Euler(new Vector3(85, 0, 0));
            scene.Movement.OnLook(Scene.Input(new Vector2(0, -100)));
            Host.Frame(0.02f);
            Assert.Equal(90, Pitch(scene), 1);
        }

        [Fact]
        public void JumpOnlyWhenGroundedAndPerformed()
        {
            var scene = Scene.Build();
            Host.Frame(0.02f);
            // Only the performed phase jumps, and Started leaves vertical speed at 0.
            scene.Movement.OnJump(Scene.Input(Vector2.zero, InputActionPhase.Started));
            Assert.Equal(0, scene.PlayerBody.velocity.y);

            scene.Movement.OnJump(Scene.Input(Vector2.zero));
            Assert.Equal(10, scene.PlayerBody.velocity.y);
            Host.Run(0.1f);
            var rising = scene.PlayerBody.velocity.y;
            scene.Movement.OnJump(Scene.Input(Vector2.zero));
            Assert.Equal(rising, scene.PlayerBody.velocity.y);
        }

        [Fact]
        public void GravityUsesJumpMultiplierRisingAndFallMultiplierFalling()
        {
            var scene = Scene.Build();
            scene.Player.transform.position = new Vector3(0, 20, -80);
            scene.PlayerBody.velocity = new Vector3(0, 1, 0);
            Host.Frame(0.02f);
            // At height 20 the body is airborne. Rising uses plain gravity, 1 - 0.1962, while
            // falling uses 2.5 times, -1 - 0.4905.
            Assert.Equal(1 - 9.81f * 0.02f, scene.PlayerBody.velocity.y, 4);

            scene.PlayerBody.velocity = new Vector3(0, -1, 0);
            Host.Frame(0.02f);
            Assert.Equal(-1 - 9.81f * 0.02f * 2.5f, scene.PlayerBody.velocity.y, 4);
        }

        [Fact]
        public void KnockbackTakesControlThenReturnsItLinearly()
        {
            var scene = Scene.Build();
            // The force sets -10 at once, and no deceleration acts during the 0.5 s knock window.
            scene.Movement.ApplyForce(new Vector3(0, 0, -50), 0.5f, 1.0f);
            Assert.Equal(-10, scene.PlayerBody.velocity.z);
            Host.Run(0.45f);
            Assert.Equal(-10, scene.PlayerBody.velocity.z, 3);

            // Half way through the regain, deceleration has built up to half: 10 t^2 gives 2.5.
            Host.Run(0.55f);
            Assert.InRange(scene.PlayerBody.velocity.z, -8.0f, -7.0f);
            Host.Run(1);
            Assert.Equal(0, scene.PlayerBody.velocity.z, 3);
        }

        [Fact]
        public void SecondKnockRestartsTimingAndZeroRegainReturnsControl()
        {
            var scene = Scene.Build();
            scene.Movement.ApplyForce(new Vector3(0, 0, -50), 0.5f, 1.0f);
            Host.Run(0.4f);
            // A zero-force knock restarts the window and leaves the speed unchanged, so at 0.8 s
            // the regain has not begun.
            scene.Movement.ApplyForce(Vector3.zero, 0.5f, 1.0f);
            Host.Run(0.4f);
            Assert.Equal(-10, scene.PlayerBody.velocity.z, 3);

            scene = Scene.Build();
            // With zero regain, control returns right after the 0.2 s knock.
            scene.Movement.ApplyForce(new Vector3(0, 0, -50), 0.2f, 0.0f);
            Host.Run(1);
            Assert.Equal(0, scene.PlayerBody.velocity.z, 3);
        }
    }
}
