// Stand-in for the company framework (PriveLio): a plain stand-in for the platform and native
// calls: Platform (a Google-store Android phone; at start it tells the game when its version
// differs from the last launch's), PlatformContext, BMPlatform's recover point
// (set before the game hands over to an outside activity, cleared when it returns: here, at the
// next frame), and NativeInterface (quit ends the player; a permission is granted on its first
// ask, for the rest of the run; mail and share are logged, and a share always reports done).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace PriveLio
{
	/// <summary>What the platform is.</summary>
	public class PlatformContext
	{
		public enum StoreType
		{
			GoogleStore,
			AppleStore,
		}

		public StoreType storeType;
	}

	public static class Platform
	{
		static readonly PlatformContext info = new PlatformContext { storeType = PlatformContext.StoreType.GoogleStore };

		public static PlatformContext Info
		{
			get { return info; }
		}

		/// <summary>Sends the game OnAppVersionChanged (with the version saved at the last launch, or null) when its version differs.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Init()
		{
			Debug.Log("Platform: init (Android, " + info.storeType + ")");
			string last = PlayerPrefs.GetString(LastVersionKey, null);
			string version = NativeInterface.BundleVersion(Assembly.GetCallingAssembly());
			if (last != version)
			{
				Debug.Log("Platform: app version changed from " + (last ?? "none") + " to " + version);
				PlayerPrefs.SetString(LastVersionKey, version);
				PlayerPrefs.Save();
				foreach (var script in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
				{
					Engine.CallMessage(script, "OnAppVersionChanged", last);
				}
			}
		}

		const string LastVersionKey = "PriveLio.AppVersion";

		/// <summary>Runs the callback; an exception in it is logged, not thrown to the caller.</summary>
		public static void SafeCallback(Action callback)
		{
			if (callback != null)
			{
				Engine.Safe(callback);
			}
		}

		/// <summary>Marks that the game is handing over to an outside activity (video, web page, store).</summary>
		public static void SetRecoverPoint(string name)
		{
			PriveLio.Context.BMPlatform.SetRecoverPoint(name);
		}
	}

	public static class NativeInterface
	{
		const int PermissionToAsk = 1;
		const int PermissionGranted = 2;
		const int ShareDone = 1;

		static readonly List<string> granted = new List<string>();

		static NativeInterface()
		{
			Engine.Resetting += () => granted.Clear();
		}

		public static void ApplicationQuit()
		{
			Debug.Log("NativeInterface: quit");
			Application.Quit();
		}

		/// <summary>The version of the game assembly (the caller), as major.minor.build.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetBundleVersion()
		{
			return BundleVersion(Assembly.GetCallingAssembly());
		}

		internal static string BundleVersion(Assembly game)
		{
			Version version = game.GetName().Version;
			return version == null ? "0.0.0" : version.ToString(3);
		}

		/// <summary>2 = granted; 1 = the game must ask first (GrantPermission), until it has asked in this run.</summary>
		public static int HasPermission(string permission)
		{
			return granted.Contains(permission) ? PermissionGranted : PermissionToAsk;
		}

		/// <summary>The player allows it: granted from now on.</summary>
		public static void GrantPermission(string permission, Action<int> callback)
		{
			if (!granted.Contains(permission))
			{
				granted.Add(permission);
			}
			Debug.Log("NativeInterface: permission " + permission + " granted");
			if (callback != null)
			{
				callback(PermissionGranted);
			}
		}

		public static void SendFeedback(string address, string message = null)
		{
			Debug.Log("NativeInterface: feedback mail to " + address + (message != null ? ": " + message : ""));
		}

		public static void ShowShare(string title, string message, Texture2D image, Action<int> callback)
		{
			Debug.Log(string.Format("NativeInterface: share \"{0}\" \"{1}\" with image {2}", title, (message ?? "").Replace("\n", " "),
				image == null ? "none" : image.width + "x" + image.height));
			if (callback != null)
			{
				callback(ShareDone);
			}
		}
	}
}

namespace PriveLio.Context
{
	public static class BMPlatform
	{
		static int setFrame;

		static BMPlatform()
		{
			Engine.Updated += () =>
			{
				if (recoverPoint != null && Engine.Frame > setFrame)
				{
					Debug.Log("Platform: back from " + recoverPoint);
					recoverPoint = null;
				}
			};
			Engine.Resetting += () => recoverPoint = null;
		}

		/// <summary>Set while the game waits for an outside activity to return; null otherwise.</summary>
		public static string recoverPoint { get; private set; }

		internal static void SetRecoverPoint(string name)
		{
			recoverPoint = name;
			setFrame = Engine.Frame;
			Debug.Log("Platform: recover point " + name);
		}
	}
}
