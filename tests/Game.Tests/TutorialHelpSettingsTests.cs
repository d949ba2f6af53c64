/*
 * Tests that drive the game through TestGame's text commands ("send", "drag", "tap", "escape",
 * "pause", "resume", "wait", "show") and then check scene objects, saved data and the engine's
 * error list. Each test builds its own TestGame, so it starts on an empty data folder of its own;
 * Relaunch resets the statics on that folder, so a value still seen afterwards came back from
 * saved data. Returning and PlayTutorial set up the two usual starting points, a player at the
 * main menu and a finished first tutorial. Most tests end by asserting that the engine logged no
 * errors.
 */
using System;
using System.Linq;
using PriveLio;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>
/// The tutorials, the help pages and hints, the settings, the pause menu, the back key, the board
/// size choice and the debug buttons, as the player uses them.
/// </summary>
public class TutorialHelpSettingsTests
{
	/// <summary>
	/// Rows from the bottom of the 5x5 board with hidden corners: 3 + 4 + 5 + 4 + 3 gives 19 empty
	/// cells, the count later asserted for a fresh normal game.
	/// </summary>
	static readonly string[] Empty3 = { "#...#", "....#", ".....", "....#", "#...#" };

	/// <summary>
	/// Single throws when there is none or more than one, so this also asserts that exactly one
	/// such component is open.
	/// </summary>
	static T Open<T>() where T : Component { return UnityEngine.Object.FindObjectsOfType<T>().Single(); }

	/// <summary>The drag that lands the first tile of a tutorial's block on its board tile of that index, held one tile above the finger.</summary>
	static string DragOnto(BaseTutorialManager m, Block b, int tile)
	{
		// The tutorial manager stands in for the game, so its own board's boardRatio sets the hold
		// offset, and the tile is picked by its index in that board's tile list rather than by
		// column and row.
		return DragTo(m, b, m.board.Tiles[tile]);
	}

	/// <summary>The first game's tutorial played through: the single piece, a turn, the pair.</summary>
	static string PlayTutorial(TestGame g)
	{
		// Each drag reads CurrentBlock again, since a drop replaces the block; the turn is sent as
		// OnClickRotate rather than tapped.
		var t = Open<TutorialManager>();
		g.Run(DragOnto(t, t.blockManager.CurrentBlock, 1), "send OnClickRotate");
		return g.Run(DragOnto(t, t.blockManager.CurrentBlock, 2), "show");
	}

	/// <summary>A player past the first launch: the main menu opens, the bomb mode unlocked if asked.</summary>
	static TestGame Returning(bool bombUnlocked = false)
	{
		// With nothing else saved, this gives a normal game with a single 1 on the block.
		var g = new TestGame().SaveGame(GAME_MODE.NORMAL, Empty3, new[] { 1, 0 });
		// SaveGame has already written the record, so the change is saved again here to be read at
		// launch.
		SavedRecord.isUnLockBomb = bombUnlocked;
		DataContainer<Data.Root>.Data.gameData.SaveContext();
		return g.Launch();
	}

