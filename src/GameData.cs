/*
 * Keeps one BlockData per game mode (normal, BLOCK3 and bomb) and exposes the active one through
 * saveData, which SetGameMode repoints. SaveBlock writes the active object as JSON into the
 * matching string slot of the saved record, and LoadAllBlockMode reads all three slots back into
 * new objects. Callers pick a mode, change fields on saveData, then call SaveBlock. Loads replace
 * the objects, so saveData has to be repointed after them.
 */
using System.Collections.Generic;
using PriveLio.Context;
using Data;
using UnityEngine;
using JsonFx;
using JsonFx.Json;

public class GameData
{
    /// <summary>
    /// A plain snapshot of one mode's game: scores, item use counts, difficulty, and int arrays for
    /// the board and for the current, previous and undo blocks. Its fields are public so that
    /// JsonFx can map them by name.
    /// </summary>
    public class BlockData
    {
        public int bestScore;
        public int currentScore;
        public int prevScore;

        public int currentUseWastebasketCount;
        public int currentUseUndoCount;
        public int currentUseHammerCount;

        public int maxUseNumber;

        public int tutorialCount;
        public int playCount;

        public int explosion7Count;
        public int lowerScoreCount;
        public int upwardMediumScoreCount;
        public int downwardMediumScoreCount;
        public int higherScoreCount;

        public int currentDifficulty = -1;

        /// <summary>
        /// Has six slots by default; a JSON load or a copy can replace it with an array of another
        /// length.
        /// </summary>
        public int[] makeCount = new int[6];

        public int maxUseNumberForUndo;
        public int scoreForUndo;

        public int rotationCount;

        public int totalRemoveBombCount;

        public int[] currentBlock;
        public int[] savedBoard;
        public int[] currentBlockRot;
        public int[] currentBlockId;
        public int[] currentBlockBomb;

        public int[] prevBoard;
        public int[] prevBlock;
        public int[] prevBlockRot;
        public int[] prevBlockId;
        public int[] prevBlockBomb;

        public int[] undoNextBlock;

        /// <summary>
        /// Kept because declaring the copy constructor removes the implicit parameterless one,
        /// which the static initializers and Deserialize&lt;BlockData&gt; use.
        /// </summary>
        public BlockData() {}

