using Xunit;

/// <summary>Jobs 2 to 5 and 13: the arcade game from the start, played through the host.</summary>
public class GameTests
{
    // A player who has seen the how-to pages, so the arcade button starts the game at once.
    internal static string SeenPrefs()
    {
        string prefs = GameRun.NewPrefs();
        System.IO.File.WriteAllText(prefs, "int\tG:1000001seen_howtoplay\t1\n");
        return prefs;
    }

    const string StartGame = "wait 3;tap button_play;tap button_arcade;wait 3;";
    // No swipe: three goals end the game, then the results panel comes in.
    const string LoseGame = StartGame + "wait 40;";

    [Fact]
    public void PauseAndResumeBringInAndDismissThePausePanel()
    {
        string output = GameRun.PlayWith(SeenPrefs(), StartGame + "tap pause;show;tap button_resume;show");
        Assert.Contains("[panel] pausePanel brought in", output);
        Assert.Contains("panels: pausePanel", output);
        Assert.Contains("[panel] pausePanel dismissed", output);
        Assert.Equal("", GameRun.LastShown(output, "panels"));
    }

    [Fact]
    public void TheInGameSoundToggleMutesTheGameAndIsKept()
    {
        string prefs = SeenPrefs();
        string output = GameRun.PlayWith(prefs, StartGame + "tap pause;tap 2.Sound/button_sound;tap button_resume;wait 0.5;show");
        Assert.Equal("crowd_loop (muted)", GameRun.LastShown(output, "sound"));
        Assert.Equal("GCK_theme_music (muted)", GameRun.LastShown(GameRun.PlayWith(prefs, "wait 3;show"), "sound"));
    }

    [Fact]
    public void TheResultsPanelComesInAtGameOverAndGoesOnPlayAgainOrMainMenu()
    {
        string prefs = SeenPrefs();
        string output = GameRun.PlayWith(prefs, LoseGame + "show;tap button_playAgain;show");
        Assert.Contains("panels: resultsPanel", output);
        Assert.Contains("results_saves=\"0/3\"", output);
        Assert.Contains("[panel] resultsPanel dismissed", output);
        Assert.Contains("ready", GameRun.LastShown(output, "in game"));

        output = GameRun.PlayWith(prefs, LoseGame + "tap resultsPanel/5.mainMenu/button_mainMenu;show");
        Assert.Equal("mainPanel", GameRun.LastShown(output, "panels"));
        Assert.Equal("", GameRun.LastShown(output, "in game"));
    }

    [Fact]
    public void TheGoalComButtonOpensThePageOfTheDeviceLanguage()
    {
        Assert.Contains("[url] http://m.goal.com/s/fr", GameRun.PlayWith(SeenPrefs(), LoseGame + "tap button_goalMobile", "--language", "French"));
        Assert.Contains("[url] http://m.goal.com/s/en-gb/", GameRun.PlayWith(SeenPrefs(), LoseGame + "tap button_goalMobile", "--language", "Klingon"));
    }
}
