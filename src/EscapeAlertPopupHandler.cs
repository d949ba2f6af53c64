/*
 * Confirms leaving. Stay, Close and the escape key all close this popup with true, while Quit
 * closes it with false, and that bool goes through Scene.ClosePopup for the opener to act on.
 * Start asserts that cam and curtain were set in the inspector.
 */
using UnityEngine;
using PriveLio.Diagnostics;

public class EscapeAlertPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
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
	}

	public void OnLeavePopup()
	{
	}
	#endregion


	void OnEscape()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("EscapeAlertPopup", true);
	}

	void OnClickClose()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("EscapeAlertPopup", true);
	}

	void OnClickStay()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("EscapeAlertPopup", true);
	}

	void OnClickQuit()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("EscapeAlertPopup", false);
	}

	void CheckInspectorMember()
	{
		Debugger.Assert(cam != null, "EscapeAlertPopupHandler.cam");
		Debugger.Assert(curtain != null, "EscapeAlertPopupHandler.curtain");
	}
}
