/*
 * Plays a banner animation: the banner opens vertically, a word sprite slides in from the right
 * with an overshoot, pauses, slides out to the left, and the banner closes, for 1.4 s in all. Each
 * call shows the next of three word sprites in turn. The optional callback runs when the sequence
 * completes.
 */
using UnityEngine;
using Holoville.HOTween;

public class BandLucky7 : MonoBehaviour {
	
	public GameObject words;
	public tk2dSprite wordsImage;
	Sequence seq;
	int textIndex;
	
	public void Do( float delay, System.Action callback = null)
	{
		// Completing the previous sequence fires its callback and ends its tweens before the
		// transforms are reset for the new run.
		if( seq != null )
			seq.Complete();
			
		SetRollingText();
			
		// Zero Y scale hides the banner until the first tween opens it.
		transform.localScale = new Vector3( 1f, 0f, 1f );
		words.transform.localPosition = new Vector3( 15, 0, 0 );

		seq = new Sequence( new SequenceParms().IntId( transform.GetInstanceID() ).OnComplete( (() => { if( callback != null ) { callback(); }})));


        TweenParms tp = new TweenParms().Prop( "localScale", Vector3.one );
		seq.Append(HOTween.To( transform, 0.1f, tp ));


        tp = new TweenParms().Prop( "localPosition", Vector3.zero ).Ease( EaseType.EaseOutBack );
        seq.Append(HOTween.To( words.transform, 0.5f, tp ));

        seq.AppendInterval(0.2f );

        tp = new TweenParms().Prop( "localPosition", new Vector3( -15, 0, 0 ) ).Ease( EaseType.EaseInBack );
        seq.Append(HOTween.To( words.transform, 0.5f, tp ));

        tp = new TweenParms().Prop( "localScale", new Vector3( 1f, 0f, 1f ) );		
		seq.Append(HOTween.To( transform.transform, 0.1f, tp ));
		
		seq.Play();
	}
	
	public void SetRollingText()
	{
		string[] imageIDs = { "band_marvelous", "band_super", "band_incredible" };

		// textIndex cycles 0, 1, 2, 0, so the words rotate on each call.
		if( textIndex > 2 ) 
			textIndex = 0;

		wordsImage.SetSprite( imageIDs[textIndex++] );
	}
}
