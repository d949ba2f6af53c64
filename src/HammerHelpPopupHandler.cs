/*
 * Shows one animated hammer help page and closes "HammerHelpPopup" from escape, close and OK
 * alike. The page animation starts once in Start rather than in OnEnterPopup, and OnLeavePopup
 * stops it.
 */
using UnityEngine;
using PriveLio.Diagnostics;


public class HammerHelpPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	[SerializeField] private Camera cam;
	[SerializeField] private GameObject curtain;

	public HelpPage hammerPage;

	#region MonoBehaviour Events
	void Start()
	{
		CheckInspectorMember();
		hammerPage.StartAnimation();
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
        hammerPage.StopAnimation();
    }
	#endregion


	void OnEscape()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("HammerHelpPopup");
	}

	void OnClickClose()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("HammerHelpPopup");
	}

	void OnClickOk()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("HammerHelpPopup" );
	}

	void CheckInspectorMember()
	{
		Debugger.Assert(cam != null,"UndoHelpPopupHandler.cam");
		Debugger.Assert(curtain != null,"UndoHelpPopupHandler.curtain");
		Debugger.Assert(hammerPage != null, "UndoHelpPopupHandler.hammerPage");
	}
}
