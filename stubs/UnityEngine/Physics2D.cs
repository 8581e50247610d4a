// Stand-in for the Unity engine's 2D physics (UnityEngine.Physics2D): queries, ignore rules, the fixed step and the contact messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics2D
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;

		public static Vector2 gravity = new Vector2(0f, -9.81f);
		public static bool queriesHitTriggers = true;
		public static bool queriesStartInColliders = true;

		const float Skin = 0.01f;   // solid colliders this close count as touching
		const float Eps = 1e-4f;    // penetration below this is not pushed out

		static readonly Dictionary<Collider2D, HashSet<Collider2D>> ignored = new Dictionary<Collider2D, HashSet<Collider2D>>(ReferenceEqualityComparer.Instance);
		static readonly bool[,] ignoredLayers = new bool[32, 32];
		static List<Contact> contacts = new List<Contact>();

		// A live collider during one step, with its body and its current world shape.
		sealed class Col
		{
			public Collider2D c;
			public Rigidbody2D rb;
			public PShape s;
		}

		// A touching pair, with what is needed to tell both sides (also after one side is gone).
		sealed class Contact
		{
			public Collider2D a, b;
			public Rigidbody2D rbA, rbB;
			public GameObject goA, goB, bodyA, bodyB;
			public bool trigger;
			public Vector2 normal, point, velA, velB;
		}

		// ---- ignore rules ----

		public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore = true)
		{
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return;
			SetIgnored(a, b, ignore);
			SetIgnored(b, a, ignore);
		}

		static void SetIgnored(Collider2D a, Collider2D b, bool ignore)
		{
			HashSet<Collider2D> set;
			if (!ignored.TryGetValue(a, out set))
			{
				if (!ignore) return;
				ignored[a] = set = new HashSet<Collider2D>(ReferenceEqualityComparer.Instance);
			}
			if (ignore) set.Add(b); else set.Remove(b);
		}

		public static bool GetIgnoreCollision(Collider2D a, Collider2D b)
		{
			HashSet<Collider2D> set;
			return !ReferenceEquals(a, null) && ignored.TryGetValue(a, out set) && set.Contains(b);
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31) throw new ArgumentOutOfRangeException("layer");
			ignoredLayers[layer1, layer2] = ignoredLayers[layer2, layer1] = ignore;
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2)
		{
			if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31) return false;
			return ignoredLayers[layer1, layer2];
		}

		static bool Ignored(Collider2D a, Collider2D b)
		{
			int la = a.gameObject.layer, lb = b.gameObject.layer;
			if (la >= 0 && la < 32 && lb >= 0 && lb < 32 && ignoredLayers[la, lb]) return true;
			return GetIgnoreCollision(a, b);
		}

		internal static void ResetInternal()
		{
			gravity = new Vector2(0f, -9.81f);
			queriesHitTriggers = true;
			queriesStartInColliders = true;
			ignored.Clear();
			Array.Clear(ignoredLayers, 0, ignoredLayers.Length);
			contacts = new List<Contact>();
		}

		// ---- queries ----

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit2D best = default(RaycastHit2D);
			float len = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y);
			if (len == 0f || float.IsNaN(distance) || distance < 0f) return best;
			float dx = direction.x / len, dy = direction.y / len, bestT = float.PositiveInfinity;
			foreach (Col k in Live(layerMask, queriesHitTriggers))
			{
				float t, nx, ny;
				if (!RayHit(k.s, origin.x, origin.y, dx, dy, out t, out nx, out ny)) continue;
				if (t == 0f && !queriesStartInColliders) continue;
				if (t > distance || t >= bestT) continue;
				bestT = t;
				best.collider = k.c;
				best.distance = t;
				best.point = new Vector2(origin.x + dx * t, origin.y + dy * t);
				best.normal = new Vector2(nx, ny);
				best.fraction = float.IsInfinity(distance) ? 0f : (distance > 0f ? t / distance : 0f);
			}
			return best;
		}

		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
		{
			Vector2 d = new Vector2(end.x - start.x, end.y - start.y);
			return Raycast(start, d, d.magnitude, layerMask);
		}

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			Collider2D[] all = Overlap(PShape.Circle(point.x, point.y, Math.Abs(radius)), layerMask, true);
			return all.Length > 0 ? all[0] : null;
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			return Overlap(PShape.Circle(point.x, point.y, Math.Abs(radius)), layerMask, false);
		}

		public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
		{
			Collider2D[] all = Overlap(PShape.Box(point.x, point.y, point.x, point.y), layerMask, true);
			return all.Length > 0 ? all[0] : null;
		}

		public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers)
		{
			float a = angle * Mathf.Deg2Rad, c = Math.Abs((float)Math.Cos(a)), s = Math.Abs((float)Math.Sin(a));
			// The rotated box is replaced by its axis-aligned bounding box, so points near its
			// corners can still hit, unlike Unity, which tests the rotated box itself; for a 2 by
			// 1 box at 90 degrees, c is 0 and s is 1, so hx = 0.5 and hy = 1.
			float hx = (Math.Abs(size.x) * c + Math.Abs(size.y) * s) * 0.5f, hy = (Math.Abs(size.x) * s + Math.Abs(size.y) * c) * 0.5f;
			Collider2D[] all = Overlap(PShape.Box(point.x - hx, point.y - hy, point.x + hx, point.y + hy), layerMask, true);
			return all.Length > 0 ? all[0] : null;
		}

		static Collider2D[] Overlap(PShape q, int layerMask, bool first)
		{
			List<Collider2D> found = new List<Collider2D>();
			foreach (Col k in Live(layerMask, queriesHitTriggers))
			{
				if (!Overlaps(k.s, q, 0f)) continue;
				found.Add(k.c);
				if (first) break;
			}
			return found.ToArray();
		}

		// Colliders that take part now: enabled, on an active object, not on a body left out of the simulation.
		static List<Col> Live(int layerMask, bool triggers)
		{
			List<Col> list = new List<Col>();
			foreach (GameObject go in Engine.AllObjects())
			{
				if (go == null || !go.activeInHierarchy) continue;
				int layer = go.layer;
				if (layer < 0 || layer > 31 || (layerMask & (1 << layer)) == 0) continue;
				List<Component> comps = go.components;
				for (int i = 0; i < comps.Count; i++)
				{
					Collider2D c = comps[i] as Collider2D;
					if (c == null || !c.enabled || (c.isTrigger && !triggers)) continue;
					Rigidbody2D rb = c.attachedRigidbody;
					if (rb != null && !rb.simulated) continue;
					list.Add(new Col { c = c, rb = rb, s = c.GetShape() });
				}
			}
			return list;
		}

		internal static bool Touching(Rigidbody2D body, Collider2D self, Collider2D other)
		{
			foreach (Contact k in contacts)
			{
				bool sideA = body != null ? ReferenceEquals(k.rbA, body) : ReferenceEquals(k.a, self);
				bool sideB = body != null ? ReferenceEquals(k.rbB, body) : ReferenceEquals(k.b, self);
				if (sideA && ReferenceEquals(k.b, other) || sideB && ReferenceEquals(k.a, other)) return true;
			}
			return false;
		}

		// ---- shapes ----

		// Overlap test; margin > 0 widens the shapes, margin < 0 asks for that much penetration. Touching counts at 0.
		internal static bool Overlaps(PShape a, PShape b, float margin)
		{
			if (a.circle && b.circle)
			{
				float dx = a.cx - b.cx, dy = a.cy - b.cy, r = a.r + b.r + margin;
				return r >= 0f && dx * dx + dy * dy <= r * r;
			}
			if (a.circle || b.circle)
			{
				PShape c = a.circle ? a : b, box = a.circle ? b : a;
				float px = Clamp(c.cx, box.minX, box.maxX), py = Clamp(c.cy, box.minY, box.maxY);
				float dx = c.cx - px, dy = c.cy - py, r = c.r + margin;
				if (dx == 0f && dy == 0f) return true;
				return r >= 0f && dx * dx + dy * dy <= r * r;
			}
			return Math.Min(a.maxX - b.minX, b.maxX - a.minX) >= -margin && Math.Min(a.maxY - b.minY, b.maxY - a.minY) >= -margin;
		}

		static float Clamp(float v, float lo, float hi) { return v < lo ? lo : (v > hi ? hi : v); }

		// Smallest move of a out of b: unit normal (from b toward a) and depth; false when not overlapping.
		static bool Separation(PShape a, PShape b, out float nx, out float ny, out float depth)
		{
			nx = ny = depth = 0f;
			if (a.circle && b.circle)
			{
				float dx = a.cx - b.cx, dy = a.cy - b.cy, d = (float)Math.Sqrt(dx * dx + dy * dy);
				depth = a.r + b.r - d;
				if (depth <= 0f) return false;
				if (d > 0f) { nx = dx / d; ny = dy / d; } else ny = 1f;
				return true;
			}
			if (a.circle != b.circle)
			{
				PShape c = a.circle ? a : b, box = a.circle ? b : a;
				float px = Clamp(c.cx, box.minX, box.maxX), py = Clamp(c.cy, box.minY, box.maxY);
				float dx = c.cx - px, dy = c.cy - py, d = (float)Math.Sqrt(dx * dx + dy * dy);
				if (d > 0f)
				{
					depth = c.r - d;
					if (depth <= 0f) return false;
					float s = a.circle ? 1f : -1f;
					nx = s * dx / d; ny = s * dy / d;
					return true;
				}
			}
			AxisSeparation(a, b, out nx, out ny, out depth);
			return depth > 0f;
		}

		// Least-penetration axis of the two boxes: normal from b toward a, depth (negative when apart).
		static void AxisSeparation(PShape a, PShape b, out float nx, out float ny, out float depth)
		{
			float left = a.maxX - b.minX, right = b.maxX - a.minX, down = a.maxY - b.minY, up = b.maxY - a.minY;
			float px = Math.Min(left, right), py = Math.Min(down, up);
			if (px < py) { nx = left < right ? -1f : 1f; ny = 0f; depth = px; }
			else { nx = 0f; ny = down < up ? -1f : 1f; depth = py; }
		}

		// Ray (unit direction) against a shape: distance, and the normal of the surface hit. Starting inside hits at 0.
		static bool RayHit(PShape s, float ox, float oy, float dx, float dy, out float t, out float nx, out float ny)
		{
			t = 0f; nx = -dx; ny = -dy;
			if (s.circle)
			{
				float fx = ox - s.cx, fy = oy - s.cy, c = fx * fx + fy * fy - s.r * s.r;
				if (c <= 0f) return true;
				float b = fx * dx + fy * dy, disc = b * b - c;
				if (b > 0f || disc < 0f) return false;
				t = -b - (float)Math.Sqrt(disc);
				if (t < 0f) t = 0f;
				float hx = ox + dx * t - s.cx, hy = oy + dy * t - s.cy, l = (float)Math.Sqrt(hx * hx + hy * hy);
				if (l > 0f) { nx = hx / l; ny = hy / l; }
				return true;
			}
			if (ox >= s.minX && ox <= s.maxX && oy >= s.minY && oy <= s.maxY) return true;
			float tmin = 0f, tmax = float.PositiveInfinity;
			int axis = -1;
			if (!Slab(ox, dx, s.minX, s.maxX, 0, ref tmin, ref tmax, ref axis)) return false;
			if (!Slab(oy, dy, s.minY, s.maxY, 1, ref tmin, ref tmax, ref axis)) return false;
			if (tmin > tmax || axis < 0) return false;
			t = tmin;
			if (axis == 0) { nx = dx > 0f ? -1f : 1f; ny = 0f; } else { nx = 0f; ny = dy > 0f ? -1f : 1f; }
			return true;
		}

		// One slab of the box test; 'axis' records which slab sets the entry distance.
		static bool Slab(float o, float d, float lo, float hi, int which, ref float tmin, ref float tmax, ref int axis)
		{
			if (d == 0f) return o >= lo && o <= hi;
			float t1 = (lo - o) / d, t2 = (hi - o) / d;
			if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
			if (t1 > tmin) { tmin = t1; axis = which; }
			if (t2 < tmax) tmax = t2;
			return true;
		}

		// ---- the fixed step ----

		internal static void Simulate(float dt)
		{
			List<Rigidbody2D> bodies = new List<Rigidbody2D>();
			foreach (GameObject go in Engine.AllObjects())
				foreach (Component comp in go.components)
					if (comp is Rigidbody2D rb && rb != null) bodies.Add(rb);

			// Bodies that are not dynamic move first, so dynamic ones are pushed out of where they went.
			foreach (Rigidbody2D rb in bodies)
				if (rb.bodyType != RigidbodyType2D.Dynamic) Integrate(rb, dt, null);

			List<Col> live = Live(AllLayers, true);
			foreach (Rigidbody2D rb in bodies)
				if (rb.bodyType == RigidbodyType2D.Dynamic) Integrate(rb, dt, live);

			UpdateContacts(live);
		}

		static void Integrate(Rigidbody2D rb, float dt, List<Col> live)
		{
			Vector2 f = rb.force; float tq = rb.torque;
			bool move = rb.hasMoveTarget, turn = rb.hasRotationTarget;
			rb.force = default(Vector2); rb.torque = 0f; rb.hasMoveTarget = rb.hasRotationTarget = false;
			if (!rb.simulated || !rb.gameObject.activeInHierarchy || rb.bodyType == RigidbodyType2D.Static) return;
			Transform t = rb.transform;
			bool dyn = rb.bodyType == RigidbodyType2D.Dynamic;
			if (dyn)
			{
				float m = rb.Mass, vx = rb.velocity.x, vy = rb.velocity.y, w = rb.angularVelocity;
				vx += (gravity.x * rb.gravityScale + f.x / m) * dt;
				vy += (gravity.y * rb.gravityScale + f.y / m) * dt;
				if (rb.drag > 0f) { float k = 1f / (1f + dt * rb.drag); vx *= k; vy *= k; }
				if (tq != 0f) w += tq / rb.inertia * dt * Mathf.Rad2Deg;
				if (rb.angularDrag > 0f) w *= 1f / (1f + dt * rb.angularDrag);
				RigidbodyConstraints2D c = rb.constraints;
				if ((c & RigidbodyConstraints2D.FreezePositionX) != 0) vx = 0f;
				if ((c & RigidbodyConstraints2D.FreezePositionY) != 0) vy = 0f;
				if ((c & RigidbodyConstraints2D.FreezeRotation) != 0) w = 0f;
				rb.velocity = new Vector2(vx, vy);
				rb.angularVelocity = w;
			}

			if (turn) t.rotation = Quaternion.Euler(0f, 0f, rb.rotationTarget);
			else if (rb.angularVelocity != 0f && !(dyn && rb.freezeRotation)) t.Rotate(new Vector3(0f, 0f, rb.angularVelocity * dt));

			Vector3 p = t.position;
			float dx = move ? rb.moveTarget.x - p.x : rb.velocity.x * dt;
			float dy = move ? rb.moveTarget.y - p.y : rb.velocity.y * dt;
			if (!dyn || live == null) { Shift(t, dx, dy); return; }

			List<Col> mine = new List<Col>(), others = new List<Col>();
			foreach (Col k in live)
			{
				if (k.c.isTrigger) continue;
				if (ReferenceEquals(k.rb, rb)) mine.Add(k); else others.Add(k);
			}
			if (mine.Count == 0 || others.Count == 0)
			{
				Shift(t, dx, dy);
				Refresh(mine);
				return;
			}
			Refresh(mine);
			// The move is made as an x pass and then a y pass, so a diagonal move that meets a
			// face stops on that axis but still slides along the other, unlike Unity's Box2D
			// solver, which resolves the move as one step.
			MoveAxis(rb, mine, others, dx, true);
			MoveAxis(rb, mine, others, dy, false);
			PushOut(rb, mine, others);
		}

		static void Shift(Transform t, float dx, float dy)
		{
			if (dx == 0f && dy == 0f) return;
			Vector3 p = t.position;
			t.position = new Vector3(p.x + dx, p.y + dy, p.z);
		}

		static void Refresh(List<Col> cols) { foreach (Col k in cols) k.s = k.c.GetShape(); }

		// Moves the body along one axis; an obstacle entered by this move stops it at the obstacle's face.
		static void MoveAxis(Rigidbody2D rb, List<Col> mine, List<Col> others, float d, bool xAxis)
		{
			if (d == 0f) return;
			PShape[] before = new PShape[mine.Count];
			for (int i = 0; i < mine.Count; i++) before[i] = mine[i].s;
			Shift(rb.transform, xAxis ? d : 0f, xAxis ? 0f : d);
			Refresh(mine);
			float push = 0f;
			for (int i = 0; i < mine.Count; i++)
			{
				PShape s = mine[i].s, b = before[i];
				foreach (Col o in others)
				{
					if (!Overlaps(s, o.s, -Eps) || Ignored(mine[i].c, o.c)) continue;
					float was = xAxis ? Math.Min(b.maxX - o.s.minX, o.s.maxX - b.minX) : Math.Min(b.maxY - o.s.minY, o.s.maxY - b.minY);
					if (was > Eps) continue;   // already overlapping on this axis: not this move's doing
					float p = d > 0f ? (xAxis ? o.s.minX - s.maxX : o.s.minY - s.maxY) : (xAxis ? o.s.maxX - s.minX : o.s.maxY - s.minY);
					if (p * d < 0f && Math.Abs(p) > Math.Abs(push)) push = p;
				}
			}
			if (push == 0f) return;
			Shift(rb.transform, xAxis ? push : 0f, xAxis ? 0f : push);
			Refresh(mine);
			Vector2 v = rb.velocity;
			if (xAxis && v.x * d > 0f) rb.velocity = new Vector2(0f, v.y);
			if (!xAxis && v.y * d > 0f) rb.velocity = new Vector2(v.x, 0f);
		}

		// Pushes the body out of what it still overlaps, along the least penetration, and drops the velocity into it.
		static void PushOut(Rigidbody2D rb, List<Col> mine, List<Col> others)
		{
			for (int pass = 0; pass < 8; pass++)
			{
				bool moved = false;
				foreach (Col k in mine)
					foreach (Col o in others)
					{
						float nx, ny, depth;
						if (!Separation(k.s, o.s, out nx, out ny, out depth) || depth <= Eps || Ignored(k.c, o.c)) continue;
						Shift(rb.transform, nx * depth, ny * depth);
						Refresh(mine);
						Vector2 v = rb.velocity;
						float vn = v.x * nx + v.y * ny;
						// Only the velocity part into the obstacle is removed, with no bounce or
						// friction, unlike Unity, where the physics material's bounciness and
						// friction act on the contact.
						if (vn < 0f) rb.velocity = new Vector2(v.x - vn * nx, v.y - vn * ny);
						moved = true;
					}
				if (!moved) break;
			}
		}

		// ---- contacts and messages ----

		static void UpdateContacts(List<Col> live)
		{
			foreach (Col k in live) k.s = k.c.GetShape();
			List<Contact> now = new List<Contact>();
			for (int i = 0; i < live.Count; i++)
			{
				if (ReferenceEquals(live[i].rb, null)) continue;
				for (int j = 0; j < live.Count; j++)
				{
					Col a = live[i], b = live[j];
					if (ReferenceEquals(a.rb, b.rb) || !ReferenceEquals(b.rb, null) && j < i) continue;
					bool trigger = a.c.isTrigger || b.c.isTrigger;
					if (!trigger && !IsDynamic(a.rb) && !IsDynamic(b.rb)) continue;
					if (!Overlaps(a.s, b.s, trigger ? 0f : Skin) || Ignored(a.c, b.c)) continue;
					Contact k = new Contact { a = a.c, b = b.c, rbA = a.rb, rbB = b.rb, trigger = trigger,
						goA = a.c.gameObject, goB = b.c.gameObject,
						bodyA = a.rb.gameObject, bodyB = b.rb != null ? b.rb.gameObject : null,
						velA = a.rb.velocity, velB = b.rb != null ? b.rb.velocity : default(Vector2) };
					if (!trigger)
					{
						float nx, ny, depth;
						AxisSeparation(a.s, b.s, out nx, out ny, out depth);
						k.normal = new Vector2(nx, ny);
						// One contact point per pair is reported, at the middle of the overlap,
						// where Unity can report two for boxes touching along a face.
						float x = nx != 0f ? (nx > 0f ? (a.s.minX + b.s.maxX) * 0.5f : (a.s.maxX + b.s.minX) * 0.5f)
							: (Math.Max(a.s.minX, b.s.minX) + Math.Min(a.s.maxX, b.s.maxX)) * 0.5f;
						float y = ny != 0f ? (ny > 0f ? (a.s.minY + b.s.maxY) * 0.5f : (a.s.maxY + b.s.minY) * 0.5f)
							: (Math.Max(a.s.minY, b.s.minY) + Math.Min(a.s.maxY, b.s.maxY)) * 0.5f;
						k.point = new Vector2(x, y);
					}
					now.Add(k);
				}
			}

			List<Contact> old = contacts;
			contacts = now;
			foreach (Contact k in old)
				if (Find(now, k) == null) Send(k, "Exit", false);
			foreach (Contact k in now)
				Send(k, Find(old, k) == null ? "Enter" : "Stay", true);
		}

		static bool IsDynamic(Rigidbody2D rb) { return rb != null && rb.bodyType == RigidbodyType2D.Dynamic; }

		static Contact Find(List<Contact> list, Contact k)
		{
			foreach (Contact o in list)
				if (o.trigger == k.trigger && (ReferenceEquals(o.a, k.a) && ReferenceEquals(o.b, k.b) || ReferenceEquals(o.a, k.b) && ReferenceEquals(o.b, k.a)))
					return o;
			return null;
		}

		static void Send(Contact k, string phase, bool touching)
		{
			if (k.trigger)
			{
				string m = "OnTrigger" + phase + "2D";
				To(k.goA, k.bodyA, m, k.b);
				To(k.goB, k.bodyB, m, k.a);
				return;
			}
			string n = "OnCollision" + phase + "2D";
			To(k.goA, k.bodyA, n, Collision(k.b, k.a, k.rbB, k.rbA, k.velA, k.velB, k.normal, k.point, touching));
			To(k.goB, k.bodyB, n, Collision(k.a, k.b, k.rbA, k.rbB, k.velB, k.velA, new Vector2(-k.normal.x, -k.normal.y), k.point, touching));
		}

		// The collision as seen by 'self': the other collider, and normals pointing from it toward self.
		static Collision2D Collision(Collider2D other, Collider2D self, Rigidbody2D otherRb, Rigidbody2D selfRb, Vector2 selfVel, Vector2 otherVel, Vector2 normal, Vector2 point, bool touching)
		{
			ContactPoint2D[] pts = touching
				? new[] { new ContactPoint2D { point = point, normal = normal, collider = other, otherCollider = self } }
				: new ContactPoint2D[0];
			return new Collision2D { collider = other, otherCollider = self, rigidbody = otherRb, otherRigidbody = selfRb,
				relativeVelocity = new Vector2(otherVel.x - selfVel.x, otherVel.y - selfVel.y), contacts = pts };
		}

		static void To(GameObject go, GameObject body, string method, object arg)
		{
			if (go != null) go.SendMessageInternal(method, arg);
			if (body != null && !ReferenceEquals(body, go)) body.SendMessageInternal(method, arg);
		}
	}
}
