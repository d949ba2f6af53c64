/*
 * Shows the end-of-game result: current score, best score, coins earned, a message that depends on
 * the mode, and buttons for home, retry, a coin-doubling video ad and sharing. OnEnterPopup reads
 * the three numbers from the popup argument and sets up layout, message and icons at once. After
 * 0.5 s it counts up score and coins, and after 0.7 s it shows an interstitial ad. Sharing goes
 * through a storage permission check, a scene capture by the play scene and a render-texture merge
 * before the native share sheet opens.
 */
using PriveLio;
using PriveLio.Context;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ClearPopupHandler : BaseClearPopup, IHandlerBase, IPopupWnd
{
	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;
	
	public Sprite[] messageSprites;
	public SpriteRenderer messageSpriteRenderer;
	public tk2dSprite shareIcon;

	public tk2dTextMesh currentScoreText;
	public tk2dTextMesh bestScoreText;
	public tk2dTextMesh coinText;
	public tk2dTextMesh shareScoreText;

	public GameObject coin2X;
	public GameObject resume;
	public GameObject coloredPaper;
	public GameObject retry;
	public GameObject home;
	public GameObject shareBoardImage;
	public GameObject coinIcon;
	public GameObject coin2xIcon;

	public Transform buttons;
	public RenderTextureCamera renderTextureCamera;

	int currentScore;
	int bestScore;
	int coin;
	
	void Start()
	{
		CheckInspectorMember();
	}

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
		// The argument must be an object[] whose first three items are boxed ints, in the order
		// current score, best score, coins. Any other shape throws on the casts.
		PriveLio.Diagnostics.Debugger.Assert(param != null);
		var args = (object[])param;
		currentScore = (int)args[0];
		bestScore = (int)args[1];
		coin = (int)args[2];


		// Both Invoke delays start from here, so the count-up at 0.5 s runs before the
		// interstitial at 0.7 s.
		Invoke("ShowDelayInterstial", 0.7f);

		ReSetText();
		UpdateInfoPosition();
		UpdateMessage();
		UpdateInfoBest();
		UpdateCoinIcon(Wallet.GetItemCount("coin2x") > 0);

		SetShare();

		Invoke("InvokeUpdateInfo", 0.5f);

	}

	public void OnLeavePopup()
	{

	}
	

	void OnEscape()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("ClearPopup", "MAIN");
	}

	void ReSetText()
	{
		currentScoreText.GetComponent<CountAnimation>().Reset();
		coinText.GetComponent<CountAnimation>().Reset();
	}

	/// <summary>
	/// Sprite slots are 4 for a new best, 5 for a bomb-mode game that is not a best, and one of 0
	/// to 3 at random otherwise. A new best wins over bomb mode.
	/// </summary>
	void UpdateMessage()
	{
		if (IsBestScore())
		{
			BMSoundHelper.Play("clear_high");
			messageSpriteRenderer.sprite = messageSprites[4];
		}
		else if (GameData.GameMode == GAME_MODE.BOMB)
		{
			BMSoundHelper.Play("end_bomb");
			messageSpriteRenderer.sprite = messageSprites[5];
		}
		else
		{
			BMSoundHelper.Play("clear");
			messageSpriteRenderer.sprite = GetRandomClearMessage();
		}
	}

	void UpdateCoinIcon(bool is2x)
	{
		if(is2x == true)
		{
			coin2xIcon.SetActive(true);
			coinIcon.SetActive(false);
		}
		else
		{
			coin2xIcon.SetActive(false);
			coinIcon.SetActive(true);
		}
	}

	void UpdateScore()
	{
		BMSoundHelper.Play("score");
		currentScoreText.GetComponent<CountAnimation>().Do(currentScore, 1.3f, false, string.Empty, "F0");
		currentScoreText.text = currentScore + "";
	}

	/// <summary>
	/// The best score shown is read from the mode's saved data, not from the bestScore argument. A
	/// mode not listed here leaves the text unchanged.
	/// </summary>
	void UpdateInfoBest()
	{
		if (IsBestScore())
		{			
			coloredPaper.SetActive(true);
			AnimateCrown();			
		}
		else
		{
			coloredPaper.SetActive(false);
			crown.SetActive(false);
		}

		if (GameData.GameMode == GAME_MODE.NORMAL)
		{
			bestScoreText.text = GameData.BlockNormalMode.bestScore + "";

		}
		else if (GameData.GameMode == GAME_MODE.BLOCK3)
		{
			bestScoreText.text = GameData.Block3Mode.bestScore + "";

		}
		else if (GameData.GameMode == GAME_MODE.BOMB)
		{
			bestScoreText.text = GameData.BlockBombMode.bestScore + "";
		}
	}

	/// <summary>
	/// Zero means use the stored coin amount, so an explicit 0 also shows coin. For example, with
	/// coin 40, UpdateInfoCoin(0) shows 40 and UpdateInfoCoin(80) shows 80.
	/// </summary>
	void UpdateInfoCoin(int coins = 0)
	{
		BMSoundHelper.Play("coin");
		int shownCoins = 0;
		if(coins == 0)
		{
			shownCoins = coin;
		}
		else
		{
			shownCoins = coins;
		}
		coinText.GetComponent<CountAnimation>().Do(shownCoins, 1.3f, false, string.Empty, "F0");
		coinText.text = shownCoins + "";
	}

	/// <summary>
	/// With a video offer, the button row drops to y -5 and retry stops pulsing to make room for
	/// the 2x button. Without one, the row sits at y -2 and retry pulses. The resume button is
	/// hidden in both cases.
	/// </summary>
	void UpdateInfoPosition()
	{
		if (IsAvailableVideoAd())
		{
			coin2X.SetActive(true);
			resume.SetActive(false);
			coin2X.transform.localPosition = new Vector3(0, -2.06f, -1);

			retry.transform.Find("Bg").GetComponent<AnimateScaleUpAndDown>().enabled = false;

			buttons.localPosition = new Vector3(0, -5, 0);
		}
		else
		{
			coin2X.SetActive(false);
			resume.SetActive(false);
			coin2X.transform.localPosition = new Vector3(0, -2.06f, -1);

			retry.transform.Find("Bg").GetComponent<AnimateScaleUpAndDown>().enabled = true;

			buttons.localPosition = new Vector3(0, -2, 0);

		}
	}

	/// <summary>
	/// Availability is checked again at click time. On a successful video the player gains coin
	/// once more and the counter shows coin * 2, so 50 earned is shown as 100. The layout then
	/// matches the no-offer branch of UpdateInfoPosition. An unsuccessful result changes nothing.
	/// </summary>
	void OnClickCoin2x(tk2dUIItem button)
	{
		BMSoundHelper.Play("button");
		if (IsAvailableVideoAd())
		{
			Platform.SetRecoverPoint("videoad");
			AdManager.ShowVideo("rvzone", success =>
			{
				if (success == true)
				{
					Wallet.Gain("coin", coin, "rewardcoin2x");
					coin2X.gameObject.SetActive(false);
					resume.gameObject.SetActive(false);

					UpdateInfoCoin(coin * 2);

					retry.transform.Find("Bg").GetComponent<AnimateScaleUpAndDown>().enabled = true;

					buttons.localPosition = new Vector3(0, -2, 0);
				}
			});
		}
	}

	void OnClickResume()
	{
		if (IsAvailableVideoAd())
		{
			Scene.ShowPopup("ResumePopup");
		}
	}

	void OnClickHome()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("ClearPopup", "MAIN");
	}

	void OnClickRetry()
	{
		BMSoundHelper.Play("button_start");
		Scene.ClosePopup("ClearPopup", "RETRY");
	}

	/// <summary>
	/// A HasPermission result of 1 first shows a notice whose close callback requests the
	/// permission. A result of 2 goes straight to capture, and any other value does nothing.
	/// </summary>
	void OnClickShare()
	{
		BMSoundHelper.Play("button");
		
		var permission = NativeInterface.HasPermission("android.permission.WRITE_EXTERNAL_STORAGE");
		if(permission == 1)
		{
			Scene.ShowPopup("SharedNoticePopup", null, CallbackShare);
		}
		else if(permission == 2)
		{
			if (Scene.IsLocked == false)
			{
				Scene.Lock("Loading");
			}
			
			//CaptureScene
			Scene.SendMessage<PlaySceneHandler>("CaptureScene");
		}
	}

	void CallbackShare(object param)
	{
		// Only a grant result of 2 continues to the capture, the same value that skips the request
		// in OnClickShare.
		NativeInterface.GrantPermission("android.permission.WRITE_EXTERNAL_STORAGE", result => 
		{
			if(result == 2)
			{
				if (Scene.IsLocked == false)
				{
					Scene.Lock("Loading");
				}
				
				//CaptureScene
				Scene.SendMessage<PlaySceneHandler>("CaptureScene");
			}
		});
	}
	
	/// <summary>
	/// Receives the captured board texture as an object. The score text is committed first so it is
	/// in place when CoMergeShareImage builds the image.
	/// </summary>
	void MakeShareImage(object boardTexture)
	{
		shareScoreText.text = string.Format("{0}", currentScore);
		shareScoreText.Commit();
		
		StartCoroutine(CoMergeShareImage(boardTexture));
	}
	
	IEnumerator CoMergeShareImage(object boardTexture)
	{
		yield return new WaitForSeconds(0.1f);
		
		// The cast throws if the argument is not a Texture2D. The render camera is switched on
		// only around BuildTexture2D and switched off again on both outcomes.
		shareBoardImage.renderer.material.mainTexture = (Texture2D) boardTexture;
		renderTextureCamera.gameObject.SetActive(true);
		Texture2D texture = renderTextureCamera.BuildTexture2D();
		// On this early exit the render camera is turned off and the scene unlocked, as below.
		if (null == texture)
		{
			Debug.Log("Fail to Build Texture2D");
			renderTextureCamera.gameObject.SetActive(false);
			Scene.Unlock();
			yield break;
		}
		renderTextureCamera.gameObject.SetActive(false);
		
		BMTool.ConvertToNonTransparent(texture);
		
		string title = "Beat me if you can. Can you...?";
		string shareMessage = "#make7!\nhttp://onelink.to/make7hexapuzzle";
		
		// The unlock comes before ShowShare, so the scene is free while the native share sheet is
		// up. The share result is ignored.
		Scene.Unlock();
		
		NativeInterface.ShowShare(title,
	                              shareMessage,
	                              texture,
	                              result => {});
	}

	Sprite GetRandomClearMessage()
	{
		// Random.Range with int bounds excludes the upper bound, so only sprites 0 to 3 are
		// picked, never the best or bomb slots.
		return messageSprites[UnityEngine.Random.Range(0, 4)];
	}

	/// <summary>
	/// The test is strictly greater, so tying the previous best is not a new best and gets no crown
	/// or colored paper.
	/// </summary>
	bool IsBestScore()
	{
		bool ret = false;
		if (currentScore > bestScore)
		{
			ret = true;
		}
		else
		{
			ret = false;
		}

		return ret;
	}

	bool IsAvailableVideoAd()
	{
		if (Wallet.GetItemCount("coin2x") > 0)
		{
			return false;
		}

		return AdManager.IsPossibleToShowVideo();
	}

	void InvokeUpdateInfo()
	{
		UpdateScore();
		UpdateInfoCoin(0);		
	}

	

	void ShowDelayInterstial()
	{
		AdManager.ShowInterstitial("YTIME", true, null);
	}
	
	/// <summary>
	/// Google Play and any unrecognized store get the Android share icon. Only the Apple store gets
	/// the iOS icon.
	/// </summary>
	void SetShare()
	{
		var platform = Platform.Info.storeType;
		
		var image = "";
		if(platform == PlatformContext.StoreType.GoogleStore)
		{
			image = "icon_share_And";
			shareIcon.SetSprite(image);
		}
		else if(platform == PlatformContext.StoreType.AppleStore)
		{
			image = "icon_share_iOS";
			shareIcon.SetSprite(image);
		}
		else
		{
			image = "icon_share_And";
			shareIcon.SetSprite(image);
		}
	}
	
	void CheckInspectorMember()
	{
		PriveLio.Diagnostics.Debugger.Assert(cam != null, "ClearPopupHandler.cam");
		PriveLio.Diagnostics.Debugger.Assert(curtain != null, "ClearPopupHandler.curtain");
		PriveLio.Diagnostics.Debugger.Assert(currentScoreText != null, "ClearPopupHandler.currentScoreText");
		PriveLio.Diagnostics.Debugger.Assert(bestScoreText != null, "ClearPopupHandler.bestScoreText");
		PriveLio.Diagnostics.Debugger.Assert(coinText != null, "ClearPopupHandler.coinText");
		PriveLio.Diagnostics.Debugger.Assert(coin2X != null, "ClearPopupHandler.coin2X");
		PriveLio.Diagnostics.Debugger.Assert(coloredPaper != null, "ClearPopupHandler.coloredPaper");
		PriveLio.Diagnostics.Debugger.Assert(retry != null, "ClearPopupHandler.retry");
		PriveLio.Diagnostics.Debugger.Assert(crown != null, "ClearPopupHandler.crown");
		PriveLio.Diagnostics.Debugger.Assert(buttons != null, "ClearPopupHandler.buttons");
		PriveLio.Diagnostics.Debugger.Assert(messageSprites[0] != null, "ClearPopupHandler.messageSprites[0]");
		PriveLio.Diagnostics.Debugger.Assert(messageSprites[1] != null, "ClearPopupHandler.messageSprites[1]");
		PriveLio.Diagnostics.Debugger.Assert(messageSprites[2] != null, "ClearPopupHandler.messageSprites[2]");
		PriveLio.Diagnostics.Debugger.Assert(messageSprites[3] != null, "ClearPopupHandler.messageSprites[3]");
		PriveLio.Diagnostics.Debugger.Assert(messageSprites[4] != null, "ClearPopupHandler.messageSprites[4]");
		PriveLio.Diagnostics.Debugger.Assert(messageSpriteRenderer != null, "ClearPopupHandler.messageSpriteRenderer");
		PriveLio.Diagnostics.Debugger.Assert(renderTextureCamera != null, "ClearPopupHandler.renderTextureCamera");
		PriveLio.Diagnostics.Debugger.Assert(shareIcon != null, "ClearPopupHandler.shareIcon");
		PriveLio.Diagnostics.Debugger.Assert(shareBoardImage != null, "ClearPopupHandler.shareBoardImage");
		PriveLio.Diagnostics.Debugger.Assert(home != null, "ClearPopupHandler.home");
	}

	void DestroyBlocksForContinue()
	{
	}
}
