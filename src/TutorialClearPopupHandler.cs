/*
 * The tutorial-complete popup builds on BaseClearPopup. Entering it needs a bool param that
 * decides whether the reward object shows, then it assigns the configured message sprite, plays
 * the reward sound, runs AnimateCrown and turns on the colored paper. Leaving turns the paper off
 * again, and escape and the play button both close the popup by name.
 */
using UnityEngine;

public class TutorialClearPopupHandler : BaseClearPopup, IHandlerBase, IPopupWnd
{
	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;
	public Sprite messageSprite;
	public SpriteRenderer messageSpriteRenderer;
	public GameObject coloredPaper;
	public GameObject reward;

	void Start()
	{
		CheckInspectorMember();
	}

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
		PriveLio.Diagnostics.Debugger.Assert(param != null);
		// Unboxing needs a boxed bool, and any other type throws an InvalidCastException.
		var showReward = (bool)param;

		if( showReward == true ) {
			reward.SetActive(true);
		} else {
			reward.SetActive(false);
		}

		messageSpriteRenderer.sprite = this.messageSprite;

		BMSoundHelper.Play("giftbox_reward");
		AnimateCrown();
		coloredPaper.SetActive(true);
	}

	public void OnLeavePopup()
	{
		coloredPaper.SetActive(false);
	}

	void OnEscape()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("TutorialClearPopup");
	}

	void OnClickPlayGame()
	{
		BMSoundHelper.Play("button_start");
		Scene.ClosePopup("TutorialClearPopup");
	}

	void CheckInspectorMember()
	{
		PriveLio.Diagnostics.Debugger.Assert(cam != null, "TutorialClearPopupHandler.cam");
		PriveLio.Diagnostics.Debugger.Assert(curtain != null, "TutorialClearPopupHandler.curtain");
		PriveLio.Diagnostics.Debugger.Assert(messageSpriteRenderer != null, "TutorialClearPopupHandler.messageSpriteRenderer");
		PriveLio.Diagnostics.Debugger.Assert(messageSprite != null, "TutorialClearPopupHandler.messageSprite");
		PriveLio.Diagnostics.Debugger.Assert(coloredPaper != null, "TutorialClearPopupHandler.coloredPaper");
		// crown is not declared in this class, so it comes from BaseClearPopup.
		PriveLio.Diagnostics.Debugger.Assert(crown != null, "TutorialClearPopupHandler.crown");
		PriveLio.Diagnostics.Debugger.Assert(reward != null, "TutorialClearPopupHandler.reward");
	}
}
