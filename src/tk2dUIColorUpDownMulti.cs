/*
 * Forwards the press and release events of the required tk2dUIItem to every listed color item, so
 * one button can recolor several parts.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dUIItem))]
public class tk2dUIColorUpDownMulti : MonoBehaviour
{
    public tk2dUIColorUpDownItem[] upDownItems;

	private void Start ()
    {
        tk2dUIItem uiItem = GetComponent<tk2dUIItem>();

        // The handlers are subscribed in Start, so presses that happen before then are not
        // forwarded.
        uiItem.OnDownUIItem += OnDown;
        uiItem.OnUpUIItem += OnUp;
	}

    private void OnDown(tk2dUIItem item)
    {
        foreach (tk2dUIColorUpDownItem upDownItem in upDownItems)
            upDownItem.Down();
    }

    private void OnUp(tk2dUIItem item)
    {
        foreach (tk2dUIColorUpDownItem upDownItem in upDownItems)
            upDownItem.Up();
    }
}
