/*
 * Runs the bomb-mode tutorial on a board created with size (4, 4), with NO1 tiles at indices 30
 * and 31. The player may pick up only the block at `GetBlocks[1]`, and a drop is accepted only
 * when the tiles it covers include tile 29. `InitTutorial` subscribes the mouse handlers to
 * `BlockInputManager`'s events and `DeleteEvent` removes them, so the calls must be paired or
 * handlers run more than once. `NewGameForTutorial` lays out the board, finger and masks.
 * `ProcessTutorial` raises and saves the tutorial count, hides the curtain and masks, and reports
 * tile 29's position.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BombTutorialManager : BaseTutorialManager
{
    /// <summary>
    /// Receives tile 29's world position. When it is null, `ProcessTutorial` still saves the count
    /// but leaves the curtain and masks showing.
    /// </summary>
    public System.Action<Vector3> OnCompleteTutorial;
    public GameObject boardMask;
    public GameObject tileMask;
    public GameObject boardCurtain;

    void Awake()
    {
        fingerStartPos = finger.transform.position;
    }

    void Update()
    {
        // Adds each frame's delta time; nothing in this class resets it.
        StateElpSec += Time.deltaTime;
    }

    public void NewGameForTutorial()
    {
        // Set before `GenerateEmptyTiles` receives it.
        BOARD_SIZE = new Point(4, 4);
        board.SetGameMode(GAME_MODE.BOMB);
        blockManager.SetGameMode(GAME_MODE.BOMB);
        GameData.SetGameMode(GAME_MODE.BOMB);

        board.AbandonAllTiles();
        board.GenerateEmptyTiles(BOARD_SIZE);
        board.Tiles[30].SetTile(Tile.TYPE.NO1, false);
        board.Tiles[31].SetTile(Tile.TYPE.NO1, false);
        board.Tiles[30].SetBombNotAnimate(7, true);
        board.Tiles[31].SetBombNotAnimate(7, true);

        blockManager.TurnOnForBombTutorial();

        // The finger animates toward tile 29, the drop target that `OnUpMouse` requires.
        Vector3 targetTilePos = board.GetTileByIndex(29).transform.position;
        finger.gameObject.SetActive(true);
        AnimateMoveFinger(targetTilePos);
        tapText.gameObject.SetActive(false);

        // The board mask centres on tile 30 at z -20, and the tile mask lines up vertically with
        // block slot 1 at z -10. Reading `GetBlocks[1]` needs at least two blocks at this point.
        boardMask.transform.position = new Vector3(board.Tiles[30].transform.position.x, board.Tiles[30].transform.position.y, -20);
        tileMask.transform.localPosition = new Vector3(0, blockManager.GetBlocks[1].transform.localPosition.y, -10);
    }

    public void InitTutorial()
    {
        BlockInputManager.OnMouseDragEvent += OnDragMouse;
        BlockInputManager.OnMouseDownEvent += OnDownMouse;
        BlockInputManager.OnMouseUpEvent += OnUpMouse;
        board.SetGameMode(GAME_MODE.BOMB);
        blockManager.SetGameMode(GAME_MODE.BOMB);

        board.mode = PLAY_MODE.BOMBTUTORIAL;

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

    public void RotateBlock()
    {
        if (blockManager.CurrentBlock.CanRotate)
        {
            BMSoundHelper.Play("block_rotate");
            blockManager.RotateBlock();
       }
    }

    /// <summary>
    /// Places the dragged block at the touch point raised by one tile height scaled by
    /// `boardRatio`, at z -30. With `boardRatio` 0.8 the block sits 0.8 units above the touch.
    /// </summary>
    protected override Vector3 GetSelectedBlockPickUpPos()
    {
        Vector3 touchPos = cam.ScreenToWorldPoint(Input.mousePosition);
        Bounds bound = Scene.GetBound(selectedBlock.gameObject);
        float liftHeight = ConstData.TILE_HEIGHT * board.boardRatio;
        return new Vector3(touchPos.x, touchPos.y + liftHeight, -30);
    }

    /// <summary>
    /// Ignores a release with no selected block. With no target tiles, the block returns to the
    /// tray, and a rotatable block also gets its indicator back and passes
    /// `didEscapeFromRotateArea`. A drop that does not cover tile 29 is also reset. Only a drop
    /// covering tile 29 starts `coPlaceBlock`.
    /// </summary>
    protected override void OnUpMouse()
    {
        if (selectedBlock == null) return;

        List<BoardTile> tilePack = CheckTargetBoardTile(selectedBlock);
        if (tilePack == null)
        {
            if (selectedBlock.CanRotate)
            {
                selectedBlock.ActiveIndicatorWithScaleAnimation(true);
                ResetSelectedBlockWithSound(didEscapeFromRotateArea);
            }
            else ResetSelectedBlockWithSound();
        }
        else
        {
            if(!tilePack.Contains(board.Tiles[29]))
            {
                ResetSelectedBlockWithSound();
                return;
            }

            StartCoroutine(coPlaceBlock(tilePack));
        }
    }

    /// <summary>
    /// Accepts only the block at `GetBlocks[1]` and only when nothing is already selected. It
    /// records that block's origin and the touch start, turns off its colliders, shows its drop
    /// shadow and activates the rotate area.
    /// </summary>
    protected override void OnDownMouse(Block block)
    {
        if (block != blockManager.GetBlocks[1])
        {
            return;
        }

        if (selectedBlock == null)
        {
            BMSoundHelper.Play("block_pick");

            selectedBlock = block;
            selectedBlockOriginPos = new Vector3(block.transform.position.x, block.transform.position.y, block.transform.position.z);

            selectedBlock.SetEnableChildCollider(false);
            selectedBlock.ActiveTilesDropShadow(true);

            touchBeginPos = cam.ScreenToWorldPoint(Input.mousePosition);

            didEscapeFromRotateArea = false;
            blockManager.RotateAreaSetActive(true);
        }
    }

    protected override void ProcessTutorial()
    {
		#region
        int cnt = GameData.BlockBombMode.tutorialCount;

        // Increments the count read from GameData.BlockBombMode and stores it in saveData before
        // SaveBlock persists it.
        GameData.saveData.tutorialCount = ++cnt;

        GameData.SaveBlock();
		#endregion

        // The curtain and masks are hidden only when a listener is attached.
        if (OnCompleteTutorial != null)
        {
            boardCurtain.SetActive(false);
            tileMask.SetActive(false);
            boardMask.SetActive(false);
            OnCompleteTutorial(board.Tiles[29].transform.position);
        }
    }

}
