// Stand-in for the Unity engine, which is the host of these scripts and is not rebuilt here:
// objects, components and behaviours, as far as the game's scripts, the example and the tests use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_destroyed;

		public string name { get; set; }

		private static bool IsNull(Object obj)
		{
			return (object)obj == null || obj.m_destroyed;
		}

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b))
			{
				return IsNull(a) && IsNull(b);
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object obj)
		{
			return !IsNull(obj);
		}

		public override bool Equals(object other)
		{
			return other is Object obj ? this == obj : other == null && IsNull(this);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Done at the end of the frame: OnDisable, then OnDestroy on each behaviour.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (!IsNull(obj))
			{
				EngineLoop.s_pendingDestroys.Add(obj);
			}
		}

		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
		{
			GameObject copy = new GameObject(original.name);
			copy.transform.parent = parent;
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			copy.transform.localScale = original.transform.localScale;

			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach (Component component in original.m_components)
			{
				if (component is Transform)
				{
					continue;
				}
				Component clone = copy.CreateComponent(component.GetType());
				for (Type type = component.GetType(); type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
				{
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						field.SetValue(clone, field.GetValue(component));
					}
				}
				if (clone is MonoBehaviour behaviour)
				{
					behaviours.Add(behaviour);
				}
			}
			foreach (MonoBehaviour behaviour in behaviours)
			{
				behaviour.Wake();
			}
			return copy;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			transform = (Transform)CreateComponent(typeof(Transform));
			EngineLoop.s_objects.Add(this);
		}

		public Transform transform { get; }

		internal Component CreateComponent(Type type)
		{
			Component component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			component.name = name;
			m_components.Add(component);
			if (component is MonoBehaviour behaviour)
			{
				EngineLoop.s_behaviours.Add(behaviour);
			}
			return component;
		}

		/// <summary>
		/// Creates the component, then calls its Awake and OnEnable at once, as Unity does on an
		/// active object.
		/// </summary>
		public T AddComponent<T>() where T : Component
		{
			T component = (T)CreateComponent(typeof(T));
			(component as MonoBehaviour)?.Wake();
			return component;
		}

		public T GetComponent<T>()
		{
			T[] found = GetComponents<T>();
			return found.Length > 0 ? found[0] : default;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component component in m_components)
			{
				if (component is T match && !component.m_destroyed)
				{
					found.Add(match);
				}
			}
			return found.ToArray();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform => gameObject.transform;

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return gameObject.GetComponents<T>();
		}
	}

	public class Coroutine
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_routine;
		internal int m_readyFrame;
		internal float m_resumeTime;
		internal Func<bool> m_waitWhile;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_routine = routine;
		}
	}

	public class MonoBehaviour : Component
	{
		private static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();

		internal bool m_started;

		/// <summary>
		/// Message methods are found by name up the class hierarchy, private ones on a base class
		/// too, as Unity finds them.
		/// </summary>
		internal void SendMessage(string message)
		{
			Type type = GetType();
			if (!s_messages.TryGetValue((type, message), out MethodInfo method))
			{
				for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				s_messages[(type, message)] = method;
			}
			method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
		}

		internal void Wake()
		{
			SendMessage("Awake");
			SendMessage("OnEnable");
		}

		/// <summary>
		/// Runs the routine up to its first yield now, then resumes it in the frame loop.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine(this, routine);
			EngineLoop.s_coroutines.Add(coroutine);
			EngineLoop.Resume(coroutine);
			return coroutine;
		}

		/// <summary>
		/// Stops that enumerator only: a new enumerator of the same method stops nothing.
		/// </summary>
		public void StopCoroutine(IEnumerator routine)
		{
			EngineLoop.s_coroutines.RemoveAll(coroutine => coroutine.m_routine == routine);
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject, new()
		{
			return new T { name = typeof(T).Name };
		}
	}
}
