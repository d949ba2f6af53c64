/*
 * Settings popup. On entry it refreshes the version label and the three toggle buttons from
 * current state. Each toggle handler flips its setting, applies the side effects, then redraws
 * that button. Sound toggles live on BMSoundHelper, while the notification flag lives in saved
 * game data and also drives local alarms and remote notifications.
 */
using PriveLio;
using PriveLio.Diagnostics;
using UnityEngine;

public class SettingPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {

	[SerializeField]
	private Camera cam;
	[SerializeField]
	private GameObject curtain;
	public tk2dTextMesh versionText;
	public tk2dSprite sfxIcon;
	public tk2dSprite bgmIcon;
	public tk2dSprite notificationIcon;
	public tk2dSlicedSprite sfxBg;
	public tk2dSlicedSprite bgmBg;
	public tk2dSlicedSprite notificationBg;
	public tk2dTextMesh sfxText;
	public tk2dTextMesh bgmText;
	public tk2dTextMesh notificationText;

	void Start()
	{
		CheckInspectorMember();
	}

	public void DoDataExchange() {}

	public void OnEnterPopup( object param ) {
		// Redrawn on every entry so the buttons match settings that may have changed while the
		// popup was closed.
		SetVersion();
		SetSFXButtonState();
		SetBGMButtonState();
		SetNotificationButtonState();
	}

	public void OnLeavePopup() {
	}

	void OnEscape()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("SettingPopup", null);
	}

	void OnClickSFX()
	{
		// Toggles before playing the click, so turning sound effects off makes no click and
		// turning them on does.
		BMSoundHelper.EnableSFX = !BMSoundHelper.EnableSFX;
		if (BMSoundHelper.EnableSFX)
			BMSoundHelper.Play ("button");
		SetSFXButtonState ();
	}

	void OnClickBGM()
	{
		BMSoundHelper.Play ("button");
		BMSoundHelper.EnableBGM = !BMSoundHelper.EnableBGM;
		if( BMSoundHelper.EnableBGM )
			BMSoundHelper.PlayBGM("bgm",0,true,true);
		else
		{
			BMSoundHelper.StopBGM(0,true);
		}
		SetBGMButtonState();
	}

	void OnClickNotification()
	{
		BMSoundHelper.Play("button");
		// Flips the stored flag and saves it before acting on it, so the new choice persists.
		DataContainer<Data.Root>.Data.gameData.record.isReceiveNotification = !DataContainer<Data.Root>.Data.gameData.record.isReceiveNotification;
		DataContainer<Data.Root>.Data.gameData.SaveContext();
		if (DataContainer<Data.Root>.Data.gameData.record.isReceiveNotification)
		{
			M7Alarm.RegisterDailyRewardAlarm();
			M7Alarm.RegisterDailyAlarm();
			PriveLio.Context.RemoteNotification.SetRemote(true);
		}
		else
		{
			M7Alarm.UnregisterDailyAlarm();
			M7Alarm.UnregisterDailyRewardAlarm();
			// Turning off also clears every alarm registered through PriveLio.Alarm, beyond the two
			// daily ones.
			PriveLio.Alarm.AllUnregister();
			PriveLio.Context.RemoteNotification.SetRemote(false);
		}
		SetNotificationButtonState();
	}

	void OnClickHelp()
	{
		BMSoundHelper.Play ("button_popup");
		Scene.ShowPopup("HelpPopup");
	}

	void OnClickTutorial()
	{
		BMSoundHelper.Play ("button_popup");
		Scene.ShowPopup("TutorialPopup");
	}

	void OnClickClose()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("SettingPopup", null);
	}

	void SetVersion()
	{
		versionText.text = string.Format("v.{0}", PriveLio.NativeInterface.GetBundleVersion());
	}

	void SetSFXButtonState()
	{
		// On uses a teal background with white text; off uses a dark background with muted blue
		// text. Channel values are 0–255 divided by 255 into Unity's 0–1 range.
		if (BMSoundHelper.EnableSFX)
		{
			sfxIcon.SetSprite("icon_sfx_on");
			sfxBg.color = new Color(0, 192.0f/255.0f, 176.0f/255.0f, 255.0f/255.0f);
			sfxText.color = new Color(1, 1, 1, 1);
		}
		else
		{
			sfxIcon.SetSprite("icon_sfx_off");
			sfxBg.color = new Color(43.0f/255.0f, 48.0f/255.0f, 63.0f/255.0f);
			sfxText.color = new Color(126.0f/255.0f, 139.0f/255.0f, 194.0f/255.0f, 255.0f/255.0f);
		}
	}

	void SetBGMButtonState()
	{
		if (BMSoundHelper.EnableBGM)
		{
			bgmIcon.SetSprite("icon_bgm_on");
			bgmBg.color = new Color(0, 192.0f/255.0f, 176.0f/255.0f, 255.0f/255.0f);
			bgmText.color = new Color(1, 1, 1, 1);
		}
		else
		{
			bgmIcon.SetSprite("icon_bgm_off");
			bgmBg.color = new Color(43.0f/255.0f, 48.0f/255.0f, 63.0f/255.0f);
			bgmText.color = new Color(126.0f/255.0f, 139.0f/255.0f, 194.0f/255.0f, 255.0f/255.0f);
		}
	}

	void SetNotificationButtonState()
	{
		if (DataContainer<Data.Root>.Data.gameData.record.isReceiveNotification)
		{
			notificationIcon.SetSprite("icon_noti_on");
			notificationBg.color = new Color(0, 192.0f/255.0f, 176.0f/255.0f, 255.0f/255.0f);
			notificationText.color = new Color(1, 1, 1, 1);
		}
		else
		{
			notificationIcon.SetSprite("icon_noti_off");
			notificationBg.color = new Color(43.0f/255.0f, 48.0f/255.0f, 63.0f/255.0f);
			notificationText.color = new Color(126.0f/255.0f, 139.0f/255.0f, 194.0f/255.0f, 255.0f/255.0f);
		}
	}

	void CheckInspectorMember()
	{
		Debugger.Assert(cam != null, "SettingPopupHandler.cam");
		Debugger.Assert(curtain != null, "SettingPopupHandler.curtain");
		Debugger.Assert(versionText != null, "SettingPopupHandler.versionText");
		Debugger.Assert(sfxIcon != null, "SettingPopupHandler.sfxIcon");
		Debugger.Assert(bgmIcon != null, "SettingPopupHandler.bgmIcon");
		Debugger.Assert(notificationIcon != null, "SettingPopupHandler.notificationIcon");
		Debugger.Assert(sfxBg != null, "SettingPopupHandler.sfxBg");
		Debugger.Assert(bgmBg != null, "SettingPopupHandler.bgmBg");
		Debugger.Assert(notificationBg != null, "SettingPopupHandler.notificationBg");
		Debugger.Assert(sfxText != null, "SettingPopupHandler.sfxText");
		Debugger.Assert(bgmText != null, "SettingPopupHandler.bgmText");
		Debugger.Assert(notificationText != null, "SettingPopupHandler.notificationText");
	}
}