        /// <summary>
        /// Makes a deep copy: scalars are assigned, and each non-null array is rebuilt element by
        /// element, so edits to the copy never reach temp. A null source array leaves the target
        /// null, except makeCount, which then keeps its new six-slot default.
        /// </summary>
        public BlockData(BlockData temp)
        {
            this.bestScore = temp.bestScore;
            this.currentScore = temp.currentScore;
            this.prevScore = temp.prevScore;

            this.currentUseWastebasketCount = temp.currentUseWastebasketCount;
            this.currentUseUndoCount = temp.currentUseUndoCount;
            this.currentUseHammerCount = temp.currentUseHammerCount;

            this.maxUseNumber = temp.maxUseNumber;

            this.tutorialCount = temp.tutorialCount;
            this.playCount = temp.playCount;

            this.explosion7Count = temp.explosion7Count;
            this.lowerScoreCount = temp.lowerScoreCount;
            this.upwardMediumScoreCount = temp.upwardMediumScoreCount;
            this.downwardMediumScoreCount = temp.downwardMediumScoreCount;
            this.higherScoreCount = temp.higherScoreCount;

            this.currentDifficulty = temp.currentDifficulty;

            this.maxUseNumberForUndo = temp.maxUseNumberForUndo;
            this.scoreForUndo = temp.scoreForUndo;

            this.rotationCount = temp.rotationCount;

            this.totalRemoveBombCount = temp.totalRemoveBombCount;

            if(temp.currentBlock != null)
            {
                this.currentBlock = new int[temp.currentBlock.Length];
                for (int i = 0; i < temp.currentBlock.Length; i++)
                    this.currentBlock[i] = temp.currentBlock[i];
            }

            if(temp.savedBoard != null)
            {
                this.savedBoard = new int[temp.savedBoard.Length];
                for (int i = 0; i < temp.savedBoard.Length; i++)
                    this.savedBoard[i] = temp.savedBoard[i];
            }

            if(temp.currentBlockRot != null)
            {
                this.currentBlockRot = new int[temp.currentBlockRot.Length];
                for(int i = 0; i < temp.currentBlockRot.Length; i++)
                    this.currentBlockRot[i] = temp.currentBlockRot[i];
            }

            if(temp.currentBlockId != null)
            {
                this.currentBlockId = new int[temp.currentBlockId.Length];
                for (int i = 0; i < temp.currentBlockId.Length; i++)
                    this.currentBlockId[i] = temp.currentBlockId[i];
            }

            if(temp.currentBlockBomb != null)
            {
                this.currentBlockBomb = new int[temp.currentBlockBomb.Length];
                for (int i = 0; i < temp.currentBlockBomb.Length; i++)
                    this.currentBlockBomb[i] = temp.currentBlockBomb[i];
            }

            if (temp.makeCount != null)
            {
                this.makeCount = new int[temp.makeCount.Length];
                for (int i = 0; i < temp.makeCount.Length; i++)
                    this.makeCount[i] = temp.makeCount[i];
            }

            if (temp.prevBoard != null)
            {
                this.prevBoard = new int[temp.prevBoard.Length];
                for (int i = 0; i < temp.prevBoard.Length; i++)
                    this.prevBoard[i] = temp.prevBoard[i];
            }

            if (temp.prevBlock != null)
            {
                this.prevBlock = new int[temp.prevBlock.Length];
                for (int i = 0; i < temp.prevBlock.Length; i++)
                    this.prevBlock[i] = temp.prevBlock[i];
            }

            if (temp.prevBlockRot != null)
            {
                this.prevBlockRot = new int[temp.prevBlockRot.Length];
                for (int i = 0; i < temp.prevBlockRot.Length; i++)
                    this.prevBlockRot[i] = temp.prevBlockRot[i];
            }

            if (temp.prevBlockId != null)
            {
                this.prevBlockId = new int[temp.prevBlockId.Length];
                for (int i = 0; i < temp.prevBlockId.Length; i++)
                    this.prevBlockId[i] = temp.prevBlockId[i];
            }

            if (temp.prevBlockBomb != null)
            {
                this.prevBlockBomb = new int[temp.prevBlockBomb.Length];
                for (int i = 0; i < temp.prevBlockBomb.Length; i++)
                    this.prevBlockBomb[i] = temp.prevBlockBomb[i];
            }

            if (temp.undoNextBlock != null)
            {
                this.undoNextBlock = new int[temp.undoNextBlock.Length];
                for(int i = 0; i < temp.undoNextBlock.Length; i++)
                    this.undoNextBlock[i] = temp.undoNextBlock[i];
            }
        }
    }

    /// <summary>
    /// An alias of whichever mode object SetGameMode last chose, not a separate copy, so writes
    /// through it change that mode's data. It is null until SetGameMode or LoadAllBlockMode runs.
    /// </summary>
    public static BlockData saveData = null;
    private static BlockData blockNormalMode = new BlockData();
    private static BlockData block3Mode = new BlockData();
    private static BlockData blockBombMode = new BlockData();
    private static GAME_MODE gameMode = GAME_MODE.NORMAL;

    public static GAME_MODE GameMode { get { return gameMode; } }
    /// <summary>
    /// These getters return the live objects, the same ones that saveData may alias.
    /// </summary>
    public static BlockData BlockNormalMode { get { return blockNormalMode; } }
    public static BlockData Block3Mode { get { return block3Mode; } }
    public static BlockData BlockBombMode { get { return blockBombMode; } }

    /// <summary>
    /// Any mode other than the three handled changes gameMode but leaves saveData on its previous
    /// target.
    /// </summary>
    public static void SetGameMode(GAME_MODE mode)
    {
        gameMode = mode;

        if(gameMode == GAME_MODE.NORMAL)
        {
            saveData = blockNormalMode;
        }
        else if(gameMode == GAME_MODE.BLOCK3)
        {
            saveData = block3Mode;
        }
        else if(gameMode == GAME_MODE.BOMB)
        {
            saveData = blockBombMode;
        }
    }

