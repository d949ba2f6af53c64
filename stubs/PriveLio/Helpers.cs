// Stand-in for the company framework (PriveLio) and its global helpers: TaskManager (coroutines
// for static code, run by a hidden object kept across level loads), Debugger (assertions and log),
// BMTool (screen lengths in world units, texture opacity) and RenderTextureCamera (no renderer
// here: it builds a blank texture of its size).
using System.Collections;
using UnityEngine;

public static class TaskManager
{
	class Runner : MonoBehaviour
	{
	}

	static Runner runner;

	static TaskManager()
	{
		Engine.Resetting += () => runner = null;
	}

	public static Coroutine StartCoroutine(IEnumerator routine)
	{
		if (runner == null)
		{
			var go = new GameObject("[TaskManager]");
			UnityEngine.Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<Runner>();
		}
		return runner.StartCoroutine(routine);
	}
}

namespace PriveLio.Diagnostics
{
	public static class Debugger
	{
		/// <summary>A failed assertion is logged as an error; the game goes on.</summary>
		public static void Assert(bool condition)
		{
			Assert(condition, null);
		}

		public static void Assert(bool condition, string message)
		{
			if (!condition)
			{
				Debug.LogError(message == null ? "Assertion failed" : "Assertion failed: " + message);
			}
		}

		public static void Log(string message)
		{
			Debug.Log(message);
		}
	}
}

public static class BMTool
{
	/// <summary>The stand-in phone's screen density (720x1280 at xhdpi).</summary>
	internal const float ScreenDpi = 320f;

	/// <summary>Screen pixels to world units for an orthographic camera: its height spans Screen.height pixels.</summary>
	public static float ConvertPixelToWorldLength(Camera cam, float pixels)
	{
		return pixels * 2f * cam.orthographicSize / Screen.height;
	}

	public static float ConvertMillimeterToWorldLength(Camera cam, float millimeters)
	{
		return ConvertPixelToWorldLength(cam, millimeters / 25.4f * ScreenDpi);
	}

	/// <summary>Makes every pixel fully opaque.</summary>
	public static void ConvertToNonTransparent(Texture2D texture)
	{
		if (texture == null)
		{
			return;
		}
		for (int y = 0; y < texture.height; y++)
		{
			for (int x = 0; x < texture.width; x++)
			{
				Color c = texture.GetPixel(x, y);
				c.a = 1f;
				texture.SetPixel(x, y, c);
			}
		}
		texture.Apply();
	}
}

/// <summary>A camera that renders into a texture of width x height; nothing is drawn here.</summary>
public class RenderTextureCamera : MonoBehaviour
{
	public int width = 512;
	public int height = 512;

	/// <summary>A blank texture of that size; a camera of no size builds none.</summary>
	public Texture2D BuildTexture2D()
	{
		return width > 0 && height > 0 ? new Texture2D(width, height, TextureFormat.ARGB32, false) : null;
	}
}
