// Stand-in for Unity: MonoBehaviour (message callbacks called by the player loop, coroutines, Invoke, print).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		class InvokeCall { public MonoBehaviour owner; public string method; public float time; public float repeatRate; }

		static readonly List<InvokeCall> invokes = new List<InvokeCall>();
		internal bool awoken;
		internal bool started;
		bool enableCalled;

		internal void CallEnable()
		{
			if (enableCalled) return;
			enableCalled = true;
			Engine.Call(this, "OnEnable");
		}

		internal void CallDisable()
		{
			if (!enableCalled) return;
			enableCalled = false;
			Engine.Call(this, "OnDisable");
		}

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1) ?? Engine.FindMethod(GetType(), methodName, 1);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			object[] args = m.GetParameters().Length == 0 ? new object[0] : new[] { value };
			return Coroutines.Start(this, (IEnumerator)Engine.Invoke(this, m, args), methodName);
		}

		public void StopCoroutine(string methodName) { Coroutines.Stop(this, c => c.methodName == methodName); }
		public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, c => c.routine == routine); }
		public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, c => c == routine); }
		public void StopAllCoroutines() { Coroutines.Stop(this, c => true); }

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			invokes.Add(new InvokeCall { owner = this, method = methodName, time = Time.time + time, repeatRate = repeatRate });
		}

		public void CancelInvoke() { invokes.RemoveAll(i => i.owner == (object)this); }
		public void CancelInvoke(string methodName) { invokes.RemoveAll(i => i.owner == (object)this && i.method == methodName); }
		public bool IsInvoking() { return invokes.Any(i => i.owner == (object)this); }
		public bool IsInvoking(string methodName) { return invokes.Any(i => i.owner == (object)this && i.method == methodName); }

		internal static void RunInvokes()
		{
			foreach (InvokeCall call in invokes.Where(i => i.time <= Time.time).ToArray())
			{
				if (!invokes.Contains(call)) continue;
				if (call.repeatRate > 0f) call.time += call.repeatRate; else invokes.Remove(call);
				// A call whose owner is destroyed is skipped but not removed, so a repeating one
				// stays in the list and keeps IsInvoking true; Unity ends a destroyed behaviour's
				// invokes.
				if (!call.owner.destroyed && call.owner.gameObject.activeInHierarchy) Engine.Call(call.owner, call.method);
			}
		}
	}
}
