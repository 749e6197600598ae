// Replacement for DaikonForge.Tween: the extension methods that make a tween for a transform, a component or a named property.
using System;
using System.Reflection;
using UnityEngine;

namespace DaikonForge.Tween
{
	public static class TweenExtensions
	{
		/// <summary>Moves the transform's (local) position; the start is read when the tween plays.</summary>
		public static Tween<Vector3> TweenPosition(this Transform transform, bool useLocalPosition)
		{
			return Tween<Vector3>.Obtain()
				.OnSyncStartValue(() => useLocalPosition ? transform.localPosition : transform.position)
				.OnExecute(value =>
				{
					if (useLocalPosition)
						transform.localPosition = value;
					else
						transform.position = value;
				});
		}

		/// <summary>Moves the component's world position from where it is to the given point.</summary>
		public static Tween<Vector3> TweenMoveTo(this Component component, Vector3 endPosition)
		{
			Transform transform = component.transform;
			return Tween<Vector3>.Obtain()
				.OnSyncStartValue(() => transform.position)
				.SetEndValue(endPosition)
				.OnExecute(value => transform.position = value);
		}

		/// <summary>Tweens a public field or property of the object, read and written by name.</summary>
		public static Tween<T> TweenProperty<T>(this object target, string memberName)
		{
			Action<T> set;
			Func<T> get;
			PropertyInfo property = target.GetType().GetProperty(memberName, BindingFlags.Public | BindingFlags.Instance);
			if (property != null)
			{
				get = () => (T)property.GetValue(target, null);
				set = value => property.SetValue(target, value, null);
			}
			else
			{
				FieldInfo field = target.GetType().GetField(memberName, BindingFlags.Public | BindingFlags.Instance);
				get = () => (T)field.GetValue(target);
				set = value => field.SetValue(target, value);
			}
			return Tween<T>.Obtain().SetStartValue(get()).OnExecute(set);
		}
	}
}
