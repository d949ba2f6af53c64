/*
 * Overlay handler contract with an enter call taking an untyped parameter, and a leave call.
 */
using UnityEngine;

public interface IUIOverlay : IHandlerBase
{
	void OnEnterUIOveray(object param);
	void OnLeaveUIOveray();
}
