/*
 * Runs one play session of a block-merging game on a six-neighbour offset grid, working through
 * Board and BlockManager. The input handlers pick up, drag, rotate, place or discard a block.
 * Placing a block starts coPlaceBlock, which finds same-type groups of three or more and merges
 * each one in coMergeTiles; a merge that would reach MAX explodes through coExplodeMAXType
 * instead. After each turn the game state is written through GameData.saveData, and ContinueGame
 * and Undo read it back per mode. Costs, score and button states reach the UI only through the
 * static Action events. InitMake7 must run before input arrives, and DeleteEvent removes its
 * subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PriveLio.Context;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class Make7 : MonoBehaviour
{
	/// <summary>
	/// A connected group, counting the tile it starts from, must have at least this many tiles
	/// before coPlaceBlock merges it.
	/// </summary>
	private const int CAN_MERGE_MIN_COUNT = 3;

	private const int SCORE_MULTIPLY = 1;

	/// <summary>
	/// After this many uses the wastebasket cost stays at 100 * 2^23 and cost updates stop being
	/// broadcast. The undo and hammer limits below work the same way.
	/// </summary>
	private const int WASTEBASKET_USE_LIMIT = 24;

	private const int UNDO_USE_LIMIT = 24;

	private const int HAMMER_USE_LIMIT = 24;

	/// <summary>
	/// World-space distance a press must travel before it counts as a drag rather than a tap. A tap
	/// on a rotatable bomb-mode block rotates it instead of moving it.
	/// </summary>
	protected const float BLOCK_MOVE_MIN_DISTANCE = 0.3f;

	protected const float TILE_MERGE_GAB = 0.07f;

	protected const float TILE_MERGE_ANI_TIME_1 = 0.2f;

	protected const float TILE_MERGE_ANI_TIME_2 = 0.17f;

	protected const float TILE_MERGE_RESULT_ANI_TIME = 0.43f;

	/// <summary>
	/// Seconds between the idle TongTong animations that WastebasketTongTong plays while the board
	/// is nearly full.
	/// </summary>
	protected const float WASTEBASKET_ANIMATION_TIME = 6f;

	/// <summary>
	/// CheckDifficulty counts a MEDIUM game with a score of 350 or less as low, and one above
	/// HIGH_SCORE as high.
	/// </summary>
	private const int LOW_SCORE = 350;

	private const int HIGH_SCORE = 2000;

	private const int COSTUNDO = 100;

	private const int COSTWASTEBASKET = 100;

	private const int COSTHAMMER = 100;

	/// <summary>
	/// In bomb mode a new bomb is created every fourth turn, with a countdown of BOMB_COUNTDOWN.
	/// </summary>
	private const int CREATE_BOMB_TURN = 4;

	private const int BOMB_COUNTDOWN = 7;

	public Board board;

	public BlockManager blockManager;

	public Camera cam;

	/// <summary>
	/// Board width and height. The parity of BOARD_SIZE.x decides which neighbour offsets belong to
	/// even and odd rows.
	/// </summary>
	public Point BOARD_SIZE;

	public Wastebasket wastebasket;

	/// <summary>
	/// The normal-mode and block3 baskets. InitMake7 copies one of them into wastebasket, and bomb
	/// mode shares the block3 basket.
	/// </summary>
	public Wastebasket normalWasteBasket;

	public Wastebasket block3WasteBasket;

	public BandLucky7 bandLucky7;

	public TapTutorial tapTutorial;

	public tk2dTextMesh difficultyText;

	public Transform targetPopupScore;

	public Transform targetPopupCombo;

	public GAME_MODE gameMode;

	public PLAY_MODE mode;

	public ITEM_MODE item_mode;

	/// <summary>
	/// Set by SetDifficultyBySet, judged again in CheckDifficulty at game end, and stored with
	/// every BoardSave.
	/// </summary>
	private DIFFICULTY currentDifficulty = DIFFICULTY.MEDIUM;

	/// <summary>
	/// Turn records that ProcessEndGame serializes with TurnInfo.ConvertInfo for the end-of-game
	/// log.
	/// </summary>
	private List<TurnInfo> playHistory = new List<TurnInfo>();

	private int costOfWastebasket = COSTWASTEBASKET;

	private int costOfUndo = COSTUNDO;

	private int costOfHammer = COSTHAMMER;

	/// <summary>
	/// Counts placed turns. coPlaceBlock raises it only in bomb mode, while Undo lowers it in every
	/// mode. Bombs are created whenever it reaches a multiple of CREATE_BOMB_TURN.
	/// </summary>
	private int rotationCount;

	/// <summary>
	/// StateElpSec value at the moment the last TongTong animation started.
	/// </summary>
	private float wastebasketAnimationTimeStamp;

	private Tweener wastebasketAnimationTweener;

	/// <summary>
	/// UI hooks. Every raise except OnUpdateBestScore is guarded by a null check, so missing
	/// subscribers are skipped.
	/// </summary>
	public static Action<int> OnUpdateScore;

	public static Action<int> OnUpdateWasteBasketCost;

	public static Action OnUpdateBestScore;

	public static Action<bool, bool, bool> OnUpdateCoin;

	public static Action<bool> OnUpdateUndoButton;

	public static Action<bool> OnUpdateHammerButton;

	public static Action<int> OnUpdateUndoCost;

	public static Action<int> OnUpdateHammerCost;

	/// <summary>
	/// The block currently held by the pointer, or null. OnDownMouse sets it, and placing,
	/// discarding, rotating and ReturnBlock clear it.
	/// </summary>
	protected Block selectedBlock;

	/// <summary>
	/// Position the block snaps back to when it is returned. It is also the base z for the raised
	/// drag position.
	/// </summary>
	protected Vector3 selectedBlockOriginPos;

	protected Vector2 touchBeginPos;

	private Sequence seq;

	private TurnInfo turnInfo;

	/// <summary>
	/// Stays false while the pointer remains within BLOCK_MOVE_MIN_DISTANCE of where the press
	/// began. OnUpMouse reads it to choose rotate over place.
	/// </summary>
	protected bool didEscapeFromRotateArea;

	/// <summary>
	/// Guards EndDWATTStage so the end event is sent once for each StartDWATTStage.
	/// </summary>
	private bool isDWATTend;

	private int currentScore;

	private int useOfWastebasket;

	private int useOfUndo;

	private int useOfHammer;

	private int totalRemoveBombCount;

	/// <summary>
	/// Set when the player accepts the resume offer. After that, a full board ends the game
	/// directly. NewGame clears it.
	/// </summary>
	private bool haveSeenResumeAd;

	public int RotationCount
	{
		get
		{
			return this.rotationCount;
		}
	}

	/// <summary>
	/// Seconds since the game started or was continued. It feeds the wastebasket timing and the
	/// clear-time log.
	/// </summary>
	public float StateElpSec { get; set; }

	private void Start()
	{
	}

	private void Update()
	{
		// Time accumulates every frame, including while popups are open, because nothing here
		// pauses it.
		this.StateElpSec += Time.deltaTime;
		this.WastebasketTongTong();
	}

	public void NewGame()
	{
		// Passing -1 lets the saved score counters choose the difficulty, instead of restoring a
		// stored one.
		this.SetDifficultyBySet(-1);
		this.InitSaveData();
		this.InitUndoData();
		// The old board is torn down and a new empty grid is built before BlockManager deals the
		// first blocks.
		this.board.AbandonAllTiles();
		this.board.GenerateEmptyTiles(this.BOARD_SIZE);
		this.blockManager.TurnOn();
		this.currentScore = 0;
		this.costOfWastebasket = COSTWASTEBASKET;
		this.costOfUndo = COSTUNDO;
		this.costOfHammer = COSTHAMMER;
		this.useOfWastebasket = 0;
		this.useOfUndo = 0;
		this.useOfHammer = 0;
		// Adding 0 adds no score. It only pushes the reset score to OnUpdateScore, and no popup
		// appears because tileType is 0.
		this.UpdateScore(0, 0);
		this.UpdateWasteBasketCost();
		this.UpdateUndoCost();
		this.UpdateHammerCost();
		this.StateElpSec = 0f;
		this.ResetWastebasketAnimationTimeStamp();
		this.playHistory.Clear();
		// This session-wide play count is one of the conditions IsShowRate checks.
		Director.playCountByOneSession++;
		this.StartDWATTStage();
		this.rotationCount = 0;
		this.totalRemoveBombCount = 0;
		this.tapTutorial.SetActive = false;
		this.haveSeenResumeAd = false;
	}

	public void ResumeGame()
	{
		int tileIndex = 0;
		// This loop picks a random visible tile for the resume explosion. Random.Range with an int
		// upper bound excludes it, so any tile up to the last can be chosen. The loop does not end
		// if every tile is hidden.
		while (this.board.Tiles[tileIndex].IsHiddenTile)
		{
			tileIndex = UnityEngine.Random.Range(0, this.board.Tiles.Count);
			UnityEngine.Debug.Log(tileIndex);
		}
		// With isForResume set, the explosion waits 0.5 s, adds no score and saves the board
		// afterwards. A new random block is then requested.
		base.StartCoroutine(this.coExplodeMAXType(this.board.Tiles[tileIndex], true));
		this.blockManager.GetRandomBlock(1);
	}

	public void ContinueGame()
	{
		this.tapTutorial.SetActive = false;
		// The difficulty saved for the current mode is restored directly, so the score counters
		// are not judged again.
		if (this.gameMode == GAME_MODE.NORMAL)
		{
			this.SetDifficultyBySet(GameData.BlockNormalMode.currentDifficulty);
		}
		else if (this.gameMode == GAME_MODE.BLOCK3)
		{
			this.SetDifficultyBySet(GameData.Block3Mode.currentDifficulty);
		}
		else if (this.gameMode == GAME_MODE.BOMB)
		{
			this.SetDifficultyBySet(GameData.BlockBombMode.currentDifficulty);
		}
		this.board.AbandonAllTiles();
		this.board.GenerateEmptyTiles(this.BOARD_SIZE);
		// The board is rebuilt from savedBoard before BlockManager restores the saved blocks.
		this.FillSavedTiles();
		this.blockManager.TurnOnForSave();
		if (this.gameMode == GAME_MODE.NORMAL)
		{
			this.currentScore = GameData.BlockNormalMode.currentScore;
			this.useOfWastebasket = GameData.BlockNormalMode.currentUseWastebasketCount;
			this.useOfUndo = GameData.BlockNormalMode.currentUseUndoCount;
			this.useOfHammer = GameData.BlockNormalMode.currentUseHammerCount;
			this.totalRemoveBombCount = GameData.BlockNormalMode.totalRemoveBombCount;
		}
		else if (this.gameMode == GAME_MODE.BLOCK3)
		{
			this.currentScore = GameData.Block3Mode.currentScore;
			this.useOfWastebasket = GameData.Block3Mode.currentUseWastebasketCount;
			this.useOfUndo = GameData.Block3Mode.currentUseUndoCount;
			this.useOfHammer = GameData.Block3Mode.currentUseHammerCount;
			this.totalRemoveBombCount = GameData.Block3Mode.totalRemoveBombCount;
		}
		else if (this.gameMode == GAME_MODE.BOMB)
		{
			this.currentScore = GameData.BlockBombMode.currentScore;
			this.useOfWastebasket = GameData.BlockBombMode.currentUseWastebasketCount;
			this.useOfUndo = GameData.BlockBombMode.currentUseUndoCount;
			this.useOfHammer = GameData.BlockBombMode.currentUseHammerCount;
			// Only bomb mode restores rotationCount. In the other modes it keeps its current
			// value.
			this.rotationCount = GameData.BlockBombMode.rotationCount;
			this.totalRemoveBombCount = GameData.BlockBombMode.totalRemoveBombCount;
		}
		this.costOfWastebasket = COSTWASTEBASKET;
		this.costOfUndo = COSTUNDO;
		this.costOfHammer = COSTHAMMER;
		this.UpdateScore(0, 0);
		// Costs start at the base value and are recalculated only after a use. With zero uses the
		// formula would give 100 * 2^0 = 100 anyway.
		if (this.useOfWastebasket > 0)
		{
			this.CalculateCostOfWastebasket();
		}
		if (this.useOfUndo > 0)
		{
			this.CalculateCostOfUndo();
		}
		if (this.useOfHammer > 0)
		{
			this.CalculateCostOfHammer();
		}
		this.UpdateWasteBasketCost();
		this.UpdateUndoCost();
		this.UpdateHammerCost();
		this.StateElpSec = 0f;
		this.playHistory.Clear();
		this.StartDWATTStage();
	}

	public void NewGameForTutorial(int index)
	{
		this.board.AbandonAllTiles();
		// Fixed tutorial board and a single next block of type 1. The index argument is not read.
		int[] types = new int[]
		{
			1,
			0,
			1
		};
		this.board.GenerateTilesByTutorial(types, this.BOARD_SIZE);
		int[] nextBlockTypes = new int[]
		{
			1
		};
		this.blockManager.TurnOnForTutorial(nextBlockTypes);
	}

	public void NewGameForTest()
	{
		this.InitSaveData();
		this.InitUndoData();
		this.board.AbandonAllTiles();
		// A fixed 25-entry layout with a single next block of type 7. Score and item costs are
		// reset as in NewGame, but difficulty is not.
		int[] types = new int[]
		{
			-1,
			0,
			0,
			0,
			-1,
			0,
			7,
			7,
			0,
			-1,
			0,
			6,
			0,
			1,
			0,
			0,
			5,
			4,
			0,
			-1,
			-1,
			0,
			0,
			0,
			-1
		};
		this.board.GenerateTilesByTest(types, this.BOARD_SIZE);
		int[] nextBlockTypes = new int[]
		{
			7
		};
		this.blockManager.TurnOnForTest(nextBlockTypes);
		this.currentScore = 0;
		this.costOfWastebasket = COSTWASTEBASKET;
		this.costOfUndo = COSTUNDO;
		this.costOfHammer = COSTHAMMER;
		this.useOfWastebasket = 0;
		this.useOfUndo = 0;
		this.useOfHammer = 0;
		this.UpdateScore(0, 0);
		this.UpdateWasteBasketCost();
		this.UpdateUndoCost();
		this.UpdateHammerCost();
		this.StateElpSec = 0f;
		this.playHistory.Clear();
	}

	public void Undo()
	{
		// In normal mode the types of the block on offer are stored in undoNextBlock before the
		// board is rolled back. The array has two slots.
		if (this.gameMode == GAME_MODE.NORMAL)
		{
			GameData.BlockNormalMode.undoNextBlock = new int[2];
			for (int i = 0; i < this.blockManager.CurrentBlock.Tiles.Count; i++)
			{
				GameData.BlockNormalMode.undoNextBlock[i] = (int)this.blockManager.CurrentBlock.Tiles[i].Type;
			}
			GameData.SaveBlock();
		}
		this.board.AbandonAllTiles();
		this.board.GenerateEmptyTiles(this.BOARD_SIZE);
		// The board is rebuilt from the prevBoard snapshot that coPlaceBlock stored with
		// SavePrevBoard before its last placement.
		this.FillPrevBoardTiles();
		this.blockManager.TurnOnForUndo();
		if (this.gameMode == GAME_MODE.NORMAL)
		{
			this.currentScore = GameData.BlockNormalMode.scoreForUndo;
		}
		else if (this.gameMode == GAME_MODE.BLOCK3)
		{
			this.currentScore = GameData.Block3Mode.scoreForUndo;
		}
		else if (this.gameMode == GAME_MODE.BOMB)
		{
			this.currentScore = GameData.BlockBombMode.scoreForUndo;
		}
		this.UpdateScore(0, 0);
		// The previous snapshot is copied into the current save, and then the undo data is
		// cleared. This allows only one undo step until the next placement stores a new snapshot.
		this.UpdateSaveData();
		this.InitUndoData();
		this.useOfUndo++;
		// The first undo sets the cost to 100 * 2^1 = 200. The cost is broadcast only while
		// useOfUndo is at most 24.
		this.CalculateCostOfUndo();
		if (this.useOfUndo <= UNDO_USE_LIMIT)
		{
			this.UpdateUndoCost();
		}
		if (Make7.OnUpdateUndoButton != null)
		{
			Make7.OnUpdateUndoButton(false);
		}
		// The turn taken back no longer counts toward bomb creation.
		this.rotationCount--;
		this.board.BoardSave(this.blockManager.GetBlocks, this.blockManager.GetCanUseMaxType(), this.currentScore, this.useOfWastebasket, this.useOfUndo, this.useOfHammer, this.currentDifficulty, this.rotationCount);
		AchievementHandler.ReportUndoAchievement(this.useOfUndo);
	}

	public void UseHammer(BoardTile bt)
	{
		// The tile is cleared by BoardTile.UseHammer. Undo is then disabled, because the stored
		// snapshot no longer matches the board.
		bt.UseHammer(false);
		this.InitUndoData();
		this.useOfHammer++;
		this.CalculateCostOfHammer();
		if (this.useOfHammer <= HAMMER_USE_LIMIT)
		{
			this.UpdateHammerCost();
		}
		if (Make7.OnUpdateHammerButton != null)
		{
			// The hammer stays enabled only while GetBoardFillRate is above 0, meaning something
			// is left to hit.
			if (this.board.GetBoardFillRate() <= 0f)
			{
				Make7.OnUpdateHammerButton(false);
			}
			else
			{
				Make7.OnUpdateHammerButton(true);
			}
		}
		this.board.BoardSave(this.blockManager.GetBlocks, this.blockManager.GetCanUseMaxType(), this.currentScore, this.useOfWastebasket, this.useOfUndo, this.useOfHammer, this.currentDifficulty, this.rotationCount);
		AchievementHandler.ReportHammerAchievement(this.useOfHammer);
	}

	public void InitMake7(GAME_MODE gameMode)
	{
		// Each call adds another subscription. DeleteEvent removes them, and it must run before
		// InitMake7 is called again, or every input event is handled twice.
		BlockInputManager.OnMouseDragEvent += new Action(this.OnDragMouse);
		BlockInputManager.OnMouseDownEvent += new Action<Block>(this.OnDownMouse);
		BlockInputManager.OnMouseUpEvent += new Action(this.OnUpMouse);
		this.gameMode = gameMode;
		this.board.SetGameMode(gameMode);
		this.blockManager.SetGameMode(gameMode);
		this.board.mode = PLAY_MODE.PLAY;
		this.item_mode = ITEM_MODE.NONE;
		// This chooses which basket takes part in hit tests and animations. Bomb mode uses the
		// block3 basket.
		if (gameMode == GAME_MODE.NORMAL)
		{
			this.wastebasket = this.normalWasteBasket;
		}
		else if (gameMode == GAME_MODE.BLOCK3)
		{
			this.wastebasket = this.block3WasteBasket;
		}
		else if (gameMode == GAME_MODE.BOMB)
		{
			this.wastebasket = this.block3WasteBasket;
		}
		this.wastebasket.AnimateIdle();
	}

	public void DeleteEvent()
	{
		BlockInputManager.OnMouseDragEvent -= new Action(this.OnDragMouse);
		BlockInputManager.OnMouseDownEvent -= new Action<Block>(this.OnDownMouse);
		BlockInputManager.OnMouseUpEvent -= new Action(this.OnUpMouse);
		// Stops any running TongTong tween and resets its timer so it does not outlive the
		// session.
		if (this.wastebasketAnimationTweener != null)
		{
			HOTween.Kill(this.wastebasketAnimationTweener);
		}
		this.ResetWastebasketAnimationTimeStamp();
	}

	public void DumpTrash(bool isDrag = false)
	{
		int index = 0;
		// A click discard (isDrag false) drops the held block if there is one, and otherwise the
		// block BlockManager offers. A drag discard drops the held block and passes its id to
		// GetBlockInTrash. No coins are deducted in this method.
		if (!isDrag)
		{
			if (this.selectedBlock != null)
			{
				this.selectedBlock.Abandon();
				this.selectedBlock = null;
			}
			else
			{
				this.blockManager.Discard();
			}
		}
		else
		{
			index = this.selectedBlock.GetId;
			this.selectedBlock.Abandon();
			this.selectedBlock = null;
		}
		this.blockManager.GetBlockInTrash(index);
		this.useOfWastebasket++;
		// The fifth use sets the cost to 100 * 2^5 = 3200.
		this.CalculateCostOfWastebasket();
		if (this.useOfWastebasket <= WASTEBASKET_USE_LIMIT)
		{
			this.UpdateWasteBasketCost();
		}
		this.board.BoardSave(this.blockManager.GetBlocks, this.blockManager.GetCanUseMaxType(), this.currentScore, this.useOfWastebasket, this.useOfUndo, this.useOfHammer, this.currentDifficulty, this.rotationCount);
		AchievementHandler.ReportWastebasketAchievement(this.useOfWastebasket);
	}

	private void CalculateCostOfWastebasket()
	{
		// From the 24th use the exponent is fixed at 23, giving 838,860,800, which still fits in
		// an int.
		if (this.useOfWastebasket >= WASTEBASKET_USE_LIMIT)
		{
			this.costOfWastebasket = (int)(COSTWASTEBASKET * Mathf.Pow(2f, 23f));
		}
		else
		{
			this.costOfWastebasket = (int)(COSTWASTEBASKET * Mathf.Pow(2f, this.useOfWastebasket));
		}
	}

	private void CalculateCostOfUndo()
	{
		if (this.useOfUndo >= UNDO_USE_LIMIT)
		{
			this.costOfUndo = (int)(COSTUNDO * Mathf.Pow(2f, 23f));
		}
		else
		{
			this.costOfUndo = (int)(COSTUNDO * Mathf.Pow(2f, this.useOfUndo));
		}
	}

	private void CalculateCostOfHammer()
	{
		if (this.useOfHammer >= HAMMER_USE_LIMIT)
		{
			this.costOfHammer = (int)(COSTHAMMER * Mathf.Pow(2f, 23f));
		}
		else
		{
			this.costOfHammer = (int)(COSTHAMMER * Mathf.Pow(2f, this.useOfHammer));
		}
	}

	private void UpdateScore(int score, int tileType = 0)
	{
		// The score is added before the popup and the event, so listeners always see the new
		// total.
		this.currentScore += score;
		// A popup is shown only for a non-zero score with a positive tile type. The type selects
		// its colour from ConstData.colors at index tileType - 1, and the pooled popup is returned
		// when its animation ends.
		if (score != 0 && tileType > 0)
		{
			PopScore ps = BMPool.GetItem<PopScore>("PopScore", null);
			ps.transform.position = this.targetPopupScore.position;
			ps.SetTextColor(ConstData.colors[tileType - 1]);
			ps.Do(0f, score, delegate
			{
				BMPool.Abandon(ps.gameObject);
			});
		}
		AchievementHandler.ReportScoreAchievement(this.currentScore);
		if (Make7.OnUpdateScore != null)
		{
			Make7.OnUpdateScore(this.currentScore);
		}
	}

	private void UpdateWasteBasketCost()
	{
		if (Make7.OnUpdateWasteBasketCost != null)
		{
			Make7.OnUpdateWasteBasketCost(this.costOfWastebasket);
		}
	}

	private void UpdateUndoCost()
	{
		if (Make7.OnUpdateUndoCost != null)
		{
			Make7.OnUpdateUndoCost(this.costOfUndo);
		}
	}

	private void UpdateHammerCost()
	{
		if (Make7.OnUpdateHammerCost != null)
		{
			Make7.OnUpdateHammerCost(this.costOfHammer);
		}
	}

	protected void ResetSelectedBlockWithSound(bool playSound = true)
	{
		// This requires selectedBlock to be non-null. The block's look and position are restored,
		// the selection is cleared, and the placement preview is hidden.
		if (playSound)
		{
			BMSoundHelper.Play("block_cannot", false, 1f);
		}
		this.selectedBlock.ActiveTilesDropShadow(false);
		this.selectedBlock.SetTilesAlpha(1f);
		this.selectedBlock.InitTilesScale();
		this.selectedBlock.SnapTo(this.selectedBlockOriginPos, false);
		this.selectedBlock = null;
		this.board.HideAllShadows();
	}

	private Vector3 GetSelectedBlockPickUpPos()
	{
		// The block is drawn one tile height, scaled by the board ratio, above the pointer, and
		// one unit nearer the camera on z than its resting position.
		Vector3 mouseWorldPos = this.cam.ScreenToWorldPoint(Input.mousePosition);
		Bounds bound = Scene.GetBound(this.selectedBlock.gameObject);
		float offsetY = ConstData.TILE_HEIGHT * this.board.boardRatio;
		return new Vector3(mouseWorldPos.x, mouseWorldPos.y + offsetY, this.selectedBlockOriginPos.z - 1f);
	}

	protected virtual List<BoardTile> CheckTargetBoardTile(Block b)
	{
		// Each tile of selectedBlock is mapped to the board cell under its world position. The
		// list order matches selectedBlock.Tiles, and coPlaceBlock and OnDragMouse pair the two
		// lists by index.
		List<BoardTile> targetTiles = new List<BoardTile>();
		for (int i = 0; i < this.selectedBlock.Tiles.Count; i++)
		{
			BoardTile tileByPos = this.board.GetTileByPos(this.selectedBlock.Tiles[i].transform.position);
			if (tileByPos == null)
			{
				// If any tile lies off the board or over a cell that cannot take a block, the
				// whole placement is rejected with null.
				return null;
			}
			if (!tileByPos.CanPlaceBlock)
			{
				return null;
			}
			targetTiles.Add(tileByPos);
		}
		if (this.selectedBlock.Tiles.Count != targetTiles.Count)
		{
			return null;
		}
		return targetTiles;
	}

	private Wastebasket CheckWasteBasketArea()
	{
		for (int i = 0; i < this.selectedBlock.Tiles.Count; i++)
		{
			// This is a single ray from the pointer, not from each tile. Only a collider named
			// "Wastebasket" that carries a Wastebasket component counts as a hit.
			Ray ray = this.cam.ScreenPointToRay(Input.mousePosition);
			RaycastHit raycastHit;
			if (Physics.Raycast(ray, out raycastHit))
			{
				if (raycastHit.collider == null)
				{
					return null;
				}
				if (raycastHit.collider.name == "Wastebasket")
				{
					Wastebasket hitWastebasket = raycastHit.transform.GetComponent<Wastebasket>();
					if (hitWastebasket != null)
					{
						return hitWastebasket;
					}
					return null;
				}
			}
		}
		return null;
	}

	private void OnUpMouse()
	{
		// Release is ignored while a curtain is shown, when nothing is held, or while the held
		// block is still snapping.
		if (Scene.IsCurtain())
		{
			return;
		}
		if (this.selectedBlock == null)
		{
			return;
		}
		if (this.selectedBlock.IsSnapping)
		{
			return;
		}
		if (this.tapTutorial.IsActive)
		{
			this.tapTutorial.SetActive = false;
		}
		Wastebasket hitWastebasket = this.CheckWasteBasketArea();
		if (hitWastebasket != null)
		{
			// Dropping on the basket costs costOfWastebasket coins. If there are too few coins,
			// the block goes back and the store popup opens.
			if (PriveLio.Wallet.GetItemCount("coin") >= this.costOfWastebasket)
			{
				PriveLio.Wallet.Gain("coin", -this.costOfWastebasket, "wastebasket");
				if (Make7.OnUpdateCoin != null)
				{
					Make7.OnUpdateCoin(false, false, true);
				}
				this.DumpTrash(true);
				this.wastebasket.StopAnimation();
				this.wastebasket.AnimateClose(true);
			}
			else
			{
				this.wastebasket.StopAnimation();
				this.wastebasket.AnimateClose(true);
				this.ReturnBlock();
				Scene.ShowPopup("StorePopup", true);
			}
		}
		else
		{
			this.wastebasket.StopAnimation();
			this.wastebasket.AnimateClose(true);
			// In bomb mode, a press that never left the rotate area on a rotatable block counts as
			// a tap. The block rotates 60 degrees in place and is released.
			if (this.gameMode == GAME_MODE.BOMB && this.selectedBlock.CanRotate && !this.didEscapeFromRotateArea)
			{
				BMSoundHelper.Play("block_rotate", false, 1f);
				this.selectedBlock.SetEnableChildCollider(true);
				this.selectedBlock.ActiveTilesDropShadow(false);
				this.selectedBlock.RotateZ60();
				this.selectedBlock = null;
			}
			else
			{
				List<BoardTile> targetTiles = this.CheckTargetBoardTile(this.selectedBlock);
				if (targetTiles == null)
				{
					this.ReturnBlock();
				}
				else
				{
					// Placement runs as a coroutine that locks the scene until the turn is
					// resolved.
					base.StartCoroutine(this.coPlaceBlock(targetTiles));
				}
			}
		}
	}

	private void OnDownMouse(Block block)
	{
		if (Scene.IsCurtain())
		{
			return;
		}
		// A new press is taken only when no block is already held.
		if (this.selectedBlock == null)
		{
			this.wastebasket.ShowMessage(false);
			BMSoundHelper.Play("block_pick", false, 1f);
			this.selectedBlock = block;
			this.selectedBlockOriginPos = new Vector3(block.transform.position.x, block.transform.position.y, block.transform.position.z);
			this.selectedBlock.SetEnableChildCollider(false);
			this.selectedBlock.ActiveTilesDropShadow(true);
			this.touchBeginPos = this.cam.ScreenToWorldPoint(Input.mousePosition);
			this.didEscapeFromRotateArea = false;
			this.blockManager.RotateAreaSetActive(true);
			// The basket's collider is enlarged by 70% of the block's half-width and 20% of its
			// half-height, so a block with half-width 1 adds 0.7. ReturnBlock restores the base
			// size.
			Bounds renderBound = Scene.GetRenderBound(this.selectedBlock.gameObject);
			Vector3 baseColliderSize = this.wastebasket.wasteColliderSize;
			Vector3 colliderPadding = new Vector3(renderBound.extents.x * 0.7f, renderBound.extents.y * 0.2f, 1f);
			this.wastebasket.SetColliderSize(baseColliderSize + colliderPadding);
		}
	}

	private void OnDragMouse()
	{
		if (Scene.IsCurtain())
		{
			return;
		}
		// The held block does not follow the pointer while it is snapping back.
		if (this.selectedBlock.IsSnapping)
		{
			return;
		}
		if (!this.didEscapeFromRotateArea)
		{
			// Until the pointer moves 0.3 world units from where the press began, the block stays
			// put and the press may still become a rotate tap.
			float dragDistance = Vector2.Distance(this.touchBeginPos, this.cam.ScreenToWorldPoint(Input.mousePosition));
			if (dragDistance >= BLOCK_MOVE_MIN_DISTANCE)
			{
				this.didEscapeFromRotateArea = true;
				this.blockManager.RotateAreaSetActive(false);
				if (this.selectedBlock != null)
				{
					this.selectedBlock.ActiveIndicatorWithScaleAnimation(false);
				}
			}
			else
			{
				return;
			}
		}
		Vector3 selectedBlockPickUpPos = this.GetSelectedBlockPickUpPos();
		this.selectedBlock.transform.position = selectedBlockPickUpPos;
		this.board.HideAllShadows();
		// Shadows are cleared and redrawn on each drag event, and only when every tile of the
		// block fits.
		List<BoardTile> targetTiles = this.CheckTargetBoardTile(this.selectedBlock);
		if (targetTiles != null)
		{
			for (int i = 0; i < targetTiles.Count; i++)
			{
				targetTiles[i].ShowShadow(this.selectedBlock.Tiles[i]);
			}
		}
		Wastebasket hitWastebasket = this.CheckWasteBasketArea();
		if (hitWastebasket != null)
		{
			// Over the basket the block is drawn at half alpha and half scale, and the basket
			// opens.
			this.selectedBlock.SetTilesAlpha(0.5f);
			this.selectedBlock.transform.localScale = Vector3.one * this.selectedBlock.scale * 0.5f;
			this.wastebasket.AnimateOpen();
		}
		else
		{
			this.selectedBlock.SetTilesAlpha(1f);
			this.selectedBlock.transform.localScale = Vector3.one * this.selectedBlock.scale;
			this.wastebasket.AnimateClose(true);
		}
	}

	protected virtual IEnumerator coPlaceBlock(List<BoardTile> targetTiles)
	{
		PriveLio.Diagnostics.Debugger.Assert(targetTiles != null, "coPlaceBlock : parameter targetTiles is null");
		// The scene stays locked through merges, scoring and bomb updates until Scene.Unlock at
		// the end of this coroutine.
		Scene.Lock();
		this.selectedBlock.ActiveTilesDropShadow(false);
		this.board.HideAllShadows();
		BMSoundHelper.Play("block_put", false, 1f);
		for (int i = 0; i < targetTiles.Count; i++)
		{
			// Cells are filled in the same order as the block's tiles, as CheckTargetBoardTile
			// guarantees.
			targetTiles[i].PlaceBlock(this.selectedBlock.Tiles[i].Type);
		}
		this.selectedBlock.Abandon();
		// The undo snapshot is stored right after placement, before any merge changes the board.
		this.board.SavePrevBoard(this.blockManager.GetBlocks);
		this.blockManager.RemoveUsedBlock(this.selectedBlock);
		this.selectedBlock = null;
		GameData.saveData.maxUseNumberForUndo = (int)this.blockManager.GetCanUseMaxType();
		GameData.SaveBlock();
		// The placed cells are sorted by Number before merge groups are searched.
		targetTiles.Sort((BoardTile a, BoardTile b) => a.Number.CompareTo(b.Number));
		List<Make7.MergedTypeCount> mergedInfos;
		mergedInfos = new List<Make7.MergedTypeCount>();
		bool isFinal = false;
		int explosionBombCount = 0;
		// i advances only when a cell is skipped. After a merge the same cell is checked again
		// with its upgraded type, so a new tile can merge with neighbours of that type. That chain
		// is what raises the combo count.
		for (int i = 0; i < targetTiles.Count;)
		{
			bool isBiggestTileNum = i >= targetTiles.Count - 1;
			// Where neighbouring entries share a Type, only the last of that run starts a search.
			// Empty cells, including those cleared by an earlier merge or explosion, are skipped.
			if (!isBiggestTileNum && targetTiles[i].Type == targetTiles[i + 1].Type)
			{
				i++;
				continue;
			}
			if (targetTiles[i].Type == Tile.TYPE.EMPTY)
			{
				i++;
				continue;
			}
			List<Make7.MergedOrder> mergedOrders = new List<Make7.MergedOrder>();
			mergedOrders.Add(new Make7.MergedOrder(null, targetTiles[i], 0));
			mergedOrders = this.GetConnectedTileWithSameNumber(targetTiles[i], mergedOrders, -1);
			if (i == targetTiles.Count - 1)
			{
				isFinal = true;
			}
			if (mergedOrders.Count < CAN_MERGE_MIN_COUNT)
			{
				i++;
				continue;
			}
			mergedInfos.Add(new Make7.MergedTypeCount(mergedOrders[0].boardTile.Type, mergedOrders.Count));
			// The first group merged in a turn has combo 0, the second combo 1, and so on.
			int combo = mergedInfos.Count - 1;
			int groupBombCount = this.GetBombTileCount(mergedOrders);
			explosionBombCount += groupBombCount;
			// Only this group's bombs are added: with two bomb-bearing groups of 1 and 2 bombs,
			// the saved total grows by 1 and then by 2.
			GameData.saveData.totalRemoveBombCount += groupBombCount;
			GameData.SaveBlock();
			AchievementHandler.ReportRemoved7BombinOndeRoundinBombMode();
			yield return base.StartCoroutine(this.coMergeTiles(mergedOrders, targetTiles[i], isFinal, combo));
		}
		if (mergedInfos.Count > 0)
		{
			int scoreSum = this.CalculateMergedScoreSum(mergedInfos);
			if (explosionBombCount > 0)
			{
				// Each bomb in a merged group triples the turn's score. With 2 bombs, a sum of 30
				// becomes 30 * 9 = 270.
				int factor = 1;
				for (int j = 0; j < explosionBombCount; j++)
				{
					factor *= 3;
				}
				scoreSum *= factor;
			}
			// The popup colour comes from the type of the last group merged.
			this.UpdateScore(scoreSum, (int)mergedInfos[mergedInfos.Count - 1].type);
		}
		if (this.gameMode == GAME_MODE.BOMB)
		{
			yield return new WaitForSeconds(0.1f);
			// With CREATE_BOMB_TURN 4, bombs appear when rotationCount reaches 4, 8, 12 and so on.
			// Existing bombs update first.
			this.rotationCount++;
			this.board.UpdateBomb();
			if (this.rotationCount % CREATE_BOMB_TURN == 0)
			{
				this.board.CreateBomb(BOMB_COUNTDOWN);
			}
		}
		// A count of zero means no free cell is left, and the game ends or offers a resume (else
		// branch).
		int placeableBlockTileCount = this.board.GetPlaceableBlockTileCount();
		if (placeableBlockTileCount > 0)
		{
			if (Make7.OnUpdateHammerButton != null)
			{
				if (this.board.GetBoardFillRate() <= 0f)
				{
					Make7.OnUpdateHammerButton(false);
				}
				else
				{
					Make7.OnUpdateHammerButton(true);
				}
			}
			// A new set of blocks is dealt once every offered block has been used. Its size
			// depends on how many cells are free.
			if (this.blockManager.GetBlocks.Count <= 0)
			{
				this.blockManager.UpdateList(placeableBlockTileCount);
			}
			this.board.BoardSave(this.blockManager.GetBlocks, this.blockManager.GetCanUseMaxType(), this.currentScore, this.useOfWastebasket, this.useOfUndo, this.useOfHammer, this.currentDifficulty, this.rotationCount);
			if (Make7.OnUpdateUndoButton != null)
			{
				Make7.OnUpdateUndoButton(true);
			}
			if (this.gameMode == GAME_MODE.NORMAL)
			{
				// Normal mode also uses the bomb-rotation placement check.
				if (!this.board.CanPlaceableBlockTileForBombRotationMode(this.blockManager.GetBlocks))
				{
					BMSoundHelper.StopBGM(0, true, 1.5f);
					Scene.QueuePopup("OutOfMovesPopup", null, delegate(object parms)
					{
						this.ProcessEndGame();
					});
				}
			}
			else if (this.gameMode == GAME_MODE.BLOCK3)
			{
				if (!this.board.CanPlaceableBlockTileForBlock3Mode(this.blockManager.GetBlocks))
				{
					BMSoundHelper.StopBGM(0, true, 1.5f);
					Scene.QueuePopup("OutOfMovesPopup", null, delegate(object parms)
					{
						this.ProcessEndGame();
					});
				}
			}
			else if (this.gameMode == GAME_MODE.BOMB)
			{
				// The out-of-moves popup is skipped when a bomb is exploding, because the
				// detonation path below ends the game itself.
				if (!this.board.CanPlaceableBlockTileForBombRotationMode(this.blockManager.GetBlocks) && !this.board.IsExplosionBomb())
				{
					BMSoundHelper.StopBGM(0, true, 1.5f);
					Scene.QueuePopup("OutOfMovesPopup", null, delegate(object parms)
					{
						this.ProcessEndGame();
					});
				}
				if (this.board.IsExplosionBomb())
				{
					BoardTile bombTile = this.board.GetExplosionTile();
					if (bombTile != null)
					{
						bombTile.AnimateExplosionBomb();
					}
					yield return new WaitForSeconds(0.5f);
					// The game ends after the detonation animation. The out-of-moves popup is
					// not queued then, so ProcessEndGame runs once.
					yield return base.StartCoroutine(this.coAnimateDetonate());
					this.ProcessEndGame();
				}
			}
		}
		else
		{
			this.selectedBlock = null;
			// The resume offer appears only in normal mode, once per game, and only when a
			// rewarded video can be shown. Otherwise the game ends at once.
			if (AdManager.IsPossibleToShowVideo() && !this.haveSeenResumeAd && this.gameMode == GAME_MODE.NORMAL)
			{
				Scene.ShowPopup("ResumePopup", null, delegate(object parm)
				{
					this.OnCloseResumePopup(parm);
				});
			}
			else
			{
				this.ProcessEndGame();
			}
		}
		Scene.Unlock();
		yield break;
	}

	protected List<Make7.MergedOrder> GetConnectedTileWithSameNumber(BoardTile _bt, List<Make7.MergedOrder> _mao, int order = -1)
	{
		// order is the depth from the starting tile. The first call raises -1 to 0, so the start
		// entry and its direct neighbours both have order 0, and their neighbours have order 1.
		order++;
		for (int i = 0; i < 6; i++)
		{
			// Each of the six directions is searched with GetSameNumberAtDirection. A tile not yet
			// in the list is added with _bt as its parent, and the search continues from it.
			BoardTile sameNumberAtDirection = this.board.GetSameNumberAtDirection(_bt, (ConstData.DIR)i);
			if (sameNumberAtDirection != null)
			{
				if ((from x in _mao
				where x.boardTile == sameNumberAtDirection
				select x).ToList<Make7.MergedOrder>().Count <= 0)
				{
					_mao.Add(new Make7.MergedOrder(_bt, sameNumberAtDirection, order));
					List<Make7.MergedOrder> connectedTileWithSameNumber = this.GetConnectedTileWithSameNumber(sameNumberAtDirection, _mao, order);
					List<Make7.MergedOrder>.Enumerator enumerator = connectedTileWithSameNumber.GetEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							Make7.MergedOrder m = enumerator.Current;
							if ((from x in _mao
							where x.boardTile == m.boardTile
							select x).ToList<Make7.MergedOrder>().Count <= 0)
							{
								_mao.Add(m);
							}
						}
					}
					finally
					{
						enumerator.Dispose();
					}
				}
				else
				{
					// If a tile already listed was reached at a greater depth, it moves to this
					// shallower path, taking the lower order and _bt as its parent. Index 0, the
					// starting tile, is never changed.
					int foundIndex = _mao.FindIndex((Make7.MergedOrder x) => x.boardTile == sameNumberAtDirection && x.order > order);
					if (foundIndex > 0)
					{
						Make7.MergedOrder value = _mao[foundIndex];
						value.order = order;
						value.parentTile = _bt;
						_mao[foundIndex] = value;
					}
				}
			}
		}
		return _mao;
	}

	private void GetConnectedTileWithSameNumberByDistance(BoardTile _bt, List<List<Make7.MergedOrder>> _mao, int order = 0)
	{
		// For each of the six neighbours with the same Type as _bt, a fresh list is built, filled
		// with that neighbour's connected group, stored in _mao and logged.
		for (int i = 0; i < 6; i++)
		{
			List<Make7.MergedOrder> list = new List<Make7.MergedOrder>();
			BoardTile boardTile = _bt[(ConstData.DIR)i];
			if (boardTile != null && boardTile.Type == _bt.Type && (from x in list
			where x.boardTile == boardTile
			select x).ToList<Make7.MergedOrder>().Count <= 0)
			{
				list.Add(new Make7.MergedOrder(_bt, boardTile, order));
				_mao.Add(this.GetConnectedTileWithSameNumber(boardTile, list, order));
				for (int j = 0; j < list.Count; j++)
				{
					Debug.Log("j : " + j + ", bt : " + list[j].boardTile);
				}
			}
		}
	}

	protected IEnumerator coMergeTiles(List<Make7.MergedOrder> _mao, BoardTile _pivot, bool isFinal, int combo = 0)
	{
		float tileMergeAniTime1 = 0f;
		float tileMergeAniTime2 = 0f;
		float tileMergeResultAniTime = 0f;
		// Block3 and bomb modes use merge timings 1.1 times the normal ones: 0.22, 0.187 and 0.473
		// s. The check reads GameData.GameMode, not this.gameMode.
		if (GameData.GameMode == GAME_MODE.NORMAL)
		{
			tileMergeAniTime1 = TILE_MERGE_ANI_TIME_1;
			tileMergeAniTime2 = TILE_MERGE_ANI_TIME_2;
			tileMergeResultAniTime = TILE_MERGE_RESULT_ANI_TIME;
		}
		else if (GameData.GameMode == GAME_MODE.BLOCK3 || GameData.GameMode == GAME_MODE.BOMB)
		{
			tileMergeAniTime1 = 0.22f;
			tileMergeAniTime2 = 0.187f;
			tileMergeResultAniTime = 0.473f;
		}
		Tile.TYPE mergedType = _mao[0].boardTile.Type;
		// OrderBy is stable, so the order-0 start tile stays at index 0 and becomes the merge
		// target for every order-0 entry.
		_mao = (from x in _mao
		orderby x.order
		select x).ToList<Make7.MergedOrder>();
		// The first pass only sets state. Each link's parent, or the pivot for order-0 entries,
		// shows a pad toward the incoming tile, and numbers and bombs are hidden before anything
		// moves.
		for (int i = _mao.Count - 1; i > 0; i--)
		{
			int order = _mao[i].order;
			ConstData.DIR dir = ConstData.DIR.MAX;
			_mao[i].boardTile.SetActualTile7Active(false);
			if (order != 0)
			{
				if (i - 1 >= 0)
				{
					dir = this.GetDirectionByPT(this.BOARD_SIZE.x, _mao[i].boardTile.PT, _mao[i].parentTile.PT);
				}
				_mao[i].parentTile.SetPadActive(dir, true);
				_mao[i].parentTile.SetNumberTextActive(false);
				_mao[i].parentTile.SetBombActive(false);
			}
			else
			{
				if (i - 1 >= 0)
				{
					dir = this.GetDirectionByPT(this.BOARD_SIZE.x, _mao[i].boardTile.PT, _mao[0].boardTile.PT);
				}
				_mao[0].boardTile.SetPadActive(dir, true);
				_mao[0].boardTile.SetNumberTextActive(false);
				_mao[0].boardTile.SetActualTile7Active(false);
				_mao[0].boardTile.SetBombActive(false);
			}
			_mao[i].boardTile.SetNumberTextActive(false);
			_mao[i].boardTile.SetBombActive(false);
		}
		int lastOrder = _mao[_mao.Count - 1].order;
		// From the deepest entry inward, each tile slides into its parent and is cleared to EMPTY.
		// The coroutine waits tileMergeAniTime2 when the depth changes and tileMergeAniTime1 at
		// the final step into the pivot.
		for (int j = _mao.Count - 1; j > 0; j--)
		{
			int order = _mao[j].order;
			ConstData.DIR dir = ConstData.DIR.MAX;
			if (order != 0)
			{
				if (j - 1 >= 0)
				{
					dir = this.GetDirectionByPT(this.BOARD_SIZE.x, _mao[j].boardTile.PT, _mao[j].parentTile.PT);
				}
				_mao[j].boardTile.SetActualTileActive(false);
				_mao[j].boardTile.SetNumberTextActive(false);
				if (j - 1 == 0)
				{
					_mao[j].parentTile.AnimateMergeSource(dir, true);
					yield return new WaitForSeconds(tileMergeAniTime1);
				}
				else
				{
					_mao[j].parentTile.AnimateMergeSource(dir, false);
					if (j - 1 >= 0 && order != _mao[j - 1].order)
					{
						yield return new WaitForSeconds(tileMergeAniTime2);
					}
				}
				_mao[j].boardTile.SetTile(Tile.TYPE.EMPTY, false);
			}
			else
			{
				if (j - 1 >= 0)
				{
					dir = this.GetDirectionByPT(this.BOARD_SIZE.x, _mao[j].boardTile.PT, _mao[0].boardTile.PT);
				}
				_mao[0].boardTile.AnimateMergeSource(dir, true);
				_mao[j].boardTile.SetTile(Tile.TYPE.EMPTY, false);
				if (j - 1 == 0)
				{
					yield return new WaitForSeconds(tileMergeAniTime1);
				}
			}
			if (j - 1 == 0)
			{
				BMSoundHelper.Play("slide", false, 1f);
			}
			lastOrder = order;
		}
		// The sound, achievement and popup for a combo start with the second group of a turn.
		if (combo > 0)
		{
			this.PlayComboSound(combo);
			AchievementHandler.ReportComboAchievement(combo);
			PopCombo pc = BMPool.GetItem<PopCombo>("PopCombo", null);
			pc.transform.position = this.targetPopupCombo.position;
			pc.Do(0f, combo, delegate
			{
				BMPool.Abandon(pc.gameObject);
			});
		}
		// The pivot moves up by one type. If that would reach MAX, the pivot explodes instead of
		// changing, and the scene is locked again until the Lucky 7 band has finished.
		Tile.TYPE targetType = mergedType + 1;
		if (targetType == Tile.TYPE.MAX)
		{
			int explosion7Count = 0;
			if (this.gameMode == GAME_MODE.NORMAL)
			{
				explosion7Count = GameData.BlockNormalMode.explosion7Count + 1;
			}
			else if (this.gameMode == GAME_MODE.BLOCK3)
			{
				explosion7Count = GameData.Block3Mode.explosion7Count + 1;
			}
			else if (this.gameMode == GAME_MODE.BOMB)
			{
				explosion7Count = GameData.BlockBombMode.explosion7Count + 1;
			}
			GameData.saveData.explosion7Count = explosion7Count;
			GameData.SaveBlock();
			Scene.Lock();
			yield return base.StartCoroutine(this.coExplodeMAXType(_pivot, false));
			AchievementHandler.ReportExplosion7Achievement();
		}
		else
		{
			// The new type is added to the types BlockManager may deal, and the pivot takes that
			// type.
			this.blockManager.AddCanUseType(targetType);
			_pivot.SetTile(targetType, false);
			// The make counters are indexed from NO2, so a result of NO2 lands in slot 0.
			int index = (int)(targetType - Tile.TYPE.NO2);
			int makeCount = 0;
			if (this.gameMode == GAME_MODE.NORMAL)
			{
				makeCount = GameData.BlockNormalMode.makeCount[index] + 1;
			}
			else if (this.gameMode == GAME_MODE.BLOCK3)
			{
				makeCount = GameData.Block3Mode.makeCount[index] + 1;
			}
			else if (this.gameMode == GAME_MODE.BOMB)
			{
				makeCount = GameData.BlockBombMode.makeCount[index] + 1;
			}
			GameData.saveData.makeCount[index] = makeCount;
			GameData.SaveBlock();
			this.PlayMergeSound(targetType);
			_pivot.AnimateMergeResult();
			yield return new WaitForSeconds(tileMergeResultAniTime);
			if (targetType > Tile.TYPE.NO1)
			{
				AchievementHandler.ReportMakeAchievement((int)targetType);
			}
			AchievementHandler.ReportMadeSeven10TimeinBombMode();
		}
		yield break;
	}

	private void GetOddTiles(ref List<BoardTile> btl, BoardTile _bt)
	{
		// These six cells are the RU, R, RD, LD, L and LU neighbours that GetDirectionInEven
		// recognises. A cell off the board may come back null, and coExplodeMAXType skips it.
		btl.Add(this.board.GetTile(_bt.PT.x + 1, _bt.PT.y + 1));
		btl.Add(this.board.GetTile(_bt.PT.x + 1, _bt.PT.y));
		btl.Add(this.board.GetTile(_bt.PT.x + 1, _bt.PT.y - 1));
		btl.Add(this.board.GetTile(_bt.PT.x, _bt.PT.y - 1));
		btl.Add(this.board.GetTile(_bt.PT.x - 1, _bt.PT.y));
		btl.Add(this.board.GetTile(_bt.PT.x, _bt.PT.y + 1));
	}

	private void GetEvenTiles(ref List<BoardTile> btl, BoardTile _bt)
	{
		// These six cells are the RU, R, RD, LD, L and LU neighbours that GetDirectionInOdd
		// recognises.
		btl.Add(this.board.GetTile(_bt.PT.x, _bt.PT.y + 1));
		btl.Add(this.board.GetTile(_bt.PT.x + 1, _bt.PT.y));
		btl.Add(this.board.GetTile(_bt.PT.x, _bt.PT.y - 1));
		btl.Add(this.board.GetTile(_bt.PT.x - 1, _bt.PT.y - 1));
		btl.Add(this.board.GetTile(_bt.PT.x - 1, _bt.PT.y));
		btl.Add(this.board.GetTile(_bt.PT.x - 1, _bt.PT.y + 1));
	}

	private IEnumerator coExplodeMAXType(BoardTile _bt, bool isForResume = false)
	{
		List<BoardTile> btl = new List<BoardTile>();
		btl.Add(_bt);
		if (isForResume)
		{
			yield return new WaitForSeconds(0.5f);
		}
		// The offset pattern depends on both the row parity and the board width parity. With an
		// odd width, even rows use the pattern that matches GetDirectionByPT.
		if (_bt.PT.y % 2 == 0)
		{
			if (this.BOARD_SIZE.x % 2 != 0)
			{
				this.GetEvenTiles(ref btl, _bt);
			}
			else
			{
				this.GetOddTiles(ref btl, _bt);
			}
		}
		else if (this.BOARD_SIZE.x % 2 != 0)
		{
			this.GetOddTiles(ref btl, _bt);
		}
		else
		{
			this.GetEvenTiles(ref btl, _bt);
		}
		Sequence seq = new Sequence();
		for (int i = 0; i < btl.Count; i++)
		{
			// Null and empty cells are skipped. Index 0 is the exploding tile itself and the rest
			// are its neighbours.
			if (!(btl[i] == null) && btl[i].Type != Tile.TYPE.EMPTY)
			{
				if (i == 0)
				{
					seq.Insert(0.05f, btl[i].AnimateExplodeMAX());
					// The tile is set to EMPTY at once, while its animation is only queued, so the
					// board state is final before the sequence plays.
					btl[i].SetTile(Tile.TYPE.EMPTY, false);
					seq.Insert(0.55f, btl[i].AnimateAfterExplode5());
					BMSoundHelper.Play("7explode", false, 1f);
					if (!isForResume)
					{
						// Scene.Unlock runs when the Lucky 7 band finishes. It releases the
						// Scene.Lock taken in coMergeTiles. The resume path never takes that lock
						// and shows no band.
						seq.InsertCallback(0.55f, delegate
						{
							this.bandLucky7.gameObject.SetActive(true);
							this.bandLucky7.Do(0f, delegate
							{
								this.bandLucky7.gameObject.SetActive(false);
								Scene.Unlock();
							});
						});
					}
				}
				else
				{
					if (!isForResume)
					{
						// Each non-empty neighbour adds its type value to currentScore directly.
						// No event fires here; the later UpdateScore in coPlaceBlock broadcasts
						// the new total.
						this.currentScore += (int)btl[i].Type * SCORE_MULTIPLY;
					}
					ConstData.DIR dir = this.GetDirectionByPT(this.BOARD_SIZE.x, btl[0].PT, btl[i].PT);
					seq.Insert(0.6f, btl[i].AnimateAfterExplode6(dir, 0f));
					seq.Insert(0.6f, btl[i].AnimateAfterExplode7(dir, 0f));
					seq.Insert(0.85f, btl[i].AnimateAfterExplode8(dir, false));
				}
			}
		}
		seq.Play();
		yield return base.StartCoroutine(seq.WaitForCompletion());
		if (isForResume)
		{
			// Only the resume path saves here. In the merge path, coPlaceBlock saves the board
			// after the turn.
			this.board.BoardSave(this.blockManager.GetBlocks, this.blockManager.GetCanUseMaxType(), this.currentScore, this.useOfWastebasket, this.useOfUndo, this.useOfHammer, this.currentDifficulty, this.rotationCount);
		}
		yield break;
	}

	private IEnumerator coAnimateDetonate()
	{
		Vector3 camOriginalPos = Scene.SceneCamera.transform.localPosition;
		// The camera shakes for one second. The amplitude starts at 2 and drops by 2 per second,
		// reaching about 0 as the time runs out, and then the camera is put back exactly.
		float shakeAmount = 2f;
		float shakeTime = 1f;
		while (shakeTime > 0f)
		{
			Scene.SceneCamera.transform.localPosition = camOriginalPos + UnityEngine.Random.insideUnitSphere * shakeAmount;
			yield return null;
			shakeTime -= Time.deltaTime;
			shakeAmount -= Time.deltaTime * 2f;
		}
		Scene.SceneCamera.transform.localPosition = camOriginalPos;
		yield break;
	}

	private int CalculateMergedScoreSum(List<Make7.MergedTypeCount> _mergedTypeCounts)
	{
		Tile.TYPE prevType = Tile.TYPE.EMPTY;
		int chainScore = 0;
		int chainLength = 0;
		int totalScore = 0;
		// Score for a group of S tiles, indexed by group size. Sizes of 7 or more use the last
		// entry, 420.
		int[] sevenScores = new int[]
		{
			0,
			0,
			0,
			42,
			70,
			175,
			420
		};
		// Groups in merge order form chains while each type is exactly one above the previous
		// type. Each chain adds its summed group scores multiplied by the factorial of its length.
		for (int i = 0; i < _mergedTypeCounts.Count; i++)
		{
			if (prevType == Tile.TYPE.EMPTY)
			{
				prevType = _mergedTypeCounts[i].type;
				if (_mergedTypeCounts[i].type == Tile.TYPE.S)
				{
					int count = _mergedTypeCounts[i].count;
					if (count >= sevenScores.Length)
					{
						count = 6;
					}
					chainScore += sevenScores[count];
				}
				else
				{
					// A group that is not S scores its type value times its size. A type with
					// value 2 in a group of 3 scores 6.
					chainScore += (int)_mergedTypeCounts[i].type * _mergedTypeCounts[i].count;
				}
				chainLength++;
			}
			else if (prevType + 1 == _mergedTypeCounts[i].type)
			{
				prevType = _mergedTypeCounts[i].type;
				if (_mergedTypeCounts[i].type == Tile.TYPE.S)
				{
					int count = _mergedTypeCounts[i].count;
					if (count >= sevenScores.Length)
					{
						count = 6;
					}
					chainScore += sevenScores[count];
				}
				else
				{
					chainScore += (int)_mergedTypeCounts[i].type * _mergedTypeCounts[i].count;
				}
				chainLength++;
			}
			else
			{
				// When the chain breaks, the finished chain is added. For example, types 3 then 2
				// with three tiles each give 9 * 1! and then 6 * 1!, 15 in total. Types 2 then 3
				// form one chain: (6 + 9) * 2! = 30.
				prevType = _mergedTypeCounts[i].type;
				int factorial = 1;
				while (chainLength > 0)
				{
					factorial *= chainLength--;
				}
				totalScore += chainScore * factorial;
				chainScore = 0;
				if (_mergedTypeCounts[i].type == Tile.TYPE.S)
				{
					int count = _mergedTypeCounts[i].count;
					if (count >= sevenScores.Length)
					{
						count = 6;
					}
					chainScore += sevenScores[count];
				}
				else
				{
					chainScore += (int)_mergedTypeCounts[i].type * _mergedTypeCounts[i].count;
				}
				chainLength++;
			}
			if (i == _mergedTypeCounts.Count - 1)
			{
				int factorial = 1;
				while (chainLength > 0)
				{
					factorial *= chainLength--;
				}
				totalScore += chainScore * factorial;
			}
		}
		return totalScore * SCORE_MULTIPLY;
	}

	public void ProcessEndGame()
	{
		// CheckDifficulty must run before prevScore is overwritten, because it compares this
		// game's score with the previous one.
		BMSoundHelper.StopBGM(0, true, 1.5f);
		this.EndDWATTStage();
		string playHistoryInfo = TurnInfo.ConvertInfo(this.playHistory);
		string logParams = string.Concat(new object[]
		{
			"&difficulty=",
			this.currentDifficulty.ToString(),
			"&playHistory=",
			playHistoryInfo,
			"&cleartime=",
			this.StateElpSec,
			"&score=",
			this.currentScore
		});
		DWATTHelper.logEvent("customEvent", new object[]
		{
			this.currentDifficulty.ToString(),
			this.StateElpSec.ToString(),
			this.currentScore.ToString(),
			this.useOfWastebasket.ToString()
		});
		this.CheckDifficulty();
		AchievementHandler.EndedRoundWithExactly777(this.currentScore);
		GameData.saveData.prevScore = this.currentScore;
		AchievementHandler.ReportPlayAchievement();
		AchievementHandler.ReportPlayedBombModeSevenTime();
		AchievementHandler.ReportUnderScoreAchievement(this.currentScore);
		int bestScore = 0;
		if (this.gameMode == GAME_MODE.NORMAL)
		{
			bestScore = GameData.BlockNormalMode.bestScore;
		}
		else if (this.gameMode == GAME_MODE.BLOCK3)
		{
			bestScore = GameData.Block3Mode.bestScore;
		}
		else if (this.gameMode == GAME_MODE.BOMB)
		{
			bestScore = GameData.BlockBombMode.bestScore;
		}
		// The coin reward comes from the score brackets in GetClearRewardCoin and is doubled while
		// the player holds any "coin2x".
		int rewardCoin = this.GetClearRewardCoin();
		if (PriveLio.Wallet.GetItemCount("coin2x") > 0)
		{
			rewardCoin *= 2;
		}
		PriveLio.Wallet.Gain("coin", rewardCoin, "clear");
		// bestScore still holds the old best, and that old value is what the clear popup receives.
		if (this.currentScore > bestScore)
		{
			GameData.saveData.bestScore = this.currentScore;
			GameData.SaveBlock();
			AchievementHandler.ReportBestScore();
		}
		AchievementHandler.ReportScoredOver7000inAllmodesinSevenDays();
		int playCount = 0;
		if (this.gameMode == GAME_MODE.NORMAL)
		{
			playCount = GameData.BlockNormalMode.playCount + 1;
		}
		else if (this.gameMode == GAME_MODE.BLOCK3)
		{
			playCount = GameData.Block3Mode.playCount + 1;
		}
		else if (this.gameMode == GAME_MODE.BOMB)
		{
			playCount = GameData.BlockBombMode.playCount + 1;
		}
		GameData.saveData.playCount = playCount;
		GameData.SaveBlock();
		// The in-progress save and undo snapshot are cleared once the results are recorded.
		this.InitSaveData();
		this.InitUndoData();
		// This is evaluated before the clear popup is queued. IsShowRate returns false while a
		// popup is open, and evaluating it also updates its daily counter.
		bool isShowRate = this.IsShowRate();
		object[] popupParams = new object[]
		{
			this.currentScore,
			bestScore,
			rewardCoin
		};
		Scene.QueuePopup("ClearPopup", popupParams, delegate(object parm)
		{
			this.OnCloseClearPopup(parm, isShowRate);
		});
	}

	private void ProcessClearPopupCallBack(object parm)
	{
		// Any playing BGM is stopped first. RETRY starts it again and begins a new game, and MAIN
		// changes scene. Any other command changes nothing more.
		if (BMSoundHelper.IsPlaying("bgm"))
		{
			BMSoundHelper.StopBGM(0, false, 0f);
		}
		string command = (string)parm;
		if (command != null)
		{
			if (!(command == "RETRY"))
			{
				if (command == "MAIN")
				{
					Scene.ChangeTo("MainScene", null);
				}
			}
			else
			{
				if (!BMSoundHelper.IsPlaying("bgm"))
				{
					BMSoundHelper.PlayBGM("bgm", 0, true, true);
				}
				RandomBoxManager.ResetTime();
				this.NewGame();
			}
		}
	}

	public void ClickAnimationWastebasket()
	{
		// Completing an unfinished sequence first keeps two tweens from driving the same block.
		if (this.seq != null)
		{
			this.seq.Complete();
		}
		Vector3 position = this.blockManager.CurrentBlock.transform.position;
		this.seq = new Sequence();
		// The block follows a 0.5 s linear path left and down by (-2.5, -0.2) and then (-4.36,
		// -1.66) while shrinking to half scale.
		Vector3[] path = new Vector3[]
		{
			position,
			new Vector3(position.x - 2.5f, position.y - 0.2f, position.z),
			new Vector3(position.x - 4.36f, position.y - 1.66f, position.z)
		};
		TweenParms parms = new TweenParms().Prop("position", new PlugVector3Path(path, PathType.Linear)).IntId(this.blockManager.CurrentBlock.transform.GetInstanceID()).Ease(EaseType.EaseInOutQuad);
		this.seq.Append(HOTween.To(this.blockManager.CurrentBlock.transform, 0.5f, parms));
		parms = new TweenParms().Prop("localScale", Vector3.one * this.blockManager.CurrentBlock.scale * 0.5f).Ease(EaseType.EaseOutQuad);
		this.seq.Insert(0f, HOTween.To(this.blockManager.CurrentBlock.transform, 0.5f, parms));
		float dumpDelay = 0.22f;
		// The basket opens at 0.3 s, and the block is discarded and the basket closed 0.22 s
		// later.
		this.seq.InsertCallback(0.3f, delegate
		{
			this.wastebasket.AnimateOpen();
		});
		this.seq.InsertCallback(0.3f + dumpDelay, delegate
		{
			this.blockManager.CurrentBlock.SetTilesAlpha(0.5f);
			this.wastebasket.StopAnimation();
			this.DumpTrash(false);
			this.wastebasket.AnimateClose(true);
		});
		this.seq.Play();
	}

	public int GetWastebasketCost()
	{
		return this.costOfWastebasket;
	}

	public int GetUndoCost()
	{
		return this.costOfUndo;
	}

	public int GetHammerCost()
	{
		return this.costOfHammer;
	}

	public static ConstData.DIR GetDirectionInOdd(Point fromP, Point toP)
	{
		// This covers the rows where a cell's upper and lower right neighbours share its x. The
		// result is MAX when toP is not one of the six neighbours.
		if (fromP.x == toP.x && fromP.y + 1 == toP.y)
		{
			return ConstData.DIR.RU;
		}
		if (fromP.x + 1 == toP.x && fromP.y == toP.y)
		{
			return ConstData.DIR.R;
		}
		if (fromP.x == toP.x && fromP.y - 1 == toP.y)
		{
			return ConstData.DIR.RD;
		}
		if (fromP.x - 1 == toP.x && fromP.y - 1 == toP.y)
		{
			return ConstData.DIR.LD;
		}
		if (fromP.x - 1 == toP.x && fromP.y == toP.y)
		{
			return ConstData.DIR.L;
		}
		if (fromP.x - 1 == toP.x && fromP.y + 1 == toP.y)
		{
			return ConstData.DIR.LU;
		}
		return ConstData.DIR.MAX;
	}

	public static ConstData.DIR GetDirectionInEven(Point fromP, Point toP)
	{
		// This covers the rows where the right-side neighbours sit at x + 1 and the left-side ones
		// share x.
		if (fromP.x + 1 == toP.x && fromP.y + 1 == toP.y)
		{
			return ConstData.DIR.RU;
		}
		if (fromP.x + 1 == toP.x && fromP.y == toP.y)
		{
			return ConstData.DIR.R;
		}
		if (fromP.x + 1 == toP.x && fromP.y - 1 == toP.y)
		{
			return ConstData.DIR.RD;
		}
		if (fromP.x == toP.x && fromP.y - 1 == toP.y)
		{
			return ConstData.DIR.LD;
		}
		if (fromP.x - 1 == toP.x && fromP.y == toP.y)
		{
			return ConstData.DIR.L;
		}
		if (fromP.x == toP.x && fromP.y + 1 == toP.y)
		{
			return ConstData.DIR.LU;
		}
		return ConstData.DIR.MAX;
	}

	private ConstData.DIR GetDirectionByPT(float boardSizeX, Point fromP, Point toP)
	{
		// With an odd width, even rows use GetDirectionInOdd and odd rows GetDirectionInEven. With
		// an even width this is reversed. For width 5, (2,2) to (2,3) is RU.
		if (boardSizeX % 2f != 0f)
		{
			if (fromP.y % 2 == 0)
			{
				return Make7.GetDirectionInOdd(fromP, toP);
			}
			return Make7.GetDirectionInEven(fromP, toP);
		}
		else
		{
			if (fromP.y % 2 == 0)
			{
				return Make7.GetDirectionInEven(fromP, toP);
			}
			return Make7.GetDirectionInOdd(fromP, toP);
		}
	}

	protected ConstData.DIR GetReverseDirection(ConstData.DIR dir)
	{
		// Each direction maps to its opposite. Any other value, including MAX, gives MAX.
		ConstData.DIR result = ConstData.DIR.MAX;
		if (dir == ConstData.DIR.RU)
		{
			result = ConstData.DIR.LD;
		}
		else if (dir == ConstData.DIR.R)
		{
			result = ConstData.DIR.L;
		}
		else if (dir == ConstData.DIR.RD)
		{
			result = ConstData.DIR.LU;
		}
		else if (dir == ConstData.DIR.LD)
		{
			result = ConstData.DIR.RU;
		}
		else if (dir == ConstData.DIR.L)
		{
			result = ConstData.DIR.R;
		}
		else if (dir == ConstData.DIR.LU)
		{
			result = ConstData.DIR.RD;
		}
		return result;
	}

	protected List<Make7.MergedOrder> ReOrderMergedList(List<Make7.MergedOrder> mo)
	{
		// Scanning from the end down to index 3, when entry i is not a neighbour of entry i - 1
		// the two entries before i are swapped. Index 0 never moves.
		for (int i = mo.Count - 1; i >= 3; i--)
		{
			ConstData.DIR dir = ConstData.DIR.MAX;
			if (i - 2 >= 0)
			{
				dir = this.GetDirectionByPT(this.BOARD_SIZE.x, mo[i].boardTile.PT, mo[i - 1].boardTile.PT);
			}
			if (dir == ConstData.DIR.MAX)
			{
				Make7.MergedOrder temp = mo[i - 1];
				mo[i - 1] = mo[i - 2];
				mo[i - 2] = temp;
			}
		}
		return mo;
	}

	private void MakeTurnInfo()
	{
		this.turnInfo = new TurnInfo();
		for (int i = 0; i < this.blockManager.CurrentBlock.Tiles.Count; i++)
		{
			// The block on offer is recorded and the record added to the history.
			// AddPlaceBlockIndexInTurnInfo later fills in the cells it was placed on.
			this.turnInfo.shownBlockType[i] = (int)this.blockManager.CurrentBlock.Tiles[i].Type;
		}
		this.playHistory.Add(this.turnInfo);
	}

	private void DeletePlayHistory()
	{
		// On an empty history RemoveAt(-1) throws ArgumentOutOfRangeException.
		this.playHistory.RemoveAt(this.playHistory.Count - 1);
	}

	private void AddPlaceBlockIndexInTurnInfo(List<BoardTile> targetTiles)
	{
		for (int i = 0; i < targetTiles.Count; i++)
		{
			this.turnInfo.placeBlockIndex[i] = targetTiles[i].Index;
		}
	}

	private void AddUseWastebasketInTurnInfo()
	{
	}

	private void FillSavedTiles()
	{
		GameData.BlockData blockData = null;
		if (this.gameMode == GAME_MODE.NORMAL)
		{
			blockData = GameData.BlockNormalMode;
		}
		else if (this.gameMode == GAME_MODE.BLOCK3)
		{
			blockData = GameData.Block3Mode;
		}
		else if (this.gameMode == GAME_MODE.BOMB)
		{
			blockData = GameData.BlockBombMode;
		}
		// Nothing is restored for a mode without a data block.
		if (blockData == null)
		{
			return;
		}
		for (int i = 0; i < blockData.savedBoard.Length; i++)
		{
			BoardTile tileByIndex = this.board.GetTileByIndex(i);
			if (!(tileByIndex == null))
			{
				// A 0 entry leaves the cell empty. Other values are cast straight to Tile.TYPE.
				if (blockData.savedBoard[i] != 0)
				{
					tileByIndex.PlaceBlock((Tile.TYPE)blockData.savedBoard[i]);
				}
				// In bomb mode every cell either takes its saved countdown or has its bomb state
				// reset, so no bombs from the previous board remain.
				if (this.gameMode == GAME_MODE.BOMB)
				{
					if (blockData.currentBlockBomb[i] > 0)
					{
						tileByIndex.SetBomb(blockData.currentBlockBomb[i], true);
					}
					else
					{
						tileByIndex.InitBomb();
					}
				}
			}
		}
	}

	private void FillPrevBoardTiles()
	{
		GameData.BlockData blockData = null;
		if (this.gameMode == GAME_MODE.NORMAL)
		{
			blockData = GameData.BlockNormalMode;
		}
		else if (this.gameMode == GAME_MODE.BLOCK3)
		{
			blockData = GameData.Block3Mode;
		}
		else if (this.gameMode == GAME_MODE.BOMB)
		{
			blockData = GameData.BlockBombMode;
		}
		for (int i = 0; i < blockData.prevBoard.Length; i++)
		{
			BoardTile tileByIndex = this.board.GetTileByIndex(i);
			if (!(tileByIndex == null))
			{
				if (blockData.prevBoard[i] != 0)
				{
					tileByIndex.PlaceBlock((Tile.TYPE)blockData.prevBoard[i]);
				}
				if (this.gameMode == GAME_MODE.BOMB)
				{
					if (blockData.prevBlockBomb[i] > 0)
					{
						tileByIndex.SetBomb(blockData.prevBlockBomb[i], true);
					}
					else
					{
						tileByIndex.SetBomb(-1, false);
					}
				}
			}
		}
	}

	protected void PlayMergeSound(Tile.TYPE tileType)
	{
		// The merge sound name is "merge0" followed by the distance from NO1, so a type two above
		// NO1 plays "merge02".
		string name = "merge0";
		name += (int)(tileType - Tile.TYPE.NO1);
		BMSoundHelper.Play(name, false, 1f);
	}

	protected void PlayComboSound(int combo)
	{
		string name = "combo0";
		// The combo number is appended as written, so combo 3 plays "combo03" and combo 10 plays
		// "combo010".
		name += combo.ToString();
		BMSoundHelper.Play(name, false, 1f);
	}

	private void InitSaveData()
	{
		// The saved game is cleared. Difficulty counters, best score and play counts are left
		// unchanged.
		GameData.saveData.undoNextBlock = null;
		GameData.saveData.savedBoard = null;
		GameData.saveData.currentBlock = null;
		GameData.saveData.maxUseNumber = 0;
		GameData.saveData.currentScore = 0;
		GameData.saveData.currentUseWastebasketCount = 0;
		GameData.saveData.currentUseUndoCount = 0;
		GameData.SaveBlock();
	}

	private void InitUndoData()
	{
		// Clearing prevBlock and maxUseNumberForUndo makes IsAvailableUndo false until the next
		// placement.
		GameData.saveData.prevBoard = null;
		GameData.saveData.prevBlock = null;
		GameData.saveData.maxUseNumberForUndo = 0;
		GameData.saveData.scoreForUndo = 0;
		GameData.SaveBlock();
		if (Make7.OnUpdateUndoButton != null)
		{
			Make7.OnUpdateUndoButton(false);
		}
		if (Make7.OnUpdateHammerButton != null)
		{
			// The hammer button is refreshed here because each caller changes the board or its
			// undo state.
			if (this.board.GetBoardFillRate() <= 0f)
			{
				Make7.OnUpdateHammerButton(false);
			}
			else
			{
				Make7.OnUpdateHammerButton(true);
			}
		}
	}

	private void UpdateSaveData()
	{
		if (this.gameMode == GAME_MODE.NORMAL)
		{
			this.UpdateSaveDataForNormalMode();
		}
		else if (this.gameMode == GAME_MODE.BLOCK3)
		{
			this.UpdateSaveDataForBlock3Mode();
		}
		else if (this.gameMode == GAME_MODE.BOMB)
		{
			this.UpdateSaveDataForBombRotationMode();
		}
	}

	private void UpdateSaveDataForNormalMode()
	{
		// Cloning gives the current save its own arrays, so clearing or overwriting the prev
		// snapshot later does not change it.
		GameData.saveData.savedBoard = (int[])GameData.BlockNormalMode.prevBoard.Clone();
		GameData.saveData.currentBlock = (int[])GameData.BlockNormalMode.prevBlock.Clone();
		GameData.saveData.maxUseNumber = GameData.BlockNormalMode.maxUseNumberForUndo;
		GameData.saveData.currentScore = GameData.BlockNormalMode.scoreForUndo;
		GameData.SaveBlock();
	}

	private void UpdateSaveDataForBlock3Mode()
	{
		GameData.saveData.savedBoard = (int[])GameData.Block3Mode.prevBoard.Clone();
		GameData.saveData.currentBlock = (int[])GameData.Block3Mode.prevBlock.Clone();
		GameData.saveData.maxUseNumber = GameData.Block3Mode.maxUseNumberForUndo;
		GameData.saveData.currentScore = GameData.Block3Mode.scoreForUndo;
		GameData.SaveBlock();
	}

	private void UpdateSaveDataForBombRotationMode()
	{
		GameData.saveData.savedBoard = (int[])GameData.BlockBombMode.prevBoard.Clone();
		GameData.saveData.currentBlock = (int[])GameData.BlockBombMode.prevBlock.Clone();
		GameData.saveData.maxUseNumber = GameData.BlockBombMode.maxUseNumberForUndo;
		GameData.saveData.currentScore = GameData.BlockBombMode.scoreForUndo;
		GameData.SaveBlock();
	}

	private void ResetScoreCount()
	{
		GameData.saveData.lowerScoreCount = 0;
		GameData.saveData.upwardMediumScoreCount = 0;
		GameData.saveData.downwardMediumScoreCount = 0;
		GameData.saveData.higherScoreCount = 0;
		GameData.SaveBlock();
	}

	private void SetDifficultyBySet(int savedDifficulty)
	{
		GameData.BlockData blockData = null;
		if (this.gameMode == GAME_MODE.NORMAL)
		{
			blockData = GameData.BlockNormalMode;
		}
		else if (this.gameMode == GAME_MODE.BLOCK3)
		{
			blockData = GameData.Block3Mode;
		}
		else if (this.gameMode == GAME_MODE.BOMB)
		{
			blockData = GameData.BlockBombMode;
		}
		if (blockData == null)
		{
			return;
		}
		DIFFICULTY difficulty = DIFFICULTY.MEDIUM;
		// Rules are checked in a fixed order, and only the first that matches applies. Two low
		// games give EASY, three high games HARD, four rising medium games HARD, and three falling
		// ones EASY. The matching rule resets all counters; with no match the difficulty is
		// MEDIUM.
		if (savedDifficulty != -1)
		{
			difficulty = (DIFFICULTY)savedDifficulty;
		}
		else if (blockData.lowerScoreCount >= 2)
		{
			difficulty = DIFFICULTY.EASY;
			this.ResetScoreCount();
		}
		else if (blockData.higherScoreCount >= 3)
		{
			difficulty = DIFFICULTY.HARD;
			this.ResetScoreCount();
		}
		else if (blockData.upwardMediumScoreCount >= 4)
		{
			difficulty = DIFFICULTY.HARD;
			this.ResetScoreCount();
		}
		else if (blockData.downwardMediumScoreCount >= 3)
		{
			difficulty = DIFFICULTY.EASY;
			this.ResetScoreCount();
		}
		this.currentDifficulty = difficulty;
		this.blockManager.SetTileTypeProbability(difficulty);
		this.blockManager.SetTileCountProbability(difficulty);
		this.difficultyText.gameObject.SetActive(false);
	}

	private void CheckDifficulty()
	{
		GameData.BlockData blockData = null;
		if (this.gameMode == GAME_MODE.NORMAL)
		{
			blockData = GameData.BlockNormalMode;
		}
		else if (this.gameMode == GAME_MODE.BLOCK3)
		{
			blockData = GameData.Block3Mode;
		}
		else if (this.gameMode == GAME_MODE.BOMB)
		{
			blockData = GameData.BlockBombMode;
		}
		if (blockData == null)
		{
			return;
		}
		// Counters change only after a MEDIUM game. A score of 800 after a previous 600 counts as
		// rising, and a score equal to the previous one counts toward nothing.
		if (this.currentDifficulty == DIFFICULTY.MEDIUM)
		{
			if (this.currentScore <= LOW_SCORE)
			{
				int count = blockData.lowerScoreCount + 1;
				GameData.saveData.lowerScoreCount = count;
				GameData.SaveBlock();
			}
			else if (this.currentScore > HIGH_SCORE)
			{
				int count = blockData.higherScoreCount + 1;
				GameData.saveData.higherScoreCount = count;
				GameData.SaveBlock();
			}
			else if (this.currentScore > blockData.prevScore)
			{
				int count = blockData.upwardMediumScoreCount + 1;
				GameData.saveData.upwardMediumScoreCount = count;
				GameData.SaveBlock();
			}
			else if (this.currentScore < blockData.prevScore)
			{
				int count = blockData.downwardMediumScoreCount + 1;
				GameData.saveData.downwardMediumScoreCount = count;
				GameData.SaveBlock();
			}
		}
	}

	private int GetClearRewardCoin()
	{
		int result = 0;
		// Brackets are inclusive at the top. For example, 200 gives 200 * 0.2 + 15 = 55, 500 gives
		// 75 + 33 = 108, and 2000 gives 200 + 83 = 283. Fractions are cut off by the int cast.
		if (this.currentScore <= 60)
		{
			result = (int)(this.currentScore * 0.35f);
		}
		else if (this.currentScore <= 100)
		{
			result = (int)(this.currentScore * 0.3f + 3f);
		}
		else if (this.currentScore <= 150)
		{
			result = (int)(this.currentScore * 0.25f + 8f);
		}
		else if (this.currentScore <= 350)
		{
			result = (int)(this.currentScore * 0.2f + 15f);
		}
		else if (this.currentScore <= 1000)
		{
			result = (int)(this.currentScore * 0.15f + 33f);
		}
		else
		{
			result = (int)(this.currentScore * 0.1f + 83f);
		}
		return result;
	}

	private bool IsShowRate()
	{
		if (DataContainer<Data.Root>.Data.gameData.record.rated)
		{
			return false;
		}
		if (Director.isRatePopupSaw)
		{
			return false;
		}
		// The rating prompt is skipped in the first two games of a session.
		if (Director.playCountByOneSession <= 2)
		{
			return false;
		}
		if (Scene.IsPopupOpen())
		{
			return false;
		}
		bool result = false;
		string rateTime = PlayerPrefs.GetString("RATE_TIME", "NONE");
		int rateCount = PlayerPrefs.GetInt("RATE_COUNT", 0);
		// The stored date has no time part, so Days > 0 means the current day is later. The prompt
		// may then show at most three times per calendar day, as the count goes 1, 2, 3.
		if (rateTime.Equals("NONE"))
		{
			PlayerPrefs.SetString("RATE_TIME", DateTime.Now.ToString("yyyy/MM/dd"));
			PlayerPrefs.SetInt("RATE_COUNT", 1);
			result = true;
		}
		else
		{
			TimeSpan timeSpan = DateTime.Now - DateTime.Parse(rateTime);
			if (timeSpan.Days > 0)
			{
				PlayerPrefs.SetString("RATE_TIME", DateTime.Now.ToString("yyyy/MM/dd"));
				PlayerPrefs.SetInt("RATE_COUNT", 1);
				result = true;
			}
			else if (rateCount < 3)
			{
				PlayerPrefs.SetInt("RATE_COUNT", ++rateCount);
				result = true;
			}
		}
		return result;
	}

	private void OnCloseResumePopup(object parm)
	{
		string command = (string)parm;
		if (command == "RESUME")
		{
			// The offer is marked used before resuming, so a second full board ends the game.
			this.haveSeenResumeAd = true;
			this.ResumeGame();
		}
		else if (command == "QUIT")
		{
			this.ProcessEndGame();
		}
		// This runs for every command, including unknown ones.
		RandomBoxManager.ResetTime();
	}

	private void OnCloseClearPopup(object parm, bool isShowRate)
	{
		if (isShowRate)
		{
			Director.isRatePopupSaw = true;
			Scene.QueuePopup("RatePopup", null, delegate(object result)
			{
				this.OnCloseRatePopup(parm, (bool)result);
			});
		}
		else
		{
			this.ProcessClearPopupCallBack(parm);
			if (Make7.OnUpdateCoin != null)
			{
				Make7.OnUpdateCoin(false, false, true);
			}
			Make7.OnUpdateBestScore();
		}
	}

	private void OnCloseRatePopup(object parm, bool result)
	{
		if (result)
		{
			this.ProcessClearPopupCallBack(parm);
			if (Make7.OnUpdateCoin != null)
			{
				Make7.OnUpdateCoin(false, false, true);
			}
			Make7.OnUpdateBestScore();
		}
		else
		{
			Scene.QueuePopup("SendFeedbackPopup", null, delegate(object popupResult)
			{
				this.OnCloseSendFeedbackPopup(parm);
			});
		}
	}

	private void OnCloseSendFeedbackPopup(object parm)
	{
		this.ProcessClearPopupCallBack(parm);
		if (Make7.OnUpdateCoin != null)
		{
			Make7.OnUpdateCoin(false, false, true);
		}
		Make7.OnUpdateBestScore();
	}

	private void ReturnBlock()
	{
		if (this.selectedBlock != null)
		{
			// A rotatable block plays the rejection sound only if it was dragged out of the rotate
			// area. Its indicator is shown again.
			if (this.selectedBlock.CanRotate)
			{
				this.selectedBlock.ActiveIndicatorWithScaleAnimation(true);
				this.ResetSelectedBlockWithSound(this.didEscapeFromRotateArea);
			}
			else
			{
				this.ResetSelectedBlockWithSound(true);
			}
		}
		if (this.wastebasket != null)
		{
			// The basket is closed or reset according to its state, and its collider goes back to
			// the base size that OnDownMouse enlarged.
			if (this.wastebasket.CurrentState == Wastebasket.STATE.OPEN)
			{
				this.wastebasket.StopAnimation();
				this.wastebasket.AnimateClose(true);
			}
			else if (this.wastebasket.CurrentState == Wastebasket.STATE.CLOSE)
			{
				this.wastebasket.StopAnimation();
				this.wastebasket.InitWastebasket();
			}
			this.wastebasket.SetColliderSize(this.wastebasket.wasteColliderSize);
		}
	}

	private void OnApplicationPause(bool paused)
	{
		// A held block is put back when the app pauses, so a drag cannot be left unfinished.
		this.ReturnBlock();
	}

	private void WastebasketTongTong()
	{
		if (this.wastebasket.CurrentState != Wastebasket.STATE.CLOSE)
		{
			return;
		}
		// The animation runs only while the basket is closed, GetBoardFillRate is at least 80, and
		// six seconds have passed since the last run. A stamp of 10 s allows the next run at 16 s.
		if (this.board.GetBoardFillRate() < 80f)
		{
			return;
		}
		if (this.StateElpSec - this.wastebasketAnimationTimeStamp < WASTEBASKET_ANIMATION_TIME)
		{
			return;
		}
		this.wastebasketAnimationTimeStamp = this.StateElpSec;
		if (this.wastebasketAnimationTweener != null)
		{
			HOTween.Kill(this.wastebasketAnimationTweener);
			this.wastebasket.InitWastebasket();
		}
		this.wastebasket.StopAnimation();
		this.wastebasketAnimationTweener = this.wastebasket.TongTong();
	}

	private void ResetWastebasketAnimationTimeStamp()
	{
		this.wastebasketAnimationTimeStamp = 0f;
	}

	public void StartDWATTStage()
	{
		// Tutorials are not reported. isDWATTend lets EndDWATTStage send its event once per stage.
		if (this.mode != PLAY_MODE.TUTORIAL && this.mode != PLAY_MODE.BOMBTUTORIAL)
		{
			DWATTHelper.startStageEvent("MODE1");
			this.isDWATTend = false;
		}
	}

	public void EndDWATTStage()
	{
		if (this.mode != PLAY_MODE.TUTORIAL && this.mode != PLAY_MODE.BOMBTUTORIAL && !this.isDWATTend)
		{
			DWATTHelper.endStageEvent(true, -1);
			this.isDWATTend = true;
		}
	}

	public void OnClickRotateBlock()
	{
		PriveLio.Diagnostics.Debugger.Assert(this.blockManager != null, "Make7.OnClickRotateBlock : blockmanager is null");
		if (this.blockManager.CurrentBlock == null)
		{
			return;
		}
		if (this.blockManager.CurrentBlock.CanRotate)
		{
			BMSoundHelper.Play("block_rotate", false, 1f);
			this.blockManager.RotateBlock();
		}
	}

	private void OnClickScoreCheat()
	{
		// The default tileType of 0 means this adds 1000 points without a popup.
		UpdateScore(1000);
	}

	public void RefreshBoardPosition()
	{
		this.board.SetBoardPositionAndScale(false);
	}

	public bool IsAvailableUndo()
	{
		// Undo is available once the mode's data holds a previous block and a non-zero
		// maxUseNumberForUndo. coPlaceBlock stores both and InitUndoData clears them.
		if (this.gameMode == GAME_MODE.NORMAL)
		{
			return this.IsAvailableUndoForNormalMode();
		}
		if (this.gameMode == GAME_MODE.BLOCK3)
		{
			return this.IsAvailableUndoForBlock3Mode();
		}
		if (this.gameMode == GAME_MODE.BOMB)
		{
			return this.IsAvailableUndoForBombRotationMode();
		}
		return this.IsAvailableUndoForNormalMode();
	}

	private bool IsAvailableUndoForNormalMode()
	{
		return GameData.BlockNormalMode.prevBlock != null && GameData.BlockNormalMode.maxUseNumberForUndo != 0;
	}

	private bool IsAvailableUndoForBlock3Mode()
	{
		return GameData.Block3Mode.prevBlock != null && GameData.Block3Mode.maxUseNumberForUndo != 0;
	}

	private bool IsAvailableUndoForBombRotationMode()
	{
		return GameData.BlockBombMode.prevBlock != null && GameData.BlockBombMode.maxUseNumberForUndo != 0;
	}

	public bool IsAvailableHammer()
	{
		return this.board.GetBoardFillRate() > 0f;
	}

	public void TurnHammerMode()
	{
		// Each call switches between no item and hammer mode, and the board's blinking follows the
		// mode.
		if (this.item_mode == ITEM_MODE.NONE)
		{
			this.item_mode = ITEM_MODE.HAMMER;
			this.board.BlinkBoard(true, null);
		}
		else
		{
			this.item_mode = ITEM_MODE.NONE;
			this.board.BlinkBoard(false, null);
		}
	}

	public void ResetHammer(BoardTile bt)
	{
		this.item_mode = ITEM_MODE.NONE;
		this.board.BlinkBoard(false, bt);
	}

	private int GetBombTileCount(List<Make7.MergedOrder> list)
	{
		int count = 0;
		// Counts the group's tiles that carry a bomb. coPlaceBlock adds the count to its score
		// exponent and to the saved total.
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].boardTile.IsHaveBomb)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// One merged group: its type and its size, including the starting tile.
	/// CalculateMergedScoreSum reads these values.
	/// </summary>
	protected struct MergedTypeCount
	{
		public Tile.TYPE type;

		public int count;

		public MergedTypeCount(Tile.TYPE _type, int _count)
		{
			this.type = _type;
			this.count = _count;
		}
	}

	/// <summary>
	/// One tile in a merge group: the tile, the neighbour it slides into (null for the starting
	/// tile), and its depth from the start.
	/// </summary>
	protected struct MergedOrder
	{
		public BoardTile boardTile;

		public BoardTile parentTile;

		public int order;

		public MergedOrder(BoardTile _parentTile, BoardTile _boardTile, int _order)
		{
			this.parentTile = _parentTile;
			this.boardTile = _boardTile;
			this.order = _order;
		}
	}
}
