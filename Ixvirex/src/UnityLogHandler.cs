using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using JsonFx.Json;
using UnityEngine;

// Token: 0x02000512 RID: 1298
public sealed class UnityLogHandler : IEnumerator
{
	// Token: 0x0600231F RID: 8991 RVA: 0x00112290 File Offset: 0x00110490
	private UnityLogHandler()
	{
	}

	/// <summary>
	/// Singleton enumerator run as a coroutine. During a match it batches exception logs and sends
	/// them to the server at most once per second.
	/// </summary>
	static UnityLogHandler()
	{
		UnityLogHandler.Instance = new UnityLogHandler();
	}

	// Token: 0x17000449 RID: 1097
	// (get) Token: 0x06002320 RID: 8992 RVA: 0x001122E2 File Offset: 0x001104E2
	// (set) Token: 0x06002321 RID: 8993 RVA: 0x001122E9 File Offset: 0x001104E9
	public static UnityLogHandler Instance { get; private set; }

	// Token: 0x1700044A RID: 1098
	// (get) Token: 0x06002325 RID: 8997 RVA: 0x00112303 File Offset: 0x00110503
	object IEnumerator.Current
	{
		get
		{
			return null;
		}
	}

	// Token: 0x06002327 RID: 8999 RVA: 0x00112318 File Offset: 0x00110518
	bool IEnumerator.MoveNext()
	{
		// The flag is set before the early return, so HandleLog will not start a second copy while
		// this one is waiting.
		this.m_RoutineRunning = true;
		// Returning true keeps the coroutine alive until the send interval has passed.
		if (this.m_NextSendTime > Time.realtimeSinceStartup)
		{
			return true;
		}
		// The interval uses realtimeSinceStartup, so slowing timeScale does not delay sending.
		this.m_NextSendTime = Time.realtimeSinceStartup + 1f;
		// Outside a started, unended match the routine stops and clears its running flag, so the
		// next exception starts it again.
		if (MainGame.GameStarted && !MainGame.GameEnded)
		{
			if (this.m_ExceptionLogged)
			{
				foreach (KeyValuePair<string, int> keyValuePair in this.m_ExceptionDic)
				{
					// Each line is the stored count followed by the message and stack.
					this.m_StringBuilder.AppendFormat("[{0}次] {1}", keyValuePair.Value, keyValuePair.Key);
					this.m_StringBuilder.AppendLine();
				}
				this.m_JsonList.Add(this.m_StringBuilder.ToString());
				Socket.Write("log_player_expcetion " + JsonWriter.Serialize(this.m_JsonList));
				// The buffers are emptied after each send so the next batch starts fresh.
				this.m_StringBuilder.Remove(0, this.m_StringBuilder.Length);
				this.m_JsonList.Clear();
				this.m_ExceptionDic.Clear();
				this.m_ExceptionLogged = false;
			}
			return true;
		}
		this.m_RoutineRunning = false;
		return false;
	}

	// Token: 0x06002328 RID: 9000 RVA: 0x000023F4 File Offset: 0x000005F4
	void IEnumerator.Reset()
	{
	}

	// Token: 0x06002329 RID: 9001 RVA: 0x00112460 File Offset: 0x00110660
	public static void Init()
	{
	}

	// Token: 0x0600232A RID: 9002 RVA: 0x00112468 File Offset: 0x00110668
	private bool IsExcludeCondition(string condition)
	{
		for (int i = 0; i < UnityLogHandler.ExcludeStartWith.Length; i++)
		{
			// IndexOf returning 0 means the condition begins with one of the listed prefixes;
			// those messages are ignored.
			if (condition.IndexOf(UnityLogHandler.ExcludeStartWith[i]) == 0)
			{
				return true;
			}
		}
		return false;
	}

	// Token: 0x0600232B RID: 9003 RVA: 0x001124A8 File Offset: 0x001106A8
	private void HandleLog(string condition, string stackTrace, LogType type)
	{
		DebugWindow.Debugger arg;
		// Only LogType.Exception is handled; every other log type returns here.
		if (type != LogType.Exception)
		{
			return;
		}
		arg = DebugWindow.Debugger.UnityException;
		if (this.IsExcludeCondition(condition))
		{
			return;
		}
		// The key is message plus stack, so the same message from different call sites is counted
		// separately.
		string text = condition + Environment.NewLine + stackTrace;
		if (MainGame.GameStarted && !MainGame.GameEnded && type == LogType.Exception)
		{
			if (this.m_ExceptionDic.ContainsKey(text))
			{
				this.m_ExceptionDic[text]++;
			}
			else
			{
				this.m_ExceptionDic[text] = 0;
			}
			this.m_ExceptionLogged = true;
			if (!this.m_RoutineRunning)
			{
				AssetLibrary.Instance.StartCoroutine(this);
			}
		}
		// Text seen before goes only to the debug window; its first occurrence also goes to the
		// issue log. The seen-set is never cleared here.
		if (this.mSendMessage.Contains(text))
		{
			DebugWindow.Instance.Log(arg, text);
			return;
		}
		this.mSendMessage.Add(text);
		if (type == LogType.Exception)
		{
			DebugIssue.Instance.LogToIssue(text);
		}
	}

	// Token: 0x0400220E RID: 8718
	private const float SEND_INTERVAL = 1f;

	// Token: 0x0400220F RID: 8719
	private List<object> m_JsonList = new List<object>();

	// Token: 0x04002210 RID: 8720
	private StringBuilder m_StringBuilder = new StringBuilder();

	// Token: 0x04002211 RID: 8721
	private Dictionary<string, int> m_ExceptionDic = new Dictionary<string, int>();

	// Token: 0x04002212 RID: 8722
	private float m_NextSendTime;

	// Token: 0x04002213 RID: 8723
	private bool m_RoutineRunning;

	// Token: 0x04002214 RID: 8724
	private bool m_ExceptionLogged;

	// Token: 0x04002215 RID: 8725
	private static readonly string[] ExcludeStartWith = new string[]
	{
		"View ID AllocatedID",
		"Could't invoke RPC function",
		"Received state update for view id"
	};

	// Token: 0x04002216 RID: 8726
	private HashSet<string> mSendMessage = new HashSet<string>();
}
