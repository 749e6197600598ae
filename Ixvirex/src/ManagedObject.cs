/*
 * Keeps a static registry that maps guid strings to live ManagedObject components, so objects can
 * be found by guid or by GameObject name. Components that already carry a serialized guid register
 * themselves in Awake and drop their entry in OnDestroy. Add can also assign a guid at runtime.
 * Subclasses report their kind through ObjectType and supply their own JSON Serialize/Deserialize
 * overrides.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// 1.相当于 ManagedObject 的类 (场景中重复物体不应该存在)<br />
/// 2.子类需要 override virtual protected function.Awake/OnDestroy/Serialize/Deserialize<br />
/// 3.新增物体类型枚举类型，重载 ObjectType属性
/// </summary>
public class ManagedObject : MonoBehaviour
{
	public enum ManagedType : int
	{
		Nothing = 0,
		Tank = 1,
		Landmine = 2,
		RespawnPoint = 3,
		Camp = 4,
		Base = 5,
		BaseTurret = 6,
		AIObject = 7,
		SmokeBomb = 8,
		DestroyableObject = 9
	}

	[HideInInspector]
	[SerializeField]
	protected string                mGuid = string.Empty;
	public string guid
	{
		get { return this.mGuid; }
	}

	// 虚变量
	public virtual ManagedType ObjectType { get { return ManagedType.Nothing; } }

	// 静态成员变量
	private static readonly Dictionary<string, ManagedObject> 
		                            Objects = new Dictionary<string, ManagedObject>();
	// Unix开始时间戳
	private static readonly System.DateTime
		                            UnixTimeStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
	private static uint             GuidSerial = 0;

	protected virtual void Awake()
	{
		// An empty guid means none is assigned yet, so the object stays out of the registry until
		// Add is called.
		if (!string.IsNullOrEmpty(mGuid))
			Add(mGuid, this);
	}
	protected virtual void OnDestroy()
	{
		Objects.Remove(mGuid);
	}
	public virtual string Serialize(JsonWriterSettings settings)
	{
		return "{}";
	}
	public virtual void Deserialize(string json, JsonReaderSettings settings)
	{
	}

	/// <summary>
	/// Packs whole UTC seconds since 1970 into the high 32 bits and a per-process counter into the
	/// low 32 bits, then Base64-encodes the 8 bytes, which always gives 12 characters. Example: 100
	/// seconds with counter 5 gives (100 &lt;&lt; 32) | 5.
	/// </summary>
	public static string NewGuid()
	{
		System.UInt64 r = System.Convert.ToUInt32(System.DateTime.UtcNow.Subtract(UnixTimeStart).TotalSeconds);
		r <<= 32;
		r |= GuidSerial++;
		return System.Convert.ToBase64String(System.BitConverter.GetBytes(r));
	}
	public static ManagedObject Get(string guid)
	{
		ManagedObject obj = null;
		Objects.TryGetValue(guid, out obj);
		return obj;
	}
    public static ManagedObject GetWithName(string name)
    {
        // Linear scan over every entry. Returns the first exact name match in dictionary
        // enumeration order, or null.
        foreach (var value in Objects.Values)
        {
            if (value.gameObject.name == name)
            {
                return value;
            }
        }
        return null;
    }

	/// <summary>
	/// Add the specified guid and obj.
	/// </summary>
	/// <param name="guid">Unique identifier.</param>
	/// <param name="obj">Object.</param>
	public static void Add(string guid, ManagedObject obj)
	{
		Add(guid, obj, true);
	}
	public static void Add(string guid, ManagedObject obj, bool duplicateCheck)
	{
		// Null or empty guids and null objects are ignored without touching the registry.
		if (string.IsNullOrEmpty(guid) || obj == null)
			return;
		obj.mGuid = guid;

		if (duplicateCheck)
		{
			foreach (KeyValuePair<string, ManagedObject> item in Objects)
			{
				if (obj.ObjectType == ManagedObject.ManagedType.Base || 
				    obj.ObjectType == ManagedObject.ManagedType.BaseTurret ||
					obj.ObjectType == ManagedObject.ManagedType.Camp)
				{
					if (item.Value.name == obj.name) {
					}
				}
			}
		}

		// 如果guid相同就覆盖
		if (Objects.ContainsKey(guid))
		{
			// The guid is already taken, so the new object replaces the old one. The old object
			// stays alive but can no longer be reached by that guid.
			Objects[guid] = obj;
			return;
		}

		// 如果obj相同，修改key
		if (Objects.ContainsValue(obj))
		{
			// The object is registered under a different guid, so its old key is found and the
			// entry is moved, leaving one entry per object.
			string key = string.Empty;
			foreach (KeyValuePair<string, ManagedObject> item in Objects)
			{
				if (item.Value == obj)
				{
					key = item.Key;
					break;
				}
			}
			Objects.Remove(key);
			Objects.Add(guid, obj);
			return;
		}

		Objects.Add(guid, obj);
	}
	/// <summary>
	/// Gets a collection of <see cref="ManagedObject"/>.
	/// </summary>
	/// <value>The collection of managed object.</value>
	public static Dictionary<string, ManagedObject>.ValueCollection All
	{
		// Returns a live view rather than a copy, so adding or removing entries while enumerating
		// it throws InvalidOperationException.
		get
		{
			return Objects.Values;
		}
	}
}
