/*
 * The undo help popup starts its help page animation in Start rather than on enter, and stops it
 * on every leave. Escape, close and OK each play the button sound and close the popup by name.
 */
using UnityEngine;

public class UndoHelpPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;
	public HelpPage undoPage;

	void Start()
	{
		CheckInspectorMember();

		// The animation starts once, after the inspector checks.
		undoPage.StartAnimation();
	}

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
	}

	public void OnLeavePopup()
	{
		undoPage.StopAnimation();
	}

	void OnEscape()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("UndoHelpPopup");
	}

	// tk2dButton
	void OnClickClose()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("UndoHelpPopup");
	}

	// tk2dButton
	void OnClickOk()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("UndoHelpPopup");
	}

	void CheckInspectorMember()
	{
		PriveLio.Diagnostics.Debugger.Assert(cam != null, "UndoHelpPopupHandler.cam");
		PriveLio.Diagnostics.Debugger.Assert(curtain != null, "UndoHelpPopupHandler.curtain");
		PriveLio.Diagnostics.Debugger.Assert(undoPage != null, "UndoHelpPopupHandler.undoPage");
	}
}
