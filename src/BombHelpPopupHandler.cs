/*
 * Shows the bomb-mode help page, starting its animation when the popup opens and stopping it when
 * the popup closes. The close button, the OK button and the back key all close the popup the same
 * way.
 */
using UnityEngine;
using PriveLio;

public class BombHelpPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;

	public HelpPage bombPage;

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
		PriveLio.Diagnostics.Debugger.Assert(bombPage != null);
		bombPage.StartAnimation();

	}

	public void OnLeavePopup()
	{
		bombPage.StopAnimation();

	}

	void OnClickClose()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("BombHelpPopup");
	}

	void OnClickOK()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("BombHelpPopup");
	}

	void OnEscape()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("BombHelpPopup");
	}
}
