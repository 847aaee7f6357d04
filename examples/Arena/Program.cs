/*
 * Drives a scripted run of the arena and prints it: Main builds the scene, hooks printing
 * listeners and events, then alternates world changes and player input with calls to Run. Run
 * advances 0.02-second frames, calls Watch after each and ends with a summary line. Watch prints a
 * value only when it differs from the one kept in a static field, so the output shows transitions
 * rather than every frame. Run and Watch read s_scene, which only Main sets, so Main must build
 * the scene before either is called.
 */
using System;

using AI;

using UnityEngine;
using UnityEngine.InputSystem;

namespace Arena
{
    /// <summary>
    /// Runs the arena frame by frame and prints what happens.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// One object serves both listener interfaces; Main registers it with the manager and with
        /// the enemy's PhysicsNavmeshAgent.
        /// </summary>
        private class Listener : IAIManagerListener, IPhysicsNavmeshAgentListener
        {
            public void OnAIAdded(AIController ai) { Print($"manager: AI added ({AIManager.Instance.AICount} registered)"); }
            public void OnAIDied(AIController ai) { Print($"manager: AI died ({AIManager.Instance.AICount} registered)"); }
            public void OnPhysicsEnabled(bool enabled) { Print("enemy physics " + (enabled ? "on: navmesh agent off, rigidbody dynamic" : "off: back on the navmesh")); }
        }

        private static Scene s_scene;
        /// <summary>
        /// Starts null, so the first Watch always prints the enemy state.
        /// </summary>
        private static string s_enemyState;
        private static Vector3 s_destination;
        private static Vector3 s_followerDestination;
        /// <summary>
        /// Destination changes of the follower counted since the last Run summary; Run prints the
        /// count and then zeroes it.
        /// </summary>
        private static int s_followerRepaths;

        public static void Main()
        {
            var scene = s_scene = Scene.Build();
            var listener = new Listener();
            scene.Manager.RegisterListener(listener);
            scene.EnemyPhysics.RegisterListener(listener);
            scene.Health.OnHealthChanged += (oldValue, newValue) => Print($"health {oldValue} -> {newValue}");
            scene.Health.OnHealthDepleted += () => Print("health depleted");
            scene.Weapon.OnAttackStarted += () => Print("weapon: attack begins, charging");
            scene.Weapon.OnAttackFinished += () => Print($"weapon: shot; player knocked to velocity {scene.PlayerBody.velocity}");
            Print($"cursor {Cursor.lockState}; face {scene.EnemyFace()}; {AIManager.Instance.AICount} AI registered");
            Run(1);
            Print("== the enemy disabled and enabled again");
            scene.Enemy.enabled = false;
            scene.Enemy.enabled = true;
            Run(0.5f);

            Print("== a second AIManager");
            // The new manager is not kept; the next line checks whether Instance still refers to
            // the one Build made.
            Scene.AddManager();
            Print("first manager still Instance: " + (AIManager.Instance == scene.Manager));

            Print("== the player walks toward the enemy");
            scene.Movement.OnMove(Scene.Input(new Vector2(0, 1)));
            Run(4);
            scene.Movement.OnMove(Scene.Input(Vector2.zero));
            Run(9);

            Print("== a wall between them");
            // Placed midway between player and enemy, one unit up, 100 wide and 10 tall, so it
            // crosses the line between them.
            var wall = Scene.AddWall((scene.Player.transform.position + scene.Enemy.transform.position) / 2 + Vector3.up, new Vector3(100, 10, 1));
            Run(1.5f);
            UnityEngine.Object.Destroy(wall.gameObject);
            Run(4);

            Print("== looking and jumping");
            scene.Movement.OnLook(Scene.Input(new Vector2(0, 50)));
            Run(0.5f);
            scene.Movement.OnLook(Scene.Input(new Vector2(0, -50)));
            Run(1);
            scene.Movement.OnLook(Scene.Input(new Vector2(50, 0)));
            Run(0.4f);
            scene.Movement.OnLook(Scene.Input(Vector2.zero));
            scene.Movement.OnJump(Scene.Input(Vector2.zero, InputActionPhase.Started));
            Run(0.1f);
            scene.Movement.OnJump(Scene.Input(Vector2.zero));
            Run(0.3f);
            scene.Movement.OnJump(Scene.Input(Vector2.zero));
            Run(2);

            Print("== the player walks into the enemy while it charges");
            // Steps single frames until the animator's Charge bool is on, with no Run summary in
            // between; the loop ends only once Charge turns on.
            while (!scene.Animator.GetBool("Charge"))
            {
                Host.Frame(0.02f);
                Watch();
            }
            // Two units on the enemy's −z side with identity rotation, which drops the yaw left
            // over from the look section.
            scene.Player.transform.position = scene.Enemy.transform.position + new Vector3(0, 0, -2);
            scene.Player.transform.rotation = Quaternion.identity;
            scene.Movement.OnMove(Scene.Input(new Vector2(0, 1)));
            Run(0.6f);
            Print("== the player walks backward, away from the enemy");
            scene.Movement.OnMove(Scene.Input(new Vector2(0, -1)));
            Run(9);
            scene.Movement.OnMove(Scene.Input(Vector2.zero));
            Run(1);

            Print("== physics held on");
            scene.EnemyPhysics.EnablePhysics(true);
            Run(1);
            scene.EnemyPhysics.SetAllowDisablePhysics(true);
            Run(0.5f);

            Print("== crates thrown at the enemy");
            // Up to ten crates, stopping early once Enemy tests false; each starts 4 units on the
            // enemy's −x side, moving at 12 along +x.
            for (int i = 0; scene.Enemy && i < 10; i++)
            {
                var crate = Scene.ThrowCrate(scene.Enemy.transform.position + new Vector3(-4, 0, 0), new Vector3(12, 0, 0));
                Run(2);
                UnityEngine.Object.Destroy(crate.gameObject);
                if (i == 0)
                {
                    scene.Health.ApplyHeal(1000);
                }
            }
            Run(0.5f);
        }

