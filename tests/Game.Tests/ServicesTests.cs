/*
 * Exercises the coins and the outside services through the same harness. Returning gives a
 * returning player on the main menu, and GameOver gives a normal game ended by its last move.
 * Tests send handler messages, wait and relaunch, then read labels, PlayerPrefs, the wallet, popup
 * names and registered alarms. Services that leave the game, such as store pages, sharing, social
 * reports and feedback mail, are checked through the log lines LogCapture gathers from standard
 * error. PlayerPrefs and files in persistentDataPath are seeded before launch so that the launch
 * reads them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PriveLio;
using PriveLio.Context;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>
/// The coins and the outside services as the player meets them: the store, the daily reward, the
/// gift box, achievements, the continue video, rating, messages and the daily alarm.
/// </summary>
public class ServicesTests
{
	/// <summary>
	/// All 19 playable tiles hold a 4 except (3, 2), so a lone 1 fills it without merging and
	/// leaves no place for anything more.
	/// </summary>
	static readonly string[] FullBoard = { "#444#", "4444#", "444.4", "4444#", "#444#" };

	/// <summary>A player past the tutorial who has had today's daily reward: the launch opens the main menu.</summary>
	static TestGame Returning(Action before = null)
	{
		var g = new TestGame();
		// The tutorial flag and a reward start and time of now make the launch skip the tutorial
		// and treat today's reward as already taken.
		PlayerPrefs.SetInt("IsFirstTutorial", 1);
		PlayerPrefs.SetString("REWARD_START", DateTime.Now.ToString());
		PlayerPrefs.SetString("REWARD_TIME", DateTime.Now.ToString());
		if (before != null)
		{
			// before runs after the defaults, so it can overwrite them; the single Save then
			// persists both before the launch.
			before();
		}
		PlayerPrefs.Save();
		return g.Launch();
	}

	/// <summary>A saved normal game on a board with one free tile; the candidate 1 fills it and ends the game.</summary>
	static TestGame GameOver(Action afterPlay = null)
	{
		var g = new TestGame().SaveGame(GAME_MODE.NORMAL, FullBoard, new[] { 1, 0 }, 100).Launch();
		g.Run("send OnClickPlay");
		if (afterPlay != null)
		{
			// afterPlay runs in the play scene before the last move, for state that must be in
			// place when the game ends, such as the session play count.
			afterPlay();
		}
		// After this drag the continue-by-video ResumePopup is the open popup.
		g.Run(NormalGameTests.DragTo(3, 2));
		return g;
	}

	/// <summary>The log lines (standard error) written while it is open.</summary>
	sealed class LogCapture : IDisposable
	{
		/// <summary>
		/// The previous writer is kept so Dispose can restore it; Text holds only what was written
		/// to standard error between construction and Dispose.
		/// </summary>
		readonly TextWriter old = Console.Error;
		readonly StringWriter log = new StringWriter();

		public LogCapture() { Console.SetError(log); }

		public string Text { get { return log.ToString(); } }

		public void Dispose() { Console.SetError(old); }
	}

	// ---- store ----

	static StorePopupHandler Store { get { return (StorePopupHandler)Scene.TopHandler; } }

	[Fact]
	public void StoreListsTheCatalogPricesAndNeitherAnUnpaidPurchaseNorTheWalletFileGrantsAStoreItem()
	{
		// The wallet file is written before launch with 40 coins plus adfree and coin2x entries;
		// the test shows its coins count, while its adfree entry leaves IsRich false and the ads
		// running.
		var g = Returning(() => File.WriteAllText(Path.Combine(Application.persistentDataPath, "Wallet.json"), "{ \"coin\": 40, \"adfree\": 1, \"coin2x\": 1 }"));
		// The buy is not approved, so the store stays open, nothing is paid and the coin count
		// stays at 40.
		string screen = g.Run("send OnClickStore", "send OnClickBuyItem coin1000", "show");

		Assert.Contains("popups: StorePopup", screen);
		Assert.Equal("$2.99", Label(screen, "adfree/Price"));
		Assert.Equal("$0.99", Label(screen, "coin1000/Price"));
		Assert.Equal("$19.99", Label(screen, "coin30000/Price"));
		Assert.Equal("$3.99", Label(screen, "coin2x/Price"));
		Assert.Equal(40, Coins);
		Assert.False(PriveLio.Store.UncleBill.IsRich);
		Assert.False(Scene.IsLocked);
		Assert.True(AdManager.Running);
		Assert.Empty(Engine.Errors);
	}

	[Theory]
	[InlineData("adfree")]
	[InlineData("coin2x")]
	public void APaidPurchaseGrantsItsRewardsAndOwnedRowsLeaveTheStore(string id)
	{
		var g = Returning();
		g.Run("send OnClickPlay", "send OnClickStore");
		// The approval hook is called right before the buy it is meant to let through.
		StoreService.TestHook_ApproveNextPurchase();
		// A restore right after the buy must leave the wallet count at 1, so restoring does not
		// grant the item a second time.
		string screen = g.Run("send OnClickBuyItem " + id, "send OnClickRestore", "show");

		Assert.Equal(1, Wallet.GetItemCount(id));
		Assert.Equal(Coins.ToString(), Label(screen, "currentCoinLabel"));
		// Bought once, an ad removal or coin doubler row is gone, and a restore does not grant it twice.
		Assert.Null(Label(screen, id + "/Price"));
		Assert.Equal(id == "adfree", PriveLio.Store.UncleBill.IsRich);
		if (id == "adfree")
		{
			Assert.False(AdManager.Running);
			Assert.False(BannerAnchor.BannerActive);
		}
		g.Run("send OnClickClose");
		Assert.False(Scene.IsLocked);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void FreeCoinsByVideoLeaveTheStoreOnceTakenAndTheLikeRewardComesOnce()
	{
		var g = Returning();
		g.Run("send OnClickStore");
		// Rows 7 and 8 are the rows that the free-coin video and like clicks below hide.
		Assert.True(Store.items[7].activeSelf);
		Assert.True(Store.items[8].activeSelf);

		string screen = g.Run("send OnClickFreeCoins freecoins", "send OnClickFacebookLike like", "send OnClickClose", "send OnClickStore", "show");
		Assert.Equal(350, Coins);
		Assert.Equal("350", Label(screen, "coinText"));
		Assert.False(Store.items[7].activeSelf);
		Assert.False(Store.items[8].activeSelf);

		// After a relaunch the like row stays hidden because the liked flag is saved, and the paid
		// coin rows still list their prices.
		screen = g.Relaunch().Run("send OnClickStore", "show");
		Assert.True(SavedRecord.facebookLiked);
		Assert.False(Store.items[8].activeSelf);
		Assert.Equal("$0.99", Label(screen, "coin1000/Price"));
		Assert.Empty(Engine.Errors);
	}

	// ---- daily reward ----

	/// <summary>Whether the open daily reward popup shows the coin of that day: a day taken, not one missed or to come.</summary>
	static bool DayCoinShown(int day) { return ((DailyRewardPopupHandler)Scene.TopHandler).daily[day].transform.Find("Coin").gameObject.activeSelf; }

	[Fact]
	public void TheFirstLaunchGivesTheFirstDaysFiftyCoins()
	{
		// The escape closes the first-launch tutorial, and the daily reward popup appears after
		// the wait with day 0's coin shown.
		var g = new TestGame().Launch();
		string screen = g.Run("escape", "wait 6", "show");

		Assert.Contains("popups: DailyRewardPopup", screen);
		Assert.True(DayCoinShown(0));
		Assert.False(DayCoinShown(1));

		// Closing the reward popup pays day 0's 50 coins and leaves one registered alarm, the
		// daily reward alarm.
		screen = g.Run("send OnClosePopup", "show");
		Assert.Equal("50", Label(screen, "currentCoinLabel"));
		Assert.Equal(50, Coins);
		Assert.Equal("DailyRewardAlarm", Alarm.Registered.Single().id);
		Assert.Empty(Engine.Errors);
	}

	[Theory]
	[InlineData(0, 0)]
	[InlineData(3, 200)]
	[InlineData(7, 0)]
	public void ALaterDayGivesItsCoinsAndMarksTheMissedDays(int daysAgo, int coins)
	{
		// With REWARD_0 taken, 0 days ago pays nothing more and 7 days ago is past the week, so
		// neither shows the popup. At 3 days the day-3 reward pays 200 and days 1 and 2 become
		// FAIL.
		string start = DateTime.Now.AddDays(-daysAgo).ToString();
		var g = Returning(() =>
		{
			PlayerPrefs.SetString("REWARD_START", start);
			PlayerPrefs.SetString("REWARD_TIME", start);
			PlayerPrefs.SetString("REWARD_0", "REWARD");
		});
		string screen = g.Run("wait 6", "show");

		Assert.Equal(coins, Coins);
		Assert.Equal(coins > 0, screen.Contains("popups: DailyRewardPopup"));
		if (coins > 0)
		{
			Assert.True(DayCoinShown(daysAgo));
			Assert.True(DayCoinShown(0));
			Assert.Equal("REWARD", PlayerPrefs.GetString("REWARD_" + daysAgo));
			Assert.All(Enumerable.Range(1, daysAgo - 1), i => Assert.Equal("FAIL", PlayerPrefs.GetString("REWARD_" + i)));
			Assert.All(Enumerable.Range(1, daysAgo - 1), i => Assert.False(DayCoinShown(i)));
		}
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ARewardPopupHeldBackUntilTheWeekIsOverShowsTheWeekAndGivesNothing()
	{
		// The start turns seven days old while the update popup holds the queued reward popup back.
		string start = DateTime.Now.AddDays(-7).AddSeconds(6).ToString();
		var g = Returning(() =>
		{
			// The older lastPlayed value brings up the UpdatePopup first, which holds the daily
			// reward popup in the queue.
			PlayerPrefs.SetString("lastPlayed", "2016/01/01");
			PlayerPrefs.SetString("REWARD_START", start);
			PlayerPrefs.SetString("REWARD_TIME", start);
			PlayerPrefs.SetString("REWARD_0", "REWARD");
		});
		Assert.Equal(new[] { "DailyRewardPopup" }, Scene.QueuedPopupNames);
		// The start is 7 days minus 6 seconds ago, so the week ends about 6 seconds after it; the
		// sleep lasts until 100 ms past that moment.
		System.Threading.Thread.Sleep(DateTime.Parse(start).AddDays(7).AddMilliseconds(100) - DateTime.Now);
		// Closing the update popup lets the queued reward popup open after the week has ended: it
		// shows only day 0, marks days 1 to 6 FAIL and pays nothing.
		string screen = g.Run("send OnClickOk", "wait 6", "show");

		Assert.Contains("popups: DailyRewardPopup", screen);
		Assert.True(DayCoinShown(0));
		Assert.All(Enumerable.Range(1, 6), i => Assert.Equal("FAIL", PlayerPrefs.GetString("REWARD_" + i)));
		Assert.Equal(0, Coins);
		Assert.Empty(Engine.Errors);
	}

	// ---- gift box ----

	static PlaySceneHandler Play { get { return UnityEngine.Object.FindObjectsOfType<PlaySceneHandler>().Single(); } }

	[Fact]
	public void AGiftBoxAppearsInPlayAndItsVideoPaysTheShownCoins()
	{
		var g = Returning();
		g.Run("send OnClickPlay");
		// After this wait in play, with the defaults, the gift box button is shown.
		g.Run("wait 151");
		Assert.True(Play.randomBox.activeSelf);

		string screen = g.Run("send OnClickRandomBox", "send OnClickSelectBox 2", "wait 2", "show");
		Assert.Contains("popups: RandomBoxPopup", screen);
		Assert.Equal("Watch", Label(screen, "okButtonText"));
		// The box's coin label is read before the video and must be one of the three sizes, 50,
		// 100 or 200.
		int reward = int.Parse(Label(screen, "boxes2/Coin/Text"));
		Assert.Contains(reward, new[] { 50, 100, 200 });

		screen = g.Run("send OnClickOK", "show");
		Assert.Equal(reward + " coins received!", Label(screen, "popupDescription"));
		// RANDOM_BOXES_OPENED is now 1, so four more opens reach the fifth, which the test below
		// shows adds 500.
		Assert.Equal("4 more ads 'til the bonus!", Label(screen, "progressDescription"));
		Assert.Equal(reward, Coins);

		screen = g.Run("send OnClickOK", "show");
		Assert.Contains("popups: \n", screen);
		Assert.Equal(reward.ToString(), Label(screen, "currentCoinLabel"));
		Assert.Equal(1, PlayerPrefs.GetInt("RANDOM_BOXES_OPENED"));
		Assert.Empty(Engine.Errors);
	}

	[Theory]
	[InlineData(false, 0)]
	[InlineData(true, 15)]
	public void AGiftBoxNeedsAVideoAndAtMostFifteenADay(bool video, int seen)
	{
		// A seen count of 15 is the daily cap: no box appears and the count is not raised; with no
		// video ready, no box appears either.
		var g = Returning(() => PlayerPrefs.SetInt("RANDOM_BOXES_SEEN", seen));
		g.Run("send OnClickPlay");
		AdManager.TestHook_SetVideoAvailable(video);
		g.Run("wait 151");

		Assert.False(Play.randomBox.activeSelf);
		Assert.Equal(seen, PlayerPrefs.GetInt("RANDOM_BOXES_SEEN"));
		if (!video)
		{
			// Once a video is ready, the box comes after the next wait.
			AdManager.TestHook_SetVideoAvailable(true);
			g.Run("wait 151");
			Assert.True(Play.randomBox.activeSelf);
		}
	}

	[Theory]
	[InlineData(23, 15)]
	[InlineData(25, 0)]
	public void TheGiftBoxDayStartsAgainOnlyAFullDayAfterItBeganHoweverOftenThePlayerLaunches(int hoursAgo, int seen)
	{
		// After 23 hours the day is not over, so the cap of 15 and the stored start both stay;
		// after 25 hours the count drops to 0 and the start is rewritten. The second launch shows
		// that relaunching does not move the start.
		string dayStart = DateTime.Now.AddHours(-hoursAgo).ToString();
		var g = Returning(() =>
		{
			PlayerPrefs.SetString("RANDOM_BOX_FINAL_DATE", dayStart);
			PlayerPrefs.SetInt("RANDOM_BOXES_SEEN", 15);
		});
		g.Run("send OnClickPlay");
		g.Relaunch().Run("send OnClickPlay");

		Assert.Equal(seen, PlayerPrefs.GetInt("RANDOM_BOXES_SEEN"));
		Assert.Equal(seen > 0, PlayerPrefs.GetString("RANDOM_BOX_FINAL_DATE") == dayStart);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheFifthGiftBoxClaimAddsFiveHundredAndStartsAgain()
	{
		var g = Returning(() => PlayerPrefs.SetInt("RANDOM_BOXES_OPENED", 4));
		g.Run("send OnClickPlay");
		string screen = g.Run("send OnClickRandomBox", "send OnClickSelectBox 0", "wait 2", "show");
		int reward = int.Parse(Label(screen, "boxes0/Coin/Text"));
		g.Run("send OnClickOK", "send OnClickClose");

		// Each size is one of 50, 100 or 200 plus 500, and the opened count starts again from 0.
		Assert.Contains(reward, new[] { 550, 600, 700 });
		Assert.Equal(reward, Coins);
		Assert.Equal(0, PlayerPrefs.GetInt("RANDOM_BOXES_OPENED"));
		Assert.Empty(Engine.Errors);
	}

	// ---- achievements and leaderboards ----

	[Fact]
	public void AnAchievementIsReportedAndKeptAsCompletedAndItsOverlayShowsAndCloses()
	{
		// A saved score of 998 plus the 3 points of three merged 1s brings the score to 1001,
		// which reports achievement.33 as complete.
		var g = new TestGame().SaveGame(GAME_MODE.NORMAL, new[] { "#...#", "....#", ".11..", "....#", "#...#" }, new[] { 1, 0 }, 998).Launch();
		var overlays = new List<string>();
		// The handler records the name of each overlay opened or closed, and the wait afterwards
		// gives the overlay time to close.
		OverlayQue.onOverlayAction += (open, name) => overlays.Add(name);
		using (var log = new LogCapture())
		{
			g.Run("send OnClickPlay");
			g.Run(NormalGameTests.DragTo(3, 2));
			Assert.Contains("SocialInfoReporter: achievement achievement.33 100%", log.Text);
		}
		g.Run("wait 4");

		Assert.Equal(new[] { "AchieveOverlay" }, overlays);
		Assert.False(OverlayQue.isOpenedOverlay);
		Assert.True(PlayerPrefs.HasKey("completed_achievement.33"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheGameOverReportsTheBestScoreToItsLeaderboard()
	{
		using (var log = new LogCapture())
		{
			// Closing the continue offer ends the game, which reports its best score of 100 to the
			// normal leaderboard.
			GameOver().Run("send OnClickClose");
			Assert.Contains("SocialInfoReporter: score 100 on leaderboard.normal", log.Text);
		}
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheGameServicePopupTriesToSignInAndStaysSignedOut()
	{
		var g = Returning();
		using (var log = new LogCapture())
		{
			// Signed out, the achievements and leaderboard buttons open no screen; a pause and
			// resume in between keep the popup open.
			string screen = g.Run("send OnClickGameService", "send OnClickAchievement", "send OnClickLeaderboard", "pause", "resume", "show");
			Assert.Contains("popups: GooglePlayGamePopup", screen);
			Assert.DoesNotContain("achievements screen", log.Text);
		}
		// The buttons as the game lays them out signed out: no sign-out row, achievements and leaderboards one unit up.
		var popup = (GooglePlayGamePopupHandler)Scene.TopHandler;
		Assert.False(popup.signOut.activeSelf);
		Assert.Equal(new Vector3(0, -1.5f, 0), popup.achievement.transform.localPosition);
		Assert.Equal(new Vector3(0, -3.5f, 0), popup.leaderboard.transform.localPosition);
		Assert.False(Scene.IsLocked);
		Assert.Contains("popups: \n", g.Run("send OnClickClose", "show"));
		Assert.Empty(Engine.Errors);
	}

	// ---- continue by video ----

	[Theory]
	[InlineData("send OnClickOK", "")]
	[InlineData("send OnClickClose", "ClearPopup")]
	public void AVideoAfterTheLastMoveClearsTheBoardToPlayOn(string command, string popups)
	{
		var g = GameOver();
		Assert.Equal(new[] { "ResumePopup" }, Scene.PopupNames);

		// Watching the video clears part of the board and closes every popup. Closing instead
		// shows the ClearPopup and leaves the board full, with no more than one empty tile.
		string screen = g.Run(command, "show");
		Assert.Contains("popups: " + popups + "\n", screen);
		Assert.Equal(popups == "", Game.board.Tiles.Count(t => t.Type == global::Tile.TYPE.EMPTY) > 1);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheDoubleCoinsVideoPaysTheGamesRewardASecondTime()
	{
		// The game's reward of 33 coins is paid once at game over and again by the video, giving
		// 66.
		GameOver().Run("send OnClickClose", "send OnClickCoin2x");
		Assert.Equal(66, Coins);
		Assert.Empty(Engine.Errors);
	}

	// ---- rate and feedback ----

	static MainSceneHandler Main { get { return UnityEngine.Object.FindObjectsOfType<MainSceneHandler>().Single(); } }

	[Fact]
	public void RatingFromTheMenuOpensTheStorePageAndShowsMoreGamesFromThen()
	{
		var g = Returning();
		using (var log = new LogCapture())
		{
			// Rating from the menu hides the rate button, shows the more-games button and saves
			// the rated flag, so both buttons keep that state after a relaunch.
			g.Run("send OnClickRate");
			Assert.True(Main.moreGames.activeSelf);
			Assert.False(Main.rate.activeSelf);
			g.Run("send OnClickMoregames", "send OnClickSendFeedback");
			Assert.Contains("UncleBill: open store page", log.Text);
			Assert.Contains("SocialInfoReporter: achievement achievement.01 100%", log.Text);
			Assert.Contains("open URL https://play.example/", log.Text);
			Assert.Contains("NativeInterface: feedback mail to support@example.com", log.Text);
		}

		Assert.True(SavedRecord.rated);
		g.Relaunch();
		Assert.True(Main.moreGames.activeSelf);
		Assert.False(Main.rate.activeSelf);
		Assert.Empty(Engine.Errors);
	}

	[Theory]
	[InlineData("send OnClickRate", true, "UncleBill: open store page (review)")]
	[InlineData("send OnClickClose", false, "NativeInterface: feedback mail to contact@studio.example")]
	public void TheThirdGameOfASessionAsksForARatingElseForFeedback(string command, bool rated, string logged)
	{
		// The play count of 3 is set before the last move, so going home after this game opens the
		// RatePopup.
		var g = GameOver(() => Director.playCountByOneSession = 3);
		using (var log = new LogCapture())
		{
			string screen = g.Run("send OnClickClose", "send OnClickHome", "show");
			Assert.Contains("popups: RatePopup", screen);
			// Rating opens the store review and closes every popup. Closing instead opens the
			// feedback popup, and its OK sends the feedback mail; either way the player ends up on
			// the main menu.
			screen = g.Run(command, "show");
			Assert.Equal(rated ? "" : "SendFeedbackPopup", string.Join(",", Scene.PopupNames));
			screen = g.Run(rated ? "show" : "send OnClickOk", "show");
			Assert.Contains(logged, log.Text);
			Assert.Contains("scene: MainScene", screen);
		}
		Assert.Equal(rated, SavedRecord.rated);
		Assert.Empty(Engine.Errors);
	}

	// ---- messages ----

	[Fact]
	public void APushMessageShowsOnceWithItsCoins()
	{
		// The message text is URL-encoded, and the popup shows it decoded. Its 100 coins are paid
		// when it shows, and neither the OK nor a relaunch shows or pays it again.
		var g = Returning(() => File.WriteAllText(Path.Combine(Application.persistentDataPath, "ControlCenter.json"),
			"[ { \"id\": \"welcome\", \"desc\": \"Thanks%20for%20playing%21\", \"amount\": 100 } ]"));
		string screen = g.Run("show");

		Assert.Contains("popups: PushNotiPopup", screen);
		Assert.Equal("Thanks for playing!", Label(screen, "desc"));
		Assert.Equal("100 Coins!", Label(screen, "amount"));
		Assert.Equal(100, Coins);
		Assert.Contains("popups: \n", g.Run("send OnClickOK", "show"));
		Assert.Contains("popups: \n", g.Relaunch().Run("show"));
		Assert.Equal(100, Coins);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheUpdatePopupShowsOnceForAPlayerOfAnOlderVersion()
	{
		// An older lastPlayed value shows the update popup once; its OK saves the current version,
		// so a relaunch shows nothing.
		var g = Returning(() => PlayerPrefs.SetString("lastPlayed", "2016/01/01"));
		string screen = g.Run("show");

		Assert.Contains("popups: UpdatePopup", screen);
		Assert.StartsWith("v.", Label(screen, "versionText"));
		Assert.Contains("popups: \n", g.Run("send OnClickOk", "show"));
		Assert.Contains("popups: \n", g.Relaunch().Run("show"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SharingAsksForStorageWithTheSharedNoticeFirst()
	{
		var g = GameOver();
		using (var log = new LogCapture())
		{
			// The first share press only opens the shared notice and shares nothing; between them,
			// its OK and the second press log two share lines.
			g.Run("send OnClickClose", "send OnClickShare");
			Assert.Equal(new[] { "ClearPopup", "SharedNoticePopup" }, Scene.PopupNames);
			Assert.DoesNotContain("NativeInterface: share", log.Text);

			g.Run("send OnClickOK", "send OnClickShare");
			Assert.Equal(new[] { "ClearPopup" }, Scene.PopupNames);
			Assert.Equal(2, log.Text.Split('\n').Count(l => l.Contains("NativeInterface: share")));
		}
		Assert.False(Scene.IsLocked);
		Assert.Empty(Engine.Errors);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AShareImageThatFailsToRenderLeavesTheGameUnlockedAndItsCameraOff(bool popupCamera)
	{
		var g = GameOver();
		g.Run("send OnClickClose");
		// Setting width to 0 makes the render fail for either camera, the ClearPopup's own or the
		// play scene's. After that nothing is shared, input is unlocked and the camera's object is
		// off.
		RenderTextureCamera camera = popupCamera ? ((ClearPopupHandler)Scene.TopHandler).renderTextureCamera : Play.renderTextureCamera;
		camera.width = 0;
		using (var log = new LogCapture())
		{
			g.Run("send OnClickShare", "send OnClickOK");
			Assert.Contains("Fail to Build Texture2D", log.Text);
			Assert.DoesNotContain("NativeInterface: share", log.Text);
		}
		Assert.False(Scene.IsLocked);
		Assert.False(camera.gameObject.activeSelf);
		Assert.Empty(Engine.Errors);
	}

	// ---- daily alarm ----

	[Theory]
	[InlineData(8, "pause")]
	[InlineData(8, "quit")]
	[InlineData(3, "pause")]
	public void TheDailyAlarmIsSetOnPauseAndQuitOnceTheRewardWeekIsOver(int daysAgo, string command)
	{
		string start = DateTime.Now.AddDays(-daysAgo).ToString();
		var g = Returning(() =>
		{
			PlayerPrefs.SetString("REWARD_START", start);
			PlayerPrefs.SetString("REWARD_TIME", start);
		});
		// One left from an earlier day.
		Alarm.Register("DailyAlarm0", "", "", DateTime.Now.AddDays(-1), false);
		// Both a pause and a quit set the alarms.
		g.Run(command);

		// Past the week, the alarms are set anew: five, one a day at 18:00, when it is not yet 18:00, else
		// none until the next time. Within the week they are left as they are.
		string[] expected = daysAgo < 7 ? new[] { "DailyAlarm0" }
			: DateTime.Now.Hour < 18 ? Enumerable.Range(0, 5).Select(d => "DailyAlarm" + d).ToArray() : new string[0];
		// The expected list depends on the hour at which the test runs, as the comment above
		// describes.
		Assert.Equal(expected, Alarm.Registered.Select(a => a.id));
		Assert.Empty(Engine.Errors);
	}
}
