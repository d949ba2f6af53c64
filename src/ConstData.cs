/*
 * Holds shared layout constants in world units for tiles and the play area, a seven-entry colour
 * table, and the `DIR` enum of six directions.
 */
using UnityEngine;


public static class ConstData
{
    public const float TILE_WIDTH = 0.866f;
    public const float TILE_HEIGHT = 1;
    public const float TILE_SPRITE_SCALE = 0.44f;
    public const float TILE_SCALE_FOR_SIZE3 = 2.6f;
    public const float TILE_SCALE_FOR_SIZE4 = 2.1f;
    public const float TILE_SCALE_FOR_SIZE5 = 1.65f;
    /// <summary>
    /// `CommonFunc` subtracts the top and bottom bands from the screen height before fitting the
    /// board.
    /// </summary>
    public const float PLAY_TOP_HEIGHT = 2.5f;
    public const float PLAY_BOTTOM_HEIGHT = 5f;

    public static Color[] colors = { new Color(0.51f, 0.24f, 0.6f),
                                     new Color(0.95f, 0.47f, 0.17f),
                                     new Color(0.93f, 0.3f, 0.37f),
                                     new Color(0.12f, 0.66f, 0.87f),
                                     new Color(0.00f, 0.75f, 0.69f),
                                     new Color(0.95f, 0.77f, 0.18f),
                                     new Color(1, 1, 1) };
    public enum DIR
    {
        RU,
        R,
        RD,
        LD,
        L,
        LU,
        /// <summary>
        /// `MAX` follows the six directions, so its value is 6 and can size per-direction arrays.
        /// </summary>
        MAX
    }

}
