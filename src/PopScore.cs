/*
 * Floats a "+score" label upward and fades it out on a reusable object, using a single HOTween
 * sequence. Any running sequence is completed first, which restores full alpha through its
 * completion handler. The color passed to SetTextColor is the one the next Do fades from.
 */
using UnityEngine;
using Holoville.HOTween;

public class PopScore : BMRecycler
{
	public tk2dTextMesh text;

	private Sequence seq;
	public PopScore()
	{
	}

	public void Do(float delay, int score, System.Action callback = null)
	{
		if (seq != null)
		{
			seq.Complete();
		}
		// The target color keeps the current RGB with alpha 0. The completion closure later sets
		// the same captured variable back to alpha 1 and reapplies it.
		Color targetTextColor = text.color;
        targetTextColor.a = 0;
        text.text = string.Format("+{0}", score);
		Vector3 initPos = transform.localPosition;

		seq = new Sequence(new SequenceParms().IntId(transform.GetInstanceID()).OnComplete(delegate() {
			targetTextColor.a = 1;
			text.color = targetTextColor;

			if (callback != null)
			{
				callback.Invoke();
			}
		}));

		// The label rises 2 units above its start over 1 second, and its z is set to -3. The fade
		// starts at delay+0.7 and also ends at delay+1.
		TweenParms p = new TweenParms().Prop("localPosition", new Vector3(initPos.x, initPos.y + 2f, -3f)).Ease(EaseType.EaseOutExpo);
		seq.Insert(delay, HOTween.To(transform, 1, p));

		p = new TweenParms().Prop("color", targetTextColor);
		seq.Insert(delay + 0.7f, HOTween.To(text, 0.3f, p));

		seq.Play();
	}

	public void SetTextColor(Color color)
	{
		this.text.color = color;
	}
}
