/*
 * Base class for the per-mode candidate builders. It keeps the BlockManager reference, picks
 * per-slot tile-count rows, and rolls tile types with repetition rerolls for both new and
 * trash-replacement blocks. Subclasses decide where the types come from for undo and saved games,
 * and how blocks are placed.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class BlockManagerState
{
	protected BlockManager bm;
	
	protected abstract void GetTileTypesByPrev(ref List<Tile.TYPE> tt, int index);
	protected abstract void GetTileTypesBySaved(ref List<Tile.TYPE> tt, int index);
	protected abstract List<Tile.TYPE> GetTileTypesByUndo(int tileCount);
	public abstract void UpdateCandidateBlocks(int tileCount);
    public abstract void UpdateCandidateBlocksByPrev();
    public abstract void UpdateCandidateBlocksBySaved();
    public abstract void UpdateCandidateBlocksByTrash(int id);

	// 빈자리 수에 따른 블록 수 테이블을 랜덤하게 선택한다.
	protected int[] GetBlockCountTable(int emptyBlockCount)
	{
		// Picks a random row for one to three empty places. Any other count returns null.
		int index = 0;
		if ( emptyBlockCount == 3 )
		{
			index = UnityEngine.Random.Range(0, bm.blockCountLeft3Block.GetLength(0));
		}
		else if ( emptyBlockCount == 2 )
		{
			index = UnityEngine.Random.Range(0, bm.blockCountLeft2Block.GetLength(0));
		}
		else if ( emptyBlockCount == 1 )
		{
			index = UnityEngine.Random.Range(0, bm.blockCountLeft1Block.GetLength(0));
		}

		int[] table = null;
		if ( emptyBlockCount == 3 )
		{
			table = bm.blockCountLeft3Block[index];
		}
		else if ( emptyBlockCount == 2 )
		{
			table = bm.blockCountLeft2Block[index];
		}
		else if ( emptyBlockCount == 1 )
		{
			table = bm.blockCountLeft1Block[index];
		}
		
		return table;
	}
	
	protected virtual List<Tile.TYPE> GetTileTypes(int tileCount)
	{
		List<Tile.TYPE> tt = new List<Tile.TYPE>();

		// Undo후 3연속 블록이 뜨는 경우가 있어 추가로 예외처리
		if ( bm.board.GetAvailableRotateFor2Tiles().Length <= 0  )
		{
			bool hasSingleTileBlock = false;
			for ( int i = 0 ; i < bm.blocks.Count ; i++ )
			{
				if ( bm.blocks[i].Tiles.Count < 2 )
				{
					hasSingleTileBlock = true;
				}
			}
			if ( ! hasSingleTileBlock )
				tileCount = 1;
		}

		tt = bm.GetRandomTileType(tileCount);
		
		// Rerolls until the types pass the repetition rule for the current mode. Each check also
		// changes the shared counter.
		if ( bm.isHardMode && bm.canUseTypes.Count > 6 )
		{
			while ( bm.IsExistCurrentBlock(tileCount, tt) )
			{
				tt = bm.GetRandomTileType(tileCount);
			}
		}
		else
		{
			while ( bm.IsStraightSameBlock(tileCount, tt) )
			{
                // Once the repeat limit is passed while only the first two types are usable, the
                // count is rerolled using only the one-tile weight. This yields 1 when that weight
                // is positive, and then a single tile can still differ from the current block.
                if ( bm.maxSameBlockCount == 0 || bm.straightSameBlockCnt > bm.maxSameBlockCount )
                {
                    if ( bm.canUseTypes.Count == 2 && bm.canUseTypes[bm.canUseTypes.Count-1] == Tile.TYPE.NO2 )
                    {
						tileCount = bm.GetTileCountWithProbability(1);
                    }
                }

				tt = bm.GetRandomTileType(tileCount);
			}
		}
		
		return tt;
	}
	
	protected virtual List<Tile.TYPE> GetTileTypesByTrash()
	{
		List<Tile.TYPE> tt = new List<Tile.TYPE>();
		
		// A merge candidate from the board takes priority over a random single type.
		List<Tile.TYPE> availableMergeNums = bm.board.GetAvailableMergeNumbers();
		if ( availableMergeNums.Count <= 0 )
		{
			tt = bm.GetRandomTileType(1);
			
			if ( bm.isHardMode && bm.canUseTypes.Count > 6 )
			{
				while ( bm.IsExistCurrentBlock(1, tt) )
				{
					tt = bm.GetRandomTileType(1);
				}
			}
			else
			{
				while ( bm.IsStraightSameBlock(1, tt) )
				{
					tt = bm.GetRandomTileType(1);
				}
			}
		}
		else
		{
			int rand = UnityEngine.Random.Range(0, availableMergeNums.Count);
			tt.Add(availableMergeNums[rand]);
		}
		
		return tt;
	}
}
