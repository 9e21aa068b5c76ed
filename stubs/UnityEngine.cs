// A plain stand-in for the Unity engine, which is the host and is not rebuilt here. It holds only the
// UnityEngine members that the game calls, and the engine's part kept small: AddComponent calls Awake,
// Engine.frame calls Start, Update, steps coroutines and reports edge-against-circle collisions.
// There is no sound device and no art: sounds are written to the console, resources are blank.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

#pragma warning disable CS0660, CS0661

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public static Vector2 zero => new Vector2(0.0f, 0.0f);

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		/// <summary>
		/// As in Unity, equal when within a tiny distance of each other.
		/// </summary>
		public static bool operator ==(Vector2 a, Vector2 b) => (a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) < 1e-10f;
		public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0.0f);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public static Vector3 one => new Vector3(1.0f, 1.0f, 1.0f);

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte r, byte g, byte b, byte a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static implicit operator Color(Color32 c) => new Color(c.r / 255.0f, c.g / 255.0f, c.b / 255.0f, c.a / 255.0f);
	}

	public static class Random
	{
		private static readonly System.Random generator = new System.Random();

		/// <summary>
		/// max is excluded.
		/// </summary>
		public static int Range(int min, int max) => generator.Next(min, max);
		public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
	}

	public static class Mathf
	{
		public static float Clamp01(float value) => Math.Clamp(value, 0.0f, 1.0f);
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
	}

	public class YieldInstruction
	{
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	/// <summary>
	/// A running coroutine. A plain yield resumes next frame, WaitForSeconds once its time has passed.
	/// </summary>
	public class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal float wait;

		/// <summary>
		/// Returns false once the routine has ended.
		/// </summary>
		internal bool step(float deltaTime)
		{
			if ((wait -= deltaTime) > 0.0f)
				return true;
			if (!routine.MoveNext())
				return false;
			wait = routine.Current is WaitForSeconds w ? w.seconds : 0.0f;
			return true;
		}
	}

	public class Object
	{
		public string name;

		/// <summary>
		/// The object and its children leave the scene at once.
		/// </summary>
		public static void Destroy(Object obj)
		{
			GameObject.scene.RemoveAll(g =>
			{
				for (Transform t = g.transform; t != null; t = t.parent)
					if (t.gameObject == obj)
						return true;
				return false;
			});
		}
	}

	public class GameObject : Object
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();

		public string tag = "Untagged";
		public Transform transform;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			scene.Add(this);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this };
			components.Add(component);
			(component as MonoBehaviour)?.send("Awake");
			return component;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;

		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Vector3 localScale = Vector3.one;
		/// <summary>
		/// Summed degrees, not wrapped.
		/// </summary>
		public Vector3 eulerAngles;
		public Transform parent;

		public Transform Find(string name) => GameObject.scene.FirstOrDefault(g => g.transform.parent == this && g.name == name)?.transform;

		public void Rotate(float x, float y, float z) => eulerAngles += new Vector3(x, y, z);
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		/// <summary>
		/// Runs the routine to its first yield; Engine.frame steps it from the next frame on.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine { routine = routine };
			if (coroutine.step(0.0f))
				coroutines.Add(coroutine);
			return coroutine;
		}

		/// <summary>
		/// Calls the script's message method, such as Awake or Update, where it has one.
		/// </summary>
		internal void send(string message, params object[] args)
		{
			GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
		}
	}

	public class Material
	{
		public Color color;
	}

	public class LineRenderer : Behaviour
	{
		public Color startColor;
		public Color endColor;
		public Material material = new Material();
		public float widthMultiplier = 1.0f;
		private Vector3[] positions = new Vector3[0];

		public int positionCount
		{
			get => positions.Length;
			set => Array.Resize(ref positions, value);
		}

		public void SetPositions(Vector3[] newPositions) => Array.Copy(newPositions, positions, Math.Min(newPositions.Length, positions.Length));

		public Vector3 GetPosition(int index) => positions[index];
	}

	/// <summary>
	/// An open chain of segments through its points.
	/// </summary>
	public class EdgeCollider2D : Behaviour
	{
		public Vector2[] points = new Vector2[0];
	}

	public class CircleCollider2D : Behaviour
	{
		public float radius = 0.5f;
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
	}

	public struct ContactPoint2D
	{
	}

	public class Collision2D
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public ContactPoint2D[] contacts;
	}

	public class AudioClip : Object
	{
	}

	public class Sprite : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public void PlayOneShot(AudioClip clip) => Console.WriteLine("Playing " + clip.name);
	}

	public static class Resources
	{
		/// <summary>
		/// A blank placeholder of the asked name.
		/// </summary>
		public static T Load<T>(string path) where T : Object, new() => new T { name = path };
	}

	/// <summary>
	/// The engine's frame loop.
	/// </summary>
	public static class Engine
	{
		public static void frame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			MonoBehaviour[] behaviours = all<MonoBehaviour>();
			// Coroutines started during this frame are first stepped in the next one.
			var running = behaviours.SelectMany(b => b.coroutines.Select(c => (b, c))).ToArray();

			foreach (MonoBehaviour behaviour in behaviours.Where(alive))
			{
				if (!behaviour.started)
				{
					behaviour.started = true;
					behaviour.send("Start");
				}
				behaviour.send("Update");
			}

			foreach (var (behaviour, coroutine) in running)
				if (alive(behaviour) && !coroutine.step(deltaTime))
					behaviour.coroutines.Remove(coroutine);

			foreach (EdgeCollider2D edge in all<EdgeCollider2D>())
				foreach (CircleCollider2D circle in all<CircleCollider2D>())
					if (edge.enabled && alive(edge) && alive(circle))
						collide(edge, circle);
		}

		/// <summary>
		/// Each segment of the edge, scaled and moved with its object, that passes within the circle's
		/// radius is one contact.
		/// </summary>
		private static void collide(EdgeCollider2D edge, CircleCollider2D circle)
		{
			Vector3 scale = edge.transform.localScale;
			Vector3 at = edge.transform.position;
			Vector3 centre = circle.transform.position;
			int touching = 0;
			for (int i = 1; i < edge.points.Length; i++)
			{
				float ax = edge.points[i - 1].x * scale.x + at.x - centre.x, ay = edge.points[i - 1].y * scale.y + at.y - centre.y;
				float bx = edge.points[i].x * scale.x + at.x - centre.x, by = edge.points[i].y * scale.y + at.y - centre.y;
				float length = (bx - ax) * (bx - ax) + (by - ay) * (by - ay);
				float t = length > 0.0f ? Mathf.Clamp01(-(ax * (bx - ax) + ay * (by - ay)) / length) : 0.0f;
				float x = ax + (bx - ax) * t, y = ay + (by - ay) * t;
				if (x * x + y * y <= circle.radius * circle.radius)
					touching++;
			}
			if (touching == 0)
				return;

			Collision2D collision = new Collision2D { gameObject = circle.gameObject, contacts = new ContactPoint2D[touching] };
			foreach (MonoBehaviour behaviour in edge.gameObject.components.OfType<MonoBehaviour>().ToArray())
				behaviour.send("OnCollisionStay2D", collision);
		}

		private static T[] all<T>() => GameObject.scene.SelectMany(g => g.components.OfType<T>()).ToArray();

		private static bool alive(Component component) => GameObject.scene.Contains(component.gameObject);
	}
}

namespace UnityEngine.UI
{
	public class Image : MonoBehaviour
	{
		public Color color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		public Sprite sprite;
	}
}
