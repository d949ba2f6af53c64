/*
 * Base contract for scene, popup and overlay handlers, with a single DoDataExchange method.
 */
using UnityEngine;

public interface IHandlerBase
{
	void DoDataExchange();
}
