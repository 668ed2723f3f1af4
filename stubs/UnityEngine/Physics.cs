// A stand-in for the Unity engine: bodies, boxes, rays and the camera that casts them.
using System;
using System.Linq;

namespace UnityEngine {
	public class Collision {
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
		public bool useGravity = true;
		public bool isKinematic;

		/// <summary>
		/// The default force mode over one 0.02 s fixed step, at mass 1.
		/// </summary>
		public void AddForce(Vector3 force) {
			velocity = velocity + force * 0.02f;
		}

		/// <summary>
		/// Moves the body by one frame. Coming down onto a box's top it stops there, its vertical
		/// speed turned back up, and its behaviours hear of it.
		/// </summary>
		internal void Step() {
			if (isKinematic)
				return;
			if (useGravity)
				velocity = velocity + Physics.gravity * Time.deltaTime;
			Vector3 from = transform.position;
			Vector3 to = from + velocity * Time.deltaTime;
			BoxCollider box = Engine.Active<BoxCollider>().FirstOrDefault(b => b.Catches(from, ref to));
			transform.position = to;
			if (box == null)
				return;
			velocity.y = -velocity.y;
			foreach (MonoBehaviour b in gameObject.components.OfType<MonoBehaviour>().ToList())
				b.Call("OnCollisionEnter", new Collision());
		}
	}

	/// <summary>
	/// The box is its transform's position and scale.
	/// </summary>
	public class BoxCollider : Component {
		internal bool Catches(Vector3 from, ref Vector3 to) {
			Vector3 c = transform.position;
			Vector3 s = transform.localScale;
			float top = c.y + s.y / 2f;
			if (from.y < top || to.y >= top || Math.Abs(to.x - c.x) > s.x / 2f || Math.Abs(to.z - c.z) > s.z / 2f)
				return false;
			to.y = top;
			return true;
		}

		/// <summary>
		/// How far along the ray it enters the box, or -1 if it misses.
		/// </summary>
		internal float Hit(Ray ray) {
			Vector3 c = transform.position;
			Vector3 s = transform.localScale;
			float[] origin = { ray.origin.x - c.x, ray.origin.y - c.y, ray.origin.z - c.z };
			float[] direction = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] half = { s.x / 2f, s.y / 2f, s.z / 2f };
			float near = 0f;
			float far = float.MaxValue;
			for (int i = 0; i < 3; i++) {
				if (direction[i] == 0f) {
					if (Math.Abs(origin[i]) > half[i])
						return -1f;
					continue;
				}
				float a = (-half[i] - origin[i]) / direction[i];
				float b = (half[i] - origin[i]) / direction[i];
				near = Math.Max(near, Math.Min(a, b));
				far = Math.Min(far, Math.Max(a, b));
			}
			return near <= far ? near : -1f;
		}
	}

	public struct Ray {
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction) {
			this.origin = origin;
			this.direction = direction;
		}
	}

	public struct RaycastHit {
		public Transform transform;
	}

	public static class Physics {
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		/// <summary>
		/// The nearest active box on the ray within the distance.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) {
			hitInfo = new RaycastHit();
			foreach (BoxCollider box in Engine.Active<BoxCollider>()) {
				float d = box.Hit(ray);
				if (d >= 0f && d <= distance) {
					distance = d;
					hitInfo.transform = box.transform;
				}
			}
			return hitInfo.transform != null;
		}
	}

	/// <summary>
	/// Orthographic, 10 world units tall, looking along +z.
	/// </summary>
	public class Camera : Behaviour {
		public static Camera main => Engine.Active<Camera>().FirstOrDefault();

		public Ray ScreenPointToRay(Vector3 position) {
			float unit = 10f / Screen.height;
			Vector3 offset = new Vector3((position.x - Screen.width / 2f) * unit, (position.y - Screen.height / 2f) * unit, 0f);
			return new Ray(transform.position + offset, new Vector3(0f, 0f, 1f));
		}
	}
}
