/*
 * Callbacks that receive the scroll page, the page object and its index when a page changes or
 * updates.
 */
using UnityEngine;

public interface IScrollPage
{
	void OnChangedPage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex);
	void OnUpdatePage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex);
}
