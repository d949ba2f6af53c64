using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>
/// The three-block and bomb-rotation modes, unlocked with coins from the main menu, and the items
/// paid in coins during play (undo, hammer, wastebasket), as the player uses them.
/// </summary>
public class ModesAndItemsTests
{
	/// <summary>The 4-size board of both modes, rows from the bottom: '#' hidden, '.' empty.</summary>
	static readonly string[] Empty4 = { "#....##", "#.....#", "......#", ".......", "......#", "#.....#", "#....##" };

	static Block Slot(int id) { return Game.blockManager.GetBlocks.Single(b => b.GetId == id); }

	/// <summary>The drag that lands the first tile of the candidate in that slot on board tile (x, y): the piece is held one tile above the finger.</summary>
	static string DragTo(int slot, int x, int y)
	{
		return TestGame.DragTo(Game, Slot(slot), At(x, y));
	}

	/// <summary>The drag that lands the candidate in that slot on the first empty tiles it fits (for dealt, random candidates).</summary>
	static string DragToAFreePlace(int slot)
	{
		Block b = Slot(slot);
		BoardTile first = Game.board.Tiles.First(t => t.CanPlaceBlock && b.Tiles.All(k =>
		{
			BoardTile under = Game.board.GetTileByPos(t.transform.position + k.transform.position - b.Tiles[0].transform.position);
			return under != null && under.CanPlaceBlock;
		}));
		return DragTo(slot, first.PT.x, first.PT.y);
	}

	/// <summary>A drag of the candidate in that slot onto the wastebasket of the shown layout.</summary>
	static string DragToWastebasket(int slot) { return "drag " + Xy(Slot(slot).transform.position) + " " + Xy(Game.wastebasket.transform.position); }

	/// <summary>First launch as a new player has it: tutorial closed, the first daily reward taken (50 coins).</summary>
	static TestGame FirstLaunch()
	{
		var g = new TestGame().Launch();
		g.Run("escape", "send OnClosePopup");
		Assert.Equal(50, Coins);
		return g;
	}

	/// <summary>The store, opened because coins were short, sells that coin pack (the test pays for it) and closes.</summary>
	static string BuyInStore(TestGame g, string pack)
	{
		Assert.Equal("StorePopup", Scene.CurrentPopupName());
		StoreService.TestHook_ApproveNextPurchase();
		return g.Run("send OnClickBuyItem " + pack, "send OnClickClose");
	}

	/// <summary>
	/// A game of that mode saved to be continued from the main menu, the mode unlocked and its
	/// first-time tutorial seen: three candidates (two tiles each, 0 for none) and the bombs as
	/// (x, y, countdown).
	/// </summary>
	static TestGame SavedGame(GAME_MODE mode, string[] rows, int[] blocks, int score = 0, int placements = 0, params int[][] bombs)
	{
		var g = new TestGame().SaveGame(mode, rows, blocks, score);
		GameData.saveData.currentBlockId = new[] { 0, 1, 2 };
		GameData.saveData.currentBlockRot = new int[3];
		GameData.saveData.currentBlockBomb = new int[7 * 7];
		foreach (int[] b in bombs)
			GameData.saveData.currentBlockBomb[b[1] * 7 + b[0]] = b[2];
		GameData.saveData.rotationCount = placements;
		GameData.SaveBlock();
		DataContainer<Data.Root>.Data.gameData.record.isUnLock3Block = true;
		DataContainer<Data.Root>.Data.gameData.record.isUnLockBomb = true;
		DataContainer<Data.Root>.Data.gameData.SaveContext();
		PlayerPrefs.SetInt("first_bombrotation", 1);
		PlayerPrefs.Save();
		g.Launch().Run(mode == GAME_MODE.BOMB ? "send OnClickBombRotationPlay" : "send OnClick3BlockPlay");
		return g;
	}

