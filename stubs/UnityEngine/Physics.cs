// Stand-in for Unity's physics: rigidbodies integrate gravity, velocity and forces; axis-aligned colliders give raycasts and trigger enters.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force,
		Acceleration,
		Impulse,
		VelocityChange
	}

	public class Rigidbody : Component
	{
		public float mass = 1f;
		public float angularDrag = 0.05f;
		public bool isKinematic;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		[NonSerialized] Vector3 acceleration;
		[NonSerialized] Vector3 angularAcceleration;
		[NonSerialized] Vector3? moveTo;

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public void MovePosition(Vector3 p) { moveTo = p; }

		public void AddForce(Vector3 force, ForceMode mode) { Apply(force, mode, ref acceleration, ref velocity); }

		public void AddForce(float x, float y, float z, ForceMode mode) { AddForce(new Vector3(x, y, z), mode); }
		public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.rotation * force, mode); }
		public void AddRelativeForce(float x, float y, float z, ForceMode mode) { AddRelativeForce(new Vector3(x, y, z), mode); }

		// Inertia is taken as the mass.
		public void AddTorque(Vector3 torque, ForceMode mode) { Apply(torque, mode, ref angularAcceleration, ref angularVelocity); }

		// A force or torque by its mode: per mass or not, held for the step or applied at once.
		void Apply(Vector3 amount, ForceMode mode, ref Vector3 accelerationOf, ref Vector3 velocityOf)
		{
			// Kinematic bodies ignore every force and torque, as in Unity.
			if (isKinematic)
			{
				return;
			}
			switch (mode)
			{
				case ForceMode.Force: accelerationOf += amount / mass; break;
				case ForceMode.Acceleration: accelerationOf += amount; break;
				case ForceMode.Impulse: velocityOf += amount / mass; break;
				default: velocityOf += amount; break;
			}
		}

		public void AddTorque(float x, float y, float z, ForceMode mode) { AddTorque(new Vector3(x, y, z), mode); }
		public void AddRelativeTorque(Vector3 torque, ForceMode mode) { AddTorque(transform.rotation * torque, mode); }
		public void AddRelativeTorque(float x, float y, float z, ForceMode mode) { AddRelativeTorque(new Vector3(x, y, z), mode); }

		internal void Step(float dt)
		{
			if (moveTo.HasValue)
			{
				transform.position = moveTo.Value;
				moveTo = null;
			}
			if (!isKinematic)
			{
				velocity += (Physics.gravity + acceleration) * dt;
				angularVelocity += angularAcceleration * dt;
				angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
				if (angularVelocity.magnitude > 7f)
				{
					angularVelocity = angularVelocity.normalized * 7f;
				}
				transform.position += velocity * dt;
				float w = angularVelocity.magnitude;
				if (w > 0f)
				{
					transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
				}
			}
			acceleration = Vector3.zero;
			angularAcceleration = Vector3.zero;
			SpringJoint joint = (SpringJoint)gameObject.Find(typeof(SpringJoint));
			if (joint != null && !isKinematic)
			{
				joint.Hold(this);
			}
		}
	}

	public class SpringJoint : Component
	{
		public Vector3 anchor;
		public Vector3 connectedAnchor;
		public float maxDistance;

		// Taken as a rope: the anchor stays within maxDistance of connectedAnchor (world space, no connected body).
		internal void Hold(Rigidbody rb)
		{
			Vector3 d = transform.TransformPoint(anchor) - connectedAnchor;
			float m = d.magnitude;
			if (m > maxDistance && m > 0f)
			{
				Vector3 n = d / m;
				transform.position -= n * (m - maxDistance);
				float outward = Vector3.Dot(rb.velocity, n);
				if (outward > 0f)
				{
					rb.velocity -= n * outward;
				}
			}
		}
	}

	public class Collider : Behaviour
	{
		public bool isTrigger;

		internal virtual Vector3 Extents() { return Vector3.zero; }
		internal virtual Vector3 Center() { return Vector3.zero; }

		// World axis-aligned box around the shape, rotation and scale included.
		internal Bounds WorldBounds()
		{
			Transform t = transform;
			Vector3 e = Vector3.Scale(Extents(), t.lossyScale);
			Quaternion r = t.rotation;
			Vector3 ax = r * new Vector3(e.x, 0f, 0f), ay = r * new Vector3(0f, e.y, 0f), az = r * new Vector3(0f, 0f, e.z);
			Vector3 w = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
			return new Bounds(t.TransformPoint(Center()), w * 2f);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override Vector3 Extents() { return size * 0.5f; }
		internal override Vector3 Center() { return center; }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override Vector3 Extents() { return Vector3.one * radius; }
		internal override Vector3 Center() { return center; }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;

		internal override Vector3 Extents()
		{
			Vector3 e = Vector3.one * radius;
			float h = Math.Max(height / 2f, radius);
			if (direction == 0)
			{
				e.x = h;
			}
			else if (direction == 1)
			{
				e.y = h;
			}
			else
			{
				e.z = h;
			}
			return e;
		}

		internal override Vector3 Center() { return center; }
	}

	public class Collider2D : Behaviour
	{
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;

		public Transform transform
		{
			get
			{
				if (collider == null)
				{
					return null;
				}
				Rigidbody rb = Physics.Body(collider);
				return rb != null ? rb.transform : collider.transform;
			}
		}
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

		internal static Rigidbody Body(Collider c)
		{
			for (Transform t = c.transform; t != null; t = t.parent)
			{
				Rigidbody rb = (Rigidbody)t.gameObject.Find(typeof(Rigidbody));
				if (rb != null)
				{
					return rb;
				}
			}
			return null;
		}

		static List<Collider> Live()
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (c.enabled)
				{
					list.Add(c);
				}
			}
			return list;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Vector3 d = direction.normalized;
			float best = maxDistance;
			// Every shape is tested as its world axis-aligned box, so spheres and capsules are hit
			// at their box corners, unlike Unity, which tests the real shape. Because near starts
			// at 0, a ray whose origin lies inside a box hits it at distance 0, while Unity does
			// not detect colliders that contain the origin.
			foreach (Collider c in Live())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0)
				{
					continue;
				}
				Bounds b = c.WorldBounds();
				float near = 0f, far = best;
				bool hit = Slab(origin.x, d.x, b.min.x, b.max.x, ref near, ref far) && Slab(origin.y, d.y, b.min.y, b.max.y, ref near, ref far) && Slab(origin.z, d.z, b.min.z, b.max.z, ref near, ref far);
				if (hit && (hitInfo.collider == null || near < best))
				{
					best = near;
					hitInfo.collider = c;
					hitInfo.distance = near;
					hitInfo.point = origin + d * near;
				}
			}
			return hitInfo.collider != null;
		}

		static bool Slab(float o, float d, float lo, float hi, ref float near, ref float far)
		{
			if (Math.Abs(d) < 1e-8f)
			{
				return o >= lo && o <= hi;
			}
			float t1 = (lo - o) / d, t2 = (hi - o) / d;
			near = Math.Max(near, Math.Min(t1, t2));
			far = Math.Min(far, Math.Max(t1, t2));
			return near <= far;
		}

		// One fixed step: moves the bodies, then sends OnTriggerEnter for pairs that began to touch.
		internal static void Step(float dt)
		{
			foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
			{
				rb.Step(dt);
			}
			List<Collider> all = Live();
			Rigidbody[] bodies = all.ConvertAll(Body).ToArray();
			Bounds[] boxes = all.ConvertAll(c => c.WorldBounds()).ToArray();
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < all.Count; i++)
			{
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					// Only pairs with a trigger are checked, and no contacts are resolved, so
					// bodies pass through solid colliders, unlike Unity, which stops them and
					// sends OnCollisionEnter.
					if (!(a.isTrigger || b.isTrigger) || (bodies[i] == null && bodies[j] == null) || bodies[i] == bodies[j] && bodies[i] != null)
					{
						continue;
					}
					Bounds ba = boxes[i], bb = boxes[j];
					if (ba.min.x <= bb.max.x && bb.min.x <= ba.max.x && ba.min.y <= bb.max.y && bb.min.y <= ba.max.y && ba.min.z <= bb.max.z && bb.min.z <= ba.max.z)
					{
						KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(a, b);
						now.Add(pair);
						if (!touching.Contains(pair))
						{
							Enter(a, bodies[i], b);
							Enter(b, bodies[j], a);
						}
					}
				}
			}
			// Pairs that stop touching are simply dropped, with no OnTriggerExit or OnTriggerStay,
			// unlike Unity, which sends both.
			touching = now;
		}

		// The message goes to the collider's object and to its rigidbody's object when that is another one.
		static void Enter(Collider c, Rigidbody body, Collider other)
		{
			c.gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
			if (body != null && body.gameObject != c.gameObject)
			{
				body.gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
			}
		}

		internal static void Reset()
		{
			touching.Clear();
			gravity = new Vector3(0f, -9.81f, 0f);
		}
	}
}
