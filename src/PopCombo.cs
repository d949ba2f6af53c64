/*
 * Plays a combo pop-up on a reusable object. The sprite named after the combo number is selected,
 * the object scales open while the sprite slides in, holds, then slides out and collapses. The
 * completion handler puts the object back into its collapsed pose before the optional callback
 * runs, so the next Do starts from a known state.
 */
using UnityEngine;
using Holoville.HOTween;

public class PopCombo : BMRecycler
{
	public tk2dSprite sprite;

	private Sequence seq;

	public PopCombo()
	{
	}

	public void Do(float delay, int combo, System.Action callback = null)
	{
		// Completing a running sequence fires its OnComplete, which resets scale and sprite
		// position before the new run starts.
		if (seq != null)
		{
			seq.Complete();
		}

		// The sprite name is the combo count followed by "c", for example combo 3 selects "3c".
		sprite.spriteId = sprite.GetSpriteIdByName(combo + "c");

		seq = new Sequence(new SequenceParms().IntId(transform.GetInstanceID()).OnComplete(delegate() {
			transform.localScale = new Vector3(2, 0, 1);
			sprite.transform.localPosition = Vector3.zero;
			if (callback != null)
			{
				callback.Invoke();
			}
		}));

		TweenParms p = new TweenParms().Prop("localScale", Vector3.one);
		seq.Insert(delay, HOTween.To(transform, 0.2f, p));

		p = new TweenParms().Prop("localPosition", new Vector3(8, 0, -1.5f)).Ease(EaseType.EaseOutExpo);
		seq.Insert(delay, HOTween.From(sprite.transform, 0.2f, p));

		p = new TweenParms().Prop("localPosition", new Vector3(-8, 0, -1.5f)).Ease(EaseType.EaseInExpo);
		// Timeline with delay d: open and slide-in run d to d+0.2, the exit starts at d+0.7 and
		// ends at d+0.9, when OnComplete fires.
		seq.Insert(delay + 0.3f + 0.4f, HOTween.To(sprite.transform, 0.2f, p));

		p = new TweenParms().Prop("localScale", new Vector3(2, 0, 1));
		seq.Insert(delay + 0.3f + 0.4f, HOTween.To(transform.transform, 0.2f, p));
		seq.Play();
	}
}
