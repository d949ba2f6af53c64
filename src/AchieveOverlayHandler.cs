/*
 * Shows an achievement banner overlay that slides in and out, and opens the social platform's
 * achievements screen when tapped. Both the end of the tween sequence and a tap go through
 * StopAnimation, which kills the "AchieveOverlay" tween id and closes the overlay by name. If the
 * platform is not yet authenticated, a tap locks the scene and authenticates first.
 */
using System;
using UnityEngine;

public class AchieveOverlayHandler : MonoBehaviour, IHandlerBase, IUIOverlay
{
	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;
	public GameObject achieve;
	static Action<bool> authCallback = null;

	public void DoDataExchange()
	{
	}

	public void OnEnterUIOveray(object param)
	{
		// A depth of 10 draws this camera after any camera of lower depth, keeping the banner on
		// top.
		cam.camera.depth = 10f;
		ShowAnimation();
	}

	public void OnLeaveUIOveray()
	{
	}

	// tk2dButton
	private void OnClickConnect()
	{
		BMSoundHelper.Play("button");
		StopAnimation();
		if (PriveLio.Context.SocialPlatformBase.Authenticated)
		{
			PriveLio.SocialInfoReporter.SyncAchievements();
			PriveLio.Context.SocialPlatformBase.ShowAchievementsUI();
		}
		else
		{
			// The lock is lifted inside onAuth whether authentication succeeds or fails.
			Scene.Lock("Loading");
			Action<bool> onAuth = 	(success) =>
									{
										Scene.Unlock();
										if (success)
										{
											PriveLio.SocialInfoReporter.SyncAchievements();
											PriveLio.Context.SocialPlatformBase.ShowAchievementsUI();
											// authCallback is never assigned here, so this passes null.
											PriveLio.Context.SocialPlatformBase.Authenticate(authCallback);
										}
										else
										{
											Debug.LogWarning("SocialInit Fail");
										}
									};

			PriveLio.Context.SocialPlatformBase.Authenticate(onAuth);
		}
	}

	void ShowAnimation()
	{
		Holoville.HOTween.HOTween.Kill("AchieveOverlay");

		// The banner slides in from y 2 to y -1 in 0.3 s, holds for 3 s, then slides back in 0.3
		// s, and completion closes the overlay.
		Vector3 originPos = new Vector3(0f, -1f, -4f);
		achieve.transform.localPosition = new Vector3(0f, 2f, -4f);

		Holoville.HOTween.Sequence kSequence;
		kSequence = new Holoville.HOTween.Sequence(new Holoville.HOTween.SequenceParms().Id("AchieveOverlay").
	                                         OnComplete(() => StopAnimation()));
		kSequence.Append(Holoville.HOTween.HOTween.To(achieve.transform, 0.3f, "localPosition", originPos));
		kSequence.AppendInterval(3.0f);
		kSequence.Append(Holoville.HOTween.HOTween.To(achieve.transform, 0.3f, "localPosition", new Vector3(0f, 2f, -4f)));
		
		kSequence.Play();
	}
	
	void StopAnimation()
	{
		Holoville.HOTween.HOTween.Kill("AchieveOverlay");

		OverlayQue.CloseOverlay("AchieveOverlay");
	}
}
