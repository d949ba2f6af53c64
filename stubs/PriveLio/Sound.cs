// Stand-in for the company framework (PriveLio): a plain stand-in for the sound service,
// BMSoundHelper. No audio: it remembers the music playing on each channel and logs a line per
// sound. The music and effects switches are kept in PlayerPrefs, so they last across launches.
using System.Collections.Generic;
using UnityEngine;

public static class BMSoundHelper
{
	const string BgmKey = "BMSoundHelper.EnableBGM";
	const string SfxKey = "BMSoundHelper.EnableSFX";

	static readonly Dictionary<int, string> music = new Dictionary<int, string>();

	static BMSoundHelper()
	{
		Engine.Resetting += () =>
		{
			music.Clear();
		};
	}

	/// <summary>Music on or off (on until the player turns it off); off stops the music.</summary>
	public static bool EnableBGM
	{
		get { return PlayerPrefs.GetInt(BgmKey, 1) != 0; }
		set
		{
			PlayerPrefs.SetInt(BgmKey, value ? 1 : 0);
			PlayerPrefs.Save();
			Debug.Log("BMSoundHelper: music " + (value ? "on" : "off"));
			if (!value)
			{
				music.Clear();
			}
		}
	}

	/// <summary>Sound effects on or off (on until the player turns them off).</summary>
	public static bool EnableSFX
	{
		get { return PlayerPrefs.GetInt(SfxKey, 1) != 0; }
		set
		{
			PlayerPrefs.SetInt(SfxKey, value ? 1 : 0);
			PlayerPrefs.Save();
			Debug.Log("BMSoundHelper: effects " + (value ? "on" : "off"));
		}
	}

	/// <summary>Whether that music plays on a channel.</summary>
	public static bool IsPlaying(string name)
	{
		return music.ContainsValue(name);
	}

	/// <summary>A sound effect; silent while effects are off.</summary>
	public static void Play(string name, bool loop = false, float volume = 1f)
	{
		if (!EnableSFX)
		{
			return;
		}
		Debug.Log("BMSoundHelper: play " + name + (loop ? " (loop)" : ""));
	}

	/// <summary>Music on a channel; nothing while music is off.</summary>
	public static void PlayBGM(string name, int channel = 0, bool loop = true, bool fade = false)
	{
		if (!EnableBGM)
		{
			return;
		}
		music[channel] = name;
		Debug.Log("BMSoundHelper: music " + name + " on channel " + channel);
	}

	public static void StopBGM(int channel = 0, bool fade = false, float fadeTime = 0f)
	{
		string name;
		if (music.TryGetValue(channel, out name))
		{
			music.Remove(channel);
			Debug.Log("BMSoundHelper: music " + name + " stopped on channel " + channel + (fade ? " (fade " + fadeTime + "s)" : ""));
		}
	}
}
