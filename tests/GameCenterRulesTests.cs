using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>TellarenGameCenterManager's storage rules, run in this process on the engine stand-in with a
/// signed-in player.</summary>
public class GameCenterRulesTests : IDisposable
{
    readonly GameObject _object;
    readonly TellarenGameCenterManager _gc;

    public GameCenterRulesTests()
    {
        PlayerPrefs.DeleteAll();
        _object = new GameObject("TellarenGameCenterManager");
        _gc = _object.AddComponent<TellarenGameCenterManager>();
        for (int i = 0; i < 3; i++) Engine.RunFrame();
    }

    public void Dispose() { UnityEngine.Object.DestroyImmediate(_object); }

    static string AchievementState(GameConst.Achievement a) { return "G:1000001achievement" + (int)a; }
    static string AchievementPercent(GameConst.Achievement a) { return "G:1000001achievement_percent" + (int)a; }

    [Fact]
    public void StorageKeysCarryThePlayerId()
    {
        Assert.True(_gc.IsPlayerAuthenticated());
        Assert.Equal("G:1000001local_statsHIGHEST_SCORE", _gc.GetStatStorageKey(TellarenGameCenterManager.Stats.HIGHEST_SCORE));
        _gc.SetHowToPlaySeenFlag(true);
        Assert.Equal(1, PlayerPrefs.GetInt("G:1000001seen_howtoplay"));
        // The key without the prefix is never written, so reading it gives the default 0.
        Assert.Equal(0, PlayerPrefs.GetInt("seen_howtoplay"));
    }

    [Fact]
    public void LocalStatsAddCountsAndKeepTheHighest()
    {
        // Worked through: saved 3+1=4, missed 2+3=5, extra lives 1+0=1, highest score max(9,5)=9,
        // multiplier max(4,2)=4, and each call adds one game played.
        _gc.UpdateLocalStats(3, 2, 1, 9, 4);
        _gc.UpdateLocalStats(1, 3, 0, 5, 2);
        Assert.Equal(4, _gc.GetStat(TellarenGameCenterManager.Stats.KICKS_SAVED));
        Assert.Equal(5, _gc.GetStat(TellarenGameCenterManager.Stats.KICKS_MISSED));
        Assert.Equal(2, _gc.GetStat(TellarenGameCenterManager.Stats.GAMES_PLAYED));
        Assert.Equal(1, _gc.GetStat(TellarenGameCenterManager.Stats.EXTRA_LIVES_EARNED));
        Assert.Equal(9, _gc.GetStat(TellarenGameCenterManager.Stats.HIGHEST_SCORE));
        Assert.Equal(4, _gc.GetStat(TellarenGameCenterManager.Stats.HIGHEST_MULTIPLIER));
        _gc.ResetStats();
        Assert.Equal(0, _gc.GetStat(TellarenGameCenterManager.Stats.GAMES_PLAYED));
    }

    [Fact]
    public void AchievementPercentIsClampedAndOnlyMovesForward()
    {
        // A value of 250 is clamped to 100.
        _gc.RecordAchievement(GameConst.Achievement.A100_SAVES, 250f);
        Assert.Equal(100f, PlayerPrefs.GetFloat(AchievementPercent(GameConst.Achievement.A100_SAVES)));
        _gc.RecordAchievement(GameConst.Achievement.A500_SAVES, 40f);
        // A later, lower value leaves 40 in place, and the state key reads 1.
        _gc.RecordAchievement(GameConst.Achievement.A500_SAVES, 20f);
        Assert.Equal(40f, PlayerPrefs.GetFloat(AchievementPercent(GameConst.Achievement.A500_SAVES)));
        Assert.Equal(1, PlayerPrefs.GetInt(AchievementState(GameConst.Achievement.A500_SAVES)));
        _gc.ResetAchievements();
        Assert.False(PlayerPrefs.HasKey(AchievementPercent(GameConst.Achievement.A500_SAVES)));
    }

    [Fact]
    public void PowerupMaskHoldsOneBitEachAndShareNeedsAllThree()
    {
        _gc.RecordPowerup(ArcadeMode.AMPowerups.POWERUP_GOAL_SENSE);
        _gc.RecordPowerup(ArcadeMode.AMPowerups.POWERUP_MINIONS);
        _gc.RecordPowerup(ArcadeMode.AMPowerups.POWERUP_MINIONS);
        // Two power-ups give 5, so between them they hold bits 1 and 4, and the repeat changes
        // nothing; the third adds 2 to make 7, and with all three bits set POWER_SHARE is stored.
        Assert.Equal(5, _gc.GetPowerupsUsed());
        Assert.True(PlayerPrefs.HasKey(AchievementState(GameConst.Achievement.FIRST_POWER)));
        Assert.False(PlayerPrefs.HasKey(AchievementState(GameConst.Achievement.POWER_SHARE)));
        _gc.RecordPowerup(ArcadeMode.AMPowerups.POWERUP_BIG_GOALIE);
        Assert.Equal(7, _gc.GetPowerupsUsed());
        Assert.True(PlayerPrefs.HasKey(AchievementState(GameConst.Achievement.POWER_SHARE)));
    }

    [Fact]
    public void ThreeNewBestsInADayBreakTheHighScore()
    {
        // 5 beats the empty best and 7 beats 5, which makes 2 new bests, while 3 is not one; 9 is
        // the third, so HIGH_SCORE_BREAKER is stored and 9 waits as the unreported score.
        _gc.SubmitScoreToReport(5);
        _gc.SubmitScoreToReport(3);
        _gc.SubmitScoreToReport(7);
        Assert.Equal(2, _gc.GetMaxScoreTimes());
        Assert.False(PlayerPrefs.HasKey(AchievementState(GameConst.Achievement.HIGH_SCORE_BREAKER)));
        _gc.SubmitScoreToReport(9);
        Assert.Equal(9, _gc.GetMaxScore());
        Assert.Equal(9, _gc.GetStat(TellarenGameCenterManager.Stats.HIGHEST_SCORE));
        Assert.Equal(9, _gc.GetUnreportedScore());
        Assert.True(PlayerPrefs.HasKey(AchievementState(GameConst.Achievement.HIGH_SCORE_BREAKER)));
    }
}
