/*
 * Makes the crown visible and plays a 0.5 s bounce that drops it from 13 units above into its
 * current local position after a 0.3 s delay.
 */
using UnityEngine;
using Holoville.HOTween;

public class BaseClearPopup : MonoBehaviour
{
    public GameObject crown;
	
	protected void AnimateCrown()
	{
        crown.SetActive(true);
        
        // Finishing any earlier crown tween first puts the crown back at rest, so the From tween
        // starts out of the correct final position when it is called repeatedly.
        HOTween.Complete(crown.transform.GetInstanceID());
        
        Vector3 startPos = new Vector3( 0f, 13f, 0f );

        Sequence seq = new Sequence( new SequenceParms().IntId( crown.transform.GetInstanceID() ) );

        TweenParms tp = new TweenParms().Prop( "localPosition", startPos ).IntId( crown.transform.GetInstanceID() ).Ease( EaseType.EaseOutBounce );
        seq.Insert( 0.3f, HOTween.From( crown.transform, 0.5f, tp ) );
        
        seq.Play();
	}
}
