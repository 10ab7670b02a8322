// Stand-in for Unity's Object, GameObject, Component, Behaviour and MonoBehaviour: a real object tree with lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		[NonSerialized] string objectName = "";

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		static bool Dead(Object o)
		{
			return (object)o == null || o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = Dead(a), bn = Dead(b);
			if (an || bn)
			{
				return an && bn;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Dead(o); }
		/// <summary>
		/// Only reference equality is used here, so a destroyed object's Equals(null) gives false.
		/// Unity's Equals compares the way == does, so there a destroyed object equals null.
		/// </summary>
		public override bool Equals(object o) { return base.Equals(o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static Object Instantiate(Object original) { return Engine.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, null); }
		public static void Destroy(Object obj) { Engine.Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (go != null)
			{
				go.transform.root.gameObject.keep = true;
			}
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
				}
				foreach (Component c in go.components)
				{
					if (type.IsInstanceOfType(c))
					{
						found.Add(c);
					}
				}
			}
			return found.ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] internal bool activeField = true;
		[NonSerialized] internal bool placeholder;
		[NonSerialized] internal int placeholderDepth;
		[NonSerialized] internal bool asset;
		[NonSerialized] internal bool keep;
		[NonSerialized] Transform transformField;
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			transformField = new Transform();
			transformField.go = this;
			components.Add(transformField);
			Engine.Register(this);
		}

		public Transform transform { get { return transformField; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeField; } }

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || asset || !activeField)
				{
					return false;
				}
				Transform p = transformField.parentField;
				return p == null || p.go.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (activeField == value || destroyed)
			{
				return;
			}
			activeField = value;
			Engine.Refresh(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			// As the engine: the bare MonoBehaviour and abstract types are no scripts, so none is added.
			if (type.IsAbstract || type == typeof(MonoBehaviour))
			{
				Debug.LogError("Cannot add component of type '" + type.Name + "' because it is abstract. Add component of type that is derived from '" + type.Name + "' instead.");
				return null;
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			Engine.Attach(this, c);
			if (placeholder)
			{
				Engine.Fill(c, placeholderDepth);
			}
			Engine.Refresh(this);
			return c;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		/// <summary>
		/// On a placeholder object, a concrete type that is not found is added and then returned.
		/// Unity returns null in that case.
		/// </summary>
		public Component GetComponent(Type type)
		{
			Component found = Find(type);
			if (found != null)
			{
				return found;
			}
			if (placeholder && !type.IsAbstract && !type.IsInterface && !destroyed)
			{
				return AddComponent(type);
			}
			return null;
		}

		// Lookup without a placeholder's adding.
		internal Component Find(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			Type t = Engine.FindType(type);
			return t == null ? null : GetComponent(t);
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (Component c in components)
			{
				if (c is T && !c.destroyed)
				{
					list.Add((T)c);
				}
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> list = new List<T>();
			Collect(this, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> list) where T : Component
		{
			if (!go.activeInHierarchy)
			{
				return;
			}
			list.AddRange(go.GetComponents<T>());
			foreach (Transform child in go.transform.children.ToArray())
			{
				Collect(child.go, list);
			}
		}

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy)
			{
				foreach (Component c in components.ToArray())
				{
					if (c is MonoBehaviour && !c.destroyed && Engine.CallWithArgument(c, methodName, value))
					{
						received = true;
					}
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (go.activeInHierarchy && go.name == name)
				{
					return go;
				}
			}
			return null;
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		[NonSerialized] internal bool awoken;
		[NonSerialized] internal bool onState;
		[NonSerialized] internal bool started;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go == null ? null : go.transform; } }

		public override string name
		{
			get { return go == null ? base.name : go.name; }
			set
			{
				if (go == null)
				{
					base.name = value;
				}
				else
				{
					go.name = value;
				}
			}
		}

		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public Component GetComponent(string type) { return go.GetComponent(type); }
		public T[] GetComponents<T>() where T : Component { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return go.GetComponentsInChildren<T>(); }
		/// <summary>
		/// This is a plain string compare, so a tag that is not defined just gives false here;
		/// Unity reports an error for an undefined tag.
		/// </summary>
		public bool CompareTag(string t) { return go.tag == t; }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled != value)
				{
					m_Enabled = value;
					if (go != null)
					{
						Engine.Refresh(go);
					}
				}
			}
		}
	}

	/// <summary>
	/// Only StartCoroutine(IEnumerator) and StopAllCoroutines exist in this stub. Unity's
	/// string-based overloads, StopCoroutine and Invoke are absent.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this); }
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal bool running;
		internal object waitFor;
		internal int waitFrame;
		internal float waitUntil;
		internal List<Coroutine> waiters = new List<Coroutine>();
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	// Yielded by other stand-ins (e.g. a request) to wait while keepWaiting is true.
	public abstract class CustomYieldInstruction
	{
		public abstract bool keepWaiting { get; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}
}
