// Stand-in for Unity: Animator (parameters and the current state kept; a trigger plays the controller's clip named after it, else
// its first, whose events call their functions on the Animator's object at their times and whose curves set their properties) and Animation.
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
	}

	public class AnimationEvent
	{
		public string functionName { get; set; }
		public float time { get; set; }
	}

	public class AnimationClip : Object
	{
		readonly List<AnimationEvent> clipEvents = new List<AnimationEvent>();
		public float length { get; set; }
		public bool legacy { get; set; }
		public WrapMode wrapMode { get; set; }
		public AnimationEvent[] events { get { return clipEvents.ToArray(); } set { clipEvents.Clear(); clipEvents.AddRange(value); } }
		public void AddEvent(AnimationEvent evt) { clipEvents.Add(evt); }

		// A curve sets a property (a bool from a value other than 0) of a component at a path under the Animator's object.
		internal readonly List<(string path, System.Type type, string property, AnimationCurve curve)> curves = new List<(string, System.Type, string, AnimationCurve)>();
		public void SetCurve(string relativePath, System.Type type, string propertyName, AnimationCurve curve) { curves.Add((relativePath, type, propertyName, curve)); }
	}

	public struct AnimatorStateInfo
	{
		internal int stateHash;
		internal int pathHash;

		public int fullPathHash { get { return pathHash; } }
		public int shortNameHash { get { return stateHash; } }
		public int nameHash { get { return pathHash; } }
		public float normalizedTime { get; internal set; }
		/// <summary>
		/// These values are fixed here: length is always 0 and loop is false, and normalizedTime
		/// stays 0 because GetCurrentAnimatorStateInfo never sets it. Unity reports the state's
		/// clip length, looping and progress.
		/// </summary>
		public float length { get { return 0f; } }
		public bool loop { get { return false; } }
		public bool IsName(string name)
		{
			int hash = Animator.StringToHash(name);
			return hash == stateHash || hash == pathHash;
		}
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
		readonly Dictionary<int, string> stateNames = new Dictionary<int, string>();

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }
		public AnimatorUpdateMode updateMode { get; set; }
		public AnimatorCullingMode cullingMode { get; set; }
		public string currentStateName { get; private set; } = "";

		// Unity names a state's hash by CRC-32 of its name.
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			return (int)~crc;
		}

		T Get<T>(int id) { object value; return parameters.TryGetValue(id, out value) && value is T ? (T)value : default(T); }

		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id)
		{
			// In Unity a transition consumes the trigger, but here it stays true until
			// ResetTrigger, and it also starts the matching clip directly.
			parameters[id] = true;
			if (runtimeAnimatorController == null || runtimeAnimatorController.animationClips.Length == 0) return;
			playing = System.Array.Find(runtimeAnimatorController.animationClips, clip => StringToHash(clip.name) == id) ?? runtimeAnimatorController.animationClips[0];
			playedTime = 0f;
			if (!players.Contains(this)) players.Add(this);
		}

		static readonly List<Animator> players = new List<Animator>();
		AnimationClip playing;
		float playedTime;

		// Called once a frame by the engine's loop: each playing clip's events reached in the frame call their functions.
		internal static void StepAll(float deltaTime)
		{
			players.RemoveAll(a => a == null || a.playing == null);
			foreach (Animator animator in players.ToArray())
			{
				if (!animator.isActiveAndEnabled) continue;
				AnimationClip clip = animator.playing;
				float from = animator.playedTime, to = animator.playedTime += deltaTime * animator.speed;
				// A clip plays once and stops at its length, whatever its wrapMode, where Unity
				// would repeat a looping state.
				if (to >= clip.length) animator.playing = null;
				foreach (var (path, type, property, curve) in clip.curves)
				{
					Transform target = string.IsNullOrEmpty(path) ? animator.transform : animator.transform.Find(path);
					Component component = target != null ? target.GetComponent(type) : null;
					var setter = type.GetProperty(property);
					float value = curve.Evaluate(Mathf.Min(to, clip.length));
					if (component != null && setter != null)
						setter.SetValue(component, setter.PropertyType == typeof(bool) ? (object)(value != 0f) : value);
				}
				// Events are sent with no argument, and an event with no receiver is skipped
				// silently, unlike Unity, which logs an error.
				foreach (AnimationEvent evt in clip.events)
					if (evt.time >= from && (evt.time < to || to >= clip.length))
						animator.gameObject.SendMessage(evt.functionName, SendMessageOptions.DontRequireReceiver);
			}
		}
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { parameters[id] = false; }
		public void SetBool(string name, bool value) { parameters[StringToHash(name)] = value; }
		public void SetBool(int id, bool value) { parameters[id] = value; }
		public bool GetBool(string name) { return Get<bool>(StringToHash(name)); }
		public bool GetBool(int id) { return Get<bool>(id); }
		public void SetInteger(string name, int value) { parameters[StringToHash(name)] = value; }
		public void SetInteger(int id, int value) { parameters[id] = value; }
		public int GetInteger(string name) { return Get<int>(StringToHash(name)); }
		public int GetInteger(int id) { return Get<int>(id); }
		public void SetFloat(string name, float value) { parameters[StringToHash(name)] = value; }
		public void SetFloat(int id, float value) { parameters[id] = value; }
		public float GetFloat(string name) { return Get<float>(StringToHash(name)); }
		public float GetFloat(int id) { return Get<float>(id); }

		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
		/// <summary>
		/// Layer and normalizedTime are ignored and no clip is played; only the name is kept, for
		/// GetCurrentAnimatorStateInfo.
		/// </summary>
		public void Play(string stateName, int layer, float normalizedTime)
		{
			currentStateName = stateName ?? "";
			stateNames[StringToHash(currentStateName)] = currentStateName;
		}
		public void Play(int stateNameHash) { Play(stateNameHash, -1, 0f); }
		public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, 0f); }
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			string name;
			Play(stateNames.TryGetValue(stateNameHash, out name) ? name : "#" + stateNameHash, layer, normalizedTime);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorStateInfo info = new AnimatorStateInfo();
			string shortName = currentStateName.Contains(".") ? currentStateName.Substring(currentStateName.LastIndexOf('.') + 1) : currentStateName;
			info.stateHash = StringToHash(shortName);
			info.pathHash = StringToHash(currentStateName.Contains(".") ? currentStateName : "Base Layer." + currentStateName);
			return info;
		}
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		public bool isPlaying { get; private set; }

		/// <summary>
		/// Playing only sets a flag here: no clip is sampled, isPlaying stays true until Stop, and
		/// IsPlaying ignores the name.
		/// </summary>
		public bool Play() { isPlaying = true; return true; }
		public bool Play(string animation) { isPlaying = true; return true; }
		public void Stop() { isPlaying = false; }
		public bool IsPlaying(string name) { return isPlaying; }
	}
}
