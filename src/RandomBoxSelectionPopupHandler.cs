/*
 * Lets the player pick a box and closes the popup with the picked box's index.
 */
using PriveLio;
using UnityEngine;

public class RandomBoxSelectionPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {

	// REAL GAMING VARIABLES
	GameObject selectedBox;
	int rewardCoins = 0;

	public void DoDataExchange() {}

	public void OnEnterPopup( object param ) {
	}

	public void OnLeavePopup() {
	}

	void OnClickSelectBox(tk2dUIItem box)
	{
		// The clicked item's GameObject name must be an integer, or int.Parse throws
		// FormatException.
		object result = int.Parse(box.name);
		BMSoundHelper.Play("button");
		Scene.ClosePopup( "RandomBoxSelectionPopup", result );
	}
}
