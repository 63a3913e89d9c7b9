// Stand-in for Unity's engine (not the engine): the orthographic camera, colliders, rays and rigidbodies.
// Overlaps are tested in x and y (the game is flat); there is no collision response: that is the scripts' work.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 384;
		public float nearClipPlane = 0.3f;

		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public float aspect { get { return (float)pixelWidth / pixelHeight; } }

		/// <summary>The first active camera whose object is tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				return EngineHost.objects.Where(g => !g.destroyed && g.tag == "MainCamera" && g.activeInHierarchy)
					.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
			}
		}

		public static Camera mainCamera { get { return main; } }

		float UnitsPerPixel { get { return 2 * orthographicSize / pixelHeight; } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - pixelWidth / 2f) * UnitsPerPixel, c.y + (p.y - pixelHeight / 2f) * UnitsPerPixel, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / UnitsPerPixel + pixelWidth / 2f, (p.y - c.y) / UnitsPerPixel + pixelHeight / 2f, p.z - c.z);
		}

		public Ray ScreenPointToRay(Vector3 p)
		{
			// The ray always points along world +z here, whatever the camera's rotation. In Unity,
			// an orthographic camera's ray follows the camera's forward direction.
			return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), Vector3.forward);
		}
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		/// <summary>World-space box around the collider.</summary>
		public abstract Bounds bounds { get; }

		internal virtual bool Raycast(Ray ray, out float distance)
		{
			Bounds b = bounds;
			distance = 0;
			if (b.size.x <= 0 || b.size.y <= 0) return false;
			float near = float.MinValue, far = float.MaxValue;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] min = { b.min.x, b.min.y, b.min.z }, max = { b.max.x, b.max.y, b.max.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < min[i] || o[i] > max[i]) return false;
					continue;
				}
				float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			if (far < Math.Max(near, 0)) return false;
			distance = Math.Max(near, 0);
			return true;
		}

		internal bool Live { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }

		/// <summary>The rigidbody that carries this collider: on its object or the nearest parent.</summary>
		internal Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)));
			}
		}
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			}
		}

		public override Bounds bounds { get { return new Bounds(transform.position, Vector3.one * 2 * WorldRadius); } }

		internal override bool Raycast(Ray ray, out float distance)
		{
			distance = 0;
			float r = WorldRadius;
			Vector3 m = ray.origin - transform.position;
			float b = Vector3.Dot(m, ray.direction), c = Vector3.Dot(m, m) - r * r;
			float disc = b * b - c;
			if (r <= 0 || disc < 0) return false;
			float t = -b - (float)Math.Sqrt(disc);
			if (t < 0) t = -b + (float)Math.Sqrt(disc);
			if (t < 0) return false;
			distance = t;
			return true;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1;
		public float drag;

		public void AddForce(Vector3 force)
		{
			velocity += force / mass * Time.deltaTime;
		}

		/// <summary>
		/// Does nothing: bodies never sleep in this stub.
		/// </summary>
		public void WakeUp()
		{
		}
	}

	public struct ContactPoint
	{
		public Vector3 normal;
		public Collider otherCollider;
	}

	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts;
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public static class Physics
	{
		internal static HashSet<Tuple<Collider, Collider>> contacts = new HashSet<Tuple<Collider, Collider>>();

		static List<Collider> LiveColliders()
		{
			return EngineHost.objects.Where(g => !g.destroyed && g.activeInHierarchy)
				.SelectMany(g => g.components.OfType<Collider>()).Where(c => c.Live).ToList();
		}

		public static RaycastHit[] RaycastAll(Ray ray)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in LiveColliders())
			{
				float d;
				if (c.Raycast(ray, out d)) hits.Add(new RaycastHit { collider = c, distance = d });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hit)
		{
			RaycastHit[] hits = RaycastAll(ray);
			hit = hits.FirstOrDefault();
			return hits.Length > 0;
		}

		/// <summary>Moves rigidbodies by their velocity, then reports overlaps to each rigidbody's object.</summary>
		internal static void Step()
		{
			float dt = Time.deltaTime;
			List<Collider> colliders = LiveColliders();
			List<Rigidbody> bodies = EngineHost.objects.Where(g => !g.destroyed && g.activeInHierarchy).Select(g => g.GetComponent<Rigidbody>()).Where(rb => rb != null).ToList();
			foreach (Rigidbody rb in bodies)
			{
				rb.velocity = rb.velocity * Math.Max(0, 1 - rb.drag * dt);
				// No gravity is applied, unlike Unity, where a rigidbody falls by default.
				rb.transform.position += rb.velocity * dt;
			}
			HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
			foreach (Rigidbody rb in bodies)
				foreach (Collider own in colliders.Where(c => c.attachedRigidbody == rb))
					foreach (Collider other in colliders.Where(c => c.attachedRigidbody != rb))
						if (Overlap(own.bounds, other.bounds)) now.Add(Tuple.Create(own, other));
			foreach (Tuple<Collider, Collider> pair in now) Report(pair, contacts.Contains(pair) ? "Stay" : "Enter");
			foreach (Tuple<Collider, Collider> pair in contacts.Where(p => !now.Contains(p) && p.Item1.Live && p.Item2.Live).ToList()) Report(pair, "Exit");
			contacts = now;
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			return a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y;
		}

		static void Report(Tuple<Collider, Collider> pair, string phase)
		{
			Collider own = pair.Item1, other = pair.Item2;
			// Only the object that carries the rigidbody is told of the contact. In Unity, the
			// other collider's object also receives the collision or trigger message.
			GameObject target = own.attachedRigidbody.gameObject;
			if (!target) return;
			if (own.isTrigger || other.isTrigger)
			{
				// OnTriggerStay is never sent here, unlike Unity, which sends it on each physics
				// step while a trigger overlap lasts.
				if (phase != "Stay") target.SendMessage("OnTrigger" + phase, other);
				return;
			}
			Bounds a = own.bounds, b = other.bounds;
			float overlapX = Math.Min(a.max.x, b.max.x) - Math.Max(a.min.x, b.min.x);
			float overlapY = Math.Min(a.max.y, b.max.y) - Math.Max(a.min.y, b.min.y);
			Vector3 normal = overlapX < overlapY ? new Vector3(Math.Sign(a.center.x - b.center.x), 0, 0) : new Vector3(0, Math.Sign(a.center.y - b.center.y), 0);
			ContactPoint contact = new ContactPoint { normal = normal, otherCollider = other };
			target.SendMessage("OnCollision" + phase, new Collision { collider = other, contacts = new[] { contact } });
		}
	}
}
