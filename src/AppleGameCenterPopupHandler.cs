/*
 * Drives a popup with two buttons that open the social platform's achievements screen or
 * leaderboard screen, plus close and back-key handling. Each open button plays a click sound and
 * then takes one of two paths. If the player is already authenticated, it syncs and shows the
 * screen at once. Otherwise it locks the scene with a loading screen and authenticates first. In
 * every path the sync call runs before the show call, and Start checks that the Inspector
 * references are assigned.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Context;

public class AppleGameCenterPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;
	
	// achievementButton
	public tk2dSlicedSprite achievementBg;
	
	// leaderboardButton
	public tk2dSlicedSprite leaderboardBg;
	public tk2dTextMesh achievementText;
	public tk2dTextMesh leaderboardText;
	
	void Start()
	{
		CheckInspectorMember();
	}
	
	public void DoDataExchange()
	{
	}
	
	public void OnEnterPopup(object param)
	{
	}

	public void OnLeavePopup()
	{
	}
	
	/// <summary>
	/// On the authenticated path the screen opens right away. Otherwise it opens only inside the
	/// authentication callback, and only if sign-in succeeded.
	/// </summary>
	void OnClickAchievement()
	{
		BMSoundHelper.Play("button");
		
		if ( SocialPlatformBase.Authenticated == true )
		{
			SocialInfoReporter.SyncAchievements();
			SocialPlatformBase.ShowAchievementsUI();
		}
		else
		{
			Scene.Lock("Loading");
			
			SocialPlatformBase.Authenticate( (success ) =>
            {
                // Unlocking before testing success releases the loading lock on both outcomes. A
                // failed sign-in only logs a warning and leaves the popup open.
                Scene.Unlock();

                if(success == true)
                {
                    SocialInfoReporter.SyncAchievements();
		            SocialPlatformBase.ShowAchievementsUI();

                    SocialPlatformBase.Authenticate(null);
                }
                else
                {
                    Debug.LogWarning("SocialInit Fail");
                }
            }
        );
    }
	}
	
	/// <summary>
	/// Same flow as the achievement button, except the branches are swapped so the unauthenticated
	/// case is tested first.
	/// </summary>
	void OnClickLeaderboard()
	{
		BMSoundHelper.Play("button");
		
		if ( SocialPlatformBase.Authenticated == false )
		{
			Scene.Lock("Loading");
			
			SocialPlatformBase.Authenticate( (success ) =>
            {
                Scene.Unlock();
            
                if(success == true)
                {
                    SocialInfoReporter.SyncLeaderBoard();
		            SocialPlatformBase.ShowLeaderboardUI();

                    SocialPlatformBase.Authenticate(null);
                }
                else
                {
                    Debug.LogWarning("SocialInit Fail");
                }
            }
        );
    }
		else
		{
			SocialInfoReporter.SyncLeaderBoard();
			SocialPlatformBase.ShowLeaderboardUI();
		}
	}
	
	void OnClickClose()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("AppleGameCenterPopup");
	}
	
	void OnEscape()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("AppleGameCenterPopup");
	}
	
	void CheckInspectorMember()
	{
		PriveLio.Diagnostics.Debugger.Assert(cam != null, "GooglePlayGamePopupHandler.cam");
		PriveLio.Diagnostics.Debugger.Assert(curtain != null, "GooglePlayGamePopupHandler.curtain");
		PriveLio.Diagnostics.Debugger.Assert(achievementBg != null, "GooglePlayGamePopupHandler.achievementBg");
		PriveLio.Diagnostics.Debugger.Assert(leaderboardBg != null, "GooglePlayGamePopupHandler.leaderboardBg");
		PriveLio.Diagnostics.Debugger.Assert(leaderboardText != null, "GooglePlayGamePopupHandler.leaderboardText");
	}
}
