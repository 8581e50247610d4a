// Stand-in for the Unity engine's 2D physics (UnityEngine.Collision2D, ContactPoint2D, RaycastHit2D): what contacts and ray queries report.
namespace UnityEngine
{
	public class Collision2D
	{
		public Collider2D collider { get; internal set; }
		public Collider2D otherCollider { get; internal set; }
		public Rigidbody2D rigidbody { get; internal set; }
		public Rigidbody2D otherRigidbody { get; internal set; }
		public Vector2 relativeVelocity { get; internal set; }
		public ContactPoint2D[] contacts { get; internal set; }
		public int contactCount { get { return contacts == null ? 0 : contacts.Length; } }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public ContactPoint2D GetContact(int index) { return contacts[index]; }
	}

	public struct ContactPoint2D
	{
		public Vector2 point;
		public Vector2 normal;
		public float separation;
		public Collider2D collider;
		public Collider2D otherCollider;
		public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Rigidbody2D otherRigidbody { get { return otherCollider != null ? otherCollider.attachedRigidbody : null; } }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;
		public Vector2 normal;
		public float distance;
		public float fraction;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }

		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}
}
