// The start: does the Unity host's part for the stand-in engine. It builds the scene as Unity would load
// it (a Main Camera with Camera, AudioListener and Startup, tagged MainCamera, its managers prefab set),
// then runs frames and delivers input from the commands it reads on standard input, one a line.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public static class Program
{
    const string Usage = "usage: Host [--language NAME] [--offline] [--signed-out] [--screen WxH] [--seed N] [--prefs FILE]";

    public static int Main(string[] args)
    {
        // Anything still buffered in the old writer goes out first; the new writer then flushes
        // after every write, so each echo and report shows up as soon as its command runs.
        Console.Out.Flush();
        var stdout = new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true };
        Console.SetOut(stdout);
        string prefs = "goalkeeper.prefs";
        int seed = 0;
        // Options that take a value read it from the next argument by advancing i, so "--seed 7"
        // uses both entries.
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--language":
                    SystemLanguage language;
                    // Matched without regard to case; a name that is not a SystemLanguage member
                    // gives SystemLanguage.Unknown.
                    Application.systemLanguage = Enum.TryParse(args[++i], true, out language) ? language : SystemLanguage.Unknown;
                    break;
                case "--offline": Application.internetReachability = NetworkReachability.NotReachable; break;
                case "--signed-out": LocalUser.SignedOut = true; break;
                case "--screen":
                    // "800x600" sets width 800 and height 600.
                    string[] wh = args[++i].Split('x');
                    Screen.width = int.Parse(wh[0]);
                    Screen.height = int.Parse(wh[1]);
                    break;
                case "--seed": seed = int.Parse(args[++i]); break;
                case "--prefs": prefs = args[++i]; break;
                // Any unrecognised argument stops the host with exit code 2 before anything is
                // loaded.
                default: Console.Error.WriteLine(Usage); return 2;
            }
        }
        // The seed and the prefs are set before the scene is built, because components such as
        // Ball and Ground read their settings from PlayerPrefs in Awake.
        UnityEngine.Random.InitState(seed);
        PlayerPrefs.Load(prefs);
        LoadScene();

        string line;
        // One command per line until end of input; blank lines and lines starting with "#" are
        // skipped, and every other line is echoed with "> " before it runs.
        while ((line = Console.In.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            // Only format, index and argument errors become a "bad command" report and the loop
            // goes on; "wait" with no number, for example, fails on w[1]. Other exceptions are not
            // caught here.
            try { Run(line); }
            catch (Exception ex) when (ex is FormatException || ex is IndexOutOfRangeException || ex is ArgumentException)
            {
                Console.WriteLine("bad command: " + line + " (" + ex.Message + ")");
            }
        }
        // At end of input the quit message goes out before the prefs are saved, so anything
        // written during quit is kept.
        Engine.SendApplicationMessage("OnApplicationQuit", false);
        PlayerPrefs.Save();
        return 0;
    }

    /// <summary>The scene as Unity loads it: the main camera and its Startup script.</summary>
    static void LoadScene()
    {
        // The MainCamera tag lets Camera.main find this object, and Ball, Ground and
        // CreateGameplayScene reach the World through it.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(0, 1, -10);
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioListener>();
        Startup startup = camera.AddComponent<Startup>();
        // The private field is set by reflection, so its name has to match the field in Startup
        // exactly.
        typeof(Startup).GetField("melrilor_managers", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(startup, Resources.Load("Prefabs/MelriLorManagers"));
    }

    static void Frames(float seconds)
    {
        // Rounded to whole frames, with at least one; if FrameTime were 0.02, "wait 0.5" would run
        // 25 frames and "wait 0" would run 1.
        int n = Math.Max(1, (int)Math.Round(seconds / Engine.FrameTime));
        for (int i = 0; i < n; i++) Engine.RunFrame();
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses the same whatever the machine's locale.
    /// </summary>
    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// <summary>Splits a command line into words; double quotes keep spaces in a word.</summary>
    static string[] Words(string line) { return Prefab.Tokens(line).ToArray(); }

    static void Run(string line)
    {
        string[] w = Words(line);
        switch (w[0])
        {
            case "wait": Frames(Number(w[1])); break;
            case "tap": Tap(w[1]); break;
            case "swipe": Swipe(new Vector2(Number(w[1]), Number(w[2])), new Vector2(Number(w[3]), Number(w[4]))); break;
            case "click":
                // GUI gets the command's top-left coordinates, and the mouse gets a bottom-left y:
                // on a 600-pixel-high screen, "click 100 50" puts the mouse at y 550.
                GUI.Click(Number(w[1]), Number(w[2]));
                Input.mousePosition = new Vector3(Number(w[1]), Screen.height - Number(w[2]), 0);
                Press(KeyCode.Mouse0);
                break;
            // Key names match without regard to case; an unknown name throws ArgumentException and
            // is reported as a bad command.
            case "key": Press((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); break;
            case "pause":
                // Pause loses focus before it pauses; resume undoes the two in reverse order, then
                // runs a frame.
                Engine.SendApplicationMessage("OnApplicationFocus", false);
                Engine.SendApplicationMessage("OnApplicationPause", true);
                break;
            case "resume":
                Engine.SendApplicationMessage("OnApplicationPause", false);
                Engine.SendApplicationMessage("OnApplicationFocus", true);
                Engine.RunFrame();
                break;
            case "send":
                GameObject target = FindAny(w[1]);
                if (target == null) { Console.WriteLine("no object " + w[1]); break; }
                target.SendMessage(w[2]);
                Engine.RunFrame();
                break;
            case "debug":
                MenuDebug menu = UnityEngine.Object.FindObjectOfType<MenuDebug>();
                if (menu == null) { Console.WriteLine("no debug menu: start a game first"); break; }
                // "debug" or "debug on" shows the menu; only "debug off" hides it.
                menu._show_debug_in_game = w.Length < 2 || w[1] != "off";
                Engine.RunFrame();
                break;
            case "show": Screenshot.Print(); break;
            default: Console.WriteLine("unknown command: " + w[0]); break;
        }
    }

    /// <summary>
    /// The key is down for exactly one frame and is released after that frame has run.
    /// </summary>
    static void Press(KeyCode key)
    {
        Input.KeyDown(key);
        Engine.RunFrame();
        Input.KeyUp(key);
    }

    /// <summary>An active object by name or path, else one under the UI root, inactive ones too.</summary>
    internal static GameObject FindAny(string path)
    {
        // GameObject.Find sees active objects only. The fallback also scans inactive ones,
        // matching the leaf name and a path that ends in "/" + path, so "Panel/Button" matches
        // ".../Panel/Button" but not "MyPanel/Button".
        GameObject go = GameObject.Find(path);
        if (go != null) return go;
        string leaf = path.Split('/').Last();
        return Engine.SceneObjects().FirstOrDefault(g => g.name == leaf && ("/" + g.transform.GetPath()).EndsWith("/" + path));
    }

    static void Tap(string path)
    {
        GameObject go = FindAny(path);
        AutoSpriteControlBase control = go == null ? null : go.GetComponent<AutoSpriteControlBase>();
        // Missing controls and controls that are not active in the hierarchy are reported rather
        // than pressed; a frame runs either way.
        if (control == null) Console.WriteLine("[tap] no control " + path);
        else if (!go.activeInHierarchy) Console.WriteLine("[tap] " + path + " is not on screen");
        else control.Press();
        Engine.RunFrame();
    }

    /// <summary>One finger from p1 to p2 over four frames: began, moved, moved, ended.</summary>
    static void Swipe(Vector2 p1, Vector2 p2)
    {
        Vector2 mid = (p1 + p2) / 2f;
        Vector2 last = p1;
        // Each delta is taken from the previous point: from (0,0) to (100,0) the deltas are (0,0),
        // (50,0), (50,0) and (0,0).
        foreach (var (p, phase) in new[] { (p1, TouchPhase.Began), (mid, TouchPhase.Moved), (p2, TouchPhase.Moved), (p2, TouchPhase.Ended) })
        {
            Input.SetTouch(new Touch { fingerId = 0, position = p, deltaPosition = p - last, phase = phase, tapCount = 1, deltaTime = Engine.FrameTime });
            last = p;
            Engine.RunFrame();
        }
    }
}
