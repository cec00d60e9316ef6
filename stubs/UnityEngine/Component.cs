// Stand-in for the Unity engine: Component, Behaviour and Transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return gameObject.GetComponent(type);
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// Only a flag here, while in Unity turning enabled on or off also calls OnEnable or
		/// OnDisable on scripts.
		/// </summary>
		public bool enabled { get; set; } = true;
	}

	public class Transform : Component
	{
		private Transform parent_;
		private readonly List<Transform> children_ = new List<Transform>();

		public Transform parent
		{
			get { return parent_; }
			set
			{
				if (parent_ != null)
				{
					parent_.children_.Remove(this);
				}
				parent_ = value;
				if (parent_ != null)
				{
					parent_.children_.Add(this);
				}
			}
		}

		public int childCount { get { return children_.Count; } }

		public Transform GetChild(int index)
		{
			return children_[index];
		}
	}
}
