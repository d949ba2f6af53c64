/*
 * A pooled block made of tiles in a row, which the player can snap onto the board and rotate in
 * 60-degree steps. GenerateBlock takes tiles from BMPool and centres them on the block's origin.
 * The rotation field tracks the current step next to the transform's angle, and
 * GetSnapTargetPosition uses it with offset to find where the block should land. Tweens are keyed
 * by the instance id so that a new animation can complete or kill an older one.
 */
using UnityEngine;
using System.Collections.Generic;
using Make7Data;
using PriveLio;
using PriveLio.Diagnostics;
using Holoville.HOTween;
using System;

public class Block : BMRecycler
{
    public float scale = 1f;

    public enum ROTATION
    {
        A0=0,
        A60=1,
        A120=2,
        A180=3,
        A240=4,
        A300=5,
        MAX=6
    }

    /// <summary>
    /// Z angle for each ROTATION index. Read modulo 360 these are 0, -60, -120, -180, -240 and
    /// -300, so each step turns the block a further 60 degrees clockwise.
    /// </summary>
    int[] degreeRotation = new int[]{ 0, -60, 240, 180, 120, 60 };

    List<BlockTile> tiles = new List<BlockTile>();
    
    float offset = 0;

    //dynamic params
    bool isSnapping = false;
    bool isRotating = false;
    ROTATION rotation = ROTATION.A0;
    bool canRotate = false;

    public Transform Indicator;

    public Vector3 indicatorScale = Vector3.one;

    private int Id;

    //getter
    public int GetRotation {
		get { return (int)rotation; }
	}

    public bool IsSnapping
    {
        get { return isSnapping; }
    }

    public bool IsRotating
    {
        get { return isRotating; }
    }

    public bool CanRotate
    {
        get { return canRotate; }
    }

    public List<BlockTile> Tiles
    {
        get { return tiles; }

    }

    public int GetId
    {
        get { return Id; }
    }

    public void GenerateBlock(int id, Tile.TYPE[] _types, float ratio)
    {
        this.Id = id;

        tiles.Clear();

		rotation = ROTATION.A0;

        // Half the row length. Three tiles give offset = TILE_WIDTH and tile x positions of -W, 0
        // and W, so the row is centred.
        offset = (_types.Length - 1) * ConstData.TILE_WIDTH * 0.5f;

        for (int i = 0; i < _types.Length; ++i)
        {
            BlockTile blockTile = BMPool.GetItem<BlockTile>("BlockTile", transform);
            blockTile.transform.localPosition = new Vector3(ConstData.TILE_WIDTH * i - offset, 0f, 0f);
            blockTile.transform.localScale = Vector3.one;
            blockTile.transform.rotation = Quaternion.identity;
            blockTile.SetTile(_types[i], false);
            blockTile.ActiveDropShadow(false);
            tiles.Add(blockTile);
        }

        scale = 1f;

        indicatorScale = Vector3.one * 0.44f;

        Indicator.localScale = indicatorScale;
    }

    #region Animation Callback

    public Tweener SnapTo(Vector3 pos, bool success)
    {
        isSnapping = true;
        
        // The target is computed from the current rotation before the tween starts. Colliders are
        // turned back on only when the snap ends.
        Vector3 position = GetSnapTargetPosition(pos, success);

        TweenParms tp = new TweenParms().Prop("position", position).IntId(transform.GetInstanceID())
                                        .Ease(EaseType.EaseOutQuad)
                                        .OnComplete(() => {
                                            isSnapping = false;
                                            SetEnableChildCollider(true);
                                        });
        
        return HOTween.To(transform, 0.2f, tp);
    }

    public void AnimateRotateIndicator( bool _needRotate )
    {
        canRotate = _needRotate;
            
        // The string id is kept apart from the int instance id used by the snap and rotate tweens,
        // so killing the indicator spin leaves them running.
        string tweenId = string.Format( "{0}_rotation", transform.GetInstanceID() );

        if ( _needRotate == false )
        {
            Indicator.localScale = Vector3.zero;
            HOTween.Kill( tweenId );
        }
        else
        {
            Indicator.localScale = indicatorScale;

            // The indicator turns -360 degrees every 10 s and restarts forever until it is killed.
            Holoville.HOTween.Plugins.PlugQuaternion pq = new Holoville.HOTween.Plugins.PlugQuaternion( new Vector3( 0f, 0f, -360f ), EaseType.Linear, true ).Beyond360();
            
            TweenParms tp = new TweenParms().Prop( "localRotation", pq ).Loops( -1, LoopType.Restart ).Id(tweenId);
            HOTween.To(Indicator, 10, tp);
        }
    }

    public void ActiveIndicatorWithScaleAnimation( bool _active )
    {
        string tweenId = string.Format( "{0}_scale", transform.GetInstanceID() );

        // Completing the prior scale tween stops quick toggles from fighting each other.
        HOTween.Complete( tweenId );

        Vector3 endScale = _active ? indicatorScale : Vector3.zero;
        
        TweenParms tp = new TweenParms().Prop( "localScale", endScale ).Id( tweenId ).Ease( EaseType.EaseOutQuad );
        
        HOTween.To( Indicator, 0.1f, tp );
    }

    #endregion

    #region  Rotation

