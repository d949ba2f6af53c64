// Stand-in for 2D Toolkit (tk2d): sprite animation clips and the animator that plays them on the
// frame loop (no pictures: a clip lasts frames / fps seconds and fires its frame events and its end).
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

public class tk2dSpriteAnimationFrame
{
	/// <summary>Reaching this frame fires the animator's AnimationEventTriggered.</summary>
	public bool hasEvent;
}

/// <summary>
/// A clip. In a view file it is written {"name": "Open", "frames": 6, "fps": 30, "events": [3]}:
/// the frame count, the frames per second and the indices of the frames that have an event.
/// </summary>
[JsonConverter(typeof(tk2dSpriteAnimationClipConverter))]
public class tk2dSpriteAnimationClip
{
	public string name;
	public tk2dSpriteAnimationFrame[] frames;
	public float fps;

	internal tk2dSpriteAnimationClip(string name, int frameCount, float fps, IEnumerable<int> events)
	{
		this.name = name;
		this.fps = fps;
		frames = new tk2dSpriteAnimationFrame[Math.Max(0, frameCount)];
		for (int i = 0; i < frames.Length; i++)
		{
			frames[i] = new tk2dSpriteAnimationFrame();
		}
		if (events != null)
		{
			foreach (int i in events)
			{
				if (i >= 0 && i < frames.Length)
				{
					frames[i].hasEvent = true;
				}
			}
		}
	}

	/// <summary>How long it plays, in seconds.</summary>
	internal float Length
	{
		get { return fps > 0 ? frames.Length / fps : 0; }
	}
}

/// <summary>Reads a clip in the short form of the view files.</summary>
internal class tk2dSpriteAnimationClipConverter : JsonConverter<tk2dSpriteAnimationClip>
{
	public override tk2dSpriteAnimationClip Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
	{
		using (var doc = JsonDocument.ParseValue(ref reader))
		{
			var e = doc.RootElement;
			JsonElement v;
			string name = e.TryGetProperty("name", out v) ? v.GetString() : null;
			int frameCount = 1;
			if (e.TryGetProperty("frames", out v))
			{
				frameCount = v.ValueKind == JsonValueKind.Array ? v.GetArrayLength() : v.GetInt32();
			}
			float fps = e.TryGetProperty("fps", out v) ? (float)v.GetDouble() : 30f;
			var events = new List<int>();
			if (e.TryGetProperty("events", out v))
			{
				foreach (var i in v.EnumerateArray())
				{
					events.Add(i.GetInt32());
				}
			}
			return new tk2dSpriteAnimationClip(name, frameCount, fps, events);
		}
	}

	public override void Write(Utf8JsonWriter writer, tk2dSpriteAnimationClip value, JsonSerializerOptions options)
	{
		throw new NotSupportedException();
	}
}

/// <summary>
/// Plays a clip by name while its object is active: it lasts frames / fps seconds, fires
/// AnimationEventTriggered(animator, clip, frame) on reaching each frame that has an event and
/// AnimationCompleted(animator, clip) at its end. The clips are those a view file lists in `clips`;
/// a clip not listed plays as one frame at 30 fps, with no events.
/// </summary>
public class tk2dSpriteAnimator : MonoBehaviour
{
	public List<tk2dSpriteAnimationClip> clips = new List<tk2dSpriteAnimationClip>();

	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;

	readonly Dictionary<string, tk2dSpriteAnimationClip> unlisted = new Dictionary<string, tk2dSpriteAnimationClip>();
	tk2dSpriteAnimationClip current;
	bool playing;
	float clipTime;
	int lastFrame;
	int plays;

	public bool Playing
	{
		get { return playing; }
	}

	/// <summary>The clip playing or last played (before any: the first listed one).</summary>
	public tk2dSpriteAnimationClip CurrentClip
	{
		get
		{
			if (current == null)
			{
				current = clips != null && clips.Count > 0 && clips[0] != null ? clips[0] : Clip("");
			}
			return current;
		}
	}

	/// <summary>How far into the current clip it is, in seconds.</summary>
	public float ClipTimeSeconds
	{
		get { return clipTime; }
	}

	public void Play(string name)
	{
		current = Clip(name);
		clipTime = 0;
		lastFrame = -1;
		playing = true;
		plays++;
	}

	public void Stop()
	{
		playing = false;
		plays++;
	}

	tk2dSpriteAnimationClip Clip(string name)
	{
		if (clips != null)
		{
			foreach (var c in clips)
			{
				if (c != null && c.name == name)
				{
					return c;
				}
			}
		}
		tk2dSpriteAnimationClip clip;
		if (!unlisted.TryGetValue(name ?? "", out clip))
		{
			clip = new tk2dSpriteAnimationClip(name, 1, 30f, null);
			unlisted[name ?? ""] = clip;
		}
		return clip;
	}

	void Update()
	{
		if (!playing)
		{
			return;
		}
		var clip = current;
		int play = plays;
		float length = clip.Length;
		clipTime = Math.Min(length, clipTime + Time.deltaTime);
		int frame = clip.fps > 0 ? Math.Min(clip.frames.Length - 1, (int)Math.Floor(clipTime * clip.fps + 1e-4)) : clip.frames.Length - 1;
		while (lastFrame < frame)
		{
			lastFrame++;
			if (clip.frames[lastFrame] != null && clip.frames[lastFrame].hasEvent && AnimationEventTriggered != null)
			{
				AnimationEventTriggered(this, clip, lastFrame);
				if (plays != play || destroyed)
				{
					return;
				}
			}
		}
		if (clipTime >= length - 1e-4f)
		{
			playing = false;
			if (AnimationCompleted != null)
			{
				AnimationCompleted(this, clip);
			}
		}
	}
}