        /// <summary>
        /// The 1e-4 margin keeps float rounding from adding a frame: Run(0.5f) runs t = 0, 0.02 ...
        /// 0.48, which is 25 frames, and stops at the next t even if the sum comes out as 0.49999.
        /// The repath count is zeroed only after the summary prints it.
        /// </summary>
        private static void Run(float seconds)
        {
            for (float t = 0.0f; t < seconds - 1e-4f; t += 0.02f)
            {
                Host.Frame(0.02f);
                Watch();
            }
            var player = s_scene.Player.transform;
            var euler = player.rotation.eulerAngles;
            // The stub's eulerAngles read in 0..360, so a pitch of −10 degrees prints as 350.
            Print($"player at {player.position}, speed {s_scene.PlayerBody.velocity.magnitude:F2}, facing {euler.y:F0}, camera pitch {s_scene.Camera.transform.localRotation.eulerAngles.x:F0}; "
                + $"follower: {s_followerRepaths} repaths, destination {s_followerDestination}");
            s_followerRepaths = 0;
        }

        /// <summary>
        /// Prints what changed in the last frame.
        /// </summary>
        private static void Watch()
        {
            var scene = s_scene;
            // Each check compares with the value kept from the last print, so a value that has not
            // changed prints nothing.
            if (scene.EnemyState() != s_enemyState)
            {
                s_enemyState = scene.EnemyState();
                Print("enemy: " + s_enemyState);
            }
            // Skipped once Enemy tests false, the same test EnemyState uses to report destroyed.
            if (scene.Enemy && !scene.Agent.destination.Equals(s_destination))
            {
                s_destination = scene.Agent.destination;
                Print($"enemy agent destination {s_destination}, {Vector3.Distance(s_destination, scene.Player.transform.position):F1} from the player");
            }
            if (scene.DamageEffect && scene.DamageEffect.isPlaying)
            {
                Print("damage effect plays");
                // Stopped once printed, so the next print means the effect was played again, not
                // that it is still playing.
                scene.DamageEffect.Stop();
            }
            foreach (var effect in Host.Live<ParticleSystem>())
            {
                // Only clones pass, which leaves out the DeathEffect object Build made; stopping
                // each clone after printing gives one line per clone.
                if (effect.name.EndsWith("(Clone)") && effect.isPlaying)
                {
                    Print($"death effect appears at {effect.transform.position}");
                    effect.Stop();
                }
            }
            var agent = scene.Follower.GetComponent<UnityEngine.AI.NavMeshAgent>();
            if (!agent.destination.Equals(s_followerDestination))
            {
                s_followerDestination = agent.destination;
                s_followerRepaths++;
            }
        }

        private static void Print(string message)
        {
            // Time.time right-aligned in six characters with two decimals: 3.5 gives [  3.50].
            Console.WriteLine($"[{Time.time,6:F2}] {message}");
        }
    }
}
