// Stand-in for 2D Toolkit (tk2d): sprites, sliced sprites, text meshes and the camera. Nothing is
// drawn; they keep the state the game reads and writes (colour, scale, sprite id, text).
using System.Collections.Generic;
using UnityEngine;

/// <summary>A sprite of the shared sprite collection, by name; ids are given to names as they are first asked for.</summary>
public abstract class tk2dBaseSprite : MonoBehaviour
{
	static readonly Dictionary<string, int> spriteIds = new Dictionary<string, int>();

	static tk2dBaseSprite()
	{
		Engine.Resetting += () =>
		{
			spriteIds.Clear();
		};
	}

	public Color color { get; set; } = Color.white;
	public Vector3 scale { get; set; } = Vector3.one;

	public int spriteId { get; set; } = -1;

	public int GetSpriteIdByName(string name)
	{
		int id;
		if (name == null)
		{
			return -1;
		}
		if (!spriteIds.TryGetValue(name, out id))
		{
			id = spriteIds.Count;
			spriteIds[name] = id;
		}
		return id;
	}

	public void SetSprite(string name)
	{
		spriteId = GetSpriteIdByName(name);
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
	Vector2 size = new Vector2(100, 100);

	/// <summary>The sprite's size in pixels of its art.</summary>
	public Vector2 dimensions
	{
		get { return size; }
		set { size = value; }
	}
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text { get; set; } = "";
	public Color color { get; set; } = Color.white;
	public Vector3 scale { get; set; } = Vector3.one;

	/// <summary>Builds the mesh from the text; here the text is already what is shown.</summary>
	public void Commit()
	{
	}
}

/// <summary>The 2D camera: ScreenExtents is the world rectangle that the camera shows.</summary>
public class tk2dCamera : MonoBehaviour
{
	/// <summary>From this object's camera, else the main one: its orthographic size, aspect and position.</summary>
	public Rect ScreenExtents
	{
		get
		{
			var cam = gameObject.GetComponent(typeof(Camera), false) as Camera;
			if (cam == null)
			{
				cam = Camera.main;
			}
			float halfHeight = cam != null ? cam.orthographicSize : 8f;
			float aspect = cam != null ? cam.aspect : (float)Screen.width / Screen.height;
			Vector3 center = cam != null ? cam.transform.position : Vector3.zero;
			float halfWidth = halfHeight * aspect;
			return new Rect(center.x - halfWidth, center.y - halfHeight, halfWidth * 2, halfHeight * 2);
		}
	}
}
