/*
 * Popup handler contract with an enter call taking an untyped parameter, and a leave call.
 */
using UnityEngine;

public interface IPopupWnd : IHandlerBase
{
	void OnEnterPopup(object param);
	void OnLeavePopup();
}
