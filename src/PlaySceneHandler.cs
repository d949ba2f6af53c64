/*
 * Runs the play scene: OnEnterScene sets the game mode, switches to that mode's UI, refreshes the
 * coin and best-score labels, and then starts a new game or continues a saved one through make7.
 * It also subscribes to Make7's static update events and the achievement event; OnLeaveScene
 * removes those subscriptions, so the two must be called as a pair. Button handlers check and
 * charge coins through Wallet before calling make7 for wastebasket, undo and hammer actions. The
 * first press of each item button only shows its help popup and saves a flag. A pause popup is
 * queued from the pause button, the escape handler or an application pause, and its result is
 * routed to ActPausedPopupClosed.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using PriveLio;
using PriveLio.Diagnostics;
using PriveLio.Store;
using Data;

public class PlaySceneHandler : MonoBehaviour, IHandlerBase, IGameScene 
{
	/// <summary>
	/// PlayerPrefs key that becomes 1 once the bomb-mode tutorial popup has been closed, so it is
	/// shown only on the first bomb game.
	/// </summary>
	private const string FIRST_BOMBROTATION = "first_bombrotation";
	[SerializeField]
	private Camera cam;
	[SerializeField]
	private GameObject curtain;
	
	public Make7 make7;
	public Board board;
	public tk2dTextMesh currentScoreLabel;
	public tk2dTextMesh bestScoreLabel;
	public tk2dTextMesh currentCoinLabel;
	public tk2dTextMesh[] currentWastebasketCostLabel;
	public tk2dTextMesh[] currentUndoCostLabel;
	public tk2dTextMesh[] currentHammerCostLabel;
	
	public tk2dSprite hammerBg;
	
	public Transform wastebasketCoinIconTrans;
	public Transform currentCoinIconTrans;
	public Transform bestScoreIconTrans;
	public Transform undoCoinIconTrans;
	public Transform hammerCoinIconTrans;
	public Transform rotateArea;
	
	public GameObject[] wastebasketHelpIcon;
	public GameObject[] undoHelpIcon;
	public GameObject[] hammerHelpIcon;

	public GameObject[] undoCurtain; // 서로 다른 UI구성에 각각 undo 커튼이 필요하다.
	public GameObject hammerCurtain;
	public GameObject normalModeUI;
    public GameObject block3ModeUI;

	public RenderTextureCamera renderTextureCamera;

	public GameObject randomBox;
	
	private int randomBoxShowCount;
	
	/// <summary>
	/// Set when the app is paused while the platform has a recover point; the next OnEscape clears
	/// it and returns without opening the pause popup.
	/// </summary>
	private bool isRecoverPoint;
	/// <summary>
	/// Set when leaving for the main scene so OnApplicationPause stops queueing pause popups during
	/// the transition; OnEnterScene clears it.
	/// </summary>
	private bool isChangingScene;
	
	private void Start()
	{
		CheckInspectorMember();	
	}
	
    private void Update()
    {
		// The overlay queue is processed every frame, so overlays added by OnAchievementCompleted
		// appear here.
		OverlayQue.Process();
		
		// While hammer mode is on, each left click is sent to CheckHammerItem to pick a tile or
		// cancel the mode.
		if(make7.item_mode == ITEM_MODE.HAMMER && Input.GetMouseButtonDown (0))
		{
			CheckHammerItem ();		
		}
    }
	
	public void DoDataExchange ()
	{
	}
	
	/// <summary>
	/// param carries the game mode as a boxed integer and is cast back to GAME_MODE each time it is
	/// used.
	/// </summary>
	public void OnEnterScene(object param) 
	{
		// Subscribed before the game is started below, so update events raised during start-up
		// already reach these handlers.
		Make7.OnUpdateScore += OnUpdateScore;
		Make7.OnUpdateWasteBasketCost += OnUpdateWasteBasketCost;
		Make7.OnUpdateCoin += OnUpdateCoin;
		Make7.OnUpdateBestScore += OnUpdateBestScore;		
		Make7.OnUpdateUndoButton += ChangeUndoButtonState;
		Make7.OnUpdateHammerButton += ChangeHammerButtonState;
		Make7.OnUpdateUndoCost += OnUpdateUndoCost;
		Make7.OnUpdateHammerCost += OnUpdateHammerCost;
		AchievementHandler.OnAchievementCompleted += OnAchievementCompleted;
		board.onChangeBoard += UpdatePosition;
		if (BMSoundHelper.IsPlaying("bgm") == false) {
			BMSoundHelper.PlayBGM("bgm", 0, true, true);
		}
		
		// The tutorial flag is saved before the popup is queued, so the tutorial is shown once
		// even if the popup is never closed.
		if(PlayerPrefs.GetInt("IsFirstTutorial", 0) == 0)
		{
			PlayerPrefs.SetInt("IsFirstTutorial", 1);
			PlayerPrefs.Save ();
			Scene.QueuePopup ("TutorialPopup");
		}		
		
		if((GAME_MODE)(int)param == GAME_MODE.BOMB && PlayerPrefs.GetInt(FIRST_BOMBROTATION, 0) == 0) {
			Scene.QueuePopup ("BombTutorialPopup", null, (result)=> {
				PlayerPrefs.SetInt(FIRST_BOMBROTATION, 1);
				PlayerPrefs.Save ();
			});
		}

		FirstDailyReward();

		// GameData.SetGameMode must run before InitGame, because OnUpdateBestScore reads
		// GameData.GameMode to choose which best score to show.
		GameData.SetGameMode((GAME_MODE)(int)param);
		UpdateGameUI((GAME_MODE)(int)param);

		InitGame();

		make7.InitMake7((GAME_MODE)(int)param);
		
		// The board size is set after InitMake7: 3x3 for normal mode and 4x4 for block3 and bomb
		// modes.
		if(GameData.GameMode == GAME_MODE.NORMAL) {
			make7.BOARD_SIZE = new Point(3,3);
		}
		else if(GameData.GameMode == GAME_MODE.BLOCK3) {
			make7.BOARD_SIZE = new Point(4,4); // 이미 설정 되어있다.
		}

		else if(GameData.GameMode == GAME_MODE.BOMB) {
			make7.BOARD_SIZE = new Point(4,4); // 이미 설정 되어있다.
		}

		// Each mode keeps its own saved board; if that mode has one, the game continues from it,
		// otherwise a new game starts.
		if(GameData.GameMode == GAME_MODE.NORMAL) {
			if(GameData.BlockNormalMode.savedBoard is object) {
				make7.ContinueGame();
			}
			else {
				make7.NewGame();
			}
		}
		else if(GameData.GameMode == GAME_MODE.BLOCK3) {
			if(GameData.Block3Mode.savedBoard is object) {
				make7.ContinueGame();
			}
			else {
				make7.NewGame();
			}
		}

        else if(GameData.GameMode == GAME_MODE.BOMB) {
			if(GameData.BlockBombMode.savedBoard is object) {
				make7.ContinueGame();
			}
			else {
				make7.NewGame();
			}
        }
		
		// Help question marks stay visible until the matching help popup has been seen once.
		for(int i=0; i<wastebasketHelpIcon.Length; i++)
		{
			wastebasketHelpIcon[i].SetActive(!DataContainer<Root>.Data.gameData.record.isSawWastebasketHelpPopup);
		}
		
		for(int i=0; i<undoHelpIcon.Length; i++)
		{
			undoHelpIcon[i].SetActive(!DataContainer<Root>.Data.gameData.record.isSawUndoHelpPopup);
		}
		
		for(int i=0; i<hammerHelpIcon.Length; i++)
		{
			hammerHelpIcon[i].SetActive(!DataContainer<Root>.Data.gameData.record.isSawHammerHelpPopup);
		}
		
		// Sets the curtains to match the current undo and hammer availability, since the game may
		// have just been restored from a save.
		ChangeUndoButtonState(make7.IsAvailableUndo());
		ChangeHammerButtonState(make7.IsAvailableHammer());

		isChangingScene = false;
		RandomBoxManager.Init (randomBox);
	}

	/// <summary>
	/// Undoes every subscription made in OnEnterScene, ends the DWATT stage, and stops and hides
	/// the random box.
	/// </summary>
	public void OnLeaveScene()
	{
		Make7.OnUpdateScore -= OnUpdateScore;
		Make7.OnUpdateWasteBasketCost -= OnUpdateWasteBasketCost;
		Make7.OnUpdateCoin -= OnUpdateCoin;
		Make7.OnUpdateBestScore -= OnUpdateBestScore;
		Make7.OnUpdateUndoButton -= ChangeUndoButtonState;
		Make7.OnUpdateHammerButton -= ChangeHammerButtonState;
		Make7.OnUpdateUndoCost -= OnUpdateUndoCost;
		Make7.OnUpdateHammerCost -= OnUpdateHammerCost;
		AchievementHandler.OnAchievementCompleted -= OnAchievementCompleted;
		make7.DeleteEvent();
		board.onChangeBoard -= UpdatePosition;

		make7.EndDWATTStage();
		
		if(RandomBoxManager.IsTimerActive) {
			RandomBoxManager.StopTimer();
		}
		if(randomBox.activeSelf)
			randomBox.SetActive(false);
	}
	
	/// <summary>
	/// Centres the board vertically. coreY is the middle of the camera view; when UncleBill.IsRich
	/// is false, the bottom edge is raised by the banner height, so with rt.y = 5 and a banner edge
	/// at -4, coreY = 0.5 instead of 0. The board's local position is then set so the midpoint
	/// between the board's top bound and a point 0.868 of rotateArea's vertical scale below
	/// rotateArea lands on coreY.
	/// </summary>
	private void UpdatePosition()
	{
		// The position is reset to zero first, so the bounds used in the offset below are measured
		// from the origin and not from an earlier placement.
		board.gameObject.transform.localPosition = Vector3.zero;
		var bounds = Scene.GetBound(board.gameObject);
		var lb = cam.camera.ViewportToWorldPoint(new Vector3(0, 0, cam.camera.nearClipPlane));
		var rt = cam.camera.ViewportToWorldPoint(new Vector3(1, 1, cam.camera.nearClipPlane));
		float coreY = (rt.y + lb.y) / 2;

		if(UncleBill.IsRich == false) {
			int pixel = AdManagerV3.GetBannerHeightInPixel();
			var lbY = cam.ScreenToWorldPoint(new Vector3(0, pixel, 0));
			coreY = (rt.y + lbY.y) / 2;
		}
		
		board.gameObject.transform.localPosition = new Vector3(0, coreY - (bounds.max.y + (rotateArea.position.y - rotateArea.localScale.y * 0.868f)) / 2, 0);
		// bandLucky7 follows the board's x and y at a fixed z of -1.
		make7.bandLucky7.gameObject.transform.localPosition = new Vector3(board.gameObject.transform.localPosition.x,
				board.gameObject.transform.localPosition.y, -1);
	}

	private void OnEscape()
	{
		// No pause popup while the platform holds a recover point.
		if(PriveLio.Context.BMPlatform.recoverPoint != null) {
			return;
		}
		
		// Consumes the single escape press marked by OnApplicationPause.
		if(isRecoverPoint) {
			isRecoverPoint = false;
			return;
		}
		
		BMSoundHelper.Play("button_popup");
		// The scene stays locked until the popup callback unlocks it and passes the close type to
		// ActPausedPopupClosed.
		Scene.Lock();
		Scene.QueuePopup("PausedPopup", null, (result)=> {
			Scene.Unlock();
			ActPausedPopupClosed((PAUSED_CLOSE_TYPE)(int)result);
		});
	}

	/// <summary>
	/// Queues the pause popup only when the app goes to the background, not on resume, and never
	/// while another popup is open or a scene change is under way.
	/// </summary>
	private void OnApplicationPause(bool paused)
	{
		if(Scene.IsPopupOpen()) {
			return;
		}
		
		if(isChangingScene) {
			return;
		}
		
		if(paused) {
			if(PriveLio.Context.BMPlatform.recoverPoint != null) {
				isRecoverPoint = true;
			}
			
			Scene.Lock();
			Scene.QueuePopup("PausedPopup", null, (result)=> {
				Scene.Unlock();
				ActPausedPopupClosed((PAUSED_CLOSE_TYPE)(int)result);
			});
		}
	}
	
	private void OnClickRandomBox(tk2dUIItem box) {
		randomBox.SetActive(false);
		BMSoundHelper.Play("button");
		
		// The selection popup's result is passed on to the RandomBoxPopup in
		// OnCloseRandomBoxPopup.
		Scene.ShowPopup("RandomBoxSelectionPopup", null, resultBox => {
			OnCloseRandomBoxPopup(resultBox);
		});
	}
	
	private void OnClickRotateBlock()
	{
		make7.OnClickRotateBlock();
	}
	
	private void OnClickSize()
	{
		// The result is the chosen size as a string "3", "4" or "5". Any other value leaves
		// BOARD_SIZE unchanged, but a new game still starts.
		Scene.QueuePopup("BoardSizePopup", null, result=> {			
			string size = (string)result;

			if(size == "3")
			{
				make7.BOARD_SIZE = new Point(3,3);
			}
			else if(size == "4")
			{
				make7.BOARD_SIZE = new Point(4,4);
			}
			else if(size == "5")
			{
				make7.BOARD_SIZE = new Point(5,5);
			}

			InitGame();
			make7.NewGame();
		});
	}
	
	/// <summary>
	/// The first press only marks the help as seen, saves it, hides the question marks and opens
	/// the help popup. Later presses charge coins in normal mode; in block3 and bomb modes they
	/// toggle the wastebasket message at no cost.
	/// </summary>
	private void OnClickTrash()
	{
		if(DataContainer<Root>.Data.gameData.record.isSawWastebasketHelpPopup)
		{
			if(GameData.GameMode == GAME_MODE.NORMAL)
			{
				int cost = make7.GetWastebasketCost();
				if(Wallet.GetItemCount("coin") >= cost) 
				{
					// The cost is deducted by gaining a negative amount; when there are too few
					// coins, the store is opened instead.
					Wallet.Gain("coin", -cost, "wastebasket");
					OnUpdateCoin(false);
					
					make7.ClickAnimationWastebasket();
				}
				else 
				{
					BMSoundHelper.Play("button_popup");
					Scene.QueuePopup("StorePopup");
				}
			} 
			else if(GameData.GameMode == GAME_MODE.BLOCK3)
			{			
				make7.wastebasket.ShowMessage(!make7.wastebasket.IsShowMessage);
			}
            else if(GameData.GameMode == GAME_MODE.BOMB)
            {
				make7.wastebasket.ShowMessage(!make7.wastebasket.IsShowMessage);				
            }
		}
		else
		{
			DataContainer<Root>.Data.gameData.record.isSawWastebasketHelpPopup = true;
			DataContainer<Root>.Data.gameData.SaveContext();
			
			for(int i=0; i<wastebasketHelpIcon.Length; i++)
			{
				wastebasketHelpIcon[i].SetActive(!DataContainer<Root>.Data.gameData.record.isSawWastebasketHelpPopup);
			}
			
			BMSoundHelper.Play("button_popup");
			Scene.QueuePopup("WastebasketHelpPopup");
		}		
	}
	
	private void OnClickPause()
	{
		BMSoundHelper.Play("button_popup");
		Scene.Lock();
		Scene.QueuePopup("PausedPopup", null, (result)=> {
			Scene.Unlock();
			ActPausedPopupClosed((PAUSED_CLOSE_TYPE)(int)result);
		});
	}
	
	private void OnClickStore()
	{
		BMSoundHelper.Play("button_popup");
		Scene.Lock();
		Scene.QueuePopup("StorePopup", null, (result)=> {
			Scene.Unlock();
		});
	}
	
	private void OnClickCoinCheat()
	{
		Wallet.Gain("coin", 1000, "cheat");
		OnUpdateCoin(true);
	}
	
	private void OnClickUndo()
	{
		if(DataContainer<Root>.Data.gameData.record.isSawUndoHelpPopup)
		{
			// Returns before any cost check, so no coins are taken when undo is unavailable.
			if(!make7.IsAvailableUndo()) {
				return;
			}

			int cost = make7.GetUndoCost();			
			if(Wallet.GetItemCount("coin") >= cost) 
			{
				BMSoundHelper.Play("undo");
				Wallet.Gain("coin", -cost, "undo");
				OnUpdateCoin(false);
				make7.Undo();
			}
			else 
			{
				BMSoundHelper.Play("button_popup");
				Scene.QueuePopup("StorePopup");
			}
		}
		else
		{
			DataContainer<Root>.Data.gameData.record.isSawUndoHelpPopup = true;
			DataContainer<Root>.Data.gameData.SaveContext();
			
			for(int i=0; i<undoHelpIcon.Length; i++)
			{
				undoHelpIcon[i].SetActive(!DataContainer<Root>.Data.gameData.record.isSawUndoHelpPopup);
			}
			
			BMSoundHelper.Play("button_popup");
			Scene.QueuePopup("UndoHelpPopup");
		}
	}
	
	/// <summary>
	/// The coin check here only gates switching hammer mode; coins are deducted in CheckHammerItem
	/// once a tile is hit.
	/// </summary>
	private void OnClickHammer( tk2dUIItem item )
	{
		if(DataContainer<Root>.Data.gameData.record.isSawHammerHelpPopup)
		{
			if(!make7.IsAvailableHammer()) {
				return;
			}
			
			int cost = make7.GetHammerCost();
			if(Wallet.GetItemCount("coin") >= cost) 
			{
				// The background is set before toggling: if hammer mode is on, it goes back to
				// (52,58,80), the colour ResetHammer uses; otherwise it becomes (0,191,175).
				if(make7.item_mode == ITEM_MODE.HAMMER)
				{
					hammerBg.color = new Color(52/255.0f,58/255.0f,80/255.0f, 1.0f);
				}
				else
				{
					hammerBg.color = new Color(0/255.0f, 191/255.0f, 175/255.0f, 1.0f);
				}
				make7.TurnHammerMode();
			}
			else 
			{
				BMSoundHelper.Play("button_popup");
				Scene.QueuePopup("StorePopup");
			}
		}
		else
		{
			DataContainer<Root>.Data.gameData.record.isSawHammerHelpPopup = true;
			DataContainer<Root>.Data.gameData.SaveContext();
			
			for(int i=0; i<hammerHelpIcon.Length; i++)
			{
				hammerHelpIcon[i].SetActive(!DataContainer<Root>.Data.gameData.record.isSawHammerHelpPopup);
			}
			
			BMSoundHelper.Play("button_popup");
			Scene.QueuePopup("HammerHelpPopup");
		}
	}
	
	/// <summary>
	/// Restores the hammer button colour and passes the tile, which may be null, to
	/// make7.ResetHammer.
	/// </summary>
	private void ResetHammer (object tile) 
	{
		hammerBg.color = new Color(52/255.0f,58/255.0f,80/255.0f, 1.0f);
		make7.ResetHammer ((BoardTile)tile);
	}
	
	private void OnCloseRandomBoxPopup(object box) {
		Scene.ShowPopup("RandomBoxPopup", box, param => {
			// A true result refreshes the coin label with sound. The random box timer is reset
			// whatever the result.
			if((bool)param) {
				OnUpdateCoin(true);
			}
			
			RandomBoxManager.ResetTime();
		});
	}
	
	/// <summary>
	/// Refreshes coins without sound, blink or count animation, and the best score without
	/// animation, so a start or restart shows the values directly.
	/// </summary>
	private void InitGame()
	{
		OnUpdateCoin(false, false, false);
		OnUpdateBestScore(false);
	}
	
	private void UpdateGameUI(GAME_MODE mode)
	{
		if(mode == GAME_MODE.NORMAL)
		{
			normalModeUI.SetActive(true);
			block3ModeUI.SetActive(false);
		}
		else if(mode == GAME_MODE.BLOCK3)
		{
			normalModeUI.SetActive(false);
			block3ModeUI.SetActive(true);
		}
		else if(mode == GAME_MODE.BOMB)
		{
            // Bomb mode uses the same UI layout as block3 mode.
            normalModeUI.SetActive(false);
            block3ModeUI.SetActive(true);			
		}
	}
	
	// handlers

	private void OnUpdateScore(int score)
	{
		// Scores of up to 8 digits use full scale; 9 or more digits shrink to 0.9.
		var cnt = score.ToString().Length;
		if(cnt <= 8) 
		{
			currentScoreLabel.scale = Vector3.one*1.0f;
		}
		else 
		{
			currentScoreLabel.scale = Vector3.one*0.9f;
		}		
		currentScoreLabel.GetComponent<CountAnimation>().Do(score, 0.3f, false, String.Empty, "F0");
		// The text is also set to the final value right after the count animation starts.
		currentScoreLabel.text = score.ToString();
	}
	
	private void OnUpdateItemCost(tk2dTextMesh[] costLabel, int cost)
	{
		// Up to 3 digits use scale 0.4. Longer costs shift x to -0.01 and shrink by 0.03 per extra
		// digit: 12345 has 5 digits, so the scale is 0.35 - 1 * 0.03 = 0.32.
		var cnt = cost.ToString().Length;
		
		for(int i = 0; i < costLabel.Length; i++)
		{
			Vector3 pos = costLabel[i].transform.localPosition;
			if(cnt <= 3) 
			{
				costLabel[i].scale = Vector3.one * 0.4f;
			}
			else
			{
				pos.x = -0.01f;
				costLabel[i].scale = Vector3.one * (0.35f - (cnt - 4) * 0.03f);
			}
			costLabel[i].transform.localPosition = pos;	
			costLabel[i].GetComponent<CountAnimation>().Do(cost, 0.3f, false, String.Empty, "F0");
			costLabel[i].text = cost.ToString();
		}
	}
	
	private void OnUpdateWasteBasketCost(int cost)
	{
		OnUpdateItemCost (currentWastebasketCostLabel, cost);
	}
	
	private void OnUpdateCoin(bool isSound, bool isBlink = false, bool isAnimation = true)
	{
		if(isSound) {
			BMSoundHelper.Play("coin");
		}
		
		var coinCount = Wallet.GetItemCount("coin");
		// Up to 5 digits use scale 0.5; beyond that, the scale starts at 0.4 and drops 0.05 per
		// extra digit, so 1234567 (7 digits) gives 0.4 - 2 * 0.05 = 0.3.
		var cnt = coinCount.ToString().Length;
		if(cnt <= 5) 
		{
			currentCoinLabel.scale = Vector3.one*0.5f;
		}
		else
		{
			currentCoinLabel.scale = Vector3.one*(0.4f - (cnt - 5) * 0.05f);
		}
		
		if(isAnimation) {
			currentCoinLabel.GetComponent<CountAnimation>().Do(coinCount, 1.3f, false, String.Empty, "F0");
		}
		currentCoinLabel.text = coinCount.ToString();
		
		if(isBlink){
			BlinkCoin();
		}
		
	}
	
	/// <summary>
	/// Lets a caller without arguments get the animated best-score update.
	/// </summary>
	private void OnUpdateBestScore() { OnUpdateBestScore(true); }

	private void OnUpdateBestScore(bool isAnimation = true)
	{
		// Stays 0 if the current mode is none of the three handled modes.
		int bestScore = 0;
		if(GameData.GameMode == GAME_MODE.NORMAL) 
		{
			bestScore = GameData.BlockNormalMode.bestScore;
		}
		else if(GameData.GameMode == GAME_MODE.BLOCK3) {
			bestScore = GameData.Block3Mode.bestScore;
		}
        else if(GameData.GameMode == GAME_MODE.BOMB) {
            bestScore = GameData.BlockBombMode.bestScore;
        }
		
		var cnt = bestScore.ToString().Length;
		// Same digit-based scaling as the coin label.
		if(cnt <= 5) 
		{
			bestScoreLabel.scale = Vector3.one*0.5f;
		}
		else 
		{
			bestScoreLabel.scale = Vector3.one*(0.4f - (cnt - 5) * 0.05f);
		}
		
		if(isAnimation) {
			bestScoreLabel.GetComponent<CountAnimation>().Do(bestScore, 0.3f, false, String.Empty, "F0");
		}
		bestScoreLabel.text = bestScore.ToString();
	}
	
	private void OnUpdateUndoCost(int cost)
	{
		OnUpdateItemCost (currentUndoCostLabel, cost);
	}
	
	private void OnUpdateHammerCost(int cost)
	{
		OnUpdateItemCost (currentHammerCostLabel, cost);
	}
	
	private void ActPausedPopupClosed(PAUSED_CLOSE_TYPE type)
	{
		switch(type)
		{
		case PAUSED_CLOSE_TYPE.HOME:
			// Set before changing scenes so an application pause during the change does not queue
			// another pause popup.
			isChangingScene = true;
			Scene.ChangeTo("MainScene", null);
			break;
		case PAUSED_CLOSE_TYPE.SETTINGS:
			Scene.QueuePopup("SettingPopup");
			break;
		case PAUSED_CLOSE_TYPE.RESET:			
			// Reset ends the DWATT stage, refreshes coins and best score, and starts a new game in
			// the current mode.
			make7.EndDWATTStage();
			InitGame();
			make7.NewGame();
			break;
		case PAUSED_CLOSE_TYPE.CLOSE:
			/* Do Nothing */
			break;
		}
	}
	
	private void OnAchievementCompleted()
	{		
		// The achievement overlay is shown at most twice per session, counted on Director, and
		// only when the social platform is not authenticated and no overlay is already open.
		if(Director.achievementByOneSession < 2 && !PriveLio.Context.SocialPlatformBase.Authenticated && OverlayQue.isOpenedOverlay == false)
		{
			Director.achievementByOneSession++;
			
			OverlayQue.Add("AchieveOverlay", null);
		}
	}

	/// <summary>
	/// Returns true only on the first run, when REWARD_START is still absent; it then stores the
	/// current time and queues the daily reward popup.
	/// </summary>
	private bool FirstDailyReward() {
		bool ret = false;
		
		string time = PlayerPrefs.GetString("REWARD_START", "NONE");
		if(time.Equals("NONE")) {
			PlayerPrefs.SetString("REWARD_START", DateTime.Now.ToString());
			PlayerPrefs.Save();
			
			ret = true;
			
			// 보상 알람을 1회 간격으로 건다.
			Scene.QueuePopup("DailyRewardPopup", null, (result)=>{
				// After the popup closes, interstitials are skipped for 30, the reward alarm is
				// registered, the coin label blinks with sound and the random box timer is reset.
				PriveLio.Context.AdManager.SkipInterstitial(30);
				M7Alarm.RegisterDailyRewardAlarm();
				OnUpdateCoin(true, true);
				RandomBoxManager.ResetTime();
			});
		}
		
		return ret;
	}
	
	private void BlinkCoin() {
		// Fades the coin label's alpha to 0 over 0.5 s with 3 yoyo loops, 1.5 s in all. An odd
		// loop count ends at alpha 0, so OnComplete sets alpha back to 1.
		Color targetColor = currentCoinLabel.color;
		targetColor.a = 0;
		TweenParms mParam = new TweenParms().Prop("color", targetColor).Loops(3, LoopType.Yoyo).OnComplete(()=>{
			targetColor.a = 1;
			currentCoinLabel.color = targetColor;
		});
		HOTween.To(currentCoinLabel, 0.5f, mParam);
	}
	
	private void UpdateCoinForStore() {
		OnUpdateCoin(true, false, true);
	}
	
	private void UpdateCoinForTutorial() {
		OnUpdateCoin(false, false, true);
	}
	
	private void RefreshBoardPosition() {
		make7.RefreshBoardPosition();
	}
	
	private void CaptureScene() 
	{
		StartCoroutine(CoCaptureBoard());
	}
	
	private IEnumerator CoCaptureBoard()
	{
		// The capture is delayed by 0.1 s, and the render camera is enabled only while the texture
		// is built.
		yield return new WaitForSeconds(0.1f);
		
		// top parent container초기화
		renderTextureCamera.gameObject.SetActive(true);
		
		Texture2D texture = renderTextureCamera.BuildTexture2D();
		
		if(null == texture)
		{
			// On failure, the camera is turned off again and the scene is unlocked before the
			// coroutine ends.
			Debug.Log("Fail to Build Texture2D");
			renderTextureCamera.gameObject.SetActive(false);
			Scene.Unlock();
			yield break;
		}
		
		// 완료 후 초기화에 준한다. 화면에 노출시키지 않는다.
		renderTextureCamera.gameObject.SetActive(false);

		// Converted before the pixel at (0,0) is taken as the background colour.
		BMTool.ConvertToNonTransparent(texture);
		
		// Finds the bounding box of every pixel that differs from the background. For example,
		// differing pixels in columns 10 to 49 give x1 = 10, x2 = 49 and width = 40. If no pixel
		// differs, all bounds stay 0 and the crop is the single pixel at the origin.
		Color defColor = texture.GetPixel(0, 0);

		int x1 = 0, y1 = 0, x2 = 0, y2 = 0;
		for(int w = 0; w < renderTextureCamera.width; w++)
		{
			for(int h = 0; h < renderTextureCamera.height; h++)
			{
				Color color = texture.GetPixel(w, h);
				
				if(color != defColor)
				{
					if(x1 == 0 || w < x1) 
					{
						x1 = w;
					}
					
					if(y1 == 0 || h < y1)
					{
						y1 = h;
					}
					
					if(x2 == 0 || w > x2)
					{
						x2 = w;
					}
					
					if(y2 == 0 || h > y2)
					{
						y2 = h;
					}
				}
			}
		}
		
		int width = x2-x1+1;
		int height = y2-y1+1;
		
		Color[] pix = texture.GetPixels(x1, y1, width, height);
		
		Texture2D destTex = new Texture2D(width, height, TextureFormat.ARGB32, false);
		
		destTex.SetPixels(pix);
		destTex.Apply();
		
		// The cropped texture goes to ClearPopupHandler's MakeShareImage.
		Scene.SendMessage<ClearPopupHandler>("MakeShareImage", destTex);
	}
	
	/// <summary>
	/// When undo is unavailable, every curtain in undoCurtain is turned on to cover the button;
	/// when it is available, they are all turned off.
	/// </summary>
	private void ChangeUndoButtonState(bool state)
	{
		if(state)
		{
			for(int i=0; i<undoCurtain.Length; i++)
			{
				undoCurtain[i].SetActive(false);
			}
		}
		else
		{
			for(int i=0; i<undoCurtain.Length; i++)
			{
				undoCurtain[i].SetActive(true);
			}
		}
	}
	
	private void ChangeHammerButtonState(bool state)
	{
		if(state)
		{
			hammerCurtain.SetActive(false);
		}
		else
		{
			hammerCurtain.SetActive(true);
		}
	}
	
	/// <summary>
	/// Only tall screens move rotateArea: 9:16 (aspect 0.5625) is at or below 0.57, while 10:16
	/// (0.625) keeps the current position.
	/// </summary>
	private void SetRotateAreaPosition()
	{
		if(cam.aspect <= 0.57f)
		{
			rotateArea.localPosition = new Vector3 (0.0f, 0.8f, 0.0f);
		}	
	}
	
	/// <summary>
	/// Raycasts from the click. A hit on a tile object charges the hammer cost and uses the hammer
	/// on the parent BoardTile. A hit on "Hammer" leaves the mode alone so the button's own handler
	/// can toggle it. Any other hit, a miss, a missing BoardTile or too few coins cancels hammer
	/// mode.
	/// </summary>
	private void CheckHammerItem ()
	{
		Vector3 position = Input.mousePosition;
		Ray ray = cam.ScreenPointToRay (position);
		RaycastHit hit;
		
		if (Physics.Raycast (ray, out hit)) 
		{
			if(hit.transform.name == "ActualTile" || hit.transform.name == "Tile7" || hit.transform.name == "Bomb")
			{
				BoardTile tile = hit.transform.parent.gameObject.GetComponent<BoardTile> ();
				if(tile == null)
				{
					ResetHammer(null);
				}
				else
				{
					int cost = make7.GetHammerCost();
					if(Wallet.GetItemCount("coin") >= cost) 
					{
						Wallet.Gain("coin", -cost, "hammer");
						OnUpdateCoin(false);
						make7.UseHammer (tile);
					}
					else 
					{
						ResetHammer(null);
					}
				}
			}
			else if(hit.transform.name != "Hammer")
			{
				ResetHammer(null);
			}
		}
		else
		{
			ResetHammer(null);
		}
	}
	
	/// <summary>
	/// Each active icon bobs forever between its y and 1.3 times its y. Because the tween id is the
	/// icon's instance id, inactive icons can have their tween found and killed.
	/// </summary>
	private void QuestionMarkAnimation(GameObject[] icons)
	{
		for(int i=0; i<icons.Length; i++)
		{
			if(!icons[i].activeSelf) 
			{
				HOTween.Kill(icons[i].GetInstanceID());
				continue;
			}
			Vector3 pos = new Vector3(icons[i].transform.localPosition.x, icons[i].transform.localPosition.y * 1.3f, icons[i].transform.localPosition.z);
			
			TweenParms parms = new TweenParms().Prop ("localPosition", pos).IntId(icons[i].GetInstanceID()).
				Loops (-1, LoopType.Yoyo).Ease (EaseType.EaseInOutQuad);
			
			HOTween.To (icons[i].transform, 0.5f, parms);
		}
	}
	
	/// <summary>
	/// Called from Start to assert that the serialized references are assigned.
	/// </summary>
	private void CheckInspectorMember()
	{
		Debugger.Assert(cam != null, "PlaySceneHandler.cam");
		Debugger.Assert(curtain != null, "PlaySceneHandler.curtain");
		Debugger.Assert(make7 != null, "PlaySceneHandler.make7");
		Debugger.Assert(currentScoreLabel != null, "PlaySceneHandler.currentScoreLabel");
		Debugger.Assert(bestScoreLabel != null, "PlaySceneHandler.bestScoreLabel");
		Debugger.Assert(currentCoinLabel != null, "PlaySceneHandler.currentCoinLabel");
		Debugger.Assert(currentWastebasketCostLabel != null, "PlaySceneHandler.currentWastebasketCostLabel");
		Debugger.Assert(currentUndoCostLabel != null, "PlaySceneHandler.currentUndoCostLabel");
		Debugger.Assert(currentHammerCostLabel != null, "PlaySceneHandler.currentHammerCostLabel");
		Debugger.Assert(hammerBg != null, "PlaySceneHandler.hammerBg");
		Debugger.Assert(wastebasketCoinIconTrans != null, "PlaySceneHandler.wastebasketCoinIconTrans");
		Debugger.Assert(currentCoinIconTrans != null, "PlaySceneHandler.currentCoinIconTrans");
		Debugger.Assert(bestScoreIconTrans != null, "PlaySceneHandler.bestScoreIconTrans");
		Debugger.Assert(undoCoinIconTrans != null, "PlaySceneHandler.undoCoinIconTrans");
		Debugger.Assert(hammerCoinIconTrans != null, "PlaySceneHandler.hammerCoinIconTrans");
		Debugger.Assert(rotateArea != null, "PlaySceneHandler.rotateArea");
		Debugger.Assert(wastebasketHelpIcon != null, "PlaySceneHandler.wastebasketHelpIcon");
		Debugger.Assert(undoHelpIcon != null, "PlaySceneHandler.undoHelpIcon");
		Debugger.Assert(hammerHelpIcon != null, "PlaySceneHandler.hammerHelpIcon");
		Debugger.Assert(undoCurtain != null, "PlaySceneHandler.undoCurtain");
		Debugger.Assert(hammerCurtain != null, "PlaySceneHandler.hammerCurtain");
		Debugger.Assert(renderTextureCamera != null, "PlaySceneHandler.renderTextureCamera");
	}
	
}