    /// <summary>
    /// Puts saveData's fields into a dictionary keyed by the BlockData field names, so the loaders
    /// can read it back with Deserialize&lt;BlockData&gt;. It then stores the JSON in the current
    /// mode's record slot and saves the record. saveData must be set first.
    /// </summary>
    public static void SaveBlock()
    {
        Dictionary<string, object> values = new Dictionary<string, object>();

        values.Add("bestScore", saveData.bestScore);
        values.Add("currentScore", saveData.currentScore);
        values.Add("prevScore", saveData.prevScore);

        values.Add("currentUseWastebasketCount", saveData.currentUseWastebasketCount);
        values.Add("currentUseUndoCount", saveData.currentUseUndoCount);
        values.Add("currentUseHammerCount", saveData.currentUseHammerCount);

        values.Add("maxUseNumber", saveData.maxUseNumber);

        values.Add("tutorialCount", saveData.tutorialCount);
        values.Add("playCount", saveData.playCount);

        values.Add("explosion7Count", saveData.explosion7Count);
        values.Add("lowerScoreCount", saveData.lowerScoreCount);
        values.Add("upwardMediumScoreCount", saveData.upwardMediumScoreCount);
        values.Add("downwardMediumScoreCount", saveData.downwardMediumScoreCount);
        values.Add("higherScoreCount", saveData.higherScoreCount);

        values.Add("currentDifficulty", saveData.currentDifficulty);

        values.Add("maxUseNumberForUndo", saveData.maxUseNumberForUndo);
        values.Add("scoreForUndo", saveData.scoreForUndo);

        values.Add("rotationCount", saveData.rotationCount);

        values.Add("totalRemoveBombCount", saveData.totalRemoveBombCount);

        values.Add("currentBlock", saveData.currentBlock);
        values.Add("savedBoard", saveData.savedBoard);
        values.Add("currentBlockRot", saveData.currentBlockRot);
        values.Add("currentBlockId", saveData.currentBlockId);
        values.Add("currentBlockBomb", saveData.currentBlockBomb);

        values.Add("makeCount", saveData.makeCount);

        values.Add("prevBoard", saveData.prevBoard);
        values.Add("prevBlock", saveData.prevBlock);
        values.Add("prevBlockRot", saveData.prevBlockRot);
        values.Add("prevBlockId", saveData.prevBlockId);
        values.Add("prevBlockBomb", saveData.prevBlockBomb);

        values.Add("undoNextBlock", saveData.undoNextBlock);

        // JsonWriter.Serialize turns the dictionary into a JSON object string, with the int arrays
        // as JSON arrays.
        string value = JsonWriter.Serialize(values);

        // The slot is picked from GameMode. Because saveData is a public field, assigning it
        // directly would store that object under the current mode's slot.
        if(GameMode == GAME_MODE.NORMAL)
            DataContainer<Root>.Data.gameData.record.BlockNormalMode = value;
        else if(GameMode == GAME_MODE.BLOCK3)
            DataContainer<Root>.Data.gameData.record.Block3Mode = value;
        else if(GameMode == GAME_MODE.BOMB)
            DataContainer<Root>.Data.gameData.record.BlockBombMode = value;

        DataContainer<Root>.Data.gameData.SaveContext();
    }

    /// <summary>
    /// Keeps the existing object when no JSON is stored. Otherwise it replaces the object with a
    /// new deserialized one, so references taken before the call still point at the old data.
    /// </summary>
    private static void LoadBlockNormalMode()
    {
        if(blockNormalMode == null)
            blockNormalMode = new BlockData();

        // A null slot, as before the first SaveBlock for this mode, keeps the current object.
        string value = DataContainer<Root>.Data.gameData.record.BlockNormalMode;
        if (value != null)
        {
            blockNormalMode = JsonReader.Deserialize<BlockData>(value);
        }
    }

    /// <summary>
    /// Follows the same steps as the normal-mode loader, for the BLOCK3 slot.
    /// </summary>
    private static void LoadBlock3Mode()
    {
        if (block3Mode == null)
            block3Mode = new BlockData();

        string value = DataContainer<Root>.Data.gameData.record.Block3Mode;
        if (value != null)
        {
            block3Mode = JsonReader.Deserialize<BlockData>(value);
        }
    }

    /// <summary>
    /// Loads the bomb-mode slot the same way as the other two loaders.
    /// </summary>
    private static void LoadBlockBombRotation()
    {
        if (blockBombMode == null)
            blockBombMode = new BlockData();

        string value = DataContainer<Root>.Data.gameData.record.BlockBombMode;
        if (value != null)
        {
            blockBombMode = JsonReader.Deserialize<BlockData>(value);
        }
    }

    /// <summary>
    /// Has to run before the mode data is used; Director's Awake calls it after any migration of
    /// the old data.
    /// </summary>
    public static void LoadAllBlockMode()
    {
        LoadBlockNormalMode();
        LoadBlock3Mode();
        LoadBlockBombRotation();

        // Re-points saveData at the current mode's record because the loads replaced the objects
        // it may have referenced. gameMode is not changed here.
        SetGameMode(gameMode);
    }
}
