/*
 * Adds a per-level update callback that returns an enable flag through out.
 */
using UnityEngine;

public interface IScrollLevel : IScrollPage
{
	void OnUpdateLevel(tk2dUIScrollPage scrollPage, GameObject level, int pageIndex, int levelIndex, out bool enable);
}
