// Stand-in for HOTween (Holoville.HOTween): the fluent parameter builders for tweens and sequences.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	/// <summary>
	/// What tweens and sequences share. The OnComplete that takes extra objects lives here, in the
	/// base class, so that `OnComplete(delegate { ... })` picks the derived no-argument overload
	/// instead of being ambiguous between the two.
	/// </summary>
	public abstract class ABSTweenComponentParms<T> where T : ABSTweenComponentParms<T>
	{
		internal string id;
		internal int intId = -1;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal TweenDelegate.TweenCallback onComplete;
		internal TweenDelegate.TweenCallbackWParms onCompleteWParms;
		internal object[] onCompleteParms;

		public T Id(string p_id)
		{
			id = p_id;
			return (T)this;
		}

		public T IntId(int p_intId)
		{
			intId = p_intId;
			return (T)this;
		}

		/// <summary>How many times it plays; -1 plays for ever.</summary>
		public T Loops(int p_loops, LoopType p_loopType = LoopType.Restart)
		{
			loops = p_loops;
			loopType = p_loopType;
			return (T)this;
		}

		/// <summary>The callback gets the extra objects as TweenEvent.parms.</summary>
		public T OnComplete(TweenDelegate.TweenCallbackWParms p_function, params object[] p_funcParms)
		{
			onCompleteWParms = p_function;
			onCompleteParms = p_funcParms;
			return (T)this;
		}

		internal void CopyTo(ABSTweenComponent c)
		{
			c.id = id;
			c.intId = intId;
			c.loops = loops;
			c.loopType = loopType;
			c.onComplete = onComplete;
			c.onCompleteWParms = onCompleteWParms;
			c.onCompleteParms = onCompleteParms;
		}
	}

	public class TweenParms : ABSTweenComponentParms<TweenParms>
	{
		internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
		internal EaseType easeType = EaseType.EaseOutQuad;
		internal TweenDelegate.TweenCallback onStart;

		/// <summary>A field or property of the target by name, and its end value or a plug-in.</summary>
		public TweenParms Prop(string p_propName, object p_endValOrPlugin)
		{
			props.Add(new KeyValuePair<string, object>(p_propName, p_endValOrPlugin));
			return this;
		}

		public TweenParms Ease(EaseType p_easeType)
		{
			easeType = p_easeType;
			return this;
		}

		public TweenParms OnStart(TweenDelegate.TweenCallback p_function)
		{
			onStart = p_function;
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallback p_function)
		{
			onComplete = p_function;
			return this;
		}
	}

	public class SequenceParms : ABSTweenComponentParms<SequenceParms>
	{
		public SequenceParms OnComplete(TweenDelegate.TweenCallback p_function)
		{
			onComplete = p_function;
			return this;
		}
	}
}
