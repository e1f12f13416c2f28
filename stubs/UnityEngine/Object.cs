// Stand-in for the Unity engine: objects, components, game objects and the transform hierarchy.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;

		public virtual string name { get; set; }

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b) {
			if ((object)a == null) {
				return (object)b == null || b.destroyed;
			}
			if ((object)b == null) {
				return a.destroyed;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other) { return base.Equals(other); }

		public override int GetHashCode() { return base.GetHashCode(); }

		public static void Destroy(Object obj, float t = 0f) { Engine.Destroy(obj, t); }

		public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null); }

		public static T Instantiate<T>(T original, Transform parent) where T : Object {
			// Only a GameObject can be copied here, since any other Object fails the cast and
			// throws. Unity's Instantiate copies any Object.
			GameObject copy = Engine.Clone((GameObject)(Object)original, parent);
			copy.name = original.name + "(Clone)";
			return (T)(Object)copy;
		}

		internal Object Copy() { return (Object)MemberwiseClone(); }
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

		internal virtual void OnCloned() { }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		internal bool isRunning { get { return enabled && !destroyed && gameObject.isInScene && gameObject.activeInHierarchy; } }
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal readonly bool isInScene;

		public Transform transform { get; private set; }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get; private set; }

		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool isInScene) {
			this.name = name;
			this.isInScene = isInScene;
			activeSelf = true;
			transform = new Transform();
			Engine.Attach(transform, this);
			if (isInScene) {
				Engine.scene.Add(this);
			}
		}

		public static GameObject Find(string name) {
			return Engine.scene.Find(g => g.name == name && g.activeInHierarchy);
		}

		/// <summary>
		/// Only the flag changes: no OnEnable or OnDisable is sent, while Unity sends them when the
		/// active state changes.
		/// </summary>
		public void SetActive(bool value) { activeSelf = value; }

		public T AddComponent<T>() where T : Component {
			T component = Activator.CreateInstance<T>();
			Engine.Attach(component, this);
			return component;
		}

		public T GetComponent<T>() {
			foreach (Component c in components) {
				if (c is T) {
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public T[] GetComponents<T>() {
			List<T> found = new List<T>();
			foreach (Component c in components) {
				if (c is T) {
					found.Add((T)(object)c);
				}
			}
			return found.ToArray();
		}

		// This object's components and those of its active children, as includeInactive false.
		public T[] GetComponentsInChildren<T>() {
			List<T> found = new List<T>(GetComponents<T>());
			foreach (Transform child in transform.children) {
				if (child.gameObject.activeSelf) {
					found.AddRange(child.gameObject.GetComponentsInChildren<T>());
				}
			}
			return found.ToArray();
		}
	}

	// Position is the parent's position plus localPosition: no parent rotation or scale applies.
	public class Transform : Component {
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Vector3 localPosition { get; set; }

		public Vector3 localScale { get; set; }

		public Quaternion rotation { get; set; }

		internal Transform() {
			localScale = Vector3.one;
			rotation = Quaternion.identity;
		}

		public Transform parent { get { return parentTransform; } set { SetParent(value); } }

		public void SetParent(Transform newParent, bool worldPositionStays = true) {
			Vector3 world = position;
			if (parentTransform != null) {
				parentTransform.children.Remove(this);
			}
			parentTransform = newParent;
			if (newParent != null) {
				newParent.children.Add(this);
			}
			if (worldPositionStays) {
				position = world;
			}
		}

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		public Vector3 up {
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		// Turns forward towards the target; worldUp is not needed by anything that reads a rotation.
		public void LookAt(Vector3 target, Vector3 worldUp) { rotation = Quaternion.FromToRotation(Vector3.forward, target - position); }

		public void Rotate(Vector3 eulers) { rotation = rotation * Quaternion.Euler(eulers); }

		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			Quaternion turn = Quaternion.AngleAxis(angle, axis);
			position = point + turn * (position - point);
			rotation = turn * rotation;
		}

		public Transform FindChild(string childName) { return children.Find(c => c.gameObject.name == childName); }

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }
	}

	// The host's side of the engine: the scene, the frame step and the calls Unity makes into scripts.
	public static class Engine {
		internal static readonly List<GameObject> scene = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<float, Object>> delayed = new List<KeyValuePair<float, Object>>();

		// Set by Application.Quit: the host stops running frames.
		public static bool hasQuit;

		public static void Step(float deltaTime) {
			foreach (MonoBehaviour b in behaviours.ToArray()) {
				if (!b.started && b.isRunning) {
					b.started = true;
					Call(b, "Start");
				}
			}
			foreach (MonoBehaviour b in behaviours.ToArray()) {
				if (b.started && b.isRunning) {
					Call(b, "Update");
				}
			}
			foreach (KeyValuePair<float, Object> d in delayed.ToArray()) {
				if (d.Key <= Time.time) {
					delayed.Remove(d);
					Destroy(d.Value, 0f);
				}
			}
			Time.time += deltaTime * Time.timeScale;
			Input.Clear();
		}

		internal static void Attach(Component component, GameObject gameObject) {
			component.gameObject = gameObject;
			gameObject.components.Add(component);
			MonoBehaviour b = component as MonoBehaviour;
			if (b != null) {
				b.started = false;
				behaviours.Add(b);
				// A script attached while its object is inactive never gets Awake or OnEnable
				// here, even after activation, whereas Unity calls them when the object first
				// becomes active.
				if (gameObject.isInScene && gameObject.activeInHierarchy) {
					Call(b, "Awake");
					Call(b, "OnEnable");
				}
			}
		}

		internal static GameObject Clone(GameObject original, Transform parent) {
			GameObject copy = new GameObject(original.name);
			copy.SetActive(original.activeSelf);
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localScale = original.transform.localScale;
			copy.transform.rotation = original.transform.rotation;
			copy.transform.SetParent(parent, false);
			foreach (Component c in original.components) {
				if (!(c is Transform)) {
					Attach(CopyComponent(c), copy);
				}
			}
			foreach (Transform child in original.transform.children) {
				Clone(child.gameObject, copy.transform);
			}
			return copy;
		}

		// The engine's own components copy whole; a script copies the public fields that Unity
		// serializes (values, strings, object references) and starts the rest as a new instance.
		static Component CopyComponent(Component c) {
			Type type = c.GetType();
			if (type.Assembly == typeof(Engine).Assembly) {
				Component same = (Component)c.Copy();
				same.OnCloned();
				return same;
			}
			Component copy = (Component)Activator.CreateInstance(type);
			foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance)) {
				if (f.FieldType.IsValueType || f.FieldType == typeof(string) || typeof(Object).IsAssignableFrom(f.FieldType)) {
					f.SetValue(copy, f.GetValue(c));
				}
			}
			return copy;
		}

		internal static void Destroy(Object obj, float t) {
			if (t > 0f) {
				delayed.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
				return;
			}
			// Only a GameObject is destroyed here, and a component passed in is ignored, while
			// Unity removes that component. Destruction also happens at once, where Unity waits
			// until the end of the current frame.
			GameObject g = obj as GameObject;
			if (g == null || g.destroyed) {
				return;
			}
			foreach (Transform child in g.transform.children.ToArray()) {
				Destroy(child.gameObject, 0f);
			}
			foreach (Component c in g.components) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null) {
					Call(b, "OnDestroy");
					behaviours.Remove(b);
				}
				c.destroyed = true;
			}
			g.transform.SetParent(null, false);
			g.destroyed = true;
			scene.Remove(g);
		}

		static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();

		// Unity finds its messages by name, private ones too; an exception is logged and the frame goes on.
		static void Call(MonoBehaviour b, string message) {
			string key = b.GetType().FullName + "." + message;
			MethodInfo m;
			if (!messages.TryGetValue(key, out m)) {
				m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				messages[key] = m;
			}
			if (m != null) {
				try {
					m.Invoke(b, null);
				}
				catch (TargetInvocationException e) {
					Debug.LogException(e.InnerException);
				}
			}
		}
	}
}
