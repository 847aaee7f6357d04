using System.Collections.Generic;
using System.Linq;

using AI;
using Arena;

using UnityEngine;
using UnityEngine.AI;

using Xunit;

namespace Tests
{
    public class EnemyTests
    {
        private static Rigidbody ThrowCrateAtEnemy(Scene scene, float speed, float mass = 1.0f)
        {
            // The crate starts just over one unit on the -x side and moves along +x, straight at
            // the enemy; at speed 12 it covers 0.24 in the first 0.02 s frame.
            return Scene.ThrowCrate(scene.Enemy.transform.position + new Vector3(-1.001f, 0, 0), new Vector3(speed, 0, 0), mass);
        }

        [Fact]
        public void CrateKnocksEnemyUntilItSlowsDown()
        {
            var scene = Scene.Build();
            ThrowCrateAtEnemy(scene, 12);
            Host.Frame(0.02f);
            Assert.False(scene.Agent.enabled);
            Assert.False(scene.EnemyBody.isKinematic);
            // Precision 0 checks that the enemy takes about half the crate's speed of 12.
            Assert.Equal(6, scene.EnemyBody.velocity.x, 0);
            Assert.Equal("Disabled Disabled", scene.EnemyState());

            // Two seconds is enough for the knock to slow down and hand control back to the agent.
            Host.Run(2);
            Assert.True(scene.Agent.enabled);
            Assert.True(scene.EnemyBody.isKinematic);
            Assert.Equal("Idle Idle", scene.EnemyState());
        }

        [Fact]
        public void WeakOrSlowHitsKnockNothing()
        {
            var scene = Scene.Build();
            // A knock that slow would end in the next step, so each hit is checked in its frame.
            ThrowCrateAtEnemy(scene, 12, 0.05f);
            Host.Frame(0.02f);
            Assert.True(scene.Agent.enabled);

            // The second hit is heavy (mass 20) but slow (0.09), so slowness alone must keep the
            // agent on.
            ThrowCrateAtEnemy(scene, 0.09f, 20);
            Host.Frame(0.02f);
            Assert.True(scene.Agent.enabled);
        }

        [Fact]
        public void HeldPhysicsWaitsForPermission()
        {
            var scene = Scene.Build();
            // With disabling not yet allowed, physics stays on for all 2 s.
            scene.EnemyPhysics.EnablePhysics(true);
            Host.Run(2);
            Assert.False(scene.Agent.enabled);
            Assert.Equal("Disabled Disabled", scene.EnemyState());

            scene.EnemyPhysics.SetAllowDisablePhysics(true);
            Host.Run(0.1f);
            Assert.True(scene.Agent.enabled);
        }

        [Fact]
        public void PhysicsEndsInCombatWhenPlayerIsNear()
        {
            var scene = Scene.Build();
            scene.EnemyPhysics.EnablePhysics(false);
            // The player is placed near enough to end the physics phase in combat.
            scene.Player.transform.position = new Vector3(0, 0.5f, -45);
            Host.Run(0.1f);
            Assert.StartsWith("Combat", scene.EnemyState());
        }

        [Fact]
        public void DamageAndDeathShowTheirEffects()
        {
            var scene = Scene.Build();
            var died = new List<AIController>();
            scene.Manager.RegisterListener(new ManagerListener(died));
            var enemy = scene.Enemy;
            var pose = enemy.transform.position;
            scene.Health.ApplyDamage(10);
            Assert.True(scene.DamageEffect.isPlaying);

            scene.Health.ApplyDamage(90);
            Assert.Equal(new[] { enemy }, died);
            Host.Frame(0.02f);
            // The destroyed enemy compares to false as a Unity object after one frame.
            Assert.False(enemy);
            var effect = Host.Live<ParticleSystem>().Single(p => p.name == "DeathEffect(Clone)");
            // The death effect appears where the enemy stood before it died.
            Assert.Equal(pose, effect.transform.position);
            Assert.True(effect.isPlaying);
        }

        [Fact]
        public void HealthRefillsAndReportsChanges()
        {
            var scene = Scene.Build();
            var changes = new List<(int, int)>();
            scene.Health.OnHealthChanged += (oldValue, newValue) => changes.Add((oldValue, newValue));
            Assert.True(scene.Health.ApplyDamage(30));
            Assert.Equal(70, scene.Health.CurrentHealth);

            // Toggling the component refills health to 100 and reports the change from 70.
            scene.Health.enabled = false;
            scene.Health.enabled = true;
            Assert.Equal(new[] { (100, 70), (70, 100) }, changes);
        }

