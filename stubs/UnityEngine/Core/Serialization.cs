// Stand-in for Unity: what Unity's serialization does for a caller — Instantiate's copy of a hierarchy and its serialized fields,
// the never-null serialized fields of loaded objects (with the placeholder rule), and filling a ScriptableObject from the stand-in's JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	internal static class Serialization
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// The fields Unity keeps: public or [SerializeField], not [NonSerialized], not readonly, not delegates or dictionaries.
		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
			return !typeof(Delegate).IsAssignableFrom(f.FieldType) && !typeof(IDictionary).IsAssignableFrom(f.FieldType);
		}

		// Fields below Object/Component/Behaviour/MonoBehaviour (the stand-in's own bookkeeping stays out).
		internal static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Declared))
					if (!f.IsStatic) yield return f;
		}

		// The stand-in's own components keep their state in plain private fields: copy all of those.
		static bool CopiesAll(Type type) { return type.Assembly == typeof(Object).Assembly; }

		// ---- the placeholder rule and Unity's non-null serialized fields ----

		internal static void FillSerializedFields(Component c)
		{
			if (c is Transform) return;
			foreach (FieldInfo f in Fields(c.GetType()))
			{
				// An empty list or array a field's initializer made stands unless the scene gives the field its own value, as Unity's serialized one replaces it.
				object current = IsSerialized(f) ? f.GetValue(c) : null;
				if (!IsSerialized(f) || (current != null && !(current is ICollection { Count: 0 }))) continue;
				object given = Engine.SceneValue != null ? Engine.SceneValue(c, f.Name) : null;
				if (given == Engine.Unset) continue;
				if (given != null) { f.SetValue(c, given); continue; }
				if (current != null) continue;
				Type type = f.FieldType;
				// An abstract widget type stands for whichever concrete one the scene held: the player names it.
				if (type.IsAbstract && Engine.ConcreteType != null) type = Engine.ConcreteType(type) ?? type;
				if (type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters))
				{
					// A prefab the scene names where the player gives one; else a blank child.
					Object placeholder = (type == typeof(GameObject) && Engine.SceneAsset != null ? Engine.SceneAsset(c.GetType(), f.Name, type) : null)
						?? Engine.MakePlaceholder(c, f.Name, type);
					if (placeholder != null) f.SetValue(c, placeholder);
				}
				else if (typeof(Object).IsAssignableFrom(type))
				{
					// An asset the scene names where the player ships one; else a blank data asset, as blank art would be.
					Object asset = Engine.SceneAsset != null ? Engine.SceneAsset(c.GetType(), f.Name, type) : null;
					if (asset == null && typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters)
					{
						asset = ScriptableObject.CreateInstance(type);
						foreach (FieldInfo af in Fields(type))
							if (IsSerialized(af) && af.GetValue(asset) == null && !typeof(Object).IsAssignableFrom(af.FieldType))
								af.SetValue(asset, EmptyValue(af.FieldType, 0, null));
					}
					f.SetValue(c, asset);
				}
				else f.SetValue(c, EmptyValue(type, 0, c));
			}
		}

		// Unity never leaves a serialized string, array, list or [Serializable] class null; a component's [Serializable] class
		// gets placeholders for its GameObject and Component fields too, children of the owner, as the scene would hold them.
		static object EmptyValue(Type type, int depth, Component owner)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
			if (depth > 3 || !type.IsClass || type.IsAbstract || typeof(Object).IsAssignableFrom(type) || !type.IsDefined(typeof(SerializableAttribute), false) || type.GetConstructor(Type.EmptyTypes) == null) return null;
			object value = Activator.CreateInstance(type);
			foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (!IsSerialized(f) || f.GetValue(value) != null) continue;
				if (!typeof(Object).IsAssignableFrom(f.FieldType)) f.SetValue(value, EmptyValue(f.FieldType, depth + 1, owner));
				else if (owner != null && (f.FieldType == typeof(GameObject) || (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && !f.FieldType.ContainsGenericParameters)))
					f.SetValue(value, Engine.MakePlaceholder(owner, f.Name, f.FieldType));
			}
			return value;
		}

		// ---- Instantiate ----

		internal static Object Copy(Object original, Vector3? position, Quaternion? rotation, Transform parent, bool worldPositionStays)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) return CopyAsset(original);
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			Engine.BeginDefer();
			try
			{
				GameObject copy = CopyObject(source, map);
				copy.name = source.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map.ToArray())
					if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
				if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
				if (position.HasValue) copy.transform.position = position.Value;
				if (rotation.HasValue) copy.transform.rotation = rotation.Value;
				foreach (Object o in map.Values)
					if (o is Component && !(o is Transform)) Engine.ComponentAdded((Component)o);
				return map[original];
			}
			finally { Engine.EndDefer(); }
		}

		static GameObject CopyObject(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.SetActiveQuietly(source.activeSelf);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.isStatic = source.isStatic;
			copy.isPlaceholder = source.isPlaceholder;
			map[source] = copy;
			foreach (Component c in source.components)
			{
				if (c.destroyed) continue;
				Component cc = c is Transform ? copy.transform : (Component)Activator.CreateInstance(c.GetType(), true);
				if (!(c is Transform)) { cc.gameObjectField = copy; copy.components.Add(cc); }
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children)
				CopyObject(child.gameObject, map).transform.SetParentQuietly(copy.transform);
			return copy;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			bool all = CopiesAll(from.GetType());
			foreach (FieldInfo f in Fields(from.GetType()))
			{
				if (f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
				if (from is Transform && (f.Name == "children" || f.Name == "parentField")) continue;
				if (all || IsSerialized(f)) f.SetValue(to, Remap(f.GetValue(from), map, 0));
			}
		}

		static Object CopyAsset(Object original)
		{
			Object copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
			ConstructorInfo ctor = original.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			ctor?.Invoke(copy, null);
			CopyFields(original, copy, new Dictionary<Object, Object>());
			copy.name = original.name + "(Clone)";
			return copy;
		}

		// A field's value in the copy: objects of the copied hierarchy point into the copy; arrays, lists and [Serializable] classes are copied.
		static object Remap(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null || value is string || value.GetType().IsValueType) return value;
			Object o = value as Object;
			if (o != null) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
			if (value is Events.UnityEventBase) return Activator.CreateInstance(value.GetType(), true);
			if (depth > 7) return value;
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map, depth + 1), i);
				return copy;
			}
			Type type = value.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) copy.Add(Remap(item, map, depth + 1));
				return copy;
			}
			if (!type.IsDefined(typeof(SerializableAttribute), false) || typeof(Delegate).IsAssignableFrom(type)) return value;
			object clone = RuntimeHelpers.GetUninitializedObject(type);
			foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				f.SetValue(clone, Remap(f.GetValue(value), map, depth + 1));
			return clone;
		}

		// ---- the stand-in's JSON for ScriptableObjects (asset bundles, Resources) ----

		class FieldsResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				return Fields(objectType).Where(f => IsSerialized(f) || (f.IsPublic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false))).Cast<MemberInfo>().ToList();
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.Readable = property.Writable = true;
				return property;
			}
		}

		static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
		{
			ContractResolver = new FieldsResolver(),
			MissingMemberHandling = MissingMemberHandling.Ignore,
			ObjectCreationHandling = ObjectCreationHandling.Replace,
		});

		internal static ScriptableObject MakeScriptableObject(Type type, string name, JToken fields)
		{
			ScriptableObject asset = ScriptableObject.CreateInstance(type);
			asset.name = name;
			if (fields is JObject)
				using (JsonReader reader = fields.CreateReader()) serializer.Populate(reader, asset);
			foreach (FieldInfo f in Fields(type))
				if (IsSerialized(f) && f.GetValue(asset) == null && !typeof(Object).IsAssignableFrom(f.FieldType)) f.SetValue(asset, EmptyValue(f.FieldType, 0, null));
			return asset;
		}
	}
}
