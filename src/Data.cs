namespace Data
{
	/// <summary>
	/// The saved data as a whole, read from and written to its file by DataContainer.
	/// </summary>
	public class Root
	{
		public GameDataContext gameData = new GameDataContext();
	}

	public class GameDataContext
	{
		public Record record = new Record();

		public void SaveContext()
		{
			DataContainer<Root>.Save();
		}
	}

	/// <summary>
	/// The player's record. The three mode strings hold each mode's GameData.BlockData as JSON,
	/// null while nothing is saved; the flat game fields before them are the old save that
	/// Director.DataMigration copies into the normal mode once.
	/// </summary>
	public class Record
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
		public int maxUseNumberForUndo;
		public int scoreForUndo;
		public int[] currentBlock;
		public int[] savedBoard;
		public int[] makeCount = new int[6];
		public int[] prevBoard;
		public int[] prevBlock;

		public string BlockNormalMode;
		public string Block3Mode;
		public string BlockBombMode;

		public bool isDataMigration;
		public bool isReceiveNotification = true;
		public bool rated;
		public bool facebookLiked;
		public bool isUnLock3Block;
		public bool isUnLockBomb;
		public bool isFirstSeven;
		public bool isFirstBomb;
		public bool isSawSevenHelpPopup;
		public bool isSawBombHelpPopup;
		public bool isSawWastebasketHelpPopup;
		public bool isSawUndoHelpPopup;
		public bool isSawHammerHelpPopup;

		/// <summary>
		/// Indexed by Ticket.KIND: the end time or the uses left, and the Ticket.PERIODKIND.
		/// </summary>
		public long[] ticketPeriod = new long[(int)Ticket.KIND.MAX];
		public int[] ticketPeriodKind = new int[(int)Ticket.KIND.MAX];
	}
}
