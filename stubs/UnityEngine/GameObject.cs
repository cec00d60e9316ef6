// Stand-in for the Unity engine: GameObject, a named holder of components in the scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components_ = new List<Component>();

		public Transform transform { get; private set; }

		public GameObject gameObject { get { return this; } }

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
			Engine.Register(this);
		}

		/// <summary>
		/// Finds a live object by name; "a/b" names b under a parent named a.
		/// </summary>
		public static GameObject Find(string name)
		{
			string[] path = name.Split('/');
			foreach (GameObject go in Engine.LiveObjects())
			{
				Transform t = go.transform;
				int i = path.Length - 1;
				while (i >= 0 && t != null && t.gameObject.name == path[i])
				{
					t = t.parent;
					i--;
				}
				if (i < 0)
				{
					return go;
				}
			}
			return null;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is MonoBehaviour mb)
			{
				Engine.Awake(mb);
			}
			return c;
		}

		private void Attach(Component c)
		{
			c.gameObject = this;
			// Copies the name once, so a later rename of the GameObject leaves its components with
			// the old name; in Unity a component's name always reads its GameObject's.
			c.name = name;
			components_.Add(c);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components_)
			{
				if (!c.destroyed_ && c is T t)
				{
					return t;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components_)
			{
				if (!c.destroyed_ && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}
	}
}
