using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	/// <summary>
	/// Tag byte written before each node by Serialize.
	/// </summary>
	public enum JSONBinaryTag
	{
		Array = 1,
		Class = 2,
		Value = 3,
		IntValue = 4,
		DoubleValue = 5,
		BoolValue = 6,
		FloatValue = 7
	}

	/// <summary>
	/// Base of every node. The defaults here are those of a node without children or text;
	/// JSONClass, JSONArray and JSONData override what they hold. Scalars are kept as text, and the
	/// As* properties read and write that text.
	/// </summary>
	public class JSONNode
	{
		public virtual JSONNode this[int aIndex]
		{
			get { return null; }
			set { }
		}

		public virtual JSONNode this[string aKey]
		{
			get { return null; }
			set { }
		}

		public virtual string Value
		{
			get { return ""; }
			set { }
		}

		public virtual int Count
		{
			get { return 0; }
		}

		public string Key { get; set; }

		public virtual void Add(string aKey, JSONNode aItem)
		{
		}

		/// <summary>
		/// Adds without a key: an array appends it, an object stores it under a fresh key.
		/// </summary>
		public virtual void Add(JSONNode aItem)
		{
			Add("", aItem);
		}

		public virtual JSONNode Remove(string aKey)
		{
			return null;
		}

		public virtual JSONNode Remove(int aIndex)
		{
			return null;
		}

		public virtual JSONNode Remove(JSONNode aNode)
		{
			return aNode;
		}

		public virtual IEnumerable<JSONNode> Childs
		{
			get { yield break; }
		}

		public override string ToString()
		{
			return "";
		}

		public virtual string ToString(string aPrefix)
		{
			return ToString();
		}

		public virtual void Serialize(System.IO.BinaryWriter aWriter)
		{
		}

		public int AsInt
		{
			get
			{
				int v;
				return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
			}
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}

		public float AsFloat
		{
			get
			{
				float v;
				return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f;
			}
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}

		public double AsDouble
		{
			get
			{
				double v;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0d;
			}
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}

		public bool AsBool
		{
			get
			{
				bool v;
				return bool.TryParse(Value, out v) && v;
			}
			set { Value = value ? "true" : "false"; }
		}

		public static implicit operator JSONNode(string s)
		{
			return new JSONData(s);
		}

		/// <summary>
		/// A missing key (a JSONLazyCreator) reads as null, like a null node.
		/// </summary>
		public static implicit operator string(JSONNode d)
		{
			return d == null ? null : d.Value;
		}

		/// <summary>
		/// A JSONLazyCreator stands for a missing key and equals null; other nodes compare by
		/// reference.
		/// </summary>
		public static bool operator ==(JSONNode a, object b)
		{
			if (ReferenceEquals(a, b))
				return true;
			bool aMissing = ReferenceEquals(a, null) || a is JSONLazyCreator;
			bool bMissing = ReferenceEquals(b, null) || b is JSONLazyCreator;
			return aMissing && bMissing;
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == obj;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static string Escape(string aText)
		{
			StringBuilder sb = new StringBuilder();
			if (aText == null)
				return "";
			foreach (char c in aText)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default: sb.Append(c); break;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Parses JSON text whose root is an object or an array. Scalars become JSONData holding
		/// their text (null, true and numbers included). Returns null for any other or malformed
		/// text.
		/// </summary>
		public static JSONNode Parse(string aJSON)
		{
			if (aJSON == null)
				return null;
			int i = 0;
			try
			{
				JSONNode root = ParseValue(aJSON, ref i);
				SkipSpace(aJSON, ref i);
				if (i < aJSON.Length || !(root is JSONClass || root is JSONArray))
					return null;
				return root;
			}
			catch (FormatException)
			{
				return null;
			}
		}

		private static char At(string s, int i)
		{
			return i < s.Length ? s[i] : '\0';
		}

		private static void SkipSpace(string s, ref int i)
		{
			while (i < s.Length && char.IsWhiteSpace(s[i]))
				i++;
		}

		private static void Expect(string s, ref int i, char c)
		{
			SkipSpace(s, ref i);
			if (At(s, i) != c)
				throw new FormatException("JSON: '" + c + "' expected at " + i);
			i++;
		}

		private static JSONNode ParseValue(string s, ref int i)
		{
			SkipSpace(s, ref i);
			char c = At(s, i);
			if (c == '{')
			{
				JSONClass obj = new JSONClass();
				i++;
				SkipSpace(s, ref i);
				if (At(s, i) == '}')
				{
					i++;
					return obj;
				}
				char sep;
				do
				{
					SkipSpace(s, ref i);
					string key = ParseString(s, ref i);
					Expect(s, ref i, ':');
					obj[key] = ParseValue(s, ref i);
					SkipSpace(s, ref i);
					sep = At(s, i++);
				}
				while (sep == ',');
				if (sep != '}')
					throw new FormatException("JSON: '}' expected at " + (i - 1));
				return obj;
			}
			if (c == '[')
			{
				JSONArray arr = new JSONArray();
				i++;
				SkipSpace(s, ref i);
				if (At(s, i) == ']')
				{
					i++;
					return arr;
				}
				char sep;
				do
				{
					arr.Add(ParseValue(s, ref i));
					SkipSpace(s, ref i);
					sep = At(s, i++);
				}
				while (sep == ',');
				if (sep != ']')
					throw new FormatException("JSON: ']' expected at " + (i - 1));
				return arr;
			}
			if (c == '"')
				return new JSONData(ParseString(s, ref i));

			// A bare token: number, true, false or null, kept as its text.
			int start = i;
			while (i < s.Length && ",:]}\"{[".IndexOf(s[i]) < 0 && !char.IsWhiteSpace(s[i]))
				i++;
			if (i == start)
				throw new FormatException("JSON: value expected at " + i);
			return new JSONData(s.Substring(start, i - start));
		}

		private static string ParseString(string s, ref int i)
		{
			if (At(s, i) != '"')
				throw new FormatException("JSON: '\"' expected at " + i);
			i++;
			StringBuilder sb = new StringBuilder();
			while (true)
			{
				char c = At(s, i++);
				if (i > s.Length)
					throw new FormatException("JSON: unterminated string");
				if (c == '"')
					return sb.ToString();
				if (c != '\\')
				{
					sb.Append(c);
					continue;
				}
				c = At(s, i++);
				switch (c)
				{
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u':
						if (i + 4 > s.Length)
							throw new FormatException("JSON: bad \\u escape");
						sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
						i += 4;
						break;
					default: sb.Append(c); break;
				}
			}
		}
	}
	// End of JSONNode

	/// <summary>
	/// Stands for a key or index that is not there. It equals null, reads as empty, and indexing
	/// it gives further lazy nodes. Assigning through it creates the missing nodes: an object when
	/// reached by a key, an array when reached by an index, added to the parent under the key.
	/// </summary>
	public class JSONLazyCreator : JSONNode
	{
		private JSONNode m_Node;
		private string m_Key;

		public JSONLazyCreator(JSONNode aNode)
		{
			m_Node = aNode;
		}

		public JSONLazyCreator(JSONNode aNode, string aKey)
		{
			m_Node = aNode;
			m_Key = aKey;
		}

		private void Set(JSONNode aVal)
		{
			if (m_Key == null)
				m_Node.Add(aVal);
			else
				m_Node.Add(m_Key, aVal);
		}

		public override JSONNode this[int aIndex]
		{
			get { return new JSONLazyCreator(this); }
			set { Add(value); }
		}

		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this, aKey); }
			set { Add(aKey, value); }
		}

		/// <summary>
		/// Setting a value (also through AsInt and the other As* setters) stores it in the parent.
		/// </summary>
		public override string Value
		{
			get { return ""; }
			set { Set(new JSONData(value)); }
		}

		public override void Add(JSONNode aItem)
		{
			JSONArray tmp = new JSONArray();
			tmp.Add(aItem);
			Set(tmp);
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			JSONClass tmp = new JSONClass();
			tmp.Add(aKey, aItem);
			Set(tmp);
		}
	}
	// End of JSONLazyCreator
}