        [Fact]
        public void HealthCapsHealAndDepletesOnce()
        {
            var scene = Scene.Build();
            int depleted = 0;
            scene.Health.OnHealthDepleted += () => depleted++;
            scene.Health.ApplyDamage(20);
            // Healing 50 from 80 stops at the cap of 100.
            scene.Health.ApplyHeal(50);
            Assert.Equal(100, scene.Health.CurrentHealth);

            // Overkill damage clamps health to 0 and still reports true; later damage reports
            // false and raises no second depletion.
            Assert.True(scene.Health.ApplyDamage(150));
            Assert.Equal(0, scene.Health.CurrentHealth);
            Assert.False(scene.Health.ApplyDamage(10));
            Assert.Equal(1, depleted);
        }

        [Fact]
        public void CollisionDamageFollowsImpulse()
        {
            var scene = Scene.Build();
            ThrowCrateAtEnemy(scene, 12);
            Host.Frame(0.02f);
            // 24 is twice the crate's speed times its mass, 12 × 1.
            Assert.Equal(100 - 24, scene.Health.CurrentHealth);
        }

        [Fact]
        public void CollisionDamageRoundsUpAndSkipsPlayerAndWeakHits()
        {
            var scene = Scene.Build();
            ThrowCrateAtEnemy(scene, 10.2f);
            Host.Frame(0.02f);
            // 10.2 gives 20.4, rounded up to 21.
            Assert.Equal(100 - 21, scene.Health.CurrentHealth);

            scene = Scene.Build();
            // Speed 2.4 would give 4.8, too weak to count; a fast hit from an object tagged Player
            // deals nothing either.
            ThrowCrateAtEnemy(scene, 2.4f);
            Host.Frame(0.02f);
            ThrowCrateAtEnemy(scene, 20).gameObject.tag = "Player";
            Host.Frame(0.02f);
            Assert.Equal(100, scene.Health.CurrentHealth);
        }

        [Fact]
        public void FollowerRepathsOnlyWhenTargetMovesFarEnough()
        {
            var scene = Scene.Build();
            var agent = scene.Follower.GetComponent<NavMeshAgent>();
            Host.Frame(0.02f);
            Assert.Equal("(0.00, 0.50, -80.00)", agent.destination.ToString());

            // A 0.15 move of the target is ignored, while the 0.3 move below repaths.
            scene.Player.transform.position = new Vector3(0.15f, 0.5f, -80);
            Host.Frame(0.02f);
            Assert.Equal("(0.00, 0.50, -80.00)", agent.destination.ToString());

            scene.Player.transform.position = new Vector3(0.3f, 0.5f, -80);
            Host.Frame(0.02f);
            Assert.Equal("(0.30, 0.50, -80.00)", agent.destination.ToString());
        }

        [Fact]
        public void FollowerRepathsAtOnceWhenPhysicsHandsBack()
        {
            var scene = Scene.Build();
            var agent = scene.Follower.GetComponent<NavMeshAgent>();
            // Gravity off keeps the follower in place while physics drives it.
            scene.Follower.GetComponent<Rigidbody>().useGravity = false;
            Host.Frame(0.02f);
            var physics = scene.Follower.GetComponent<PhysicsNavmeshAgent>();
            physics.EnablePhysics(true);
            // A 0.1 move is below the distance ignored in the test above, yet the hand-back must
            // still repath at once.
            scene.Player.transform.position = new Vector3(0.1f, 0.5f, -80);
            Host.Frame(0.02f);
            physics.SetAllowDisablePhysics(true);
            Host.Frame(0.02f);
            Assert.Equal("(0.10, 0.50, -80.00)", agent.destination.ToString());
        }

        /// <summary>
        /// Records only deaths; additions are ignored.
        /// </summary>
        private class ManagerListener : IAIManagerListener
        {
            private readonly List<AIController> m_died;

            public ManagerListener(List<AIController> died)
            {
                m_died = died;
            }

            public void OnAIAdded(AIController ai)
            {
            }

            public void OnAIDied(AIController ai)
            {
                m_died.Add(ai);
            }
        }
    }
}
