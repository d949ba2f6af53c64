/*
 * Runs the reward-box popup: on entry it resets every box's visuals, reads how many boxes have
 * been opened from PlayerPrefs, rolls a coin reward and plays an opening animation on the chosen
 * box. The OK button first offers a rewarded video. Only a successful video grants the coins,
 * stores the new count under RANDOM_BOXES_OPENED and animates the progress bar toward the five-box
 * bonus. After that, a second OK closes the popup. selectedBox, currentRewardsClaimed,
 * progressLeft, rewardCoins and haveSeenAd are shared across these steps, so selectedBox must be
 * set and InitiateSettings must run before RandomizeRewardCoins.
 */
using System.Collections;
using PriveLio;
using PriveLio.Diagnostics;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using UnityEngine;

public class RandomBoxPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {

	public GameObject okButton;
	public GameObject[] boxes;
	public GameObject[] progressBoxes;
	public tk2dSlicedSprite progressBar;
	public tk2dTextMesh popupDescription;
	public tk2dTextMesh progressDescription;
	public tk2dTextMesh okButtonText;
	
	// REAL GAMING VARIABLES
	GameObject selectedBox;
	int selectedBoxIndex;
	int rewardCoins = 0;
	int currentRewardsClaimed = 0;
	int progressLeft = 0;
	bool haveSeenAd = false;

	public void DoDataExchange() {}

	public void OnEnterPopup( object param )
	{
		// The param must be a boxed int index into boxes. Any other type throws
		// InvalidCastException, and an out-of-range index throws IndexOutOfRangeException.
		selectedBoxIndex = (int)param;
		selectedBox = boxes[selectedBoxIndex];
		InitiateSettings();
		// Runs after InitiateSettings because the five-box bonus check needs
		// currentRewardsClaimed. It also needs selectedBox set, because the rolled amount is
		// written into that box's coin label.
		RandomizeRewardCoins();

		// True only for a plain 50-coin roll. On the fifth claim the bonus turns 50 into 550, so
		// the coin gets the other offset.
		StartCoroutine(CoOpenSelectedBox(rewardCoins == 50));
	}

	public void OnLeavePopup()
	{
	}

	void OnClickOK()
	{
		BMSoundHelper.Play ("button");
		
		// SHOW AD!
		if (!haveSeenAd)
		{
			if (PriveLio.Context.AdManager.IsPossibleToShowVideo())
			{
				Platform.SetRecoverPoint("freegiftrewardvideo");
				PriveLio.Context.AdManager.ShowVideo ("rvzone", (success) =>
		        {
		            if( success )
		            {
						selectedBox.transform.Find ("Effects").gameObject.SetActive (true);
						this.popupDescription.text = this.rewardCoins + " coins received!";

						Wallet.Gain ("coin", this.rewardCoins, "videoreward");

						okButtonText.text = "OK!";

						// Example: a stored count of 4 gives currentRewardsClaimed 5, the bonus
						// round, so the stored count resets to 0. A stored 2 gives 3, which is
						// written back as the new count.
						if (currentRewardsClaimed >= 5)
						{
							PlayerPrefs.SetInt("RANDOM_BOXES_OPENED", 0);
						}
						else
						{
							PlayerPrefs.SetInt("RANDOM_BOXES_OPENED", currentRewardsClaimed);
						}

						StartCoroutine(CoProgressBar());

						haveSeenAd = true;
		            }
		        });
			}
		}
		else
		{
			// Second press, reached only after a successful video: closes the popup reporting that
			// a reward was given.
			Scene.ClosePopup ("RandomBoxPopup", true);
		}
	}

	void InitiateSettings()
	{
		for (int i = 0; i < boxes.Length; i++)
		{
			boxes[i].transform.Find ("Effects").gameObject.SetActive (false);
			boxes[i].transform.Find ("Gift_Opened").gameObject.SetActive (false);
			boxes[i].transform.Find ("Gift_Closed").gameObject.SetActive (true);
			boxes[i].transform.Find ("Coin").gameObject.SetActive (false);
			boxes[i].transform.Find ("Gift_Opened").transform.localScale = new Vector3(1, 1, 1);
			boxes[i].transform.Find ("Coin").transform.localScale = new Vector3(1, 1, 1);
		}

		haveSeenAd = false;
		okButtonText.text = "Watch";

		// Counts the box being opened now. A first opening (missing key, so GetInt returns 0)
		// gives 1, and progressLeft becomes 4.
		currentRewardsClaimed = PlayerPrefs.GetInt("RANDOM_BOXES_OPENED") + 1;
		progressLeft = 5 - currentRewardsClaimed;
		popupDescription.text = "Watch an ad for extra coins";

		// The bar is 460 wide per box already claimed, so currentRewardsClaimed 3 starts at 920.
		// With none claimed, a 135-wide stub is shown instead of zero width.
		if (currentRewardsClaimed > 1)
		{
			progressBar.dimensions = new Vector2((currentRewardsClaimed - 1) * 460, 131);
		}
		else
		{
			progressBar.dimensions = new Vector2(135, 131);
		}
	}

