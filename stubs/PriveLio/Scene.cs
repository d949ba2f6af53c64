// Stand-in for the company framework (PriveLio): Scene, the manager of scenes, popups and
// overlays. Each is a prefab loaded by name whose handler gets OnEnterScene/OnEnterPopup/
// OnEnterUIOveray(param) and the matching OnLeave call; a popup's result goes to its opener's callback;
// a popup's curtain stops the presses to what lies under it, an overlay lets them through.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Scene
{
	class Entry
	{
		public string name;
		public GameObject root;
		public MonoBehaviour handler;
		public object param;
		public Action<object> callback;
	}

	static Entry scene;
	static readonly List<Entry> popups = new List<Entry>();
	static readonly List<Entry> queue = new List<Entry>();
	static readonly List<Entry> overlays = new List<Entry>();
	static Entry nextScene;
	static int locks;
	static GameObject runner;

	static Scene()
	{
		Engine.Resetting += () =>
		{
			scene = nextScene = null; popups.Clear(); queue.Clear(); overlays.Clear(); locks = 0; runner = null;
			EnableAndroidEscapeEvent = false;
		};
	}

	/// <summary>The runner changes scenes between frames and hands the back key to the top handler.</summary>
	class Runner : MonoBehaviour
	{
		void Update()
		{
			if (nextScene != null) Change();
			if (EnableAndroidEscapeEvent && Input.GetKeyDown(KeyCode.Escape)) Escape();
		}
	}

	static void EnsureRunner()
	{
		if (runner != null) return;
		runner = new GameObject("Scene");
		UnityEngine.Object.DontDestroyOnLoad(runner);
		runner.AddComponent<Runner>();
	}

	public static bool EnableAndroidEscapeEvent { get; set; }
	public static bool IsLocked { get { return locks > 0; } }
	public static Camera SceneCamera { get { return Camera.main; } }

	public static void Lock(string reason = null) { locks++; }
	public static void Unlock() { if (locks > 0) locks--; }

	/// <summary>Input to the scene is held back while locked, while a popup is open and while the scene changes.</summary>
	public static bool IsCurtain() { return IsLocked || popups.Count > 0 || nextScene != null; }

	public static string CurrentSceneName() { return scene == null ? null : scene.name; }
	public static string CurrentPopupName() { return popups.Count == 0 ? null : popups[popups.Count - 1].name; }
	public static bool IsPopupOpen() { return popups.Count > 0; }

	/// <summary>The open popup's handler, else the scene's: what a button press or the back key reaches.</summary>
	public static MonoBehaviour TopHandler
	{
		get { return popups.Count > 0 ? popups[popups.Count - 1].handler : scene == null ? null : scene.handler; }
	}

	/// <summary>The open popups' names, bottom first, and those waiting in the queue.</summary>
	public static string[] PopupNames { get { return popups.Select(p => p.name).ToArray(); } }
	public static string[] QueuedPopupNames { get { return queue.Select(p => p.name).ToArray(); } }

	/// <summary>The new scene comes in the next frame; the open popups and the queue go with the old one.</summary>
	public static void ChangeTo(string name, object param)
	{
		EnsureRunner();
		nextScene = new Entry { name = name, param = param };
	}

	static void Change()
	{
		Entry next = nextScene;
		nextScene = null;
		queue.Clear();
		foreach (var p in popups.ToArray()) Leave(p, "OnLeavePopup");
		popups.Clear();
		if (scene != null) Leave(scene, "OnLeaveScene");
		scene = Load(next);
		if (scene != null) Enter(scene, "OnEnterScene");
	}

	static Entry Load(Entry e)
	{
		e.root = Engine.LoadPrefab(e.name);
		if (e.root == null) return null;
		e.handler = e.root.GetComponents<MonoBehaviour>().FirstOrDefault(m => m.GetType().Name == e.name + "Handler" || m.GetType().Name == e.name)
			?? e.root.GetComponents<MonoBehaviour>().FirstOrDefault();
		return e;
	}

	static void Enter(Entry e, string message)
	{
		Engine.CallMessage(e.handler, "DoDataExchange", null);
		Engine.CallMessage(e.handler, message, e.param);
	}

	static void Leave(Entry e, string message)
	{
		if (e.handler != null) Engine.CallMessage(e.handler, message, null);
		UnityEngine.Object.Destroy(e.root);
	}

	public static void QueuePopup(string name, object param = null, Action<object> callback = null)
	{
		EnsureRunner();
		var e = new Entry { name = name, param = param, callback = callback };
		if (popups.Count == 0 && queue.Count == 0) Open(e);
		else queue.Add(e);
	}

	public static void ShowPopup(string name, object param = null, Action<object> callback = null)
	{
		EnsureRunner();
		Open(new Entry { name = name, param = param, callback = callback });
	}

	static void Open(Entry e)
	{
		if (Load(e) == null) return;
		e.root.transform.position = new Vector3(0, 0, -10 * (popups.Count + 1));
		// As the popup's curtain would, a screen-size box behind its content takes the presses outside its buttons.
		var curtain = new GameObject("curtain");
		curtain.transform.SetParent(e.root.transform, false);
		curtain.transform.localPosition = new Vector3(0, 0, 0.5f);
		curtain.AddComponent<BoxCollider>().size = new Vector3(9, 16, 1);
		popups.Add(e);
		Enter(e, "OnEnterPopup");
	}

	public static void ClosePopup(string name, object result = null)
	{
		var e = popups.LastOrDefault(p => p.name == name);
		if (e == null) { Debug.LogWarning("ClosePopup: " + name + " is not open"); return; }
		popups.Remove(e);
		Leave(e, "OnLeavePopup");
		if (e.callback != null) Engine.Safe(() => e.callback(result));
		if (popups.Count == 0 && queue.Count > 0)
		{
			var next = queue[0];
			queue.RemoveAt(0);
			Open(next);
		}
	}

	public static void ShowOverlay(string name, object param)
	{
		var e = Load(new Entry { name = name, param = param });
		if (e == null) return;
		e.root.transform.position = new Vector3(0, 0, -100);
		overlays.Add(e);
		Debug.Log("Scene: overlay " + name);
		Enter(e, "OnEnterUIOveray");
	}

	public static void CloseOverlay(string name)
	{
		var e = overlays.LastOrDefault(o => o.name == name);
		if (e == null) return;
		overlays.Remove(e);
		Leave(e, "OnLeaveUIOveray");
	}

	/// <summary>
	/// The handler's own method of that name, on the live scene, popup or overlay of type T; with
	/// no such handler open the message goes nowhere (a warning), a handler without it is an error.
	/// </summary>
	public static void SendMessage<T>(string method, object arg = null) where T : MonoBehaviour
	{
		var target = new[] { scene }.Concat(popups).Concat(overlays).Where(e => e != null && e.root != null)
			.Select(e => e.root.GetComponent<T>()).FirstOrDefault(h => h != null);
		if (target == null)
			Debug.LogWarning(string.Format("SendMessage {0}: no {1} is open", method, typeof(T).Name));
		else if (!Engine.CallMessage(target, method, arg))
			Debug.LogError(string.Format("SendMessage {0} has no receiver! ({1})", method, typeof(T).Name));
	}

	/// <summary>Whether the object (a game object or a component) belongs to an open overlay.</summary>
	public static bool InOverlay(object o)
	{
		var go = o is Component ? ((Component)o).gameObject : o as GameObject;
		return go != null && overlays.Any(e => e.root != null && e.root.transform == go.transform.root);
	}

	/// <summary>The back key: to the open popup, else to the scene when it is not locked.</summary>
	public static void Escape()
	{
		if (popups.Count == 0 && (IsLocked || nextScene != null)) return;
		var h = TopHandler;
		if (h != null) Engine.CallMessage(h, "OnEscape", null);
	}

	/// <summary>The box around the object's drawn parts (sprites, texts), each a unit square at its scale.</summary>
	public static Bounds GetBound(GameObject go)
	{
		bool any = false;
		var b = new Bounds(go.transform.position, Vector3.zero);
		foreach (var c in go.GetComponentsInChildren<Component>())
		{
			if (!(c is tk2dBaseSprite || c is tk2dTextMesh || c is TextMesh || c is Renderer)) continue;
			var s = c.transform.lossyScale;
			var part = new Bounds(c.transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), 0));
			if (!any) b = part; else b.Encapsulate(part);
			any = true;
		}
		return b;
	}

	public static Bounds GetRenderBound(GameObject go) { return GetBound(go); }
}
