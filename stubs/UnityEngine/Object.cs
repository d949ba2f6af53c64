// Stand-in for the Unity engine (UnityEngine): the object model. GameObjects hold components,
// Transforms form the hierarchy, MonoBehaviours get their messages from the frame loop (Engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int nextId = 1;
		readonly int id = nextId++;
		internal bool destroyed;
		string ownName;

		public virtual string name { get { return ownName; } set { ownName = value; } }
		public int GetInstanceID() { return id; }

		/// <summary>
		/// Unity delays the actual destruction until after the current Update loop; this stub
		/// destroys the object, its children and its components at once.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (obj is GameObject) ((GameObject)obj).DestroyNow();
			else if (obj is Component) ((Component)obj).gameObject.RemoveComponent((Component)obj);
			else if (obj != null) obj.destroyed = true;
		}

		/// <summary>Every component of that type on an active object.</summary>
		public static T[] FindObjectsOfType<T>() where T : class
		{
			return Engine.objects.Where(o => !o.destroyed && o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();
		}

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj is Component ? ((Component)obj).gameObject : obj as GameObject;
			// Unity applies this only to root objects and warns otherwise; this stub marks the
			// root of the hierarchy instead.
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		// A destroyed object compares equal to null, as in the engine.
		public static bool operator ==(Object a, Object b)
		{
			bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		/// <summary>
		/// Unity's Equals also treats a destroyed object as equal to null; this stub compares
		/// references only.
		/// </summary>
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return id; }
		/// <summary>
		/// Unity's ToString adds the type name in parentheses after the name; this stub returns the
		/// name alone.
		/// </summary>
		public override string ToString() { return name; }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;
		/// <summary>Made by the prefab loader: answers for art and parts the scene would have had.</summary>
		internal bool placeholder;
		bool active = true;

		public GameObject(string name)
		{
			this.name = name;
			components.Add(new Transform { gameObject = this });
			Engine.objects.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public void SetActive(bool value)
		{
			if (active == value || destroyed) return;
			active = value;
			transform.Refresh();
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(req.type, false) == null) AddComponent(req.type);
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			c.Added();
			return c;
		}

		internal void RemoveComponent(Component c)
		{
			if (!components.Remove(c)) return;
			if (c is MonoBehaviour) ((MonoBehaviour)c).Removed();
			c.destroyed = true;
		}

		public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }
		public Component GetComponent(Type type) { return GetComponent(type, placeholder); }

		/// <summary>By type name, as the engine allows.</summary>
		public Component GetComponent(string typeName) { return GetComponent(Engine.FindType(typeName)); }

		internal Component GetComponent(Type type, bool blankOnDemand)
		{
			if (type == null) return null;
			foreach (var c in components)
				if (type.IsInstanceOfType(c)) return c;
			// A placeholder had every library part in the scene; the game's own parts it has only when loaded.
			if (blankOnDemand && !type.IsAbstract && type.Assembly == typeof(GameObject).Assembly && typeof(Component).IsAssignableFrom(type))
				return AddComponent(type);
			return null;
		}

		public T[] GetComponents<T>() where T : class { return components.OfType<T>().ToArray(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class
		{
			var list = new List<T>();
			Collect(transform, list, includeInactive);
			return list.ToArray();
		}

		static void Collect<T>(Transform t, List<T> list, bool includeInactive) where T : class
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy) return;
			foreach (var c in t.gameObject.components) if (c is T) list.Add(c as T);
			foreach (var child in t.children.ToArray()) Collect(child, list, includeInactive);
		}

		/// <summary>Calls the method of that name, public or private, on every script of this object.</summary>
		public void SendMessage(string methodName, object value)
		{
			bool received = false;
			foreach (var c in components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb != null && mb.isActiveAndEnabled && Engine.CallMessage(mb, methodName, value)) received = true;
			}
			if (!received) Debug.LogError(string.Format("SendMessage {0} has no receiver! ({1})", methodName, name));
		}

		internal void DestroyNow()
		{
			if (destroyed) return;
			foreach (var child in transform.children.ToArray()) child.gameObject.DestroyNow();
			bool was = active;
			active = false;
			if (was) transform.Refresh();
			foreach (var c in components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb != null) mb.Removed();
				c.destroyed = true;
			}
			transform.SetParentInternal(null);
			destroyed = true;
			Engine.objects.Remove(this);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Renderer renderer { get { return gameObject.GetComponent<Renderer>(); } }
		public Camera camera { get { return gameObject.GetComponent<Camera>(); } }
		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		internal virtual void Added() { }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get { return isEnabled; }
			set { if (isEnabled == value) return; isEnabled = value; Refresh(); }
		}
		public bool isActiveAndEnabled { get { return isEnabled && !destroyed && gameObject.activeInHierarchy; } }
		internal virtual void Refresh() { }
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> routines = new Stack<IEnumerator>();
		internal object waitFor;
		internal float resumeTime;
		internal int resumeFrame;
		internal bool done;
		internal readonly List<Coroutine> parents = new List<Coroutine>();
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, wasLive;

		internal override void Added()
		{
			Engine.behaviours.Add(this);
			if (!Engine.Loading) Refresh();
		}

		/// <summary>Awake the first time its object is live, then OnEnable/OnDisable on every change.</summary>
		internal override void Refresh()
		{
			if (destroyed) return;
			if (!awoken && gameObject.activeInHierarchy && !Engine.Loading)
			{
				awoken = true;
				Engine.CallMessage(this, "Awake", null);
			}
			bool live = isActiveAndEnabled && awoken;
			if (live == wasLive) return;
			wasLive = live;
			if (live) Engine.CallMessage(this, "OnEnable", null);
			else
			{
				if (!gameObject.activeInHierarchy) StopAllCoroutines();
				Engine.CallMessage(this, "OnDisable", null);
			}
		}

		internal void Removed()
		{
			if (wasLive) { wasLive = false; Engine.CallMessage(this, "OnDisable", null); }
			StopAllCoroutines();
			if (awoken) Engine.CallMessage(this, "OnDestroy", null);
			destroyed = true;
			Engine.behaviours.Remove(this);
			Engine.invokes.RemoveAll(i => i.owner == this);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine { owner = this };
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				co.done = true;
				return co;
			}
			co.routines.Push(routine);
			Engine.coroutines.Add(co);
			Engine.Step(co);
			return co;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine == null) return;
			routine.done = true;
			Engine.coroutines.Remove(routine);
		}

		public void StopAllCoroutines()
		{
			foreach (var co in Engine.coroutines.Where(c => c.owner == this).ToList()) StopCoroutine(co);
		}

		public void Invoke(string methodName, float time)
		{
			Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, time = Time.time + time });
		}

	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentT;
		Vector3 localPos, localScl = Vector3.one;
		Quaternion localRot = Quaternion.identity;

		/// <summary>
		/// Unity's parent setter keeps the world position; this one goes through SetParent with
		/// worldPositionStays false, so the local values stay instead.
		/// </summary>
		public Transform parent { get { return parentT; } set { SetParent(value); } }
		public Transform root { get { return parentT == null ? this : parentT.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		/// <summary>
		/// In Unity the one-argument SetParent keeps the world position (worldPositionStays
		/// defaults to true); here the default is false, and with true only the position and
		/// rotation are restored, not the scale.
		/// </summary>
		public void SetParent(Transform p, bool worldPositionStays = false)
		{
			Vector3 wp = position; Quaternion wr = rotation;
			SetParentInternal(p);
			if (worldPositionStays) { position = wp; rotation = wr; }
			Refresh();
		}

		internal void SetParentInternal(Transform p)
		{
			if (parentT != null) parentT.children.Remove(this);
			parentT = p;
			if (p != null) p.children.Add(this);
		}

		/// <summary>Lets every script below learn that it went live or not.</summary>
		internal void Refresh()
		{
			foreach (var c in gameObject.components.ToArray())
				if (c is Behaviour) ((Behaviour)c).Refresh();
			foreach (var child in children.ToArray()) child.Refresh();
		}

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }

		public Vector3 position
		{
			get { return parentT == null ? localPos : parentT.TransformPoint(localPos); }
			set { localPos = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentT == null ? localRot : parentT.rotation * localRot; }
			set { localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 lossyScale { get { return parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl); } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 inParent = localRot * Vector3.Scale(localScl, p) + localPos;
			return parentT == null ? inParent : parentT.TransformPoint(inParent);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 inParent = parentT == null ? p : parentT.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRot) * (inParent - localPos);
			return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
		}

		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		/// <summary>A direct child by name; a placeholder makes a blank one on first ask, as the scene had it.</summary>
		public Transform Find(string childName)
		{
			foreach (var c in children) if (c.name == childName && !c.destroyed) return c;
			if (!gameObject.placeholder) return null;
			var go = new GameObject(childName) { placeholder = true };
			go.transform.SetParentInternal(this);
			return go.transform;
		}

		public Transform FindChild(string childName) { return Find(childName); }
	}
}
