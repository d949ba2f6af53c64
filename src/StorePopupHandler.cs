/*
 * Entering the store popup fills prices, shows or hides the free-video entry, restacks the
 * entries, refreshes the new badges and sets the coin counter without animation. Buying,
 * restoring, a rewarded video and the Facebook like each change the wallet through PriveLio, then
 * call ReArrangeItem, which hides owned or unavailable entries, stacks the rest in one column and
 * resizes the scroll content. After a grant, a current PlayScene is told to update its coins and
 * board position. Entries are addressed by fixed index, and 0, 1, 7 and 8 each have their own hide
 * condition.
 */
using UnityEngine;

public class StorePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	/// <summary>
	/// These PlayerPrefs keys hold the yyyy/MM/dd day on which each new badge was first shown.
	/// </summary>
	const string STORE_COIN2X_NEW_ICON_KEY = "store_coin2x_new_icon_key";
	const string STORE_COIN10000_NEW_ICON_KEY = "store_coin10000_new_icon_key";

	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;
	public GameObject coin2xNewIcon;
	public GameObject coin10000NewIcon;
	public GameObject[] items;
	public tk2dTextMesh coinText;
	public tk2dSlicedSprite coinbg;
	public tk2dUIScrollableArea scrollArea;

	/// <summary>
	/// The n-th visible entry, counting from zero, sits at y = startY - n * distance, so the third
	/// one is at 3.9 - 2 * 1.8 = 0.3.
	/// </summary>
	private float startY = 3.9f;
	private float distance = 1.8f;

	void Start()
	{
		CheckInspectorMember();
	}

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
		SetItemPrice();
		CheckVideoAd();
		ReArrangeItem();
		UpdateNewIcon();
		UpdateCoin(false);
	}

	public void OnLeavePopup()
	{
	}

	void OnEscape()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("StorePopup");
	}

	// tk2dButton
	void OnClickClose()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("StorePopup");
	}

	void SetItemPrice()
	{
		// The last two entries get no price. Every other entry's GameObject name doubles as its
		// shop item id, and its server price string goes into its Price child text.
		for(int i = 0; i < items.Length - 2; ++i)
		{
			var price = PriveLio.Context.UncleBill.GetShopItemByID(items[i].transform.name).GetServerPrice();
			Debug.Log("price : " + price);
			items[i].transform.FindChild("Price").GetComponent<tk2dTextMesh>().text = price;
		}
	}

	// tk2dButton
	private void OnClickBuyItem(tk2dUIItem button)
	{
		BMSoundHelper.Play("button");

		var sitem = PriveLio.Context.UncleBill.GetShopItemByID(button.transform.name);
		PriveLio.Diagnostics.Debugger.Assert(sitem != null, "shopitem not found : " + button.transform.name);

		// The lock stays until the purchase callback runs, and that callback unlocks on success
		// and failure alike.
		Scene.Lock("Loading");

		StoreService.ProcessBuyItem(sitem, (bool success) =>
		{
			if(success)
			{
				// Only the first reward is checked. Buying ad-free or coin2x makes that wallet
				// count positive, so the rearrange hides its entry.
				if( sitem.rewards[0].itemId == "adfree" ||
					sitem.rewards[0].itemId == "coin2x" )
				{
					ReArrangeItem();
				}

				if(Scene.CurrentSceneName() == "PlayScene")
				{
					Scene.SendMessage<PlaySceneHandler>("UpdateCoinForStore");
					Scene.SendMessage<PlaySceneHandler>("RefreshBoardPosition");
				}

				UpdateCoin();

				// Any successful purchase stops ads and turns the banner off, not only the ad-free
				// purchase.
				PriveLio.Context.AdManager.Stop();

				if(BannerAnchor.BannerActive)
				{
					BannerAnchor.BannerActive = false;
				}
			}

			Scene.Unlock();
		});
	}

	// tk2dButton
	private void OnClickRestore()
	{
		BMSoundHelper.Play("button");
		Scene.Lock("Loading");

		// RestoreItem passes this callback to SafeCallback whether or not the restore returned a
		// list.
		RestoreItem( () =>
		{
			Scene.Unlock();
			ReArrangeItem();

			if(PriveLio.Store.UncleBill.IsRich)
			{
				PriveLio.Context.AdManager.Stop();
				if(BannerAnchor.BannerActive)
				{
					BannerAnchor.BannerActive = false;
				}

				if(Scene.CurrentSceneName() == "PlayScene")
				{
					Scene.SendMessage<PlaySceneHandler>("UpdateCoinForStore");
					Scene.SendMessage<PlaySceneHandler>("RefreshBoardPosition");
				}					
			}
		});
	}

	private void OnClickFreeCoins(tk2dUIItem button)
	{
		BMSoundHelper.Play("button");

		if( IsAvailableVideoAd() )
		{
			PriveLio.Platform.SetRecoverPoint("videoad");
			PriveLio.Context.AdManager.ShowVideo("rvzone", (bool success) =>
			{
				if( success )
				{
					// A completed video grants 50 coins and hides the video entry, which is the
					// second-to-last element.
					PriveLio.Wallet.Gain("coin", 50, "rewardad");
					items[items.Length - 2].gameObject.SetActive(false);
					// This timestamp starts the four-hour wait checked in IsAvailableVideoAd, so
					// its format must stay readable by DateTime.TryParse there.
					PlayerPrefs.SetString("videoRewardDate", System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
					PlayerPrefs.Save();
					ReArrangeItem();

					if(Scene.CurrentSceneName() == "PlayScene")
					{
						Scene.SendMessage<PlaySceneHandler>("UpdateCoinForStore");
						Scene.SendMessage<PlaySceneHandler>("RefreshBoardPosition");
					}

					UpdateCoin();
				}
			});
		}
	}

	void OnClickFacebookLike(tk2dUIItem button)
	{
		BMSoundHelper.Play("button");

		PriveLio.Platform.SetRecoverPoint("fblike");
		Application.OpenURL("https://www.facebook.com/profile.php?id=000000000000000");
		// The 300 coins and the saved facebookLiked flag are granted as soon as the page is
		// opened. From then on the flag hides entry 8.
		PriveLio.Wallet.Gain("coin", 300, "facebooklike");

		DataContainer<Data.Root>.Data.gameData.record.facebookLiked = true;
		DataContainer<Data.Root>.Data.gameData.SaveContext();
		ReArrangeItem();

		if (Scene.CurrentSceneName() == "PlayScene") {
			Scene.SendMessage<PlaySceneHandler>("UpdateCoinForStore");
			Scene.SendMessage<PlaySceneHandler>("RefreshBoardPosition");
		}

		UpdateCoin();
	}

	/// <summary>
	/// Hidden entries are counted with the same four tests ReArrangeItem uses, so the content
	/// length is the visible count times 1.3. With nine entries and two hidden, that is 7 * 1.3 =
	/// 9.1.
	/// </summary>
	void CalculateContentsLength()
	{
		float scrollAreaLength = 0f;
		int count = 0;
		if(PriveLio.Wallet.GetItemCount("adfree") > 0)
			count++;
		if(PriveLio.Wallet.GetItemCount("coin2x") > 0)
			count++;
		// IsAvailableVideoAd may rewrite videoInitDate, so this call reads whatever the earlier
		// call in ReArrangeItem stored.
		if(!IsAvailableVideoAd())
			count++;
		if(DataContainer<Data.Root>.Data.gameData.record.facebookLiked)
			count++;
		scrollAreaLength = (items.Length - count) * 1.3f;
		this.scrollArea.ContentLength = scrollAreaLength;
	}

	void ReArrangeItem()
	{
		var buyAdFree = true;
		var buyCoin2x = true;
		var isAvailableVideoAd = true;
		var isAvailableFacebookLike = true;

		// This method only hides entries. Within this class, only CheckVideoAd switches one back
		// on, and that is the video entry.
		if(PriveLio.Wallet.GetItemCount("adfree") > 0)
		{
			buyAdFree = false;
			items[0].SetActive(false);
		}
		if(PriveLio.Wallet.GetItemCount("coin2x") > 0)
		{
			buyCoin2x = false;
			items[1].SetActive(false);
		}
		if( !IsAvailableVideoAd() )
		{
			isAvailableVideoAd = false;
			items[7].SetActive(false);
		}
		if( DataContainer<Data.Root>.Data.gameData.record.facebookLiked )
		{
			isAvailableFacebookLike = false;
			items[8].SetActive(false);
		}

		var count = 0;
		for(int i=0; i < items.Length; ++i)
		{
			var pos = items[i].transform.localPosition;
			if(i == 0 && !buyAdFree)
				continue;
			else if(i == 1 && !buyCoin2x)
				continue;
			else if(i == 7 && !isAvailableVideoAd)
				continue;
			else if(i == 8 && !isAvailableFacebookLike)
				continue;
			pos.y = startY - (count * distance);
			count++;
			items[i].transform.localPosition = pos;
		}

		CalculateContentsLength();
	}

	void CheckVideoAd()
	{
		bool isVideoAdAvailable = IsAvailableVideoAd();
		PriveLio.Diagnostics.Debugger.Log("StorePopupHandler.OnEnterPopup vadAvail : " + isVideoAdAvailable );
		items[items.Length - 2].gameObject.SetActive(isVideoAdAvailable);
	}

	bool IsAvailableVideoAd()
	{
		if( PriveLio.Store.UncleBill.IsRich )
			return false;

		bool enable = false;
		string initDateString = PlayerPrefs.GetString("videoInitDate", "none");
		string lastDateString = PlayerPrefs.GetString("videoRewardDate", "none");

		System.DateTime nowDate = System.DateTime.Now;

		// The first check ever made stores today's midnight as the window start and allows the
		// video.
		if(initDateString == "none")
		{
			PlayerPrefs.SetString("videoInitDate", nowDate.ToString("yyyy/MM/dd 00:00:00") );
			PlayerPrefs.Save();
			enable = true;
		}
		else
		{
			System.DateTime saveInitDate = new System.DateTime();
			System.TimeSpan dateDiff;

			if(System.DateTime.TryParse(initDateString, out saveInitDate))
			{
				dateDiff = nowDate - saveInitDate;
			}
			else
			{
				// An unreadable start date is treated as exactly one day old, which opens a new
				// window below.
				dateDiff = nowDate - nowDate.AddDays(-1);
			}
			// The window start is a midnight, so this holds from the next midnight on and enables
			// the video whatever the last reward time was.
			if(dateDiff.Days >= 1)
			{
				PlayerPrefs.SetString("videoInitDate", nowDate.ToString("yyyy/MM/dd 00:00:00") );
				PlayerPrefs.Save();
				enable = true;
			}
			else
			{
				if(lastDateString == "none")
				{
					enable = true;
				}
				else
				{
					var lastDate = new System.DateTime();
					if(System.DateTime.TryParse(lastDateString, out lastDate))
					{
						// Otherwise the last reward must be at least four hours old. A reward at
						// 10:00 checked at 13:30 gives 3.5 hours and fails, while a check at 14:00
						// passes. An unreadable reward time fails.
						if ((nowDate - lastDate).TotalHours >= 4)
						{
							enable = true;
						}
						else
						{
							enable = false;
						}
					}
					else
					{
						enable = false;
					}
				}
			}
		}
		return enable && PriveLio.Context.AdManager.IsPossibleToShowVideo();
	}

	void RestoreItem(System.Action callback)
	{
		// The lambda parameter items is the list of restored price ids, and inside this callback
		// it shadows the items field.
		PriveLio.Store.UncleBill.RestoreAllPurchases((string[] items) =>
		{
			if (items != null)
			{
				foreach (string item in items)
				{
					PriveLio.ShopItem sitem = PriveLio.Context.UncleBill.GetShopItemByPriceID(item);
					// Only non-consumable items found by price id are restored, and each one is
					// checked through its first reward's item id.
					if (sitem != null && !sitem.consumable)
					{
						PriveLio.ShopItem.Package package = sitem.rewards[0];
						PriveLio.InventoryItem invItem = PriveLio.Wallet.Get(package.itemId);

						// Granting only when the wallet holds none keeps repeated restores from
						// duplicating items.
						if (invItem == null || invItem.count == 0)
						{
							Debug.Log("UncleBill.UpdateInventory.. Restoring : " + sitem.name);
							PriveLio.Wallet.Gain(sitem, "restore");
						}				
					}
					else
					{
						Debug.Log("UncleBill.UpdateInventory Skipping Item : " + item);
					}
				}
				PlayerPrefs.SetInt("PriveLioPlatform.UncleBill.Restored", 1);
			}

			PriveLio.Platform.SafeCallback(callback);
		});
	}

	void CheckInspectorMember()
	{
		PriveLio.Diagnostics.Debugger.Assert(cam != null, "StorePopupHandler.cam");
		PriveLio.Diagnostics.Debugger.Assert(curtain != null, "StorePopupHandler.curtain");
		PriveLio.Diagnostics.Debugger.Assert(items[0] != null, "StorePopupHandler.items[0]");
		PriveLio.Diagnostics.Debugger.Assert(items[1] != null, "StorePopupHandler.items[1]");
		PriveLio.Diagnostics.Debugger.Assert(items[2] != null, "StorePopupHandler.items[2]");
		PriveLio.Diagnostics.Debugger.Assert(items[3] != null, "StorePopupHandler.items[3]");
		PriveLio.Diagnostics.Debugger.Assert(items[4] != null, "StorePopupHandler.items[4]");
		PriveLio.Diagnostics.Debugger.Assert(items[5] != null, "StorePopupHandler.items[5]");
		PriveLio.Diagnostics.Debugger.Assert(items[6] != null, "StorePopupHandler.items[6]");
		PriveLio.Diagnostics.Debugger.Assert(items[7] != null, "StorePopupHandler.items[7]");
		PriveLio.Diagnostics.Debugger.Assert(items[8] != null, "StorePopupHandler.items[8]");
		PriveLio.Diagnostics.Debugger.Assert(scrollArea != null, "StorePopupHandler.scrollArea");
	}

	void UpdateNewIcon()
	{
		// Both the stored value and Today are midnights, so each badge shows on the day its key is
		// first written and hides from the next calendar day on.
		var yearMonthDay = PlayerPrefs.GetString(STORE_COIN2X_NEW_ICON_KEY);

		if( string.IsNullOrEmpty(yearMonthDay) ) {
			coin2xNewIcon.SetActive(true);
			string today = System.DateTime.Today.ToString("yyyy/MM/dd");
			PlayerPrefs.SetString(STORE_COIN2X_NEW_ICON_KEY, today);
			PlayerPrefs.Save();
		} else {
			var saveDate = System.DateTime.Parse(yearMonthDay);
			var dateDiff = System.DateTime.Today - saveDate;
			if(dateDiff.Days >= 1) {
				coin2xNewIcon.SetActive(false);
			} else {
				coin2xNewIcon.SetActive(true);
			}
		}


		yearMonthDay = PlayerPrefs.GetString(STORE_COIN10000_NEW_ICON_KEY);

		if( string.IsNullOrEmpty(yearMonthDay) ) {
			coin10000NewIcon.SetActive(true);
			string today = System.DateTime.Today.ToString("yyyy/MM/dd");
			PlayerPrefs.SetString(STORE_COIN10000_NEW_ICON_KEY, today);
			PlayerPrefs.Save();
		} else {
			var saveDate = System.DateTime.Parse(yearMonthDay);
			var dateDiff = System.DateTime.Today - saveDate;
			if(dateDiff.Days >= 1) {
				coin10000NewIcon.SetActive(false);
			} else {
				coin10000NewIcon.SetActive(true);
			}
		}
	}

	void UpdateCoin(bool isAnimating=true)
	{
		int coin = PriveLio.Wallet.GetItemCount("coin");
		// The digit count ignores the thousands separators added below. Up to nine digits scale to
		// 0.4, and ten digits give 0.4 - 5 * 0.01 = 0.35.
		int coinStrLength = coin.ToString().Length;
		if( coinStrLength <= 9) {
			this.coinText.scale = Vector3.one * 0.4f;
		} else {
			this.coinText.scale = Vector3.one * (0.4f - ((coinStrLength - 5) * 0.01f));
		}

		if( isAnimating ) {
			this.coinText.GetComponent<CountAnimation>().Do(coin);
			BlinkCoin();
		}
		this.coinText.text = string.Format("{0:#,##0}", coin);

		if(coinStrLength > 9)
			coinStrLength = 9;

		// The background grows 21.25 per digit, capped at nine digits, so five digits give 165 and
		// nine give 250.
		this.coinbg.dimensions = new Vector2(21.25f * coinStrLength + 58.75f, this.coinbg.dimensions.y);
	}

	void BlinkCoin()
	{
		Color kColor = this.coinText.color;
		kColor.a = 0.0f;

		// The text alpha fades to zero and back in 0.5-second yoyo legs three times, and
		// completion then sets the text to opaque white.
		Holoville.HOTween.TweenParms kParms = new Holoville.HOTween.TweenParms().
												Prop("color", kColor).
												Loops(3, Holoville.HOTween.LoopType.Yoyo).
												OnComplete( delegate
													{
														this.coinText.color = Color.white;
													});

		Holoville.HOTween.HOTween.To(this.coinText, 0.5f, kParms);
	}
}
