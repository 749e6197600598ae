// Replacement for UnityThreading: UnityThreadHelper, the main-thread dispatcher driven by the frame loop and worker threads.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityThreading;

namespace UnityThreading
{
	/// <summary>Queue of tasks that the helper's Update runs on the main thread.</summary>
	public class Dispatcher
	{
		private readonly Queue<Task> queue = new Queue<Task>();

		public Task Dispatch(Action action)
		{
			return Dispatch(Task.Create(action));
		}

		public Task Dispatch(Task task)
		{
			lock (queue)
				queue.Enqueue(task);
			return task;
		}

		internal void ProcessTasks()
		{
			while (true)
			{
				Task task;
				lock (queue)
				{
					if (queue.Count == 0)
						return;
					task = queue.Dequeue();
				}
				task.Run();
			}
		}
	}

	/// <summary>A worker thread running one action.</summary>
	public class ActionThread
	{
		private readonly Thread thread;

		public ActionThread(Action<ActionThread> action)
		{
			thread = new Thread(() => action(this)) { IsBackground = true };
			thread.Start();
		}
	}
}

/// <summary>Global, as the callers use it without a using.</summary>
public class UnityThreadHelper : MonoBehaviour
{
	private static readonly UnityThreading.Dispatcher dispatcher = new UnityThreading.Dispatcher();
	private static UnityThreadHelper instance;
	private static int mainThreadId = -1;

	internal static bool IsMainThread
	{
		get { return Thread.CurrentThread.ManagedThreadId == mainThreadId; }
	}

	public static UnityThreading.Dispatcher Dispatcher
	{
		get
		{
			if (mainThreadId == -1 || IsMainThread)
				EnsureHelper();
			return dispatcher;
		}
	}

	/// <summary>Creates the hidden object whose Update runs the dispatched tasks; call it on the main thread.</summary>
	public static void EnsureHelper()
	{
		if (instance != null)
			return;
		mainThreadId = Thread.CurrentThread.ManagedThreadId;
		var go = new GameObject("[UnityThreadHelper]");
		DontDestroyOnLoad(go);
		instance = go.AddComponent<UnityThreadHelper>();
	}

	public static ActionThread CreateThread(Action<ActionThread> action)
	{
		return new ActionThread(action);
	}

	private void Update()
	{
		dispatcher.ProcessTasks();
	}
}
