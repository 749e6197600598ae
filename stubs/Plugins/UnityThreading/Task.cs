// Replacement for UnityThreading: Task, a piece of work run once (on the main thread by the dispatcher) and waited on.
using System;
using System.Threading;

namespace UnityThreading
{
	public class Task
	{
		protected Action<Task> action;
		private readonly ManualResetEvent finished = new ManualResetEvent(false);
		private int started;

		public object UserData;

		protected Task(Action<Task> action)
		{
			this.action = action;
		}

		public bool IsFinished { get; private set; }

		public static Task Create(Action<Task> action)
		{
			return new Task(action);
		}

		public static Task Create(Action action)
		{
			return new Task(t => action());
		}

		public static Task<T> Create<T>(Func<Task, T> function)
		{
			return new Task<T>(function);
		}

		/// <summary>Runs the work unless it has already run; a fault is logged and still ends the task.</summary>
		public void Run()
		{
			if (Interlocked.Exchange(ref started, 1) == 1)
				return;
			try
			{
				action(this);
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogException(e);
			}
			IsFinished = true;
			finished.Set();
		}

		/// <summary>Blocks until the task ran. On the main thread the dispatcher cannot run it meanwhile, so it runs here.</summary>
		public void Wait()
		{
			if (global::UnityThreadHelper.IsMainThread)
				Run();
			finished.WaitOne();
		}
	}

	public class Task<T> : Task
	{
		private T result;

		internal Task(Func<Task, T> function) : base(null)
		{
			action = t => result = function(t);
		}

		public T Result
		{
			get
			{
				Wait();
				return result;
			}
		}
	}
}
