/*
 * Turns game progress held in GameData into reports for a social platform. ReportBestScore sends
 * the current mode's best score to that mode's leaderboard. Each other public method checks a
 * mode, a counter or thresholds and passes achievement indices into
 * SocialPlatformBase.achievements to ReportAchievement or ReportAchievements. Before reporting,
 * ReportAchievement looks for a PlayerPrefs key built from the achievement id and saves that key
 * afterwards, so an achievement is reported at most once while the key stays saved.
 * OnAchievementCompleted is raised only for achievements that were newly completed.
 */
using UnityEngine;
using PriveLio.Context;
using PriveLio;
using Make7Data;
using System.Collections.Generic;
using PriveLio.Diagnostics;

public static class AchievementHandler
{
	/// <summary>
	/// Raised after a new completion. Each call site checks it for null first, so leaving it
	/// unassigned is allowed.
	/// </summary>
	public static System.Action OnAchievementCompleted;
	
	public static void ReportBestScore()
	{
		// If GameMode is none of the three modes below, these values are not changed and
		// ReportScore still runs with a null id and a score of -1.
		string leaderboardID = null;
		int score = -1;

		if (GameData.GameMode == GAME_MODE.NORMAL)
		{
			// Leaderboard slots 0, 1 and 2 belong to NORMAL, BLOCK3 and BOMB in that order.
			leaderboardID = SocialPlatformBase.leaderboards[ 0 ].id;
			score = GameData.BlockNormalMode.bestScore;
		}
		else if (GameData.GameMode == GAME_MODE.BLOCK3)
		{
			leaderboardID = SocialPlatformBase.leaderboards[ 1 ].id;
			score = GameData.Block3Mode.bestScore;
		}
		else if (GameData.GameMode == GAME_MODE.BOMB)
		{
			leaderboardID = SocialPlatformBase.leaderboards[ 2 ].id;
			score = GameData.BlockBombMode.bestScore;
		}

		SocialInfoReporter.ReportScore( score, leaderboardID );
	}
	
