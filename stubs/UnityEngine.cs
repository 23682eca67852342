// Stand-in for the Unity engine's core (UnityEngine): objects, game objects, components, transforms, the
// player loop with its messages and coroutines, time, input, screen, application, player prefs and the log.
// It is not the engine: it holds the members this game calls, plus the host's part (Engine) that builds a
// scene and runs its frames. A frame is a fixed 1/60 s step, so runs are repeatable.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DG.Tweening;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
		// A destroyed object compares equal to null and tests false, as in Unity.
		public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => Alive(o);
		internal Object Copy() => (Object)MemberwiseClone();

		public static void Destroy(Object o)
		{
			// Destruction takes effect at once, so the object reads as null straight after this
			// call; Unity delays it until the end of the current frame. This stub also sends no
			// OnDisable or OnDestroy.
			o.destroyed = true;
			if (o is GameObject go)
			{
				go.components.ForEach(c => c.destroyed = true);
				go.transform.children.ToList().ForEach(t => Destroy(t.gameObject));
				go.transform.SetParent(null);
			}
			Engine.StopInactiveCoroutines();
		}

		public static Object[] FindObjectsOfType(Type type) =>
			Engine.Live().SelectMany(go => go.components).Where(type.IsInstanceOfType).ToArray();

		/// <summary>Clones a game object with its children and components; references inside the clone point at the clone.</summary>
		public static GameObject Instantiate(GameObject original)
		{
			var map = new Dictionary<Object, Object>();
			GameObject clone = Clone(original, null, map);
			foreach (Component c in map.Values.OfType<Component>())
				for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object mapped))
							f.SetValue(c, mapped);
						else if (f.GetValue(c) is Object[] array)
						{
							Array copy = (Array)array.Clone();
							for (int i = 0; i < array.Length; i++)
								if (array[i] is Object e && map.TryGetValue(e, out Object m))
									copy.SetValue(m, i);
							f.SetValue(c, copy);
						}
					}
			clone.Wake();
			return clone;
		}

		static GameObject Clone(GameObject original, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(original.name) { layer = original.layer, activeSelf = original.activeSelf };
			map[original] = go;
			map[original.transform] = go.transform;
			go.transform.SetParent(parent);
			go.transform.localPosition = original.transform.localPosition;
			go.transform.localRotation = original.transform.localRotation;
			go.transform.localScale = original.transform.localScale;
			foreach (Component c in original.components.Skip(1))
			{
				var copy = (Component)c.Copy();
				copy.gameObject = go;
				if (copy is MonoBehaviour b)
				{
					b.awoken = b.started = false;
					Engine.behaviours.Add(b);
				}
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in original.transform.children)
				Clone(child.gameObject, go.transform, map);
			return go;
		}
	}

	public sealed class GameObject : Object
	{
		public int layer;
		public bool activeSelf { get; internal set; } = true;
		public Transform transform;
		internal bool prefab;
		internal List<Component> components = new List<Component>();

		public GameObject(string name = "GameObject")
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			Engine.objects.Add(this);
		}

		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		internal bool InScene => !destroyed && !transform.root.gameObject.prefab;

		public void SetActive(bool value)
		{
			// No OnEnable or OnDisable is sent here, unlike Unity, which sends them when an
			// object's active state changes.
			activeSelf = value;
			if (value)
				Wake();
			else
				Engine.StopInactiveCoroutines();
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T { gameObject = this };
			// A RectTransform takes the place of the Transform, as in Unity.
			if (c is Transform t)
				components[0] = transform = t;
			else
				components.Add(c);
			if (c is MonoBehaviour b)
				Engine.behaviours.Add(b);
			Wake();
			return c;
		}

		public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();

		// Awake runs once, when the object first becomes active in a loaded scene.
		internal void Wake()
		{
			if (!Engine.loaded || !InScene)
				return;
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
				if (!b.awoken && activeInHierarchy)
				{
					b.awoken = true;
					b.Send("Awake");
				}
			foreach (Transform child in transform.children.ToArray())
				child.gameObject.Wake();
		}

		internal void Send(string message, object argument) =>
			components.OfType<MonoBehaviour>().Where(b => b.Running).ToList().ForEach(b => b.Send(message, argument));
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		internal List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Transform parent => parentTransform;
		public Transform root => parent == null ? this : parent.root;
		public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

		public Vector3 position
		{
			get => parent == null ? localPosition : parent.TransformPoint(localPosition);
			set => localPosition = parent == null ? value : Vector3.Divide(Quaternion.Inverse(parent.rotation) * (value - parent.position), parent.lossyScale);
		}

		public Quaternion rotation
		{
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
		}

		internal Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);
		public Transform GetChild(int index) => children[index];

		/// <summary>Keeps the world position, rotation and scale.</summary>
		public void SetParent(Transform newParent)
		{
			Vector3 p = position, s = lossyScale;
			Quaternion r = rotation;
			parentTransform?.children.Remove(this);
			parentTransform = newParent;
			newParent?.children.Add(this);
			position = p;
			rotation = r;
			localScale = newParent == null ? s : Vector3.Divide(s, newParent.lossyScale);
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
	}

	public class RectTransform : Transform { }

	public class MonoBehaviour : Component
	{
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal bool awoken, started;
		internal bool Running => !destroyed && awoken && gameObject.InScene && gameObject.activeInHierarchy;

		internal void Send(string message, object argument = null)
		{
			if (!methods.TryGetValue((GetType(), message), out MethodInfo m))
				methods[(GetType(), message)] = m = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			m?.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { argument });
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var c = new Coroutine { owner = this, routine = routine };
			if (!Running)
			{
				Debug.Log("Coroutine couldn't be started because the game object '" + gameObject.name + "' is inactive!");
				c.done = true;
				return c;
			}
			Engine.coroutines.Add(c);
			c.Step();
			return c;
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		object wait;
		float resumeAt;
		int steppedIn;

		internal void Step()
		{
			steppedIn = Time.frameCount;
			done = !routine.MoveNext();
			wait = routine.Current;
			// WaitForSeconds counts scaled time, so it stalls while timeScale is 0.
			if (wait is WaitForSeconds w)
				resumeAt = Time.time + w.seconds;
		}

		internal bool Ready(bool endOfFrame) => wait is WaitForEndOfFrame ? endOfFrame :
			!endOfFrame && steppedIn < Time.frameCount && (wait is WaitForSeconds ? Time.time >= resumeAt : !(wait is Coroutine c) || c.done);
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class RequireComponent : Attribute
	{
		/// <summary>
		/// The type is ignored, so AddComponent adds no required component; Unity adds it
		/// automatically.
		/// </summary>
		public RequireComponent(Type type) { }
	}

	/// <summary>The host's part: the scene's objects and the player loop.</summary>
	public static class Engine
	{
		public const float frameTime = 1f / 60;
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		static List<(float at, Action action)> later = new List<(float, Action)>();
		internal static bool loaded;

		/// <summary>Starts as a new launch of the player would: no objects, time at 0, empty prefs and log.</summary>
		public static void Reset()
		{
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			later.Clear();
			Tween.running.Clear();
			Physics.touching.Clear();
			loaded = false;
			Time.time = Time.realtimeSinceStartup = Time.deltaTime = Time.frameCount = 0;
			Time.timeScale = 1;
			Random.generator = new System.Random(1);
			PlayerPrefs.values.Clear();
			Debug.log.Clear();
			Application.platform = RuntimePlatform.Android;
			Application.persistentDataPath = Directory.CreateTempSubdirectory("persistentDataPath").FullName;
			Services.Reset();
		}

		/// <summary>Marks an object as a prefab: an asset that is not in the scene and is only cloned.</summary>
		public static GameObject Prefab(GameObject go)
		{
			go.prefab = true;
			return go;
		}

		/// <summary>Loads the scene: Awake for every active object.</summary>
		public static void Load()
		{
			loaded = true;
			foreach (GameObject go in objects.Where(o => o.transform.parent == null).ToArray())
				go.Wake();
		}

		internal static void Later(float realSeconds, Action action) => later.Add((Time.realtimeSinceStartup + realSeconds, action));
		internal static IEnumerable<GameObject> Live() => objects.Where(o => o.InScene && o.activeInHierarchy).ToArray();

		internal static void StopInactiveCoroutines() => coroutines.ForEach(c => c.done |= !c.owner.Running);

		public static void Run(float seconds)
		{
			for (int i = 0; i < Math.Round(seconds / frameTime); i++)
				Frame();
		}

		public static void Frame()
		{
			Time.frameCount++;
			Time.realtimeSinceStartup += frameTime;
			Time.deltaTime = frameTime * Time.timeScale;
			Time.time += Time.deltaTime;
			foreach (var call in later.Where(l => l.at <= Time.realtimeSinceStartup).ToArray())
			{
				later.Remove(call);
				call.action();
			}
			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			MonoBehaviour[] all = behaviours.ToArray();
			foreach (MonoBehaviour b in all.Where(b => b.Running && !b.started))
			{
				b.started = true;
				b.Send("Start");
			}
			Physics.Step();
			Send(all, "Update");
			Resume(false);
			Tween.Step(Time.deltaTime);
			Send(all, "LateUpdate");
			Resume(true);
			Input.Clear();
		}

		static void Send(MonoBehaviour[] all, string message)
		{
			foreach (MonoBehaviour b in all)
				if (b.Running && b.started)
					b.Send(message);
		}

		static void Resume(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && c.Ready(endOfFrame))
					c.Step();
			coroutines.RemoveAll(c => c.done);
		}
	}

	public static class Time
	{
		public static float deltaTime, time, realtimeSinceStartup, timeScale = 1;
		public static int frameCount;
	}

	public enum KeyCode { P, LeftArrow, RightArrow }

	public static class Input
	{
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static bool mouseDown;
		public static Vector3 mousePosition;

		public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
		/// <summary>
		/// Only button 0 can ever read as down; Unity also reports the other mouse buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;

		/// <summary>Host: the key is down for the next frame.</summary>
		public static void PressKey(KeyCode key) => keys.Add(key);

		/// <summary>Host: a tap at a screen point in pixels from the bottom-left, down for the next frame.</summary>
		public static void Tap(float x, float y)
		{
			mouseDown = true;
			mousePosition = new Vector3(x, y, 0);
		}

		internal static void Clear()
		{
			keys.Clear();
			mouseDown = false;
		}
	}

	/// <summary>A portrait phone screen.</summary>
	public static class Screen
	{
		public static int width = 1080, height = 1920;
	}

	public enum RuntimePlatform { Android, IPhonePlayer, OSXPlayer }

	/// <summary>Plays an Android phone. Screenshots are blank PNG placeholders: nothing is rendered.</summary>
	public static class Application
	{
		static readonly byte[] blankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");
		/// <summary>
		/// This stays true whatever platform is set to, unlike Unity, which gives false on desktop
		/// players such as OSXPlayer.
		/// </summary>
		public static bool isMobilePlatform => true;
		public static RuntimePlatform platform;
		public static string persistentDataPath;

		/// <summary>
		/// The URL is only logged; Unity opens it.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("OpenURL " + url);

		public static void CaptureScreenshot(string filename, int superSize = 1)
		{
			// A relative name is saved in persistentDataPath, as on a phone.
			string path = Path.Combine(persistentDataPath, filename);
			File.WriteAllBytes(path, blankPng);
			Debug.Log("Screenshot saved to " + path);
		}
	}

	/// <summary>Kept in memory for one launch.</summary>
	public static class PlayerPrefs
	{
		internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public static int GetInt(string key) => values.TryGetValue(key, out object v) ? (int)v : 0;
		public static void SetInt(string key, int value) => values[key] = value;
		public static string GetString(string key) => values.TryGetValue(key, out object v) ? (string)v : string.Empty;
		public static void SetString(string key, string value) => values[key] = value;
	}

	public static class Debug
	{
		/// <summary>Host: every line logged since the launch.</summary>
		public static readonly List<string> log = new List<string>();
		public static void Log(object message) => log.Add(message.ToString());
	}
}
