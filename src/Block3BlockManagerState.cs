/*
 * Builds the candidate blocks for Block3 mode and adds them to the shared BlockManager's blocks
 * list. There are four ways to build them: a fresh random set of three, a rebuild from
 * GameData.Block3Mode's prev arrays (undo), a rebuild from its current arrays (saved game), or a
 * single replacement for a trashed block. The saved arrays hold two tile entries per block:
 * entries 2k and 2k+1 belong to block k, whose slot and rotation are in the matching Id and Rot
 * arrays at k. Every block sits at x = id * wDis - wDis, so slots 0, 1 and 2 land at -wDis, 0 and
 * +wDis.
 */
using UnityEngine;
using System.Collections.Generic;

public class Block3BlockManagerState : BlockManagerState 
{
	/// <summary>
	/// Stores the manager that every base-class helper reads its board, blocks and probability
	/// tables from.
	/// </summary>
	public Block3BlockManagerState(BlockManager _bm)
	{
		bm = _bm;
	}

	// prevBlock로부터 타입을 생성한다.
	protected override void GetTileTypesByPrev(ref List<Tile.TYPE> tt, int index)
	{
		// A zero entry marks an empty tile position and adds nothing. Any other value is cast
		// straight to a tile type.
		if ( GameData.Block3Mode.prevBlock[index] != 0 )
		{
			tt.Add((Tile.TYPE)GameData.Block3Mode.prevBlock[index]);
		}
	}
	
	// currentBlock으로부터 타입을 생성한다.
	protected override void GetTileTypesBySaved(ref List<Tile.TYPE> tt, int index)
	{
		if ( GameData.Block3Mode.currentBlock[index] != 0 )
		{
			tt.Add((Tile.TYPE)GameData.Block3Mode.currentBlock[index]);
		}
	}

	protected override List<Tile.TYPE> GetTileTypesByUndo(int tileCount)
	{
		return null;
	}

	public override void UpdateCandidateBlocks(int tileCount)
	{
		// 좌측으로부터 남은 블록 개수를 구한다.
		int emptyBlockCount = bm.board.GetEmptyBlockTileCount();
		
		// The table is only read when three or fewer empty places remain. It gives a fixed tile
		// count per slot; for example, the two-empty row {1,2,2} gives slot 0 one tile and slots 1
		// and 2 two tiles.
		int[] table = GetBlockCountTable(emptyBlockCount);
		
		for ( int i = 0 ; i < 3 ; i++ )
		{
			// With more than three empty places, each slot rolls its tile count from the count
			// weights, up to tileCount. Otherwise the count comes from the chosen table row at
			// this slot.
			List<Tile.TYPE> tt = GetTileTypes((emptyBlockCount > 3 ? bm.GetTileCountWithProbability(tileCount) : table[i])) ;
			
			Block block = bm.GetDefaultBlock();
			float wDis = bm.board.boardRatio * 1.1258f;
			Vector3 pos = new Vector3(i * wDis - wDis, 0.0f, -3);
			// The block starts 10 units right of its slot so the appear tween at the end of the
			// loop slides it in.
			block.transform.localPosition =  new Vector3(pos.x + 10, pos.y, pos.z);
			block.GenerateBlock(i, tt.ToArray(), bm.board.boardRatio);
			block.AnimateRotateIndicator(false);
			
			// Two-tile blocks get a random rotation. It is limited to the rotations the board
			// reports for two tiles when that list is non-empty, and any rotation is allowed
			// otherwise.
			if ( tt.Count >= 2 )
			{
				// 타일이 둘 다 붙어있는지 확인
				int[] availableRotate = bm.board.GetAvailableRotateFor2Tiles();
				if ( availableRotate.Length > 0 )
				{
					block.RandomRotateZ60(availableRotate);
				}
				else
				{
					block.RandomRotateZ60();
				}
			}
			
			block.SetEnableChildCollider(true);
			
			bm.blocks.Add(block);

			bm.BlockAppearAnimation(block, pos);
		}
	}

