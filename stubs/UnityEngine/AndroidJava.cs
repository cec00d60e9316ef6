// Stand-in for the Unity engine: AndroidJavaObject and AndroidJavaClass. There is no Android
// (no Java VM) here, so every call does nothing and returns the type's default.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		private readonly string className_;

		public AndroidJavaObject(string className, params object[] args)
		{
			className_ = className;
		}

		public void Call(string methodName, params object[] args)
		{
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return default(T);
		}

		public void CallStatic(string methodName, params object[] args)
		{
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return default(T);
		}

		public void Dispose()
		{
		}

		public override string ToString()
		{
			return className_;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
