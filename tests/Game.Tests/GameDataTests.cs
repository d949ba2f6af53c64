using Xunit;

public class GameDataTests
{
	[Fact]
	public void SavedBlockComesBackFromItsFile()
	{
		var game = new TestGame();
		GameData.SetGameMode(GAME_MODE.BLOCK3);
		GameData.saveData.bestScore = 321;
		GameData.saveData.savedBoard = new[] { 0, 2, -1, 7 };
		GameData.SaveBlock();

		game.NewProcess();
		GameData.LoadAllBlockMode();

		Assert.Equal(321, GameData.Block3Mode.bestScore);
		Assert.Equal(new[] { 0, 2, -1, 7 }, GameData.Block3Mode.savedBoard);
		Assert.Null(GameData.Block3Mode.prevBoard);
		Assert.Equal(0, GameData.BlockNormalMode.bestScore);
	}
}
