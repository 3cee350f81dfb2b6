/*
 * Plays whole games by starting the host through GameRun with a script of commands split by
 * semicolons. The tests then search what it printed: panel and url log lines, achievement sends,
 * and the screen dump each show writes. Splitting on "--- screen" puts the text before the first
 * dump at index 0, so screens[1] is the first show, and each part also carries the log lines
 * printed after it. Runs that share one prefs file share saved state, which is how kept settings
 * and flags are checked.
 */
using Xunit;

/// <summary>Jobs 2 to 5 and 13: the arcade game from the start, played through the host.</summary>
public class GameTests
{
    /// <summary>Seen how-to pages, and goal-zone tables that always draw the given zone.</summary>
    static string ZonePrefs(int zone)
    {
        // Appends one prefs line per level and column under GOAL_ZONE_ plus the two digits, such
        // as GOAL_ZONE_02; for zone 2, column 2 of each level gets 100 and the other five columns
        // get 0.
        string prefs = GameRun.SeenPrefs();
        for (int level = 0; level < 10; level++)
            for (int column = 0; column < 6; column++)
                System.IO.File.AppendAllText(prefs, "int\tGOAL_ZONE_" + level + column + "\t" + (column == zone ? 100 : 0) + "\n");
        return prefs;
    }

    // The first kick leaves about 2.75 s after the game starts.
    const string Kick = "wait 3;tap button_play;tap button_arcade;wait 2.8;";
    /// <summary>
    /// The click is by screen position, so a change to the debug window's layout changes what it
    /// hits.
    /// </summary>
    const string AlwaysWin = "debug on;wait 0.1;click 300 330;";
    /// <summary>
    /// With SeenPrefs, the arcade button starts play with no how-to pages.
    /// </summary>
    const string StartGame = "wait 3;tap button_play;tap button_arcade;wait 3;";
    // No swipe: three goals end the game, then the results panel comes in.
    const string LoseGame = StartGame + "wait 40;";

    [Fact]
    public void PauseAndResumeBringInAndDismissThePausePanel()
    {
        string output = GameRun.PlayWith(GameRun.SeenPrefs(), StartGame + "tap pause;show;tap button_resume;show");
        Assert.Contains("[panel] pausePanel brought in", output);
        Assert.Contains("panels: pausePanel", output);
        Assert.Contains("[panel] pausePanel dismissed", output);
        // LastShown returns "" both for an empty panels line and for a missing one.
        Assert.Equal("", GameRun.LastShown(output, "panels"));
    }

    [Fact]
    public void TheInGameSoundToggleMutesTheGameAndIsKept()
    {
        string prefs = GameRun.SeenPrefs();
        string output = GameRun.PlayWith(prefs, StartGame + "tap pause;tap 2.Sound/button_sound;tap button_resume;wait 0.5;show");
        Assert.Equal("crowd_loop (muted)", GameRun.LastShown(output, "sound"));
        // The second run uses the same prefs file and its menu music is muted, which shows the
        // toggle was saved.
        Assert.Equal("GCK_theme_music (muted)", GameRun.LastShown(GameRun.PlayWith(prefs, "wait 3;show"), "sound"));
    }

    [Fact]
    public void TheResultsPanelComesInAtGameOverAndGoesOnPlayAgainOrMainMenu()
    {
        string prefs = GameRun.SeenPrefs();
        string output = GameRun.PlayWith(prefs, LoseGame + "show;tap button_playAgain;show");
        Assert.Contains("panels: resultsPanel", output);
        // With no swipe, none of the three kicks is saved.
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
        Assert.Contains("[url] http://m.goal.com/s/fr", GameRun.PlayWith(GameRun.SeenPrefs(), LoseGame + "tap button_goalMobile", "--language", "French"));
        // A language with no page of its own gets the en-gb page.
        Assert.Contains("[url] http://m.goal.com/s/en-gb/", GameRun.PlayWith(GameRun.SeenPrefs(), LoseGame + "tap button_goalMobile", "--language", "Klingon"));
    }

    [Fact]
    public void TheFirstPlayShowsTheHowToPagesThenTheGameStartsWithReadyAndTheTargetZone()
    {
        string prefs = GameRun.NewPrefs();
        string output = GameRun.PlayWith(prefs, "wait 3;tap button_play;tap button_arcade;show;tap howToPanel_page1/btn_tap;show;"
            + "tap howToPanel_page2/btn_tap;wait 1;show;wait 1.5;show");
        string[] screens = output.Split("--- screen");
        Assert.Contains("panels: howToPanel_page1", screens[1]);
        Assert.Contains("panels: howToPanel_page2", screens[2]);
        Assert.Contains("ready", screens[3]);
        Assert.Contains("goal zone: GoalZone", screens[4]);
        Assert.DoesNotContain("ready", screens[4]);
        // The first run saved the seen flag, so this run skips the how-to pages.
        string again = GameRun.PlayWith(prefs, "wait 3;tap button_play;tap button_arcade;wait 1;show");
        Assert.DoesNotContain("howToPanel", again);
        Assert.Contains("ready", GameRun.LastShown(again, "in game"));
    }

