/*
 * Builds the next candidate block for normal mode from one of four sources: random tile types, a
 * saved undo list, the saved previous block or the saved current block. All four paths end in
 * CreateBlock, which registers the new block with the block manager and makes it the current
 * block. An undo list is used only once: reading it clears it and saves, so the next
 * UpdateCandidateBlocks call draws randomly again.
 */
using System.Collections.Generic;
using UnityEngine;

public class NormalBlockManagerState : BlockManagerState
{
    public NormalBlockManagerState(BlockManager _bm)
    {
        this.bm = _bm;
    }
    
    /// <summary>
    /// Draws a tile count and random types, then redraws the types while the manager's check
    /// rejects them. In hard mode with more than six usable types, the check is
    /// IsExistCurrentBlock; otherwise it is IsStraightSameBlock. The count is fixed after the first
    /// draw, except in the case handled inside the loop.
    /// </summary>
    protected override List<Tile.TYPE> GetTileTypes(int tileCount)
    {
        List<Tile.TYPE> tt = new List<Tile.TYPE>();

        int count = bm.GetTileCountWithProbability(tileCount);
        tt = bm.GetRandomTileType(count);

        if (bm.isHardMode == true && bm.canUseTypes.Count > 6)
        {
            while (bm.IsExistCurrentBlock(count, tt) == true)
            {
                tt = bm.GetRandomTileType(count);
            }
        }
        else
        {
            while (bm.IsStraightSameBlock(count, tt) == true)
            {
                // When no repeats are allowed (max 0) or the run of identical blocks has passed
                // the limit, and the usable types are exactly two ending in NO2, the count is
                // redrawn with argument 1. Otherwise only the types are redrawn.
                if (bm.maxSameBlockCount == 0 || bm.straightSameBlockCnt > bm.maxSameBlockCount)
                {
                    if (bm.canUseTypes.Count == 2 && bm.canUseTypes[bm.canUseTypes.Count - 1] == Tile.TYPE.NO2)
                    {
                        count = bm.GetTileCountWithProbability(1);
                    }
                }

                tt = bm.GetRandomTileType(count);
            }
        }
        
        return tt;
    }

    protected override List<Tile.TYPE> GetTileTypesByUndo(int tileCount)
    {
        List<Tile.TYPE> tt = new List<Tile.TYPE>();

        // Entries equal to 0 (Tile.TYPE.EMPTY) are skipped, so a stored array such as {2, 0} gives
        // a single-tile block of NO2.
        for (int i = 0; i < GameData.BlockNormalMode.undoNextBlock.Length; i++)
        {
            if (GameData.BlockNormalMode.undoNextBlock[i] != 0)
            {
                tt.Add((Tile.TYPE)GameData.BlockNormalMode.undoNextBlock[i]);
            }
        }

        // Clearing the list and saving ensures the undo block is consumed once, and
        // UpdateCandidateBlocks falls back to random generation afterwards.
        GameData.BlockNormalMode.undoNextBlock = null;
        GameData.SaveBlock();
        
        return tt;
    }

    protected override void GetTileTypesByPrev(ref List<Tile.TYPE> tt, int index)
    {
        // As with the undo list, zero entries are dropped. The result is appended to the caller's
        // list, so that list should start empty.
        for (int i = 0; i < GameData.BlockNormalMode.prevBlock.Length; i++)
        {
            if (GameData.BlockNormalMode.prevBlock[i] != 0)
            {
                tt.Add((Tile.TYPE)GameData.BlockNormalMode.prevBlock[i]);
            }
        }
    }

    protected override void GetTileTypesBySaved(ref List<Tile.TYPE> tt, int index)
    {
        for (int i = 0; i < GameData.BlockNormalMode.currentBlock.Length; i++)
        {
            if (GameData.BlockNormalMode.currentBlock[i] != 0)
            {
                tt.Add((Tile.TYPE)GameData.BlockNormalMode.currentBlock[i]);
            }
        }
    }

    /// <summary>
    /// The presence of an undo list (non-null) decides the source, so a pending undo always takes
    /// precedence over random generation.
    /// </summary>
    public override void UpdateCandidateBlocks(int tileCount)
    {
        if (GameData.BlockNormalMode.undoNextBlock == null)
        {
            CreateBlock(GetTileTypes(tileCount));
        }
        else
        {
            CreateBlock(GetTileTypesByUndo(tileCount));
        }
    }

    public override void UpdateCandidateBlocksByPrev()
    {
        List<Tile.TYPE> tt = new List<Tile.TYPE>();
        GetTileTypesByPrev(ref tt, 0);
        
        CreateBlock(tt);
        tt.Clear();
    }

    public override void UpdateCandidateBlocksBySaved()
    {
        List<Tile.TYPE> tt = new List<Tile.TYPE>();
        GetTileTypesBySaved(ref tt, 0);
        
        CreateBlock(tt);
        tt.Clear();
    }

    public override void UpdateCandidateBlocksByTrash(int id)
    {
        // The scan runs from the end and stops at the first match, so only the last block with
        // this id is removed before the replacement is created.
        for (int i = bm.blocks.Count - 1; i >= 0; i--)
        {
            if (bm.blocks[i].GetId == id)
            {
                bm.blocks.RemoveAt(i);
                break;
            }
        }
        
        CreateBlock(GetTileTypesByTrash());
    }

    /// <summary>
    /// Spawns the block at local (0, 0, -3), scaled by the board ratio, with its colliders on so it
    /// can be picked up. It is then appended to the blocks list and made current.
    /// </summary>
    private void CreateBlock(List<Tile.TYPE> tt)
    {
        Block b = bm.GetDefaultBlock();
        b.transform.localPosition = new Vector3(0, 0, -3f);
        b.GenerateBlock(0, tt.ToArray(), bm.board.boardRatio);
        // The rotate indicator animates only for blocks of two or more tiles; a single tile has
        // nothing to rotate.
        b.AnimateRotateIndicator(b.Tiles.Count >= 2);
        b.SetEnableChildCollider(true);
        
        bm.blocks.Add(b);
        bm.currentBlock = b;
    }
}
