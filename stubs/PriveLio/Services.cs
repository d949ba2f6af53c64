// Stand-in for the company framework (PriveLio): plain stand-ins for the outside services the
// game reports to: the analytics service (DWATTLight, DWATTHelper: log lines), the ad service
// (AdManager, AdManagerV3, BannerAnchor: a rewarded video is always ready and reported watched,
// unless a test says none is through AdManager.TestHook_SetVideoAvailable), the notification
// services (RemoteNotification: logged; Alarm: recorded and logged) and the sign-in and game
// services (SocialPlatformBase: never signed in; SocialInfoReporter: reports logged).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// ---- analytics ----

public static class DWATTLight
{
	public static void logEvent(string name, string value, string kind)
	{
		Debug.Log(string.Format("DWATTLight: {0} {1} {2}", name, value, kind));
	}
}

public static class DWATTHelper
{
	/// <summary>Appended to the event names (the data set label).</summary>
	public static string Prefix { get; set; }

	public static void logEvent(string name, params object[] values)
	{
		Debug.Log("DWATTHelper: " + name + Prefix + " " + string.Join(" ", (values ?? new object[0]).Select(v => v + "")));
	}

	public static void startStageEvent(string stage)
	{
		Debug.Log("DWATTHelper: stage start " + stage + Prefix);
	}

	public static void endStageEvent(bool cleared, int score)
	{
		Debug.Log("DWATTHelper: stage end " + (cleared ? "cleared" : "failed") + " " + score);
	}
}

// ---- ads ----

namespace PriveLio.Context
{
	public static class AdManager
	{
		static bool running;
		static bool videoAvailable = true;

		static AdManager()
		{
			Engine.Resetting += () =>
			{
				running = false;
				videoAvailable = true;
			};
		}

		/// <summary>Test hook: whether a rewarded video is available (one is, unless a test says not).</summary>
		public static void TestHook_SetVideoAvailable(bool available)
		{
			videoAvailable = available;
			Debug.Log("AdManager: test hook says a video is " + (available ? "available" : "not available"));
		}

		public static bool Running
		{
			get { return running; }
		}

		/// <summary>Starts the ads: the banner shows.</summary>
		public static void Run()
		{
			running = true;
			BannerAnchor.BannerActive = true;
			Debug.Log("AdManager: run");
		}

		public static void Stop()
		{
			running = false;
			Debug.Log("AdManager: stop");
		}

		public static bool IsPossibleToShowVideo()
		{
			return videoAvailable;
		}

		/// <summary>Answers true after a watched video; false when there is none.</summary>
		public static void ShowVideo(string zone, Action<bool> callback)
		{
			bool shown = videoAvailable;
			Debug.Log("AdManager: video " + zone + (shown ? " watched" : ": none available"));
			if (callback != null)
			{
				callback(shown);
			}
		}

		/// <summary>No interstitial is ever shown here; the request is logged and the callback runs.</summary>
		public static void ShowInterstitial(string placement, bool checkInterval, Action onClosed)
		{
			string why = !running ? "ads stopped" : "none to show";
			Debug.Log("AdManager: interstitial " + placement + " not shown (" + why + ")");
			if (onClosed != null)
			{
				onClosed();
			}
		}

		public static void SkipInterstitial(int seconds)
		{
			Debug.Log("AdManager: interstitials skipped for " + seconds + "s");
		}
	}
}

public static class AdManagerV3
{
	/// <summary>A 50 dp banner on the 320 dpi stand-in phone.</summary>
	public static int GetBannerHeightInPixel()
	{
		return (int)Math.Round(50 * BMTool.ScreenDpi / 160f);
	}
}

public static class BannerAnchor
{
	static bool active;

	static BannerAnchor()
	{
		Engine.Resetting += () => active = false;
	}

	public static bool BannerActive
	{
		get { return active; }
		set
		{
			if (active == value)
			{
				return;
			}
			active = value;
			Debug.Log("BannerAnchor: banner " + (value ? "shown" : "hidden"));
		}
	}
}

// ---- notifications ----

namespace PriveLio.Context
{
	public static class RemoteNotification
	{
		public static void SetRemote(bool enable)
		{
			Debug.Log("RemoteNotification: push " + (enable ? "on" : "off"));
		}
	}
}

namespace PriveLio
{
	/// <summary>Local notifications; the registered ones are kept in Registered for a test to read.</summary>
	public static class Alarm
	{
		public class Entry
		{
			public string id;
		}

		static readonly List<Entry> registered = new List<Entry>();

		static Alarm()
		{
			Engine.Resetting += () => registered.Clear();
		}

		public static IReadOnlyList<Entry> Registered
		{
			get { return registered.AsReadOnly(); }
		}

		/// <summary>Registers (or replaces) the alarm of that id.</summary>
		public static void Register(string id, string title, string message, DateTime when, bool repeat)
		{
			registered.RemoveAll(e => e.id == id);
			registered.Add(new Entry { id = id });
			Debug.Log(string.Format("Alarm: {0} at {1:yyyy-MM-dd HH:mm}: {2}", id, when, message));
		}

		public static void Unregister(string id)
		{
			if (registered.RemoveAll(e => e.id == id) > 0)
			{
				Debug.Log("Alarm: " + id + " removed");
			}
		}

		public static void AllUnregister()
		{
			registered.Clear();
			Debug.Log("Alarm: all removed");
		}
	}
}

// ---- sign-in and game services ----

namespace PriveLio.Context
{
	/// <summary>A leaderboard or an achievement of the game service.</summary>
	public class SocialBoardItem
	{
		public string id;

		internal SocialBoardItem(string id)
		{
			this.id = id;
		}
	}

	/// <summary>The game service: never signed in here.</summary>
	public static class SocialPlatformBase
	{
		/// <summary>Normal, three-block and bomb-rotation modes.</summary>
		public static readonly SocialBoardItem[] leaderboards =
		{
			new SocialBoardItem("leaderboard.normal"),
			new SocialBoardItem("leaderboard.block3"),
			new SocialBoardItem("leaderboard.bomb"),
		};

		/// <summary>The 67 achievements the game reports by index (0 to 66).</summary>
		public static readonly SocialBoardItem[] achievements =
			Enumerable.Range(0, 67).Select(i => new SocialBoardItem("achievement." + i.ToString("00"))).ToArray();

		public static bool Authenticated
		{
			get { return false; }
		}

		/// <summary>Sign-in is not available: the callback answers false.</summary>
		public static void Authenticate(Action<bool> callback)
		{
			Debug.Log("SocialPlatformBase: sign-in not available");
			if (callback != null)
			{
				callback(false);
			}
		}

		public static void UnAuthenticate()
		{
			Debug.Log("SocialPlatformBase: sign out");
		}

		public static void ShowAchievementsUI()
		{
			Debug.Log("SocialPlatformBase: achievements screen");
		}

		public static void ShowLeaderboardUI()
		{
			Debug.Log("SocialPlatformBase: leaderboard screen");
		}
	}
}

namespace PriveLio
{
	public static class SocialInfoReporter
	{
		public static void ReportProgress(double progress, string achievementId)
		{
			Debug.Log("SocialInfoReporter: achievement " + achievementId + " " + progress + "%");
		}

		public static void ReportScore(long score, string leaderboardId)
		{
			Debug.Log("SocialInfoReporter: score " + score + " on " + leaderboardId);
		}

		public static void SyncAchievements()
		{
			Debug.Log("SocialInfoReporter: sync achievements");
		}

		public static void SyncLeaderBoard()
		{
			Debug.Log("SocialInfoReporter: sync leaderboards");
		}
	}
}
