/*
 * Continue offer: OK closes with "RESUME" only after a successful rewarded video, while close and
 * escape return "QUIT".
 */
using PriveLio;
using Data;
using UnityEngine;

public class ResumePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {

	private static System.Action<bool> air;

	public void DoDataExchange() {}

	public void OnEnterPopup( object param ) {
	}

	public void OnLeavePopup() {
	}

	void OnClickOK()
	{
		BMSoundHelper.Play("button");

		// If no video can be shown, or it fails, the popup stays open and no result is returned.
		if (PriveLio.Context.AdManager.IsPossibleToShowVideo())
		{
			Platform.SetRecoverPoint("continuerewardvideo");
			PriveLio.Context.AdManager.ShowVideo ("rvzone", (success) =>
	        {
	            if( success )
	            {
	                Scene.ClosePopup( "ResumePopup", "RESUME" );
	            }
	        });
		}
	}

	void OnClickClose()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("ResumePopup", "QUIT" );
	}

	void OnEscape()
	{
		Scene.ClosePopup( "ResumePopup", "QUIT" );
	}
}