	public override void UpdateCandidateBlocksByPrev()
	{
		List<Tile.TYPE> tt = new List<Tile.TYPE>();
		for ( int i = 0 ; i < GameData.Block3Mode.prevBlock.Length ; i++ )
		{
			GetTileTypesByPrev(ref tt, i);
			
			// A block is built after the second entry of each pair, and only if the pair held a
			// tile. The list is cleared only then, which is safe because an empty pair added
			// nothing.
			if ( (i + 1) % 2 == 0 &&  tt.Count > 0)
			{
				Block block = bm.GetDefaultBlock();
				// Truncation turns the odd index into the pair number; for example, i = 3 gives
				// index 1, covering entries 2 and 3.
				int index = (int)(i * 0.5f);

				float wDis = bm.board.boardRatio * 1.1258f;
				
				// Restored blocks are placed directly in their saved slot with no appear
				// animation.
				block.transform.localPosition = new Vector3(GameData.Block3Mode.prevBlockId[index] * wDis - wDis, 0.0f, -3);
				block.GenerateBlock(GameData.Block3Mode.prevBlockId[index], tt.ToArray(), bm.board.boardRatio);
				block.AnimateRotateIndicator(false);
				
				if ( tt.Count >= 2 )
				{
					// The saved rotation is reapplied instead of rolling a new one, so the
					// restored block matches what was stored.
					block.SetRotationZ60(GameData.Block3Mode.prevBlockRot[index]);
				}
				
				block.SetEnableChildCollider(true);
				
				bm.blocks.Add(block);
				
				tt.Clear();
			}
		}
	}

	public override void UpdateCandidateBlocksBySaved()
	{
		List<Tile.TYPE> tt = new List<Tile.TYPE>();
		for ( int i = 0 ; i < GameData.Block3Mode.currentBlock.Length ; i++ )
		{
			GetTileTypesBySaved(ref tt, i);
			
			if ( (i + 1) % 2 == 0 &&  tt.Count > 0)
			{
				Block block = bm.GetDefaultBlock();
				int index = (int)(i * 0.5f);
				
				float wDis = bm.board.boardRatio * 1.1258f;
				
				block.transform.localPosition = new Vector3(GameData.Block3Mode.currentBlockId[index] * wDis - wDis, 0.0f, -3);
				block.GenerateBlock(GameData.Block3Mode.currentBlockId[index], tt.ToArray(), bm.board.boardRatio);
				block.AnimateRotateIndicator(false);
				
				if ( tt.Count >= 2 )
				{
					block.SetRotationZ60(GameData.Block3Mode.currentBlockRot[index]);
				}
				
				block.SetEnableChildCollider(true);
				
				bm.blocks.Add(block);
				
				tt.Clear();
			}
		}
	}

	public override void UpdateCandidateBlocksByTrash(int id)
	{
		// Searches from the end and removes only the first block with this id.
		for ( int i = bm.blocks.Count - 1 ; i >= 0 ; i-- )
		{
			if ( bm.blocks[i].GetId == id )
			{
				bm.blocks.RemoveAt(i);
				break;
			}
		}
		
		// Tile types come from the board's merge candidates when there are any, else from one
		// random type checked for repetition.
		List<Tile.TYPE> tt = GetTileTypesByTrash();
		
		Block block = bm.GetDefaultBlock();
		float wDis = bm.board.boardRatio * 1.1258f;
		// The replacement reuses the trashed block's id as its slot and is placed there without an
		// appear tween.
		block.transform.localPosition = new Vector3(id * wDis - wDis, 0.0f, -3);
		block.GenerateBlock(id, tt.ToArray(), bm.board.boardRatio);
		block.AnimateRotateIndicator(false);
		
		if ( tt.Count >= 2 )
		{
			int[] availableRotate = bm.board.GetAvailableRotateFor2Tiles();
			if ( availableRotate.Length > 0 )
			{
				block.RandomRotateZ60(availableRotate);
			}
			else
			{
				block.RandomRotateZ60();
			}
		}
		
		block.SetEnableChildCollider(true);
		
		bm.blocks.Add(block);
	}
}
