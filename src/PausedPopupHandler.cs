/*
 * Pause menu. Background music stops on entry, and "bgm" restarts on leave if it is not already
 * playing. Each exit closes "PausedPopup" with a PAUSED_CLOSE_TYPE telling the opener what to do
 * next, and escape and the close button both send CLOSE.
 */
using UnityEngine;
using PriveLio.Diagnostics;

public class PausedPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	[SerializeField] private Camera cam;
	[SerializeField] private GameObject curtain;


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
        BMSoundHelper.StopBGM();
	}

    public void OnLeavePopup()
    {
        if (!BMSoundHelper.IsPlaying("bgm"))
        {
            BMSoundHelper.PlayBGM("bgm");
        }
    }
    #endregion


    void OnEscape()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("PausedPopup", PAUSED_CLOSE_TYPE.CLOSE);
	}

	void OnClickHome()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("PausedPopup", PAUSED_CLOSE_TYPE.HOME);
	}

	void OnClickSettings()
	{
		// Settings and reset play their own sounds, while the other buttons use the plain button
		// sound.
		BMSoundHelper.Play("button_popup");
		Scene.ClosePopup("PausedPopup", PAUSED_CLOSE_TYPE.SETTINGS);
	}

	void OnClickReset()
	{
		BMSoundHelper.Play("button_start");
		Scene.ClosePopup("PausedPopup", PAUSED_CLOSE_TYPE.RESET);
	}

	void OnClickClose()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("PausedPopup", PAUSED_CLOSE_TYPE.CLOSE);
	}

	void CheckInspectorMember()
	{
		Debugger.Assert(cam != null, "PausedPopupHandler.cam");
		Debugger.Assert(curtain != null, "PausedPopupHandler.curtain");
	}
}
