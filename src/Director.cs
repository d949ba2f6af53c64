/*
 * Starts the app. Awake copies the old single-mode record into the normal-mode block data once,
 * loads every mode's saved data and sets the A/B data prefix. Start then applies the notification
 * setting, hooks push and wallet events, sets the ad state and opens the first scene. The static
 * fields hold state for one process that other scenes can read, and they start over on each
 * launch.
 */
using System.Collections.Generic;
using PriveLio;
using PriveLio.Context;
using PriveLio.Store;
using UnityEngine;

public class Director : MonoBehaviour
{
    public const int UPDATE_POPUP_VALUE = 15;

    public static string dataPostfix;

    public static int playCountByOneSession = 0;
    public static int achievementByOneSession = 0;

    /// <summary>
    /// Holds a copy of the latest push batch, or null when ControlCenter reports that no message
    /// arrived.
    /// </summary>
    public static List<ControlCenter.Msg> pushMessages;

    public static bool isRatePopupSaw = false;

    /// <summary>
    /// Forces the NORMAL mode so saveData points at the normal-mode object, copies each old record
    /// field into it, and then serializes it into the record through SaveBlock. Fields not copied
    /// here, such as rotationCount and the Rot, Id and Bomb arrays, keep their BlockData defaults.
    /// </summary>
    private void DataMigration()
    {
        GameData.SetGameMode(GAME_MODE.NORMAL);
        GameData.saveData.bestScore = DataContainer<Data.Root>.Data.gameData.record.bestScore;
        GameData.saveData.currentScore = DataContainer<Data.Root>.Data.gameData.record.currentScore;
        GameData.saveData.prevScore = DataContainer<Data.Root>.Data.gameData.record.prevScore;
        GameData.saveData.currentUseWastebasketCount = DataContainer<Data.Root>.Data.gameData.record.currentUseWastebasketCount;
        GameData.saveData.currentUseUndoCount = DataContainer<Data.Root>.Data.gameData.record.currentUseUndoCount;
        GameData.saveData.currentUseHammerCount = DataContainer<Data.Root>.Data.gameData.record.currentUseHammerCount;
        GameData.saveData.maxUseNumber = DataContainer<Data.Root>.Data.gameData.record.maxUseNumber;
        GameData.saveData.tutorialCount = DataContainer<Data.Root>.Data.gameData.record.tutorialCount;
        GameData.saveData.playCount = DataContainer<Data.Root>.Data.gameData.record.playCount;
        GameData.saveData.explosion7Count = DataContainer<Data.Root>.Data.gameData.record.explosion7Count;
        GameData.saveData.lowerScoreCount = DataContainer<Data.Root>.Data.gameData.record.lowerScoreCount;
        GameData.saveData.upwardMediumScoreCount = DataContainer<Data.Root>.Data.gameData.record.upwardMediumScoreCount;
        GameData.saveData.downwardMediumScoreCount = DataContainer<Data.Root>.Data.gameData.record.downwardMediumScoreCount;
        GameData.saveData.higherScoreCount = DataContainer<Data.Root>.Data.gameData.record.higherScoreCount;
        GameData.saveData.currentDifficulty = DataContainer<Data.Root>.Data.gameData.record.currentDifficulty;
        GameData.saveData.maxUseNumberForUndo = DataContainer<Data.Root>.Data.gameData.record.maxUseNumberForUndo;
        GameData.saveData.scoreForUndo = DataContainer<Data.Root>.Data.gameData.record.scoreForUndo;
        GameData.saveData.currentBlock = DataContainer<Data.Root>.Data.gameData.record.currentBlock;
        GameData.saveData.savedBoard = DataContainer<Data.Root>.Data.gameData.record.savedBoard;
        GameData.saveData.makeCount = DataContainer<Data.Root>.Data.gameData.record.makeCount;
        GameData.saveData.prevBoard = DataContainer<Data.Root>.Data.gameData.record.prevBoard;
        GameData.saveData.prevBlock = DataContainer<Data.Root>.Data.gameData.record.prevBlock;

        GameData.SaveBlock();

        // The flag is set and saved only after the block data, so a launch cut short before this
        // point runs the migration again next time.
        DataContainer<Data.Root>.Data.gameData.record.isDataMigration = true;
        DataContainer<Data.Root>.Data.gameData.SaveContext();
    }

