/*
 * Tests the AI manager in a freshly built scene: it finds the tagged player, keeps a single
 * instance, counts enabled enemies and tells listeners as they come and go, and switches enemies
 * between idle and combat by player distance. Each test advances time through Host.Frame or
 * Host.Run and reads results through the scene's helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;

using AI;
using Arena;

using UnityEngine;

using Xunit;

// The stand-in's scene is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class ManagerTests
    {
        /// <summary>
        /// Records each callback as a verb plus the AI's name, in call order, so one assert can
        /// check the whole sequence.
        /// </summary>
        private class Listener : IAIManagerListener
        {
            public List<string> Calls = new List<string>();

            public void OnAIAdded(AIController ai) { Calls.Add("added " + ai.name); }
            public void OnAIDied(AIController ai) { Calls.Add("died " + ai.name); }
        }

        [Fact]
        public void ManagerFindsPlayerAndTracksEnemies()
        {
            var scene = Scene.Build();
            var listener = new Listener();
            scene.Manager.RegisterListener(listener);
            Host.Frame(0.02f);
            Assert.Same(scene.Player, scene.Manager.Player);

            // Disabling the enemy unregisters it and reports a death, and enabling registers it
            // again, so the listener sees died before added.
            scene.Enemy.enabled = false;
            Assert.Equal(0, scene.Manager.AICount);
            scene.Enemy.enabled = true;
            Assert.Equal(1, scene.Manager.AICount);
            Assert.Equal(new[] { "died Enemy", "added Enemy" }, listener.Calls);

            // The distance check runs every interval.
            scene.Player.transform.position = new Vector3(0, 0.5f, -45);
            Host.Run(0.6f);
            Assert.StartsWith("Combat", scene.EnemyState());
        }

        [Fact]
        public void SecondManagerIsDestroyedAndFirstKeepsWorking()
        {
            var scene = Scene.Build();
            var second = Scene.AddManager();
            // A destroyed Unity object converts to false, so this checks that the duplicate was
            // removed while the first instance stays current.
            Assert.False(second);
            Assert.Same(scene.Manager, AIManager.Instance);

            // Disabling and enabling the only manager is no duplicate.
            scene.Manager.enabled = false;
            scene.Manager.enabled = true;
            Assert.True(scene.Manager);
            Assert.Same(scene.Manager, AIManager.Instance);

            scene.Player.transform.position = new Vector3(0, 0.5f, -45);
            Host.Run(0.1f);
            Assert.StartsWith("Combat", scene.EnemyState());
        }

        [Fact]
        public void MissingPlayerAndRepeatedRegistrationAreLogged()
        {
            // Log text is read from Console.Out, which the finally block restores even when an
            // assert fails.
            var log = new StringWriter();
            var console = Console.Out;
            Console.SetOut(log);
            try
            {
                var scene = Scene.Build();
                // Untagged, the player cannot be found, so even at the close position the enemy
                // stays idle.
                scene.Player.tag = "Untagged";
                scene.Player.transform.position = new Vector3(0, 0.5f, -45);
                Host.Run(1);
                Assert.Contains("Error: Could not fetch Player!", log.ToString());
                Assert.StartsWith("Idle", scene.EnemyState());

                // Registering an already tracked enemy only warns, and the count stays at one.
                scene.Manager.RegisterAI(scene.Enemy);
                Assert.Contains("Warning: AI is already registered!", log.ToString());
                Assert.Equal(1, scene.Manager.AICount);
            }
            finally
            {
                Console.SetOut(console);
            }
        }

        [Fact]
        public void EnabledEnemyStartsIdle()
        {
            var scene = Scene.Build();
            Assert.Equal("Idle Idle", scene.EnemyState());
            Assert.Equal("ChillFace", scene.EnemyFace().name);
            Assert.Equal(1, AIManager.Instance.AICount);
        }

        [Fact]
        public void PlayerDistanceSwitchesIdleAndCombat()
        {
            var scene = Scene.Build();
            // At z -49 a single 0.1 s run is enough to switch to Combat Move with AngryFace. At
            // -90, a run longer than the interval returns both to idle.
            scene.Player.transform.position = new Vector3(0, 0.5f, -49);
            Host.Run(0.1f);
            Assert.Equal("Combat Move", scene.EnemyState());
            Assert.Equal("AngryFace", scene.EnemyFace().name);

            scene.Player.transform.position = new Vector3(0, 0.5f, -90);
            Host.Run(0.6f);
            Assert.Equal("Idle Idle", scene.EnemyState());
            Assert.Equal("ChillFace", scene.EnemyFace().name);
        }
    }
}
