/*
 * Computes layout sizes from the scene camera: the ad banner's height in world units plus a
 * millimetre margin, and a board scale that fits a board of given world size into the screen. The
 * usable height is the screen extents minus the banner and the fixed top and bottom bands. Both
 * ratio methods take the smaller of the width-based and height-based scales and differ only in how
 * much screen width they allow.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;


public static class CommonFunc
{
    /// <summary>
    /// Converts both the banner's pixel height and `_offsetMilli` to world lengths with the same
    /// camera, falling back to `Camera.main` when `Scene.SceneCamera` is null.
    /// </summary>
    public static float GetBannerHeightInWorld(float _offsetMilli)
    {
        Camera cam = Scene.SceneCamera;
        if (cam == null)
        {
            Debug.Log("camera not found. use mainCamera");
            cam = Camera.main;
            Debugger.Assert(cam != null, "mainCamera is null");
            // The banner height comes back as 0 only when there is no main camera either.
            if (cam == null)
                return 0.0f;
        }
        float addLength = BMTool.ConvertMillimeterToWorldLength(cam, _offsetMilli);

        float bannerPixels = AdManagerV3.GetBannerHeightInPixel();
		return BMTool.ConvertPixelToWorldLength(cam, bannerPixels) + addLength;
    }

    /// <summary>
    /// Example: extents 10x20, banner 1, board 8x9. Available height is 20-1-2.5-5 = 11.5, so
    /// ratioByHeight is 11.5/9 ≈ 1.278 and ratioByWidth is 10/8 = 1.25 (9/8 = 1.125 in BOMB mode).
    /// The smaller ratio wins, so the board fits in both directions.
    /// </summary>
    public static float GetBoardRatio(float boardWidth, float boardHeight, float bannerHeight)
    {
        Camera cam = Scene.SceneCamera;
        // The scene camera must carry a `tk2dCamera` component, whose `ScreenExtents` supply the
        // screen size.
        tk2dCamera tk2dcam = cam.gameObject.GetComponent("tk2dCamera") as tk2dCamera;
        Rect extents = tk2dcam.ScreenExtents;

        float usableHeight = extents.height;
        float usableWidth = extents.width;
        if (GameData.GameMode == GAME_MODE.BOMB)
        {
            usableWidth = extents.width * 0.9f;
        }

        float boardAvailableHeight = usableHeight - bannerHeight - ConstData.PLAY_TOP_HEIGHT - ConstData.PLAY_BOTTOM_HEIGHT;
        float ratioByWidth = usableWidth / boardWidth;
        float ratioByHeight = boardAvailableHeight / boardHeight;

        float resultBoardRatio = 1.0f;
        if (ratioByWidth > ratioByHeight) resultBoardRatio = ratioByHeight;
        else resultBoardRatio = ratioByWidth;

        return resultBoardRatio;
    }

    /// <summary>
    /// Width share depends only on `sizeX`, not game mode: 3 gives 0.55 of the extents, 2 gives
    /// 0.35 and any other value 0.9.
    /// </summary>
    public static float GetBoardRatioForTutorial(float boardWidth, float boardHeight, float bannerHeight, int sizeX)
    {
        Camera cam = Scene.SceneCamera;
        tk2dCamera tk2dcam = cam.gameObject.GetComponent("tk2dCamera") as tk2dCamera;
        Rect extents = tk2dcam.ScreenExtents;

        float usableHeight = extents.height;
        float usableWidth = extents.width * 0.9f;
        if (sizeX == 3)
            usableWidth = extents.width * 0.55f;
        else if (sizeX == 2)
            usableWidth = extents.width * 0.35f;

        float boardAvailableHeight = usableHeight - bannerHeight - ConstData.PLAY_TOP_HEIGHT - ConstData.PLAY_BOTTOM_HEIGHT;
        float ratioByWidth = usableWidth / boardWidth;
        float ratioByHeight = boardAvailableHeight / boardHeight;

        float resultBoardRatio = 1.0f;
        if (ratioByWidth > ratioByHeight) resultBoardRatio = ratioByHeight;
        else resultBoardRatio = ratioByWidth;

        return resultBoardRatio;
    }

}