    public void RandomRotateZ60()
    {
        // The integer Range excludes its maximum, so index is 0 to 5, which is a valid ROTATION.
        int index = UnityEngine.Random.Range( 0, degreeRotation.Length );

        transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, degreeRotation[index]));
        
        rotation = (ROTATION)index;

        foreach (BlockTile t in Tiles)
        {
            // Resetting world rotation keeps the tiles and their numbers upright whatever the
            // block angle is.
            t.transform.rotation = Quaternion.identity;
            t.numberText.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
        }
    }
    
	public void RandomRotateZ60( int[] range)
	{
		// Range must be non-empty and hold ROTATION indices 0 to 5.
		int index = UnityEngine.Random.Range( 0, range.Length );

		SetRotationZ60( range[index] );
	}

	public void SetRotationZ60( int rotInfo )
	{
		transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, degreeRotation[rotInfo]));
        
		rotation = (ROTATION)rotInfo;

		foreach (BlockTile t in Tiles)
		{
			t.transform.rotation = Quaternion.identity;
			t.numberText.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
		}
	}

    public void RotateZ60()
    {
        isRotating = true;

        int id = transform.GetInstanceID();

        HOTween.Complete(id);

        // eulerAngles.z lies in 0 to 360, so an angle of 300 becomes 240, one more clockwise step.
        int angle = Mathf.RoundToInt(transform.eulerAngles.z);
        angle -= 60;

        Holoville.HOTween.Plugins.PlugQuaternion pq = new Holoville.HOTween.Plugins.PlugQuaternion(new Vector3(0f, 0f, angle), EaseType.Linear, false).Beyond360();

        TweenParms tp = new TweenParms().Prop("localRotation", pq).IntId(id).OnComplete(() =>
        {
            isRotating = false;
        });

        HOTween.To(transform, 0.1f, tp);

        // The tiles counter-rotate back to identity so they stay upright, and each number text
        // tilts to -60 over 0.07 s and returns over the next 0.07 s.
        Sequence seq = new Sequence( new SequenceParms().OnComplete( OnCompleteRotateZ60 ) );

        tp = new TweenParms().Prop("rotation", Quaternion.identity).Ease(EaseType.Linear).IntId(id);

        foreach (BlockTile t in Tiles)
        {

            Debugger.Assert(t != null, "Block.RotateZ60 : blockTile is null");

			seq.Insert(0f, HOTween.To(t.transform, 0.1f, tp));

            TweenParms tw = new TweenParms().Prop("rotation",
                new Holoville.HOTween.Plugins.PlugQuaternion(new Vector3(0f, 0f, -60f), EaseType.Linear, false).Beyond360(false)).IntId(id);

            seq.Insert(0f, HOTween.To(t.numberText.transform, 0.07f, tw));

            tw = new TweenParms().Prop("rotation",
                new Holoville.HOTween.Plugins.PlugQuaternion(new Vector3(0f, 0f, 0f), EaseType.Linear, false).Beyond360(false)).IntId(id);

            seq.Insert(0.07f, HOTween.To(t.numberText.transform, 0.07f, tw));
        }

        seq.Play();

        int r = (int)rotation;
        // Repeat wraps the step: A300 (5) + 1 gives 0. The field updates at once, before the tween
        // finishes.
        r = (int)Mathf.Repeat(++r, (int)ROTATION.MAX);

        rotation = (ROTATION)r;
    }

    private void OnCompleteRotateZ60()
    {

    }

    #endregion

    public void SetEnableChildCollider(bool enable)
    {
        // By default GetComponentsInChildren finds colliders on this object and its active
        // children only.
        BoxCollider[] colliders = GetComponentsInChildren<BoxCollider>();
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = enable;
        }
    }

    public void ActiveTilesDropShadow(bool active)
    {        
        for (int i = 0; i < tiles.Count; ++i)
        {
            tiles[i].ActiveDropShadow(active);
        }
    }
    
    public void SetTilesAlpha(float a)
    {
	    for (int i = 0; i < this.Tiles.Count; ++i)
		{
			this.Tiles[i].SetTileAlpha(a);
		}
	}
	
	public void InitTilesScale()
	{
		transform.localScale = Vector3.one * scale;
	}

    public void Abandon()
    {
        // Tiles go back to the pool before the block that parents them.
        AbandonBlockTiles();
        BMPool.Abandon(gameObject);
    }


    public void AbandonBlockTiles()
    {
        for (int i = 0; i < tiles.Count; ++i)
            BMPool.Abandon(tiles[i].gameObject);
    }

    // 피벗 포지션 + 차이점 
    Vector3 GetSnapTargetPosition(Vector3 pos, bool success)
    {
        // With success false, pos is returned unchanged.
        Vector3 position = new Vector3(pos.x, pos.y, pos.z);

        float rad = 0;
        switch (rotation)
        {

            // At A0, the pivot moves along +x by the scaled half length.
            case ROTATION.A0: { position.x += success ? offset * scale : 0f; }
                break;

            case ROTATION.A60: { rad = Mathf.Deg2Rad * 60f; }
                break;

            case ROTATION.A120: { rad = Mathf.Deg2Rad * 120f; }
                break;

            case ROTATION.A180: { rad = Mathf.Deg2Rad * 180f; }
                break;

            case ROTATION.A240: { rad = Mathf.Deg2Rad * 240f; }
                break;

            case ROTATION.A300: { rad = Mathf.Deg2Rad * 300f; }
                break;

        }

        if (rotation != ROTATION.A0)
        {
            // The shift is the local +x offset turned by the block angle. At A60 with offset*scale
            // = 1 it gives x + 0.5 and y - 0.866; at A180 it gives x - 1.
            position.x += success ? Mathf.Cos(rad) * offset * scale : 0f;
            position.y -= success ? Mathf.Sin(rad) * offset * scale : 0f;
        }

        return position;
    }
} 
