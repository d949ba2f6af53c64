/*
 * Builds the bomb-mode candidate blocks for the block manager `bm` in one of three ways. It can
 * generate three fresh ones, restore them from the pair-encoded `prevBlock` or `currentBlock`
 * arrays in `GameData.BlockBombMode`, or replace a single trashed block. The restore paths fill a
 * tile list through the `GetTileTypesBy...` overrides, which skip zero entries. Each path takes a
 * default block from `bm`, places it in a row with spacing `TILE_WIDTH*1.3*boardRatio` and
 * generates it with its slot id. It shows the rotate indicator only for blocks of two or more
 * tiles, enables child colliders and appends the block to `bm.blocks`.
 */
using UnityEngine;
using System.Collections.Generic;

public class BombBlockManagerState : BlockManagerState
{
    public BombBlockManagerState(BlockManager _bm)
    {
        bm = _bm;
    }

    #region GetTileTypesBy....
    /// <summary>
    /// Reads one entry of the flat `prevBlock` array. Zero means no tile at that position and adds
    /// nothing; any other value is cast to a `Tile.TYPE` and appended to the caller's list.
    /// </summary>
    override protected void GetTileTypesByPrev(ref List<Tile.TYPE> tt, int index)
    {
        if (0 != GameData.BlockBombMode.prevBlock[index])
        {
            tt.Add((Tile.TYPE)GameData.BlockBombMode.prevBlock[index]);
        }
    }

    /// <summary>
    /// Same as `GetTileTypesByPrev`, but reads the saved `currentBlock` array.
    /// </summary>
    override protected void GetTileTypesBySaved(ref List<Tile.TYPE> tt, int index)
    {
        if (0 != GameData.BlockBombMode.currentBlock[index])
        {
            tt.Add((Tile.TYPE)GameData.BlockBombMode.currentBlock[index]);
        }
    }

    override protected List<Tile.TYPE> GetTileTypesByUndo(int tileCount)
    {
        return null;
    }
    #endregion GetTileTypesBy....

    #region UpdateCandidateBlocksBy...
    /// <summary>
    /// Generates three new candidates, animated into their slots. If more than three empty block
    /// tiles remain, each block's tile count comes from
    /// `bm.GetTileCountWithProbability(tileCount)`. Otherwise slot i uses `blockCountTable[i]`,
    /// built from the empty count, so with 10 empty tiles the table is ignored and with 2 it
    /// decides all three counts.
    /// </summary>
    public override void UpdateCandidateBlocks(int tileCount)
    {
        int emptyTileCount = bm.board.GetEmptyBlockTileCount();
        int[] blockCountTable = GetBlockCountTable(emptyTileCount);

        for (int i = 0; i < 3; i++)
        {
            List<Tile.TYPE> tt = GetTileTypes(emptyTileCount > 3 ? bm.GetTileCountWithProbability(tileCount) : blockCountTable[i]);

            Block block = bm.GetDefaultBlock();
            float slotSpacing = ConstData.TILE_WIDTH * 1.3f * bm.board.boardRatio;
            // Slot x is i*spacing - spacing, so slots 0, 1, 2 sit at -spacing, 0 and +spacing.
            // With `boardRatio` 1 the spacing is 0.866*1.3 = 1.1258, so slot 0 is at x = -1.1258.
            Vector3 originPos = new Vector3((i * slotSpacing) - slotSpacing, 0, -3);

            block.transform.localPosition = new Vector3(originPos.x + 10, originPos.y, originPos.z);   // for effect to fly from right to left
            block.GenerateBlock(i, tt.ToArray(), bm.board.boardRatio);
            block.AnimateRotateIndicator(tt.Count >= 2);
            block.SetEnableChildCollider(true);
            bm.blocks.Add(block);

            // Receives `originPos`, the slot position without the +10 offset set above.
            bm.BlockAppearAnimation(block, originPos);
        }
    }