    [Fact]
    public void TheRightDiveSavesAndTheWrongOneConcedes()
    {
        // Both runs draw the same zone and differ only in the swipe.
        string saved = GameRun.PlayWith(ZonePrefs(2), Kick + "swipe 480 100 180 250;wait 2;show");
        Assert.Contains("scoreValue=\"1\"", GameRun.LastShown(saved, "labels"));
        Assert.Contains("lifelost1", GameRun.LastShown(saved, "in game"));
        string conceded = GameRun.PlayWith(ZonePrefs(2), Kick + "swipe 480 100 780 400;wait 2;show");
        Assert.Contains("scoreValue=\"0\"", GameRun.LastShown(conceded, "labels"));
        Assert.DoesNotContain("lifelost1", GameRun.LastShown(conceded, "in game"));
    }

    [Fact]
    public void SavesInARowRaiseTheMultiplierAndWinBackALifeAndArmAPowerup()
    {
        // Start, 3 s, AlwaysWin, then 24 s of play before the first dump, which by then shows a
        // score of 9 and x2.
        string armed = StartGame + "wait 3;" + AlwaysWin + "wait 24;";
        string output = GameRun.PlayWith(GameRun.SeenPrefs(), armed + "show;tap 1.powerup/powerup_btn_anim;wait 5;show");
        string[] screens = output.Split("--- screen");
        Assert.Contains("scoreValue=\"9\"", screens[1]);
        Assert.Contains("multiplier_indicator=\"x2\"", screens[1]);
        Assert.Contains("lifelost1, lifelost2, lifelost3", screens[1]);
        Assert.Contains("powerup_btn_anim", screens[1]);
        Assert.Contains("Sending achievement to Game Center: " + (int)GameConst.Achievement.X2_MULTIPLIER, output);
        // Only the text from the first dump on is searched, so this send must not come earlier.
        Assert.Contains("Sending achievement to Game Center: " + (int)GameConst.Achievement.FIRST_POWER, screens[1] + screens[2]);
        Assert.Contains("goal zone: GoalTarget", screens[2]);
        // A power-up tapped just before a reset does not carry into the new game.
        string reset = GameRun.PlayWith(GameRun.SeenPrefs(), armed + "tap 1.powerup/powerup_btn_anim;tap reset;wait 0.5;show");
        Assert.DoesNotContain("active_ring", GameRun.LastShown(reset, "in game"));
    }

    [Fact]
    public void TheAppGoingToTheBackgroundPausesAndTheResetButtonRestarts()
    {
        // pause and resume stand for the app leaving and coming back, and the pause panel they
        // raise still has to be dismissed before reset.
        string output = GameRun.PlayWith(GameRun.SeenPrefs(), Kick + "wait 3;pause;show;resume;tap button_resume;tap reset;wait 0.5;show;"
            + "wait 40;tap button_playAgain;wait 2.5;tap reset;wait 0.5;show");
        string[] screens = output.Split("--- screen");
        Assert.Contains("panels: pausePanel", screens[1]);
        Assert.Contains("ready", screens[2]);
        Assert.Contains("lifelost1", screens[2]);
        // After "Play again" the reset button restarts too.
        Assert.Contains("ready", GameRun.LastShown(output, "in game"));
    }

    [Fact]
    public void TheDebugWindowShowsTargetsSwitchesCameraResetsAndSavesItsSettings()
    {
        string prefs = GameRun.SeenPrefs();
        // Clicks the debug window, sends SaveSettings to Main Camera, then goes back to the menu
        // and clicks the second game's debug window.
        string output = GameRun.PlayWith(prefs, StartGame + "debug on;wait 0.1;click 300 222;click 300 438;click 300 114;wait 0.1;show;"
            + "click 300 290;wait 0.5;show;send \"Main Camera\" SaveSettings;"
            + "tap pause;tap button_mainMenu;wait 1;tap button_play;tap button_arcade;wait 3;debug on;wait 0.1;click 300 114");
        string[] screens = output.Split("--- screen");
        // screens[1] runs up to the second show, so it holds the dump taken after the first three
        // clicks.
        Assert.Contains("goal zone: GoalZone0, GoalZone1, GoalZone2, GoalZone3, GoalZone4, GoalZone5", screens[1]);
        Assert.Contains("toggle [x] \"Camera behind\"", screens[1]);
        Assert.Contains("ready", screens[2]);
        // A second game's debug window switches the camera as the first's does.
        Assert.Contains("Switched to camera 1: Camera Behind", screens[2]);
        Assert.DoesNotContain("No camera", output);
        // Each prefs line holds type, key and value split by tabs, the same format SeenPrefs
        // writes.
        string saved = System.IO.File.ReadAllText(prefs);
        Assert.Contains("int\tShow trajectory\t1", saved);
        Assert.Contains("string\tCamera name1\tCamera Behind", saved);
        Assert.DoesNotContain("Exception", output);
    }
}
