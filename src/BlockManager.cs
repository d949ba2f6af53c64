/*
 * Owns the list of candidate blocks, the tile types currently allowed, and the weight tables that
 * random tiles are drawn from. Building the candidates is handed to a per-mode BlockManagerState
 * picked in SetGameMode. That means Awake and SetGameMode must run before any TurnOn, undo, save
 * or trash call, and the probability setters must run before random generation. The weighted
 * pickers and the two repetition checks are public so the states can roll tiles and reroll sets
 * that repeat the current block. The repetition counter is shared with the states.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class BlockManager : MonoBehaviour
{
	private GAME_MODE gameMode;
	private BlockManagerState blockManagerState;
	private BlockManagerState[] blockManagerStates;

	/// <summary>
	/// Passed as the tileCount limit to UpdateList, so at most the first two count weights are
	/// used.
	/// </summary>
	private const int MAX_TILE_COUNT = 2;
	private const int MIN_TILE_COUNT = 1;
	
	/// <summary>
	/// Weight i applies to canUseTypes[i], so this array needs at least as many entries as
	/// canUseTypes has.
	/// </summary>
	public int[] tileTypeProbability;	 		// 타일타입들의 확률
	/// <summary>
	/// Weight i is the chance of a block having i + 1 tiles.
	/// </summary>
	public int[] tileCountProbability;			// 타일카운트들의 확률
	
	public int[] tileTypeProbabilityForEasy = new int[] {16,16,17,18,18,10,5};
	public int[] tileTypeProbabilityForMedium = new int[] {15,16,18,19,20,9,3};
	public int[] tileTypeProbabilityForHard = new int[] {22, 15, 16,15,24,6,2};

	public int[] tileCountProbabilityForEasy = new int[] {50,50};
	public int[] tileCountProbabilityForMedium = new int[] {50,50};
	/// <summary>
	/// Used at medium difficulty by both Block3 and bomb mode.
	/// </summary>
	public int[] tileCountProbabilityForMediumForBlock3Mode = new int[] {30, 70};
	public int[] tileCountProbabilityForHard = new int[] {10, 90};

    /// <summary>
    /// When on and more than six types are usable, the repetition rule changes from "same tiles as
    /// the current block" to "shares any tile type with it".
    /// </summary>
    public bool isHardMode = false;

	public Board board;
	public Block currentBlock;

	public List<Block> blocks = new List<Block>();
	/// <summary>
	/// Changed by every IsStraightSameBlock call, reset by IsExistCurrentBlock when nothing
	/// matches, and read by the states' reroll loop.
	/// </summary>
	public int straightSameBlockCnt = 0;

	public List<Block> GetBlocks
	{
		get { return blocks; }
	}

	public Block CurrentBlock
	{
		get { return currentBlock; }
	}

    /// <summary>
    /// Zero makes any full repeat of the current block count as a repeat. Otherwise a repeat is
    /// flagged only once the counter passes this value.
    /// </summary>
    public int maxSameBlockCount = 3;

	/// <summary>
	/// Kept in order. The last entry is treated as the highest type, and each position pairs with
	/// the same index in tileTypeProbability.
	/// </summary>
	public List<Tile.TYPE> canUseTypes = new List<Tile.TYPE>();

	/// <summary>
	/// Each row gives tile counts for slots 0 to 2. GetBlockCountTable picks one row at random when
	/// this many empty places remain.
	/// </summary>
	public int[][] blockCountLeft3Block = new int[][]{
		new int[]{1,1,1},
		new int[]{2,1,1},
		new int[]{2,2,1}
	};
	
	public int[][] blockCountLeft2Block = new int[][]{
		new int[]{1,1,1},
		new int[]{2,2,2},
		new int[]{1,2,2},
		new int[]{1,1,2}
	};


	public int[][] blockCountLeft1Block = new int[][]{
		new int[]{1,1,1},
		new int[]{1,1,2},
		new int[]{1,2,2}
	};

	private void Awake()
	{
		// The array order must match the GAME_MODE integer values, because SetGameMode indexes it
		// with them.
		blockManagerStates = new BlockManagerState[3] 
		{
			new NormalBlockManagerState(this),
			new Block3BlockManagerState(this),
			new BombBlockManagerState(this)
		};
	}
	
	public void SetGameMode(GAME_MODE mode)
	{
		gameMode = mode;
		blockManagerState = blockManagerStates[(int)gameMode];
	}

	public void TurnOn()
	{
        // Reset leaves only the first two types usable before three fresh blocks of up to two
        // tiles are rolled.
        Reset();
        UpdateList(MAX_TILE_COUNT);
	}
	
	public void TurnOff()
	{
		// Only stops the rotate indicators; the blocks stay in the list.
		for ( int i = 0 ; i < blocks.Count ; i++ )
		{
			blocks[i].AnimateRotateIndicator(false);
		}
	}

	public void TurnOnForSave()
	{
		// Existing blocks are abandoned and the list emptied before the mode-specific restore
		// runs.
		foreach ( Block entry in blocks )
		{
            entry.Abandon();
		}
		blocks.Clear();
		
		if ( gameMode == GAME_MODE.NORMAL )
		{
			TurnOnForSaveNormalMode();
		}
		else if ( gameMode == GAME_MODE.BLOCK3 )
		{
			TurnOnForSaveBlock3Mode();
		}
        else if ( gameMode == GAME_MODE.BOMB )
        {
            TurnOnForSaveBombRotationMode();
        }
	}

	private void TurnOnForSaveNormalMode()
	{
		// Without a saved block array, fresh random candidates are rolled instead. Note that
		// canUseTypes is then left as it was.
		if ( GameData.BlockNormalMode.currentBlock != null )
		{
			int maxUseNumber = GameData.BlockNormalMode.maxUseNumber;
			
			canUseTypes.Clear();
			// Allows the type values 1 through maxUseNumber; for example, 4 allows four types, 1
			// to 4.
			for ( int i = 1 ; i <= maxUseNumber ; i++ )
			{
				canUseTypes.Add((Tile.TYPE)i);
			}
			
			GetSavedBlock();
		}
		else
		{
            UpdateList(MAX_TILE_COUNT);
		}
	}

	private void TurnOnForSaveBlock3Mode()
	{
        if ( GameData.Block3Mode.currentBlock != null )
        {
            int maxUseNumber = GameData.Block3Mode.maxUseNumber;
			
			canUseTypes.Clear();
			for ( int i = 1 ; i <= maxUseNumber ; i++ )
			{
				canUseTypes.Add((Tile.TYPE)i);
			}
			
			GetSavedBlock();
        }
        else
        {
            UpdateList(MAX_TILE_COUNT);
        }
	}

	private void TurnOnForSaveBombRotationMode()
	{
		if ( GameData.BlockBombMode.currentBlock != null )
		{
			int maxUseNumber = GameData.BlockBombMode.maxUseNumber;
			
			canUseTypes.Clear();
			for ( int i = 1 ; i <= maxUseNumber ; i++ )
			{
				canUseTypes.Add((Tile.TYPE)i);
			}
			
			GetSavedBlock();
		}
		else
		{
			UpdateList(MAX_TILE_COUNT);
		}
	}

	public void TurnOnForTutorial(int[] _plan)
	{
		foreach ( Block entry in blocks )
		{
            entry.Abandon();
		}
		blocks.Clear();

		// Each plan entry becomes one tile type, so a two-entry plan gives a two-tile block.
		List<Tile.TYPE> tt = new List<Tile.TYPE>();
		for ( int i = 0 ; i < _plan.Length ; i++ )
		{
			tt.Add((Tile.TYPE)_plan[i]);
		}

		Block block = BMPool.GetItem<Block>( "Block", transform );
		block.transform.localPosition =  new Vector3(0f, 0.0f, -3);
		block.transform.localScale = Vector3.one;
		block.transform.rotation = Quaternion.identity;
		block.GenerateBlock(0, tt.ToArray(), board.boardRatio);
		block.AnimateRotateIndicator(tt.Count >= 2 ? true : false);
		
		block.SetEnableChildCollider(true);
		
		blocks.Add(block);

		// The single tutorial block becomes the current block right away, so rotation acts on it.
		currentBlock = block;
		
		if ( _plan.Length >= 2 )
		{
			block.ActiveIndicatorWithScaleAnimation(true);
		}
		else
		{
			block.ActiveIndicatorWithScaleAnimation(false);
		}
	}

    public void TurnOnForBombTutorial()
    {
		List<Tile.TYPE> tt = new List<Tile.TYPE>();
        Block block = null;

		// 좌측으로부터 남은 블록 개수를 구한다.
		int emptyBlockCount = board.GetEmptyBlockTileCount();

		// Adds three single-tile NO1 blocks in the usual slots and slides each in from 10 units to
		// the right. The list is not cleared first.
		for ( int i = 0 ; i < 3 ; i++ )
		{
            tt.Clear();
            tt.Add(Tile.TYPE.NO1);

            block = BMPool.GetItem<Block>( "Block", transform );

			float wDis = board.boardRatio * 1.1258f;
			Vector3 pos = new Vector3(i * wDis - wDis, 0.0f, -3);
			block.transform.localPosition =  new Vector3(pos.x + 10, pos.y, pos.z);
			block.transform.localScale = Vector3.one;
			block.transform.rotation = Quaternion.identity;
			block.GenerateBlock(i, tt.ToArray(), board.boardRatio);
			block.AnimateRotateIndicator(tt.Count >= 2 ? true : false);
			
			block.SetEnableChildCollider(true);
			
			blocks.Add(block);

            BlockAppearAnimation(block, pos);
        }
    }

	/// <summary>
	/// Three blocks with the same planned tiles, types 1 to 7 usable, and currentBlock left on the
	/// last one.
	/// </summary>
	public void TurnOnForTest(int[] _plan)
	{
		foreach ( Block entry in blocks )
		{
            entry.Abandon();
		}
		blocks.Clear();
		
		List<Tile.TYPE> tt = new List<Tile.TYPE>();
		for ( int i = 0 ; i < _plan.Length ; i++ )
		{
			tt.Add((Tile.TYPE)_plan[i]);
		}
		
		canUseTypes.Clear();
		for ( int i = 1 ; i <= 7 ; i++ )
		{
			canUseTypes.Add((Tile.TYPE)i);
		}
		
		for ( int i = 0 ; i < 3 ; i++ )
		{
			Block block = BMPool.GetItem<Block>( "Block", transform );
			
			// Test blocks are spaced 3 units apart rather than by the board ratio.
			block.transform.localPosition =  new Vector3(i*3, 0.0f, -3);
			block.transform.localScale = Vector3.one;
			block.transform.rotation = Quaternion.identity;
			block.GenerateBlock(i, tt.ToArray(), board.boardRatio);
			block.AnimateRotateIndicator(tt.Count >= 2 ? true : false);
			
			block.SetEnableChildCollider(true);
			
			blocks.Add(block);

			currentBlock = block;
		}	
	}

	public void TurnOnForUndo()
	{
		foreach ( Block entry in blocks )
		{
            entry.Abandon();
		}
		blocks.Clear();
		
		// Each mode restores the usable types from its undo count first, then GetPrevBlock
		// rebuilds the previous round's blocks.
		if ( gameMode == GAME_MODE.NORMAL )
		{
			TurnOnForUndoForNormalMode();
		}
		else if ( gameMode == GAME_MODE.BLOCK3 )
		{
			TurnOnForUndoForBlock3Mode();
		}
        else if ( gameMode == GAME_MODE.BOMB )
        {
            TurnOnForUndoForBombRotationMode();
        }

		GetPrevBlock();
	}

	private void TurnOnForUndoForNormalMode()
	{
		int maxUseNumber = GameData.BlockNormalMode.maxUseNumberForUndo;

		canUseTypes.Clear();
		for ( int i = 1 ; i <= maxUseNumber ; i++ )
		{
			canUseTypes.Add((Tile.TYPE)i);
		}
	}

	private void TurnOnForUndoForBlock3Mode()
	{
		int maxUseNumber = GameData.Block3Mode.maxUseNumberForUndo;
		
		canUseTypes.Clear();
		for ( int i = 1 ; i <= maxUseNumber ; i++ )
		{
			canUseTypes.Add((Tile.TYPE)i);
		}
	}
	
	private void TurnOnForUndoForBombRotationMode()
	{
		int maxUseNumber = GameData.BlockBombMode.maxUseNumberForUndo;
		
		canUseTypes.Clear();
		for ( int i = 1 ; i <= maxUseNumber ; i++ )
		{
			canUseTypes.Add((Tile.TYPE)i);
		}
	}

	// 후보 블록 리스트를 갱신한다.
	public void UpdateList(int tileCount)
	{
        // Same as GetRandomBlock; it rolls a whole new set.
        GetRandomBlock(tileCount);
	}
	
	public void RemoveUsedBlock(Block block)
	{
		// Does nothing if the block is not in the list.
		if ( blocks.Contains(block) )
		{
			blocks.Remove(block);
		}
	}
	
	public Block GetDefaultBlock()
	{
		// Takes a pooled block under this transform and resets its scale and rotation; the caller
		// sets the position.
		Block block = BMPool.GetItem<Block>( "Block", transform );
		block.transform.localScale = Vector3.one;
		block.transform.rotation = Quaternion.identity;
		
		return block;
	}

	// 후보 블록들이 모두 랜덤하게 생성된다.
	public void GetRandomBlock(int tileCount)
	{
		// The list is emptied, then the active state adds its three new blocks.
		blocks.Clear();
		blockManagerState.UpdateCandidateBlocks(tileCount);
	}

	// 저장된 블록에 따라 후보 블록들이 생성된다.
	public void GetSavedBlock()
	{
		blockManagerState.UpdateCandidateBlocksBySaved();
	}

	// 이전 라운드 블록에 따라 후보 블록들이 생성된다.
	public void GetPrevBlock()
	{
		blockManagerState.UpdateCandidateBlocksByPrev();
	}

	// 쓰레기통에 있는 블록과 쓰레기통에 있는 다른 블록과 합성에 필요한 블록들로 후보 블록들이 생성된다.
	public void GetBlockInTrash(int id)
	{
		blockManagerState.UpdateCandidateBlocksByTrash(id);
	}

	public void RotateBlock()
	{
		// Rotation by this call happens only in normal mode and only when a current block exists.
		if ( gameMode == GAME_MODE.NORMAL )
		{
			if ( currentBlock != null )
			{
				currentBlock.RotateZ60();
			}
		}
	}

	public void Discard()
	{
		// Expects currentBlock to be set.
		currentBlock.Abandon();
	}

	public void AddCanUseType(Tile.TYPE _type)
	{
		if (canUseTypes.Contains(_type) == false)
		{
			canUseTypes.Add(_type);
		}
	}

	public Tile.TYPE GetCanUseMaxType()
	{
		// Returns the last usable type, so the list must not be empty.
		return canUseTypes[canUseTypes.Count-1];
	}

	public void RotateAreaSetActive(bool isActive)
	{
		// Switches the collider on this object's parent, which serves as the rotate area.
		transform.parent.GetComponent<BoxCollider>().enabled = isActive;
	}

	public void SetTileTypeProbability(DIFFICULTY diff)
	{
		// For a difficulty other than the three listed, the previous weight array is kept.
		switch ( diff )
		{
		case DIFFICULTY.EASY:
			tileTypeProbability = tileTypeProbabilityForEasy;
			break;
			
		case DIFFICULTY.MEDIUM:
			tileTypeProbability = tileTypeProbabilityForMedium;
			break;
			
		case DIFFICULTY.HARD:
			tileTypeProbability = tileTypeProbabilityForHard;
			break;
		}
		
		string str = string.Empty;
		for ( int i = 0 ; i < tileTypeProbability.Length ; i++ )
		{
			str += (tileTypeProbability[i] + ",");
		}
	}

	public void SetTileCountProbability(DIFFICULTY diff)
	{
		// Bomb mode reuses the Block3 medium table, as its own setter shows.
		if ( gameMode == GAME_MODE.NORMAL )
		{
			SetTileCountProbabilityForNormalMode(diff);
		}
		else if ( gameMode == GAME_MODE.BLOCK3 )
		{
			SetTileCountProbabilityForBlock3Mode(diff);
		}
        else if ( gameMode == GAME_MODE.BOMB )
        {
            SetTileCountProbabilityForBombRotationMode(diff);
        }
	}
	
	private void SetTileCountProbabilityForNormalMode(DIFFICULTY diff)
	{
		switch ( diff )
		{
		case DIFFICULTY.EASY:
			tileCountProbability = tileCountProbabilityForEasy;
			break;
			
		case DIFFICULTY.MEDIUM:
			tileCountProbability = tileCountProbabilityForMedium;
			break;
			
		case DIFFICULTY.HARD:
			tileCountProbability = tileCountProbabilityForHard;
			break;
		}
		
		string str = string.Empty;
		for ( int i = 0 ; i < tileCountProbability.Length ; i++ )
		{
			str += (tileCountProbability[i] + ",");
		}
	}

	private void SetTileCountProbabilityForBlock3Mode(DIFFICULTY diff)
	{
		switch ( diff )
		{
		case DIFFICULTY.EASY:
			tileCountProbability = tileCountProbabilityForEasy;
			break;
			
		case DIFFICULTY.MEDIUM:
			tileCountProbability = tileCountProbabilityForMediumForBlock3Mode;
			break;
			
		case DIFFICULTY.HARD:
			tileCountProbability = tileCountProbabilityForHard;
			break;
		}
		
		string str = string.Empty;
		for ( int i = 0 ; i < tileCountProbability.Length ; i++ )
		{
			str += (tileCountProbability[i] + ",");
		}
	}

	private void SetTileCountProbabilityForBombRotationMode(DIFFICULTY diff)
	{
		switch ( diff )
		{
		case DIFFICULTY.EASY:
			tileCountProbability = tileCountProbabilityForEasy;
			break;
			
		case DIFFICULTY.MEDIUM:
			tileCountProbability = tileCountProbabilityForMediumForBlock3Mode;
			break;
			
		case DIFFICULTY.HARD:
			tileCountProbability = tileCountProbabilityForHard;
			break;
		}
		
		string str = string.Empty;
		for ( int i = 0 ; i < tileCountProbability.Length ; i++ )
		{
			str += (tileCountProbability[i] + ",");
		}
	}

	public void BlockAppearAnimation(Block block, Vector3 targetPos)
	{
		// The tween id is the block id followed by "Appear".
		string id = string.Format("{0}Appear", block.GetId);
		// Moves the block to targetPos over 0.3 seconds with an ease-out curve.
		HOTween.To(block.transform, 0.3f,
		           new TweenParms()
		           .Prop("localPosition", targetPos)
		           .Id(id)
		           .Ease( EaseType.EaseOutQuad )
		           );
	}
	
	public void BlockAppearAnimation(Block block, Vector3 targetPos, Vector3 targetScale)
	{
		string id = string.Format("{0}Appear2", block.GetId);
		
		Sequence seq = new Sequence(new SequenceParms().Id(id));
		
		// Both tweens are inserted at time 0, so the move and the scale run together over 0.3
		// seconds.
		seq.Insert(0, HOTween.To(block.transform, 0.3f,
		                         new TweenParms()
		                         .Prop("localPosition", targetPos)
		                         .Ease( EaseType.EaseOutQuad )
		                         ));
		
		seq.Insert(0, HOTween.To(block.transform, 0.3f,
		                         new TweenParms()
		                         .Prop("localScale", targetScale)
		                         .Ease( EaseType.EaseOutQuad )
		                         ));
		
		seq.Play();
	}


	private void Reset()
	{
		foreach ( Block entry in blocks )
		{
            entry.Abandon();
		}
		blocks.Clear();

		canUseTypes.Clear();
		// A new game starts with only the first two types usable.
		canUseTypes.Add(Tile.TYPE.NO1);
		canUseTypes.Add(Tile.TYPE.NO2);
	}

	// canUseTypes 중에 확률로 타입을 하나 리턴한다.
	private Tile.TYPE GetTileTypeWithProbability()
	{
		// Makes a weighted pick among the usable types. It sums the first canUseTypes.Count
		// weights, draws rand in [0, total), and walks the running sum. For example, with NO1 and
		// NO2 on easy weights 16 and 16, the total is 32; rand 0 to 16 gives NO1 and 17 to 31
		// gives NO2.
		int totalProbabilityPoint = 0;
		for ( int i = 0 ; i < canUseTypes.Count ; i++ )
		{
			totalProbabilityPoint += tileTypeProbability[i];
		}
		
		int rand = UnityEngine.Random.Range(0, totalProbabilityPoint);
		int checkPoint = 0;
		for ( int i = 0 ; i < canUseTypes.Count ; i++ )
		{
			checkPoint += tileTypeProbability[i];
			if ( rand <= checkPoint )
			{
				return canUseTypes[i];
			}
		}
		
		// Reached when canUseTypes is empty, since both loops are then skipped.
		return Tile.TYPE.EMPTY;
	}

	// 블록 하나에 들어갈(타일부여시) 타일 카운트 결정 (확률 계산 적용)
	public int GetTileCountWithProbability(int _tileCount)
	{
		// Draws a tile count the same way and returns the 1-based count. For example, the hard
		// weights 10 and 90 with _tileCount 2 give a total of 100; rand 0 to 10 gives 1 and 11 to
		// 99 gives 2. With _tileCount 1 the result is always 1, and with 0 it is 0.
		int totalProbabilityPoint = 0;
		for ( int i = 0 ; i < _tileCount ; i++ )
		{
			totalProbabilityPoint += tileCountProbability[i];
		}
		
		int rand = UnityEngine.Random.Range(0, totalProbabilityPoint);
		int checkPoint = 0;
		for ( int i = 0 ; i < _tileCount ; i++ )
		{
			checkPoint += tileCountProbability[i];
			if ( rand <= checkPoint )
			{
				return i+1;
			}
		}
		
		return 0;
	}

	// 블록 하나에 들어갈(타일부여시) 타일 목록을 리턴
	public List<Tile.TYPE> GetRandomTileType(int rTileCount)
	{
		int count = 0;
		List<Tile.TYPE> types = new List<Tile.TYPE>();
		// Redraws until it has rTileCount distinct types. rTileCount must not exceed the number of
		// usable types with a positive weight, or the loop never ends.
		while ( rTileCount != count )
		{
			Tile.TYPE type = GetTileTypeWithProbability();
			if ( types.Contains(type) == true )
			{
				continue;
			}
			
			types.Add(type);
			count++;
		}
		
		return types;
	}
	
	// 쓰레기통에 들어갈 타일 타입을 리턴
	private List<Tile.TYPE> GetTrashTileType()
	{
		List<Tile.TYPE> tt = new List<Tile.TYPE>();
		
		// If the board has merge candidates, one is taken at random. Otherwise a single random
		// type is drawn and rerolled while it counts as a repeat.
		List<Tile.TYPE> availableMergeNums = board.GetAvailableMergeNumbers();
		if ( availableMergeNums.Count <= 0 )
		{
			tt = GetRandomTileType(1);

            if ( isHardMode && canUseTypes.Count > 6 )
            {
                while ( IsExistCurrentBlock(1, tt) )
                {
                    tt = GetRandomTileType(1);
                }
            }
            else
            {
                while ( IsStraightSameBlock(1, tt) )
                {
                    tt = GetRandomTileType(1);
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
	
	/// <summary>
	/// Returns true when tt repeats the current block often enough to be rejected. It must be
	/// called with tt.Count equal to tileCount.
	/// </summary>
	public bool IsStraightSameBlock(int tileCount, List<Tile.TYPE> tt)
	{
		if ( currentBlock == null )
		{
			return false;
		}
		
		// A different tile count breaks the streak and is never a repeat.
		if ( tileCount != currentBlock.Tiles.Count )
		{
			straightSameBlockCnt = 0;
			return false;
		}
		
		// The counter is at least 1 past this point, and it stays above 0 only if the full-match
		// branch below increments it again.
		straightSameBlockCnt++;
		
		bool isSame = false;
		
		int sameCnt = 0;
		// Compares position by position.
		for ( int i = 0 ; i < currentBlock.Tiles.Count ; i++ )
		{
			if ( currentBlock.Tiles[i].Type == tt[i] )
			{
				sameCnt++;
			}
		}
		
		// indicator가 붙은 경우
		if ( sameCnt == 0 && currentBlock.Tiles.Count > 1 )
		{
			for ( int i = 0 ; i < currentBlock.Tiles.Count ; i++ )
			{
				if ( currentBlock.Tiles[i].Type == tt[tt.Count-1-i] )
				{
					sameCnt++;
				}
			}
		}
		
		
		// Trace with maxSameBlockCount 3 and the counter at 0: a full match raises it to 2, which
		// is not above 3, so false. A second full match in a row raises it to 4, so true.
		if ( currentBlock.Tiles.Count == sameCnt )
		{
			straightSameBlockCnt++;
		}
		else
		{
			straightSameBlockCnt = 0;
		}
		
		
		if ( straightSameBlockCnt > 0 )
		{
            // With zero as the limit, every full match is a repeat.
            if ( maxSameBlockCount == 0 )    // 역천 모드 (무한대)
            {
                isSame = true;
            }
            else if ( straightSameBlockCnt > maxSameBlockCount )
			{
				isSame = true;
			}
			else
			{
				isSame = false;
			}
		}
		else
		{
			isSame = false;
            if ( maxSameBlockCount == 0 )    // 역천 모드 (무한대)
            {
                straightSameBlockCnt = 0;
            }
		}
		
		return isSame;
    }

    public bool IsExistCurrentBlock(int tileCount, List<Tile.TYPE> tt)
    {
        if ( currentBlock == null )
        {
            return false;
        }

        bool isSame = false;

        // True if any type in tt appears anywhere in the current block, whatever the order or
        // count.
        for ( int i = 0 ; i < currentBlock.Tiles.Count ; i++ )
        {
            for ( int j = 0 ; j < tt.Count ; j++ )
            {
                if ( currentBlock.Tiles[i].Type == tt[j] )
                {
                    isSame = true;
                    break;
                }
            }
        }

        // No overlap also clears the straight-repeat counter.
        if ( ! isSame ) 
            straightSameBlockCnt = 0;

        return isSame;
    }
}
