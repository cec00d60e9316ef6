// Stand-in for the Unity engine: UnityEngine.Object, the base of every engine object.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; }

		// Set by Destroy; the object is taken out at the end of the frame, as Unity does.
		internal bool destroyed_;
		// Set when it was taken out: from then on it compares equal to null, as in Unity.
		internal bool gone_;

		public static void Destroy(Object obj)
		{
			if (obj == null || obj.destroyed_)
			{
				return;
			}
			obj.destroyed_ = true;
			Engine.QueueDestroy(obj);
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (GameObject go in Engine.LiveObjects())
			{
				foreach (Component c in go.components_)
				{
					if (!c.destroyed_ && c is T t)
					{
						found.Add(t);
					}
				}
			}
			return found.ToArray();
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			T[] found = FindObjectsOfType<T>();
			return found.Length > 0 ? found[0] : null;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = (object)x == null || x.gone_;
			bool yNull = (object)y == null || y.gone_;
			if (xNull || yNull)
			{
				return xNull && yNull;
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object obj)
		{
			return obj != null;
		}

		public override bool Equals(object other)
		{
			return other is Object o ? this == o : other == null && gone_;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}
	}
}
