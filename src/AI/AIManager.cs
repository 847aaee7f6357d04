/*
 * Keeps a single AIManager instance, finds the player by tag at Start, and holds the list of
 * registered AIControllers. Every m_checkAIDistanceToPlayerInterval seconds, Update measures each
 * AI's distance to the player and calls OnPlayerEnteredCombatDistance or
 * OnPlayerLeftCombatDistance on it. Manager listeners are told when an AI is registered
 * (OnAIAdded) or unregistered (OnAIDied).
 */
using System.Collections.Generic;

using UnityEngine;

namespace AI
{
    public class AIManager : MonoBehaviour
    {
        /// <summary>
        /// Seconds between distance sweeps; AIs hear nothing new between sweeps.
        /// </summary>
        [SerializeField] private float m_checkAIDistanceToPlayerInterval = 0.5f;
        [SerializeField] private string m_playerTag;

        public static AIManager Instance { get; private set; }


        #region Variables

        private List<AIController> m_aiList = new List<AIController>();
        private List<IAIManagerListener> m_listeners = new List<IAIManagerListener>();
        private GameObject m_player;
        /// <summary>
        /// Starts at 0, so the first Update with a player present sweeps at once.
        /// </summary>
        private float m_distanceCheckTimer = 0.0f;

        #endregion Variables



        #region Getters / Setters

        public int AICount
        {
            get
            {
                return m_aiList.Count;
            }
        }

        public GameObject Player
        {
            get
            {
                return m_player;
            }
        }

        #endregion Getters / Setters



        /// <summary>
        /// Leaves m_player null when no object has the tag; the distance sweep then does nothing,
        /// while IsPlayerInCombatDistance and AIController.IsLOSToPlayerFree dereference the player
        /// and need it set.
        /// </summary>
        public void Init()
        {
            m_player = GameObject.FindGameObjectWithTag(m_playerTag);

            if (!m_player)
            {
                Debug.LogError("Could not fetch Player!");
            }
        }

        #region Unity Methods

        private void OnEnable()
        {
            // The duplicate component is destroyed, and the first one stays the Instance; the first
            // one being enabled again is no duplicate.
            if (Instance && Instance != this)
            {
                Debug.LogError("Multiple Instances of AIManager, deleting...");
                DestroyImmediate(this);
                return;
            }

            Instance = this;
        }

        private void Start()
        {
            Init();
        }

        private void Update()
        {
            CheckPlayerDistances();
        }

        #endregion Unity Methods



        #region AI Handling

        /// <summary>
        /// A duplicate only logs a warning and notifies no one, so each AI is announced once.
        /// </summary>
        public void RegisterAI(AIController ai)
        {
            if (m_aiList.Contains(ai))
            {
                Debug.LogWarning("AI is already registered!");
                return;
            }

            m_aiList.Add(ai);
            NotifyListenersAIAddedRemoved(ai, true);
        }

        /// <summary>
        /// Listeners hear OnAIDied only when the AI was actually in the list.
        /// </summary>
        public void UnregisterAI(AIController ai)
        {
            if (m_aiList.Remove(ai))
            {
                NotifyListenersAIAddedRemoved(ai, false);
            }
        }

        #endregion AI Handling



        #region Player Handling

        public void RegisterListener(IAIManagerListener listener)
        {
            if (m_listeners.Contains(listener))
            {
                return;
            }

            m_listeners.Add(listener);
        }

        public void UnregisterListener(IAIManagerListener listener)
        {
            m_listeners.Remove(listener);
        }

        public bool IsPlayerInCombatDistance(AIController ai)
        {
            return IsPlayerInCombatDistance_Internal(ai, m_player.transform.position);
        }

        /// <summary>
        /// The test is inclusive: at exactly 50 units with the default radius, 2500 &lt;= 2500
        /// counts as in range.
        /// </summary>
        private bool IsPlayerInCombatDistance_Internal(AIController ai, Vector3 playerPosition)
        {
            var aiPosition = ai.transform.position;
            var sqrDistance = (playerPosition - aiPosition).sqrMagnitude;

            return sqrDistance <= ai.EnterCombatPlayerDistanceSq;
        }

        /// <summary>
        /// Example with the 0.5 s interval at 60 fps: the timer falls by about 0.0167 per frame, so
        /// a sweep runs about every 30 frames and then resets the timer to 0.5. The player position
        /// is read once per sweep.
        /// </summary>
        private void CheckPlayerDistances()
        {
            if (m_player == null)
            {
                return;
            }

            m_distanceCheckTimer -= Time.deltaTime;

            if (m_distanceCheckTimer > 0)
            {
                return;
            }
            m_distanceCheckTimer = m_checkAIDistanceToPlayerInterval;

            var playerPosition = m_player.transform.position;

            // AIs must not be registered or unregistered from inside these callbacks, because
            // changing a List<T> during foreach throws.
            foreach (var ai in m_aiList)
            {
                if (IsPlayerInCombatDistance_Internal(ai, playerPosition) == false)
                {
                    ai.OnPlayerLeftCombatDistance();
                    continue;
                }

                ai.OnPlayerEnteredCombatDistance();
            }
        }

        /// <summary>
        /// Iterates backwards so a listener that unregisters itself in its callback does not make
        /// another get skipped.
        /// </summary>
        private void NotifyListenersAIAddedRemoved(AIController ai, bool added)
        {
            for (int i = m_listeners.Count - 1; i >= 0; i--)
            {
                if (added)
                {
                    m_listeners[i].OnAIAdded(ai);
                }
                else
                {
                    m_listeners[i].OnAIDied(ai);
                }
            }
        }

        #endregion Player Handling
    }
}
