/*
 * Animates a bin through IDLE, OPEN and CLOSE. AnimateOpen works only from IDLE and AnimateClose
 * only from OPEN; the close clip's completion callback returns the bin to IDLE, with the static
 * idle sprite shown and the animator renderer hidden. Each Animate call returns the current clip's
 * length in seconds, or 0 when refused because of state or a running clip, so callers can wait
 * that long.
 */
using UnityEngine;
using PriveLio;
using Holoville.HOTween;
public class Wastebasket : MonoBehaviour {
	public enum STATE {
		IDLE, OPEN, CLOSE
	}
	public tk2dSpriteAnimator animator;
	public tk2dSprite idleIcon;
	private STATE currentState;
	public STATE CurrentState
	{
		get { return currentState; }
		set { currentState = value; }
	}
	
	public bool IsPlaying {
		get { return animator.Playing; }
	}
	
	public GameObject trashItemMessage;
	
	public Vector3 wasteColliderSize = Vector3.one	* 2;
	
	public float AnimateIdle()
	{
		// Refused while any clip runs, so an idle request cannot cut short an open or close
		// animation.
		if (currentState == STATE.IDLE ||  animator.Playing) {
			return 0;
		}
		
		currentState = STATE.IDLE;
		
		animator.Stop();
		
		idleIcon.gameObject.SetActive(true);
		SetActualRenderer(false);
		
		return GetClipTime(animator.CurrentClip);
	}
	
	public float AnimateOpen()
	{
		if (currentState == STATE.OPEN || currentState != STATE.IDLE || animator.Playing) {
			return 0;
		}

		currentState = STATE.OPEN;
		
		animator.Stop();

		idleIcon.gameObject.SetActive(false);
		SetActualRenderer(true);

		animator.Play("Open");

		return GetClipTime(animator.CurrentClip);
	}
	
	public float AnimateClose(bool isPlaySound=true)
	{
		if (currentState == STATE.CLOSE || currentState != STATE.OPEN || animator.Playing) {
			return 0;
		}
		
		currentState = STATE.CLOSE;

		animator.Stop();
		
		if(isPlaySound)
			BMSoundHelper.Play("bin", false, 1.0f);
		
		animator.Play("Close");
		// The handler clears itself when called, so the callback fires once per close.
		animator.AnimationCompleted = OnCloseAniComplete;
		
		return GetClipTime(animator.CurrentClip);
	}

	public void StopAnimation()
	{
		animator.Stop();
	}
	
	public Tweener TongTong()
	{
		return idleIcon.gameObject.Bounce(1, 1, 1, null);
	}
	
	public void SetActualRenderer(bool active)
	{
		animator.renderer.enabled = active;
	}
	
	public void SetColliderSize(Vector3 size)
	{
		transform.GetComponent<BoxCollider>().size = size;
	}
	
	public void InitWastebasket()
	{
		// Dropping a pending close callback keeps it from later flipping the state back to IDLE
		// after this reset.
		animator.AnimationCompleted = null;
		
		idleIcon.gameObject.SetActive(true);
		SetActualRenderer(false);
		currentState = STATE.IDLE;
		idleIcon.transform.localPosition = new Vector3(0, 0.02f, -2);		
	}
	
	public void ShowMessage(bool isShow)
	{
		if(trashItemMessage != null)
		{
			trashItemMessage.SetActive(isShow);
		}
	}
	
	public bool IsShowMessage { get { return trashItemMessage.activeSelf; } }
	
	float GetClipTime(tk2dSpriteAnimationClip clip)
	{
		// Frame count divided by frames per second; 12 frames at 24 fps gives 0.5 seconds.
		return clip.frames.Length / clip.fps;
	}
	
	void OnCloseAniComplete(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip aniClip)
	{
		animator.AnimationCompleted = null;
		
		idleIcon.gameObject.SetActive(true);
		SetActualRenderer(false);
		currentState = STATE.IDLE;
	}
}
