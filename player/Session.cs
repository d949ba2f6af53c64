using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// The engine's part of the game: registers the two levels, loads Loading, runs the frame loop
/// and carries out the typed commands of one line each (see README).
/// </summary>
public class Session
{
	const int Columns = 36, Rows = 32;
	const float SettleMin = 1f, SettleMax = 5f;

	public bool Ended { get { return Engine.QuitRequested; } }

	/// <summary>Starts the game on the data folder of GAME_DATA_DIR (else ./data).</summary>
	public Session()
	{
		Engine.Reset();
		Engine.RegisterLevel("Loading", typeof(LoadingHandler));
		Engine.RegisterLevel("Play", typeof(Director));
		Engine.LoadLevel("Loading");
		Settle();
	}

	/// <summary>Carries out one command and returns what it prints.</summary>
	public string Execute(string line)
	{
		string[] a = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0 || a[0].StartsWith("#")) return "";
		switch (a[0])
		{
			case "tap":
				Hold(World(a, 1));
				Release();
				break;
			case "drag":
				Vector3 from = World(a, 1), to = World(a, 3);
				for (int i = 0; i <= 10; i++) Hold(Vector3.Lerp(from, to, i / 10f));
				Release();
				break;
			case "send":
				Send(a[1], a.Length > 2 ? a[2] : null);
				break;
			case "escape":
				Input.PressKey(KeyCode.Escape);
				Engine.Step();
				break;
			case "pause":
				Engine.Broadcast("OnApplicationPause", true);
				break;
			case "resume":
				Engine.Broadcast("OnApplicationPause", false);
				break;
			case "wait":
				Engine.Run(float.Parse(a[1], CultureInfo.InvariantCulture));
				return "";
			case "show":
				return Show();
			case "quit":
				Quit();
				return "";
			default:
				return "unknown command: " + a[0] + "\n";
		}
		Settle();
		return "";
	}

	public void Quit()
	{
		Application.Quit();
	}

	static Vector3 World(string[] a, int i)
	{
		return new Vector3(float.Parse(a[i], CultureInfo.InvariantCulture), float.Parse(a[i + 1], CultureInfo.InvariantCulture), 0);
	}

	/// <summary>A frame with the button held at that world point: the press, then each step of a drag.</summary>
	static void Hold(Vector3 world)
	{
		Input.SetMouse(Camera.main.WorldToScreenPoint(world), true);
		Engine.Step();
	}

	static void Release()
	{
		Input.SetMouse(Input.mousePosition, false);
		Engine.Step();
	}

	/// <summary>A UI button: the top handler's method, with the tk2dUIItem of its child NAME as a tk2d button passes itself.</summary>
	static void Send(string method, string child)
	{
		MonoBehaviour handler = Scene.TopHandler;
		if (handler == null) { Debug.LogError("send: no scene"); return; }
		object arg = null;
		if (child != null)
		{
			Transform t = FindDeep(handler.transform, child);
			if (t == null) { Debug.LogError("send: no child " + child); return; }
			arg = t.GetComponent<tk2dUIItem>();
		}
		handler.gameObject.SendMessage(method, arg);
		Engine.Step();
	}

	static Transform FindDeep(Transform t, string name)
	{
		if (t.name == name) return t;
		for (int i = 0; i < t.childCount; i++)
		{
			Transform found = FindDeep(t.GetChild(i), name);
			if (found != null) return found;
		}
		return null;
	}

	/// <summary>Lets time run until nothing is locked or tweening (an overlay, such as a banner, plays on), at least a second and at most a few.</summary>
	void Settle()
	{
		float start = Engine.Time;
		while (!Ended && Engine.Time - start < SettleMax)
		{
			Engine.Step();
			if (Engine.Time - start >= SettleMin && !Scene.IsLocked && !Holoville.HOTween.HOTween.IsTweening(Scene.InOverlay)) break;
		}
	}

	/// <summary>The scene and popups, then every active text and sprite on a character grid, then each text with its object.</summary>
	public string Show()
	{
		var sb = new StringBuilder();
		sb.AppendLine("scene: " + Scene.CurrentSceneName());
		sb.AppendLine("popups: " + string.Join(", ", Scene.PopupNames) + (Scene.QueuedPopupNames.Length > 0 ? " (queued: " + string.Join(", ", Scene.QueuedPopupNames) + ")" : ""));
		var grid = new char[Rows, Columns];
		for (int r = 0; r < Rows; r++) for (int c = 0; c < Columns; c++) grid[r, c] = ' ';
		var texts = new List<KeyValuePair<Component, string>>();
		var parts = UnityEngine.Object.FindObjectsOfType<Component>()
			.Select(c => new KeyValuePair<Component, string>(c, TextOf(c)))
			.Where(p => p.Key is tk2dBaseSprite || p.Value != null)
			.OrderByDescending(p => p.Key.transform.position.z).ThenBy(p => p.Value == null ? 0 : 1);
		foreach (var part in parts)
		{
			Vector3 s = Camera.main.WorldToScreenPoint(part.Key.transform.position);
			int col = (int)Math.Floor(s.x / Screen.width * Columns), row = Rows - 1 - (int)Math.Floor(s.y / Screen.height * Rows);
			string text = part.Value;
			if (text == null) { Put(grid, row, col, "."); continue; }
			Put(grid, row, col - (text.Length - 1) / 2, text);
			texts.Add(part);
		}
		// Rulers: world y of each row on the left, every second world x below.
		sb.AppendLine("      +" + new string('-', Columns) + "+");
		for (int r = 0; r < Rows; r++)
		{
			float y = Camera.main.ScreenToWorldPoint(new Vector3(0, (Rows - r - 0.5f) * Screen.height / Rows, 0)).y;
			sb.Append(string.Format(CultureInfo.InvariantCulture, "{0,5:0.0} |", y));
			for (int c = 0; c < Columns; c++) sb.Append(grid[r, c]);
			sb.AppendLine("|");
		}
		sb.AppendLine("      +" + new string('-', Columns) + "+");
		var ruler = new StringBuilder(new string(' ', Columns + 10));
		float leftX = Camera.main.ScreenToWorldPoint(Vector3.zero).x, rightX = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0)).x;
		for (int x = (int)Math.Ceiling(leftX); x <= rightX; x++)
		{
			if (x % 2 != 0) continue;
			string label = x.ToString(CultureInfo.InvariantCulture);
			int col = 7 + (int)((x - leftX) / (rightX - leftX) * Columns) - (label.Length - 1) / 2;
			ruler.Remove(col, label.Length).Insert(col, label);
		}
		sb.AppendLine(ruler.ToString().TrimEnd());
		foreach (var t in texts)
		{
			Vector3 p = t.Key.transform.position;
			sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0} \"{1}\" ({2:0.00}, {3:0.00})", Path(t.Key.transform), t.Value, p.x, p.y));
		}
		return sb.ToString();
	}

	static string TextOf(Component c)
	{
		string text = c is tk2dTextMesh ? ((tk2dTextMesh)c).text : c is TextMesh ? ((TextMesh)c).text : null;
		// Without the inline colour codes (^CRRGGBBAA) of the text meshes.
		return string.IsNullOrEmpty(text) ? null : Regex.Replace(text, "\\^C[0-9A-Fa-f]{8}", "").Replace("\n", " ");
	}

	static void Put(char[,] grid, int row, int col, string s)
	{
		if (row < 0 || row >= Rows) return;
		for (int i = 0; i < s.Length; i++)
			if (col + i >= 0 && col + i < Columns) grid[row, col + i] = s[i];
	}

	static string Path(Transform t)
	{
		return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
	}
}
