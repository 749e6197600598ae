// Stand-in for Unity: NavMeshAgent, which walks the transform straight toward its destination each frame (no navigation mesh).
// In namespace UnityEngine as in Unity 5.x, where the game names it without UnityEngine.AI.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ObstacleAvoidanceType { NoObstacleAvoidance, LowQualityObstacleAvoidance, MedQualityObstacleAvoidance, GoodQualityObstacleAvoidance, HighQualityObstacleAvoidance }

	public class NavMeshPath
	{
		public Vector3[] corners { get; internal set; } = new Vector3[0];
	}

	public class NavMeshAgent : Behaviour
	{
		static readonly List<NavMeshAgent> agents = new List<NavMeshAgent>();

		Vector3 m_Destination;

		public NavMeshAgent() { agents.Add(this); }

		public float speed { get; set; } = 3.5f;
		public float angularSpeed { get; set; } = 120f;
		public float acceleration { get; set; } = 8f;
		public float stoppingDistance { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int avoidancePriority { get; set; } = 50;
		public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
		public bool updatePosition { get; set; } = true;
		public bool updateRotation { get; set; } = true;
		public bool isStopped { get; set; }
		public bool hasPath { get; private set; }
		public bool pathPending { get { return false; } }
		public Vector3 velocity { get; set; }
		public NavMeshPath path
		{
			get
			{
				NavMeshPath result = new NavMeshPath();
				result.corners = hasPath ? new Vector3[] { transform.position, m_Destination } : new Vector3[] { transform.position };
				return result;
			}
		}
		public float remainingDistance { get { return hasPath ? Vector3.Distance(transform.position, m_Destination) : 0f; } }
		public Vector3 destination { get { return m_Destination; } set { SetDestination(value); } }

		/// <summary>
		/// This always returns true and sets hasPath at once, with no mesh to check, whereas Unity
		/// returns false when the destination cannot be requested.
		/// </summary>
		public bool SetDestination(Vector3 target)
		{
			m_Destination = target;
			hasPath = true;
			return true;
		}
		public void ResetPath() { hasPath = false; velocity = Vector3.zero; }
		public void Stop() { isStopped = true; }
		public void Resume() { isStopped = false; }
		public bool Warp(Vector3 newPosition) { transform.position = newPosition; hasPath = false; return true; }

		// Called once a frame by the engine's loop: turn toward the destination and move at speed.
		internal static void StepAll(float deltaTime)
		{
			agents.RemoveAll(a => a == null);
			foreach (NavMeshAgent agent in agents.ToArray())
				if (agent != null && agent.enabled && agent.gameObject.activeInHierarchy) agent.Step(deltaTime);
		}

		void Step(float deltaTime)
		{
			Vector3 offset = m_Destination - transform.position;
			offset.y = 0f;
			// Unity follows a path planned over the navigation mesh. Here the agent goes in a
			// straight horizontal line, ignoring height, and stops within stoppingDistance or
			// 0.01, whichever is larger.
			if (!hasPath || isStopped || offset.magnitude <= Mathf.Max(stoppingDistance, 0.01f))
			{
				velocity = Vector3.zero;
				return;
			}
			Vector3 direction = offset.normalized;
			if (updateRotation)
				transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(direction), angularSpeed * deltaTime);
			float currentSpeed = Mathf.MoveTowards(velocity.magnitude, speed, acceleration * deltaTime);
			float step = Mathf.Min(currentSpeed * deltaTime, offset.magnitude);
			velocity = direction * currentSpeed;
			if (updatePosition) transform.position += direction * step;
		}
	}
}
