/*
 * Feedback prompt: OK opens the native feedback sender with a fixed recipient, then closes. Every
 * exit closes the popup with a null result.
 */
using PriveLio;
using PriveLio.Diagnostics;
using UnityEngine;

public class SendFeedbackPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {

	[SerializeField]
	private Camera cam;
	[SerializeField]
	private GameObject curtain;

	void Start()
	{
		// Asserts that the camera and curtain were assigned in the inspector.
		CheckInspectorMember();
	}

	public void DoDataExchange() {}

	public void OnEnterPopup( object param ) {
	}

	public void OnLeavePopup() {
	}

	void OnEscape()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("SendFeedbackPopup", null);
	}

	void OnClickClose()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("SendFeedbackPopup", null);
	}

	void OnClickOk()
	{
		BMSoundHelper.Play("button");
		PriveLio.NativeInterface.SendFeedback("contact@studio.example", null);
		Scene.ClosePopup("SendFeedbackPopup", null);
	}

	void CheckInspectorMember()
	{
		Debugger.Assert(cam != null, "SendFeedbackPopupHandler.cam");
		Debugger.Assert(curtain != null, "SendFeedbackPopupHandler.curtain");
	}
}
