/*
 * Drives the title screen. OnEnterScene refreshes the best scores, the button layout, the
 * store-specific service icon and the rate/more-games toggle. It then queues the update,
 * daily-reward and push popups, in that order, through Scene.QueuePopup. Each click handler plays
 * a sound and then either changes to PlayScene with a GAME_MODE or opens a popup. The locked
 * modes' popup callbacks rerun SetPlayInfo, RePositionPlayButton and UpdateUI so the screen
 * reflects any unlock. Persistent state lives in DataContainer<Data.Root> records, GameData and
 * PlayerPrefs keys, which several methods both read and write.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PriveLio;
using PriveLio.ControlCenter;
using PriveLio.Diagnostics;
using PriveLio.Store;

public class MainSceneHandler : MonoBehaviour, IHandlerBase, IGameScene {
	
	/// <summary>
	/// PlayerPrefs keys holding the yyyy/MM/dd day the "new" badge was first shown for each mode;
	/// UpdateUI hides the badge once a day has passed.
	/// </summary>
	const string BLOCK3_NEW_ICON_KEY = "block3_new_icon_key";
	const string BOMBROTATION_NEW_ICON_KEY = "bombrotation_new_icon_key";
	const string FIRST_BOMBROTATION = "first_bombrotation";
	
	[SerializeField]
	private Camera cam;
	
	[SerializeField]
	private GameObject curtain;
	
	public GameObject rate;
	public GameObject moreGames;
	public GameObject unlock3Block;
	public GameObject unlockBombRotation;
	public GameObject block3NewIcon;
	public GameObject bombRotationIcon;
	
	public tk2dSprite gameServiceIcon;

	public tk2dTextMesh classicBestScoreText;
	public tk2dTextMesh block3BestScoreText;
	public tk2dTextMesh bombRotationScoreText;

	public tk2dTextMesh setText;
	
	public tk2dSpriteAnimator titleAnimator;
	
	public Transform playButton;
	public Transform Block3Button;
	public Transform ComingSoonButton;
	
	public Transform info;
	
    void Start()
    {
		// Only reports unassigned inspector references through Debugger.Assert; it does not assign
		// them.
		CheckInspectorMember();
    }
	
    void Update()
    {
    }

    public void DoDataExchange() {
    }
	
	public void OnEnterScene(object param)
	{
      	// Skips the call when the track is already playing, so returning from another scene does
      	// not restart the background music.
      	if(false == BMSoundHelper.IsPlaying("bgm")) {
          	BMSoundHelper.PlayBGM("bgm",0, true, true);
     	}
  
      	SetPlayInfo();
		RePositionPlayButton();
		SetGameServiceButtonByStore();

		if(DataContainer<Data.Root>.Data.gameData.record.rated){
			rate.SetActive(false);
			moreGames.SetActive(true);
		}else{
			rate.SetActive(true);
			moreGames.SetActive(false);
		}
		
		ShowUpdatePopup();
      	// DailyReward returns true only when it queued the reward popup; in that case the title
      	// animation is started from the popup's callback instead of here.
      	if(false == DailyReward()) {
      		AnimateTitle();
      	}
      	
      	UpdateUI();
		
		// Queued after the update and daily-reward popups, so a pending push message comes after
		// them in the popup queue.
		ShowPushPopup();

		UnityEngine.Debug.Log("Make7 realtimeSinceStartup : " + Time.realtimeSinceStartup);
	}

	public void OnLeaveScene()
	{
		if(titleAnimator.Playing) {
			titleAnimator.Stop();
		}
	}

	private void OnEscape()
	{
      	BMSoundHelper.Play("button_popup", false, 1.0f);
		// Only a false result from the popup quits the application; any other answer leaves the
		// scene as it is.
		Scene.QueuePopup("EscapeAlertPopup", string.Empty, delegate(object result) {
			if(!(bool)result) {
				NativeInterface.ApplicationQuit();
			}
      	});
	}
	
  	// Play
  	private void OnClickPlay()
  	{
    	BMSoundHelper.Play("button_start", false, 1.0f);
    	Scene.ChangeTo("PlayScene", GAME_MODE.NORMAL);
  	}
  	
  	// Play
  	private void OnClick3BlockPlay()
  	{
    	BMSoundHelper.Play("button_start", false, 1.0f);
    	// When unlocked the mode starts directly; otherwise the locked popup's callback redraws
    	// scores, layout and lock/badge icons, since the popup may have changed the unlock flag.
    	if(DataContainer<Data.Root>.Data.gameData.record.isUnLock3Block) {
    		Scene.ChangeTo("PlayScene", GAME_MODE.BLOCK3);
    	}
    	else {
    		Scene.QueuePopup("Block3LockedPopup", null, delegate(object result) {
      			SetPlayInfo();
				RePositionPlayButton();
				UpdateUI();
      		});
    	}
  	}
  	
	// Play
	private void OnClickBombRotationPlay()
	{
		BMSoundHelper.Play("button_start", false, 1.0f);
		if(DataContainer<Data.Root>.Data.gameData.record.isUnLockBomb) {
			Scene.ChangeTo("PlayScene", GAME_MODE.BOMB);
		}
		else {
			Scene.QueuePopup("BombRotateLockedPopup", null, delegate(object result) {
				SetPlayInfo();
				RePositionPlayButton();
				UpdateUI();
			});
		}
	}
	
  	// Setting
  	private void OnClickSetting()
  	{
    	BMSoundHelper.Play("button_popup", false, 1.0f);
    	Scene.QueuePopup("SettingPopup");
  	}

  	// Contact
  	private void OnClickSendFeedback()
  	{
    	BMSoundHelper.Play("button", false, 1.0f);
    	NativeInterface.SendFeedback("support@example.com");
		DWATTHelper.logEvent("Feedback", "1","");
  	}
	
  	// Rate
  	private void OnClickRate()
  	{
    	BMSoundHelper.Play("button", false, 1.0f);
		
    	UncleBill.OpenStore();
    	
    	// Setting the rated flag, saving it and reporting the achievement happen only on the first
    	// tap; later taps just reopen the store and log the event.
    	if(!DataContainer<Data.Root>.Data.gameData.record.rated) {
      		DataContainer<Data.Root>.Data.gameData.record.rated = true;
      		DataContainer<Data.Root>.Data.gameData.SaveContext();
      		
      		AchievementHandler.ReportRateAchievement();
    	}
		DWATTHelper.logEvent("Rate", "1","");
		
		if(DataContainer<Data.Root>.Data.gameData.record.rated){
			// Invoke looks the method up by name, so renaming ChangeRateAndMoreGamesButton would
			// stop the swap; the short delay swaps the buttons after the store call.
			Invoke("ChangeRateAndMoreGamesButton", 0.2f);
		}
  	}

  	// More Games
  	private void OnClickMoregames()
  	{
    	BMSoundHelper.Play("button", false, 1.0f);
    	
    	Platform.SetRecoverPoint("feed");
    	Application.OpenURL("https://play.example/store/apps/dev?id=0000000000000000000");
    	
		DWATTHelper.logEvent("MoreGames", "1","");
  	}
  	
  	// Store
  	private void OnClickStore()
  	{
    	BMSoundHelper.Play("button_popup", false, 1.0f);
    	Scene.QueuePopup("StorePopup", null, delegate(object result) {
      		SetPlayInfo();
		  	RePositionPlayButton();
      	});
  	}
  	
  	// Game Service - Leader board / Achievement
  	private void OnClickGameService()
  	{
		BMSoundHelper.Play("button_popup", false, 1.0f);
		// A store type other than the two checked opens no popup.
		if(Platform.Info.storeType == PlatformContext.StoreType.GoogleStore) {
			Scene.QueuePopup("GooglePlayGamePopup");
		}
		else if(Platform.Info.storeType == PlatformContext.StoreType.AppleStore) {
			Scene.QueuePopup("AppleGameCenterPopup");
		}
  	}
  	
  	private void OnClickSetLabel()
  	{
	  // a/b/c
	  BMSoundHelper.Play("button", false, 1.0f);
	  
	  string postfix = string.Empty;
	  
	  // Cycles the data-set label A to B to C and back to A; the new label feeds
	  // Director.dataPostfix and the analytics prefix as "." plus the label.
	  if(Director.dataPostfix == "A")
	  {
		 postfix = "B";
	  }
	  else if(Director.dataPostfix == "B")
	  {
		 postfix = "C";    
	  }
	  else if(Director.dataPostfix == "C")
	  {
		 postfix = "A";    
	  }
  
	  Director.dataPostfix = postfix;
	  DWATTHelper.Prefix = "."+postfix;
	  
	  SettingDataSetLabel();
	  // Changing the label also zeroes normal mode's score-band counters, so counts from one label
	  // do not carry into the next.
	  ResetScoreCount();
	  
	  // Stored under ABTestForPostfix so the chosen label survives restarts.
	  PlayerPrefs.SetString("ABTestForPostfix", postfix);
	  PlayerPrefs.Save();
	  
  	}
	
	void SetGameServiceButtonByStore()
	{
		// Defaults to the Google Play icon; only an Apple store type switches to the Game Center
		// icon.
		string iconName = "icon_google-play";
		if(Platform.Info.storeType == PlatformContext.StoreType.GoogleStore){
			iconName = "icon_google-play";
		}else if(Platform.Info.storeType == PlatformContext.StoreType.AppleStore){
			iconName = "icon_gamecenter";
		}else{
			iconName = "icon_google-play";
		};
		
		gameServiceIcon.SetSprite(iconName);
	}
	
	private void ChangeRateAndMoreGamesButton(){
		rate.SetActive(false);
		moreGames.SetActive(true);
	}
	
  	private void SetPlayInfo()
  	{
		// Each of the three best-score texts starts at scale 0.7 and shrinks by 0.05 per digit
		// beyond five. A 7-digit score such as 1234567 gets 0.7 - 2 * 0.05 = 0.6, and the 10
		// digits of int.MaxValue give 0.45.
		int score = GameData.BlockNormalMode.bestScore;
		int length = score.ToString().Length;
		
		// ScoreText 크기 조절
		if(length <= 5){
			classicBestScoreText.scale = Vector3.one * 0.7f;
		}else{
			classicBestScoreText.scale = Vector3.one * (0.7f - (length - 5) * 0.05f);
		}
		
    	classicBestScoreText.text = GameData.BlockNormalMode.bestScore.ToString();
		
		
		score = GameData.Block3Mode.bestScore;
		length = score.ToString().Length;
		
		// ScoreText 크기 조절
		if(length <= 5){
			block3BestScoreText.scale = Vector3.one * 0.7f;
		}else{
			block3BestScoreText.scale = Vector3.one * (0.7f - (length - 5) * 0.05f);
		}
		
    	block3BestScoreText.text = GameData.Block3Mode.bestScore.ToString();
		
		
		score = GameData.BlockBombMode.bestScore;
		length = score.ToString().Length;
		
		// ScoreText 크기 조절
		if(length <= 5){
			bombRotationScoreText.scale = Vector3.one * 0.7f;
		}else{
			bombRotationScoreText.scale = Vector3.one * (0.7f - (length - 5) * 0.05f);
		}
		
    	bombRotationScoreText.text = GameData.BlockBombMode.bestScore.ToString();
  	}
  	
	/// <summary>
	/// Returns true when it queued DailyRewardPopup, whose callback animates the title and
	/// registers the daily reward alarm. The popup appears on the very first run, when REWARD_START
	/// is stamped with the current time. It also appears whenever REWARD_TIME has never been saved.
	/// Otherwise it appears within the first 7 days after REWARD_START, once at least one whole day
	/// has passed since REWARD_TIME.
	/// </summary>
	private bool DailyReward()
	{
		bool ret = false;
		
		string rewardStart 	= PlayerPrefs.GetString("REWARD_START", "NONE");
		string rewardTime 			= PlayerPrefs.GetString("REWARD_TIME", "NONE");

		if(rewardStart.Equals("NONE")) // 첫 Kind Day Reward 발동
		{			
			PlayerPrefs.SetString("REWARD_START", DateTime.Now.ToString());
			PlayerPrefs.Save();
			ret = true;
			
			Scene.QueuePopup("DailyRewardPopup", null, delegate(object result) {
      			AnimateTitle();
              	
              	// 푸시알림
              	M7Alarm.RegisterDailyRewardAlarm();
          });
		}
		else if(rewardTime.Equals("NONE"))
		{
			ret = true;
			
			Scene.QueuePopup("DailyRewardPopup", null, delegate(object result) {
      			AnimateTitle();
              	
              	// 푸시알림
              	M7Alarm.RegisterDailyRewardAlarm();
          });
		}
		else
		{
			// Parses with the current culture, matching how DateTime.Now.ToString() wrote the
			// stored string.
			TimeSpan sinceStart = DateTime.Now - DateTime.Parse(rewardStart);
			// TimeSpan.Days counts only whole days, so 6 days 23 hours counts as 6 and is still
			// inside the window.
			if(sinceStart.Days < 7)
			{
				TimeSpan sinceReward = DateTime.Now - DateTime.Parse(rewardTime);
				
				if(sinceReward.Days > 0)
				{
					ret = true;
					
					Scene.QueuePopup("DailyRewardPopup", null, delegate(object result) {
      					AnimateTitle();
              			
              			// 푸시알림
              			M7Alarm.RegisterDailyRewardAlarm();
          			});
				}
			}
		}
		
		return ret;
	}
	
	void ShowPushPopup()
	{
		if(Director.pushMessages != null )
		{
			if(Director.pushMessages.Count > 0)
			{
				// Takes the newest message and removes it from the list, so each message is shown
				// once and older entries wait for later visits.
				ControlCenter.Msg msg = Director.pushMessages[Director.pushMessages.Count - 1];
				Director.pushMessages.Remove(msg);
				
			    Scene.QueuePopup("PushNotiPopup", msg, delegate(object result) {
		      		SetPlayInfo();
			  		RePositionPlayButton();
		      	});	
			}
		}
	}
	
	void ShowUpdatePopup()
	{
		// Shown only when a lastPlayed key already exists and the counter is below 15. Both
		// branches set the counter to 15, so the popup appears at most once and never for a player
		// without lastPlayed.
		if(PlayerPrefs.HasKey("lastPlayed") && PlayerPrefs.GetInt("UpdatePopupSaw", 0) < 15){
			Scene.QueuePopup("UpdatePopup", string.Empty);
			PlayerPrefs.SetInt("UpdatePopupSaw", 15);
			PlayerPrefs.Save();
		}else{
			PlayerPrefs.SetInt("UpdatePopupSaw", 15);
			PlayerPrefs.Save();
		}
	}
	
  	public void AnimateTitle()
  	{
  		// Returning early keeps a running logo animation from restarting when several callers ask
  		// for it.
  		if(titleAnimator.Playing) {
  			return;
  		}
  		
  		titleAnimator.Play("Logo");
  	}
  	
  	private void SettingDataSetLabel()
  	{
	  setText.gameObject.SetActive(false);
  	}

  	void ResetScoreCount()
  	{
      // Selects normal mode before clearing, so the reset and SaveBlock apply to that mode's save
      // data.
      GameData.SetGameMode(GAME_MODE.NORMAL);

      GameData.saveData.lowerScoreCount = 0;
      GameData.saveData.upwardMediumScoreCount = 0;
      GameData.saveData.downwardMediumScoreCount = 0;
      GameData.saveData.higherScoreCount = 0;

      GameData.SaveBlock();
  	}
  	
  	private void RePositionPlayButton()
  	{
		float height = CommonFunc.GetBannerHeightInWorld(0);
		// When UncleBill.IsRich is false the buttons use fixed positions. When it is true, every
		// button drops by the banner height from GetBannerHeightInWorld and the info panel drops
		// by half of it; height 1.0 puts the play button at y -2.5 and info at 4.83.
		if(!(UncleBill.IsRich))
		{
			playButton.localPosition = new Vector3(0, -1.5f, -2.5f);
			Block3Button.localPosition = new Vector3(-2.71f, 2.1f, 0);
			ComingSoonButton.localPosition = new Vector3(2.71f, 2.1f, 0);
			
			info.localPosition = new Vector3(0, 5.33f, 0);

		}
		else
		{
			playButton.localPosition = new Vector3(0, -1.5f - height, -2.5f);
			Block3Button.localPosition = new Vector3(-2.71f, 2.1f - height, 0);
			ComingSoonButton.localPosition = new Vector3(2.71f, 2.1f - height, 0);
			
			info.localPosition = new Vector3(0, 5.33f - height*0.5f, 0);
		}
  	}
  	
  	private void CheckInspectorMember()
  	{
    	Debugger.Assert(cam != null, "MainSceneHandler.cam");
    	Debugger.Assert(curtain != null, "MainSceneHandler.curtain");
		Debugger.Assert(rate != null, "MainSceneHandler.rate");
    	Debugger.Assert(moreGames != null, "MainSceneHandler.moreGames");
		
		Debugger.Assert(gameServiceIcon != null, "MainSceneHandler.gameServiceIcon");

    	Debugger.Assert(classicBestScoreText != null, "MainSceneHandler.classicBestScoreText");
    	Debugger.Assert(block3BestScoreText != null, "MainSceneHandler.block3BestScoreText");
    	Debugger.Assert(bombRotationScoreText != null, "MainSceneHandler.bombRotationScoreText");
		
    	Debugger.Assert(setText != null, "MainSceneHandler.setText");

    	Debugger.Assert(titleAnimator != null, "MainSceneHandler.titleAnimator");
  	}
  	
  	private void UpdateUI()
  	{		
		// The lock overlay is shown while the mode is still locked.
		unlock3Block.SetActive(!(DataContainer<Data.Root>.Data.gameData.record.isUnLock3Block));
		
		string savedDate = PlayerPrefs.GetString(BLOCK3_NEW_ICON_KEY);
		// The first call stores today's date and shows the badge. Later calls keep it for the rest
		// of that day and hide it from the next calendar day on, since DateTime.Today drops the
		// time of day.
		if(string.IsNullOrEmpty(savedDate)) {
			block3NewIcon.SetActive(true);
			string saveToday = DateTime.Today.ToString("yyyy/MM/dd");
			PlayerPrefs.SetString(BLOCK3_NEW_ICON_KEY, saveToday);
			PlayerPrefs.Save();
		}
		else {
			DateTime latestDay = DateTime.Parse(savedDate);
			
			TimeSpan elapsed = DateTime.Today - latestDay;
			if(1 <= elapsed.Days) {
				block3NewIcon.SetActive(false);
			}
			else {
				block3NewIcon.SetActive(true);
			}
		}

		// Same lock overlay and one-day badge rule as above, kept under its own key so each mode's
		// badge expires separately.
		unlockBombRotation.SetActive(!(DataContainer<Data.Root>.Data.gameData.record.isUnLockBomb));
		
		savedDate = PlayerPrefs.GetString(BOMBROTATION_NEW_ICON_KEY);
		if(string.IsNullOrEmpty(savedDate)) {
			bombRotationIcon.SetActive(true);
			string saveToday = DateTime.Today.ToString("yyyy/MM/dd");
			PlayerPrefs.SetString(BOMBROTATION_NEW_ICON_KEY, saveToday);
			PlayerPrefs.Save();
		}
		else {
			DateTime latestDay = DateTime.Parse(savedDate);
			
			TimeSpan elapsed = DateTime.Today - latestDay;
			if(1 <= elapsed.Days) {
				bombRotationIcon.SetActive(false);
			}
			else {
				bombRotationIcon.SetActive(true);
			}
		}
	}
}
