/*
 * A first-in, first-out queue of overlays shown one at a time. Process shows the head when the
 * queue is available and nothing is open, and CloseOverlay drops the head so the next Process
 * shows the following one.
 */
using System.Collections.Generic;
using UnityEngine;

public static class OverlayQue
{
    private class OverlayInfo
    {
        public string name;
        public object param;

        public OverlayInfo(string _name, object _param)
        {
            name = _name;
            param = _param;
        }
    }

    public static bool isOpenedOverlay = false;

    private static List<OverlayInfo> overlayInfos = new List<OverlayInfo>();
    public static event System.Action<bool, string> onOverlayAction;

    public static bool available = true;

    public static void ResetOverlays()
    {
        overlayInfos = new List<OverlayInfo>();
    }

    public static void Add(string overlayName, object param=null)
    {
        overlayInfos.Add(new OverlayInfo(overlayName, param));
    }

    public static void CloseOverlay(string overlayName)
    {
        // Always removes the head, whatever name is passed; on an empty queue, RemoveAt throws.
        overlayInfos.RemoveAt(0);
        isOpenedOverlay = false;
        Scene.CloseOverlay(overlayName);
    }

    public static void Process()
    {
        if (!available)
            return;

        if (isOpenedOverlay)
            return;

        if(overlayInfos.Count > 0)
        {
            if(onOverlayAction != null)
                onOverlayAction(true, overlayInfos[0].name);
            // The entry stays at the head while it is shown; only CloseOverlay removes it.
            Scene.ShowOverlay(overlayInfos[0].name, overlayInfos[0].param);
            isOpenedOverlay = true;
        }
    }
}
