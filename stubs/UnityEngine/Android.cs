// Stand-in for Unity's AndroidJavaClass (vibration, notifications): records each call, does nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaClass : IDisposable
	{
		// Every CallStatic made: class name, method name and arguments.
		public static readonly List<KeyValuePair<string, object[]>> Calls = new List<KeyValuePair<string, object[]>>();
		string className;

		public AndroidJavaClass(string className)
		{
			this.className = className;
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Calls.Add(new KeyValuePair<string, object[]>(className + "." + methodName, args));
		}

		public void Dispose()
		{
		}
	}
}
