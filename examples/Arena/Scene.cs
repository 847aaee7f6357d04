/*
 * Builds the arena in code for the program to drive. Each scripted object is made inactive, given
 * its components, has its private serialized fields filled by name through Host.Set, and only then
 * is activated, so its fields are set by the time it wakes. Build resets the host and seeds Random
 * first, then adds the floor, a manager, the camera, the player, the enemy and a follower that
 * targets the player. The other methods add objects later in a run or read back what the enemy
 * wrote to its renderer and animator.
 */
using AI;
using Entity;
using Player;

using UnityEngine;
using UnityEngine.AI;
using UnityEngine.InputSystem;

namespace Arena
{
    /// <summary>
    /// The host's part: builds the arena in code, as the scene loader would, setting each
    /// object's serialized fields before it is activated.
    /// </summary>
    public class Scene
    {
        /// <summary>
        /// Player, enemy and follower use this layer; the floor, crates and walls are left on the
        /// default layer.
        /// </summary>
        public const int LivingEntityLayer = 3;

        public AIManager Manager;
        public Camera Camera;
        public GameObject Player;
        public Movement Movement;
        public Rigidbody PlayerBody;
        public AIController Enemy;
        public NavMeshAgent Agent;
        public Rigidbody EnemyBody;
        public PhysicsNavmeshAgent EnemyPhysics;
        public Health Health;
        public CollisionDamageDetector DamageDetector;
        public AgileMovementStatemachine MovementModule;
        public BasicAttackStatemachine AttackModule;
        public KnockbackWeapon Weapon;
        public Animator Animator;
        public Renderer Renderer;
        public ParticleSystem DamageEffect;
        public ParticleSystem DeathEffect;
        public AITest Follower;

        public static Scene Build(int seed = 1)
        {
            Host.Reset();
            // Replaces the stub's generator with one seeded by this value, so
            // Random.insideUnitCircle gives the same points on each build with the same seed.
            UnityEngine.Random.InitState(seed);
            var scene = new Scene();

            var floor = new GameObject("Floor").AddComponent<BoxCollider>();
            // A box one unit thick, centered half a unit down, spans y −1 to 0, so the floor's top
            // is at y = 0.
            floor.center = new Vector3(0, -0.5f, 0);
            floor.size = new Vector3(400, 1, 400);

            scene.Manager = AddManager();
            scene.Camera = new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();

            // Starts 80 units along −z from the enemy, which starts at the origin.
            var player = Inactive("Player", new Vector3(0, 0.5f, -80));
            player.tag = "Player";
            player.layer = LivingEntityLayer;
            scene.Player = player;
            scene.PlayerBody = player.AddComponent<Rigidbody>();
            scene.PlayerBody.mass = 5.0f;
            player.AddComponent<SphereCollider>();
            // A small trigger sphere half a unit below the player's center, at y = 0 where the
            // floor's top is, used as the grounded check.
            var groundCheck = player.AddComponent<SphereCollider>();
            groundCheck.isTrigger = true;
            groundCheck.center = new Vector3(0, -0.5f, 0);
            groundCheck.radius = 0.1f;
            player.AddComponent<PlayerInput>();
            scene.Movement = player.AddComponent<Movement>();
            // The field names are strings and must match the component's private fields exactly.
            Host.Set(scene.Movement, "m_Rigidbody", scene.PlayerBody);
            Host.Set(scene.Movement, "m_GroundedCheck", groundCheck);
            // Mask 1 is bit 0 alone, the default layer, so the floor counts as ground and the
            // layer-3 bodies do not.
            Host.Set(scene.Movement, "m_GroundedLayerMask", (LayerMask)1);
            player.SetActive(true);

            // The death effect stands in for a prefab asset.
            scene.DeathEffect = new GameObject("DeathEffect").AddComponent<ParticleSystem>();

            var enemy = Inactive("Enemy", new Vector3(0, 0.5f, 0));
            enemy.layer = LivingEntityLayer;
            scene.Agent = enemy.AddComponent<NavMeshAgent>();
            scene.EnemyBody = enemy.AddComponent<Rigidbody>();
            scene.EnemyBody.mass = 2.0f;
            scene.EnemyBody.drag = 3.0f;
            enemy.AddComponent<SphereCollider>();
            scene.EnemyPhysics = enemy.AddComponent<PhysicsNavmeshAgent>();
            scene.Health = enemy.AddComponent<Health>();
            Host.Set(scene.Health, "m_MaximumHealth", 100);
            scene.DamageDetector = enemy.AddComponent<CollisionDamageDetector>();
            Host.Set(scene.DamageDetector, "m_ImpulseDamageThreshold", 5.0f);
            Host.Set(scene.DamageDetector, "m_ImpulseDamageMultiplier", 2.0f);
            scene.Animator = enemy.AddComponent<Animator>();
            scene.Renderer = enemy.AddComponent<Renderer>();
            scene.DamageEffect = enemy.AddComponent<ParticleSystem>();
            // The stub's Awake sets isPlaying from playOnAwake; false keeps the effect from
            // reading as playing before any hit, which Watch would otherwise print.
            scene.DamageEffect.playOnAwake = false;
            scene.MovementModule = enemy.AddComponent<AgileMovementStatemachine>();
            scene.AttackModule = enemy.AddComponent<BasicAttackStatemachine>();
            scene.Weapon = enemy.AddComponent<KnockbackWeapon>();
            scene.Enemy = enemy.AddComponent<AIController>();
            Host.Set(scene.Enemy, "m_movementStatemachine", scene.MovementModule);
            Host.Set(scene.Enemy, "m_attackStatemachine", scene.AttackModule);
            Host.Set(scene.Enemy, "m_viewRayOrigin", enemy.transform);
            Host.Set(scene.Enemy, "m_weapon", scene.Weapon);
            Host.Set(scene.Enemy, "m_deathEffect", scene.DeathEffect);
            Host.Set(scene.Enemy, "m_damageEffect", scene.DamageEffect);
            Host.Set(scene.Enemy, "m_renderer", scene.Renderer);
            Host.Set(scene.Enemy, "m_chillFaceTexture", new Texture("ChillFace"));
            Host.Set(scene.Enemy, "m_angryFaceTexture", new Texture("AngryFace"));
            Host.Set(scene.Enemy, "m_animator", scene.Animator);
            enemy.SetActive(true);

            // Starts at (5, 0.5, −85), about 7.1 units from the player, and is given the player's
            // transform as its target.
            var follower = Inactive("Follower", new Vector3(5, 0.5f, -85));
            follower.layer = LivingEntityLayer;
            follower.AddComponent<PhysicsNavmeshAgent>();
            scene.Follower = follower.AddComponent<AITest>();
            Host.Set(scene.Follower, "m_target", player.transform);
            follower.SetActive(true);

            return scene;
        }

