// Stand-in for the Unity engine (UnityEngine): the frame loop with simulated time, the scripts'
// messages, coroutines, Invoke, levels, and the loading of a prefab by name. This is the part
// that the player (and a test) drives; the engine itself has no window.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// Each Step adds exactly this much to Time, so the simulated clock always runs at 60
		/// frames a second, unlike Unity, where the time between frames follows the real frame
		/// rate.
		/// </summary>
		public const float FrameTime = 1f / 60f;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly Dictionary<string, Type> levels = new Dictionary<string, Type>();
		static string pendingLevel;
		internal static int loading;
		internal static bool Loading { get { return loading > 0; } }

		/// <summary>Raised by Reset, so the other stand-ins forget their state too.</summary>
		internal static event Action Resetting;
		/// <summary>Each frame after the scripts' Update, before the coroutines (the tween engine runs here).</summary>
		internal static event Action Updated;

		public static int Frame { get; private set; }
		public static float Time { get; private set; }
		public static bool QuitRequested { get; internal set; }
		/// <summary>Every error logged (Debug.LogError, exceptions in scripts), for a test to check.</summary>
		public static readonly List<string> Errors = new List<string>();

		internal class Invocation { public MonoBehaviour owner; public string method; public float time; }

		/// <summary>Forgets every object, the time, the input and the saved preferences read so far.</summary>
		public static void Reset()
		{
			foreach (var o in objects.ToArray()) o.DestroyNow();
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); levels.Clear();
			pendingLevel = null; loading = 0; Frame = 0; Time = 0; QuitRequested = false; Errors.Clear();
			Input.Reset();
			PlayerPrefs.Forget();
			Camera.mainCamera = null;
			if (Resetting != null) Resetting();
		}

		public static void RegisterLevel(string name, Type component) { levels[name] = component; }

		internal static void RequestLevel(string name)
		{
			if (!levels.ContainsKey(name)) { Debug.LogError("Level '" + name + "' is not registered"); return; }
			pendingLevel = name;
		}

		/// <summary>Loads a level at once: everything not kept on load goes, the level's object comes.</summary>
		public static void LoadLevel(string name)
		{
			// The old objects go and the level is built right away, unlike Unity, where a level
			// loaded by name finishes loading in the next frame; the deferred way is RequestLevel,
			// which Step takes up at the start of the next frame.
			foreach (var o in objects.ToArray())
				if (!o.destroyed && o.transform.parent == null && !o.keepOnLoad) o.DestroyNow();
			// Unity adds no camera to a level that has none; here a placeholder main camera, kept
			// across loads, is made, so Camera.main is set after any load.
			if (Camera.main == null) MakeMainCamera();
			LoadPrefab(name, levels[name]);
		}

		static void MakeMainCamera()
		{
			var go = new GameObject("Main Camera") { placeholder = true, keepOnLoad = true };
			go.transform.position = new Vector3(0, 0, -10);
			Camera.mainCamera = go.AddComponent<Camera>();
		}

		/// <summary>One frame: input, Start and Update, tweens, coroutines, invokes.</summary>
		public static void Step()
		{
			if (pendingLevel != null) { string l = pendingLevel; pendingLevel = null; LoadLevel(l); }
			Frame++;
			Time += FrameTime;
			Input.BeginFrame();
			Input.SendMouseEvents();
			foreach (var mb in behaviours.ToArray())
			{
				if (!mb.isActiveAndEnabled || mb.started || !mb.awoken) continue;
				mb.started = true;
				CallMessage(mb, "Start", null);
			}
			foreach (var mb in behaviours.ToArray())
				if (mb.started && mb.isActiveAndEnabled) CallMessage(mb, "Update", null);
			if (Updated != null) Safe(() => Updated());
			foreach (var co in coroutines.ToArray())
				if (!co.done && (co.waitFor == null && co.resumeFrame < Frame || co.waitFor is WaitForSeconds && Time >= co.resumeTime)) Step(co);
			foreach (var inv in invokes.Where(i => Time >= i.time).ToList())
			{
				invokes.Remove(inv);
				if (!inv.owner.destroyed && !CallMessage(inv.owner, inv.method, null))
					Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
			}
			foreach (var co in coroutines.ToArray())
				if (!co.done && co.waitFor is WaitForEndOfFrame) Step(co);
			Input.EndFrame();
		}

		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
			for (int i = 0; i < frames && !QuitRequested; i++) Step();
		}

		/// <summary>Resumes a coroutine until it waits again or ends.</summary>
		internal static void Step(Coroutine co)
		{
			while (!co.done)
			{
				if (co.owner.destroyed) { Finish(co); return; }
				var top = co.routines.Peek();
				bool more = false;
				try { more = top.MoveNext(); }
				catch (Exception e) { LogException(e); Finish(co); return; }
				if (!more)
				{
					co.routines.Pop();
					if (co.routines.Count == 0) { Finish(co); return; }
					continue;
				}
				object y = top.Current;
				co.waitFor = y;
				if (y == null) { co.resumeFrame = Frame; return; }
				if (y is WaitForSeconds) { co.resumeTime = Time + ((WaitForSeconds)y).seconds; return; }
				if (y is WaitForEndOfFrame) return;
				if (y is Coroutine)
				{
					var child = (Coroutine)y;
					if (child.done) { co.waitFor = null; continue; }
					child.parents.Add(co);
					return;
				}
				if (y is IEnumerator) { co.routines.Push((IEnumerator)y); co.waitFor = null; continue; }
				// Unity waits for a yielded AsyncOperation to finish and waits one frame for other
				// yielded values, as for null; here the coroutine goes on at once, in the same
				// frame.
				co.waitFor = null; // anything else (AsyncOperation, ...) waits for nothing
				continue;
			}
		}

		static void Finish(Coroutine co)
		{
			co.done = true;
			coroutines.Remove(co);
			foreach (var parent in co.parents.ToArray())
				if (!parent.done && parent.waitFor == co) { parent.waitFor = null; Step(parent); }
		}

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Calls a script's method by name, private ones included; false when it has none.</summary>
		internal static bool CallMessage(MonoBehaviour mb, string name, object arg)
		{
			var key = (mb.GetType(), name + (arg == null ? "" : "/1"));
			MethodInfo m;
			if (!methods.TryGetValue(key, out m))
			{
				for (var t = mb.GetType(); t != null && m == null; t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length == (arg == null ? 0 : 1) ? 0 : 1).FirstOrDefault();
				methods[key] = m;
			}
			if (m == null) return false;
			var ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) };
			try
			{
				object r = m.Invoke(mb, args);
				if (r is IEnumerator && mb.gameObject.activeInHierarchy) mb.StartCoroutine((IEnumerator)r);
			}
			catch (TargetInvocationException e) { LogException(e.InnerException); }
			return true;
		}

		/// <summary>Sends a message to every live script: OnApplicationPause, OnApplicationQuit.</summary>
		public static void Broadcast(string name, object arg = null)
		{
			foreach (var mb in behaviours.ToArray())
				if (mb.isActiveAndEnabled) CallMessage(mb, name, arg);
		}

		internal static void Safe(Action a)
		{
			try { a(); } catch (Exception e) { LogException(e); }
		}

		internal static void LogException(Exception e)
		{
			Errors.Add(e.ToString());
			Console.Error.WriteLine("[Exception] " + e);
		}

		internal static Type FindType(string name)
		{
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (asm.IsDynamic || asm.FullName.StartsWith("System") || asm.FullName.StartsWith("Microsoft")) continue;
				var t = asm.GetType(name, false);
				if (t != null) return t;
			}
			return null;
		}

		// ---- prefabs ----

		/// <summary>
		/// Makes the object of a prefab: the component of that name (or name + "Handler"), every null
		/// serialized reference given a blank placeholder, and what the view file views/NAME.json says.
		/// </summary>
		public static GameObject LoadPrefab(string name, Type type = null)
		{
			type = type ?? FindType(name) ?? FindType(name + "Handler");
			if (type == null) { Debug.LogError("No prefab named " + name); return null; }
			loading++;
			var root = new GameObject(name) { placeholder = true };
			try
			{
				var builder = new PrefabBuilder(root, ReadView(name));
				builder.Build(root.AddComponent(type));
			}
			finally { loading--; }
			if (!Loading) root.transform.Refresh();
			return root;
		}

		static readonly Dictionary<string, JsonElement?> views = new Dictionary<string, JsonElement?>();

		static JsonElement? ReadView(string name)
		{
			JsonElement? view;
			if (views.TryGetValue(name, out view)) return view;
			string file = Path.Combine(AppContext.BaseDirectory, "views", name + ".json");
			view = File.Exists(file) ? JsonDocument.Parse(File.ReadAllText(file)).RootElement : (JsonElement?)null;
			views[name] = view;
			return view;
		}

		class PrefabBuilder
		{
			readonly GameObject root;
			readonly JsonElement? view;
			readonly Dictionary<string, Object> made = new Dictionary<string, Object>();
			readonly Dictionary<string, Array> arrays = new Dictionary<string, Array>();
			readonly Queue<(Component, string)> pending = new Queue<(Component, string)>();
			Component top;

			public PrefabBuilder(GameObject root, JsonElement? view) { this.root = root; this.view = view; }

			JsonElement? Entry(string path)
			{
				JsonElement e;
				if (view.HasValue && view.Value.TryGetProperty(path, out e)) return e;
				return null;
			}

			public void Build(Component script)
			{
				top = script;
				pending.Enqueue((top, ""));
				while (pending.Count > 0)
				{
					var (c, path) = pending.Dequeue();
					foreach (var f in SerializedFields(c.GetType())) Fill(c, f, path + f.Name);
				}
				if (!view.HasValue) return;
				foreach (var p in view.Value.EnumerateObject())
				{
					Object o = p.Name == "" ? root : Resolve(p.Name);
					if (o == null) continue;
					var go = o is GameObject ? (GameObject)o : o is Component ? ((Component)o).gameObject : null;
					if (go != null) Apply(go, p.Value);
				}
			}

			static IEnumerable<FieldInfo> SerializedFields(Type t)
			{
				var list = new List<FieldInfo>();
				for (; t != null && IsGameType(t); t = t.BaseType)
					list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly));
				return list;
			}

			static bool IsReference(Type t) { return typeof(Object).IsAssignableFrom(t); }
			static bool IsGameType(Type t) { return t.Assembly != typeof(Engine).Assembly; }

			void Fill(Component owner, FieldInfo f, string path)
			{
				Type ft = f.FieldType;
				// An unset reference field gets a blank placeholder object (unless the view entry
				// says "null"), unlike a Unity prefab, where an unassigned reference stays null.
				if (f.GetValue(owner) != null) return;
				if (ft.IsArray && IsReference(ft.GetElementType()))
				{
					JsonElement? e = Entry(path);
					JsonElement n;
					int count = e.HasValue && e.Value.TryGetProperty("count", out n) ? n.GetInt32() : 0;
					var arr = Array.CreateInstance(ft.GetElementType(), count);
					for (int i = 0; i < count; i++) arr.SetValue(Make(ft.GetElementType(), path + "." + i, f.Name + i, true, owner.gameObject), i);
					f.SetValue(owner, arr);
					arrays[path] = arr;
				}
				else if (IsReference(ft)) f.SetValue(owner, Make(ft, path, f.Name, false, owner.gameObject));
			}

			/// <summary>
			/// The object for a path: none, the same one another path names, the game's part that the tree
			/// already holds (array items and "new" get their own), a nested prefab, or a new blank one.
			/// </summary>
			Object Make(Type type, string path, string objectName, bool item, GameObject owner)
			{
				Object o;
				if (made.TryGetValue(path, out o)) return o;
				JsonElement? e = Entry(path);
				JsonElement v;
				if (e.HasValue && e.Value.TryGetProperty("null", out v) && v.GetBoolean()) return null;
				if (e.HasValue && e.Value.TryGetProperty("type", out v)) type = FindType(v.GetString());
				if (e.HasValue && e.Value.TryGetProperty("same", out v))
					o = Convert(Resolve(v.GetString()), type);
				else if (typeof(Component).IsAssignableFrom(type) && IsGameType(type))
				{
					bool own = item || e.HasValue && e.Value.TryGetProperty("new", out v) && v.GetBoolean();
					if (!own) o = root.GetComponentsInChildren<Component>(true).FirstOrDefault(type.IsInstanceOfType);
					if (o == null && ReadView(type.Name).HasValue)
					{
						var nested = LoadPrefab(type.Name, type);
						nested.name = objectName;
						nested.transform.SetParentInternal(owner.transform);
						o = nested.GetComponent(type);
					}
					else if (o == null)
					{
						o = Child(owner, objectName).AddComponent(type);
						pending.Enqueue(((Component)o, path + "."));
					}
				}
				else if (type == typeof(GameObject)) o = Child(owner, objectName);
				else if (typeof(Component).IsAssignableFrom(type)) o = Child(owner, objectName).GetComponent(type, true);
				else o = (Object)Activator.CreateInstance(type, true);
				if (o != null && o.name == null) o.name = objectName;
				made[path] = o;
				return o;
			}

			static Object Convert(Object o, Type type)
			{
				var go = o is Component ? ((Component)o).gameObject : o as GameObject;
				if (go == null || type.IsInstanceOfType(o)) return o;
				return type == typeof(GameObject) ? go : go.GetComponent(type, true);
			}

			static GameObject Child(GameObject owner, string objectName)
			{
				var go = new GameObject(objectName) { placeholder = true };
				go.transform.SetParentInternal(owner.transform);
				return go;
			}

			/// <summary>Walks a dotted path of field names (array items by index, children by name) from the prefab's script.</summary>
			object Value(string path)
			{
				Object o;
				Array arr;
				if (made.TryGetValue(path, out o)) return o;
				if (arrays.TryGetValue(path, out arr)) return arr;
				int dot = path.LastIndexOf('.');
				string parentPath = dot < 0 ? "" : path.Substring(0, dot), last = path.Substring(dot + 1);
				object owner = parentPath == "" ? top : Value(parentPath);
				if (owner is Array)
				{
					if (!made.TryGetValue(path, out o)) throw new InvalidDataException("view: no item " + path);
					return o;
				}
				var script = owner as Component;
				if (script != null && IsGameType(script.GetType()))
				{
					var field = SerializedFields(script.GetType()).FirstOrDefault(x => x.Name == last);
					if (field == null) throw new InvalidDataException("view: no field " + path);
					Fill(script, field, path);
					if (made.TryGetValue(path, out o)) return o;
					if (arrays.TryGetValue(path, out arr)) return arr;
					return field.GetValue(script);
				}
				// Every object the loader makes is a placeholder, so Find makes the child if it is not there yet.
				var t = owner is GameObject ? ((GameObject)owner).transform : ((Component)owner).transform;
				return made[path] = t.Find(last).gameObject;
			}

			Object Resolve(string path) { return Value(path) as Object; }

			void Apply(GameObject go, JsonElement e)
			{
				foreach (var p in e.EnumerateObject())
				{
					switch (p.Name)
					{
						case "name": go.name = p.Value.GetString(); break;
						case "parent":
							var to = Resolve(p.Value.GetString());
							go.transform.SetParentInternal(to is GameObject ? ((GameObject)to).transform : ((Component)to).transform);
							break;
						case "position": go.transform.localPosition = Vec(p.Value); break;
						case "active": go.SetActive(p.Value.GetBoolean()); break;
						case "box": ((BoxCollider)go.GetComponent(typeof(BoxCollider), true)).size = Vec(p.Value); break;
						case "sphere": ((SphereCollider)go.GetComponent(typeof(SphereCollider), true)).radius = (float)p.Value.GetDouble(); break;
						case "add":
							foreach (var tn in p.Value.EnumerateArray()) go.AddComponent(FindType(tn.GetString()));
							break;
						case "children":
							foreach (var c in p.Value.EnumerateObject())
							{
								var child = new GameObject(c.Name) { placeholder = true };
								child.transform.SetParentInternal(go.transform);
								Apply(child, c.Value);
							}
							break;
						case "set":
							foreach (var c in p.Value.EnumerateObject())
							{
								var comp = go.GetComponent(FindType(c.Name), true);
								foreach (var m in c.Value.EnumerateObject()) SetMember(comp, m.Name, m.Value);
							}
							break;
					}
				}
			}

			static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

			static void SetMember(object target, string member, JsonElement value)
			{
				var t = target.GetType();
				var f = t.GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null) { f.SetValue(target, value.Deserialize(f.FieldType, options)); return; }
				var p = t.GetProperty(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (p == null) throw new InvalidDataException("view: no member " + t.Name + "." + member);
				p.SetValue(target, value.Deserialize(p.PropertyType, options));
			}

			static Vector3 Vec(JsonElement e)
			{
				if (e.ValueKind == JsonValueKind.Number) { float s = (float)e.GetDouble(); return new Vector3(s, s, s); }
				var a = e.EnumerateArray().Select(x => (float)x.GetDouble()).ToArray();
				return new Vector3(a[0], a[1], a.Length > 2 ? a[2] : 0);
			}
		}
	}
}
