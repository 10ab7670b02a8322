// Stand-in for Unity's Resources: loads prefabs and texts from Resources/<path>.json beside the program.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static T[] LoadAll<T>(string path) where T : Object { return Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o); }
		public static Object Load(string path, Type type) { return Loader.Load(path, type); }
		public static Object[] LoadAll(string path, Type type) { return Loader.LoadAll(path, type); }
	}

	// Prefab form: { "name": …, "layer": …, "tag": …, "active": …, "position": {x,y,z}, "components": { "TypeName": { "field": value } } };
	// a field that holds an object (or one of its components) may take such a form inline: a child object of the prefab.
	// Any other file is a TextAsset. Loaded prefabs are assets (no lifecycle) and placeholders.
	internal static class Loader
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		internal static Object Load(string path, Type type)
		{
			// A path that already carries the file's extension is found by the second lookup;
			// Unity expects the path with the extension left out.
			path = path.Trim('/');
			string file = Path.Combine(Root, path + ".json");
			if (!File.Exists(file))
			{
				file = Path.Combine(Root, path);
				if (!File.Exists(file))
				{
					return null;
				}
			}
			Object asset;
			if (!cache.TryGetValue(path, out asset))
			{
				asset = cache[path] = Read(file);
			}
			return Pick(asset, type);
		}

		// The asset, or its component of the type.
		internal static Object Pick(Object asset, Type type)
		{
			GameObject go = asset as GameObject;
			if (go != null && typeof(Component).IsAssignableFrom(type))
			{
				foreach (Component c in go.components)
				{
					if (type.IsInstanceOfType(c))
					{
						return c;
					}
				}
				return null;
			}
			return type.IsInstanceOfType(asset) ? asset : null;
		}

		internal static Object[] LoadAll(string path, Type type)
		{
			List<Object> found = new List<Object>();
			string dir = Path.Combine(Root, path.Trim('/'));
			if (Directory.Exists(dir))
			{
				List<string> files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
				files.Sort(StringComparer.Ordinal);
				foreach (string f in files)
				{
					string rel = Path.GetRelativePath(Root, f).Replace('\\', '/');
					Object o = Load(rel.EndsWith(".json") ? rel.Substring(0, rel.Length - 5) : rel, type);
					if (o != null)
					{
						found.Add(o);
					}
				}
			}
			return found.ToArray();
		}

		static Object Read(string file)
		{
			string text = File.ReadAllText(file);
			string name = Path.GetFileNameWithoutExtension(file);
			JsonElement root;
			try
			{
				root = JsonDocument.Parse(text).RootElement;
			}
			catch (JsonException)
			{
				root = default(JsonElement);
			}
			JsonElement comps;
			if (root.ValueKind != JsonValueKind.Object || !root.TryGetProperty("components", out comps))
			{
				TextAsset t = new TextAsset();
				t.name = name;
				t.text = text;
				return t;
			}
			return Build(root, name, null);
		}

		// One object of a prefab; an object given inline as the value of a field is a child of the object that holds the field.
		internal static GameObject Build(JsonElement root, string name, Transform parent)
		{
			Engine.assetDepth++;
			GameObject go = new GameObject(name);
			Engine.assetDepth--;
			go.placeholder = true;
			if (parent != null)
			{
				go.transform.parentField = parent;
				parent.children.Add(go.transform);
			}
			JsonElement e;
			if (root.TryGetProperty("active", out e))
			{
				go.activeField = e.GetBoolean();
			}
			if (root.TryGetProperty("position", out e))
			{
				go.transform.localPosition = (Vector3)Value(e, typeof(Vector3), go, "position");
			}
			if (root.TryGetProperty("name", out e))
			{
				go.name = e.GetString();
			}
			if (root.TryGetProperty("layer", out e))
			{
				go.layer = e.GetInt32();
			}
			if (root.TryGetProperty("tag", out e))
			{
				go.tag = e.GetString();
			}
			List<KeyValuePair<Component, JsonElement>> made = new List<KeyValuePair<Component, JsonElement>>();
			JsonElement comps;
			if (!root.TryGetProperty("components", out comps))
			{
				comps = JsonDocument.Parse("{}").RootElement;
			}
			foreach (JsonProperty p in comps.EnumerateObject())
			{
				Type t = Engine.FindType(p.Name);
				if (t == null || !typeof(Component).IsAssignableFrom(t))
				{
					Debug.LogError("Resources: no component type " + p.Name + " in " + name);
					continue;
				}
				Component c = t == typeof(Transform) ? go.transform : (Component)Activator.CreateInstance(t, true);
				if (c != go.transform)
				{
					Engine.Attach(go, c);
				}
				made.Add(new KeyValuePair<Component, JsonElement>(c, p.Value));
			}
			foreach (KeyValuePair<Component, JsonElement> m in made)
			{
				SetFields(m.Key, m.Value, go);
			}
			foreach (KeyValuePair<Component, JsonElement> m in made)
			{
				Engine.Fill(m.Key, 0);
			}
			// A reference given as null stays empty: the prefab has no such object, and no blank one.
			foreach (KeyValuePair<Component, JsonElement> m in made)
			{
				if (m.Value.ValueKind != JsonValueKind.Object)
				{
					continue;
				}
				foreach (JsonProperty p in m.Value.EnumerateObject())
				{
					FieldInfo f = p.Value.ValueKind == JsonValueKind.Null ? Engine.Fields(m.Key.GetType()).Find(x => x.Name == p.Name) : null;
					if (f != null && typeof(Object).IsAssignableFrom(f.FieldType))
					{
						Object blank = (Object)f.GetValue(m.Key);
						GameObject held = blank is Component ? ((Component)blank).gameObject : blank as GameObject;
						if (held != null && held.transform.parentField == go.transform)
						{
							Engine.DestroyNow(held);
						}
						f.SetValue(m.Key, null);
					}
				}
			}
			return go;
		}

		static void SetFields(object target, JsonElement values, GameObject owner)
		{
			if (values.ValueKind != JsonValueKind.Object)
			{
				return;
			}
			List<FieldInfo> fields = Engine.Fields(target.GetType());
			foreach (JsonProperty p in values.EnumerateObject())
			{
				FieldInfo f = fields.Find(x => x.Name == p.Name) ?? fields.Find(x => string.Equals(x.Name, p.Name, StringComparison.OrdinalIgnoreCase));
				if (f == null)
				{
					Debug.LogError("Resources: no serialized field " + p.Name + " on " + target.GetType().Name);
					continue;
				}
				f.SetValue(target, Value(p.Value, f.FieldType, owner, f.Name));
			}
		}

		static object Value(JsonElement e, Type t, GameObject owner, string name)
		{
			if (e.ValueKind == JsonValueKind.Null)
			{
				return t.IsValueType ? Activator.CreateInstance(t) : null;
			}
			if (t == typeof(string))
			{
				return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			}
			if (t.IsEnum)
			{
				return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString()) : Enum.ToObject(t, e.GetInt64());
			}
			if (t == typeof(bool))
			{
				return e.GetBoolean();
			}
			if (t.IsPrimitive)
			{
				return Convert.ChangeType(e.GetDouble(), t);
			}
			if (typeof(Object).IsAssignableFrom(t) && e.ValueKind == JsonValueKind.Object)
			{
				GameObject child = Build(e, name, owner.transform);
				return t == typeof(GameObject) || t == typeof(Object) ? child : (object)child.Find(t);
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				return Load(e.GetString(), t);
			}
			if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
			{
				Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				List<object> items = new List<object>();
				foreach (JsonElement x in e.EnumerateArray())
				{
					items.Add(Value(x, et, owner, name + items.Count));
				}
				IList list = t.IsArray ? (IList)Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(t);
				for (int i = 0; i < items.Count; i++)
				{
					if (t.IsArray)
					{
						list[i] = items[i];
					}
					else
					{
						list.Add(items[i]);
					}
				}
				return list;
			}
			object o = Activator.CreateInstance(t, true);
			SetFields(o, e, owner);
			return o;
		}
	}
}
