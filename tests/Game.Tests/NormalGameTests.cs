/*
 * Drives the normal mode end to end through the test harness. Each test writes a save with
 * SaveGame (rows of digits for numbered tiles, '#' hidden, '.' empty), launches, and continues it
 * from the main menu. It then drags the candidate and reads board tile types, screen labels and
 * the saved records. Several tests also relaunch to check what outlives the session, and most
 * finish by requiring Engine.Errors to be empty.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>
/// The normal game as the player plays it: a saved game is continued from the main menu and the
/// candidate piece is dragged onto the board.
/// </summary>
public class NormalGameTests
{
	/// <summary>The drag that lands the candidate's first tile on board tile (x, y).</summary>
	internal static string DragTo(int x, int y)
	{
		// Only the normal mode's single current candidate is dragged; x and y are board
		// coordinates, turned into a tile by At before the harness builds the drag.
		return TestGame.DragTo(Game, Game.blockManager.CurrentBlock, At(x, y));
	}

	/// <summary>
	/// The candidate array holds the piece's two tile numbers, 0 for none, so { 1, 0 } is a
	/// one-tile 1; score seeds the saved score that the labels start from.
	/// </summary>
	static TestGame Play(string[] rows, int[] block, int score = 0)
	{
		// The save is written before Launch so that the launch reads it, and "send OnClickPlay"
		// then continues that saved game rather than starting a fresh board.
		var g = new TestGame().SaveGame(GAME_MODE.NORMAL, rows, block, score).Launch();
		g.Run("send OnClickPlay");
		return g;
	}

	[Fact]
	public void ThreeEqualNumbersMergeIntoTheNextOnThePlacedTile()
	{
		// The 1s sit at (1, 2) and (2, 2), so a 1 placed at (3, 2) makes three in a row: 1 * 3 = 3
		// points, and the result 2 stays on the placed tile.
		var g = Play(new[] { "#...#", "....#", ".11..", "....#", "#...#" }, new[] { 1, 0 });
		string screen = g.Run(DragTo(3, 2), "show");

		Assert.Equal(global::Tile.TYPE.NO2, At(3, 2).Type);
		Assert.Equal(global::Tile.TYPE.EMPTY, At(1, 2).Type);
		Assert.Equal(global::Tile.TYPE.EMPTY, At(2, 2).Type);
		Assert.Equal("3", Label(screen, "currentScoreLabel"));
		Assert.Contains("container/BoardTile/numberText \"2\"", screen);
		// After the placement exactly one candidate is left in the block manager.
		Assert.Single(Game.blockManager.GetBlocks);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TwoEqualNumbersStayAndScoreNothing()
	{
		// Only two 1s touch once the piece lands, which is below the three a merge needs, so both
		// stay and the score keeps its seeded 0.
		var g = Play(new[] { "#...#", "....#", "..1..", "....#", "#...#" }, new[] { 1, 0 });
		string screen = g.Run(DragTo(3, 2), "show");

		Assert.Equal(global::Tile.TYPE.NO1, At(2, 2).Type);
		Assert.Equal(global::Tile.TYPE.NO1, At(3, 2).Type);
		Assert.Equal("0", Label(screen, "currentScoreLabel"));
	}

	[Fact]
	public void CascadedMergesChainAndScoreAsAChain()
	{
		// 1+1+1 makes a 2 beside two 2s, which makes a 3: (1*3 + 2*3) * 2! = 18, the second merge a combo.
		var g = Play(new[] { "#...#", "....#", ".11.2", "...2#", "#...#" }, new[] { 1, 0 });
		// The first merge's 2 forms at (3, 2), next to the 2s at (4, 2) and (3, 3); those two
		// tiles are emptied as the 3 forms.
		string screen = g.Run(DragTo(3, 2), "show");

		Assert.Equal(global::Tile.TYPE.NO3, At(3, 2).Type);
		Assert.Equal(global::Tile.TYPE.EMPTY, At(4, 2).Type);
		Assert.Equal(global::Tile.TYPE.EMPTY, At(3, 3).Type);
		Assert.Equal("18", Label(screen, "currentScoreLabel"));
		Assert.Equal(1, GameData.BlockNormalMode.makeCount[1]);
	}

	[Fact]
	public void TwoGroupsOfOnePlacementScoreAsCombo()
	{
		// A 2-3 piece completes a group of 2s, whose 3 joins the group of 3s: (2*3 + 3*4) * 2! = 36.
		var g = Play(new[] { "#2..#", "2..3#", "...3.", "....#", "#...#" }, new[] { 2, 3 });
		// The piece's 2 lands at (1, 1) beside the 2s at (1, 0) and (0, 1), and its 3 lands at (2,
		// 1). The final 4 ends at (2, 1), leaving (1, 1) empty.
		string screen = g.Run(DragTo(1, 1), "show");

		Assert.Equal(global::Tile.TYPE.EMPTY, At(1, 1).Type);
		Assert.Equal(global::Tile.TYPE.NO4, At(2, 1).Type);
		Assert.Equal("36", Label(screen, "currentScoreLabel"));
	}

	[Fact]
	public void MergedSevensExplodeTheirNeighbours()
	{
		// Two 7s plus the placed 7 merge, and the explosion empties the placed tile and its
		// neighbours, the 3 at (4, 2) and the 5 at (3, 3).
		var g = Play(new[] { "#...#", "....#", ".77.3", "...5#", "#...#" }, new[] { 7, 0 });
		string screen = g.Run(DragTo(3, 2), "show");

		Assert.Equal(global::Tile.TYPE.EMPTY, At(3, 2).Type);
		Assert.Equal(global::Tile.TYPE.EMPTY, At(4, 2).Type);
		Assert.Equal(global::Tile.TYPE.EMPTY, At(3, 3).Type);
		Assert.Equal("50", Label(screen, "currentScoreLabel"));
		Assert.Equal(1, GameData.BlockNormalMode.explosion7Count);
		// Scene.IsLocked must be false afterwards, so input is unlocked again once the explosion
		// has played.
		Assert.False(Scene.IsLocked);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AFullBoardEndsTheGameWithItsRewardAndRetryStartsAnew()
	{
		// Every playable tile holds a 4 except (3, 2), so the 1 fills the last place and no move
		// remains; OnClickClose declines the continue offer, which brings up the ClearPopup.
		var g = Play(new[] { "#444#", "4444#", "444.4", "4444#", "#444#" }, new[] { 1, 0 }, 100);
		string screen = g.Run(DragTo(3, 2), "send OnClickClose", "show");

		Assert.Contains("popups: ClearPopup", screen);
		Assert.Equal("100", Label(screen, "currentScoreText"));
		Assert.Equal("33", Label(screen, "coinText"));
		Assert.Equal(33, PriveLio.Wallet.GetItemCount("coin"));
		Assert.Equal(100, GameData.BlockNormalMode.bestScore);

		screen = g.Run("send OnClickRetry", "show");
		Assert.Contains("popups: \n", screen);
		// The 5-row board has 3 + 4 + 5 + 4 + 3 = 19 playable tiles, so a retry empties every one
		// of them.
		Assert.Equal(19, Game.board.Tiles.Count(t => t.Type == global::Tile.TYPE.EMPTY));
		Assert.Equal("0", Label(screen, "currentScoreLabel"));
		Assert.Equal("100", Label(screen, "bestScoreLabel"));

		screen = g.Relaunch().Run("show");
		Assert.Equal("100", Label(screen, "classicBestScoreText"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheCheatButtonsOnTheCoinAndScoreLabelsAddAThousandThatTheGameKeeps()
	{
		var g = Play(new[] { "#444#", "4444#", "444.4", "4444#", "#444#" }, new[] { 1, 0 }, 100);
		// The two taps hit the coin and score labels' cheat buttons, each adding 1000: coins go
		// from 0 to 1000 and the score from 100 to 1100.
		string screen = g.Run("tap -3 7.2", "tap 0 6.2", "show");
		Assert.Equal("1000", Label(screen, "currentCoinLabel"));
		Assert.Equal("1100", Label(screen, "currentScoreLabel"));

		g.Run(DragTo(3, 2), "send OnClickClose");
		Assert.Equal(1100, GameData.BlockNormalMode.bestScore);
		Assert.True(PlayerPrefs.HasKey("completed_achievement.33"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AGameLeftHalfWayContinuesOnTheNextLaunch()
	{
		// Placing the 2-4 piece at (3, 2) touches no equal number, so the score stays at 12 and
		// the saved board holds the piece as placed.
		var g = Play(new[] { "#...#", "..3.#", ".1...", "....#", "#.5.#" }, new[] { 2, 4 }, 12);
		g.Run(DragTo(3, 2));
		int[] board = Game.board.Tiles.Select(t => (int)t.Type).ToArray();
		int[] candidate = Game.blockManager.CurrentBlock.Tiles.Select(t => (int)t.Type).ToArray();

		string screen = g.Relaunch().Run("send OnClickPlay", "show");

		Assert.Equal(board, Game.board.Tiles.Select(t => (int)t.Type).ToArray());
		Assert.Equal(candidate, Game.blockManager.CurrentBlock.Tiles.Select(t => (int)t.Type).ToArray());
		Assert.Equal("12", Label(screen, "currentScoreLabel"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TwoLowScoreGamesMakeTheNextOneEasy()
	{
		// The seeded count of 1 and a game ending at 40 make the second low-score game in a row;
		// after it, a retry switches to the easy probability table and resets the count to 0.
		var g = new TestGame().SaveGame(GAME_MODE.NORMAL, new[] { "#444#", "4444#", "444.4", "4444#", "#444#" }, new[] { 1, 0 }, 40);
		GameData.saveData.lowerScoreCount = 1;
		GameData.SaveBlock();
		g.Launch().Run("send OnClickPlay");
		g.Run(DragTo(3, 2), "send OnClickClose", "send OnClickRetry");

		Assert.Same(Game.blockManager.tileTypeProbabilityForEasy, Game.blockManager.tileTypeProbability);
		Assert.Equal(0, GameData.BlockNormalMode.lowerScoreCount);
	}
}
