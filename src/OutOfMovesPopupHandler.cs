/*
 * Plays the out-of-moves sound and closes itself after 2 seconds unless the player closes it
 * first.
 */
using System.Collections;
using UnityEngine;
using PriveLio.Diagnostics;

public class OutOfMovesPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	[SerializeField] private Camera cam;
	[SerializeField] private GameObject curtain;

    /// <summary>
    /// Holds the pending auto-close and is null once it has run or been stopped. A manual close
    /// therefore stops it, so ClosePopup is not called a second time by the timer.
    /// </summary>
    private Coroutine coroutineClosePopup;

	#region IHandlerBase Members
	public void DoDataExchange()
	{
	}
	#endregion


	#region IPopupWnd Members
	public void OnEnterPopup(object param)
	{
        BMSoundHelper.Play("se_outofmoves");

        coroutineClosePopup = StartCoroutine(coClosePopup());
	}

	public void OnLeavePopup()
	{
	}
	#endregion

    IEnumerator coClosePopup()
    {
        yield return new WaitForSeconds(2.0f);
        coroutineClosePopup = null;
        Scene.ClosePopup("OutOfMovesPopup");
    }

	void OnClickClose()
	{
		BMSoundHelper.Play("button");

        if (coroutineClosePopup != null)
        {
            StopCoroutine(coroutineClosePopup);
            coroutineClosePopup = null;
        }

        Scene.ClosePopup("OutOfMovesPopup");
	}

    void OnEscape()
    {
        BMSoundHelper.Play("button");

        if (coroutineClosePopup != null)
        {
            StopCoroutine(coroutineClosePopup);
            coroutineClosePopup = null;
        }

        Scene.ClosePopup("OutOfMovesPopup");
    }
    
}
