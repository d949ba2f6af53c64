/*
 * Pages through help content with a tk2dUIScrollPage and keeps only the visible HelpPage animated.
 * The scroll view reports page changes through OnChangedPage, entering starts the current page,
 * and leaving stops it.
 */
using UnityEngine;
using PriveLio.Diagnostics;

public class HelpPopupHandler : MonoBehaviour, IScrollPage, IHandlerBase, IPopupWnd
{
	[SerializeField] private Camera cam;
	[SerializeField] private GameObject curtain;

	public tk2dUIScrollPage scrollPage;
    public HelpPage[] ContentPages;
    /// <summary>
    /// Null until the first OnEnterPopup jumps to page 0. Later entries resume the last page shown.
    /// </summary>
    private HelpPage currentPage;

    public GameObject desc2;

    #region IHandlerBase Members
    public void DoDataExchange()
	{
	}
	#endregion


	#region IPopupWnd Members
	public void OnEnterPopup(object param)
	{
        if(currentPage == null)
        {
            scrollPage.ChangePage(0, false, 0.5f);
            currentPage = ContentPages[0];
        }

        if (currentPage != null)
        {
            currentPage.StartAnimation();
        }
    }

    public void OnLeavePopup()
	{
        if (currentPage != null)
        {
            currentPage.StopAnimation();
        }
    }
    #endregion

    /// <summary>
    /// Needs currentPage already set by OnEnterPopup, and pageIndex must follow the order of
    /// ContentPages. desc2 is hidden on index 3, the fourth page, and shown on every other page.
    /// </summary>
    public void OnChangedPage( tk2dUIScrollPage scrollPage, GameObject page, int pageIndex )
    {
        currentPage.StopAnimation();
        currentPage = ContentPages[pageIndex];
        currentPage.StartAnimation();
        if (pageIndex == 3)
        {
            desc2.SetActive(false);
        }
        else
        {
            desc2.SetActive(true);
        }
    }
    public void OnUpdatePage( tk2dUIScrollPage scrollPage, GameObject page, int pageIndex ) { }


    void OnClickClose()
    {
        BMSoundHelper.Play("button");
        Scene.ClosePopup("HelpPopup");
    }

    void OnClickOK()
    {
        BMSoundHelper.Play("button");
        Scene.ClosePopup("HelpPopup" );
    }

    void OnEscape()
    {
        BMSoundHelper.Play("button");
        Scene.ClosePopup("HelpPopup" );
    }
}
