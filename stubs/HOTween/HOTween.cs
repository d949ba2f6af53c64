// Stand-in for HOTween (Holoville.HOTween): the entry points (To, From, Kill, Complete), the enums,
// the callback delegates and their event data. Tweens advance on the engine stand-in's frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear,
		EaseInQuad,
		EaseOutQuad,
		EaseInOutQuad,
		EaseInOutCubic,
		EaseInQuart,
		EaseInExpo,
		EaseOutExpo,
		EaseInBack,
		EaseOutBack,
		EaseOutBounce
	}

	public enum LoopType
	{
		Restart,
		Yoyo
	}

	public enum PathType
	{
		Linear,
		Curved
	}

	/// <summary>What a TweenCallbackWParms receives: the extra objects given with the callback.</summary>
	public class TweenEvent
	{
		internal TweenEvent(object[] parms)
		{
			this.parms = parms;
		}

		public object[] parms { get; private set; }
	}

	/// <summary>
	/// Every live tween and sequence. Those playing on their own advance once a frame, after the
	/// scripts' Update, by Time.deltaTime; tweens placed in a sequence are driven by it.
	/// </summary>
	public static class HOTween
	{
		/// <summary>Tolerance on simulated times, so a 0.5 s tween ends on its 30th frame.</summary>
		internal const float Epsilon = 1e-4f;

		static readonly List<ABSTweenComponent> tweens = new List<ABSTweenComponent>();

		static HOTween()
		{
			Engine.Updated += Update;
			Engine.Resetting += Clear;
		}

		internal static void Register(ABSTweenComponent tween)
		{
			tweens.Add(tween);
		}

		static void Update()
		{
			float dt = Time.deltaTime;
			foreach (var t in tweens.ToArray())
			{
				if (t.destroyed || !t.playing || t.parent != null)
				{
					continue;
				}
				try
				{
					t.Advance(dt);
				}
				catch (Exception e)
				{
					Engine.LogException(e);
				}
			}
			tweens.RemoveAll(t => t.destroyed);
		}

		static void Clear()
		{
			foreach (var t in tweens)
			{
				t.destroyed = true;
			}
			tweens.Clear();
		}

		/// <summary>Tweens the named fields or properties of target to the values in parms, starting now.</summary>
		public static Tweener To(object target, float duration, TweenParms parms)
		{
			return Start(target, duration, parms, false);
		}

		public static Tweener To(object target, float duration, string propName, object endValue)
		{
			return Start(target, duration, new TweenParms().Prop(propName, endValue), false);
		}

		/// <summary>Sets the properties to the values in parms at once and tweens them back to where they were.</summary>
		public static Tweener From(object target, float duration, TweenParms parms)
		{
			return Start(target, duration, parms, true);
		}

		static Tweener Start(object target, float duration, TweenParms parms, bool isFrom)
		{
			var tween = new Tweener(target, duration, parms ?? new TweenParms(), isFrom);
			if (tween.destroyed)
			{
				return tween;
			}
			Register(tween);
			tween.playing = true;
			return tween;
		}

		/// <summary>
		/// True while a tween or sequence that will end is playing (one that loops for ever, a
		/// decoration, does not count, nor one that moves only objects set aside): the player waits
		/// for this before it takes the next command.
		/// </summary>
		public static bool IsTweening(Func<object, bool> aside = null)
		{
			foreach (var t in tweens)
			{
				if (!t.destroyed && t.playing && t.parent == null && t.settings.loops >= 0 && (aside == null || !t.Targets.Any() || !t.Targets.All(aside)))
				{
					return true;
				}
			}
			return false;
		}

		public static int Kill(int intId)
		{
			return Each(t => t.settings.intId == intId, t => t.Kill());
		}

		public static int Kill(string id)
		{
			return Each(t => id != null && t.settings.id == id, t => t.Kill());
		}

		public static int Kill(Tweener tweener)
		{
			return Each(t => ReferenceEquals(t, tweener), t => t.Kill());
		}

		/// <summary>Kills every tween of that target, those inside sequences too.</summary>
		public static int Kill(object target)
		{
			var tween = target as ABSTweenComponent;
			if (tween != null)
			{
				return Each(t => ReferenceEquals(t, tween), t => t.Kill());
			}
			return Each(t => t is Tweener && target != null && ReferenceEquals(((Tweener)t).target, target), t => t.Kill());
		}

		public static int Complete(int intId)
		{
			return Each(t => t.settings.intId == intId, t => t.Complete());
		}

		public static int Complete(string id)
		{
			return Each(t => id != null && t.settings.id == id, t => t.Complete());
		}

		static int Each(Predicate<ABSTweenComponent> match, Action<ABSTweenComponent> action)
		{
			int count = 0;
			foreach (var t in tweens.ToArray())
			{
				if (t.destroyed || !match(t))
				{
					continue;
				}
				action(t);
				count++;
			}
			return count;
		}

		/// <summary>Runs a callback; an exception in it is logged and does not stop the tween.</summary>
		internal static void Fire(TweenDelegate.TweenCallback callback)
		{
			if (callback != null)
			{
				Engine.Safe(() => callback());
			}
		}
	}
}

namespace Holoville.HOTween.Core
{
	public static class TweenDelegate
	{
		public delegate void TweenCallback();
		public delegate void TweenCallbackWParms(TweenEvent p_callbackData);
	}
}