	[Fact]
	public void ThreeBlockModeUnlocksWithCoinsAndPlaysItsOwnGame()
	{
		var g = FirstLaunch().Relaunch();
		string screen = g.Run("send OnClick3BlockPlay", "show");
		Assert.Contains("popups: Block3LockedPopup", screen);
		Assert.Equal("2000", Label(screen, "txtCost"));
		Assert.Equal("50", Label(screen, "txtCoin"));

		// Short of coins: the store opens and nothing is spent.
		g.Run("send OnClickUnlock");
		Assert.False(DataContainer<Data.Root>.Data.gameData.record.isUnLock3Block);
		Assert.Equal(50, Coins);
		screen = BuyInStore(g, "coin3000") + g.Run("show");
		Assert.Equal("3,050", Label(screen, "txtCoin"));

		screen = g.Run("send OnClickUnlock", "show");
		Assert.Contains("popups: \n", screen);
		Assert.Equal(1050, Coins);
		Assert.False(Scene.TopHandler.GetComponent<MainSceneHandler>().unlock3Block.activeSelf);

		screen = g.Run("send OnClick3BlockPlay", "show");
		Assert.Equal("PlayScene", Scene.CurrentSceneName());
		Assert.Equal(37, Game.board.Tiles.Count(t => t.Type == global::Tile.TYPE.EMPTY));
		Assert.Equal(new[] { 0, 1, 2 }, Game.blockManager.GetBlocks.Select(b => b.GetId).OrderBy(i => i));
		Assert.Equal("1050", Label(screen, "currentCoinLabel"));
		g.Run(DragToAFreePlace(0));
		int[] board = Game.board.Tiles.Select(t => (int)t.Type).ToArray();
		Assert.Equal(2, Game.blockManager.GetBlocks.Count);

		// Unlocked for good; the next launch continues this mode's own game, the normal game is apart.
		g.Relaunch().Run("send OnClick3BlockPlay");
		Assert.Equal(board, Game.board.Tiles.Select(t => (int)t.Type).ToArray());
		Assert.Equal(new[] { 1, 2 }, Game.blockManager.GetBlocks.Select(b => b.GetId).OrderBy(i => i));
		Assert.Null(GameData.BlockNormalMode.savedBoard);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void CandidatesThatNoLongerFitEndTheGameWithOutOfMovesThenTheClearPopup()
	{
		string[] rows = { "#6666##", "#66666#", "666666#", ".66.666", "666666#", "#66666#", "#6666##" };
		var g = SavedGame(GAME_MODE.BLOCK3, rows, new[] { 1, 0, 2, 3, 4, 5 }, 200);
		Assert.Contains("popups: OutOfMovesPopup", g.Run(DragTo(0, 3, 3), "show"));

		string screen = g.Run("wait 4", "show");
		Assert.Contains("popups: ClearPopup", screen);
		Assert.Equal("200", Label(screen, "currentScoreText"));
		Assert.Equal(200, GameData.Block3Mode.bestScore);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void BombModeUnlocksWithCoinsAndShowsItsTutorialOnce()
	{
		var g = FirstLaunch().Relaunch();
		string screen = g.Run("send OnClickBombRotationPlay", "show");
		Assert.Contains("popups: BombRotateLockedPopup", screen);
		Assert.Equal("2000", Label(screen, "txtCost"));
		g.Run("send OnClickUnlock");
		Assert.False(DataContainer<Data.Root>.Data.gameData.record.isUnLockBomb);
		BuyInStore(g, "coin3000");
		g.Run("send OnClickUnlock");
		Assert.Equal(1050, Coins);

		screen = g.Run("send OnClickBombRotationPlay", "show");
		Assert.Contains("popups: BombTutorialPopup", screen);
		g.Run("escape");
		Assert.False(Scene.IsPopupOpen());

		g.Run("escape", "send OnClickHome");
		screen = g.Run("send OnClickBombRotationPlay", "show");
		Assert.Contains("popups: \n", screen);
		screen = g.Relaunch().Run("send OnClickBombRotationPlay", "show");
		Assert.Contains("popups: \n", screen);
		Assert.Equal("PlayScene", Scene.CurrentSceneName());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ItemsShowTheirHelpFirstThenTakeTheirCostWhichDoubles()
	{
		var g = FirstLaunch();
		g.Run(DragToAFreePlace(0));

		// Undo: the first press only shows its help; then coins are short and the store sells some.
		Assert.Contains("popups: UndoHelpPopup", g.Run("send OnClickUndo", "show"));
		g.Run("escape", "send OnClickUndo");
		BuyInStore(g, "coin1000");
		Assert.Equal(1050, Coins);
		string screen = g.Run("send OnClickUndo", "show");
		Assert.All(Game.board.Tiles, t => Assert.True(t.Type == global::Tile.TYPE.EMPTY || t.Type == global::Tile.TYPE.HIDDEN));
		Assert.Equal(950, Coins);
		Assert.Equal("950", Label(screen, "currentCoinLabel"));
		Assert.Equal("200", Label(screen, "currentUndoCostLabel0"));

		// Hammer: help first, then the hammer mode knocks the tapped tile away.
		g.Run(DragToAFreePlace(0));
		Assert.Contains("popups: HammerHelpPopup", g.Run("send OnClickHammer Hammer", "show"));
		g.Run("escape", "send OnClickHammer Hammer");
		Assert.Equal(ITEM_MODE.HAMMER, Game.item_mode);
		BoardTile hit = Game.board.Tiles.First(t => t.Type > global::Tile.TYPE.EMPTY);
		screen = g.Run(TapOn(hit), "show");
		Assert.Equal(global::Tile.TYPE.EMPTY, hit.Type);
		Assert.Equal(ITEM_MODE.NONE, Game.item_mode);
		Assert.Equal(850, Coins);
		Assert.Equal("200", Label(screen, "currentHammerCostLabel0"));

		// Wastebasket: a candidate dragged onto it is replaced; its button shows the help the first time.
		int before = Game.board.Tiles.Count(t => t.Type > global::Tile.TYPE.EMPTY);
		screen = g.Run(DragToWastebasket(0), "show");
		Assert.Equal(before, Game.board.Tiles.Count(t => t.Type > global::Tile.TYPE.EMPTY));
		Assert.Single(Game.blockManager.GetBlocks);
		Assert.Equal(750, Coins);
		Assert.Equal("200", Label(screen, "currentWastebasketCostLabel0"));
		Assert.Contains("popups: WastebasketHelpPopup", g.Run("send OnClickTrash", "show"));
		Assert.Contains("popups: \n", g.Run("escape", "show"));
		Assert.Equal(750, Coins);
		Assert.Empty(Engine.Errors);
	}

	[Theory]
	[InlineData("hammer")]
	[InlineData("wastebasket")]
	public void AnItemShortOfCoinsOpensTheStoreAndChangesNothing(string item)
	{
		var g = FirstLaunch();
		g.Run(DragToAFreePlace(0));
		if (item == "hammer")
			g.Run("send OnClickHammer Hammer", "escape");
		int[] board = Game.board.Tiles.Select(t => (int)t.Type).ToArray();
		Block candidate = Slot(0);
		Vector3 home = candidate.transform.position;

		string screen = g.Run(item == "hammer" ? "send OnClickHammer Hammer" : DragToWastebasket(0), "show");

		Assert.Contains("popups: StorePopup", screen);
		Assert.Equal(ITEM_MODE.NONE, Game.item_mode);
		Assert.Same(candidate, Slot(0));
		Assert.Equal(home, candidate.transform.position);
		Assert.Equal(board, Game.board.Tiles.Select(t => (int)t.Type).ToArray());
		Assert.Equal(50, Coins);
		Assert.Equal("100", Label(screen, item == "hammer" ? "currentHammerCostLabel0" : "currentWastebasketCostLabel0"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void CostsDoubleWithEachUseUpToTheTwentyFourthAndComeBackWithTheSavedGame()
	{
		var g = new TestGame().SaveGame(GAME_MODE.NORMAL, new[] { "#...#", "....#", "..1..", "....#", "#...#" }, new[] { 2, 0 });
		GameData.saveData.currentUseWastebasketCount = 2;
		GameData.saveData.currentUseUndoCount = 3;
		GameData.saveData.currentUseHammerCount = 30;
		GameData.SaveBlock();
		string screen = g.Launch().Run("send OnClickPlay", "show");

		Assert.Equal("400", Label(screen, "currentWastebasketCostLabel0"));
		Assert.Equal("800", Label(screen, "currentUndoCostLabel0"));
		Assert.Equal((100 << 23).ToString(), Label(screen, "currentHammerCostLabel0"));
		Assert.Empty(Engine.Errors);
	}

	[Theory]
	[InlineData(GAME_MODE.BOMB)]
	[InlineData(GAME_MODE.BLOCK3)]
	public void ATapTurnsOnlyABombModeCandidateSixtyDegreesClockwiseAndItIsPlacedSoTurned(GAME_MODE mode)
	{
		var g = SavedGame(mode, Empty4, new[] { 1, 2, 3, 4, 5, 0 });
		Block b = Slot(0);
		Vector3 offset = b.Tiles[1].transform.position - b.Tiles[0].transform.position;

		g.Run(TapOn(b));
		Vector3 turned = b.Tiles[1].transform.position - b.Tiles[0].transform.position;
		if (mode == GAME_MODE.BLOCK3)
		{
			// Three-block candidates keep the turn they were dealt with.
			Assert.Equal(0, b.GetRotation);
			Assert.Equal(offset, turned);
			return;
		}
		Assert.Equal((int)Block.ROTATION.A60, b.GetRotation);
		float c = Mathf.Cos(60 * Mathf.Deg2Rad), s = Mathf.Sin(60 * Mathf.Deg2Rad);
		Assert.Equal(offset.x * c + offset.y * s, turned.x, 3);
		Assert.Equal(-offset.x * s + offset.y * c, turned.y, 3);

		// The second tile sits down-right of the first now: on the 4-size board, (x, y - 1) from an odd row.
		g.Run(DragTo(0, 3, 3));
		Assert.Equal(global::Tile.TYPE.NO1, At(3, 3).Type);
		Assert.Equal(global::Tile.TYPE.NO2, At(3, 2).Type);
		Assert.Equal(2, Game.blockManager.GetBlocks.Count);

		// Six taps make a full turn.
		b = Slot(1);
		offset = b.Tiles[1].transform.position - b.Tiles[0].transform.position;
		for (int i = 0; i < 6; i++)
			g.Run(TapOn(b));
		Assert.Equal(0, b.GetRotation);
		Assert.True((b.Tiles[1].transform.position - b.Tiles[0].transform.position - offset).magnitude < 0.001f);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void BombsCountDownEachPlacementAFourthPlacementBringsANewOneAndOneAtZeroEndsTheGame()
	{
		var rows = (string[])Empty4.Clone();
		rows[3] = ".4.....";
		var g = SavedGame(GAME_MODE.BOMB, rows, new[] { 1, 0, 2, 0, 3, 0 }, 120, 2, new[] { 1, 3, 2 });
		Assert.Equal("02", Label(g.Run("show"), "bombCountTxT"));

		string screen = g.Run(DragTo(0, 2, 0), "show");
		Assert.Equal("01", Label(screen, "bombCountTxT"));
		Assert.Single(Game.board.Tiles, t => t.IsHaveBomb);
		Assert.Contains("popups: \n", screen);

		screen = g.Run(DragTo(1, 4, 6), "show");
		Assert.Equal(0, At(1, 3).BombCountDown);
		Assert.Single(Game.board.Tiles, t => t.IsHaveBomb && t.BombCountDown == 7);
		Assert.Contains("popups: ClearPopup", screen);
		Assert.Equal(120, GameData.BlockBombMode.bestScore);
		Assert.Null(GameData.BlockBombMode.savedBoard);

		screen = g.Relaunch().Run("show");
		Assert.Equal("120", Label(screen, "bombRotationScoreText"));
		Assert.Equal("0", Label(screen, "classicBestScoreText"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ABombGoingOffAsTheMovesRunOutEndsTheGameOnce()
	{
		string[] rows = { "#6666##", "#66666#", "666666#", ".66.666", "666666#", "#66666#", "#6666##" };
		var g = SavedGame(GAME_MODE.BOMB, rows, new[] { 1, 0, 2, 3, 4, 5 }, 200, 0, new[] { 1, 3, 1 });
		g.Run(DragTo(0, 3, 3), "wait 4");

		Assert.Equal(new[] { "ClearPopup" }, Scene.PopupNames);
		Assert.Empty(Scene.QueuedPopupNames);
		Assert.Equal(1, GameData.BlockBombMode.playCount);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AMergedBombTriplesThePlacementsScore()
	{
		var rows = (string[])Empty4.Clone();
		rows[3] = "11.....";
		var g = SavedGame(GAME_MODE.BOMB, rows, new[] { 1, 0, 2, 0, 3, 0 }, 0, 0, new[] { 0, 3, 5 });

		string screen = g.Run(DragTo(0, 2, 3), "show");

		Assert.Equal(global::Tile.TYPE.NO2, At(2, 3).Type);
		Assert.Equal(global::Tile.TYPE.EMPTY, At(0, 3).Type);
		Assert.DoesNotContain(Game.board.Tiles, t => t.IsHaveBomb);
		Assert.Equal("9", Label(screen, "currentScoreLabel"));
		Assert.Equal(1, GameData.BlockBombMode.totalRemoveBombCount);
		Assert.Empty(Engine.Errors);
	}
}
