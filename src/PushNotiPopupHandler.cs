/*
 * Shows a pushed message that grants coins, then marks it used through ControlCenter.UseMessage
 * once its text is set.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;


public class PushNotiPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
    [SerializeField] private Camera cam;
    [SerializeField] private GameObject curtain;

    public TextMesh desc;
    public tk2dTextMesh amount;

    #region IHandlerBase Members
    public void DoDataExchange()
    {
    }
    #endregion


    #region IPopupWnd Members
    public void OnEnterPopup(object param)
    {
        Debugger.Assert(desc != null);
        Debugger.Assert(amount != null);
        
        // param must be a ControlCenter.Msg or the cast throws. Its desc is URL-escaped, so "%20"
        // becomes a space, and an amount of 100 reads "100 Coins!".
        string message = WWW.UnEscapeURL(((ControlCenter.Msg)param).desc);
        desc.text = string.Format("{0}", message);

        amount.text = string.Format("{0} Coins!", ((ControlCenter.Msg)param).amount);

        ControlCenter.UseMessage((ControlCenter.Msg)param);
    }

    public void OnLeavePopup()
    {
    }
    #endregion


    void OnEscape()
    {
        BMSoundHelper.Play("button");
        Scene.ClosePopup("PushNotiPopup");
    }

    void OnClickClose()
    {
        BMSoundHelper.Play("button");
        Scene.ClosePopup("PushNotiPopup");
    }

    void OnClickOK()
    {
        BMSoundHelper.Play("button");
        Scene.ClosePopup("PushNotiPopup");
    }
}
