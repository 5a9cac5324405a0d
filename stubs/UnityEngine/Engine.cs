// A stand-in for Unity's engine: it runs the scene's scripts frame by frame and draws nothing.
// This part is what the host drives: scenes, frames, coroutines and the mouse.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public static class Engine {
		public static readonly List<GameObject> objects = new List<GameObject>();
		// What lies under the mouse, nearest first; the first active one with an enabled Collider is hit.
		public static GameObject[] pointed = { };
		static readonly Dictionary<int, Action> _scenes = new Dictionary<int, Action>();
		static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
		static readonly List<Routine> _routines = new List<Routine>();
		internal static readonly HashSet<int> pressed = new HashSet<int>();
		internal static int level = -1;
		static int _frame;
		static GameObject _hover;

		class Routine {
			public IEnumerator steps;
			public int frame;
			public float until;
		}

		public static void Register (int scene, Action build) {
			_scenes[scene] = build;
		}

		// Drops the scene's objects, builds the scene anew, wakes its behaviours in creation order,
		// and runs the new scene's first frame, after which it shows.
		public static void Load (int scene) {
			objects.Clear();
			_routines.Clear();
			pointed = new GameObject[0];
			_hover = null;
			level = -1;
			_scenes[scene]();
			foreach (var g in objects.ToArray())
				SendAll(g, "Awake");
			Frame();
		}

		// Keeps the GameObject out of the scene, as an asset that Instantiate copies.
		public static GameObject Prefab (GameObject g) {
			objects.Remove(g);
			return g;
		}

		public static void Press (int button) {
			pressed.Add(button);
		}

		public static void Frame () {
			Time.time += Time.deltaTime;
			++_frame;
			Mouse();
			var live = Live();
			foreach (var b in live.Where(b => !b.started)) {
				b.started = true;
				Send(b, "Start");
			}
			foreach (var b in live)
				Send(b, "Update");
			foreach (var r in _routines.ToArray())
				if (r.frame < _frame && Time.time >= r.until)
					Step(r);
			foreach (var b in Live())
				Send(b, "LateUpdate");
			pressed.Clear();
			if (level >= 0)
				Load(level);
		}

		public static void Run (float seconds) {
			for (int frames = (int)Math.Round(seconds / Time.deltaTime); frames > 0; --frames)
				Frame();
		}

		static List<MonoBehaviour> Live () {
			return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.enabled).ToList();
		}

		static void Mouse () {
			var hit = pointed.FirstOrDefault(g => g.activeInHierarchy && g.GetComponent<Collider>()?.enabled == true);
			if (hit != _hover) {
				if (_hover != null)
					SendAll(_hover, "OnMouseExit");
				_hover = hit;
				if (hit != null)
					SendAll(hit, "OnMouseEnter");
			}
			if (hit != null && pressed.Contains(0))
				SendAll(hit, "OnMouseDown");
		}

		internal static void StartCoroutine (IEnumerator steps) {
			var r = new Routine { steps = steps };
			_routines.Add(r);
			Step(r);
		}

		static void Step (Routine r) {
			if (!r.steps.MoveNext()) {
				_routines.Remove(r);
				return;
			}
			r.frame = _frame;
			r.until = r.steps.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
		}

		internal static void SendAll (GameObject g, string message) {
			foreach (var c in g.components.ToArray())
				Send(c, message);
		}

		// Calls a message method such as Update by its name, private or not.
		internal static void Send (Component c, string message) {
			var key = (c.GetType(), message);
			if (!_methods.TryGetValue(key, out var m))
				_methods[key] = m = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
			m?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
		}
	}

	public static class Time {
		public static float time { get; internal set; }
		/// <summary>
		/// This step is a fixed, settable 0.02 seconds per frame, unlike Unity, where deltaTime is
		/// read-only and measured from each frame.
		/// </summary>
		public static float deltaTime { get; set; } = 0.02f;
	}

	public static class Input {
		public static bool GetMouseButtonDown (int button) {
			return Engine.pressed.Contains(button);
		}
	}

	public static class Application {
		// The scene is loaded at the end of the frame.
		public static void LoadLevel (int index) {
			Engine.level = index;
		}
	}

	public enum CursorMode { Auto, ForceSoftware }

	public static class Cursor {
		/// <summary>
		/// Prints the texture's name and changes no cursor, unlike Unity, which swaps the cursor
		/// that is shown.
		/// </summary>
		public static void SetCursor (Texture2D texture, Vector2 hotspot, CursorMode cursorMode) {
			Console.WriteLine("cursor " + texture?.name);
		}
	}

	public static class Debug {
		public static void LogError (object message) {
			Console.Error.WriteLine(message);
		}
	}

	public static class Random {
		static System.Random _random = new System.Random();

		public static int seed {
			set { _random = new System.Random(value); }
		}

		public static int Range (int min, int max) {
			return _random.Next(min, max);
		}
	}

	public static class Mathf {
		public static float Lerp (float a, float b, float t) {
			return a + (b - a) * Math.Clamp(t, 0, 1);
		}
	}

	public class WaitForSeconds {
		internal readonly float seconds;

		public WaitForSeconds (float seconds) {
			this.seconds = seconds;
		}
	}

	public struct Vector2 {
		public float x, y;

		public Vector2 (float x, float y) {
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public override string ToString () => $"({x:0.00}, {y:0.00}, {z:0.00})";
	}

	public struct Color {
		public float r, g, b, a;

		public Color (float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white => new Color(1, 1, 1, 1);
		public static Color black => new Color(0, 0, 0, 1);
		public static Color clear => new Color(0, 0, 0, 0);

		public static Color Lerp (Color from, Color to, float t) {
			return new Color(Mathf.Lerp(from.r, to.r, t), Mathf.Lerp(from.g, to.g, t), Mathf.Lerp(from.b, to.b, t), Mathf.Lerp(from.a, to.a, t));
		}
	}
}
