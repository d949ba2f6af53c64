/*
 * Hosts the interactive bomb tutorial on a 4x4 board. Entering the popup sets up and starts a
 * tutorial game with the close tap hidden, and the rotate button forwards to the tutorial manager.
 * When the manager reports completion, the x3 marker moves to the reported spot and the close tap
 * appears.
 */
using UnityEngine;
using PriveLio;

public class BombTutorialPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;
	
	public BombTutorialManager tutorialManager;
	
	public GameObject closeTap;
	public GameObject x3Object;

	public void DoDataExchange()
	{
	}
	
	public void OnEnterPopup(object param)
	{
		PriveLio.Diagnostics.Debugger.Assert(tutorialManager != null);
		PriveLio.Diagnostics.Debugger.Assert(closeTap != null);
		PriveLio.Diagnostics.Debugger.Assert(x3Object != null);
		
		tutorialManager.OnCompleteTutorial += OnCompletedTutorial;
		tutorialManager.BOARD_SIZE = new Point(4,4);
		tutorialManager.InitTutorial();
		tutorialManager.NewGameForTutorial();
		closeTap.SetActive(false);
	}
	
	/// <summary>
	/// Unsubscribing here pairs with the subscription in OnEnterPopup, so reopening the popup does
	/// not register the completion handler twice.
	/// </summary>
	public void OnLeavePopup()
	{
		tutorialManager.OnCompleteTutorial -= OnCompletedTutorial;
		tutorialManager.DeleteEvent();
	}

	void OnEscape()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("BombTutorialPopup");
	}
	
	void OnClickRotate()
	{     		
		tutorialManager.RotateBlock();
	}
	
	void OnClickCloseTap()
	{		
		Scene.ClosePopup("BombTutorialPopup");
	}
	
	void OnCompletedTutorial(Vector3 pos)
	{		
		pos.z = -1.0f;
		pos.y ++;
		x3Object.transform.position = pos;
		closeTap.SetActive(true);
	}
}
