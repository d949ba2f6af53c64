// Stand-in for HOTween (Holoville.HOTween): the fluent parameter builders for tweens and sequences.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	/// <summary>The id, loops and OnComplete that a tween or sequence is made with.</summary>
	internal class ComponentSettings
	{
		internal string id;
		internal int intId = -1;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal TweenDelegate.TweenCallback onComplete;
		internal TweenDelegate.TweenCallbackWParms onCompleteWParms;
		internal object[] onCompleteParms;

		internal ComponentSettings Copy()
		{
			return (ComponentSettings)MemberwiseClone();
		}
	}

	/// <summary>
	/// What tweens and sequences share. The OnComplete that takes extra objects lives here, in the
	/// base class, so that `OnComplete(delegate { ... })` picks the derived no-argument overload
	/// instead of being ambiguous between the two.
	/// </summary>
	public abstract class ABSTweenComponentParms<T> where T : ABSTweenComponentParms<T>
	{
		internal readonly ComponentSettings settings = new ComponentSettings();

		public T Id(string p_id)
		{
			settings.id = p_id;
			return (T)this;
		}

		public T IntId(int p_intId)
		{
			settings.intId = p_intId;
			return (T)this;
		}

		/// <summary>How many times it plays; -1 plays for ever.</summary>
		public T Loops(int p_loops, LoopType p_loopType = LoopType.Restart)
		{
			settings.loops = p_loops;
			settings.loopType = p_loopType;
			return (T)this;
		}

		/// <summary>The callback gets the extra objects as TweenEvent.parms.</summary>
		public T OnComplete(TweenDelegate.TweenCallbackWParms p_function, params object[] p_funcParms)
		{
			settings.onCompleteWParms = p_function;
			settings.onCompleteParms = p_funcParms;
			return (T)this;
		}

		/// <summary>A tween or sequence takes its own copy, so the parms can be changed and used again.</summary>
		internal void CopyTo(ABSTweenComponent c)
		{
			c.settings = settings.Copy();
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
			settings.onComplete = p_function;
			return this;
		}
	}

	public class SequenceParms : ABSTweenComponentParms<SequenceParms>
	{
		public SequenceParms OnComplete(TweenDelegate.TweenCallback p_function)
		{
			settings.onComplete = p_function;
			return this;
		}
	}
}
