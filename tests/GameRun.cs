using System;
using System.Diagnostics;
using System.IO;

/// <summary>Starts the game through the host, as the README's start command does, feeds it commands and
/// returns what it printed.</summary>
static class GameRun
{
    public static string NewPrefs()
    {
        return Path.Combine(Path.GetTempPath(), "gk-test-" + Guid.NewGuid().ToString("N") + ".prefs");
    }

    /// <summary>The main menu is up and the cross-promo shown at launch has gone.</summary>
    public const string Menu = "wait 4;";
    /// <summary>A first game, how-to pages included, with no swipe: three goals end it.</summary>
    public const string GameOver = "tap button_play;tap button_arcade;tap howToPanel_page1/btn_tap;tap howToPanel_page2/btn_tap;wait 30;";

    /// <summary>A player who has seen the how-to pages, so the arcade button starts the game at once.</summary>
    public static string SeenPrefs()
    {
        string prefs = NewPrefs();
        File.WriteAllText(prefs, "int\tG:1000001seen_howtoplay\t1\n");
        return prefs;
    }

    public static string Play(string commands, params string[] options)
    {
        return PlayWith(NewPrefs(), commands, options);
    }

    public static string PlayWith(string prefs, string commands, params string[] options)
    {
        var info = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            WorkingDirectory = AppContext.BaseDirectory,
        };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
        info.ArgumentList.Add("--prefs");
        info.ArgumentList.Add(prefs);
        foreach (string o in options) info.ArgumentList.Add(o);
        using (Process p = Process.Start(info))
        {
            var error = p.StandardError.ReadToEndAsync();
            p.StandardInput.Write(commands.Replace(";", "\n") + "\n");
            p.StandardInput.Close();
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output + error.Result;
        }
    }

    /// <summary>The text after the last "show" screen's title for one line, e.g. "labels".</summary>
    public static string LastShown(string output, string title)
    {
        int screen = output.LastIndexOf("--- screen at", StringComparison.Ordinal);
        if (screen < 0) return "";
        foreach (string line in output.Substring(screen).Split('\n'))
            if (line.StartsWith(title + ": ")) return line.Substring(title.Length + 2).Trim();
        return "";
    }
}
