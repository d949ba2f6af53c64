/*
 * Notice popup whose only action closes it with a null result.
 */
using PriveLio;
using PriveLio.Diagnostics;
using UnityEngine;

public class SharedNoticePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {
	[SerializeField]
	private Camera cam;
	[SerializeField]
	private GameObject curtain;

	public void DoDataExchange() {}

	public void OnEnterPopup( object param ) {
	}

	public void OnLeavePopup() {
	}

	void OnClickOK()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("SharedNoticePopup", null);
	}
}
