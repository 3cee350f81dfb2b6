/*
 * Keeps the local player's Game Center session, leaderboard score, achievement progress and play
 * statistics in step with values saved in PlayerPrefs. Start sets the static instance and starts
 * authentication, and then CheckGameCenterStatus, run again from the authentication callback,
 * notices login or player changes and pushes pending scores and achievements. Every PlayerPrefs
 * key begins with the current player id, so each player keeps separate data, and values saved
 * while nobody is signed in use the bare suffix. Game events reach the class through
 * SubmitScoreToReport, IncrementTotalSaves, RecordPowerup and UpdateLocalStats, which turn stored
 * counters into achievement progress.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

using MelriLor.Core;

using System;

public class TellarenGameCenterManager : MonoBehaviour
{
	/// <summary>
	/// Set only in Start, so GetInstance returns null until this component has started.
	/// </summary>
	private static TellarenGameCenterManager s_instance = null;

    private const string LEADERBOARD_ID = "1002826";

    /// <summary>
    /// Cached copies of Social.localUser state, which CheckGameCenterStatus compares against to
    /// detect sign-in, sign-out or a switch of player.
    /// </summary>
    private bool _player_authenticated;
    private string _player_alias;
    private string _player_id;

    public bool _game_after_tutorial;
    private AlertView _alert_view;

    /// <summary>
    /// Reads Social.localUser live each time, unlike _player_authenticated, which holds the state
    /// from the last status check.
    /// </summary>
    private bool _game_center_available
    {
        get { return ((Social.localUser != null) && (Social.localUser.authenticated)); }
    }

	void Start ()
	{
		s_instance = this;
        _player_authenticated = false;
        _player_alias = string.Empty;
        _player_id = string.Empty;
        // Authentication runs asynchronously; the status check just after it covers a user who was
        // already signed in, and OnAuthenticated runs the check again once the result arrives.
        if ((Social.localUser != null) && (Social.localUser.authenticated == false))
        {
            Social.localUser.Authenticate(OnAuthenticated);
        }

        CheckGameCenterStatus();
        _game_after_tutorial = false;
	}

    void OnAuthenticated(bool success)
    {
        Debug.LogFormat("GC: AUTH'D {0}", success);
        // The flag is stored before the status check, so in that check the authenticated state
        // looks unchanged and only a change of player id lets the sync work run.
        _player_authenticated = success;
        CheckGameCenterStatus();
    }

	public static TellarenGameCenterManager GetInstance ()
	{
		return s_instance;
	}

    /// <summary>
    /// Refreshes the cached state and, only when authentication or the player id has changed,
    /// either syncs with Game Center or clears the cached alias and id.
    /// </summary>
    public void CheckGameCenterStatus()
    {
        bool previous_authenticated = _player_authenticated;
        _player_authenticated = Social.localUser.authenticated;
        string previous_player_id = _player_id;
        _player_id = Social.localUser.id;

        if ((previous_authenticated == _player_authenticated) && (previous_player_id == _player_id))
        {
            // nothing to do.
            return;
        }

        if (_player_authenticated)
        {
            Debug.Log("CheckGameCenterStatus: Player Authenticated");

            _player_alias = Social.localUser.userName;

            // Sends any pending score first and then loads the leaderboard entry, so
            // OnScoresLoaded can raise the local max score to the server's value.
            ReportScoreToGameCenter();
            Social.LoadScores(LEADERBOARD_ID, OnScoresLoaded);

            Social.LoadAchievements(OnAchievementsLoaded);
            // Runs right after LoadAchievements is started, so achievements still stored as
            // UNREPORTED are sent again whether or not the loaded list has arrived.
            ReportStoredAchievementsToGameCenter();
        }
        else
        {
            Debug.Log("CheckGameCenterStatus: Player NOT Authenticated");
            _player_alias = string.Empty;
            _player_id = string.Empty;
        }
    }

    public bool IsGameCenterAvailable()
    {
        return _game_center_available;
    }

    public bool IsPlayerAuthenticated()
    {
        return _player_authenticated;
    }

    public string GetPlayerAlias()
    {
        return _player_alias;
    }

    public string GetPlayerID()
    {
        return _player_id;
    }

    /// <summary>
    /// The id prefix keeps each player's pending score apart; a missing key reads as 0, meaning
    /// nothing to report.
    /// </summary>
    private string GetUnreportedScoreStorageKey()
    {
        return _player_id + GameConst.SAVE_KEY_UNREPORTED_SCORE;
    }

    public int GetUnreportedScore()
    {
        string storage_key = GetUnreportedScoreStorageKey();
        return PlayerPrefs.GetInt(storage_key, 0);
    }

    private void SetUnreportedScore(int score)
    {
        string storage_key = GetUnreportedScoreStorageKey();
        PlayerPrefs.SetInt(storage_key, score);
    }

    private string GetMaxScoreStorageKey()
    {
        return _player_id + GameConst.SAVE_KEY_MAX_SCORE;
    }

    public int GetMaxScore()
    {
        string storage_key = GetMaxScoreStorageKey();
        return PlayerPrefs.GetInt(storage_key, 0);
    }

    /// <summary>
    /// Writes the max score into its own key and into the HIGHEST_SCORE stat, and saves at once.
    /// </summary>
    private void SetMaxScore(int score)
    {
        string storage_key = GetMaxScoreStorageKey();
        string stat_storage_key = GetStatStorageKey(Stats.HIGHEST_SCORE);
        PlayerPrefs.SetInt(storage_key, score);
        PlayerPrefs.SetInt(stat_storage_key, score);
        PlayerPrefs.Save();
    }

	/// <summary>
	/// Reports only a positive pending score. The callback is null, so success is never confirmed
	/// here and the stored value stays until ClearReportedScore deletes it.
	/// </summary>
	public void ReportScoreToGameCenter()
	{
        if (_player_authenticated == false)
        {
            return;
        }

        int score = GetUnreportedScore();
        if (score > 0)
        {
            Debug.Log("about to report a score for leaderboard: " + score);
            Social.ReportScore(score, LEADERBOARD_ID, null);
        }
	}

	public void ClearReportedScore()
	{
        string storage_key = GetUnreportedScoreStorageKey();
        Debug.Log("ClearReportedScore: " + storage_key);
        PlayerPrefs.DeleteKey(storage_key);
	}

    /// <summary>
    /// Updates the local max score even when signed out; the pending score, the leaderboard report
    /// and the achievement checks run only for an authenticated player.
    /// </summary>
    public void SubmitScoreToReport(int new_score)
    {
        int max_score = GetMaxScore();
        if (new_score > max_score)
        {
            SetMaxScore(new_score);
            RecordHighScore();
        }

        if (_player_authenticated == false)
        {
            return;
        }

        int unreported_score = GetUnreportedScore();
        // Keeps the largest pending score, so a lower later score never replaces one not yet
        // cleared, e.g. pending 120 and new 80 leaves 120.
        if (new_score > unreported_score)
        {
            SetUnreportedScore(new_score);
        }
        ReportScoreToGameCenter();
        // A final score of exactly zero unlocks BAD_DAY.
        if (new_score == 0)
        {
            RecordAchievement(GameConst.Achievement.BAD_DAY);
        }

        CheckTotalSaves();
    }

	public void ShowLeaderboard()
	{
        if (_game_center_available == false)
        {
            return;
        }

        Social.ShowLeaderboardUI();
	}

    public void ShowAchievements()
    {
        // With no local user the call does nothing; a user who exists but is not signed in gets an
        // alert built from text fields on the main camera's Startup component.
        if (Social.localUser == null)
        {
            return;
        }

        if (Social.localUser.authenticated == false)
        {
            Startup startup = Camera.main.GetComponent<Startup>();

            // The alert view is created on first use and kept for later calls.
            _alert_view = _alert_view ?? new AlertView(gameObject);
            _alert_view.Show(startup._text_popup_gc_disabled_title, startup._text_popup_gc_disabled_message, "OK", false);
        }
        else
        {
            Social.ShowAchievementsUI();
        }
    }

    /// <summary>
    /// Only the first returned score is used, and only if it belongs to the cached player; the long
    /// value is cast to int before comparison.
    /// </summary>
    public void OnScoresLoaded(IScore[] scores)
    {
        int scores_returned = scores.Length;
        if (scores_returned < 1)
        {
            Debug.Log("No scores received from the leaderboard.");
            return;
        }

        if (scores_returned > 1)
        {
            Debug.Log("Multiple scores received from the leaderboard.");
        }

        var high_score = scores[0];
        if (_player_id != high_score.userID)
        {
            Debug.Log("Got scores for different player.");
            return;
        }

        int leaderboard_max_score = (int)high_score.value;
        Debug.Log("Got score from the leaderboard: " + leaderboard_max_score);
        int local_max_score = GetMaxScore();
        // The local max only grows from this path: leaderboard 500 and local 300 stores 500,
        // leaderboard 200 leaves 300.
        if (leaderboard_max_score > local_max_score)
        {
            SetMaxScore(leaderboard_max_score);
            Debug.Log("Set max score from leaderboard.");
        }
    }

    /// <summary>
    /// Stored as an int; a missing key reads back as NONE (0), UNREPORTED is 1 and REPORTED is 2.
    /// </summary>
    private enum AchievementState
    {
        NONE = 0,
        UNREPORTED,
        REPORTED
    }

    private string GetAchievementStateStorageKey(string id)
    {
        return _player_id + GameConst.SAVE_KEY_ACHIEVEMENT_STATE + id;
    }

    private string GetAchievementPercentStorageKey(string id)
    {
        return _player_id + GameConst.SAVE_KEY_ACHIEVEMENT_PERCENT + id;
    }

    private AchievementState GetAchievementState(string achievement_storage_key)
    {
        int state = PlayerPrefs.GetInt(achievement_storage_key, (int)AchievementState.NONE);
        return (AchievementState)state;
    }

    private float GetAchievementPercent(string achievement_percent_storage_key)
    {
        return PlayerPrefs.GetFloat(achievement_percent_storage_key, 0.0f);
    }

    /// <summary>
    /// A NONE state or a percent of zero or less deletes the key rather than writing it, so cleared
    /// achievements read back as their defaults. It is the only writer here that saves PlayerPrefs
    /// every time.
    /// </summary>
    private void SetAchievementState(string achievement_state_storage_key, AchievementState state, string achievement_percent_storage_key, float percent)
    {
        if (state == AchievementState.NONE)
        {
            PlayerPrefs.DeleteKey(achievement_state_storage_key);
            Debug.Log("Cleared achievement state: " + achievement_state_storage_key);
        }
        else
        {
            PlayerPrefs.SetInt(achievement_state_storage_key, (int)state);
            Debug.Log("Set achievement state: " + achievement_state_storage_key + " to: " + state);
        }

        if (percent <= 0)
        {
            PlayerPrefs.DeleteKey(achievement_percent_storage_key);
            Debug.Log("Cleared achievement percent: " + achievement_percent_storage_key);
        }
        else
        {
            PlayerPrefs.SetFloat(achievement_percent_storage_key, percent);
            Debug.Log("Set achievement percent: " + achievement_percent_storage_key + " to: " + percent);
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Marks each achievement returned by Game Center as REPORTED at its server percent, with keys
    /// built from the achievement's own id string.
    /// </summary>
    public void OnAchievementsLoaded(IAchievement[] achievements)
    {
        if (_player_authenticated == false)
        {
            return;
        }

        foreach (var achievement in achievements)
        {
            string achievement_state_storage_key = GetAchievementStateStorageKey(achievement.id);
            string achievement_percent_storage_key = GetAchievementPercentStorageKey(achievement.id);
            SetAchievementState(achievement_state_storage_key, AchievementState.REPORTED, achievement_percent_storage_key, (float)achievement.percentCompleted);
        }

        Debug.Log("Achievements processed.");
    }

    private void ReportAchievementToGameCenter(string id, float percent)
    {
        Debug.Log("Sending achievement to Game Center: " + id + " percent: " + percent);

        Social.ReportProgress(id, percent, null);
    }

    /// <summary>
    /// Resends only achievements still UNREPORTED with progress above zero, with keys built from
    /// each enum value's number.
    /// </summary>
    void ReportStoredAchievementsToGameCenter()
    {
        if (_player_authenticated == false)
        {
            return;
        }

        // unlock achievements that need it
        foreach (int achievement in Enum.GetValues(typeof(GameConst.Achievement)))
        {
            string storage_id = achievement.ToString();

            string achievement_state_storage_key = GetAchievementStateStorageKey(storage_id);
            AchievementState achievement_state = GetAchievementState(achievement_state_storage_key);
            string achievement_percent_storage_key = GetAchievementPercentStorageKey(storage_id);
            float percent = GetAchievementPercent(achievement_percent_storage_key);
            if ((achievement_state == AchievementState.UNREPORTED) && (percent > 0.0f))
            {
                ReportAchievementToGameCenter(storage_id, percent);
            }
        }

        Debug.Log("Finished reporting stored achievements.");
    }

    /// <summary>
    /// Shortcut for full (100 percent) unlock.
    /// </summary>
    public void RecordAchievement(GameConst.Achievement achievement)
    {
        RecordAchievement(achievement, 100.0f);
    }

    /// <summary>
    /// Progress only rises: a value above 100 is clamped to 100, and one not above the stored
    /// percent is dropped. Example: stored 40, new 150 becomes 100 and is saved as UNREPORTED, then
    /// reported.
    /// </summary>
    public void RecordAchievement(GameConst.Achievement achievement, float new_percent)
    {
        if (_player_authenticated == false)
        {
            return;
        }

        if (new_percent > 100.0)
        {
            new_percent = 100.0f;
        }

        // The numeric value of the enum forms both the storage id and the id sent to Game Center.
        string storage_id = ((int)achievement).ToString();
        string achievement_percent_storage_key = GetAchievementPercentStorageKey(storage_id);
        float current_percent = GetAchievementPercent(achievement_percent_storage_key);
        if (new_percent <= current_percent)
        {
            return;
        }

        string achievement_state_storage_key = GetAchievementStateStorageKey(storage_id);
        SetAchievementState(achievement_state_storage_key, AchievementState.UNREPORTED, achievement_percent_storage_key, new_percent);

        ReportAchievementToGameCenter(storage_id, new_percent);
    }

    /// <summary>
    /// Clears the stored state and percent of every achievement along with the save, powerup and
    /// high-score-repeat counters; max score and stats stay. Does nothing when signed out.
    /// </summary>
    public void ResetAchievements()
    {
        if (_player_authenticated == false)
        {
            return;
        }

        // set state to NONE
        foreach (int achievement in Enum.GetValues(typeof(GameConst.Achievement)))
        {
            string storage_id = achievement.ToString();
            string achievement_state_storage_key = GetAchievementStateStorageKey(storage_id);
            string achievement_percent_storage_key = GetAchievementPercentStorageKey(storage_id);
            SetAchievementState(achievement_state_storage_key, AchievementState.NONE, achievement_percent_storage_key, 0.0f);
        }

        SetTotalSaves(0);
        SetPowerupsUsed(0);
        SetMaxScoreTimes(0);

        Debug.Log("Finished resetting achievements.");
    }

    private string GetTotalSavesStorageKey()
    {
        return _player_id + GameConst.SAVE_KEY_TOTAL_SAVES;
    }

    public int GetTotalSaves()
    {
        string storage_key = GetTotalSavesStorageKey();
        return PlayerPrefs.GetInt(storage_key, 0);
    }

    private void SetTotalSaves(int saves)
    {
        string storage_key = GetTotalSavesStorageKey();
        PlayerPrefs.SetInt(storage_key, saves);
    }

    public void IncrementTotalSaves()
    {
        int saves = GetTotalSaves();
        SetTotalSaves(saves + 1);
    }

    /// <summary>
    /// Progress is saves as a percent of 100, 500 and 1000: 50 saves gives 50, 10 and 5 percent;
    /// RecordAchievement caps and discards values that do not raise progress.
    /// </summary>
    private void CheckTotalSaves()
    {
        int saves = GetTotalSaves();
        // FIRST_OF_MANY needs only one stored save.
        if (saves > 0)
        {
            RecordAchievement (GameConst.Achievement.FIRST_OF_MANY);
        }

        RecordAchievement (GameConst.Achievement.A100_SAVES, (100.0f * saves) / 100.0f);
        RecordAchievement (GameConst.Achievement.A500_SAVES, (100.0f * saves) / 500.0f);
        RecordAchievement (GameConst.Achievement.A1000_SAVES, (100.0f * saves) / 1000.0f);
    }

    private string GetPowerupsUsedStorageKey()
    {
        return _player_id + GameConst.SAVE_KEY_POWERUPS_USED;
    }

    public int GetPowerupsUsed()
    {
        string storage_key = GetPowerupsUsedStorageKey();
        return PlayerPrefs.GetInt(storage_key, 0);
    }

    private void SetPowerupsUsed(int powerups_used)
    {
        string storage_key = GetPowerupsUsedStorageKey();
        PlayerPrefs.SetInt(storage_key, powerups_used);
    }

    /// <summary>
    /// Keeps a bitmask of powerup types used: 1, 2 and 4 for the three listed, so 7 means all three
    /// have been seen.
    /// </summary>
    public void RecordPowerup(ArcadeMode.AMPowerups powerup)
    {
        int powerups_used = GetPowerupsUsed();

        // if we already have all the powerups no need to record this
        if (powerups_used == 7)
        {
            return;
        }

        int new_powerups_used = powerups_used;
        // A powerup not listed here leaves the mask unchanged and returns at the next check.
        switch (powerup)
        {
            case ArcadeMode.AMPowerups.POWERUP_GOAL_SENSE:
                new_powerups_used |= 1;
                break;
            case ArcadeMode.AMPowerups.POWERUP_BIG_GOALIE:
                new_powerups_used |= 2;
                break;
            case ArcadeMode.AMPowerups.POWERUP_MINIONS:
                new_powerups_used |= 4;
                break;
        }

        // if the powerup was already known then no need to continue
        if (new_powerups_used == powerups_used)
        {
            return;
        }

        // FIRST_POWER only on the first new type; POWER_SHARE once the mask reaches 7, e.g. mask 3
        // plus minions gives 7.
        if (powerups_used == 0)
        {
            RecordAchievement(GameConst.Achievement.FIRST_POWER);
        }
        SetPowerupsUsed(new_powerups_used);
        if (new_powerups_used == 7)
        {
            RecordAchievement(GameConst.Achievement.POWER_SHARE);
        }
    }

    private string GetMaxScoreDateStorageKey()
    {
        return _player_id + GameConst.SAVE_KEY_MAX_SCORE_DATE;
    }

    public string GetMaxScoreDate()
    {
        string storage_key = GetMaxScoreDateStorageKey();
        return PlayerPrefs.GetString(storage_key, string.Empty);
    }

    private void SetMaxScoreDate(string date)
    {
        string storage_key = GetMaxScoreDateStorageKey();
        PlayerPrefs.SetString(storage_key, date);
    }

    private string GetMaxScoreTimesStorageKey()
    {
        return _player_id + GameConst.SAVE_KEY_MAX_SCORE_TIMES;
    }

    public int GetMaxScoreTimes()
    {
        string storage_key = GetMaxScoreTimesStorageKey();
        return PlayerPrefs.GetInt(storage_key, 0);
    }

    private void SetMaxScoreTimes(int times)
    {
        string storage_key = GetMaxScoreTimesStorageKey();
        PlayerPrefs.SetInt(storage_key, times);
    }

    /// <summary>
    /// Counts new high scores set on the same day, compared via the string of DateTime.Today; a new
    /// day restarts the count at 1. The third new high score on one day, or any later one that day,
    /// records HIGH_SCORE_BREAKER.
    /// </summary>
    private void RecordHighScore()
    {
        string today = DateTime.Today.ToString();
        string max_score_date = GetMaxScoreDate();
        int max_score_times = GetMaxScoreTimes();

        if (max_score_date == today)
        {
            max_score_times++;
        }
        else
        {
            max_score_times = 1;
            SetMaxScoreDate(today);
        }
        SetMaxScoreTimes(max_score_times);

        if (max_score_times >= 3)
        {
            RecordAchievement(GameConst.Achievement.HIGH_SCORE_BREAKER);
        }
    }

    /// <summary>
    /// Enum names, not numbers, end up in the stat keys, because GetStatStorageKey appends the
    /// value with string concatenation.
    /// </summary>
    public enum Stats
    {
        KICKS_SAVED = 0,
        KICKS_MISSED,
        GAMES_PLAYED,
        EXTRA_LIVES_EARNED,
        HIGHEST_SCORE,
        HIGHEST_MULTIPLIER
    }

    public string GetStatStorageKey(Stats stat)
    {
        return _player_id + GameConst.SAVE_KEY_STATS + stat;
    }

    public int GetStat(Stats stat)
    {
        string storage_key = GetStatStorageKey(stat);
        return PlayerPrefs.GetInt(storage_key, 0);
    }

    private void SetStat(Stats stat, int number)
    {
        string storage_key = GetStatStorageKey(stat);
        PlayerPrefs.SetInt(storage_key, number);
    }

    public void ResetStats()
    {
        SetStat(Stats.KICKS_SAVED, 0);
        SetStat(Stats.KICKS_MISSED, 0);
        SetStat(Stats.GAMES_PLAYED, 0);
        SetStat(Stats.EXTRA_LIVES_EARNED, 0);
        SetStat(Stats.HIGHEST_SCORE, 0);
        SetStat(Stats.HIGHEST_MULTIPLIER, 0);
    }

    /// <summary>
    /// Saves, misses, lives and games add to running totals; score and multiplier replace the
    /// stored value only when higher.
    /// </summary>
    public void UpdateLocalStats(int saves, int misses, int lives_earned, int score, int highest_multiplier)
    {
        int stat_saves = GetStat(Stats.KICKS_SAVED);
        SetStat(Stats.KICKS_SAVED, stat_saves + saves);

        int stat_misses = GetStat(Stats.KICKS_MISSED);
        SetStat(Stats.KICKS_MISSED, stat_misses + misses);

        int games_played = GetStat(Stats.GAMES_PLAYED);
        SetStat(Stats.GAMES_PLAYED, games_played + 1);

        int earned_lives = GetStat(Stats.EXTRA_LIVES_EARNED);
        SetStat(Stats.EXTRA_LIVES_EARNED, earned_lives + lives_earned);

        int highest_score = GetStat(Stats.HIGHEST_SCORE);
        if (score > highest_score)
        {
            SetStat(Stats.HIGHEST_SCORE, score);
        }

        int highest_mult = GetStat(Stats.HIGHEST_MULTIPLIER);
        if (highest_multiplier > highest_mult)
        {
            SetStat(Stats.HIGHEST_MULTIPLIER, highest_multiplier);
        }
    }

	private string GetHowToPlaySeenStorageKey()
	{
		return _player_id + GameConst.SAVE_KEY_HOWTOPLAY_SEEN;
	}

	/// <summary>
	/// Stored as an int because PlayerPrefs has no bool; any value other than zero reads as true,
	/// and a missing key reads as false.
	/// </summary>
	public bool GetHowToPlaySeenFlag()
	{
        string storage_key = GetHowToPlaySeenStorageKey();
		int i_flag = PlayerPrefs.GetInt(storage_key, 0);

		return (i_flag != 0);
	}

	public void SetHowToPlaySeenFlag(bool flag)
	{
		int i_flag = flag ? 1 : 0;

        string storage_key = GetHowToPlaySeenStorageKey();
		PlayerPrefs.SetInt(storage_key, i_flag);
        Debug.Log("HowToPlaySeen flag is set to: " + i_flag);
	}

}
