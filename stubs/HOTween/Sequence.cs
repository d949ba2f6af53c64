// Stand-in for HOTween (Holoville.HOTween): sequences, a timeline of tweens, callbacks and intervals
// played as one (made paused; Play starts them).
using System;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	/// <summary>
	/// Tweens placed in a sequence stop running on their own and are driven by it; their own OnStart
	/// and OnComplete fire each time the sequence plays through them (forward).
	/// </summary>
	public class Sequence : ABSTweenComponent
	{
		class Item
		{
			public float time;
			public int order;
			public Tweener tween;
			public TweenDelegate.TweenCallback callback;
			public bool fired;

			public float End
			{
				get { return time + (tween != null ? tween.NestedDuration : 0); }
			}
		}

		readonly List<Item> items = new List<Item>();
		internal override IEnumerable<object> Targets { get { return items.Where(i => i.tween != null).SelectMany(i => i.tween.Targets); } }
		// The length kept by intervals and by tweens that were taken out again.
		float minDuration;
		int nextOrder;
		bool begun;
		int pass;
		float passTime;

		public Sequence() : this(null)
		{
		}

		public Sequence(SequenceParms p_parms)
		{
			if (p_parms != null)
			{
				p_parms.CopyTo(this);
			}
			HOTween.Register(this);
		}

		internal float Duration
		{
			get
			{
				float d = minDuration;
				foreach (var item in items)
				{
					d = Math.Max(d, item.End);
				}
				return d;
			}
		}

		public void Append(Tweener p_twMember)
		{
			Insert(Duration, p_twMember);
		}

		public void AppendInterval(float p_duration)
		{
			minDuration = Duration + Math.Max(0f, p_duration);
		}

		public void Insert(float p_time, Tweener p_twMember)
		{
			if (p_twMember == null || destroyed)
			{
				return;
			}
			if (p_twMember.destroyed)
			{
				minDuration = Math.Max(minDuration, p_time + p_twMember.NestedDuration);
				return;
			}
			if (p_twMember.parent != null)
			{
				p_twMember.parent.Remove(p_twMember);
			}
			p_twMember.parent = this;
			p_twMember.playing = false;
			p_twMember.passStarted = p_twMember.passDone = p_twMember.passBackDone = false;
			items.Add(new Item { time = Math.Max(0f, p_time), order = nextOrder++, tween = p_twMember });
		}

		public void InsertCallback(float p_time, TweenDelegate.TweenCallback p_callback)
		{
			if (destroyed)
			{
				return;
			}
			items.Add(new Item { time = Math.Max(0f, p_time), order = nextOrder++, callback = p_callback });
		}

		/// <summary>Takes a killed or completed tween out; the sequence keeps its length.</summary>
		internal void Remove(Tweener tween)
		{
			var item = items.FirstOrDefault(i => i.tween == tween);
			if (item == null)
			{
				return;
			}
			minDuration = Math.Max(minDuration, item.End);
			items.Remove(item);
			tween.parent = null;
		}

		internal override void Advance(float dt)
		{
			if (!begun)
			{
				begun = true;
				BeginPass();
			}
			float left = dt;
			while (!destroyed)
			{
				float d = Duration;
				if (d <= HOTween.Epsilon)
				{
					Drive(0, true);
					Finish();
					return;
				}
				float room = d - passTime;
				if (left < room - HOTween.Epsilon)
				{
					passTime += left;
					Drive(passTime);
					return;
				}
				left -= room;
				passTime = d;
				Drive(passTime);
				if (destroyed)
				{
					return;
				}
				pass++;
				int count = LoopCount;
				if (count > 0 && pass >= count)
				{
					Finish();
					return;
				}
				passTime = 0;
				BeginPass();
				left = Math.Max(0f, left);
			}
		}

		internal override void CompleteNow()
		{
			if (!begun)
			{
				begun = true;
				BeginPass();
			}
			while (!destroyed)
			{
				passTime = Duration;
				Drive(passTime);
				if (destroyed)
				{
					return;
				}
				pass++;
				int count = LoopCount;
				if (count < 0 || pass >= count)
				{
					Finish();
					return;
				}
				passTime = 0;
				BeginPass();
			}
		}

		internal override void Killed()
		{
			foreach (var item in items.ToArray())
			{
				if (item.tween != null)
				{
					item.tween.destroyed = true;
					item.tween.playing = false;
				}
			}
		}

		void Finish()
		{
			destroyed = true;
			playing = false;
			Killed();
			FireComplete();
		}

		void BeginPass()
		{
			foreach (var item in items)
			{
				item.fired = false;
				if (item.tween != null)
				{
					item.tween.passStarted = item.tween.passDone = item.tween.passBackDone = false;
				}
			}
		}

		/// <summary>Plays the current loop up to that time: odd loops of a yoyo sequence run backward.</summary>
		void Drive(float time)
		{
			bool forward = settings.loopType != LoopType.Yoyo || pass % 2 == 0;
			Drive(forward ? time : Duration - time, forward);
		}

		void Drive(float time, bool forward)
		{
			var list = forward
				? items.OrderBy(i => i.time).ThenBy(i => i.order).ToList()
				: items.OrderByDescending(i => i.End).ThenByDescending(i => i.order).ToList();
			foreach (var item in list)
			{
				if (destroyed)
				{
					return;
				}
				if (item.callback != null)
				{
					if (forward && !item.fired && time >= item.time - HOTween.Epsilon)
					{
						item.fired = true;
						HOTween.Fire(item.callback);
					}
					continue;
				}
				var tween = item.tween;
				if (tween.destroyed || tween.parent != this)
				{
					continue;
				}
				if (forward)
				{
					if (!tween.passDone && time >= item.time - HOTween.Epsilon)
					{
						tween.NestedGoto(Math.Max(0f, time - item.time), true);
					}
				}
				else if (!tween.passBackDone && tween.captured && time <= item.End + HOTween.Epsilon)
				{
					tween.NestedGoto(Math.Max(0f, time - item.time), false);
				}
			}
		}
	}
}
