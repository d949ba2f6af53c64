/*
 * The interactive tutorial runs inside a popup. Entering subscribes to the manager's completion
 * event, which closes the popup, then sets a 3-by-1 board, starts a tutorial game and flags it as
 * first when tutorialCount is zero or less. Leaving unsubscribes and calls DeleteEvent.
 */
using UnityEngine;

public class TutorialPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;
	public TutorialManager tutorialManager;

	void Start()
	{
		CheckInspectorMember();
	}

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
		// The matching unsubscribe in OnLeavePopup matters, because otherwise repeated entries
		// would stack handlers and close the popup more than once.
		tutorialManager.OnCompleteTutorial += OnCompletedTutorial;

		bool first = GameData.BlockNormalMode.tutorialCount <= 0;
		tutorialManager.InitTutorial();
		tutorialManager.BOARD_SIZE = new Point(3, 1);
		tutorialManager.NewGameForTutorial();
		tutorialManager.isFirst = first;
	}

	public void OnLeavePopup()
	{
		tutorialManager.OnCompleteTutorial -= OnCompletedTutorial;
		tutorialManager.DeleteEvent();
	}

	void OnEscape()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("TutorialPopup");
	}

	void OnClickRotate()
	{
		tutorialManager.RotateBlock();
	}

	void OnCompletedTutorial()
	{
		Scene.ClosePopup("TutorialPopup");
	}

	void CheckInspectorMember()
	{
		PriveLio.Diagnostics.Debugger.Assert(cam != null, "TutorialPopupHandler.cam");
		PriveLio.Diagnostics.Debugger.Assert(curtain != null, "TutorialPopupHandler.curtain");
		PriveLio.Diagnostics.Debugger.Assert(tutorialManager != null, "TutorialPopupHandler.tutorialManager");
	}
}
