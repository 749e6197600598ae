// Stand-in for Unity: the Java bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy, AndroidJNI).
// Every call goes to AndroidJavaHost.Handler by Java class name and method name, with its arguments.
// Conventions for the host: a constructor is method "<init>" (instance = the new object); a field read is
// "get:<field>" and a field write "set:<field>" with the value as the one argument; a static call has instance null.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public static class AndroidJavaHost
	{
		public static Func<string, object, string, object[], Type, object> Handler = DefaultHandler;

		// No Java here: the default of the return type, and a fresh object where an object is asked for.
		static object DefaultHandler(string className, object instance, string method, object[] args, Type returnType)
		{
			if (returnType == null || returnType == typeof(void)) return null;
			if (typeof(AndroidJavaObject).IsAssignableFrom(returnType)) return new AndroidJavaObject("java/lang/Object", new object[0]);
			return returnType.IsValueType ? Activator.CreateInstance(returnType) : null;
		}

		internal static object Send(string className, object instance, string method, object[] args, Type returnType)
		{
			Func<string, object, string, object[], Type, object> handler = Handler ?? DefaultHandler;
			return handler(className, instance, method, args ?? new object[0], returnType);
		}

		internal static T Send<T>(string className, object instance, string method, object[] args)
		{
			object result = Send(className, instance, method, args, typeof(T));
			if (result == null) return default(T);
			if (result is T) return (T)result;
			return (T)Convert.ChangeType(result, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	public class AndroidJavaObject : IDisposable
	{
		internal readonly string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className.Replace('.', '/');
			AndroidJavaHost.Send(this.className, this, "<init>", args, null);
		}
		internal AndroidJavaObject(string className, bool isClass) { this.className = className.Replace('.', '/'); }

		public string ClassName { get { return className; } }

		public void Call(string methodName, params object[] args) { AndroidJavaHost.Send(className, this, methodName, args, null); }
		public T Call<T>(string methodName, params object[] args) { return AndroidJavaHost.Send<T>(className, this, methodName, args); }
		public void CallStatic(string methodName, params object[] args) { AndroidJavaHost.Send(className, null, methodName, args, null); }
		public T CallStatic<T>(string methodName, params object[] args) { return AndroidJavaHost.Send<T>(className, null, methodName, args); }
		public T Get<T>(string fieldName) { return AndroidJavaHost.Send<T>(className, this, "get:" + fieldName, null); }
		public void Set<T>(string fieldName, T value) { AndroidJavaHost.Send(className, this, "set:" + fieldName, new object[] { value }, null); }
		public T GetStatic<T>(string fieldName) { return AndroidJavaHost.Send<T>(className, null, "get:" + fieldName, null); }
		public void SetStatic<T>(string fieldName, T value) { AndroidJavaHost.Send(className, null, "set:" + fieldName, new object[] { value }, null); }

		public IntPtr GetRawObject() { return AndroidJNIHelper.HandleOf(this); }
		public IntPtr GetRawClass() { return AndroidJNIHelper.HandleOf(className); }
		/// <summary>
		/// Dispose does nothing here, whereas Unity's Dispose frees the Java reference the object
		/// holds.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true) { }
	}

	// A C# object standing for a Java interface; the host calls Invoke with the Java method's name.
	public class AndroidJavaProxy
	{
		public readonly AndroidJavaClass javaInterface;

		public AndroidJavaProxy(string javaInterface) { this.javaInterface = new AndroidJavaClass(javaInterface); }
		public AndroidJavaProxy(AndroidJavaClass javaInterface) { this.javaInterface = javaInterface; }

		public virtual AndroidJavaObject Invoke(string methodName, object[] args)
		{
			args = args ?? new object[0];
			foreach (MethodInfo method in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				// Unity picks the proxy method by name and argument types, but this stub calls the
				// first method, public or not, whose name and number of arguments match.
				if (method.Name != methodName || method.GetParameters().Length != args.Length) continue;
				object result = method.Invoke(this, args);
				return result as AndroidJavaObject ?? (result != null ? new AndroidJavaObject("java/lang/Object", result) : null);
			}
			throw new Exception("No such proxy method: " + javaInterface.ClassName + "." + methodName);
		}
	}

	public struct jvalue
	{
		public bool z;
		public int i;
		public long j;
		public float f;
		public double d;
		public IntPtr l;
		internal object value;
	}

	// Raw handles stand for objects, classes and method ids, so raw calls reach the same host.
	public static class AndroidJNIHelper
	{
		static readonly List<object> handles = new List<object> { null };

		internal static IntPtr HandleOf(object target)
		{
			int index = handles.IndexOf(target);
			if (index < 0) { handles.Add(target); index = handles.Count - 1; }
			return new IntPtr(index);
		}
		internal static object TargetOf(IntPtr handle)
		{
			int index = handle.ToInt32();
			return index > 0 && index < handles.Count ? handles[index] : null;
		}

		/// <summary>
		/// Unity asks Java for the method id, and that lookup can fail. Here the id is only a
		/// handle to the name followed by the signature, so it always succeeds, and
		/// AndroidJNI.CallObjectMethod cuts the signature off again at the first parenthesis.
		/// </summary>
		public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature)
		{
			return HandleOf(methodName + signature);
		}

		public static jvalue[] CreateJNIArgArray(object[] args)
		{
			// Unity fills the typed field that matches each argument. Here each argument is kept
			// whole in value, and only an AndroidJavaObject also gets its handle in l.
			jvalue[] result = new jvalue[args.Length];
			for (int index = 0; index < args.Length; index++)
			{
				result[index].value = args[index];
				if (args[index] is AndroidJavaObject) result[index].l = ((AndroidJavaObject)args[index]).GetRawObject();
			}
			return result;
		}
	}

	public static class AndroidJNI
	{
		public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
		{
			AndroidJavaObject target = AndroidJNIHelper.TargetOf(obj) as AndroidJavaObject;
			string method = AndroidJNIHelper.TargetOf(methodID) as string ?? "";
			if (method.Contains("(")) method = method.Substring(0, method.IndexOf('('));
			object[] values = Array.ConvertAll(args ?? new jvalue[0], a => a.value);
			object result = AndroidJavaHost.Send(target != null ? target.ClassName : "", target, method, values, typeof(AndroidJavaObject));
			return result != null ? AndroidJNIHelper.HandleOf(result) : IntPtr.Zero;
		}
	}
}
