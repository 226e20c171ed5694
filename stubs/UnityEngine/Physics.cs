// Stand-in for UnityEngine's physics module: Collider and its kinds, Rigidbody, Collision and the
// Physics queries. A plain stand-in: physics is not simulated beyond motion (each fixed step a
// non-kinematic Rigidbody moves by its velocity and turns by its angular velocity; no gravity, no
// collision response), and queries answer from the enabled colliders that exist, by their bounds (a
// world box, rotation ignored). Trigger and collision messages come from the host, not from here.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CollisionDetectionMode { Discrete = 0, ContinuousDynamic = 2, ContinuousSpeculative = 3 }

	public enum ForceMode { Force = 0, Impulse = 1 }

	public enum RigidbodyInterpolation { None = 0, Interpolate = 1 }

	public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		// set by the host on trigger volumes; QueryTriggerInteraction.Ignore skips them
		public bool isTrigger;

		// the world box; a bare collider is a point at its transform
		public Bounds bounds { get { return f_bounds(); } }

		internal virtual Bounds f_bounds()
		{
			return new Bounds(transform.position, Vector3.zero);
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float dist;
			if (!f_ray(ray, maxDistance, out dist)) return false;
			hitInfo.collider = this;
			hitInfo.point = ray.GetPoint(dist);
			return true;
		}

		// the distance along the ray to where it enters the box, 0 when it starts inside
		internal bool f_ray(Ray ray, float max_dist, out float dist)
		{
			bool hit = bounds.IntersectRay(ray, out dist) && dist <= max_dist;
			dist = System.MathF.Max(dist, 0f);
			return hit;
		}

		// the sphere touches the box when the box's nearest point lies within the radius
		internal bool f_sphere(Vector3 pos, float radius)
		{
			return bounds.SqrDistance(pos) <= radius * radius;
		}

		// the object's scale made positive, and a centre offset moved into the world (rotation ignored)
		internal Vector3 f_scale()
		{
			Vector3 s = transform.lossyScale;
			return new Vector3(System.MathF.Abs(s.x), System.MathF.Abs(s.y), System.MathF.Abs(s.z));
		}

		internal Vector3 f_center(Vector3 center)
		{
			return transform.position + Vector3.Scale(center, transform.lossyScale);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);
		internal Vector3 center;

		internal override Bounds f_bounds()
		{
			return new Bounds(f_center(center), Vector3.Scale(size, f_scale()));
		}
	}

	public class SphereCollider : Collider
	{
		internal float radius = 0.5f;
		internal Vector3 center;

		internal override Bounds f_bounds()
		{
			Vector3 s = f_scale();
			float d = 2f * radius * System.MathF.Max(s.x, System.MathF.Max(s.y, s.z));
			return new Bounds(f_center(center), new Vector3(d, d, d));
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		internal float radius = 0.5f;
		internal float height = 2f;
		// the axis the capsule runs along: 0 x, 1 y, 2 z
		internal int direction = 1;

		internal override Bounds f_bounds()
		{
			float l = System.MathF.Max(height, 2f * radius), d = 2f * radius;
			return new Bounds(f_center(center), Vector3.Scale(new Vector3(direction == 0 ? l : d, direction == 1 ? l : d, direction == 2 ? l : d), f_scale()));
		}
	}

	public class WheelCollider : Collider
	{
		public float motorTorque { get; set; }
		// the engine's default radius
		const float radius = 0.5f;
		// the wheel turns with its body's speed along it
		public float rpm { get; internal set; }
		public float steerAngle { get; set; }

		// one fixed step on the ground: the motor's torque pushes the body (unit mass) along the
		// wheel's heading, and the wheel rolls at the body's speed along it
		internal void f_roll(float dt)
		{
			Rigidbody body = GetComponentInParent<Rigidbody>();
			if (body == null || body.isKinematic) return;
			Vector3 heading = Quaternion.AngleAxis(steerAngle, transform.up) * transform.forward;
			body.velocity += heading * (motorTorque / radius * dt);
			rpm = Vector3.Dot(body.velocity, heading) / (2f * System.MathF.PI * radius) * 60f;
		}

		public void GetWorldPose(out Vector3 pos, out Quaternion quat)
		{
			pos = transform.position;
			quat = transform.rotation;
		}
	}

	public class Rigidbody : Component
	{
		public float angularDrag { get; set; } = 0.05f;
		public Vector3 angularVelocity { get; set; }
		public Vector3 centerOfMass { get; set; }
		public CollisionDetectionMode collisionDetectionMode { get; set; }
		public float drag { get; set; }
		public Vector3 inertiaTensor { get; set; } = new Vector3(1f, 1f, 1f);
		public RigidbodyInterpolation interpolation { get; set; }
		public bool isKinematic { get; set; }
		public Vector3 velocity { get; set; }

		// unit mass: an impulse is a change of velocity, a force acts for one fixed step
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			velocity += f_change(force, mode);
		}

		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			angularVelocity += f_change(torque, mode);
		}

		static Vector3 f_change(Vector3 v, ForceMode mode)
		{
			return mode == ForceMode.Impulse ? v : v * Time.fixedDeltaTime;
		}

		public void ResetInertiaTensor()
		{
			inertiaTensor = new Vector3(1f, 1f, 1f);
		}

		public void WakeUp()
		{
		}

		// one fixed step of motion: the engine runs it after FixedUpdate for each body that is not kinematic
		internal void f_move(float dt)
		{
			if (isKinematic) return;
			transform.position += velocity * dt;
			float angle = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
			if (angle > 0f) transform.rotation = Quaternion.AngleAxis(angle, angularVelocity) * transform.rotation;
		}
	}

	public class Collision
	{
		public Vector3 relativeVelocity { get; }
		public Transform transform { get; }

		// the host delivers one with OnCollisionEnter
		public Collision(Transform transform, Vector3 relativeVelocity)
		{
			this.transform = transform;
			this.relativeVelocity = relativeVelocity;
		}
	}

	public static class Physics
	{
		// recorded only; the queries below do not read it
		internal static readonly bool[,] ignored_layers = new bool[32, 32];

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			ignored_layers[layer1, layer2] = ignore;
			ignored_layers[layer2, layer1] = ignore;
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask = -1, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			foreach (Collider col in f_colliders(layerMask, queryTriggerInteraction))
			{
				if (col.f_sphere(position, radius)) return true;
			}
			return false;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider col in f_colliders(layerMask, QueryTriggerInteraction.UseGlobal))
			{
				if (col.f_sphere(position, radius)) list.Add(col);
			}
			return list.ToArray();
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			RaycastHit hit;
			return Linecast(start, end, out hit, layerMask, queryTriggerInteraction);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask, queryTriggerInteraction);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
		}

		// the nearest collider whose box the ray enters within maxDistance
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			hitInfo = new RaycastHit();
			Ray ray = new Ray(origin, direction);
			Collider best = null;
			float best_dist = 0f;
			foreach (Collider col in f_colliders(layerMask, queryTriggerInteraction))
			{
				float dist;
				if (col.f_ray(ray, maxDistance, out dist) && ((object)best == null || dist < best_dist))
				{
					best = col;
					best_dist = dist;
				}
			}
			if ((object)best == null) return false;
			hitInfo.collider = best;
			hitInfo.point = ray.GetPoint(best_dist);
			return true;
		}

		// enabled colliders on active objects in the mask; triggers count unless told to ignore them
		static IEnumerable<Collider> f_colliders(int mask, QueryTriggerInteraction qti)
		{
			foreach (GameObject go in GameObject.live)
			{
				if (!go.activeInHierarchy || (mask & (1 << go.layer)) == 0) continue;
				foreach (Component comp in go.components)
				{
					Collider col = comp as Collider;
					if ((object)col != null && col.enabled && !(col.isTrigger && qti == QueryTriggerInteraction.Ignore)) yield return col;
				}
			}
		}
	}
}
