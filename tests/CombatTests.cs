using System;

using AI;
using Arena;

using UnityEngine;

using Xunit;

namespace Tests
{
    public class CombatTests
    {
        /// <summary>
        /// Drops y so distances and directions are compared on the ground plane.
        /// </summary>
        private static Vector3 Flat(Vector3 v)
        {
            return new Vector3(v.x, 0, v.z);
        }

        /// <summary>
        /// An enemy that never attacks, so its movement can be watched alone.
        /// </summary>
        private static Scene BuildWithoutAttacks()
        {
            var scene = Scene.Build();
            scene.Enemy.enabled = false;
            // AttackRange 0 keeps the player out of attack range at any distance; the other
            // properties keep the defaults of a new CProperties.
            Host.Set(scene.AttackModule, "properties", new BasicAttackStatemachine.CStateMachine.CProperties { AttackRange = 0 });
            scene.Enemy.enabled = true;
            return scene;
        }

        [Fact]
        public void EnemyPathsToDistantPlayerAndRepathsOnlyAfterItMoves()
        {
            var scene = Scene.Build();
            scene.Player.transform.position = new Vector3(0, 0.5f, -40);
            Host.Run(0.1f);
            Assert.Equal("(0.00, 0.50, -40.00)", scene.Agent.destination.ToString());

            // A 0.5 shift leaves the destination at x 0 even after 0.6 s, while the 1.5 shift
            // below moves it within 0.5 s.
            scene.Player.transform.position = new Vector3(0.5f, 0.5f, -40);
            Host.Run(0.6f);
            Assert.Equal("(0.00, 0.50, -40.00)", scene.Agent.destination.ToString());

            scene.Player.transform.position = new Vector3(1.5f, 0.5f, -40);
            Host.Run(0.5f);
            Assert.Equal("(1.50, 0.50, -40.00)", scene.Agent.destination.ToString());
        }

        [Fact]
        public void CirclingPointsLieInCombatRangeOnTheEnemysSide()
        {
            var scene = BuildWithoutAttacks();
            var player = new Vector3(0, 0.5f, -25);
            scene.Player.transform.position = player;
            int picks = 0;
            var destination = scene.Agent.destination;
            // 1500 frames of 0.02 s give 30 s of circling.
            for (int frame = 0; frame < 1500; frame++)
            {
                var enemy = scene.Enemy.transform.position;
                Host.Frame(0.02f);
                // A destination equal to the enemy's position just before the frame means the
                // agent was halted, so it is not counted as a circling point.
                if (!scene.Agent.destination.Equals(destination) && !scene.Agent.destination.Equals(enemy))
                {
                    destination = scene.Agent.destination;
                    picks++;
                    // Flat distance from the player must lie in 20 to 30, with 0.01 of tolerance
                    // each side.
                    Assert.InRange(Flat(destination - player).magnitude, 19.99f, 30.01f);
                    // A non-negative dot product puts the point on the enemy's half of the player.
                    Assert.True(Vector3.Dot(Flat(destination - player), Flat(enemy - player)) >= 0);
                }
            }
            Assert.True(picks >= 5, $"{picks} circling points");
            Assert.Equal("Combat Move", scene.EnemyState());
        }

        [Fact]
        public void BlockedViewSendsEnemyBackToPathing()
        {
            var scene = BuildWithoutAttacks();
            scene.Player.transform.position = new Vector3(0, 0.5f, -25);
            Host.Run(1);
            // The enemy circles, so its destination is not the player itself.
            Assert.NotEqual("(0.00, 0.50, -25.00)", scene.Agent.destination.ToString());

            Scene.AddWall(new Vector3(0, 1, -23), new Vector3(100, 10, 1));
            Host.Run(0.6f);
            Assert.Equal("(0.00, 0.50, -25.00)", scene.Agent.destination.ToString());
        }

        [Fact]
        public void EnemyAttacksPlayerInRangeThenCoolsDown()
        {
            var scene = Scene.Build();
            int attacks = 0;
            scene.Weapon.OnAttackStarted += () => attacks++;
            scene.Player.transform.position = new Vector3(3, 0.5f, -25);
            Host.Run(0.1f);
            Assert.Equal("Combat Charge", scene.EnemyState());
            // A destination equal to its own position holds the enemy still while it charges.
            Assert.Equal(scene.Enemy.transform.position, scene.Agent.destination);
            var forward = scene.Enemy.transform.rotation * Vector3.forward;
            Assert.Equal(0, forward.y, 3);
            Assert.True(Vector3.Dot(forward, Flat(scene.Player.transform.position - scene.Enemy.transform.position).normalized) > 0.999f);

            Host.Run(1);
            Assert.False(scene.Animator.GetBool("Charge"));
            Assert.True(scene.Animator.GetBool("Shoot"));
            Host.Run(0.5f);
            Assert.Equal("Combat Move", scene.EnemyState());

            // At 3.4 s in total, one attack has started; one second later, a second.
            Host.Run(1.8f);
            Assert.Equal(1, attacks);
            Host.Run(1);
            Assert.Equal(2, attacks);
        }

        [Fact]
        public void WeaponChargesThenKnocksPlayerBack()
        {
            var scene = Scene.Build();
            int finished = 0;
            scene.Weapon.OnAttackFinished += () => finished++;
            scene.Player.transform.position = new Vector3(0, 0.5f, -25);
            // At 0.9 s the charge is still running, so nothing has finished or pushed the player.
            Host.Run(0.9f);
            Assert.Equal(0, finished);
            Assert.Equal(Vector3.zero, scene.PlayerBody.velocity);

            Host.Run(0.2f);
            Assert.Equal(1, finished);
            // The knock sets the player's velocity to exactly 4 along -z.
            Assert.Equal("(0.00, 0.00, -4.00)", scene.PlayerBody.velocity.ToString());
        }

        [Fact]
        public void AbortedChargeFiresNothing()
        {
            var scene = Scene.Build();
            int finished = 0;
            scene.Weapon.OnAttackFinished += () => finished++;
            scene.Player.transform.position = new Vector3(0, 0.5f, -25);
            // Aborting at 0.5 s must cancel both the finish event and the knock for the remaining
            // 1.5 s.
            Host.Run(0.5f);
            scene.Weapon.AbortAttack();
            Host.Run(1.5f);
            Assert.Equal(0, finished);
            Assert.Equal(Vector3.zero, scene.PlayerBody.velocity);
        }
    }
}
