// Stand-in for Unity: UnityEvent (0 to 3 arguments) and the UnityAction delegates.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	/// <summary>The listeners added from code; no persistent (serialized) calls exist in the stand-in.</summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		readonly List<Delegate> m_Calls = new List<Delegate>();

		protected void AddCall(Delegate call) { if (call != null) m_Calls.Add(call); }

		protected void RemoveCall(Delegate call)
		{
			int index = m_Calls.FindIndex(c => c.Equals(call));
			if (index >= 0) m_Calls.RemoveAt(index);
		}

		/// <summary>A copy, so listeners added or removed while invoking take effect next time.</summary>
		protected Delegate[] Calls() { return m_Calls.ToArray(); }

		public void RemoveAllListeners() { m_Calls.Clear(); }

		/// <summary>
		/// This is always 0 here, while Unity counts the listeners set up in the Inspector.
		/// </summary>
		public int GetPersistentEventCount() { return 0; }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddCall(call); }
		public void RemoveListener(UnityAction call) { RemoveCall(call); }
		public void Invoke() { foreach (var call in Calls()) ((UnityAction)call)(); }
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
		public void Invoke(T0 arg0) { foreach (var call in Calls()) ((UnityAction<T0>)call)(arg0); }
	}

	[Serializable]
	public abstract class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }
		public void Invoke(T0 arg0, T1 arg1) { foreach (var call in Calls()) ((UnityAction<T0, T1>)call)(arg0, arg1); }
	}
}
