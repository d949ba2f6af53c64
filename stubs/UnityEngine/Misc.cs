// Stand-in for the Unity engine (UnityEngine): time, input, screen and camera, physics raycasts,
// renderers and other blank art, the log, the application, and PlayerPrefs kept in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public readonly Type type;
		public RequireComponent(Type type) { this.type = type; }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public class AsyncOperation : YieldInstruction { }

	public static class Time
	{
		public static float deltaTime { get { return Engine.FrameTime; } }
		public static float time { get { return Engine.Time; } }
		/// <summary>Simulated too: the player does not sleep.</summary>
		public static float realtimeSinceStartup { get { return Engine.Time; } }
	}

	public enum KeyCode { Escape = 27 }

	/// <summary>Mouse and keys as the player (or a test) sets them before a frame.</summary>
	public static class Input
	{
		static bool held, wasHeld, down, up;
		static readonly HashSet<KeyCode> keysPressed = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();
		static GameObject mouseTarget;

		public static Vector3 mousePosition { get; private set; }
		public static bool multiTouchEnabled { get; set; }

		/// <summary>
		/// Only the left button (0) is modelled. Buttons 1 and 2 always report false here, while
		/// Unity reports the right and middle buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		/// <summary>Moves the mouse to a screen point and holds or releases the left button from the next frame on.</summary>
		public static void SetMouse(Vector3 screenPosition, bool pressed)
		{
			mousePosition = screenPosition;
			held = pressed;
		}

		/// <summary>The key counts as pressed in the next frame.</summary>
		public static void PressKey(KeyCode key) { keysPressed.Add(key); }

		internal static void Reset()
		{
			held = wasHeld = down = up = false; mouseTarget = null; keysPressed.Clear(); keysDown.Clear();
			mousePosition = Vector3.zero; multiTouchEnabled = true;
		}

		internal static void BeginFrame()
		{
			down = held && !wasHeld;
			up = !held && wasHeld;
			wasHeld = held;
			keysDown.Clear();
			keysDown.UnionWith(keysPressed);
			keysPressed.Clear();
		}

		internal static void EndFrame() { down = up = false; keysDown.Clear(); }

		/// <summary>A press is raycast from the main camera; the object hit gets OnMouseDown, OnMouseDrag while held, OnMouseUp.</summary>
		internal static void SendMouseEvents()
		{
			if (down)
			{
				RaycastHit hit;
				var cam = Camera.main;
				mouseTarget = cam != null && Physics.Raycast(cam.ScreenPointToRay(mousePosition), out hit) ? hit.collider.gameObject : null;
				if (mouseTarget != null) Send(mouseTarget, "OnMouseDown");
			}
			else if (held && mouseTarget != null) Send(mouseTarget, "OnMouseDrag");
			else if (up && mouseTarget != null)
			{
				var target = mouseTarget;
				mouseTarget = null;
				Send(target, "OnMouseUp");
			}
		}

		static void Send(GameObject go, string message)
		{
			if (go.destroyed) return;
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour && ((MonoBehaviour)c).isActiveAndEnabled) Engine.CallMessage((MonoBehaviour)c, message, null);
		}
	}

	/// <summary>A 720x1280 portrait phone screen.</summary>
	public static class Screen
	{
		/// <summary>
		/// Fixed sizes. Unity reports the real window or device resolution.
		/// </summary>
		public static int width { get { return 720; } }
		public static int height { get { return 1280; } }
	}

	/// <summary>Orthographic, 16 world units tall, looking along +z from its position.</summary>
	public class Camera : Behaviour
	{
		internal static Camera mainCamera;
		public static Camera main { get { return mainCamera; } }

		public float orthographicSize = 8f;
		public float depth { get; set; }
		public float nearClipPlane { get { return 0.3f; } }
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect,
				c.y + (p.y / Screen.height - 0.5f) * 2 * orthographicSize, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 c = transform.position;
			return new Vector3(((w.x - c.x) / (2 * orthographicSize * aspect) + 0.5f) * Screen.width,
				((w.y - c.y) / (2 * orthographicSize) + 0.5f) * Screen.height, w.z - c.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			return ScreenToWorldPoint(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z));
		}

		/// <summary>A ray into the scene along +z through that screen point, starting behind everything.</summary>
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 w = ScreenToWorldPoint(p);
			// The ray starts far behind the scene at a fixed z. Unity starts the ray on the
			// camera's near clip plane.
			return new Ray(new Vector3(w.x, w.y, -1e6f), new Vector3(0, 0, 1));
		}
	}

	public class Collider : Component
	{
		bool isEnabled = true;
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }

		/// <summary>Where a ray along z through (x, y) meets this collider, if it does.</summary>
		internal virtual bool Hit(float x, float y, out float z) { z = 0; return false; }
	}

	/// <summary>Hit test against the box as laid out in the world (rotation about z included); a blank one has no size.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; }
		public Vector3 center { get; set; }

		internal override bool Hit(float x, float y, out float z)
		{
			Vector3 local = transform.InverseTransformPoint(new Vector3(x, y, transform.position.z));
			// The hit z is the object's position z, not the box face. Unity reports the surface
			// point in the hit.
			z = transform.position.z;
			return Math.Abs(local.x - center.x) <= size.x / 2 && Math.Abs(local.y - center.y) <= size.y / 2 && size.x > 0 && size.y > 0;
		}
	}

	public class SphereCollider : Collider
	{
		public float radius { get; set; }

		internal override bool Hit(float x, float y, out float z)
		{
			Vector3 p = transform.position;
			Vector3 s = transform.lossyScale;
			// Only the x and y scale feed the radius. Unity uses the largest of all three axes.
			float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
			z = p.z;
			return r > 0 && (x - p.x) * (x - p.x) + (y - p.y) * (y - p.y) <= r * r;
		}
	}

	public static class Physics
	{
		/// <summary>The nearest enabled collider of an active object along the ray.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit();
			float best = float.MaxValue;
			foreach (var go in Engine.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (var c in go.components)
				{
					var col = c as Collider;
					float z;
					if (col == null || !col.enabled || !col.Hit(ray.origin.x, ray.origin.y, out z) || z >= best) continue;
					best = z;
					hit = new RaycastHit { collider = col, point = new Vector3(ray.origin.x, ray.origin.y, z) };
				}
			}
			return hit.collider != null;
		}
	}

	// ---- blank art ----

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public enum TextureFormat { ARGB32 = 5 }

	/// <summary>Pixels are kept; nothing is drawn.</summary>
	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height, TextureFormat format = TextureFormat.ARGB32, bool mipmap = false)
		{
			this.width = width; this.height = height;
			pixels = new Color[Math.Max(0, width * height)];
		}
		/// <summary>
		/// Out-of-range coordinates give clear here. Unity clamps or repeats them according to the
		/// texture's wrap mode.
		/// </summary>
		public Color GetPixel(int x, int y) { return x < 0 || y < 0 || x >= width || y >= height ? Color.clear : pixels[y * width + x]; }
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
		public Color[] GetPixels(int x, int y, int w, int h)
		{
			var r = new Color[Math.Max(0, w * h)];
			for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) r[j * w + i] = GetPixel(x + i, y + j);
			return r;
		}
		public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
		public void Apply() { }
	}

	public class Material : Object
	{
		public Texture mainTexture { get; set; } = new Texture2D(1, 1);
		/// <summary>
		/// Empty body: the colour is ignored, while Unity sets the shader property.
		/// </summary>
		public void SetColor(string property, Color color) { }
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Material material { get; set; } = new Material();
		/// <summary>
		/// Returns the same instance as material. In Unity, reading material makes a per-renderer
		/// copy, so the two differ there.
		/// </summary>
		public Material sharedMaterial { get { return material; } }
	}

	public class Sprite : Object { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
	}

	/// <summary>The engine's own text, drawn by the player's screen dump.</summary>
	public class TextMesh : Component
	{
		public string text { get; set; }
	}

	public class ParticleSystem : Component { }

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine("[Log] " + message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("[Warning] " + message); }
		public static void LogError(object message)
		{
			Engine.Errors.Add(message + "");
			Console.Error.WriteLine("[Error] " + message);
		}
	}

	public static class Handheld
	{
		public static void StartActivityIndicator() { Debug.Log("activity indicator on"); }
		public static void StopActivityIndicator() { Debug.Log("activity indicator off"); }
	}

	public static class WWW
	{
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }
	}

	public static class Application
	{
		/// <summary>GAME_DATA_DIR, else ./data.</summary>
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "data");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static AsyncOperation LoadLevelAsync(string name) { Engine.RequestLevel(name); return new AsyncOperation(); }
		/// <summary>
		/// Only logs the address. Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("open URL " + url); }

		/// <summary>Tells every script, then ends the frame loop.</summary>
		public static void Quit()
		{
			if (Engine.QuitRequested) return;
			Engine.QuitRequested = true;
			Engine.Broadcast("OnApplicationQuit");
			PlayerPrefs.Save();
		}
	}

	/// <summary>Kept in PlayerPrefs.json in the data folder; written on Save.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;

		static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (values == null)
					values = System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, JsonElement>();
				return values;
			}
		}

		internal static void Forget() { values = null; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static int GetInt(string key, int defaultValue = 0)
		{
			JsonElement e;
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? e.GetInt32() : defaultValue;
		}
		public static string GetString(string key, string defaultValue = "")
		{
			JsonElement e;
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
		}
		public static void SetInt(string key, int value) { Values[key] = JsonSerializer.SerializeToElement(value); }
		public static void SetString(string key, string value) { Values[key] = JsonSerializer.SerializeToElement(value); }
		public static void Save() { System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Values)); }
	}
}
