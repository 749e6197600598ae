using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Binds a field to a component found by name when its owner wakes: [AutoReference] looks for a
/// child named as the field, [AutoReference("path")] for the child at that name or path, and
/// [AutoReference(Self = true)] takes the component from the owner's own object. Bind is run by
/// MonoSingleton.Awake; a field whose target is not found keeps its value.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class AutoReferenceAttribute : Attribute
{
	public string Path;
	public bool Self;

	public AutoReferenceAttribute()
	{
	}

	public AutoReferenceAttribute(string path)
	{
		Path = path;
	}

	public static void Bind(Component owner)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		for (Type type = owner.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(flags | BindingFlags.DeclaredOnly))
			{
				AutoReferenceAttribute attribute = (AutoReferenceAttribute)GetCustomAttribute(field, typeof(AutoReferenceAttribute));
				if (attribute == null)
					continue;
				Transform target = attribute.Self ? owner.transform : FindChild(owner.transform, string.IsNullOrEmpty(attribute.Path) ? field.Name : attribute.Path);
				if (target == null)
					continue;
				object value = null;
				if (field.FieldType == typeof(GameObject))
					value = target.gameObject;
				else if (typeof(Component).IsAssignableFrom(field.FieldType))
				{
					Component component = target.GetComponent(field.FieldType);
					if (component != null)
						value = component;
				}
				if (value != null)
					field.SetValue(owner, value);
			}
		}
	}

	private static Transform FindChild(Transform root, string path)
	{
		Transform found = root.Find(path);
		if (found != null || path.Contains("/"))
			return found;
		for (int i = 0; i < root.childCount; i++)
		{
			found = FindChild(root.GetChild(i), path);
			if (found != null)
				return found;
		}
		return null;
	}
}

/// <summary>Marks a class whose serialized reference fields are expected to be assigned.</summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public class NullCheckableAttribute : Attribute
{
}

/// <summary>Exempts a serialized field of a [NullCheckable] class from that check.</summary>
[AttributeUsage(AttributeTargets.Field)]
public class SkipNullCheckAttribute : Attribute
{
}