	/// <summary>
	/// Returns true only when the achievement was newly completed by this call. Passing
	/// withCallback as false lets a caller suppress the event, as ReportAchievements does for each
	/// index in a batch.
	/// </summary>
	private static bool ReportAchievement( int index, bool withCallback = true )
    {
        string id = SocialPlatformBase.achievements[ index ].id;
        string completedKey = "completed_" + id;
        
        // An id whose key is already saved returns false at once, so repeated calls are harmless
        // and send nothing.
        if (!IsCompletedKey(completedKey))
        {
            SocialInfoReporter.ReportProgress(100, id);
            // The key is written and flushed right after the report, so a later call in the same
            // or a later session finds it.
            SaveCompletedKey(completedKey);
            if (withCallback && OnAchievementCompleted != null)
            {
                OnAchievementCompleted();
            }
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Reports every index in the list but raises OnAchievementCompleted at most once, and only if at
    /// least one of them was newly completed.
    /// </summary>
    private static void ReportAchievements(List<int> indices)
    {
        bool anyCompleted = false;
        for(int i = 0; i < indices.Count; ++i)
        {
            if(ReportAchievement(indices[i], false))
            {
                anyCompleted = true;
            }
        }
        if (anyCompleted && OnAchievementCompleted != null)
        {
            OnAchievementCompleted();
        }
    }
    
    public static void ReportTutorialAchievement()
    {
        // The tutorial achievement never raises OnAchievementCompleted.
        ReportAchievement(0, false);
    }
    
    public static void ReportRateAchievement()
	{
        ReportAchievement(1);
    }
    
    public static void ReportComboAchievement(int combo)
    {
        // Combo maps straight to an index: a combo of 1 reports achievement 2, and a combo of 5
        // reports 6.
        ReportAchievement( combo + 1 /*achievement id*/ );
    }
    
    public static void ReportWastebasketAchievement( int useCount )
    {
        int startID = 26;
        List<int> ids = new List<int>();
        List<int> needDeleteCount = new List<int> { 5, 10, 20 };
        
        // Every threshold reached adds its id, so a useCount of 12 reports 26 and 27, and 25
        // reports 26, 27 and 28. Ids already completed are skipped inside ReportAchievement.
        for ( int i = 0 ; i < needDeleteCount.Count ; ++i )
        {
            if ( useCount >= needDeleteCount[ i ] )
                ids.Add( startID + i );
        }
        
        ReportAchievements( ids );
    }
    
    public static void ReportUnderScoreAchievement ( int score )
    {
        // Any score of 10 or less counts, including zero. BLOCK3 has no such achievement, so
        // nothing is reported in that mode.
        if ( score <= 10 )
        {
            if ( GameData.GameMode == GAME_MODE.NORMAL )
                ReportAchievement( 32 );
            else if ( GameData.GameMode == GAME_MODE.BOMB )
                ReportAchievement( 56 );
        }
    }
    
    public static void ReportScoreAchievement( int score )
    {
        int startID = -1;
        if ( GameData.GameMode == GAME_MODE.NORMAL )
            startID = 33/*fisrt achievement id*/;
        else if ( GameData.GameMode == GAME_MODE.BLOCK3 )
            startID = 48/*fisrt achievement id*/;
        else if ( GameData.GameMode == GAME_MODE.BOMB)
            startID = 57;
        
        List<int> ids = new List<int>();
        // Seven thresholds for NORMAL (33-39) and BLOCK3 (48-54); BOMB has the first six (57-62),
        // since 63 is the played-bomb-mode-seven-times achievement.
        List<int> needScore = new List<int> { 1000, 3000, 10000, 50000, 100000, 500000, 1000000 };
        // Example: a score of 60000 reports 33 through 36 in NORMAL and 57 through 60 in BOMB.
        int thresholdCount = GameData.GameMode == GAME_MODE.BOMB ? 6 : needScore.Count;
        
        for ( int i = 0 ; i < thresholdCount ; ++i )
        {
            if ( score >= needScore[ i ] )
                ids.Add( startID + i );
        }
        
        ReportAchievements(ids);
    }
    
    public static void ReportMakeAchievement( int target )
    {
        // Target must be at least 2, because target - 2 indexes makeCount.
        Debugger.Assert( target - 2 >= 0 );
        
        int startID = 8 /*fisrt achievement id*/;
        int index	= target - 2;
        
        List<int> ids = new List<int>();
        int[] makeCounts = GameData.BlockNormalMode.makeCount;

        // The thresholds are 10, 100 and 1000, from 10^(i+1), and each target owns three
        // consecutive ids. Example: target 3 gives index 1; with makeCount[1] = 150, ids 11 and 12
        // are reported.
        for ( int i = 0 ; i < 3 ; ++i )
        {
            if ( makeCounts[ index ] >= Mathf.Pow( /*needCount*/10, i + 1/*1, 2, 3*/ ) )
                ids.Add( startID + ( index * 3 ) + i );
        }
        
        ReportAchievements(ids);
    }
    
    public static void ReportPlayAchievement()
    {
        int startID = 29;
        List<int> ids = new List<int>();
        List<int> needCount = new List<int> {100, 500, 1000};
        
        // Counts come from NORMAL-mode data whatever the current mode is.
        int count = GameData.BlockNormalMode.playCount;
        
        for ( int i = 0 ; i < needCount.Count ; ++i )
        {
            if ( count >= needCount[ i ] )
                ids.Add( startID + i );
        }
        
        ReportAchievements(ids);
    }
    
    public static void ReportExplosion7Achievement()
    {
        int startID = 40;
        List<int> ids = new List<int>();
        List<int> needCount = new List<int> { 100, 777 };

        int count = GameData.BlockNormalMode.explosion7Count;

        // Thresholds 100 and 777 map to ids 40 and 41.
        for ( int i = 0 ; i < needCount.Count ; ++i ) {
            if ( count >= needCount[ i ] ) {
                ids.Add( startID + i );
            }
        }

        ReportAchievements( ids );
    }
    
    public static void ReportUndoAchievement( int useCount )
	{
        int startID = 42;
        List<int> ids = new List<int>();
        List<int> needCount = new List<int> { 5, 10, 20 };
        
        // Thresholds 5, 10 and 20 map to ids 42, 43 and 44.
        for ( int i = 0 ; i < needCount.Count ; ++i )
        {
            if ( useCount >= needCount[ i ] )
                ids.Add( startID + i );
        }
        
        ReportAchievements(ids);
    }
    
    public static void ReportHammerAchievement( int useCount )
	{
        int startID = 45;
        List<int> ids = new List<int>();
        List<int> needCount = new List<int> { 5, 10, 20 };
        
        // Same thresholds as undo, mapped to ids 45, 46 and 47.
        for ( int i = 0 ; i < needCount.Count ; ++i )
        {
            if ( useCount >= needCount[ i ] )
                ids.Add( startID + i );
        }
        
        ReportAchievements(ids);
    }
    
    public static void ReportMadeSeven10TimeinBombMode()
    {
        if (GameData.GameMode != GAME_MODE.BOMB) return;
        // Needs at least 10 in slot 5 of the bomb-mode make counts.
        if (GameData.BlockBombMode.makeCount[5] < 10) return;
        
        ReportAchievement(55);
    }
    
    public static void ReportPlayedBombModeSevenTime()
    {
        if (GameData.GameMode != GAME_MODE.BOMB) return;
        if (GameData.BlockBombMode.playCount < 7) return;
        
        ReportAchievement(63);
    }
    
    public static void ReportRemoved7BombinOndeRoundinBombMode()
    {
        if (GameData.GameMode != GAME_MODE.BOMB) return;
        if (GameData.BlockBombMode.totalRemoveBombCount < 7) return;
        
        ReportAchievement(64);
    }
    
    public static void ReportScoredOver7000inAllmodesinSevenDays()
    {
        string lastPlayDateKey = "achievement_7_day";
        // The stored date is written only on the first call and never refreshed, so the seven-day
        // window is counted from that first call. The first call itself never reports.
        string lastDateDataStr = PlayerPrefs.GetString(lastPlayDateKey);
        if (string.IsNullOrEmpty(lastDateDataStr))
        {
            string todayStr = System.DateTime.Today.ToString("yyyy/MM/dd");
            PlayerPrefs.SetString(lastPlayDateKey, todayStr);
            PlayerPrefs.Save();
        }
        else 
        {
            System.DateTime savedDate = System.DateTime.Parse(lastDateDataStr);
            
            // Whole days between today and the saved date. Saved eight days earlier gives 8, so
            // the achievement can no longer be earned; on the same day it gives 0.
            System.TimeSpan diffTime = System.DateTime.Today - savedDate;
            // All three modes' best scores must each be at least 7000.
            if (diffTime.Days <= 7 && GameData.BlockNormalMode.bestScore >= 7000 && GameData.Block3Mode.bestScore >= 7000 && GameData.BlockBombMode.bestScore >= 7000)
            {
                ReportAchievement(65);
            }
        }
    }
    
    public static void EndedRoundWithExactly777(int score)
    {
        if (GameData.GameMode != GAME_MODE.BOMB) return;
        // The score must be exactly 777 and the mode must be BOMB.
        if (score != 777) return;
        
        ReportAchievement(66);
    }

    static bool IsCompletedKey(string key)
    {
        // True exactly when the key exists; the stored value is never read.
        bool isCompleted = false;
        if (PlayerPrefs.HasKey(key))
        {
            isCompleted = true;
        }
        else
        {
            isCompleted = false;
        }
        return isCompleted;
    }

    static void SaveCompletedKey(string key)
    {
        // The stored value 1 is only a marker, since IsCompletedKey checks presence only.
        PlayerPrefs.SetInt(key, 1);
        PlayerPrefs.Save();
    }
}
