/*
 * Drives whole game runs through GameRun scripts of semicolon-separated steps such as wait, show,
 * tap and key, then checks the text log each run returns. Splitting the log on the "--- screen"
 * marker puts the first show at index 1, the second at 2, and so on. LastShown reads a key such as
 * panels, labels or sound and is compared with the value expected on the last screen. GameRun.Menu
 * and GameRun.GameOver are script openings reused across tests.
 */
using Xunit;

/// <summary>Jobs 1, 6, 7 and 12: launch, sound, statistics and the back key, from the start.</summary>
public class MenuTests
{
    [Fact]
    public void LaunchShowsSplashThenTheTranslatedMainMenu()
    {
        string output = GameRun.Play("wait 1;show;wait 2;show", "--language", "French");
        // Cuts the log at the second show's marker, so splash keeps the start-up log and the first
        // screen, taken one second in.
        string splash = output.Substring(0, output.LastIndexOf("--- screen"));
        Assert.Contains("panels: splashPanel", splash);
        Assert.Equal("mainPanel", GameRun.LastShown(output, "panels"));
        Assert.Contains("text_play=\"Jouer\"", GameRun.LastShown(output, "labels"));
        Assert.Equal("GCK_theme_music", GameRun.LastShown(output, "sound"));
        Assert.Contains("[facebook] initialised", output);
        Assert.Contains("[game center] signed in as Player", output);
        Assert.DoesNotContain("Error", output);
        Assert.DoesNotContain("Exception", output);
    }

    [Fact]
    public void AnUnknownLanguageFallsBackToEnglish()
    {
        string output = GameRun.Play(GameRun.Menu + "show", "--language", "Japanese");
        Assert.Contains("text_play=\"Play\"", GameRun.LastShown(output, "labels"));
    }

    [Fact]
    public void TheSoundToggleMutesTheMusicAndIsKeptForTheNextRun()
    {
        // Both runs share one prefs file, so the mute set in the first run is read back at the
        // start of the second, and toggling there again unmutes the music.
        string prefs = GameRun.NewPrefs();
        string first = GameRun.PlayWith(prefs, GameRun.Menu + "tap button_options;tap button_sound;show");
        Assert.Equal("GCK_theme_music (muted)", GameRun.LastShown(first, "sound"));
        string second = GameRun.PlayWith(prefs, GameRun.Menu + "show;tap button_options;tap button_sound;show");
        Assert.Contains("Muting the sound at the main menu: YES", second);
        Assert.Equal("GCK_theme_music", GameRun.LastShown(second, "sound"));
    }

    [Fact]
    public void StatisticsShowTheGameAndResetOnlyOnYes()
    {
        // After one finished game with three misses, the four shows are, in order: the statistics,
        // the confirm popup, the statistics after No still holding the misses, and the zeroed
        // statistics after Yes.
        string output = GameRun.Play(GameRun.Menu + GameRun.GameOver + "tap resultsPanel/5.mainMenu/button_mainMenu;wait 1;"
            + "tap button_statistics;show;tap button_resetStatistics;show;tap button_no;show;"
            + "tap button_resetStatistics;tap button_yes;show");
        string[] screens = output.Split("--- screen");
        Assert.Contains("games_played=\"1\"", screens[1]);
        Assert.Contains("kicks_missed=\"3\"", screens[1]);
        Assert.Contains("popup_confirm", screens[2]);
        Assert.Contains("kicks_missed=\"3\"", screens[3]);
        Assert.Contains("games_played=\"0\"", screens[4]);
        Assert.Contains("kicks_missed=\"0\"", screens[4]);
    }

    [Fact]
    public void HowToPlayFromTheMenuEndsOnThePlayPanel()
    {
        string output = GameRun.Play(GameRun.Menu + "tap button_howToPlay;tap howToPanel_page1/btn_tap;tap howToPanel_page2/btn_tap;show");
        Assert.Equal("playPanel", GameRun.LastShown(output, "panels"));
    }

    [Fact]
    public void EscapeRunsTheBackButtonButNotWhileTheCrossPromoShows()
    {
        // The first Escape in the options panel goes back to the main menu. After the more-games
        // page has been opened, the final Escape leaves the options panel showing.
        string output = GameRun.Play(GameRun.Menu + "tap button_options;key Escape;show;"
            + "tap button_moreGames;wait 1;key Escape;tap button_options;key Escape;show");
        string[] screens = output.Split("--- screen");
        Assert.Contains("panels: mainPanel", screens[1]);
        Assert.Contains("panels: optionsPanel", screens[2]);
    }
}
