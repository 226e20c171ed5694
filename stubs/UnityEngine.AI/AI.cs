// Stand-in for UnityEngine.AI: NavMesh, NavMeshAgent, NavMeshHit and NavMeshObstacle. A plain
// stand-in: there is no baked NavMesh, so every point counts as on it (SamplePosition returns the
// point it was given) and an agent walks its transform in a straight line towards its destination.
namespace UnityEngine.AI
{
	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;

		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit();
			hit.position = sourcePosition;
			return true;
		}
	}

	public class NavMeshObstacle : Behaviour
	{
		public bool carving { get; set; }
	}

	public class NavMeshAgent : Behaviour
	{
		public float baseOffset { get; set; }
		public Vector3 desiredVelocity { get; private set; }
		public bool isOnNavMesh { get { return true; } }
		public float speed { get; set; } = 3.5f;
		public float stoppingDistance { get; set; }
		public Vector3 velocity { get; private set; }

		Vector3 target;
		bool has_path;

		// without a path the agent's destination is where it stands, as in Unity
		public Vector3 destination
		{
			get { return has_path ? target : transform.position; }
			set
			{
				target = value;
				has_path = true;
			}
		}

		public void ResetPath()
		{
			has_path = false;
			velocity = desiredVelocity = Vector3.zero;
		}

		public bool Warp(Vector3 newPosition)
		{
			transform.position = newPosition;
			ResetPath();
			return true;
		}

		// each frame: a straight step of speed * deltaTime towards the destination, stopping at
		// stoppingDistance from it, turning to face the way it goes (yaw only) at the engine's
		// default angular speed, 120 degrees a second
		protected internal override void OnEngineFrame()
		{
			Vector3 to = target - transform.position;
			float dist = to.magnitude;
			if (!enabled || !has_path || dist <= stoppingDistance + 0.0001f)
			{
				velocity = desiredVelocity = Vector3.zero;
				return;
			}
			Vector3 dir = to / dist;
			float step = speed * Time.deltaTime;
			transform.position = step >= dist - stoppingDistance ? target - dir * stoppingDistance : transform.position + dir * step;
			velocity = desiredVelocity = dir * speed;
			if (dir.x != 0f || dir.z != 0f)
			{
				Quaternion face = Quaternion.Euler(0f, System.MathF.Atan2(dir.x, dir.z) * Mathf.Rad2Deg, 0f);
				float angle = Quaternion.Angle(transform.rotation, face), turn = 120f * Time.deltaTime;
				transform.rotation = angle <= turn ? face : Quaternion.Slerp(transform.rotation, face, turn / angle);
			}
		}
	}
}
