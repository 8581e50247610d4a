// Stand-in for the Unity engine's 2D physics (UnityEngine.Collider2D and its shapes): each shape is taken as the world box around it, circles as circles.
using System;

namespace UnityEngine
{
	// A collider's world shape: an axis-aligned box, or a circle (with its box).
	internal struct PShape
	{
		public bool circle;
		public float cx, cy, r;
		public float minX, minY, maxX, maxY;

		public static PShape Box(float x0, float y0, float x1, float y1)
		{
			return new PShape { minX = x0, minY = y0, maxX = x1, maxY = y1, cx = (x0 + x1) * 0.5f, cy = (y0 + y1) * 0.5f };
		}

		public static PShape Circle(float x, float y, float r)
		{
			return new PShape { circle = true, cx = x, cy = y, r = r, minX = x - r, minY = y - r, maxX = x + r, maxY = y + r };
		}
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;

		public Rigidbody2D attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					foreach (Component c in t.gameObject.components)
						if (c is Rigidbody2D rb && rb != null) return rb;
				return null;
			}
		}

		public Bounds bounds
		{
			get
			{
				PShape s = GetShape();
				return new Bounds(new Vector3((s.minX + s.maxX) * 0.5f, (s.minY + s.maxY) * 0.5f, transform.position.z),
					new Vector3(s.maxX - s.minX, s.maxY - s.minY, 0f));
			}
		}

		public bool OverlapPoint(Vector2 point) { return Physics2D.Overlaps(GetShape(), PShape.Box(point.x, point.y, point.x, point.y), 0f); }
		public bool IsTouching(Collider2D other) { return Physics2D.Touching(null, this, other); }

		internal virtual PShape GetShape() { return PointShape(); }

		PShape PointShape()
		{
			Vector3 p = transform.TransformPoint(new Vector3(offset.x, offset.y, 0f));
			return PShape.Box(p.x, p.y, p.x, p.y);
		}

		// World box around local points (plus offset) moved by the object's transform.
		internal PShape AroundPoints(ReadOnlySpan<Vector2> pts)
		{
			if (pts.Length == 0) return PointShape();
			float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
			Transform t = transform;
			foreach (Vector2 q in pts)
			{
				Vector3 w = t.TransformPoint(new Vector3(q.x + offset.x, q.y + offset.y, 0f));
				x0 = Math.Min(x0, w.x); y0 = Math.Min(y0, w.y); x1 = Math.Max(x1, w.x); y1 = Math.Max(y1, w.y);
			}
			return PShape.Box(x0, y0, x1, y1);
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1f, 1f);

		internal override PShape GetShape()
		{
			float hx = size.x * 0.5f, hy = size.y * 0.5f;
			Span<Vector2> c = stackalloc Vector2[4];
			c[0] = new Vector2(-hx, -hy); c[1] = new Vector2(hx, -hy); c[2] = new Vector2(hx, hy); c[3] = new Vector2(-hx, hy);
			return AroundPoints(c);
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal override PShape GetShape()
		{
			Vector3 c = transform.TransformPoint(new Vector3(offset.x, offset.y, 0f));
			Vector3 s = transform.lossyScale;
			return PShape.Circle(c.x, c.y, Math.Abs(radius) * Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

		/// <summary>
		/// In this stub pathCount is fixed at 1, and GetPath and SetPath ignore their index and
		/// work on the single points array. In Unity, pathCount can be set and each index names its
		/// own path.
		/// </summary>
		public int pathCount { get { return 1; } }
		public Vector2[] GetPath(int index) { return points; }
		public void SetPath(int index, Vector2[] path) { points = path; }
		internal override PShape GetShape() { return AroundPoints(points); }
	}

	public class EdgeCollider2D : Collider2D
	{
		public Vector2[] points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

		public int pointCount { get { return points == null ? 0 : points.Length; } }
		internal override PShape GetShape() { return AroundPoints(points); }
	}
}
