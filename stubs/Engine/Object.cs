// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform/RectTransform). Only the members the game calls; the life cycle is driven by StandIn.Runtime.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StandIn;

namespace UnityEngine
{
	public class Object
	{
		public string name = string.Empty;
		internal bool destroyed;

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object other ? this == other : o == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		// Builds a fresh hierarchy from a loaded view, at the scene root, named "X(Clone)".
		public static Object Instantiate(Object original)
		{
			// Unity's Instantiate copies any object, including components and GameObjects built in
			// code; this stub accepts only a GameObject returned by Resources.Load and throws
			// NotSupportedException for anything else.
			if (original is GameObject template && template.view != null) {
				return Views.Instantiate(template);
			}
			throw new NotSupportedException("Only loaded views can be instantiated");
		}

		/// <summary>
		/// Unity defers destruction to the end of the current frame and calls OnDisable and
		/// OnDestroy; here the object is marked destroyed at once, no such method is called, and a
		/// component leaves its object's list immediately.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (IsNull(obj)) return;
			if (obj is GameObject go) {
				go.DestroyTree();
			} else if (obj is Component c) {
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				(c as MonoBehaviour)?.StopAllCoroutines();
			}
		}

		public static T FindObjectOfType<T>() where T : class
		{
			foreach (GameObject go in Runtime.ActiveObjects()) {
				T found = go.GetComponent<T>();
				if (found != null) return found;
			}
			return null;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeFlag = true;
		internal System.Text.Json.JsonElement? view;

		internal GameObject(string inname)
		{
			name = inname;
			// Every object here gets a RectTransform as its first component, where Unity gives a
			// plain Transform to objects not built for UI.
			components.Add(new RectTransform { gameObject = this });
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public bool activeSelf { get { return activeFlag; } }
		public bool activeInHierarchy { get { return activeFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		/// <summary>
		/// Unity calls OnEnable and OnDisable on the affected behaviours; this stub only runs Awake
		/// on newly active ones or stops their coroutines.
		/// </summary>
		public void SetActive(bool value)
		{
			if (activeFlag == value) return;
			bool was = activeInHierarchy;
			activeFlag = value;
			if (!was && activeInHierarchy) {
				Runtime.Wake(this);
			} else if (was && !activeInHierarchy) {
				foreach (MonoBehaviour mb in Walk(false).SelectMany(o => o.components.OfType<MonoBehaviour>())) {
					mb.StopAllCoroutines();
				}
			}
		}

		// This object and its descendants in sibling order; with activeOnly, inactive branches are skipped.
		internal IEnumerable<GameObject> Walk(bool activeOnly)
		{
			if (activeOnly && !activeFlag) yield break;
			yield return this;
			foreach (Transform child in transform.children.ToList()) {
				foreach (GameObject go in child.gameObject.Walk(activeOnly)) yield return go;
			}
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return Walk(true).SelectMany(o => o.components.OfType<T>()).ToArray(); }

		public T AddComponent<T>() where T : Component, new() { return (T)AddComponent(typeof(T)); }

		internal Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (c is Behaviour b) {
				Runtime.Register(b);
				if (activeInHierarchy) Runtime.Wake(this);
			}
			return c;
		}

		// Calls the named method on every behaviour of this object, whatever its visibility.
		public void SendMessage(string methodName)
		{
			foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToList()) {
				Runtime.Invoke(mb, methodName);
			}
		}

		internal void DestroyTree()
		{
			foreach (GameObject go in Walk(false).ToList()) {
				foreach (Component c in go.components) {
					c.destroyed = true;
					(c as MonoBehaviour)?.StopAllCoroutines();
				}
				go.destroyed = true;
			}
			transform.SetParent(null, false);
			Runtime.roots.Remove(this);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// In Unity enabled is a property whose change calls OnEnable or OnDisable; here it is a
		/// plain field that only Runtime reads.
		/// </summary>
		public bool enabled = true;
		internal bool awoken, started;
		internal int createdFrame;
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine(this, routine);
			coroutines.Add(co);
			co.Step();
			return co;
		}

		public void StopAllCoroutines() { coroutines.Clear(); }
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		public Transform parent { get; private set; }
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);

		/// <summary>
		/// worldPositionStays is ignored: the local position is always kept, while Unity with true
		/// adjusts it so the world position stays the same.
		/// </summary>
		public void SetParent(Transform inparent, bool worldPositionStays)
		{
			if (parent != null) {
				parent.children.Remove(this);
			} else {
				Runtime.roots.Remove(gameObject);
			}
			bool wasActive = gameObject.activeInHierarchy;
			parent = inparent;
			if (parent != null) {
				parent.children.Add(this);
			} else if (!gameObject.destroyed) {
				Runtime.roots.Add(gameObject);
			}
			if (!wasActive && gameObject.activeInHierarchy) Runtime.Wake(gameObject);
		}

		public void SetAsFirstSibling()
		{
			if (parent == null) return;
			parent.children.Remove(this);
			parent.children.Insert(0, this);
		}

		public void SetAsLastSibling()
		{
			if (parent == null) return;
			parent.children.Remove(this);
			parent.children.Add(this);
		}

		Vector3 LossyScale { get { return parent == null ? localScale : Vector3.Scale(parent.LossyScale, localScale); } }

		// World position, ignoring rotation: parent position plus the parent's scale times the local one.
		public Vector3 position
		{
			get { return parent == null ? localPosition : parent.position + Vector3.Scale(parent.LossyScale, localPosition); }
			set {
				if (parent == null) { localPosition = value; return; }
				Vector3 s = parent.LossyScale, d = value - parent.position;
				localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
			}
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
	}

	public class Coroutine
	{
		readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waiting;
		int resumeFrame;
		float resumeTime;

		internal Coroutine(MonoBehaviour inowner, IEnumerator routine)
		{
			owner = inowner;
			stack.Push(routine);
		}

		internal bool Waiting { get { return waiting is WaitForSeconds || waiting is WWW; } }

		internal bool Ready
		{
			get {
				if (waiting is WWW www) return www.isDone;
				if (waiting is WaitForSeconds) return Time.time >= resumeTime - 0.0001f;
				return Runtime.frame >= resumeFrame;
			}
		}

		// Runs until the next yield; a yielded IEnumerator runs first, to its end.
		internal void Step()
		{
			while (stack.Count > 0) {
				if (!owner.coroutines.Contains(this)) return;
				IEnumerator top = stack.Peek();
				bool more = false;
				Driver.Guard(() => more = top.MoveNext());
				if (!more) {
					stack.Pop();
					continue;
				}
				waiting = top.Current;
				if (waiting is IEnumerator nested) {
					stack.Push(nested);
					continue;
				}
				resumeFrame = Runtime.frame + 1;
				if (waiting is WaitForSeconds wait) resumeTime = Time.time + wait.seconds;
				return;
			}
			owner.coroutines.Remove(this);
		}
	}
}