	[Fact]
	public void TheFirstGamesTutorialLeadsThroughItsStepsToANormalGameWithItsReward()
	{
		// Nothing is saved yet, so the first launch opens the tutorial.
		var g = new TestGame().Launch();
		var t = Open<TutorialManager>();
		// Tile types as ints: the first board has three tiles with the gap in the middle.
		Assert.Equal(new[] { 1, 0, 1 }, t.board.Tiles.Select(x => (int)x.Type));

		string screen = g.Run(DragOnto(t, t.blockManager.CurrentBlock, 1), "show");
		Assert.Contains("tutorialManager/desc \"Tap the piece to rotate it.\"", screen);
		Assert.True(t.tapText.gameObject.activeSelf);
		// After the first drop, the tutorial's second board has four tiles with two gaps.
		Assert.Equal(new[] { 1, 0, 0, 1 }, t.board.Tiles.Select(x => (int)x.Type));

		// A tap on the piece turns it; the pair then fits the two gaps.
		g.Run(TapOn(t.blockManager.CurrentBlock.Tiles[0]));
		Assert.Equal(1, t.blockManager.CurrentBlock.GetRotation);
		Assert.False(t.tapText.gameObject.activeSelf);
		screen = g.Run(DragOnto(t, t.blockManager.CurrentBlock, 2), "show");

		// Popups are listed in the order they opened.
		Assert.Contains("popups: TutorialPopup, TutorialClearPopup", screen);
		Assert.True(Open<TutorialClearPopupHandler>().reward.activeSelf);
		// The first clear pays 300 coins, and the coin label shows the same value.
		Assert.Equal(300, Coins);
		Assert.Equal("300", Label(screen, "currentCoinLabel"));
		Assert.Equal(1, GameData.BlockNormalMode.tutorialCount);

		screen = g.Run("send OnClickPlayGame", "show");
		Assert.Contains("popups: DailyRewardPopup", screen);
		Assert.Equal("PlayScene", Scene.CurrentSceneName());
		// The new game is the 5x5 board with hidden corners, so 19 empty tiles.
		Assert.Equal(19, Game.board.Tiles.Count(x => x.Type == Tile.TYPE.EMPTY));
		g.Relaunch();
		// The tutorial count survives the new process, so it came from saved data.
		Assert.Equal(1, GameData.BlockNormalMode.tutorialCount);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ATutorialRefusesOtherDropsAndLeftEarlyGivesItsRewardOnTheReplay()
	{
		var g = new TestGame().Launch();
		var t = Open<TutorialManager>();
		Block b = t.blockManager.CurrentBlock;
		Vector3 home = b.transform.position;
		// A drop on tile 0 is refused: the piece goes back home and the board is unchanged.
		g.Run(DragOnto(t, b, 0));
		Assert.Equal(home, b.transform.position);
		Assert.Equal(new[] { 1, 0, 1 }, t.board.Tiles.Select(x => (int)x.Type));

		// Unturned, the pair fits nowhere on the second board.
		g.Run(DragOnto(t, b, 1));
		// The first drop brings a new block, so its home is taken again.
		b = t.blockManager.CurrentBlock;
		home = b.transform.position;
		g.Run(DragOnto(t, b, 2));
		Assert.Equal(home, b.transform.position);
		Assert.Equal(new[] { 1, 0, 0, 1 }, t.board.Tiles.Select(x => (int)x.Type));

		// The back key leaves it uncounted, so the replay from the main menu's settings is a first one:
		// its coins are paid, and the main menu is sent the UpdateCoin it has no method for.
		Assert.Contains("popups: DailyRewardPopup", g.Run("escape", "show"));
		// The tutorial is counted only when it is finished.
		Assert.Equal(0, GameData.BlockNormalMode.tutorialCount);
		g.Relaunch().Run("send OnClickSetting", "send OnClickTutorial");
		PlayTutorial(g);
		Assert.True(Open<TutorialClearPopupHandler>().reward.activeSelf);
		Assert.Equal(300 + 50, Coins);
		// Assert.Single also fails if any other error was logged.
		Assert.Equal("SendMessage UpdateCoin has no receiver! (MainSceneHandler)", Assert.Single(Engine.Errors));
	}

	[Fact]
	public void TheSettingsTutorialButtonReplaysItWithoutAReward()
	{
		var g = new TestGame().Launch();
		PlayTutorial(g);
		// Playing the game counts the first tutorial; the coins are read only after that.
		g.Run("send OnClickPlayGame");
		int coins = Coins;

		string screen = g.Relaunch().Run("send OnClickSetting", "send OnClickTutorial", "show");
		// The replay opens on top of the settings popup and leaves it open.
		Assert.Contains("popups: SettingPopup, TutorialPopup", screen);
		screen = PlayTutorial(g);
		Assert.Contains("popups: SettingPopup, TutorialPopup, TutorialClearPopup", screen);
		Assert.False(Open<TutorialClearPopupHandler>().reward.activeSelf);
		// The newline after SettingPopup shows that it is the only popup left.
		Assert.Contains("popups: SettingPopup\n", g.Run("send OnClickPlayGame", "show"));
		Assert.Equal(coins, Coins);
		// The replay is counted too, bringing the count to 2.
		Assert.Equal(2, GameData.BlockNormalMode.tutorialCount);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheBombTutorialTakesOnlyTheMiddlePieceOnTheMarkedTileAndTriplesIt()
	{
		// The bomb mode must be unlocked for its play button to start it.
		var g = Returning(bombUnlocked: true);
		string screen = g.Run("send OnClickBombRotationPlay", "show");
		Assert.Contains("popups: BombTutorialPopup", screen);
		var t = Open<BombTutorialManager>();
		var blocks = t.blockManager.GetBlocks;

		// A side piece is not taken; the middle one only onto tile 29.
		Vector3 home = blocks[0].transform.position;
		// The side piece is refused even on the one tile that takes the middle piece.
		g.Run(DragOnto(t, blocks[0], 29));
		Assert.Equal(home, blocks[0].transform.position);
		home = blocks[1].transform.position;
		// The middle piece is refused one tile off, and the tile stays empty.
		g.Run(DragOnto(t, blocks[1], 28));
		Assert.Equal(home, blocks[1].transform.position);
		Assert.Equal(Tile.TYPE.EMPTY, t.board.Tiles[28].Type);

		g.Run(DragOnto(t, blocks[1], 29));
		// The middle piece lands on tile 29 alone; tile 30 beside it stays empty.
		Assert.Equal(Tile.TYPE.NO2, t.board.Tiles[29].Type);
		Assert.Equal(Tile.TYPE.EMPTY, t.board.Tiles[30].Type);
		// The x3 marker is put one unit above the marked tile.
		Vector3 x3 = Open<BombTutorialPopupHandler>().x3Object.transform.position - t.board.Tiles[29].transform.position;
		// Compared to three decimal places, as world positions are floats.
		Assert.Equal(0, x3.x, 3);
		Assert.Equal(1, x3.y, 3);
		Assert.Equal(1, GameData.BlockBombMode.tutorialCount);

		// Nothing follows "popups: ", so the tap closed every popup.
		screen = g.Run("tap 0 0", "show");
		Assert.Contains("popups: \n", screen);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void HelpPagesTurnByDraggingEachShowingItsOwnDemo()
	{
		var g = Returning();
		string screen = g.Run("send OnClickSetting", "send OnClickHelp", "show");
		Assert.Contains("popups: SettingPopup, HelpPopup\n", screen);

		// A swipe from right to left turns to the next page; the page's demo number is gone two
		// seconds later.
		screen = g.Run("drag 3 -3 -3 -3", "show");
		Assert.Contains("ContentPages1/boardTiles3/numberText \"5\"", screen);
		Assert.DoesNotContain("ContentPages1/boardTiles3/numberText", g.Run("wait 2", "show"));

		screen = g.Run("drag 3 -3 -3 -3", "wait 1", "show");
		// After a second, page two's demo has moved the number from tile 3 to tile 4.
		Assert.DoesNotContain("ContentPages2/boardTiles3/numberText", screen);
		Assert.Contains("ContentPages2/boardTiles4/numberText \"6\"", screen);
		var help = (HelpPopupHandler)Scene.TopHandler;
		// The hint desc2 is shown on pages two and four but not on page three.
		Assert.True(help.desc2.activeSelf);
		g.Run("drag 3 -3 -3 -3");
		Assert.False(help.desc2.activeSelf);
		screen = g.Run("drag 3 -3 -3 -3", "wait 0.5", "show");
		Assert.True(help.desc2.activeSelf);
		Assert.Contains("ContentPages4/boardTiles3/numberText \"3\"", screen);

		// Back a page, to the one without the hint, then closed to the settings.
		g.Run("drag -3 -3 3 -3");
		Assert.False(help.desc2.activeSelf);
		Assert.Contains("popups: SettingPopup\n", g.Run("send OnClickClose", "show"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AnItemsHelpShowsOnceAndIsRememberedAsSeen()
	{
		var g = Returning();
		g.Run("send OnClickPlay");
		// The wastebasket's help icon shows before its first use.
		Assert.True(Open<PlaySceneHandler>().wastebasketHelpIcon[0].activeSelf);

		Assert.Contains("popups: WastebasketHelpPopup", g.Run("send OnClickTrash", "show"));
		Assert.False(Open<PlaySceneHandler>().wastebasketHelpIcon[0].activeSelf);
		Assert.Contains("popups: \n", g.Run("send OnClickOk", "show"));
		// A second trash press opens no help.
		Assert.DoesNotContain("WastebasketHelpPopup", g.Run("send OnClickTrash", "show"));

		g.Relaunch().Run("send OnClickPlay");
		// After a relaunch the icon stays hidden because the seen flag was saved.
		Assert.False(Open<PlaySceneHandler>().wastebasketHelpIcon[0].activeSelf);
		Assert.True(SavedRecord.isSawWastebasketHelpPopup);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheFirstSevenMadeShowsAHintWhoseTapOpensTheSevenHelp()
	{
		// Row 2 holds sixes at columns 1 and 2 and the block is a 6; after the drag the tile at
		// column 3, row 2 is asserted to be the seven.
		var g = new TestGame().SaveGame(GAME_MODE.NORMAL, new[] { "#...#", "....#", ".66..", "....#", "#...#" }, new[] { 6, 0 }).Launch();
		g.Run("send OnClickPlay");
		g.Run(NormalGameTests.DragTo(3, 2));
		BoardTile seven = At(3, 2);
		Assert.Equal(Tile.TYPE.S, seven.Type);
		Assert.True(seven.sevenHelpInfo.activeSelf);
		Assert.True(SavedRecord.isFirstSeven);

		string screen = g.Run(TapOn(seven), "show");
		Assert.Contains("popups: SevenHelpPopup", screen);
		Assert.False(seven.sevenHelpInfo.activeSelf);
		Assert.Contains("SevenHelpPopup/boardTiles4/numberText \"6\"", screen);
		// The seven help's demo clears its tile 4 after a second.
		Assert.DoesNotContain("SevenHelpPopup/boardTiles4", g.Run("wait 1", "show"));
		Assert.True(SavedRecord.isSawSevenHelpPopup);

		// The seven comes back with the saved game, without its hint.
		g.Run("send OnClickClose");
		g.Relaunch().Run("send OnClickPlay");
		Assert.Equal(Tile.TYPE.S, At(3, 2).Type);
		Assert.False(At(3, 2).sevenHelpInfo.activeSelf);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheFirstBombShowsAHintWhoseTapOpensTheBombHelp()
	{
		// A 7x7 bomb board with a 3 in the middle; the block array holds three pieces, whose ids
		// and rotations are set next.
		var g = new TestGame().SaveGame(GAME_MODE.BOMB, new[] { "#....##", "#.....#", "......#", "...3...", "......#", "#.....#", "#....##" }, new[] { 1, 0, 2, 0, 1, 0 });
		GameData.saveData.currentBlockId = new[] { 0, 1, 2 };
		GameData.saveData.currentBlockRot = new int[3];
		// One entry per cell: index 3 * 7 + 3 = 24 is cell (3, 3), the tile holding the 3, which
		// is given a bomb with the value 5.
		GameData.saveData.currentBlockBomb = new int[7 * 7];
		GameData.saveData.currentBlockBomb[3 * 7 + 3] = 5;
		// These fields are set after SaveGame has saved, so the block is saved again.
		GameData.SaveBlock();
		SavedRecord.isUnLockBomb = true;
		DataContainer<Data.Root>.Data.gameData.SaveContext();
		PlayerPrefs.SetInt("first_bombrotation", 1);
		PlayerPrefs.Save();

		g.Launch().Run("send OnClickBombRotationPlay");
		BoardTile bomb = Game.board.GetTile(3, 3);
		Assert.True(bomb.IsHaveBomb);
		Assert.True(bomb.bombHelpInfo.activeSelf);

		// The tap goes on the bomb object's position, not the tile's.
		string screen = g.Run(TapOn(bomb.bombObj.transform), "show");
		Assert.Contains("popups: BombHelpPopup", screen);
		Assert.False(bomb.bombHelpInfo.activeSelf);
		Assert.True(SavedRecord.isSawBombHelpPopup);
		Assert.Contains("BombHelpPopup/bombPage/boardTiles3/numberText \"3\"", g.Run("wait 1", "show"));
		Assert.Contains("popups: \n", g.Run("send OnClickOK", "show"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SettingsSwitchMusicEffectsAndNotificationsAndKeepThemAcrossLaunches()
	{
		var g = Returning();
		string screen = g.Run("send OnClickSetting", "show");
		// The version label starts with "v.".
		Assert.StartsWith("v.", Label(screen, "versionText"));
		Assert.True(BMSoundHelper.IsPlaying("bgm"));

		// Each button flips its setting, so one press of each turns music, effects and
		// notifications off.
		g.Run("send OnClickBGM", "send OnClickSFX", "send OnClickNotification");
		Assert.False(BMSoundHelper.IsPlaying("bgm"));
		Assert.False(SavedRecord.isReceiveNotification);
		// With notifications off, no alarm is registered.
		Assert.Empty(Alarm.Registered);

		g.Relaunch().Run("send OnClickSetting");
		// All three stay off after a relaunch, so they were saved.
		Assert.False(BMSoundHelper.EnableBGM);
		Assert.False(BMSoundHelper.EnableSFX);
		Assert.False(BMSoundHelper.IsPlaying("bgm"));
		Assert.False(SavedRecord.isReceiveNotification);

		g.Run("send OnClickBGM", "send OnClickSFX", "send OnClickNotification");
		Assert.True(BMSoundHelper.IsPlaying("bgm"));
		Assert.True(BMSoundHelper.EnableSFX);
		Assert.True(SavedRecord.isReceiveNotification);
		// Turning notifications back on registers the daily reward alarm again.
		Assert.Contains(Alarm.Registered, a => a.id == "DailyRewardAlarm");
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ThePauseMenuClosesResetsOpensSettingsAndGoesHomeWithTheGameSaved()
	{
		var g = Returning();
		g.Run("send OnClickPlay");
		string screen = g.Run("send OnClickPause", "show");
		Assert.Contains("popups: PausedPopup", screen);
		// The music stops while paused and plays again once the pause closes.
		Assert.False(BMSoundHelper.IsPlaying("bgm"));
		Assert.Contains("popups: \n", g.Run("send OnClickClose", "show"));
		Assert.True(BMSoundHelper.IsPlaying("bgm"));
		// Closing the pause leaves the scene unlocked.
		Assert.False(Scene.IsLocked);

		Assert.Contains("popups: SettingPopup", g.Run("send OnClickPause", "send OnClickSettings", "show"));
		g.Run("send OnClickClose", NormalGameTests.DragTo(2, 2));
		// The block is the single 1 saved by Returning.
		Assert.Equal(Tile.TYPE.NO1, At(2, 2).Type);
		g.Run("send OnClickPause", "send OnClickReset");
		// Reset brings back the empty 19-tile board.
		Assert.Equal(19, Game.board.Tiles.Count(t => t.Type == Tile.TYPE.EMPTY));

		g.Run(NormalGameTests.DragTo(2, 2));
		screen = g.Run("send OnClickPause", "send OnClickHome", "show");
		Assert.Contains("scene: MainScene", screen);
		g.Relaunch().Run("send OnClickPlay");
		// Going home saved the game, so the new drop is there after a relaunch.
		Assert.NotEqual(Tile.TYPE.EMPTY, At(2, 2).Type);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void GoingToTheBackgroundPausesAGameInPlayOnlyWhenNoPopupIsOpen()
	{
		var g = Returning();
		// Going to the background on the main menu opens nothing.
		g.Run("pause", "resume");
		Assert.False(Scene.IsPopupOpen());

		g.Run("send OnClickPlay", "send OnClickSize");
		// With a popup open, going to the background adds no pause popup.
		Assert.Contains("popups: BoardSizePopup\n", g.Run("pause", "resume", "show"));
		// Once the size choice closes its popup, the background opens the pause popup and locks
		// the scene.
		Assert.Contains("popups: PausedPopup\n", g.Run("send OnClickSize Size3", "pause", "resume", "show"));
		Assert.True(Scene.IsLocked);
		g.Run("send OnClickClose");
		Assert.False(Scene.IsLocked);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheBackKeyPausesInPlayAndClosesPopups()
	{
		var g = Returning();
		Assert.Contains("popups: SettingPopup, HelpPopup", g.Run("send OnClickSetting", "send OnClickHelp", "show"));
		// Each press of the back key closes the top popup: first the help, then the settings.
		Assert.Contains("popups: \n", g.Run("escape", "escape", "show"));

		Assert.Contains("popups: PausedPopup", g.Run("send OnClickPlay", "escape", "show"));
		Assert.Contains("popups: \n", g.Run("escape", "show"));
		Assert.False(Scene.IsLocked);
		// Closing popups with the back key never ends the session.
		Assert.False(g.Session.Ended);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheBoardSizeChoiceStartsANewGameOnThatBoard()
	{
		var g = Returning();
		g.Run("send OnClickPlay");
		g.Run(NormalGameTests.DragTo(2, 2));
		string screen = g.Run("send OnClickSize", "show");
		Assert.Contains("popups: BoardSizePopup\n", screen);

		// This tap picks the size that the next assertions check; the old game's move and score
		// are gone.
		screen = g.Run("tap 0 0", "show");
		Assert.Contains("popups: \n", screen);
		Assert.Equal(new Point(4, 4), Game.board.BoardSize);
		Assert.Equal(37, Game.board.Tiles.Count(t => t.Type == Tile.TYPE.EMPTY));
		Assert.Equal("0", Label(screen, "currentScoreLabel"));

		g.Run(NormalGameTests.DragTo(3, 3));
		Assert.False(Scene.IsLocked);
		// After a move the saved board matches the one in play, with two empty tiles fewer than
		// the 37 before the drop.
		Assert.Equal(Game.board.Tiles.Select(t => (int)t.Type), GameData.BlockNormalMode.savedBoard);
		Assert.Equal(35, GameData.BlockNormalMode.savedBoard.Count(v => v == (int)Tile.TYPE.EMPTY));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheDataSetLabelHidesClearsTheScoreCountersAndStepsToTheNextSetKeptForTheNextLaunch()
	{
		var g = Returning();
		GameData.SetGameMode(GAME_MODE.NORMAL);
		// Nonzero counters are saved before the label is pressed, so clearing them shows.
		GameData.saveData.lowerScoreCount = 3;
		GameData.saveData.higherScoreCount = 2;
		GameData.SaveBlock();
		var main = Open<MainSceneHandler>();
		Assert.True(main.setText.gameObject.activeSelf);
		g.Run("send OnClickSetLabel");
		Assert.False(main.setText.gameObject.activeSelf);
		Assert.Equal(0, GameData.BlockNormalMode.lowerScoreCount + GameData.BlockNormalMode.higherScoreCount);
		Assert.Equal("B", Director.dataPostfix);
		g.Relaunch();
		// NewProcess resets Director's statics, so the "B" seen here was read back from saved
		// data.
		Assert.Equal("B", Director.dataPostfix);
		Assert.Empty(Engine.Errors);
	}
}
