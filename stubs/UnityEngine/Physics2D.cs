// Stand-in for Unity's 2D physics, plain: gravity and forces on bodies, a hinge joint that keeps the
// offset it had when connected, contact-enter messages for overlapping (swept) boxes, and Raycast.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		public float gravityScale = 1f;
		public float drag;
		public float angularDrag;
		public bool isKinematic;
		public bool simulated = true;
		internal Vector3 lastPosition;
		internal int solvedFrame;

		public Vector2 position { get { return transform.position; } }

		public void AddForce(Vector2 force) { velocity += force * Time.deltaTime; }
		public void AddTorque(float torque) { angularVelocity += torque * Time.deltaTime; }

		internal bool Moving { get { return simulated && !isKinematic; } }

		/// <summary>
		/// Unlike Unity, drag and angularDrag are ignored, angularVelocity never turns the body,
		/// and gravity is a fixed 9.81 downward rather than a configurable setting.
		/// </summary>
		internal void Solve(float dt)
		{
			if (solvedFrame == Time.frameCount || !Moving)
				return;
			solvedFrame = Time.frameCount;
			lastPosition = transform.position;
			foreach (Component c in gameObject.components.ToArray())
				if (c is HingeJoint2D joint && joint.enabled && joint.connectedBody != null)
				{
					joint.connectedBody.Solve(dt);
					transform.position = joint.connectedBody.transform.position + joint.offset;
					velocity = joint.connectedBody.velocity;
					return;
				}
			velocity.y -= 9.81f * gravityScale * dt;
			transform.position = transform.position + (Vector3)(velocity * dt);
		}
	}

	public class HingeJoint2D : Behaviour
	{
		private Rigidbody2D body;
		internal Vector3 offset;

		public Vector2 anchor;
		public Vector2 connectedAnchor;
		public bool useMotor;

		public Rigidbody2D connectedBody
		{
			get { return body; }
			set
			{
				body = value;
				if (value != null)
					offset = transform.position - value.transform.position;
			}
		}
	}

	public class Collider2D : Behaviour
	{
		public Vector2 offset;
		public PhysicsMaterial2D sharedMaterial;

		public Rigidbody2D attachedRigidbody { get { return GetComponent<Rigidbody2D>(); } }
		public virtual Bounds bounds { get { return new Bounds(transform.position + Scaled(offset), Vector3.zero); } }

		internal Vector3 Scaled(Vector2 v) { return new Vector3(v.x * transform.localScale.x, v.y * transform.localScale.y, 0f); }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 s = Scaled(size);
				return new Bounds(transform.position + Scaled(offset), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), 0f));
			}
		}
	}

	public class EdgeCollider2D : Collider2D
	{
		public Vector2[] points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

		public override Bounds bounds
		{
			get
			{
				Bounds b = new Bounds(transform.position + Scaled(offset + points[0]), Vector3.zero);
				foreach (Vector2 p in points)
					b.Encapsulate(new Bounds(transform.position + Scaled(offset + p), Vector3.zero));
				return b;
			}
		}
	}

	public class Collision2D
	{
		public Collider2D collider { get; internal set; }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics2D
	{
		private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

		/// <summary>
		/// The direction is ignored: this stub returns the first enabled collider whose bounds
		/// contain the origin point, while Unity casts a ray along the direction.
		/// </summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
			{
				Bounds b = c.bounds;
				if (c.enabled && origin.x >= b.min.x && origin.x <= b.max.x && origin.y >= b.min.y && origin.y <= b.max.y)
					return new RaycastHit2D { collider = c };
			}
			return new RaycastHit2D();
		}

		internal static void Simulate(float dt)
		{
			Rigidbody2D[] bodies = Object.FindObjectsOfType<Rigidbody2D>();
			foreach (Rigidbody2D body in bodies)
				if (body.Moving)
					body.Solve(dt);
			List<Collider2D> colliders = new List<Collider2D>();
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
				if (c.enabled)
					colliders.Add(c);
			HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
			List<(Collider2D, Collider2D)> entered = new List<(Collider2D, Collider2D)>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider2D a = colliders[i], b = colliders[j];
					Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					bool aMoves = ra != null && ra.Moving, bMoves = rb != null && rb.Moving;
					if ((!aMoves && !bMoves) || ra != null && ra == rb)
						continue;
					if (Swept(a, aMoves).Intersects(Swept(b, bMoves)))
					{
						now.Add((a, b));
						if (!touching.Contains((a, b)) && !touching.Contains((b, a)))
							entered.Add((a, b));
					}
				}
			touching = now;
			foreach ((Collider2D a, Collider2D b) in entered)
			{
				if (a.destroyed || b.destroyed || !a.enabled || !b.enabled)
					continue;
				a.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = b });
				b.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = a });
			}
		}

		private static Bounds Swept(Collider2D c, bool moving)
		{
			Bounds b = c.bounds;
			if (moving)
			{
				Bounds before = b;
				before.center += c.attachedRigidbody.lastPosition - c.transform.position;
				b.Encapsulate(before);
			}
			return new Bounds(new Vector3(b.center.x, b.center.y, 0f), new Vector3(b.size.x, b.size.y, 1f));
		}

		internal static void Clear() { touching.Clear(); }
	}
}
