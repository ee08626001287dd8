// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour): plain objects whose messages are sent by reflection from the frame loop in Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (!(obj is null) && !obj.destroyed)
				Host.destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
				go.transform.root.gameObject.keep = true;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		/// <summary>
		/// Unlike Unity, which can clone any object, this stub copies only objects whose GameObject
		/// came from a prefab registered with the host, rebuilding it from that prefab and throwing
		/// ArgumentException otherwise; it also always activates the clone, where Unity keeps the
		/// original's active state.
		/// </summary>
		public static Object Instantiate(Object original)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			GameObject copy = source.prefabName != null ? Resources.Build(source.prefabName) : null;
			if (copy == null)
				throw new ArgumentException("Instantiate: only prefabs registered with Host.RegisterPrefab can be copied: " + source.name);
			copy.name = source.name + "(Clone)";
			copy.SetActive(true);
			return original is GameObject ? (Object)copy : copy.GetComponent(original.GetType());
		}

		/// <summary>
		/// Only components on active, live GameObjects are returned, so asking for GameObject or a
		/// non-component type gives an empty array here, while Unity also finds GameObjects and
		/// other loaded objects.
		/// </summary>
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (GameObject go in Host.objects.ToArray())
				if (go.activeInHierarchy && !go.destroyed)
					foreach (Component c in go.components)
						if (c is T t && !c.destroyed)
							found.Add(t);
			return found.ToArray();
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			T[] all = FindObjectsOfType<T>();
			return all.Length > 0 ? all[0] : null;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return o != null; }

		public override bool Equals(object other) { return other is Object o ? this == o : other == null && this == null; }

		public override int GetHashCode() { return base.GetHashCode(); }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keep;
		internal string prefabName;
		internal bool asset;
		internal bool wasActive;
		private bool active = true;
		private Transform ownTransform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			ownTransform = new Transform();
			Attach(ownTransform);
			Host.objects.Add(this);
			wasActive = true;
			foreach (Type t in components)
				AddComponent(t);
		}

		public Transform transform { get { return ownTransform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			active = value;
			Host.RefreshActive(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type required in new[] { r.m_Type0, r.m_Type1 })
					if (required != null && GetComponent(required) == null)
						AddComponent(required);
			if (type == typeof(RectTransform))
			{
				RectTransform rect = new RectTransform();
				ownTransform.MoveTo(rect);
				components.Remove(ownTransform);
				ownTransform = rect;
				Attach(rect);
				return rect;
			}
			Component c = (Component)Activator.CreateInstance(type);
			Attach(c);
			if (activeInHierarchy && wasActive)
				Host.Wake(c);
			return c;
		}

		private void Attach(Component c)
		{
			c.gameObject = this;
			c.name = name;
			if (c is Transform)
				components.Insert(0, c);
			else
				components.Add(c);
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			Collect(found, includeInactive);
			return found.ToArray();
		}

		private void Collect<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			foreach (Component c in components)
				if (c is T t && !c.destroyed)
					found.Add(t);
			foreach (Transform child in transform)
				child.gameObject.Collect(found, includeInactive);
		}

		public void SendMessage(string methodName, object value = null)
		{
			foreach (Component c in components.ToArray())
				Host.Send(c, methodName, value == null ? null : new[] { value });
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject != null ? gameObject.name : base.name; } set { if (gameObject != null) gameObject.name = value; else base.name = value; } }
		internal bool awoken, started;

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		private bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
					return;
				isEnabled = value;
				if (awoken && gameObject.activeInHierarchy)
					Host.Send(this, value ? "OnEnable" : "OnDisable");
			}
		}

		public bool isActiveAndEnabled { get { return isEnabled && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// Unity logs an error and does not start a coroutine on an inactive GameObject; here the
		/// first Step silently marks it done.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine(this, routine);
			Host.coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
				routine.done = true;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in Host.coroutines)
				if (c.routine == routine)
					c.done = true;
		}

		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal bool done;
		private object waitingFor;
		private float resumeAt;
		private int lastFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}

		internal bool Ready
		{
			get
			{
				// WaitForEndOfFrame and WaitForFixedUpdate have no special handling, so like a
				// null yield they resume on the next frame, not later in the same frame as in
				// Unity.
				if (lastFrame == Time.frameCount)
					return false;
				if (waitingFor is Coroutine c)
					return c.done;
				if (waitingFor is AsyncOperation op)
					return op.isDone;
				if (waitingFor is WWW www)
					return www.isDone;
				return Time.time >= resumeAt;
			}
		}

		internal void Step()
		{
			lastFrame = Time.frameCount;
			if (done || owner == null || !owner.gameObject.activeInHierarchy)
			{
				done = true;
				return;
			}
			if (!routine.MoveNext())
			{
				done = true;
				return;
			}
			waitingFor = routine.Current;
			resumeAt = waitingFor is WaitForSeconds w ? Time.time + w.seconds : 0f;
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
