// Stand-in for HOTween (Holoville.HOTween): the common base of tweens and sequences, and the tween
// itself (one target, its named properties, ease, loops and callbacks).
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public abstract class ABSTweenComponent
	{
		internal ComponentSettings settings = new ComponentSettings();
		internal bool playing;
		/// <summary>The sequence that drives this tween, if it was placed in one.</summary>
		internal Sequence parent;
		/// <summary>The objects it moves (a sequence: its tweens' objects).</summary>
		internal abstract IEnumerable<object> Targets { get; }

		/// <summary>True once it was killed or has completed.</summary>
		public bool destroyed { get; internal set; }

		/// <summary>Starts a sequence (made paused) or resumes a tween; a tween in a sequence plays with it.</summary>
		public void Play()
		{
			if (destroyed || parent != null)
			{
				return;
			}
			playing = true;
		}

		/// <summary>Stops it where it is, without callbacks.</summary>
		public void Kill()
		{
			if (destroyed)
			{
				return;
			}
			destroyed = true;
			playing = false;
			Killed();
		}

		/// <summary>
		/// Jumps to the end and fires OnComplete (and OnStart if it had not started). With infinite
		/// loops it ends the loop it is in.
		/// </summary>
		public void Complete()
		{
			if (destroyed)
			{
				return;
			}
			CompleteNow();
		}

		/// <summary>Yields null until it has completed or was killed: `yield return StartCoroutine(seq.WaitForCompletion())`.</summary>
		public IEnumerator WaitForCompletion()
		{
			while (!destroyed)
			{
				yield return null;
			}
		}

		internal int LoopCount
		{
			get { return settings.loops < 0 ? -1 : Math.Max(settings.loops, 1); }
		}

		internal abstract void Advance(float dt);
		internal abstract void CompleteNow();
		internal virtual void Killed() { }

		internal void FireComplete()
		{
			HOTween.Fire(settings.onComplete);
			if (settings.onCompleteWParms != null)
			{
				var callback = settings.onCompleteWParms;
				var data = new TweenEvent(settings.onCompleteParms);
				Engine.Safe(() => callback(data));
			}
		}
	}

	public class Tweener : ABSTweenComponent
	{
		internal readonly object target;
		internal override IEnumerable<object> Targets { get { yield return target; } }
		readonly float duration;
		readonly EaseType easeType;
		readonly TweenDelegate.TweenCallback onStart;
		readonly List<ABSTweenPlugin> plugins = new List<ABSTweenPlugin>();
		double elapsed;
		bool startFired;
		internal bool captured;
		// Where the sequence that drives it has got in its current loop.
		internal bool passStarted, passDone, passBackDone;

		internal Tweener(object target, float duration, TweenParms parms, bool isFrom)
		{
			this.target = target;
			this.duration = Math.Max(0f, duration);
			easeType = parms.easeType;
			onStart = parms.onStart;
			parms.CopyTo(this);
			if (target == null || TargetGone)
			{
				destroyed = true;
				return;
			}
			foreach (var p in parms.props)
			{
				var accessor = Accessor.Find(target.GetType(), p.Key);
				if (accessor == null)
				{
					Debug.LogWarning("HOTween: " + target.GetType().Name + " has no field or property named " + p.Key);
					continue;
				}
				var plugin = p.Value is ABSTweenPlugin ? ((ABSTweenPlugin)p.Value).Copy() : new PlugValue(p.Value);
				if (!plugin.Bind(target, accessor))
				{
					Debug.LogWarning("HOTween: cannot tween " + target.GetType().Name + "." + p.Key + " (" + accessor.Type.Name + ") with " + (p.Value == null ? "null" : p.Value.GetType().Name));
					continue;
				}
				plugins.Add(plugin);
			}
			if (isFrom)
			{
				foreach (var plugin in plugins)
				{
					plugin.CaptureFrom();
				}
				captured = true;
				Show(0, 0);
			}
		}

		bool TargetGone
		{
			get { return target is UnityEngine.Object && (UnityEngine.Object)target == null; }
		}

		/// <summary>Its length inside a sequence: all its loops, or one when it loops for ever.</summary>
		internal float NestedDuration
		{
			get { return duration * Math.Max(1, LoopCount); }
		}

		internal override void Advance(float dt)
		{
			if (TargetGone)
			{
				Kill();
				return;
			}
			if (!startFired)
			{
				startFired = true;
				HOTween.Fire(onStart);
				if (destroyed)
				{
					return;
				}
			}
			elapsed += dt;
			int count = LoopCount;
			bool end = duration <= 0 || count > 0 && elapsed >= (double)duration * count - HOTween.Epsilon;
			if (end)
			{
				Show(count > 0 ? count - 1 : 0, duration);
				destroyed = true;
				playing = false;
				FireComplete();
				return;
			}
			ShowTime(elapsed, count);
		}

		/// <summary>Driven by its sequence: the time inside this tween, forward or backward (a yoyo sequence).</summary>
		internal void NestedGoto(float time, bool forward)
		{
			if (destroyed)
			{
				return;
			}
			if (TargetGone)
			{
				Kill();
				return;
			}
			if (forward && !passStarted)
			{
				passStarted = true;
				HOTween.Fire(onStart);
				if (destroyed)
				{
					return;
				}
			}
			int count = Math.Max(1, LoopCount);
			bool end = time >= NestedDuration - HOTween.Epsilon;
			if (end)
			{
				Show(count - 1, duration);
			}
			else
			{
				ShowTime(time, count);
			}
			if (forward && end)
			{
				passDone = true;
				FireComplete();
			}
			if (!forward && time <= HOTween.Epsilon)
			{
				passBackDone = true;
			}
		}

		internal override void CompleteNow()
		{
			if (TargetGone)
			{
				Kill();
				return;
			}
			if (parent != null)
			{
				bool fire = !passDone;
				if (fire && !passStarted)
				{
					passStarted = true;
					HOTween.Fire(onStart);
				}
				if (!destroyed)
				{
					Show(Math.Max(1, LoopCount) - 1, duration);
				}
				Kill();
				if (fire)
				{
					FireComplete();
				}
				return;
			}
			if (!startFired)
			{
				startFired = true;
				HOTween.Fire(onStart);
			}
			if (!destroyed)
			{
				int count = LoopCount;
				int loop = count > 0 ? count - 1 : duration > 0 ? (int)Math.Floor(elapsed / duration) : 0;
				Show(loop, duration);
			}
			destroyed = true;
			playing = false;
			FireComplete();
		}

		internal override void Killed()
		{
			if (parent != null)
			{
				parent.Remove(this);
			}
		}

		/// <summary>Shows the target at a time counted over all loops (count -1: for ever).</summary>
		void ShowTime(double time, int count)
		{
			if (duration <= 0)
			{
				Show(0, 0);
				return;
			}
			int loop = (int)Math.Floor(time / duration);
			if (count > 0 && loop >= count)
			{
				Show(count - 1, duration);
				return;
			}
			Show(loop, time - (double)loop * duration);
		}

		/// <summary>Shows the target at a time inside one loop; odd loops of a yoyo run backward.</summary>
		void Show(int loop, double timeInLoop)
		{
			if (!captured)
			{
				foreach (var plugin in plugins)
				{
					plugin.Capture();
				}
				captured = true;
			}
			double t = duration <= 0 ? 1 : Math.Min(1, Math.Max(0, timeInLoop / duration));
			if (settings.loopType == LoopType.Yoyo && loop % 2 == 1)
			{
				t = 1 - t;
			}
			foreach (var plugin in plugins)
			{
				plugin.Apply(EaseCurves.Evaluate(plugin.ease ?? easeType, (float)t));
			}
		}
	}
}
