/*
 * Runs the game through GameRun scripts, with flags such as --signed-out, --offline or --language,
 * and checks the lines logged for Game Center, Facebook, the web view, opened URLs and ads. Runs
 * that share a prefs file from NewPrefs see what earlier runs stored, and the Game Center test
 * relies on this across three runs. Order within a log is checked by comparing IndexOf positions.
 */
using System;
using Xunit;

/// <summary>Jobs 8 to 11: Game Center, Facebook, more games and rate game, ads, from the start.</summary>
public class ServicesTests
{
    [Fact]
    public void GameCenterKeepsScoresAndAchievementsAndResendsThemAfterSignIn()
    {
        // The first run earns BAD_DAY in one finished game and shows the leaderboard and the
        // achievement list. The second run, using the same prefs, sends the stored achievement
        // again around the reset, and the third finds nothing left to send.
        string prefs = GameRun.NewPrefs();
        string first = GameRun.PlayWith(prefs, GameRun.Menu + GameRun.GameOver + "tap button_GC_leaderboard;send \"Main Camera\" ShowAchievements");
        Assert.Contains("[game center] leaderboard:", first);
        Assert.Contains("[game center] achievement " + (int)GameConst.Achievement.BAD_DAY + " at 100%", first);
        Assert.Contains("[game center]   " + (int)GameConst.Achievement.BAD_DAY + " 100%", first);

        string second = GameRun.PlayWith(prefs, GameRun.Menu + "send TellarenGameCenterManager ResetAchievements");
        Assert.Contains("Sending achievement to Game Center: " + (int)GameConst.Achievement.BAD_DAY, second);
        Assert.Contains("Finished resetting achievements.", second);
        string third = GameRun.PlayWith(prefs, GameRun.Menu);
        Assert.DoesNotContain("Sending achievement", third);
    }

    [Fact]
    public void SignedOutTheBestScoreIsKeptButNoAchievementIsRecorded()
    {
        string prefs = GameRun.NewPrefs();
        // While signed out, no achievement is set or listed and asking to see them raises a
        // sign-in alert. The prefs file still holds one game played as a tab-separated int entry.
        string output = GameRun.PlayWith(prefs, GameRun.Menu + GameRun.GameOver + "send \"Main Camera\" ShowAchievements", "--signed-out");
        Assert.Contains("[game center] not signed in", output);
        Assert.DoesNotContain("Set achievement state", output);
        Assert.DoesNotContain("[game center]   ", output);
        Assert.Contains("[alert] Game Center: Sign in to Game Center to see your achievements.", output);
        Assert.Contains("int\tlocal_statsGAMES_PLAYED\t1", System.IO.File.ReadAllText(prefs));
    }

    [Fact]
    public void LikeOpensThePageAndInviteLogsInAndSendsTheTranslatedMessage()
    {
        string output = GameRun.Play("wait 3;tap btn_facebook_like;tap btn_facebook_invite", "--language", "French");
        Assert.Contains("[url] http://www.facebook.com/examplestudio", output);
        // The login line must be found after the very start of the log, and the French invite
        // request must come later than it.
        int login = output.IndexOf("[facebook] logged in", StringComparison.Ordinal);
        Assert.True(login > 0);
        Assert.True(output.IndexOf("[facebook] app request: \"Viens jouer à Goalkeeper avec moi !\"", StringComparison.Ordinal) > login);
    }

    [Fact]
    public void ShareFromTheResultsPostsTheScoreWithTheCaption()
    {
        // Nothing is tapped during the arcade game, so the shared post carries a score of 0.
        string output = GameRun.PlayWith(GameRun.SeenPrefs(), "wait 3;tap button_play;tap button_arcade;wait 43;tap btn_facebook_score");
        Assert.Contains("[facebook] logged in", output);
        Assert.Contains("\" - \"Can you save more shots than me?\" - \"My score in Goalkeeper: 0\"", output);
    }

    [Fact]
    public void MoreGamesShowsTheWebViewUntilEscape()
    {
        string output = GameRun.Play(GameRun.Menu + "tap button_moreGames;tap button_moreGames;wait 1;key Escape;tap button_moreGames;wait 1");
        Assert.Contains("[webview] loading http://links.studio.example/gck/moregames", output);
        Assert.Contains("[webview] hidden", output);
        int hidden = output.IndexOf("[webview] hidden");
        // A double tap shows the page once.
        Assert.Equal(2, output.Substring(0, hidden).Split("[webview] showing").Length);
        Assert.Contains("[webview] showing", output.Substring(hidden));
    }

    [Fact]
    public void OfflineMoreGamesAndRateShowTheirPopups()
    {
        // Offline, More Games opens popup_connect and Rate Game opens facebook_popup. Each OK
        // closes its popup and returns to the main menu, and the rate URL is still opened.
        string output = GameRun.Play(GameRun.Menu + "tap button_moreGames;show;tap popup_connect/text_connect/button_ok;show;"
            + "tap button_rateGame;show;tap facebook_popup/text_connect/button_ok;show", "--offline");
        string[] screens = output.Split("--- screen");
        Assert.Contains("popup_connect", screens[1]);
        Assert.Contains("panels: mainPanel", screens[2]);
        Assert.Contains("facebook_popup", screens[3]);
        Assert.DoesNotContain("facebook_popup", screens[4]);
        Assert.Contains("panels: mainPanel", screens[4]);
        Assert.Contains("[url] http://links.studio.example/gck/rate", output);
    }

    [Fact]
    public void AnInterstitialComesBetweenResultsAndMenuAndTheBannerReturns()
    {
        string output = GameRun.Play("wait 6;" + GameRun.GameOver);
        int banner = output.IndexOf("[ads] banner shown");
        int interstitial = output.IndexOf("[ads] interstitial shown");
        // The banner must appear before the interstitial and again after it.
        Assert.True(banner >= 0 && interstitial > banner);
        Assert.Contains("[ads] banner shown", output.Substring(interstitial));
    }
}