    /// <summary>
    /// `prevBlock` holds two entries per block. A block is built only after each odd index, once
    /// both entries of a pair have been read, and only if the pair had a non-zero entry. All-zero
    /// pairs produce no block, so fewer than three may be restored. Restored blocks are placed
    /// directly, with no appear animation.
    /// </summary>
    public override void UpdateCandidateBlocksByPrev()
    {
        List<Tile.TYPE> tt = new List<Tile.TYPE>();
        for (int i = 0; i < GameData.BlockBombMode.prevBlock.Length; i++)
        {
            GetTileTypesByPrev(ref tt, i);

            if ((i + 1) % 2 == 0)
            {
                if (tt.Count > 0)
                {
                    Block block = bm.GetDefaultBlock();
                    // Truncation maps i = 1, 3, 5 to pair index 0, 1, 2; for i = 3, 3*0.5 = 1.5
                    // becomes 1, selecting `prevBlockId[1]` as the slot.
                    int idx = (int)(i * 0.5f);
                    float slotSpacing = ConstData.TILE_WIDTH * 1.3f * bm.board.boardRatio;
                    block.transform.localPosition = new Vector3(GameData.BlockBombMode.prevBlockId[idx] * slotSpacing - slotSpacing, 0, -3);
                    block.GenerateBlock(GameData.BlockBombMode.prevBlockId[idx], tt.ToArray(), bm.board.boardRatio);
                    block.AnimateRotateIndicator(tt.Count >= 2);
                    block.SetEnableChildCollider(true);
                    bm.blocks.Add(block);
                    // Clearing here empties the list so the next pair starts fresh; when the pair
                    // added nothing, the list is already empty.
                    tt.Clear();
                }
            }
        }
    }

    /// <summary>
    /// Same pair decoding as `UpdateCandidateBlocksByPrev`, reading the saved `currentBlock` and
    /// `currentBlockId` arrays.
    /// </summary>
    public override void UpdateCandidateBlocksBySaved()
    {
        List<Tile.TYPE> tt = new List<Tile.TYPE>();
        for (int i = 0; i < GameData.BlockBombMode.currentBlock.Length; i++)
        {
            GetTileTypesBySaved(ref tt, i);

            if ((i + 1) % 2 == 0)
            {
                if (tt.Count > 0)
                {
                    Block block = bm.GetDefaultBlock();
                    int idx = (int)(i * 0.5f);
                    float slotSpacing = ConstData.TILE_WIDTH * 1.3f * bm.board.boardRatio;
                    block.transform.localPosition = new Vector3(GameData.BlockBombMode.currentBlockId[idx] * slotSpacing - slotSpacing, 0, -3);
                    block.GenerateBlock(GameData.BlockBombMode.currentBlockId[idx], tt.ToArray(), bm.board.boardRatio);
                    block.AnimateRotateIndicator(tt.Count >= 2);
                    block.SetEnableChildCollider(true);
                    bm.blocks.Add(block);
                    tt.Clear();
                }
            }
        }
    }

    /// <summary>
    /// Searches `bm.blocks` from the end and removes only the first block found with this id. A
    /// replacement from `GetTileTypesByTrash` is then built in the same slot position. It is
    /// appended at the end of the list rather than at the removed index, and it is added even when
    /// no block matched.
    /// </summary>
    public override void UpdateCandidateBlocksByTrash(int id)
    {
        for (int i = bm.blocks.Count - 1; i >= 0; i--)
        {
            if (bm.blocks[i].GetId == id)
            {
                bm.blocks.RemoveAt(i);
                break;
            }
        }

        List<Tile.TYPE> tt = GetTileTypesByTrash();
        Block newBlock = bm.GetDefaultBlock();
        float slotSpacing = ConstData.TILE_WIDTH * 1.3f * bm.board.boardRatio;
        newBlock.transform.localPosition = new Vector3((id * slotSpacing) - slotSpacing, 0, -3);
        newBlock.GenerateBlock(id, tt.ToArray(), bm.board.boardRatio);
        newBlock.AnimateRotateIndicator(tt.Count >= 2);
        newBlock.SetEnableChildCollider(true);
        bm.blocks.Add(newBlock);
    }
    #endregion UpdateCandidateBlocksBy...
}
