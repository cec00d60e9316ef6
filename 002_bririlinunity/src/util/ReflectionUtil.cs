using System;
using System.Reflection;

namespace bririlin.unity.util {
	/// <summary>
	/// Reaches static members, methods and enums of types named by text, in whatever loaded
	/// assembly holds them (e.g. the editor's, which a player build does not have).
	/// </summary>
	public class ReflectionUtil {

		private const BindingFlags FLAGS = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

		/// <summary>
		/// The type of that full name ("A.B+C" or "A.B.C" for a nested type), or null.
		/// </summary>
		private static Type FindType(string name) {
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies()) {
				Type type = asm.GetType(name);
				if (type != null) {
					return type;
				}
			}
			int dot = name.LastIndexOf('.');
			if (dot > 0) {
				Type outer = FindType(name.Substring(0, dot));
				if (outer != null) {
					return outer.GetNestedType(name.Substring(dot + 1), FLAGS);
				}
			}
			return null;
		}

		private static Type GetTypeOrThrow(string typeName) {
			Type type = FindType(typeName);
			if (type == null) {
				throw new TypeLoadException(typeName + " not found");
			}
			return type;
		}

		public static T GetValue<T>(string typeName, string name) {
			Type type = GetTypeOrThrow(typeName);
			PropertyInfo property = type.GetProperty(name, FLAGS);
			if (property != null) {
				return (T)property.GetValue(null, null);
			}
			FieldInfo field = type.GetField(name, FLAGS);
			if (field != null) {
				return (T)field.GetValue(null);
			}
			throw new MissingMemberException(typeName, name);
		}

		public static void SetValue(string typeName, string name, object value) {
			Type type = GetTypeOrThrow(typeName);
			PropertyInfo property = type.GetProperty(name, FLAGS);
			if (property != null) {
				property.SetValue(null, value, null);
				return;
			}
			FieldInfo field = type.GetField(name, FLAGS);
			if (field != null) {
				field.SetValue(null, value);
				return;
			}
			throw new MissingMemberException(typeName, name);
		}

		/// <summary>
		/// The enum value of that type whose number is value.
		/// </summary>
		public static object GetEnum(string typeName, int value) {
			return Enum.ToObject(GetTypeOrThrow(typeName), value);
		}

		private static object Call(Type type, object target, string method, object[] args) {
			if (args == null) args = new object[0];
			foreach (MethodInfo m in type.GetMethods(FLAGS)) {
				if (m.Name != method || m.GetParameters().Length != args.Length || m.IsStatic != (target == null)) {
					continue;
				}
				ParameterInfo[] ps = m.GetParameters();
				bool match = true;
				for (int i = 0; i < ps.Length && match; i++) {
					match = args[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType(args[i]);
				}
				if (match) {
					return m.Invoke(target, args);
				}
			}
			throw new MissingMethodException(type.FullName, method);
		}

		/// <summary>
		/// Calls the static method of typeName that takes args.
		/// </summary>
		public static object Invoke(string typeName, string method, object[] args) {
			return Call(GetTypeOrThrow(typeName), null, method, args);
		}

		public static T Invoke<T>(string typeName, string method, object[] args) {
			return (T)Invoke(typeName, method, args);
		}

		/// <summary>
		/// Calls the instance method of target that takes args.
		/// </summary>
		public static object Invoke(object target, string method, object[] args) {
			return Call(target.GetType(), target, method, args);
		}

		public static T Invoke<T>(object target, string method, object[] args) {
			return (T)Invoke(target, method, args);
		}
	}
}
