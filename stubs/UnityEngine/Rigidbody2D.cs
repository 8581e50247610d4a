// Stand-in for the Unity engine's 2D physics (UnityEngine.Rigidbody2D): a body moved by Physics2D at each fixed step.
using System;

namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		public float gravityScale = 1f;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
		public RigidbodyConstraints2D constraints;
		public RigidbodyInterpolation2D interpolation;
		public CollisionDetectionMode2D collisionDetectionMode;
		public bool simulated = true;

		// Pending work for the next step.
		internal Vector2 force;
		internal float torque;
		internal bool hasMoveTarget, hasRotationTarget;
		internal Vector2 moveTarget;
		internal float rotationTarget;

		public bool isKinematic
		{
			get { return bodyType == RigidbodyType2D.Kinematic; }
			set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
		}

		public bool freezeRotation
		{
			get { return (constraints & RigidbodyConstraints2D.FreezeRotation) != 0; }
			set { constraints = value ? constraints | RigidbodyConstraints2D.FreezeRotation : constraints & ~RigidbodyConstraints2D.FreezeRotation; }
		}

		public Vector2 position
		{
			get { return transform.position; }
			set { Vector3 p = transform.position; transform.position = new Vector3(value.x, value.y, p.z); }
		}

		public float rotation
		{
			get { return transform.eulerAngles.z; }
			set { transform.rotation = Quaternion.Euler(0f, 0f, value); }
		}

		// Moment of inertia of the box around the body's solid colliders.
		public float inertia
		{
			// Only a getter here, computed from the bounding box of the solid colliders, unlike
			// Unity, where inertia comes from the collider shapes and can also be set.
			get
			{
				bool any = false; float x0 = 0, y0 = 0, x1 = 0, y1 = 0;
				foreach (Collider2D c in gameObject.GetComponentsInChildren<Collider2D>())
				{
					if (c.isTrigger || !ReferenceEquals(c.attachedRigidbody, this)) continue;
					PShape s = c.GetShape();
					if (!any) { x0 = s.minX; y0 = s.minY; x1 = s.maxX; y1 = s.maxY; any = true; }
					else { x0 = Math.Min(x0, s.minX); y0 = Math.Min(y0, s.minY); x1 = Math.Max(x1, s.maxX); y1 = Math.Max(y1, s.maxY); }
				}
				float w = x1 - x0, h = y1 - y0;
				float i = Math.Max(mass, 1e-4f) * (w * w + h * h) / 12f;
				return i > 1e-6f ? i : Math.Max(mass, 1e-4f);
			}
		}

		public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
		{
			if (mode == ForceMode2D.Impulse) velocity = new Vector2(velocity.x + f.x / Mass, velocity.y + f.y / Mass);
			else force = new Vector2(force.x + f.x, force.y + f.y);
		}

		public void AddTorque(float t, ForceMode2D mode = ForceMode2D.Force)
		{
			if (mode == ForceMode2D.Impulse) angularVelocity += t / inertia * Mathf.Rad2Deg;
			else torque += t;
		}

		public void MovePosition(Vector2 p) { moveTarget = p; hasMoveTarget = true; }
		public void MoveRotation(float angle) { rotationTarget = angle; hasRotationTarget = true; }
		/// <summary>
		/// Sleep does nothing here, and IsSleeping is always false and IsAwake always true, unlike
		/// Unity, where a body put to sleep reports sleeping until it is woken.
		/// </summary>
		public void Sleep() { }
		public void WakeUp() { }
		public bool IsSleeping() { return false; }
		public bool IsAwake() { return true; }
		public bool IsTouching(Collider2D other) { return Physics2D.Touching(this, null, other); }

		internal float Mass { get { return mass > 1e-4f ? mass : 1e-4f; } }
	}
}