        /// <summary>
        /// Each call makes another active manager with the player tag; Build calls it once and
        /// Program calls it again to add a second one.
        /// </summary>
        public static AIManager AddManager()
        {
            var manager = Inactive("AIManager", Vector3.zero).AddComponent<AIManager>();
            Host.Set(manager, "m_playerTag", "Player");
            manager.gameObject.SetActive(true);
            return manager;
        }

        /// <summary>
        /// A crate thrown by a player: a sphere on the default layer, moving at the given velocity.
        /// </summary>
        public static Rigidbody ThrowCrate(Vector3 position, Vector3 velocity, float mass = 1.0f)
        {
            var crate = new GameObject("Crate");
            crate.transform.position = position;
            crate.AddComponent<SphereCollider>();
            var body = crate.AddComponent<Rigidbody>();
            body.mass = mass;
            body.velocity = velocity;
            return body;
        }

        /// <summary>
        /// A static wall on the default layer, which blocks the enemy's view.
        /// </summary>
        public static BoxCollider AddWall(Vector3 position, Vector3 size)
        {
            var wall = new GameObject("Wall").AddComponent<BoxCollider>();
            wall.transform.position = position;
            wall.size = size;
            return wall;
        }

        /// <summary>
        /// The enemy's sub-state as it shows: accent colour, with the animator's bools that are on.
        /// </summary>
        public string EnemyState()
        {
            if (!Enemy)
            {
                return "destroyed";
            }
            var block = new MaterialPropertyBlock();
            // Slot 1 carries the accent colour as _EmissionColor; a slot never set gives the
            // default colour, which reads as ? unless one of the enemy's colours equals it.
            Renderer.GetPropertyBlock(block, 1);
            var color = block.GetColor("_EmissionColor");
            // The first match wins, in the order Combat, Disabled, Idle.
            var state = color.Equals(Enemy.CombatColor) ? "Combat" : color.Equals(Enemy.DisabledColor) ? "Disabled" : color.Equals(Enemy.IdleColor) ? "Idle" : "?";
            // Each bool that is on is appended in this order, so Combat with Move and Charge on
            // gives "Combat Move Charge".
            foreach (var parameter in new[] { "Idle", "Disabled", "Move", "Charge" })
            {
                state += Animator.GetBool(parameter) ? " " + parameter : "";
            }
            return state;
        }

        public Texture EnemyFace()
        {
            var block = new MaterialPropertyBlock();
            // Slot 2 holds the face texture as _BaseMap; this gives null until the enemy sets it.
            Renderer.GetPropertyBlock(block, 2);
            return block.GetTexture("_BaseMap");
        }

        /// <summary>
        /// The context that PlayerInput hands to its Unity event callbacks.
        /// </summary>
        public static InputAction.CallbackContext Input(Vector2 value, InputActionPhase phase = InputActionPhase.Performed)
        {
            // Performed is the default phase; the jump press passes Started instead.
            return new InputAction.CallbackContext(value, phase);
        }

        private static GameObject Inactive(string name, Vector3 position)
        {
            // Deactivated first, so adding components and setting fields all happen before the
            // object is activated.
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = position;
            return go;
        }
    }
}
