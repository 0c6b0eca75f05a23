// Stand-in for the Unity 4 engine (UnityEngine): small 2D physics (bodies under gravity, a spring joint, trigger overlaps of boxes).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Moves its object's transform (x, y) each fixed step unless kinematic.</summary>
	public sealed class Rigidbody2D : Component
	{
		bool m_IsKinematic;
		float m_GravityScale = 1f;
		float m_Mass = 1f;
		Vector2 m_Velocity;

		/// <summary>A kinematic body is not moved by the world; it is left at rest.</summary>
		public bool isKinematic
		{
			get { return m_IsKinematic; }
			set { m_IsKinematic = value; if (value) m_Velocity = Vector2.zero; }
		}
		public float gravityScale { get { return m_GravityScale; } set { m_GravityScale = value; } }
		public float mass { get { return m_Mass; } set { m_Mass = value; } }
		public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

		/// <summary>The transform's x and y; setting it keeps the transform's z.</summary>
		public Vector2 position
		{
			get { return transform.position; }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}
	}

	public class Collider2D : Behaviour
	{
		bool m_IsTrigger;

		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

		/// <summary>World box of the shape; a zero box at the position for a collider without one.</summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public sealed class BoxCollider2D : Collider2D
	{
		Vector2 m_Size = Vector2.one;
		Vector2 m_Center;

		public Vector2 size { get { return m_Size; } set { m_Size = value; } }
		/// <summary>Offset of the box from the transform, in local space.</summary>
		public Vector2 center { get { return m_Center; } set { m_Center = value; } }

		public override Bounds bounds
		{
			get { return WorldBox.Of(transform, new Bounds(m_Center, new Vector3(m_Size.x, m_Size.y, 0f))); }
		}
	}

	public class Joint2D : Behaviour
	{
	}

	/// <summary>
	/// Pulls its body's origin toward connectedAnchor (a world point: no connected body) so that they
	/// are distance apart, as a damped spring of the given frequency (Hz) and damping ratio.
	/// </summary>
	public sealed class SpringJoint2D : Joint2D
	{
		Vector2 m_ConnectedAnchor;
		float m_Distance = 1f;
		float m_Frequency = 10f;
		float m_DampingRatio;

		public Vector2 connectedAnchor { get { return m_ConnectedAnchor; } set { m_ConnectedAnchor = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
		public float frequency { get { return m_Frequency; } set { m_Frequency = value; } }
		public float dampingRatio { get { return m_DampingRatio; } set { m_DampingRatio = value; } }

		internal Vector2 Force(Rigidbody2D body)
		{
			Vector2 d = (Vector2)transform.position - m_ConnectedAnchor;
			float length = d.magnitude;
			if (length < 1e-6f) return Vector2.zero;
			Vector2 n = d / length;
			float omega = 2f * Mathf.PI * m_Frequency;
			float k = body.mass * omega * omega, c = 2f * body.mass * m_DampingRatio * omega;
			float along = body.velocity.x * n.x + body.velocity.y * n.y;
			return n * -(k * (length - m_Distance) + c * along);
		}
	}

	/// <summary>The 2D physics step the engine runs after each FixedUpdate.</summary>
	internal static class Physics2DWorld
	{
		const float Gravity = -9.81f;

		sealed class Pair
		{
			public Collider2D a, b;
			public Pair(Collider2D a, Collider2D b) { this.a = a; this.b = b; }
			public bool Same(Pair o) { return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b) || ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a); }
		}

		static List<Pair> s_Touching = new List<Pair>();

		/// <summary>
		/// Integrates every non-kinematic body (gravity, its enabled spring joint), then sends
		/// OnTriggerEnter2D/OnTriggerExit2D(other) to both objects of each pair of enabled colliders,
		/// one of them a trigger, whose boxes start or stop overlapping. A pair whose collider is
		/// disabled, deactivated or destroyed stops overlapping.
		/// </summary>
		internal static void Step(float dt)
		{
			foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
			{
				if (body.isKinematic) continue;
				Vector2 accel = new Vector2(0f, Gravity * body.gravityScale);
				SpringJoint2D spring = body.GetComponent<SpringJoint2D>();
				if (spring != null && spring.enabled && body.mass > 0f) accel = accel + spring.Force(body) / body.mass;
				body.velocity = body.velocity + accel * dt;
				body.position = body.position + body.velocity * dt;
			}

			List<Collider2D> live = new List<Collider2D>();
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
				if (c.enabled) live.Add(c);
			List<Pair> now = new List<Pair>();
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider2D a = live[i], b = live[j];
					if ((a.isTrigger || b.isTrigger) && !ReferenceEquals(a.gameObject, b.gameObject) && Overlap2D(a.bounds, b.bounds))
						now.Add(new Pair(a, b));
				}

			List<Pair> before = s_Touching;
			s_Touching = now;
			foreach (Pair p in before)
				if (!Contains(now, p))
				{
					if (live.Contains(p.a)) Send(p.a, "OnTriggerExit2D", p.b);
					if (live.Contains(p.b)) Send(p.b, "OnTriggerExit2D", p.a);
				}
			foreach (Pair p in now)
				if (!Contains(before, p))
				{
					Send(p.a, "OnTriggerEnter2D", p.b);
					Send(p.b, "OnTriggerEnter2D", p.a);
				}
		}

		/// <summary>For the host's Reset: forgets every overlap.</summary>
		internal static void Clear() { s_Touching = new List<Pair>(); }

		/// <summary>2D physics ignores z: boxes at different depths overlap when their x and y ranges do.</summary>
		static bool Overlap2D(Bounds a, Bounds b)
		{
			return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y;
		}

		static bool Contains(List<Pair> pairs, Pair p)
		{
			foreach (Pair q in pairs) if (q.Same(p)) return true;
			return false;
		}

		static void Send(Collider2D to, string message, Collider2D other)
		{
			to.gameObject.SendMessage(message, other);
		}
	}
}
