/*
 * Shows the sign-in, achievements and leaderboard buttons and keeps their look matched to
 * SocialPlatformBase.Authenticated through SetButton. On entry, or on an achievement or
 * leaderboard tap while signed out, it locks the scene with "Loading" and calls
 * SocialPlatformBase.Authenticate. The callback unlocks the scene and restyles by the result. A
 * tap while signed in, or a successful sign-in from a tap, syncs through SocialInfoReporter before
 * the platform UI opens.
 */
using PriveLio;
using PriveLio.Context;
using PriveLio.Diagnostics;
using UnityEngine;

public class GooglePlayGamePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	[SerializeField] private Camera cam;
	[SerializeField] private GameObject curtain;

	//-SceneScope-
	public tk2dSlicedSprite signInOutBg;
	public tk2dSlicedSprite achievementBg;
	public tk2dSlicedSprite leaderboardBg;
	
	public tk2dTextMesh signInOutText;
	public tk2dTextMesh achievementText;
	public tk2dTextMesh leaderboardText;
	
	/// <summary>
	/// Moved vertically by SetButton. signOut is visible only in the signed-in state.
	/// </summary>
	public GameObject achievement;
	public GameObject leaderboard;
	public GameObject signOut;
	//-SceneScopeEnd-

	#region MonoBehaviour Events
	void Start()
	{
		CheckInspectorMember();
	}
	#endregion

	#region IHandlerBase Members
	public void DoDataExchange()
	{
	}
	#endregion


	#region IPopupWnd Members
	public void OnEnterPopup(object param)
	{
		if (SocialPlatformBase.Authenticated)
		{
			
			SetButton(true);
		}
		else
		{
			// The scene stays locked until the callback runs. This path unlocks only if the scene
			// is still locked, while the button paths below unlock unconditionally.
			Scene.Lock("Loading");
			SocialPlatformBase.Authenticate((bool success) =>
			{
				if(Scene.IsLocked)
				{
					Scene.Unlock();
				}

				SetButton(success);
			});
		}
	}

	public void OnLeavePopup()
	{
	}
	#endregion


	void OnClickSignInOut()
	{
		BMSoundHelper.Play("button");

		// Signs out whatever the current state is and restyles to signed out without waiting for a
		// result.
		SocialPlatformBase.UnAuthenticate();
		SetButton(false);
	}

	void OnClickAchievement()
	{
		BMSoundHelper.Play("button");
		if(SocialPlatformBase.Authenticated)
		{
			// Sync runs before the platform UI opens, both here and in the just-signed-in path.
			SocialInfoReporter.SyncAchievements();
			SocialPlatformBase.ShowAchievementsUI();
			SetButton(true);
		}
		else
		{
			Scene.Lock("Loading");
			SocialPlatformBase.Authenticate((bool success) =>
			{
				Scene.Unlock();

				if (success)
				{
					SocialInfoReporter.SyncAchievements();
					SocialPlatformBase.ShowAchievementsUI();
				}
				else
				{
					Debug.LogWarning("SocialInit Fail");
				}
				
				SetButton(success);
			});
		}
	}

	void OnClickLeaderboard()
	{
		BMSoundHelper.Play("button");
		if (SocialPlatformBase.Authenticated)
		{
			SocialInfoReporter.SyncLeaderBoard();
			SocialPlatformBase.ShowLeaderboardUI();
			SetButton(true);
		}
		else
		{
			Scene.Lock("Loading");
			SocialPlatformBase.Authenticate((bool success) =>
			{
				Scene.Unlock();
				if(success)
				{
					SocialInfoReporter.SyncLeaderBoard();
					SocialPlatformBase.ShowLeaderboardUI();
				}
				else
				{
					Debug.LogWarning("SocialInit Fail");
				}
				SetButton(success);
			});
		}
	}

	void OnClickClose()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("GooglePlayGamePopup" );
	}

    /// <summary>
    /// Signed in gives red (217, 78, 95) backgrounds, white text, "Sign out", and puts achievement
    /// and leaderboard at y -2.5 and -4.5. Signed out hides signOut, greys both buttons and lifts
    /// each by 1.0 to -1.5 and -3.5, leaving signInOutBg and signInOutText unchanged.
    /// </summary>
    void SetButton(bool isSignin)
    {
        if (isSignin)
        {
            signOut.SetActive(true);
            signInOutBg.color = new Color((217.0f / 255.0f), (78.0f / 255.0f), (95.0f / 255.0f), 1.0f);
            signInOutText.text = "Sign out";
            signInOutText.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            leaderboardBg.color = new Color((217.0f / 255.0f), (78.0f / 255.0f), (95.0f / 255.0f), 1.0f);
            leaderboardText.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            leaderboard.transform.localPosition = new Vector3(0.0f, -4.5f, 0.0f);
            achievementBg.color = new Color((217.0f / 255.0f), (78.0f / 255.0f), (95.0f / 255.0f), 1.0f);
            achievementText.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            achievement.transform.localPosition = new Vector3(0.0f, -2.5f, 0.0f);
        }
        else
        {
            signOut.SetActive(false);
            leaderboardBg.color = new Color((43.0f / 255.0f), (48.0f / 255.0f), (63.0f / 255.0f), 1.0f);
            leaderboardText.color = new Color((126.0f / 255.0f), (139.0f / 255.0f), (194.0f / 255.0f), 1.0f);
            leaderboard.transform.localPosition = new Vector3(0.0f, -3.5f, 0.0f);
            achievementBg.color = new Color((43.0f / 255.0f), (48.0f / 255.0f), (63.0f / 255.0f), 1.0f);
            achievementText.color = new Color((126.0f / 255.0f), (139.0f / 255.0f), (194.0f / 255.0f), 1.0f);
            achievement.transform.localPosition = new Vector3(0.0f, -1.5f, 0.0f);
        }
    }


    void OnEscape()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("GooglePlayGamePopup");
	}

    /// <summary>
    /// Calls SignOutButton by its name string after 0.8 s, so renaming that method breaks this
    /// without an error. It restyles only if authentication has ended by then.
    /// </summary>
    void SetButtonSignOut()
    {
        Invoke("SignOutButton", 0.8f);
    }
    void SignOutButton()
    {
        if (!SocialPlatformBase.Authenticated)
        {
            SetButton(false);
        }
    }

	void CheckInspectorMember()
	{
		Debugger.Assert(cam != null, "GooglePlayGamePopupHandler.cam");
		Debugger.Assert(curtain != null, "GooglePlayGamePopupHandler.curtain");
		Debugger.Assert(signInOutBg != null,"GooglePlayGamePopupHandler.signInOutBg");
		Debugger.Assert(achievementBg != null,"GooglePlayGamePopupHandler.achievementBg");
		Debugger.Assert(leaderboardBg != null,"GooglePlayGamePopupHandler.leaderboardBg");
		Debugger.Assert(signInOutText != null,"GooglePlayGamePopupHandler.signInOutText");
		Debugger.Assert(leaderboardText != null,"GooglePlayGamePopupHandler.leaderboardText");
		Debugger.Assert(achievement != null,"GooglePlayGamePopupHandler.achievement");
		Debugger.Assert(leaderboard != null,"GooglePlayGamePopupHandler.leaderboard");
	}
}
