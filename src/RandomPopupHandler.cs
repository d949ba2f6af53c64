/*
 * Remembers which box GameObject was last clicked; the popup has no other behaviour.
 */
using PriveLio;
using UnityEngine;

public class RandomPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {

	// REAL GAMING VARIABLES
	GameObject selectedBox;
	int rewardCoins = 0;

	public void DoDataExchange() {}

	public void OnEnterPopup( object param ) {
	}

	public void OnLeavePopup() {
	}

	void OnClickBox(tk2dUIItem box)
	{
		selectedBox = box.gameObject;
	}
}
