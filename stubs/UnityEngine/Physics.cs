// Stand-in for UnityEngine's physics (Collider, BoxCollider, Rigidbody, Physics, Ray, RaycastHit, LayerMask): colliders are world-space boxes; triggers and raycasts, and bodies that fall onto the solid colliders below them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] bool m_IsTrigger;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

		// The Rigidbody on this object or the nearest parent, which Unity moves this collider with.
		internal Rigidbody attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody>(); } }

		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			WorldBox(transform.position, transform.rotation, out Vector3 min, out Vector3 max);
			return new Vector3(Math.Clamp(position.x, min.x, max.x), Math.Clamp(position.y, min.y, max.y), Math.Clamp(position.z, min.z, max.z));
		}

		// The local box this collider fills: centre and half size, before the transform's scale.
		internal virtual void LocalBox(out Vector3 center, out Vector3 halfSize)
		{
			center = Vector3.zero;
			halfSize = Vector3.one * 0.5f;
		}

		// The world-space box that holds the collider when its object is at position with rotation.
		internal void WorldBox(Vector3 position, Quaternion rotation, out Vector3 min, out Vector3 max)
		{
			LocalBox(out Vector3 center, out Vector3 half);
			Vector3 scale = transform.lossyScale;
			scale = new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z));
			Vector3 worldCenter = position + rotation * Vector3.Scale(center, transform.lossyScale);
			// A rotated box is held by the box of its three rotated half-axes.
			Vector3 ax = rotation * new Vector3(half.x * scale.x, 0, 0);
			Vector3 ay = rotation * new Vector3(0, half.y * scale.y, 0);
			Vector3 az = rotation * new Vector3(0, 0, half.z * scale.z);
			var extent = new Vector3(
				Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
				Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
				Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
			min = worldCenter - extent;
			max = worldCenter + extent;
		}
	}

	public class BoxCollider : Collider
	{
		[SerializeField] Vector3 m_Center;
		[SerializeField] Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		internal override void LocalBox(out Vector3 center, out Vector3 halfSize)
		{
			center = m_Center;
			halfSize = m_Size * 0.5f;
		}
	}

	public enum ForceMode { Impulse = 1 }

	// Moves by its velocity, which gravity pulls down when the body uses it; no rotation, and no collisions but the
	// one that stops it: a move down ends on top of the first static solid collider (not a trigger, on no body: the
	// ground) under its own colliders' centre, so a body that starts a little into the ground is set on it.
	public class Rigidbody : Component
	{
		static readonly Vector3 s_gravity = new Vector3(0, -9.81f, 0);

		[SerializeField] float m_Mass = 1.0f;
		[SerializeField] bool m_UseGravity = true;
		Vector3 m_velocity, m_angularVelocity;

		public float mass { get { return m_Mass; } }
		public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
		public Vector3 velocity { get { return m_velocity; } set { m_velocity = value; } }
		public Vector3 angularVelocity { get { return m_angularVelocity; } set { m_angularVelocity = value; } }

		// Only the velocity changes: an impulse divided by the mass.
		public void AddForce(Vector3 force, ForceMode mode) { m_velocity += force / m_Mass; }

		// One physics step of dt seconds over the static solid colliders' world boxes.
		internal void Step(float dt, List<(Vector3 min, Vector3 max)> solids)
		{
			if (m_UseGravity) m_velocity += s_gravity * dt;
			Vector3 move = m_velocity * dt;
			if (move == Vector3.zero) return;
			if (move.y < 0.0f)
			{
				// The box that holds its own colliders, or its position when it has none.
				var min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
				Vector3 max = -min;
				foreach (Collider c in gameObject.GetComponentsInChildren<Collider>())
				{
					if (!c.enabled || c.attachedRigidbody != this) continue;
					c.WorldBox(c.transform.position, c.transform.rotation, out Vector3 cmin, out Vector3 cmax);
					min = new Vector3(Math.Min(min.x, cmin.x), Math.Min(min.y, cmin.y), Math.Min(min.z, cmin.z));
					max = new Vector3(Math.Max(max.x, cmax.x), Math.Max(max.y, cmax.y), Math.Max(max.z, cmax.z));
				}
				if (min.y > max.y) min = max = transform.position;
				bool landed = false;
				foreach (var s in solids)
					if (s.max.y <= (min.y + max.y) * 0.5f && min.y + move.y <= s.max.y && s.min.x <= max.x && min.x <= s.max.x
						&& s.min.z <= max.z && min.z <= s.max.z)
					{
						// On the highest of those it reaches.
						move.y = landed ? Math.Max(move.y, s.max.y - min.y) : s.max.y - min.y;
						landed = true;
					}
				if (landed) m_velocity = Vector3.zero;
			}
			transform.position += move;
		}
	}

	public struct Ray
	{
		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}

		public Vector3 origin { get; }
		public Vector3 direction { get; }
		public Vector3 GetPoint(float distance) { return origin + direction * distance; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public struct LayerMask
	{
		// Unity's built-in layers; any other name gets the next free user layer (8 and up) the first time it is asked for.
		static readonly List<string> s_layers = new List<string>
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
		};

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames)
			{
				if (!s_layers.Contains(n)) s_layers.Add(n);
				mask |= 1 << s_layers.IndexOf(n);
			}
			return mask;
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		// The trigger pairs that overlapped in the last step.
		static HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>(new PairComparer());

		static Physics() { EngineHost.OnReset += () => s_touching.Clear(); }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			bool found = false;
			foreach (RaycastHit hit in RaycastAll(ray, maxDistance))
				if (!found || hit.distance < hitInfo.distance)
				{
					hitInfo = hit;
					found = true;
				}
			return found;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in LiveColliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				c.WorldBox(c.transform.position, c.transform.rotation, out Vector3 min, out Vector3 max);
				if (RayBox(ray, min, max, out float distance) && distance <= maxDistance)
					hits.Add(new RaycastHit { collider = c, distance = distance, point = ray.GetPoint(distance) });
			}
			return hits.ToArray();
		}

		// The shortest move (direction and distance) that takes colliderA, placed at positionA, out of colliderB: boxes only, rotations bound into them.
		public static bool ComputePenetration(Collider colliderA, Vector3 positionA, Quaternion rotationA, Collider colliderB, Vector3 positionB, Quaternion rotationB,
			out Vector3 direction, out float distance)
		{
			direction = Vector3.zero;
			distance = 0.0f;
			if (colliderA == null || colliderB == null) return false;
			colliderA.WorldBox(positionA, rotationA, out Vector3 minA, out Vector3 maxA);
			colliderB.WorldBox(positionB, rotationB, out Vector3 minB, out Vector3 maxB);
			float best = float.PositiveInfinity;
			for (int axis = 0; axis < 3; axis++)
			{
				float overlap = Math.Min(Get(maxA, axis), Get(maxB, axis)) - Math.Max(Get(minA, axis), Get(minB, axis));
				if (overlap <= 0.0f) return false;
				if (overlap >= best) continue;
				best = overlap;
				// Out through the nearer side of B.
				float centerA = (Get(minA, axis) + Get(maxA, axis)) * 0.5f, centerB = (Get(minB, axis) + Get(maxB, axis)) * 0.5f;
				direction = Vector3.zero;
				direction = Set(direction, axis, centerA >= centerB ? 1.0f : -1.0f);
			}
			distance = best;
			return true;
		}

		// Called by the engine once a frame: the bodies move, then OnTriggerEnter / OnTriggerStay / OnTriggerExit for the
		// overlapping pairs where one side is a trigger.
		internal static void Step()
		{
			List<Collider> colliders = LiveColliders().ToList();
			var solids = new List<(Vector3, Vector3)>();
			foreach (Collider c in colliders.Where(c => !c.isTrigger && c.attachedRigidbody == null))
			{
				c.WorldBox(c.transform.position, c.transform.rotation, out Vector3 min, out Vector3 max);
				solids.Add((min, max));
			}
			foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>()) body.Step(Time.deltaTime, solids);

			var boxes = new (Vector3 min, Vector3 max)[colliders.Count];
			for (int i = 0; i < colliders.Count; i++)
			{
				colliders[i].WorldBox(colliders[i].transform.position, colliders[i].transform.rotation, out Vector3 min, out Vector3 max);
				boxes[i] = (min, max);
			}

			var now = new HashSet<(Collider, Collider)>(new PairComparer());
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					if (a.gameObject == b.gameObject || !Overlap(boxes[i], boxes[j])) continue;
					// Parts of one body do not touch each other.
					Rigidbody ra = a.attachedRigidbody;
					if (ra != null && ra == b.attachedRigidbody) continue;
					now.Add(Ordered(a, b));
				}

			HashSet<(Collider, Collider)> before = s_touching;
			s_touching = now;
			foreach (var pair in now.ToList())
				Send(pair, before.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach (var pair in before.Where(p => !now.Contains(p)).ToList())
				Send(pair, "OnTriggerExit");
		}

		static IEnumerable<Collider> LiveColliders() { return Object.FindObjectsOfType<Collider>().Where(c => c.enabled); }

		static void Send((Collider a, Collider b) pair, string message)
		{
			Send(pair.a, pair.b, message);
			Send(pair.b, pair.a, message);
		}

		// To the collider's object and, when it is another object, to the body it belongs to; disabled scripts get it too, as in Unity.
		static void Send(Collider to, Collider other, string message)
		{
			if (to == null || !to.gameObject.activeInHierarchy) return;
			to.gameObject.Send(message, other);
			Rigidbody body = to.attachedRigidbody;
			if (body != null && body.gameObject != to.gameObject && body.gameObject.activeInHierarchy)
				body.gameObject.Send(message, other);
		}

		static (Collider, Collider) Ordered(Collider a, Collider b) { return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a); }

		static bool Overlap((Vector3 min, Vector3 max) a, (Vector3 min, Vector3 max) b)
		{
			return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y && a.min.z <= b.max.z && b.min.z <= a.max.z;
		}

		// Slab test; a ray that starts inside a box does not hit it, as in Unity.
		static bool RayBox(Ray ray, Vector3 min, Vector3 max, out float distance)
		{
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			distance = 0.0f;
			for (int axis = 0; axis < 3; axis++)
			{
				float o = Get(ray.origin, axis), d = Get(ray.direction, axis), lo = Get(min, axis), hi = Get(max, axis);
				if (Math.Abs(d) < 1e-8f)
				{
					if (o < lo || o > hi) return false;
					continue;
				}
				float t1 = (lo - o) / d, t2 = (hi - o) / d;
				if (t1 > t2) (t1, t2) = (t2, t1);
				near = Math.Max(near, t1);
				far = Math.Min(far, t2);
				if (near > far) return false;
			}
			if (near < 0.0f) return false;
			distance = near;
			return true;
		}

		static float Get(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }
		static Vector3 Set(Vector3 v, int axis, float value)
		{
			if (axis == 0) v.x = value; else if (axis == 1) v.y = value; else v.z = value;
			return v;
		}

		sealed class PairComparer : IEqualityComparer<(Collider, Collider)>
		{
			public bool Equals((Collider, Collider) x, (Collider, Collider) y) { return ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2); }
			public int GetHashCode((Collider, Collider) p) { return HashCode.Combine(RuntimeHelpers.GetHashCode(p.Item1), RuntimeHelpers.GetHashCode(p.Item2)); }
		}
	}
}
