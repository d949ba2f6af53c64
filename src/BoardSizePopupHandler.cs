/*
 * Lets the player pick a board size and closes itself, handing the choice back as the string "3",
 * "4" or "5" taken from the clicked item's name.
 */
using UnityEngine;
using PriveLio;

public class BoardSizePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;
	
	public void DoDataExchange()
	{
	}
	
	public void OnEnterPopup(object param)
	{
	}

	public void OnLeavePopup()
	{
	}
	
	/// <summary>
	/// An item with any other name leaves the popup open.
	/// </summary>
	void OnClickSize(tk2dUIItem item)
	{
		if (item.name == "Size3")
		{
			Scene.ClosePopup("BoardSizePopup", "3");
		}
		else if (item.name == "Size4")
		{
			Scene.ClosePopup("BoardSizePopup", "4");
		}
		else if (item.name == "Size5")
		{
			Scene.ClosePopup("BoardSizePopup", "5");
		}
	}
}
