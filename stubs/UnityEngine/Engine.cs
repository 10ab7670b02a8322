// Stand-in for Unity's player internals: object registry, lifecycle messages, destruction, cloning and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<GameObject> built;
		internal static int assetDepth;
		internal static bool inFrame;
		internal static string pendingLevel;
		static List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		static Dictionary<ValueTuple<Type, string, int>, MethodInfo> methods = new Dictionary<ValueTuple<Type, string, int>, MethodInfo>();
		static Dictionary<string, Type> types = new Dictionary<string, Type>();

		internal static void Register(GameObject go)
		{
			// Objects made while a template is built are marked as assets and kept out of the
			// object list, so no lifecycle message or frame reaches them, as with a prefab asset
			// in Unity.
			if (assetDepth > 0)
			{
				go.asset = true;
				return;
			}
			objects.Add(go);
			if (built != null)
			{
				built.Add(go);
			}
		}

		internal static void Attach(GameObject go, Component c)
		{
			c.go = go;
			go.components.Add(c);
		}

		// Brings the components of go and its children in line with their active/enabled state.
		internal static void Refresh(GameObject go)
		{
			if (go == null || go.destroyed || go.asset || built != null)
			{
				return;
			}
			foreach (Component c in go.components.ToArray())
			{
				if (c.destroyed)
				{
					continue;
				}
				if (!c.awoken && go.activeInHierarchy)
				{
					c.awoken = true;
					Call(c, "Awake");
				}
				Behaviour b = c as Behaviour;
				bool on = go.activeInHierarchy && !c.destroyed && c.awoken && (b == null || b.enabled);
				if (on && !c.onState)
				{
					c.onState = true;
					Call(c, "OnEnable");
				}
				else if (!on && c.onState)
				{
					c.onState = false;
					Call(c, "OnDisable");
				}
				if (!go.activeInHierarchy && c is MonoBehaviour)
				{
					StopCoroutines((MonoBehaviour)c);
				}
			}
			foreach (Transform t in go.transform.children.ToArray())
			{
				Refresh(t.go);
			}
		}

		// Finds a method by name on the type or its bases, private ones included.
		internal static MethodInfo Method(Type type, string name, int argc)
		{
			ValueTuple<Type, string, int> key = ValueTuple.Create(type, name, argc);
			MethodInfo m;
			if (methods.TryGetValue(key, out m))
			{
				return m;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
			{
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (mi.Name == name && mi.GetParameters().Length == argc)
					{
						m = mi;
						break;
					}
				}
			}
			methods[key] = m;
			return m;
		}

		internal static object Invoke(MethodInfo m, object target, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static void Call(Component c, string name)
		{
			if (!(c is MonoBehaviour))
			{
				return;
			}
			MethodInfo m = Method(c.GetType(), name, 0);
			if (m != null)
			{
				IEnumerator e = Invoke(m, c, null) as IEnumerator;
				if (e != null && !c.destroyed && c.go.activeInHierarchy)
				{
					StartCoroutine((MonoBehaviour)c, e);
				}
			}
		}

		internal static bool CallWithArgument(Component c, string name, object value)
		{
			MethodInfo m1 = Method(c.GetType(), name, 1);
			if (m1 != null && (value == null ? !m1.GetParameters()[0].ParameterType.IsValueType : m1.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
			{
				Invoke(m1, c, new object[] { value });
				return true;
			}
			MethodInfo m0 = Method(c.GetType(), name, 0);
			if (m0 != null)
			{
				Invoke(m0, c, null);
				return true;
			}
			return false;
		}

		internal static Type FindType(string name)
		{
			Type t;
			if (types.TryGetValue(name, out t))
			{
				return t;
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (!a.IsDynamic)
				{
					foreach (Type x in a.GetExportedTypes())
					{
						if ((x.Name == name || x.FullName == name) && typeof(Object).IsAssignableFrom(x))
						{
							t = x;
						}
					}
				}
			}
			types[name] = t;
			return t;
		}

		// ---- frames

		static float fixedTime;
		static bool loading;

		static List<MonoBehaviour> Live()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
			{
				if (go.activeInHierarchy)
				{
					foreach (Component c in go.components)
					{
						if (c is MonoBehaviour && !c.destroyed)
						{
							list.Add((MonoBehaviour)c);
						}
					}
				}
			}
			return list;
		}

		static void Each(string name)
		{
			foreach (MonoBehaviour b in Live())
			{
				if (b.started && b.onState && !b.destroyed)
				{
					Call(b, name);
				}
			}
		}

		internal static void Step()
		{
			inFrame = true;
			// Every frame lasts Host.FrameDelta of simulated time, realtimeSinceStartup included,
			// whatever the wall clock does, unlike Unity, which measures real time.
			Time.frameDelta = Host.FrameDelta;
			Time.realtimeSinceStartup += Host.FrameDelta;
			Time.time += Time.deltaTime;
			Time.frameCount++;
			Input.BeginFrame();
			// Objects made by a Start get their own Start in a later pass of this frame; after ten
			// passes the rest wait for the next frame, a cap that Unity does not have.
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour b in Live())
				{
					if (!b.started && b.onState && !b.destroyed)
					{
						b.started = true;
						any = true;
						Call(b, "Start");
					}
				}
				if (!any)
				{
					break;
				}
			}
			// At most 50 fixed steps run in one frame, whereas Unity limits catch-up through
			// Time.maximumDeltaTime.
			for (int n = 0; n < 50 && Time.fixedDeltaTime > 0f && fixedTime + Time.fixedDeltaTime <= Time.time; n++)
			{
				fixedTime += Time.fixedDeltaTime;
				Time.inFixed = true;
				Each("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				Time.inFixed = false;
			}
			// A fixed clock that is more than a second behind jumps ahead and the missed steps are
			// dropped: at time 5 with fixedTime 2 and a step of 0.02, the 50 steps bring fixedTime
			// to 3, which is below 4, so fixedTime becomes 5.
			if (fixedTime < Time.time - 1f)
			{
				fixedTime = Time.time;
			}
			Each("Update");
			Resume();
			Each("LateUpdate");
			foreach (KeyValuePair<Object, float> d in doomed.ToArray())
			{
				if (Time.time >= d.Value)
				{
					doomed.Remove(d);
					DestroyNow(d.Key);
				}
			}
			inFrame = false;
			LoadPending();
		}

		internal static void Broadcast(string name, object arg)
		{
			foreach (MonoBehaviour b in Live())
			{
				MethodInfo m = Method(b.GetType(), name, 1);
				if (b.onState && m != null)
				{
					Invoke(m, b, new object[] { arg });
				}
			}
		}

		internal static void Reset(bool keepPersistent)
		{
			// Puts the player back to a fresh start for another run in the same process, which
			// Unity has no call for; with keepPersistent, every object whose root has keep set
			// survives.
			foreach (GameObject go in objects.ToArray())
			{
				if (keepPersistent && go.transform.root.go.keep)
				{
					continue;
				}
				if (!go.destroyed && go.transform.parentField == null)
				{
					Kill(go);
				}
			}
			coroutines.Clear();
			doomed.Clear();
			roots.Clear();
			pendingLevel = null;
			built = null;
			inFrame = false;
			loading = false;
			fixedTime = 0f;
			Time.Reset();
			Input.Reset();
			Physics.Reset();
			Random.seed = 0;
			PlayerPrefs.Load();
			Application.OpenedURLs.Clear();
			Application.loadedLevelName = null;
			AndroidJavaClass.Calls.Clear();
			Loader.cache.Clear();
		}

		// ---- scenes

		static List<Component> roots = new List<Component>();

		internal static void LoadPending()
		{
			if (loading)
			{
				return;
			}
			loading = true;
			while (pendingLevel != null)
			{
				string name = pendingLevel;
				pendingLevel = null;
				Action build;
				// Scenes come from the build actions in Host.Scenes, not from scene files as in
				// Unity; an unknown name logs an error and leaves the current objects in place.
				if (!Host.Scenes.TryGetValue(name, out build))
				{
					Debug.LogError("Level '" + name + "' is not in the scene table");
					continue;
				}
				foreach (GameObject go in objects.ToArray())
				{
					if (go.transform.parentField == null && !go.keep)
					{
						DestroyNow(go);
					}
				}
				Application.loadedLevelName = name;
				Time.levelStart = Time.time;
				built = new List<GameObject>();
				List<GameObject> made = built;
				try
				{
					build();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				roots.Clear();
				foreach (GameObject go in made.ToArray())
				{
					// Each object that the scene table builds counts as a placeholder, and Fill
					// then gives its null serialized references blank objects, which Unity never
					// does.
					go.placeholder = true;
					roots.AddRange(go.components);
				}
				foreach (Component c in roots.ToArray())
				{
					Fill(c, 0);
				}
				built = null;
				roots.Clear();
				foreach (GameObject go in made.ToArray())
				{
					Refresh(go);
				}
			}
			loading = false;
		}

		// ---- coroutines

		static List<Coroutine> coroutines = new List<Coroutine>();

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
			{
				return null;
			}
			if (owner.go == null || owner.destroyed || !owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.owner = owner;
			co.routine = routine;
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		// Runs the routine to its next yield and records what it waits for.
		static void Advance(Coroutine co)
		{
			while (!co.done && !co.running)
			{
				bool more;
				co.running = true;
				try
				{
					more = co.routine.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					more = false;
				}
				co.running = false;
				if (co.done)
				{
					return;
				}
				if (!more)
				{
					Finish(co);
					return;
				}
				object y = co.routine.Current;
				co.waitFor = y;
				co.waitFrame = Time.frameCount + 1;
				co.waitUntil = float.NegativeInfinity;
				if (y is WaitForSeconds)
				{
					co.waitUntil = Time.time + ((WaitForSeconds)y).seconds;
				}
				else if (y is IEnumerator)
				{
					co.waitFor = y = StartCoroutine(co.owner, (IEnumerator)y);
				}
				Coroutine child = y as Coroutine;
				if (child != null)
				{
					if (child.done)
					{
						continue;
					}
					child.waiters.Add(co);
				}
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			co.done = true;
			foreach (Coroutine w in co.waiters)
			{
				if (!w.done && w.waitFor == co)
				{
					Advance(w);
				}
			}
		}

		static void Resume()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || co.waitFrame > Time.frameCount || co.waitFor is Coroutine || Time.time < co.waitUntil)
				{
					continue;
				}
				WWW w = co.waitFor as WWW;
				CustomYieldInstruction cy = co.waitFor as CustomYieldInstruction;
				if ((w != null && !w.isDone) || (cy != null && cy.keepWaiting))
				{
					continue;
				}
				Advance(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		// Stops the owner's coroutines; whoever waits on one of them goes on.
		internal static void StopCoroutines(MonoBehaviour owner)
		{
			List<Coroutine> stopped = coroutines.FindAll(c => c.owner == (object)owner && !c.done);
			foreach (Coroutine co in stopped)
			{
				co.done = true;
			}
			foreach (Coroutine co in stopped)
			{
				Finish(co);
			}
		}

		// ---- destruction

		internal static void Destroy(Object obj, float t)
		{
			if (obj != null)
			{
				doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null)
			{
				return;
			}
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if (c is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + c.name + "'.");
			}
			else if (go != null)
			{
				Transform p = go.transform.parentField;
				if (p != null)
				{
					p.children.Remove(go.transform);
				}
				Kill(go);
			}
			else if (c != null && c.go != null)
			{
				Disable(c);
				if (c.awoken)
				{
					Call(c, "OnDestroy");
				}
				c.destroyed = true;
				c.go.components.Remove(c);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		static void Disable(Component c)
		{
			if (c.onState)
			{
				c.onState = false;
				Call(c, "OnDisable");
			}
			if (c is MonoBehaviour)
			{
				StopCoroutines((MonoBehaviour)c);
			}
		}

		static void Kill(GameObject go)
		{
			foreach (Transform t in go.transform.children.ToArray())
			{
				Kill(t.go);
			}
			foreach (Component c in go.components.ToArray())
			{
				Disable(c);
			}
			foreach (Component c in go.components.ToArray())
			{
				if (c.awoken)
				{
					Call(c, "OnDestroy");
				}
				c.destroyed = true;
			}
			go.destroyed = true;
			objects.Remove(go);
		}

		// ---- serialized fields: cloning and placeholders

		const int ArrayCount = 3;
		static readonly object Skip = new object();
		static Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

		// The fields Unity would serialize: public or [SerializeField], not static, readonly or [NonSerialized].
		internal static List<FieldInfo> Fields(Type type)
		{
			List<FieldInfo> list;
			if (fieldCache.TryGetValue(type, out list))
			{
				return list;
			}
			list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
					{
						list.Add(f);
					}
				}
			}
			fieldCache[type] = list;
			return list;
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
		// A [Serializable] class of the game's or a library's own (not the runtime's, like Dictionary).
		static bool IsSerializableClass(Type t) { return t.IsClass && !t.IsAbstract && t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null; }

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject src = original as GameObject ?? ((Component)original).go;
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject root = CloneTree(src, null, map);
			foreach (KeyValuePair<object, object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopyFields(pair.Key, pair.Value, map, 0);
				}
			}
			root.name = src.name + "(Clone)";
			root.transform.localPosition = position ?? src.transform.position;
			root.transform.localRotation = rotation ?? src.transform.rotation;
			Refresh(root);
			return original is GameObject ? root : (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			GameObject g = new GameObject(src.name);
			g.activeField = src.activeField;
			g.layer = src.layer;
			g.tag = src.tag;
			g.placeholder = src.placeholder;
			g.placeholderDepth = src.placeholderDepth;
			map[src] = g;
			map[src.transform] = g.transform;
			g.transform.localPosition = src.transform.localPosition;
			g.transform.localRotation = src.transform.localRotation;
			g.transform.localScale = src.transform.localScale;
			if (parent != null)
			{
				g.transform.parentField = parent;
				parent.children.Add(g.transform);
			}
			foreach (Component c in src.components)
			{
				if (!(c is Transform) && !c.destroyed)
				{
					Component n = (Component)Activator.CreateInstance(c.GetType(), true);
					Attach(g, n);
					map[c] = n;
				}
			}
			foreach (Transform child in src.transform.children.ToArray())
			{
				if (!child.go.destroyed)
				{
					CloneTree(child.go, g.transform, map);
				}
			}
			return g;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map, int nest)
		{
			foreach (FieldInfo f in Fields(src.GetType()))
			{
				object v = CopyValue(f.GetValue(src), f.FieldType, map, nest);
				if (v != Skip)
				{
					f.SetValue(dst, v);
				}
			}
		}

		static object CopyValue(object v, Type type, Dictionary<object, object> map, int nest)
		{
			if (v == null || type.IsValueType || v is string)
			{
				return v;
			}
			if (v is Object)
			{
				object m;
				return map.TryGetValue(v, out m) ? m : v;
			}
			if (nest > 7)
			{
				return Skip;
			}
			if (type.IsArray)
			{
				Array a = (Array)v;
				Array b = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e = CopyValue(a.GetValue(i), type.GetElementType(), map, nest + 1);
					if (e == Skip)
					{
						return Skip;
					}
					b.SetValue(e, i);
				}
				return b;
			}
			if (IsList(type))
			{
				IList a = (IList)v;
				IList b = (IList)Activator.CreateInstance(type);
				foreach (object x in a)
				{
					object e = CopyValue(x, type.GetGenericArguments()[0], map, nest + 1);
					if (e == Skip)
					{
						return Skip;
					}
					b.Add(e);
				}
				return b;
			}
			if (IsSerializableClass(type) && v.GetType() == type)
			{
				object b = Activator.CreateInstance(type, true);
				CopyFields(v, b, map, nest + 1);
				return b;
			}
			return Skip;
		}

		// Gives the null serialized references of c blank objects, to Host.PlaceholderDepth levels.
		internal static void Fill(Component c, int depth)
		{
			if (depth >= Host.PlaceholderDepth)
			{
				return;
			}
			FillFields(c, c, depth, 0);
		}

		static void FillFields(object target, Component owner, int depth, int nest)
		{
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				object v = f.GetValue(target);
				object n = Blank(v, f.FieldType, f.Name, owner, depth, nest);
				if (n != v)
				{
					f.SetValue(target, n);
				}
			}
		}

		static object Blank(object v, Type type, string name, Component owner, int depth, int nest)
		{
			if (typeof(Object).IsAssignableFrom(type))
			{
				// A null reference field gets a made-up object from MakeFor, whereas Unity leaves
				// an unassigned reference null.
				return v != null ? v : MakeFor(type, name, owner, depth);
			}
			if (type == typeof(string))
			{
				return v ?? "";
			}
			if (nest > 5)
			{
				return v;
			}
			if (type.IsArray || IsList(type))
			{
				Type e = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				// A null array or list of Unity objects gets three slots, each then filled, where
				// Unity gives an empty one; other element types start empty, as in Unity.
				int count = typeof(Object).IsAssignableFrom(e) ? ArrayCount : 0;
				IList list = (IList)v;
				if (list == null)
				{
					list = type.IsArray ? (IList)Array.CreateInstance(e, count) : (IList)Activator.CreateInstance(type);
					for (int i = 0; !type.IsArray && i < count; i++)
					{
						list.Add(null);
					}
				}
				for (int i = 0; i < list.Count; i++)
				{
					object x = list[i];
					object y = Blank(x, e, name + i, owner, depth, nest + 1);
					if (y != x)
					{
						list[i] = y;
					}
				}
				return list;
			}
			if (IsSerializableClass(type))
			{
				if (v == null)
				{
					v = Activator.CreateInstance(type, true);
				}
				FillFields(v, owner, depth, nest + 1);
			}
			return v;
		}

		static Object MakeFor(Type declared, string name, Component owner, int depth)
		{
			Type t = declared;
			bool active = true;
			for (Type o = owner.GetType(); o != null; o = o.BaseType)
			{
				KeyValuePair<Type, bool> bound;
				if (Host.bindings.TryGetValue(o.FullName + "." + name, out bound))
				{
					t = bound.Key;
					active = bound.Value;
					break;
				}
			}
			// A field whose name contains prefab, in any case, gets a template outside the scene,
			// marked as an asset, in place of the prefab that Unity would load.
			bool template = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
			if (t == typeof(GameObject))
			{
				GameObject p = MakePlaceholder(name, owner.transform, depth + 1, template);
				p.activeField = active;
				return p;
			}
			if (typeof(Component).IsAssignableFrom(t))
			{
				if (t.IsAbstract)
				{
					return null;
				}
				if (!template && t != typeof(Transform))
				{
					foreach (Component r in roots)
					{
						// A root object is shared; the parts that the table builds under it are its own.
						if (t.IsInstanceOfType(r) && r.transform.parentField == null)
						{
							return r;
						}
					}
				}
				GameObject g = MakePlaceholder(name, owner.transform, depth + 1, template);
				g.activeField = active;
				if (t == typeof(Transform))
				{
					return g.transform;
				}
				Component n = (Component)Activator.CreateInstance(t, true);
				Attach(g, n);
				Fill(n, depth + 1);
				return n;
			}
			if (!t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
			{
				Object a = (Object)Activator.CreateInstance(t);
				a.name = name;
				return a;
			}
			return null;
		}

		// A blank object made by the stand-in: a child of parent, or an asset when a template or under an asset.
		internal static GameObject MakePlaceholder(string name, Transform parent, int depth, bool template = false)
		{
			bool asAsset = template || (parent != null && parent.go.asset);
			if (asAsset)
			{
				assetDepth++;
			}
			GameObject g = new GameObject(name);
			if (asAsset)
			{
				assetDepth--;
			}
			g.placeholder = true;
			g.placeholderDepth = depth;
			if (parent != null && !template)
			{
				g.transform.parentField = parent;
				parent.children.Add(g.transform);
			}
			return g;
		}
	}
}