	void Awake ()
    {
        // Migration must come before LoadAllBlockMode, because it writes the normal-mode JSON that
        // the load then reads back into a new object.
        if(!DataContainer<Data.Root>.Data.gameData.record.isDataMigration)
        {
            DataMigration();
        }
        GameData.LoadAllBlockMode();
        // With the default "A", the prefix becomes ".A".
        dataPostfix = PlayerPrefs.GetString("ABTestForPostfix", "A");
        DWATTHelper.Prefix = "." + dataPostfix;

        PriveLio.Platform.Init();
        Input.multiTouchEnabled = false;
		Scene.EnableAndroidEscapeEvent = true;
    }

    private void Start()
    {
        if (DataContainer<Data.Root>.Data.gameData.record.isReceiveNotification)
        {
            RemoteNotification.SetRemote(true);
        }
        else 
        {
            RemoteNotification.SetRemote(false);
        }

        ControlCenter.OnMessageArrived += OnPushMessageArrived;
        Wallet.itemChangedCallback += OnChangedItem;

        UpdateAdStatus();

        // Clamps the update popup counter. With no lastPlayed key, or a count of 15 or more (say
        // 20), it is set to 15. A count of 3 with lastPlayed present stays 3.
        if (!PlayerPrefs.HasKey("lastPlayed") || PlayerPrefs.GetInt("UpdatePopupSaw", 0) >= UPDATE_POPUP_VALUE)
        {
            PlayerPrefs.SetInt("UpdatePopupSaw", UPDATE_POPUP_VALUE);
            PlayerPrefs.Save();
        }

        // An IsFirstTutorial of 0, which is the default, sends the player straight into a
        // normal-mode PlayScene; any other value opens MainScene.
        if (PlayerPrefs.GetInt("IsFirstTutorial", 0) == 0)
            Scene.ChangeTo("PlayScene", GAME_MODE.NORMAL);
        else
            Scene.ChangeTo("MainScene", null);

        Handheld.StopActivityIndicator();

        DWATTLight.logEvent("LoadCompleteTime", Time.realtimeSinceStartup.ToString(), "OUT");
    }

    private void OnChangedItem(InventoryItem item, int count)
    {
        UpdateAdStatus();
    }

    /// <summary>
    /// Ads run while UncleBill.IsRich is false; once it is true, the ad manager is stopped and the
    /// banner is hidden. Because every inventory change calls this, the Running and BannerActive
    /// checks stop repeated calls from starting or stopping twice.
    /// </summary>
    private void UpdateAdStatus()
    {
        if (!PriveLio.Store.UncleBill.IsRich)
        {
            if (!AdManager.Running)
                AdManager.Run();
        }
        else
        {
            if (AdManager.Running)
                AdManager.Stop();

            if (BannerAnchor.BannerActive)
                BannerAnchor.BannerActive = false;
        }
    }

    /// <summary>
    /// The incoming array is copied into a new list, so later changes to the array do not reach
    /// pushMessages.
    /// </summary>
    private void OnPushMessageArrived(ControlCenter.Msg[] messages)
    {
        if(ControlCenter.IsMessageArrived)
            pushMessages = new List<ControlCenter.Msg>(messages);
        else
            pushMessages = null;
    }

    /// <summary>
    /// Pausing registers the daily alarm, as quitting does. Resuming while the GooglePlayGamePopup
    /// is open tells its handler to run SetButtonSignOut.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if(paused)
        {
            M7Alarm.RegisterDailyAlarm();
        }
        else
        {
            if(Scene.IsPopupOpen() && Scene.CurrentPopupName() == "GooglePlayGamePopup")
			{
				Scene.SendMessage<GooglePlayGamePopupHandler>("SetButtonSignOut");
            }
        }
    }

    private void OnApplicationQuit()
    {
        M7Alarm.RegisterDailyAlarm();
    }

    /// <summary>
    /// Moves the old wallet_balance preference into the coin inventory item, then deletes the key
    /// so the move happens at most once.
    /// </summary>
    private void OnAppVersionChanged(object parms)
    {
        if (PlayerPrefs.HasKey("wallet_balance"))
        {
            Wallet.MigrationFromBalanceToInventory("coin");
            PlayerPrefs.DeleteKey("wallet_balance");
        }
    }
}
