// Stand-in for Unity: coroutines and the yield instructions they wait on (null, WaitForSeconds, WaitForEndOfFrame, WaitForFixedUpdate, nested routines, WWW, AsyncOperation).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction {}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction {}
	public sealed class WaitForFixedUpdate : YieldInstruction {}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal object waitFor;
		internal float resumeTime;
		internal int yieldFrame;
		internal bool finished;
	}

	internal static class Coroutines
	{
		internal enum Phase { Fixed, Update, EndOfFrame }

		static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			running.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		internal static void StartIfRoutine(MonoBehaviour owner, object result, string methodName)
		{
			IEnumerator routine = result as IEnumerator;
			if (routine != null && !owner.destroyed) Start(owner, routine, methodName);
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in running.ToArray())
				if (c.owner == (object)owner && match(c)) { c.finished = true; running.Remove(c); }
		}

		static void Step(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more || c.finished)
			{
				c.finished = true;
				running.Remove(c);
				// A routine waiting on this one goes on at once, as in Unity.
				foreach (Coroutine waiting in running.ToArray())
					if (waiting.waitFor == c && !waiting.finished && !waiting.owner.destroyed) Step(waiting);
				return;
			}
			object current = c.routine.Current;
			c.yieldFrame = Time.frameCount;
			c.waitFor = current;
			WaitForSeconds seconds = current as WaitForSeconds;
			if (seconds != null) c.resumeTime = Time.time + seconds.seconds;
			IEnumerator nested = current as IEnumerator;
			if (nested != null) c.waitFor = Start(c.owner, nested, null);
		}

		static bool Ready(Coroutine c, Phase phase)
		{
			object w = c.waitFor;
			if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
			if (w is WaitForFixedUpdate) return phase == Phase.Fixed;
			if (phase != Phase.Update) return false;
			if (w is Coroutine) return ((Coroutine)w).finished;
			if (w is WWW) return ((WWW)w).isDone;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (c.yieldFrame >= Time.frameCount) return false;
			if (w is WaitForSeconds) return Time.time >= c.resumeTime;
			return true;
		}

		internal static void Resume(Phase phase)
		{
			foreach (Coroutine c in running.ToArray())
				if (!c.finished && !c.owner.destroyed && Ready(c, phase)) Step(c);
		}
	}
}
