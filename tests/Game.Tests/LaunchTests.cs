/*
 * Checks what starting the game does: the first launch goes straight into a normal game with the
 * tutorial, later launches open the main menu, and an old wallet balance and an old save record
 * are each moved into the new data only once. Each test makes a TestGame, seeds stored data before
 * Launch or between Launch and Relaunch, then reads either the printed screen or the saved data
 * directly.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

public class LaunchTests
{
	[Fact]
	public void FirstLaunchGoesStraightIntoANormalGameWithTheTutorial()
	{
		var g = new TestGame().Launch();
		string screen = g.Run("show");

		Assert.Contains("scene: PlayScene", screen);
		Assert.Contains("popups: TutorialPopup", screen);
		Assert.Equal("0", Label(screen, "currentScoreLabel"));
		Assert.Equal(19, Game.board.Tiles.Count(t => t.Type == Tile.TYPE.EMPTY));
		Assert.Contains("PlayScene/board/rotateArea/blockManager/Block/BlockTile/numberText", screen);
		Assert.True(DataContainer<Data.Root>.Data.gameData.record.isDataMigration);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void LaterLaunchesOpenTheMainMenuWithEachModesBestScoreAndTheBackKeyQuits()
	{
		var g = new TestGame().Launch();
		// Each mode gets 100 plus its enum value as its best score, so the labels 100, 101 and 102
		// show that each mode's text reads that mode's own save.
		foreach (var mode in new[] { GAME_MODE.NORMAL, GAME_MODE.BLOCK3, GAME_MODE.BOMB })
		{
			GameData.SetGameMode(mode);
			GameData.saveData.bestScore = 100 + (int)mode;
			GameData.SaveBlock();
		}

		string screen = g.Relaunch().Run("show");
		Assert.Contains("scene: MainScene", screen);
		Assert.Contains("popups: DailyRewardPopup", screen);
		Assert.Equal("100", Label(screen, "classicBestScoreText"));
		Assert.Equal("101", Label(screen, "block3BestScoreText"));
		Assert.Equal("102", Label(screen, "bombRotationScoreText"));

		// The daily reward popup is closed first so that escape leaves the quit alert as the only
		// popup; OnClickStay then empties the popup list without ending the session.
		Assert.Contains("popups: EscapeAlertPopup", g.Run("send OnClosePopup", "escape", "show"));
		Assert.Contains("popups: \n", g.Run("send OnClickStay", "show"));
		Assert.False(g.Session.Ended);
		g.Run("escape", "send OnClickQuit");
		Assert.True(g.Session.Ended);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AnOldWalletBalanceBecomesCoinsOnTheFirstLaunchOfAVersionOnly()
	{
		var g = new TestGame();
		PlayerPrefs.SetInt("wallet_balance", 300);
		PlayerPrefs.Save();
		g.Launch();
		Assert.Equal(300, PriveLio.Wallet.GetItemCount("coin"));
		Assert.False(PlayerPrefs.HasKey("wallet_balance"));

		PlayerPrefs.SetInt("wallet_balance", 300);
		PlayerPrefs.Save();
		// On a later launch the balance is not converted again, so the key set after the first
		// launch stays in PlayerPrefs.
		g.Relaunch();
		Assert.True(PlayerPrefs.HasKey("wallet_balance"));
	}

	[Fact]
	public void TheOldSaveMovesIntoTheNormalModeOnlyOnce()
	{
		var g = new TestGame();
		var record = DataContainer<Data.Root>.Data.gameData.record;
		record.bestScore = 500;
		record.makeCount = new[] { 4, 3, 2, 1, 0, 0 };
		DataContainer<Data.Root>.Data.gameData.SaveContext();

		g.Launch();
		Assert.Equal(500, GameData.BlockNormalMode.bestScore);
		Assert.Equal(new[] { 4, 3, 2, 1, 0, 0 }, GameData.BlockNormalMode.makeCount);

		// The record is changed to 900 and saved, and the normal mode must still show 500 after
		// the relaunch, proving the move ran only on the first launch.
		DataContainer<Data.Root>.Data.gameData.record.bestScore = 900;
		DataContainer<Data.Root>.Data.gameData.SaveContext();
		g.Relaunch();
		Assert.Equal(500, GameData.BlockNormalMode.bestScore);
	}
}
