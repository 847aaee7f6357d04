/*
 * Drives a NavMeshAgent toward a serialized target. It sends a new destination only after the
 * target moves more than m_targetDistance from the last requested point. It also paths again at
 * once when PhysicsNavmeshAgent reports physics switched off.
 */
using UnityEngine;
using UnityEngine.AI;

namespace AI
{
	[RequireComponent(typeof(NavMeshAgent))]
	public class AITest : MonoBehaviour, IPhysicsNavmeshAgentListener
	{
		[SerializeField]
		private Transform m_target;
		[SerializeField]
		private float m_targetDistance = 0.2f;

		private NavMeshAgent m_navMeshAgent;
		private Rigidbody m_rigidBody;
		private Vector3 m_prevTargetPosition = Vector3.zero;

		private void Init()
		{
			m_navMeshAgent = GetComponent<NavMeshAgent>();
			m_rigidBody = GetComponent<Rigidbody>();
			GetComponent<PhysicsNavmeshAgent>().RegisterListener(this);
		}

		private void Start()
		{
			Init();
		}

		private void OnDestroy()
		{
			GetComponent<PhysicsNavmeshAgent>().UnregisterListener(this);
		}
		private void Update()
		{
			// Distance is measured from the last requested position, not from the agent. With the
			// 0.2 default, a target drifting 0.1 per frame triggers a request every third frame.
			if (m_navMeshAgent.enabled && Vector3.Distance(m_target.position, m_prevTargetPosition) > m_targetDistance)
			{
				m_prevTargetPosition = m_target.position;
				m_navMeshAgent.SetDestination(m_target.position);
			}
		}

		public void OnPhysicsEnabled(bool enabled)
		{
			if (!enabled)
			{
				m_prevTargetPosition = m_target.position;
				m_navMeshAgent.SetDestination(m_target.position);
			}
		}
	}
}