	void OnClickClose()
	{
		BMSoundHelper.Play ("button");
		// The result is true only if the video reward was already granted.
		Scene.ClosePopup ("RandomBoxPopup", haveSeenAd);
	}

	void OnEscape()
	{
		Scene.ClosePopup ("RandomBoxPopup", haveSeenAd);
	}

	/// <summary>
	/// Hides OK and plays a squash-and-stretch on the closed gift. It widens x-scale to 1.1, then
	/// 0.1 s later squeezes y to 0.8 and tweens back to unit scale. It then swaps in the opened
	/// gift with dust, and about 1.7 s after the start it reveals the coin and shows OK again.
	/// </summary>
	IEnumerator CoOpenSelectedBox(bool isLowestReward)
	{
		okButton.SetActive (false);
		// Shows the count before this box is claimed, which is one more than progressLeft.
		progressDescription.text = (progressLeft + 1) + " more ads 'til the bonus!";

		GameObject gift = selectedBox.transform.Find("Gift_Closed").gameObject;
		selectedBox.transform.Find ("Effects").gameObject.SetActive(false);
		selectedBox.transform.Find ("Dust").gameObject.SetActive(false);

		yield return new WaitForSeconds (0.5f);

		EaseType ease = EaseType.EaseInOutCubic;

		var parmsX = new TweenParms().Prop ("localScale", new PlugVector3X (1.1f, ease));
		HOTween.To (gift.transform, 0.3f, parmsX);

		yield return new WaitForSeconds (0.1f);

		var parmsY = new TweenParms().Prop ("localScale", new PlugVector3Y (0.8f, ease)).OnComplete(()=>
		{
			HOTween.To (gift.transform, 0.3f, "localScale", Vector3.one);
		});
		HOTween.To (gift.transform, 0.3f, parmsY);

		yield return new WaitForSeconds (0.7f);
		BMSoundHelper.Play ("giftbox_open");
		selectedBox.transform.Find ("Dust").gameObject.SetActive(true);
		selectedBox.transform.Find ("Gift_Opened").gameObject.SetActive(true);
		selectedBox.transform.Find ("Gift_Closed").gameObject.SetActive(false);

		yield return new WaitForSeconds (0.4f);
		GameObject coinObj = selectedBox.transform.Find("Coin").gameObject;

		// The lowest reward places the coin at x -0.07 and any other reward at -0.3, keeping y and
		// z.
		if (isLowestReward)
		{
			coinObj.transform.localPosition = new Vector3(-0.07f, coinObj.transform.localPosition.y, coinObj.transform.localPosition.z);
		}
		else
		{
			coinObj.transform.localPosition = new Vector3(-0.3f, coinObj.transform.localPosition.y, coinObj.transform.localPosition.z);
		}
		coinObj.SetActive(true);

		okButton.SetActive(true);
	}

	/// <summary>
	/// Grows the bar by 400 units per second, one step per frame, until it reaches 460 per claimed
	/// box. Example: at 3 claimed it stops at 1380. Once the width passes 1320 it swaps
	/// progressBoxes[2] from its first child to its second, only once, because the check needs the
	/// first child active.
	/// </summary>
	IEnumerator CoProgressBar()
	{
		yield return new WaitForSeconds (0.5f);
		if (progressLeft > 0)
		{
			progressDescription.text = progressLeft + " more ads 'til the bonus!";

			while (progressBar.dimensions.x < (currentRewardsClaimed * 460))
			{
				progressBar.dimensions += new Vector2(400, 0) * Time.deltaTime;

				if (progressBoxes[currentRewardsClaimed - 1].transform.GetChild(0).gameObject.activeSelf)
				{
					if (progressBar.dimensions.x >= (currentRewardsClaimed * 440))
					{
						progressBoxes[currentRewardsClaimed - 1].transform.GetChild(0).gameObject.SetActive(false);
						progressBoxes[currentRewardsClaimed - 1].transform.GetChild(1).gameObject.SetActive(true);
					}
				}

				yield return new WaitForEndOfFrame();
			}
		}
		else
		{
			progressDescription.text = progressLeft + " more ads 'til the bonus!";
		}
	}

	void RandomizeRewardCoins()
	{
		// Range with int arguments excludes the upper bound, so this gives 1 to 10. That pays 50
		// coins for 1–6 (60%), 100 for 7–9 (30%) and 200 for 10 (10%).
		int randomNumber = Random.Range (1, 11);

		int otherReward1 = 0;
		int otherReward2 = 0;
		if (randomNumber <= 6)
		{	
			rewardCoins = 50;
			otherReward1 = 100;
			otherReward2 = 200;
		}
		else if (randomNumber > 6 && randomNumber <= 9)
		{
			rewardCoins = 100;
			otherReward1 = 50;
			otherReward2 = 200;
		}
		else
		{
			rewardCoins = 200;
			otherReward1 = 50;
			otherReward2 = 100;
		}

		// The fifth claimed box adds 500, so a 100 roll pays 600.
		if (currentRewardsClaimed == 5)
		{
			rewardCoins += 500;
		}
		selectedBox.transform.Find ("Coin").GetChild (1).GetComponent<tk2dTextMesh>().text = rewardCoins.ToString();
	}
}
