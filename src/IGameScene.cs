/*
 * Scene handler contract with an enter call taking an untyped parameter, and a leave call.
 */
using UnityEngine;

public interface IGameScene : IHandlerBase
{
	void OnEnterScene(object param);
	void OnLeaveScene();
}
