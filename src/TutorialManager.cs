/*
 * Runs a two-phase tutorial on a small fixed board, reusing the base class's drag, drop and rotate
 * handling. InitTutorial subscribes the input events, sets normal mode and returns to phase 1.
 * NewGameForTutorial then builds the board for the current phase. Each ProcessTutorial call
 * advances the phase: phase 2 rebuilds the board for the rotate lesson. Phase 3 saves the tutorial
 * count, grants first-time rewards and opens the clear popup, whose close invokes
 * OnCompleteTutorial. DeleteEvent undoes the subscriptions.
 */
using PriveLio;
using Holoville.HOTween;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class TutorialManager : BaseTutorialManager
{
    /// <summary>
    /// When true, finishing phase 3 grants 300 coins, reports the achievement and refreshes the
    /// coin display; the flag is also passed to the clear popup.
    /// </summary>
    public bool isFirst = false;

	public Action OnCompleteTutorial;

    private int phase = 1;

    private void Awake()
    {
        // The finger's scene position is captured once here, before any tutorial animation moves
        // it.
        fingerStartPos = finger.transform.position;
    }
    private void Update()
    {
        // Accumulates seconds every frame, with no reset in this class.
        StateElpSec += Time.deltaTime;
    }

    /// <summary>
    /// 튜토리얼에 사용할 퍼즐을 셋팅합니다.
    /// </summary>
    public void NewGameForTutorial()
    {
        int[] tiles = null;
        int[] blockTypes = null;

        if (phase == 1)
        {
            // Phase 1 is a 3-by-1 row with tiles 1, empty, 1 and one single-tile block of type 1,
            // so the only move is filling the middle.
            tiles = new int[] { 1, 0, 1 };
            blockTypes = new int[] { 1 };
            BOARD_SIZE = new Point(3, 1);
        }
        else if (phase == 2)
        {
            // Phase 2 is a 2-by-2 board with tiles 1 and 1 on one diagonal and a two-tile block of
            // types 1 and 2; the lesson here is rotating the block.
            tiles = new int[] { 1, 0, 0, 1 };
            blockTypes = new int[] { 1, 2 };
            BOARD_SIZE = new Point(2, 2);
        }

        board.AbandonAllTiles();
        board.GenerateTilesByTutorial(tiles, BOARD_SIZE);
        blockManager.TurnOnForTutorial(blockTypes);
        if (phase == 1)
        {
            // Board index 1 is the empty middle tile in phase 1, and the finger animates toward
            // it.
            Vector3 right = board.GetTileByIndex(1).transform.position;
            finger.gameObject.SetActive(true);
            AnimateMoveFinger(right);
            tapText.gameObject.SetActive(false);

            desc.text = "^C00C2B1FFDrag and drop ^CFFFFFFFFthe piece\nto make a large number.";
        }
        else if (phase == 2)
        {
            finger.gameObject.SetActive(true);
            AnimateTapFinger();
            tapText.gameObject.SetActive(true);
            tapText.gameObject.Blink(1f);

            desc.text = "^C00C2B1FFTap ^CFFFFFFFFthe piece to rotate it.";
        }
    }

    /// <summary>
    /// 튜토리얼을 시작합니다.
    /// </summary>
    public void InitTutorial()
    {
        // Each call adds another handler to these events, so it should be paired with one
        // DeleteEvent call.
        BlockInputManager.OnMouseDragEvent += OnDragMouse;
        BlockInputManager.OnMouseDownEvent += OnDownMouse;
        BlockInputManager.OnMouseUpEvent += OnUpMouse;

        board.SetGameMode(GAME_MODE.NORMAL);
        blockManager.SetGameMode(GAME_MODE.NORMAL);

        board.mode = PLAY_MODE.TUTORIAL;

        // Resetting the phase here means NewGameForTutorial after InitTutorial always builds the
        // phase 1 board.
        phase = 1;
        isFirstTap = false;
        finger.transform.localScale = Vector3.one;
        tapText.transform.localScale = Vector3.one;
    }

    public void DeleteEvent()
    {
        BlockInputManager.OnMouseDragEvent -= OnDragMouse;
        BlockInputManager.OnMouseDownEvent -= OnDownMouse;
        BlockInputManager.OnMouseUpEvent -= OnUpMouse;
    }

    /// <summary>
    /// 블록을 회전시킵니다.
    /// </summary>
    public void RotateBlock()
    {
        // Nothing happens, not even the sound, when the current block cannot rotate.
        if (blockManager.CurrentBlock.CanRotate == true)
        {
            BMSoundHelper.Play("block_rotate");
            blockManager.RotateBlock();

            // Rotation values 1 and 4 switch the hint to drag-and-drop toward board tile 1. Any
            // other value asks the player to tap again.
            if (blockManager.CurrentBlock.GetRotation == 1 || blockManager.CurrentBlock.GetRotation == 4)
            {
                if (tapText.gameObject.activeSelf)
                {
                    tapText.gameObject.SetActive(false);
                }
                Vector3 right = board.GetTileByIndex(1).transform.position;
                AnimateMoveFinger(right);

                desc.text = "^C00C2B1FFDrag and drop ^CFFFFFFFFthe piece\nto make a large number.";
            }
            else
            {
                finger.gameObject.SetActive(true);
                AnimateTapFinger();

                tapText.gameObject.SetActive(true);
                tapText.gameObject.Blink(1f);

                desc.text = "^C00C2B1FFTap ^CFFFFFFFFthe piece to rotate it.";
            }
        }
    }

    protected override Vector3 GetSelectedBlockPickUpPos()
    {
        Vector3 v = cam.ScreenToWorldPoint(Input.mousePosition);
        Bounds b = Scene.GetBound(selectedBlock.gameObject);
        // The block follows the pointer, lifted 1 unit scaled by the board ratio, and keeps its
        // own z.
        float yAddition = 1f * board.boardRatio;

        return new Vector3(v.x, v.y + yAddition, selectedBlock.transform.position.z);
    }

    protected override void OnUpMouse()
	{
		if (this.selectedBlock == null)
			return;

		List<BoardTile> valids = this.CheckTargetBoardTile(this.selectedBlock);
		
		// A null result means no valid drop target, so the block returns to its origin.
		if (valids == null)
		{
            // For a rotatable block, the reset's sound flag depends on whether the pointer left
            // the rotate area, and the indicator is shown again. Other blocks always pass true.
            if (this.selectedBlock.CanRotate)
            {
                this.selectedBlock.ActiveIndicatorWithScaleAnimation(true);
                this.ResetSelectedBlockWithSound(this.didEscapeFromRotateArea);
            }
			else
				this.ResetSelectedBlockWithSound(true);
		}
		else
		{
			// Placement runs as a coroutine, so this handler returns before the block is placed.
			StartCoroutine(coPlaceBlock(valids));
		}
	}

    protected override void OnDownMouse(Block block)
    {
        // A second press is ignored while a block is already held, so only one block can be
        // dragged at a time.
        if (selectedBlock != null)
            return;

        BMSoundHelper.Play("block_pick");

        selectedBlock = block;
        selectedBlockOriginPos = block.transform.position;
        // Turning off the child colliders and recording the origin lets the block move freely and
        // return if the drop fails.
        selectedBlock.SetEnableChildCollider(false);
        selectedBlock.ActiveTilesDropShadow(true);

        touchBeginPos = cam.ScreenToWorldPoint(Input.mousePosition);
        didEscapeFromRotateArea = false;

        blockManager.RotateAreaSetActive(true);
    }

    protected override void ProcessTutorial()
    {
        // Each call advances one phase: 2 loads the rotate lesson, 3 finishes the tutorial, and
        // later values do nothing.
        ++phase;

        if (phase == 2)
        {
            NewGameForTutorial();
        }
        else if (phase == 3)
        {
            // 다시 튜토리얼이 실행했을때, 그리고 step 2부터 보장해주기 위해 + 1을 한다.
            int tutorialCount = GameData.BlockNormalMode.tutorialCount + 1;
            GameData.saveData.tutorialCount = tutorialCount;

            // Tutorial Count
            GameData.SaveBlock();

            if (isFirst)
            {
                Wallet.Gain("coin", 300, "tutorial");

                AchievementHandler.ReportTutorialAchievement();

                // Only the coin display of the active scene, MainScene or PlayScene, is refreshed.
                if (Scene.CurrentSceneName() == "MainScene")
                {
                    Scene.SendMessage<MainSceneHandler>("UpdateCoin");
                }

                if (Scene.CurrentSceneName() == "PlayScene")
                {
                    Scene.SendMessage<PlaySceneHandler>("UpdateCoinForTutorial");
                }
            }

			// The popup receives isFirst; its callback fires OnCompleteTutorial only when a
			// handler is attached.
			Scene.ShowPopup("TutorialClearPopup", isFirst, (result) => {

				if (OnCompleteTutorial != null)
					OnCompleteTutorial();
				
			});
		}
    }
}
