/*
 * Base for scripted tutorials built on Make7 board logic. It handles dragging a block with shadow
 * previews, placing it, and running merges, and it animates a hint finger. Subclasses supply the
 * pick-up position, the mouse hooks and ProcessTutorial, which runs after all merges from a
 * placement are done. coPlaceBlock keeps Scene locked from its start until ProcessTutorial
 * returns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using PriveLio;
using PriveLio.Diagnostics;

public class BaseTutorialManager : Make7 
{
    /// <summary>
    /// A connected group needs three or more same-number tiles to merge.
    /// </summary>
    protected const int CAN_MERGE_MIN_COUNT = 3;
    protected const int SCORE_MULTIPLY = 1;

    public tk2dSprite finger;
    public tk2dTextMesh tapText;
    public tk2dTextMesh desc;

    protected Sequence seq;
    protected bool isFirstTap = false;
    protected Vector3 fingerStartPos;
    
    protected virtual void OnUpMouse() { }
    protected virtual void OnDownMouse(Block block) { }
    
    protected virtual void OnDragMouse()
    {
        if (selectedBlock == null) return;

        // A rotatable block stays put until the pointer moves at least BLOCK_MOVE_MIN_DISTANCE
        // from where the touch began. Shorter drags return here, without moving it or showing
        // shadows.
        if ( selectedBlock.CanRotate && !didEscapeFromRotateArea )
        {
            float dist = Vector2.Distance( touchBeginPos, cam.ScreenToWorldPoint( Input.mousePosition ) );
            if ( dist >= BLOCK_MOVE_MIN_DISTANCE )
            {
                didEscapeFromRotateArea = true;
                blockManager.RotateAreaSetActive( false );
                selectedBlock.ActiveIndicatorWithScaleAnimation( false );
            }
            else
            {
                return;
            }
        }
        
        // The base returns Vector3.zero, so a subclass must override this to place the dragged
        // block anywhere useful.
        Vector3 pickupPos = GetSelectedBlockPickUpPos();
        
        selectedBlock.transform.position = pickupPos;
        
        board.HideAllShadows();
        
        // Null means at least one tile is off the board or on a tile that cannot take a block, so
        // no shadows are shown.
        List<BoardTile> boardTiles = CheckTargetBoardTile(selectedBlock);
        
        if( boardTiles == null ) return;
            
        for(int i = 0; i < boardTiles.Count; ++i)
        {
            // Index i matches because CheckTargetBoardTile adds board tiles in the block's tile
            // order.
            boardTiles[i].ShowShadow(selectedBlock.Tiles[i]);
        }
    }
    
    protected virtual void ProcessTutorial() { }
    
    protected virtual Vector3 GetSelectedBlockPickUpPos()
    {
        return Vector3.zero;
    }

    override protected IEnumerator coPlaceBlock( List<BoardTile> targetTiles )
    {
		Debugger.Assert( targetTiles != null, "coPlaceBlock : parameter targetTiles is null" );
        
	    Scene.Lock();
		    
		selectedBlock.ActiveTilesDropShadow( false );
		board.HideAllShadows();

        HOTween.Kill( finger.transform );

        finger.transform.position = fingerStartPos;
        finger.gameObject.SetActive( false );

        BMSoundHelper.Play( "block_put" );
        // This step relies on targetTiles still being in block-tile order, so it must run before
        // the sort below.
        for (int i = 0; i < targetTiles.Count; ++i)
            targetTiles[i].PlaceBlock(selectedBlock.Tiles[i].Type);
        
	    selectedBlock.Abandon();
	    selectedBlock = null;

	    // Sorting by Number puts tiles of the same type next to each other when their numbers
	    // follow their types, which the check below relies on.
	    targetTiles.Sort((a, b)=> a.Number.CompareTo(b.Number));

	    List<MergedTypeCount> mergedInfos = new List<MergedTypeCount>();


	    bool isFinal = false;

	    for (int i = 0; i < targetTiles.Count; ++i)
	    {
		    // Among neighbouring tiles of the same type, only the last one starts a merge search,
		    // so one group is not merged twice.
		    bool isBiggestTileNum = i >= targetTiles.Count - 1;
			    
		    if (!isBiggestTileNum)
		    {
			    bool isSameNumWithNextTile = targetTiles[i].Type == targetTiles[i + 1].Type;
				    
			    if (isSameNumWithNextTile) 
			        continue;
		    }
				    
		    if (targetTiles[i].Type == Tile.TYPE.EMPTY) 
			    continue;
					    
		    List<MergedOrder> mergedOrders = new List<MergedOrder>();
		    mergedOrders.Add(new MergedOrder(null, targetTiles[i], 0));
			    
		    mergedOrders = GetConnectedTileWithSameNumber(targetTiles[i], mergedOrders, -1);

		    // Once i reaches 1, isFinal stays true for every later merge.
		    if (i == 1) 
			    isFinal = true;

		    if (mergedOrders.Count >= CAN_MERGE_MIN_COUNT)
		    {
			    mergedInfos.Add(new MergedTypeCount(mergedOrders[0].boardTile.Type, mergedOrders.Count));
			    // Combo counts the merges made so far in this placement, starting at 0.
			    int combo = mergedInfos.Count - 1;

			    yield return StartCoroutine(coMergeTiles(mergedOrders, targetTiles[i], isFinal, combo));
			    // Stepping back makes the loop examine the same tile again after coMergeTiles
			    // finishes, so follow-on merges from one placement are also run.
			    i--;
		    }
	    }

        ProcessTutorial();

        Scene.Unlock();
    }
    
    protected ConstData.DIR GetDirectionByPT( Point fromP, Point toP )
    {
        // The helper is chosen by the parity of fromP.y: even rows go to GetDirectionInOdd, and
        // odd rows go to GetDirectionInEven.
        if (fromP.y % 2 == 0) return GetDirectionInOdd(fromP, toP);
        return GetDirectionInEven(fromP, toP);
    }

    override protected List<BoardTile> CheckTargetBoardTile(Block b)
    {
	    List<BoardTile> boardTiles = new List<BoardTile>();

	    // Reads selectedBlock, not the parameter b. Returns null as soon as any tile fails, so a
	    // partial list is never returned.
	    for (int i = 0; i < selectedBlock.Tiles.Count; ++i)
	    {
		    BoardTile t = board.GetTileByPos(selectedBlock.Tiles[i].transform.position);
				    
		    if (t == null) 
			    return null;

		    if (t.CanPlaceBlock == false) 
			    return null;
							
		    boardTiles.Add(t);
	    }

	    return boardTiles;
    }
    
    public void AnimateMoveFinger( Vector3 targetPos )
    {
        HOTween.Kill( finger.transform );

        finger.transform.position = fingerStartPos;
        
        targetPos.z = fingerStartPos.z;
        
        // Loops(-1) repeats the move forever until the next Kill on the finger.
        TweenParms tp = new TweenParms().Prop( "position", targetPos ).Loops( -1 ).Ease( EaseType.EaseInOutQuad );
        HOTween.To( finger.transform, 1f, tp );
    }

    public void AnimateTapFinger()
    {
        HOTween.Kill( finger.transform );

        finger.transform.position = fingerStartPos;
        // The tap hint pulses the scale from 1.2 down to 0.8 in a loop.
        finger.transform.localScale = Vector3.one * 1.2f;

        Vector3 endScale = Vector3.one * 0.8f;

        TweenParms tp = new TweenParms().Prop( "localScale", endScale ).Loops( -1 ).Ease( EaseType.EaseInOutQuad );
        HOTween.To( finger.transform, 1f, tp );
    }
}
