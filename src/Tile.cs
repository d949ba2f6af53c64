/*
 * Draws one puzzle tile from its TYPE: the colored image, the number text and the optional S and
 * background objects are switched on or off to match the value. Number is the enum's integer
 * value, so NO1 to NO6 map to 1 to 6 and S to 7.
 */
using System;

using UnityEngine;

public class Tile : BMRecycler {

    public const float GAP = 3.5f;

    public enum TYPE
    {
        HIDDEN = -1,
        EMPTY = 0,
        NO1 = 1,
        NO2 = 2,
        NO3 = 3,
        NO4 = 4,
        NO5 = 5,
        NO6 = 6,
        S = 7,
        MAX = 8
    }
    
    public GameObject tile7;
    public tk2dSprite tileImg;
    public tk2dSprite bg;
    public TextMesh numberText;
    public TYPE Type { get; protected set; }

    public int Number { get { return (int)Type; } }

    public virtual void SetTile(TYPE _type, bool isEffectFor = false)
    {
        Type = _type;

        // The colored image shows for every type except EMPTY, HIDDEN and S. S uses the separate
        // tile7 object instead, when that object is assigned.
        tileImg.gameObject.SetActive(_type != TYPE.EMPTY && _type != TYPE.HIDDEN && _type != TYPE.S);
        if (tile7 != null)
            tile7.SetActive(_type == TYPE.S);
        // Only values 1 to 6 get a number, so S (7) and the empty or hidden types show blank text.
        numberText.text = Number > 0 && Number < 7 ? Number.ToString() : string.Empty;

        // Effect copies keep their current scale. Regular tiles are reset to the shared sprite
        // scale.
        if (!isEffectFor)
            transform.localScale = Vector3.one * ConstData.TILE_SPRITE_SCALE;

        if (_type != TYPE.EMPTY && _type != TYPE.HIDDEN && _type != TYPE.S)
        {
            // Colors are indexed from zero, so NO1 uses colors[0] and NO6 uses colors[5].
            tileImg.color = ConstData.colors[(int)Type-1];
        }

        if (_type == TYPE.HIDDEN)
        {
            if (bg != null)
            {
                bg.gameObject.SetActive(false);
            }
        }

        if (Number > 0 && Number < 7)
        {
            numberText.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Only the image's alpha changes; the number text and background keep their own.
    /// </summary>
    public void SetTileAlpha(float a)
    {
        Color col = tileImg.color;
        col.a = a;
        tileImg.color = col;
    }
}
