/*
 * The wastebasket help popup starts its help page animation in Start rather than on enter, and
 * stops it on every leave. Escape, close and OK each play the button sound and close the popup by
 * name.
 */
using UnityEngine;

public class WastebasketHelpPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;
	public HelpPage wastebasketPage;

	void Start()
	{
		CheckInspectorMember();

		// The animation starts once per component lifetime, after the inspector references are
		// checked.
		wastebasketPage.StartAnimation();
	}

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
	}

	public void OnLeavePopup()
	{
		wastebasketPage.StopAnimation();
	}

	void OnEscape()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("WastebasketHelpPopup");
	}

	// tk2dButton
	void OnClickClose()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("WastebasketHelpPopup");
	}

	// tk2dButton
	void OnClickOk()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("WastebasketHelpPopup");
	}

	void CheckInspectorMember()
	{
		PriveLio.Diagnostics.Debugger.Assert(cam != null, "WastebasketHelpPopupHandler.cam");
		PriveLio.Diagnostics.Debugger.Assert(curtain != null, "WastebasketHelpPopupHandler.curtain");
		PriveLio.Diagnostics.Debugger.Assert(wastebasketPage != null, "WastebasketHelpPopupHandler.wastebasketPage");
	}
}
