// A stand-in for Unity's engine: its objects, components and assets, which draw and sound nothing;
// what a player would hear goes to standard output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public class Object {
		public virtual string name { get; set; }

		// Copies the GameObject with its components and their field values, then wakes the copy.
		public static GameObject Instantiate (GameObject original) {
			var copy = new GameObject(original.name + "(Clone)");
			copy.components.Clear();
			foreach (var c in original.components)
				copy.Add(c.Copy());
			copy.SetActive(original.activeSelf);
			Engine.SendAll(copy, "Awake");
			return copy;
		}

		public override string ToString () => $"{name} ({GetType().Name})";
	}

	public class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		bool _active = true;

		public GameObject (string name) {
			this.name = name;
			AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public Transform transform => (Transform)components[0];
		public bool activeSelf => _active;
		public bool activeInHierarchy => _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive (bool value) {
			_active = value;
		}

		public T GetComponent<T> () {
			return components.OfType<T>().FirstOrDefault();
		}

		public T AddComponent<T> () where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent (Type type) {
			return Add((Component)Activator.CreateInstance(type));
		}

		internal Component Add (Component c) {
			c.gameObject = this;
			components.Add(c);
			return c;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }

		public T GetComponent<T> () {
			return gameObject.GetComponent<T>();
		}

		internal Component Copy () => (Component)MemberwiseClone();
	}

	public class Transform : Component {
		public Transform parent { get; private set; }
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}

		/// <summary>
		/// The localPosition is kept, so the world position shifts, unlike Unity's SetParent, which
		/// by default keeps the world position.
		/// </summary>
		public void SetParent (Transform parent) {
			this.parent = parent;
		}

		// Turns the position by degrees about the axis through point.
		public void RotateAround (Vector3 point, Vector3 axis, float degrees) {
			float n = (float)Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
			float kx = axis.x / n, ky = axis.y / n, kz = axis.z / n;
			float cos = (float)Math.Cos(degrees * Math.PI / 180), sin = (float)Math.Sin(degrees * Math.PI / 180);
			var v = position - point;
			float d = (kx * v.x + ky * v.y + kz * v.z) * (1 - cos);
			position = point + new Vector3(v.x * cos + (ky * v.z - kz * v.y) * sin + kx * d,
				v.y * cos + (kz * v.x - kx * v.z) * sin + ky * d,
				v.z * cos + (kx * v.y - ky * v.x) * sin + kz * d);
		}
	}

	public class Behaviour : Component {
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		public void StartCoroutine (IEnumerator routine) {
			Engine.StartCoroutine(routine);
		}
	}

	public class Renderer : Behaviour {
		public Material material;
	}

	public class Collider : Behaviour {
	}

	public class Camera : Behaviour {
		public static Camera main => Engine.objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
	}

	public class AudioSource : Behaviour {
		public float volume = 1;

		// Each clip is printed as it starts, not played, so none is still playing.
		public bool isPlaying => false;

		public void PlayOneShot (AudioClip clip) {
			Console.WriteLine("sound " + clip.name);
		}

		public void Stop () {
		}
	}

	public class AudioClip : Object {
	}

	public class Material : Object {
	}

	public class Texture2D : Object {
	}
}
