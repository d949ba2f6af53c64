using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game on a data folder of its own, started as the player starts it. Starting again on the
/// same folder is a new process for the game: its static state starts over.
/// </summary>
public class TestGame
{
	public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	public Session Session { get; private set; }

	public TestGame()
	{
		Directory.CreateDirectory(DataDir);
		NewProcess();
	}

	public TestGame Launch()
	{
		Session = new Session();
		return this;
	}

	/// <summary>Quits and starts the game again on the same data folder.</summary>
	public TestGame Relaunch()
	{
		Session.Quit();
		NewProcess();
		return Launch();
	}

	public string Run(params string[] commands)
	{
		return string.Concat(commands.Select(c => Session.Execute(c)));
	}

	/// <summary>The scene's game, not a tutorial's.</summary>
	public static Make7 Game { get { return UnityEngine.Object.FindObjectsOfType<Make7>().Single(m => m.GetType() == typeof(Make7)); } }

	/// <summary>The scene's board tile at column x, row y.</summary>
	public static BoardTile At(int x, int y) { return Game.board.GetTile(x, y); }

	public static int Coins { get { return PriveLio.Wallet.GetItemCount("coin"); } }

	public static Data.Record SavedRecord { get { return DataContainer<Data.Root>.Data.gameData.record; } }

	/// <summary>The text shown by the first text object of that name on a `show` screen, or null.</summary>
	public static string Label(string screen, string name)
	{
		return screen.Split('\n').Where(l => l.Contains("/" + name + " \"")).Select(l => l.Split('"')[1]).FirstOrDefault();
	}

	/// <summary>A world point as the player's commands take it.</summary>
	public static string Xy(Vector3 p) { return string.Format(CultureInfo.InvariantCulture, "{0} {1}", p.x, p.y); }

	public static string TapOn(Component c) { return "tap " + Xy(c.transform.position); }

	/// <summary>The drag that lands the first tile of block b on board tile target of game m: the piece is held one tile above the finger.</summary>
	public static string DragTo(Make7 m, Block b, BoardTile target)
	{
		Vector3 end = target.transform.position - (b.Tiles[0].transform.position - b.transform.position) - new Vector3(0, m.board.boardRatio, 0);
		return "drag " + Xy(b.transform.position) + " " + Xy(end);
	}

	/// <summary>
	/// A game of that mode saved as the game saves one, to be continued; rows from the bottom, one
	/// character a cell: '#' hidden, '.' empty, a digit the number. The tutorial and the first daily
	/// reward count as done, so the next launch opens the main menu.
	/// </summary>
	public TestGame SaveGame(GAME_MODE mode, string[] rows, int[] block, int score = 0, int maxUseNumber = 6)
	{
		DataContainer<Data.Root>.Data.gameData.record.isDataMigration = true;
		GameData.SetGameMode(mode);
		GameData.saveData.savedBoard = rows.SelectMany(r => r.Select(c => c == '#' ? -1 : c == '.' ? 0 : c - '0')).ToArray();
		GameData.saveData.currentBlock = block;
		GameData.saveData.currentScore = score;
		GameData.saveData.maxUseNumber = maxUseNumber;
		GameData.saveData.currentDifficulty = (int)DIFFICULTY.MEDIUM;
		GameData.SaveBlock();
		PlayerPrefs.SetInt("IsFirstTutorial", 1);
		PlayerPrefs.SetString("REWARD_START", DateTime.Now.ToString());
		PlayerPrefs.SetString("REWARD_TIME", DateTime.Now.ToString());
		PlayerPrefs.Save();
		return this;
	}

	static Dictionary<FieldInfo, object> initial;

	/// <summary>The game's statics back to what a new process has, and the engine forgotten.</summary>
	public void NewProcess()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
		Engine.Reset();
		UnityEngine.Random.InitState(7);
		if (initial == null)
		{
			// Taken before any game code runs: plain values as they are, objects by the type to make anew.
			initial = new Dictionary<FieldInfo, object>();
			foreach (var t in typeof(Director).Assembly.GetTypes().Where(t => !t.IsDefined(typeof(CompilerGeneratedAttribute)) && !t.ContainsGenericParameters))
			{
				RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly))
				{
					object v = f.GetValue(null);
					initial[f] = v == null || v is string || v is Array || v.GetType().IsValueType ? v : v.GetType();
				}
			}
		}
		foreach (var kv in initial)
			kv.Key.SetValue(null, kv.Value is Type ? Activator.CreateInstance((Type)kv.Value) : kv.Value is Array ? ((Array)kv.Value).Clone() : kv.Value);
	}
}
