/*
 * Runs a repeating shot loop between a goalkeeper, a kicker and a ball as a Unity component.
 * Create builds or relinks the stadium, actors, ball, overlays, audio and UI, then StartGame shows
 * a two-second ready overlay. Each frame Update checks its states in a fixed order: a forced
 * restart, waiting out the ready overlay, following a kicked ball until it leaves the field, times
 * out or CheckGoal decides a result, and otherwise watching the ball's velocity to detect the
 * kick. Reset picks the next goal zone and kick position from per-level percentage tables kept in
 * PlayerPrefs. UpdateScore asks ArcadeMode whether the game is over and starts the results screen
 * once. Pausing sets Time.timeScale to zero, and the button handlers switch camera culling masks
 * between game and menu UI layers.
 */
using UnityEngine;
using System.Collections;

public class World : MonoBehaviour {

    /// <summary>
    /// World z coordinate past which Update counts the kicked ball as out of the field. It then
    /// only waits for ResetTime and calls Reset(true), without judging the shot.
    /// </summary>
    private const float FIELD_LIMIT = 35.0f;
    /// <summary>
    /// Seconds MultiplierEvent waits after IncreaseLevel before it hides the other overlays and
    /// shows the multiplier overlays.
    /// </summary>
    private const float TIME_MULTIPLIER = 1.4f;
    /// <summary>
    /// Seconds after _time_start before Timeout reports true. ShowResultsScreen reuses it and waits
    /// TIME_OUT - 0.5 = 2.0 s before bringing in the results panel.
    /// </summary>
    private const float TIME_OUT = 2.5f;

    /// <summary>
    /// These counts size _save_overlays and _miss_overlays and are the exclusive upper bounds of
    /// Random.Range in ShowSaveOverlay and ShowMissOverlay. They must match the number of entries
    /// CreateOverlays fills, or a random index lands on a null slot.
    /// </summary>
    private const int N_SAVE_OVERLAYS = 15;
    private const int N_MISS_OVERLAYS = 4;

    /// <summary>
    /// Set either by CreateActors, CreateBall and CreateStadium on a fresh build, or by LinkObjects
    /// when the named objects already exist.
    /// </summary>
    private GameObject _football, _stadium, _goalkeeper, _kicker, _goalie_shadow;
    /// <summary>
    /// _time_start is the reference time for ResetTime and Timeout. StartGame sets it to two
    /// seconds in the future, the kick sets it to now, and CheckGoal resets it to the moment a
    /// result is shown.
    /// </summary>
    private float _time_start, _time_multiplier;
    /// <summary>
    /// _start_game is raised by StartGame and ResetWorld and cleared by ShowOverlay once the ready
    /// overlay appears; Reset ignores calls while it is true. _kicked and _show_result separate
    /// waiting for a kick, following the ball, and having already scored this shot.
    /// </summary>
    private bool _kicked, _force_restart, _show_result, _start_game, _is_iPad;
        
    //  Levels
    public int _level, _goal_zone_id;
    /// <summary>
    /// ArcadeMode component on the stadium, assigned in CreateStadium. DestroyObjects sets it to
    /// null, and CanBePaused treats null as no live game.
    /// </summary>
    private ArcadeMode _arcade_mode;
    /// <summary>
    /// Row r holds the chances for level r + 1, with levels above 9 all using row 9. Column i holds
    /// the chance for kick point i + 1. GetRandomZoneID compares each entry against a roll from 1
    /// to 99, so 50 gives 49 chances in 99 and 0 never hits. These values only serve as PlayerPrefs
    /// defaults in LoadPercentageLevels.
    /// </summary>
    private int[,] _default_kick_levels = new int[,]
    { 
        // Ring 2
        { 50, 50,  5, 75, 5,  0, 0,  0,  0,  0 },
        // Ring 3
        { 35, 35, 50, 50, 50,  5, 5,  0,  0,  0 },
        // Ring 4
        { 20, 20, 35, 35, 35, 50, 50,  5,  5,  5 },
        // Ring 5
        { 10, 10, 20, 20, 20, 35, 35, 50, 50, 50 },
        // Ring 6
        {  5,  5, 15, 15, 35, 60, 60, 55, 55, 55 },
        // Ring 7
        {  0,  0, 10, 10, 20, 75, 75, 65, 65, 65 },
        // Ring 8
        {  0,  0,  5,  5, 15, 90, 90, 75, 75, 75 },
        // Ring 9
        {  0,  0,  0,  0, 10, 65, 65, 85, 85, 85 },
        // Ring 10
        {  0,  0,  0,  0,  5, 55, 55, 90, 90, 90 },
        // Ring 11
        {  0,  0,  0,  0,  0, 45, 45, 95, 95, 95 },
    };

    /// <summary>
    /// Indexed like the kick table but by goal zone. Column 4 is zero, so the roll never selects
    /// zone index 4 by default, and Reset also rerolls any 4 that GetRandomGoalID returns.
    /// </summary>
    private int[,] _default_goal_levels = new int[,]
    { 
        { 20, 20, 20, 20, 0, 20 },
        { 20, 20, 20, 20, 0, 20 },
        { 20, 20, 20, 20, 0, 20 },
        { 20, 20, 20, 20, 0, 20 },
        { 20, 20, 20, 20, 0, 20 },
        { 20, 20, 20, 20, 0, 20 },
        { 20, 20, 20, 20, 0, 20 },
        { 20, 20, 20, 20, 0, 20 },
        { 20, 20, 20, 20, 0, 20 },
        { 20, 20, 20, 20, 0, 20 }
    };

    /// <summary>
    /// Override values where 0 means use the random pick. user_zone_id is a kick point number.
    /// goal_user_zone_id is one-based, so 3 selects goal zone index 2.
    /// </summary>
    public int user_zone_id, goal_user_zone_id;

    /// <summary>
    /// Copied into _reset_time by CheckGoal. A conceded goal waits the miss timeout (1.0 s) and a
    /// save waits the save timeout (0.5 s) before ResetTime allows the next shot.
    /// </summary>
    public float _save_reset_timeout, _miss_reset_timeout;
    /// <summary>
    /// _reset_time is 0 until the first result, so a ball leaving the field before any result
    /// resets on the next frame. _current_time_out holds TIME_OUT.
    /// </summary>
    private float _reset_time, _current_time_out;
    /// <summary>
    /// Passed to Kicker.Reset every time the kicker is placed at a new kick point.
    /// </summary>
    public float _kick_reset_time;

    /// <summary>
    /// Set when UpdateScore first sees game over, so the results coroutine starts only once. While
    /// set, ForceReset is ignored and CanLoopCrowd stays false. ResetWorld and a non-game-over
    /// UpdateScore clear it.
    /// </summary>
    private bool _end_of_game_processed;

    // Game over score board
    private SpriteText _results_screen_saves, _results_screen_multiplier, _results_screen_score;
    
    /// <summary>
    /// Allocated as 10 by 10 in Create, filled from PlayerPrefs or the default tables, and written
    /// back by SavePercentageLevels. The goal table only uses its first GameConst.N_GOAL_ZONES
    /// columns.
    /// </summary>
    [HideInInspector]
    public int[,] _kick_levels, _goal_levels;

    /// <summary>
    /// Point number of the current kick position. GetResetPosition writes it and
    /// GetPositionKickZone reads it back to re-place the ball and kicker at the same point.
    /// </summary>
    [HideInInspector]
    public int real_zone_id;

    // Results score
    public enum ShootResult
    {
        /// <summary>
        /// SR_NONE means the current shot is still undecided. CheckGoal sets GOAL or SAVE, and
        /// UpdateScore sets it back to SR_NONE after passing the result on.
        /// </summary>
        SR_NONE = 0,
        SR_OUT,
        SR_SAVE,
        SR_GOAL,
        SR_MAX
    };

    /// <summary>
    /// Only meaningful between CheckGoal deciding a shot and UpdateScore clearing it; ShowOverlay
    /// reads it inside that window.
    /// </summary>
    [HideInInspector]
    public ShootResult _result;

    //  Overlays
    private GameObject _overlay_gameover;
    private GameObject _overlay_miss, _overlay_save, _overlay_awesome;
    private GameObject _overlay_excellent, _overlay_fantastic, _overlay_fine_save;
    private GameObject _overlay_impressive, _overlay_marvelous, _overlay_nice_save; 
    private GameObject _overlay_outstanding, _overlay_stunning, _overlay_superb_save;
    private GameObject _overlay_super_save, _overlay_terrific, _overlay_well_done;
    private GameObject _overlay_wonderful, _overlay_not_this_time, _overlay_too_bad, _overlay_unlucky;
    private GameObject _overlay_levelup, _overlay_ready, _overlay_extra_life, _overlay_multiplier;
    private GameObject _overlay_new_high_score, _overlay_big_goalie, _overlay_sense, _overlay_minions;

    /// <summary>
    /// Slot k holds the scene object named "multi" + (k + 2), so "multi2" through "multi10".
    /// ShowMultiplier picks slot _level - 2.
    /// </summary>
    private GameObject []_overlay_multi = new GameObject[9];
    /// <summary>
    /// Filled in CreateOverlays in a fixed order; any slot can be shown by a random pick.
    /// </summary>
    private GameObject []_save_overlays = new GameObject[N_SAVE_OVERLAYS];
    private GameObject []_miss_overlays = new GameObject[N_MISS_OVERLAYS];

    // Multipliers
    private GameObject _multiplier_indicator;
    /// <summary>
    /// Raised by IncreaseLevel together with _time_multiplier and lowered by MultiplierEvent once
    /// TIME_MULTIPLIER seconds have passed during a kicked shot.
    /// </summary>
    private bool _multiplier_active;

    // UI
    private bool _on_main_menu_pressed;
    /// <summary>
    /// In-game item root handed to Startup.EnableUIInGame whenever the game UI is shown or hidden.
    /// </summary>
    private GameObject _UI_items;

    // Audio management
    private AudioSource _audio_crowd, _audio_crowd_events, _audio_overlays;
    /// <summary>
    /// Each member is an index into _audio_clips, and LoadSoundClips loads one resource per member.
    /// </summary>
    private enum WorldAudioClips
    {
        WAC_CROWD_LOOP = 0,
        WAC_MISS1,
        WAC_MISS2,
        WAC_MISS_CLOSE,
        WAC_GOAL1,
        WAC_GOAL2,
        WAC_GOAL3,
        WAC_GOAL_SCORE,
        WAC_HI_SCORE,
        WAC_POPUP_POSITIVE,
        WAC_SWEET_SPOT,
        WAC_WHISTLE_SHORT,
        WAC_WHISTLE_LONG,
        /// <summary>
        /// Set explicitly to 13, the count of the members above (0 to 12). It sizes _audio_clips,
        /// so adding a clip means raising it.
        /// </summary>
        WAC_MAX = 13
    };

    /// <summary>
    /// Entries stay null until LoadSoundClips runs; PlayClip skips a null entry.
    /// </summary>
    private AudioClip[] _audio_clips = new AudioClip[(int)WorldAudioClips.WAC_MAX];

    //-------------
    //  Properties
    //-------------
    private GameObject MultiplierIndicator { get { if (_multiplier_indicator == null) { _multiplier_indicator = GameObject.FindGameObjectWithTag("MultiplierIndicator"); } return _multiplier_indicator; } }
    //-----------
    //  Methods
    //-----------
	public bool IsKicked( ) { return _kicked; }
    /// <summary>
    /// Returns the zero-based goal zone picked by the last Reset, or 4 right after Create.
    /// </summary>
    public int GetZoneId() { return _goal_zone_id; }

    /// <summary>
    /// Creates instances of the environment and overlay assets
    /// </summary>
	public void Create()
    {
        // A Goalkeeper object left in the scene means the world was built before. In that case
        // only references are relinked, and the stadium, actors and overlays are not created
        // twice.
        bool recreate = GameObject.Find("Goalkeeper") != null;
        // Width over height below 1.44 counts as a narrow screen. For example, 1024/768 = 1.33
        // sets _is_iPad and 1136/640 = 1.78 does not. The flag widens the camera field of view and
        // shifts HUD items in SetupUI.
        _is_iPad = ((float)Screen.width / Screen.height) < 1.44f;

        if (!recreate)
        {
            Debug.Log("Initializing the world");

            // Order matters: CreateObjects runs before CreateOverlays, because CreateOverlays
            // calls _arcade_mode.InitPowerupScripts and _arcade_mode is only assigned inside
            // CreateStadium.
            SetupUI();
            CreateCameras();
            CreateLights();
            CreateObjects();
            CreateOverlays();

            // Core debug
            gameObject.AddComponent<MenuDebug>();
            gameObject.AddComponent<CameraDebug>();
        }
        else
        {
            // Finds objects by the names CreateActors, CreateBall and CreateStadium gave them.
            LinkObjects();
        }

        _time_start = 0.0f;
        _level = 1;
        // Starts at index 4, which Reset never picks, so the first Reset after the ready overlay
        // always chooses a new zone.
        _goal_zone_id = 4;
        goal_user_zone_id = 0;
        user_zone_id = 0;

        // Must be allocated before LoadPercentageLevels, which writes into every cell it reads.
        _kick_levels = new int[10, 10];
        _goal_levels = new int[10, 10];
        LoadPercentageLevels();
        // Needs the Startup component on the main camera for the mute setting, and adds three
        // AudioSources to this object.
        LoadSoundClips();

        _end_of_game_processed = false;

        _save_reset_timeout = 0.5f;         // 0.5s
        _miss_reset_timeout = 1.0f;         // 1.0s
        _reset_time = 0.0f;
        _current_time_out = TIME_OUT;
        _kick_reset_time = 0.75f;

        // On the IPhonePlayer platform, a capture frame rate makes game time advance a fixed 1/32
        // s per rendered frame instead of following the real clock.
        if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Time.captureFramerate = 32; 
        }

        // Comes last because StartGame uses the goalkeeper, the stadium's Ground and the crowd
        // AudioSource set up above.
        StartGame();
    }

    /// <summary>
    /// Removes the environment and overlay assets
    /// </summary>
    private void Destroy()
    { 
        // DestroyOverlays calls Destroy(this), but Unity carries out Object.Destroy after the
        // current frame's update. DestroyCameras therefore still runs and removes the debug
        // components.
        DestroyLights();
        DestroyObjects();
        DestroyOverlays();
        DestroyCameras();
    }

    /// <summary>
    /// Plays the Start Game animation
    /// </summary>
    private void StartGame()
    {
        // PlayMusic(false) already assigns the crowd loop clip and starts it; the call below
        // restarts the same source.
        PlayMusic(false);
        if(_audio_crowd)
        {
            _audio_crowd.Play();
        }
        // Opens a two-second ready window. Update keeps the ready overlay up until Time.time
        // passes this value, then whistles and calls Reset(false).
        _time_start = Time.time + 2.0f;
        _start_game = true;
        _multiplier_active = false;
        // With _start_game true, ShowOverlay shows and animates the ready overlay and clears the
        // flag, which lets Reset run afterwards.
        ShowOverlay();

        Goalkeeper goalie = _goalkeeper.GetComponent<Goalkeeper>();
        // Keeps the goalkeeper from reacting until Update sees the ball move, where input is
        // unblocked again.
        goalie.SetBlockInput(true);
        Ground ground = _stadium.GetComponent<Ground>();
        ground.ResetRadar();

        MelriLor.Advertising.Advertising.CacheInterstitial();
        MelriLor.CrossPromo.CrossPromo.Instance.Pause();
    }

    /// <summary>
    /// Forces the world to reset
    /// </summary>
    public void ForceReset()
    {
        // Ignored once the game-over sequence has started, so a reset button press cannot restart
        // over the results screen; OnPlayAgain goes straight to ResetWorld instead.
        if(!_end_of_game_processed)
        {
            _force_restart = true;
        }
    }
    
    /// <summary>
    /// Starts a new game
    /// </summary>
    private void ResetWorld()
    {
        // Setting _start_game first makes the Reset(true) call below return at its guard. The
        // actors and ball are placed explicitly afterwards.
        _start_game = true;
        HideOverlays();
        Reset(true);

        // Draws a new kick point, which also updates real_zone_id. The kicker and ball both get
        // this same position.
        Vector3 initial_position = GetResetPosition();
        Kicker kicker = _kicker.GetComponent<Kicker>();
        kicker.Reset(initial_position, _kick_reset_time);
        Ball ball = _football.GetComponent<Ball>();
        ball.Reset(initial_position);
        Goalkeeper goalie = _goalkeeper.GetComponent<Goalkeeper>();
        goalie.Reset();

        if(_arcade_mode)
        {
            _arcade_mode.Reset();
        }
        
        // Clearing both flags lets Update leave the restart branch and lets ForceReset and the
        // game-over sequence run again in the new game.
        _force_restart = false;
        _end_of_game_processed = false;
        
        StartGame();
    }

    /// <summary>
    /// Resets the game and removes all the overlay stuff.
    /// </summary>
    /// <param name="reset_position"></param>
    private void ResetObjects(bool reset_position)
    {
        // Resets one shot: hides overlays, places actors and ball, and clears the per-shot flags
        // so Update waits for the next kick.
        HideOverlays();

        // Tells ArcadeMode a new shot begins; this needs _arcade_mode to be set.
        _arcade_mode.NewShoot();

        // true draws a fresh kick point; false returns to the point stored in real_zone_id.
        Vector3 reset_pos = reset_position ? GetResetPosition() : GetPositionKickZone();
        
        Kicker kicker = _kicker.GetComponent<Kicker>();
        kicker.Reset(reset_pos, _kick_reset_time);
        Goalkeeper goalie = _goalkeeper.GetComponent<Goalkeeper>();
        goalie.Reset();
        Ball ball = _football.GetComponent<Ball>();
        ball.Reset(reset_pos);
        
        // With _kicked false and _result cleared, Update next takes the kick-detection branch.
        _kicked = false;
        _show_result = false;
        _result = ShootResult.SR_NONE;
    }
    private void Reset( bool reset_position )
    {
        // Skips the reset while the ready overlay is visible or a start is pending. Update calls
        // Reset(false) itself once the ready window ends.
        if (_overlay_ready.GetComponent<Renderer>().enabled ||
            _start_game)
        { 
          return;
        }

        // Does nothing without an ArcadeMode or after game over, so the ball is left where it is
        // during the game-over sequence.
        if(_arcade_mode && !_arcade_mode.IsGameOver())
        {
            // Set goal id
            do
            {
                // Rerolls until the pick is not zone index 4. GetRandomGoalID falls back to index
                // 2 when every roll misses, so the loop ends even when all rolls fail.
                _goal_zone_id = GetRandomGoalID();
            } while (_goal_zone_id == 4);
            
            // A set goal_user_zone_id replaces the random pick after the loop, so even index 4 can
            // be chosen this way (value 5).
            if(goal_user_zone_id != 0)
            {
                _goal_zone_id = goal_user_zone_id - 1;
            }

            // ResetObjects also hides the ready overlay through HideOverlays.
            ResetObjects(reset_position);

            if (!_start_game && !_overlay_ready.GetComponent<Renderer>().enabled)
            {
                Ground ground = _stadium.GetComponent<Ground>();
                // Marks the chosen goal zone on the ground until Update detects the kick and hides
                // it again.
                ground.SetVisibleGoalZone(_goal_zone_id, true);
                ground.ShowTargetOnGoal(false);
            }
        }
    }
    /// <summary>
    /// Walks the zones of the current level's row in order and takes the first zone whose threshold
    /// beats a 1 to 99 roll; a full pass with no hit is repeated up to 10 times. For example, at
    /// level 1 zone 1 hits on rolls 1 to 49; otherwise zone 2 gets its own roll against 50, then
    /// zone 3 against 5, and so on.
    /// </summary>
    private int GetRandomZoneID()
    {       
        int zone_id = 0;
        int n_tries = 0;

        // Without tables this returns a value from 0 to 8, since the integer Random.Range excludes
        // its upper bound.
        if(_kick_levels == null)
        {
            return Random.Range(0, 9);
        }

        do
        {
            for (int i = 0; i < 10 && zone_id == 0; ++i)
            {
                // The integer overload excludes 100, so dice runs from 1 to 99.
                int dice = UnityEngine.Random.Range(1, 100);
                // Levels 10 and up all use row 9; level 1 uses row 0.
                int index = _level > 9 ? 9 : _level - 1;
                
                // Strict less-than: an entry of 5 hits on rolls 1 to 4 only.
                if(dice < _kick_levels[index, i])
                {
                    // Setting zone_id also stops the for loop, so earlier columns win when several
                    // would hit.
                    zone_id = i + 1;
                }
            }
            ++n_tries;
        }while (zone_id == 0 && n_tries < 10);

        if(zone_id == 0)
        {
            // After 10 passes with no hit this logs the try count, pauses the editor with
            // Debug.Break, and returns 0.
            Debug.Log("Zone at reset position: 0\nAfter " + n_tries + " tries");     Debug.Break();
        }

        return zone_id;
    }
    /// <summary>
    /// Same roll-per-column scheme as GetRandomZoneID, over the first GameConst.N_GOAL_ZONES
    /// columns of the goal table, returning a zero-based index.
    /// </summary>
    private int GetRandomGoalID()
    {      
        int goal_zone_id = 0;
        int n_tries = 0;

        if (_goal_levels == null)
        {
            // Without a table this returns 0 to 4, with 5 excluded.
            return Random.Range(0, 5);
        }

        do
        {
            for (int i = 0; i < GameConst.N_GOAL_ZONES && goal_zone_id == 0; ++i)
            {
                int dice = UnityEngine.Random.Range(1, 100);
                int index = _level > 9 ? 9 : _level - 1;

                if (dice < _goal_levels[index, i])
                {
                    goal_zone_id = i + 1;
                }
            }
            ++n_tries;
        } while (goal_zone_id == 0 && n_tries < 10);

        if(goal_zone_id == 0)
        {
            // One-based 3 is the fallback, which the final subtraction turns into index 2.
            goal_zone_id = 3;
        }
        
        // Converts the one-based pick to the zero-based goal zone index used by Ground.
        return goal_zone_id - 1;
    }

    /// <summary>
    /// The kick point comes from GetRandomZoneID unless user_zone_id overrides it. The scene object
    /// "Point" + id supplies the position, for example id 7 gives "Point7".
    /// </summary>
    private Vector3 GetResetPosition()
    {
        int zone_id = GetRandomZoneID();

        if(user_zone_id != 0)
        {
            zone_id = user_zone_id;
        }

        // Stored so a later Reset(false) and GetPositionKickZone return to the same point.
        real_zone_id = zone_id;
        string zone = "Point" + zone_id.ToString();
        GameObject point = GameObject.Find(zone);
    
        if(point == null)
        {
            // Logs the missing name and pauses the editor; execution then continues to the return
            // below.
            Debug.Log("Invalid zone at reset position: " + zone);  Debug.Break();
        }

        return point.transform.position;
    }
    private Vector3 GetPositionKickZone()
    {
        string zone         = "Point" + real_zone_id.ToString();
        GameObject point    = GameObject.Find(zone);
        // Falls back to the world origin when no point object has that name, for example before
        // any zone was picked.
        return point ? point.transform.position : Vector3.zero;
    }

    /// <summary>
    /// Checks wether the crowd can start looping. True if it is loop time,
    /// the crowd is not already looping and it is not End of the Game.
    /// </summary>
    private bool CanLoopCrowd()
    {
        // The crowd loop restarts only while unpaused, when the crowd source has stopped, and
        // before game over, so it is not revived over the results screen.
        return !this.IsPaused() && !_audio_crowd.isPlaying && !_end_of_game_processed;
    }

    /// <summary>
    /// Runs one branch per frame, checked in this order: forced restart, ready window, kicked ball,
    /// and kick detection. The out-of-field and timeout exits return before CheckGoal, so no result
    /// is judged on those frames.
    /// </summary>
    void Update()
    {
        // HACKFIX - Force disabling of the main menu if Unity has crashed.
        if (Camera.main.cullingMask == 0
            && UnityEngine.Time.time > 2.0f)
        {
            // CreateCameras leaves the main camera's culling mask at 0. Once game time passes 2 s,
            // DisableMainMenu sets it to 1 and switches menu UI cameras to the game layer.
            this.DisableMainMenu();
        }

        // Set by ForceReset; ResetWorld clears it again.
        if (_force_restart)
        {
            _start_game = true;
            ResetWorld();
        }
        else if(_overlay_ready.GetComponent<Renderer>().enabled)
        {
            // Waits until StartGame's two-second window has passed.
            if(Time.time > _time_start)
            {
                this.PlayClip(this._audio_overlays, (int)WorldAudioClips.WAC_WHISTLE_SHORT);
                _overlay_ready.GetComponent<Renderer>().enabled = false;
                _time_start = 0.0f;
                // false keeps real_zone_id, so the shot starts at the kick point ResetWorld
                // already placed the ball on.
                Reset(false);
            }
        }
        else if (_kicked)
        {
            // Restarts the crowd loop after a one-shot clip replaced it or it stopped, while the
            // ball is in play.
            if (this.CanLoopCrowd())
            {
                _audio_crowd.clip = _audio_clips[(int)WorldAudioClips.WAC_CROWD_LOOP];
                _audio_crowd.loop = true;
                _audio_crowd.Play();
            }

            // Ball goes out of field
            if (_football.transform.position.z > FIELD_LIMIT)
            {
                // Waits until _reset_time has passed since _time_start. After a save that is 0.5 s
                // from the moment the result appeared.
                if(this.ResetTime())
                {
                    Reset(true);
                }
                return;             
            }
            else if(Timeout())
            {
                // _time_start is the kick time, or the result time once a result is shown, so a
                // shot that never resolves resets 2.5 s after the kick.
                if(this.ResetTime())
                {
                    Reset(true);
                }
                return;
            }

            // The multiplier overlay is only advanced while a kicked ball is being followed, and
            // always before this frame's result check.
            MultiplierEvent();
            CheckGoal();
        }
        else if(_football.GetComponent<Rigidbody>().velocity != Vector3.zero)
        {
            // Any nonzero ball velocity counts as the kick. It starts the shot timer, hides the
            // goal zone marker and lets the goalkeeper respond.
            _time_start = Time.time;
            _kicked = true;

            Ground ground = _stadium.GetComponent<Ground>();
            ground.SetVisibleGoalZone(_goal_zone_id, false);

            Goalkeeper goalie = _goalkeeper.GetComponent<Goalkeeper>();
            goalie.SetBlockInput(false);
        }        
    }

    private bool ResetTime()
    {
        // Example: with _time_start at 10.0 and _reset_time 1.0, this becomes true once Time.time
        // passes 11.0.
        return (Time.time - _time_start > _reset_time);
    }
    private bool Timeout()
    {
        return (Time.time - _time_start > _current_time_out);
    }

    /// <summary>
    /// Main Camera initialization
    /// </summary>
    private void CreateCameras()
    {
        // Disable MainCamera
        Camera main_camera = Camera.main;
        // A culling mask of 0 renders no layers. Update watches for this value to call
        // DisableMainMenu.
        main_camera.cullingMask = 0;
        // The new name is what LinkObjects uses to keep this camera enabled when the world is
        // rebuilt.
        main_camera.name = GameConst.CAMERA_FRONT_NAME;

        // Default position
        Vector3 new_position = new Vector3(0.0f, 2.0f, -9.8f);
        Vector3 new_rotation = new Vector3(2.5f, 0.0f, 0.0f);
        main_camera.transform.position = new_position;
        // Narrow screens get 38 degrees instead of 32, so a wider view fits.
        main_camera.fieldOfView = _is_iPad ? 38 : 32;
        main_camera.transform.eulerAngles = new_rotation;
    }
    private void CreateObjects()
    {
        // Order matters: CreateStadium assigns _arcade_mode, and CreateActors sets real_zone_id
        // before CreateBall places the ball with GetPositionKickZone.
        CreateStadium();
        CreateActors();
        CreateBall();
    }
    private void CreateOverlays()
    {
        _overlay_gameover       = GameObject.Find("gameover");
        _overlay_miss           = GameObject.Find("miss");
        _overlay_save           = GameObject.Find("save");
        _overlay_awesome        = GameObject.Find("awesome");
        _overlay_excellent      = GameObject.Find("excellent");
        _overlay_fantastic      = GameObject.Find("fantastic");
        _overlay_fine_save      = GameObject.Find("fine_save");
        _overlay_impressive     = GameObject.Find("impressive");
        _overlay_marvelous      = GameObject.Find("marvelous");
        _overlay_nice_save      = GameObject.Find("nice_save");
        _overlay_outstanding    = GameObject.Find("outstanding");
        _overlay_stunning       = GameObject.Find("stunning");
        _overlay_superb_save    = GameObject.Find("superb_save");
        _overlay_super_save     = GameObject.Find("super_save");
        _overlay_terrific       = GameObject.Find("terrific");
        _overlay_well_done      = GameObject.Find("well_done");
        _overlay_wonderful      = GameObject.Find("wonderful");
        _overlay_not_this_time  = GameObject.Find("not_this_time");
        _overlay_too_bad        = GameObject.Find("too_bad");
        _overlay_unlucky        = GameObject.Find("unlucky");
        _overlay_levelup        = GameObject.Find("levelUp");
        _overlay_ready          = GameObject.Find("ready");
        _overlay_extra_life     = GameObject.Find("extra_life");
        _overlay_multiplier     = GameObject.Find("multiplier");

        // Maps slot i to "multi" + (i + 2), so slot 0 is "multi2" and slot 8 is "multi10".
        for (int i = 0; i < 9; ++i)
        {
            string name         = "multi" + (i + 2).ToString();
            _overlay_multi[i]   = GameObject.Find(name);
        }

        _overlay_new_high_score = GameObject.Find("newHighScore");
        _overlay_big_goalie     = GameObject.Find("big_goalie");
        _overlay_sense          = GameObject.Find("goalie_sense");
        _overlay_minions        = GameObject.Find("minions");
        _multiplier_indicator   = GameObject.FindGameObjectWithTag("MultiplierIndicator");

        // Relies on CreateStadium having assigned _arcade_mode earlier in Create.
        _arcade_mode.InitPowerupScripts();

        if (MultiplierIndicator)
        {
            Debug.Log("Multiplier indicator loaded");
            if (MultiplierIndicator.GetComponent<Animation>() == null)
            {
                Debug.Log("However, not animation found");
            }
        }

        // Runs before the save and miss arrays are filled; HideOverlays null-checks every field,
        // so missing scene objects are skipped.
        HideOverlays();

        // Save
        _save_overlays[0]       = _overlay_save;
        _save_overlays[1]       = _overlay_awesome;
        _save_overlays[2]       = _overlay_excellent;
        _save_overlays[3]       = _overlay_fantastic;
        _save_overlays[4]       = _overlay_fine_save;
        _save_overlays[5]       = _overlay_impressive;
        _save_overlays[6]       = _overlay_marvelous;
        _save_overlays[7]       = _overlay_nice_save;
        _save_overlays[8]       = _overlay_outstanding;
        _save_overlays[9]       = _overlay_stunning;
        _save_overlays[10]      = _overlay_superb_save;
        _save_overlays[11]      = _overlay_super_save;
        _save_overlays[12]      = _overlay_terrific;
        _save_overlays[13]      = _overlay_well_done;
        _save_overlays[14]      = _overlay_wonderful;

        // Miss
        _miss_overlays[0]       = _overlay_miss;
        _miss_overlays[1]       = _overlay_not_this_time;
        _miss_overlays[2]       = _overlay_too_bad;
        _miss_overlays[3]       = _overlay_unlucky;
    }
    private void CreateLights()
    {
        // A single directional light; DestroyLights finds it again by this name.
        GameObject light = new GameObject("Main light");
        light.AddComponent<Light>();
        light.GetComponent<Light>().type = LightType.Directional;
        light.transform.position = new Vector3(0.0f, 5.0f, 0.0f);
        light.transform.eulerAngles = new Vector3(25.0f, 0.0f, 50.0f);
        light.GetComponent<Light>().intensity = 0.75f;
    }
    private void CreateStadium()
    {
        // Looks for an existing stadium under either capitalisation. Only when neither exists is
        // the environment prefab instantiated and set up below.
        _stadium = GameObject.Find("stadium");

        if(_stadium == null)
        {
            _stadium = GameObject.Find("Stadium");
        }

        if(_stadium == null)
        {
            // Environment
            GameObject environment = (GameObject)Instantiate(Resources.Load("Prefabs/Environment"));
            environment.name = "Environment";

            // Goalposts
            GameObject goalposts = GameObject.Find("goalpost");
            // Renamed the same way as the stadium and net, so later lookups use the new names.
            goalposts.name = "Goalposts";

            // Stadium
            _stadium = GameObject.Find("stadium_complete");
            // The name "Stadium" is what the check above and LinkObjects find on a later Create.
            _stadium.name = "Stadium";
            
            // Net
            GameObject net = (GameObject)Instantiate(Resources.Load("animation/net"));
            net.name = "Net";
            // Stopped here so the net only animates when CheckGoal plays "Take 001" on a goal.
            net.GetComponent<Animation>().Stop();

            // Crowd
            GameObject crowd = GameObject.Find("crowd");

            // Pitch
            GameObject pitch = GameObject.Find("pitch");

            // Set all the scales
            Vector3 one = Vector3.one;
            _stadium.transform.localScale = one;
            net.transform.localScale = one;
            if(crowd)
            {
                crowd.transform.localScale = one;
            }
 
            // Replaces the unit scale set just above: the stadium ends up 1.1 times wider and
            // taller but unscaled in depth.
            _stadium.transform.localScale = new Vector3(1.1f, 1.1f, 1);

            // Colliders
            MeshCollider goalpost_collider  = goalposts.AddComponent<MeshCollider>();
            BoxCollider pitch_collider      = pitch.AddComponent<BoxCollider>();
            PhysicMaterial mat              = (PhysicMaterial)Resources.Load("Standard Assets/Physic Materials/Wood");
            goalpost_collider.material      = mat;
            pitch_collider.material         = mat;
            // With this size and center, the pitch box spans x -20 to 20, y -2 to 0 and z -65 to
            // -15, so its top face lies at y = 0.
            pitch_collider.size             = new Vector3(40.0f, 2.0f, 50.0f);
            pitch_collider.center           = new Vector3(0.0f, - 1.0f, -40.0f);

            // Add a semi-useful component
            Ground ground_script = _stadium.AddComponent<Ground>();
            _arcade_mode = _stadium.AddComponent<ArcadeMode>();
            ground_script.CreateZones();
        }
        else
        {
            _arcade_mode = _stadium.GetComponent<ArcadeMode>();
        }
    }
    public void CreateActors()
    {
        // Shadow
        _goalie_shadow = (GameObject)Instantiate(Resources.Load("animation/goalie_shadow"));

        // Goalkeeper
        _goalkeeper = (GameObject)Instantiate(Resources.Load("animation/goalie"));

        // Kicker
        _kicker = (GameObject)Instantiate(Resources.Load("Prefabs/striker"));
        // Scales are set to one before positioning so the prefabs appear at their authored size.
        _kicker.transform.localScale = Vector3.one;
        _goalkeeper.transform.localScale = Vector3.one;

        // Kicker and goalkeeper will enter on stage from wings
        // Positions
        _goalie_shadow.transform.position = new Vector3(0.0f, 0.0f, 0.1f);
        // The shadow sits at z 0.1 and the goalkeeper at z 1.5.
        _goalkeeper.transform.position = new Vector3(0.0f, 0.0f, 1.5f);

        // Integer Random.Range excludes 4, so the first kick point is 1, 2 or 3. CreateBall reads
        // this through GetPositionKickZone.
        real_zone_id = Random.Range(1,4);
        // The kicker starts 3.5 units further along z than the kick point and turned 180 degrees
        // about the vertical axis.
        _kicker.transform.position = GetPositionKickZone() + new Vector3(0.0f, 0.0f, 3.5f);
        _kicker.transform.Rotate(0.0f, 180.0f, 0.0f);

        // Names
        _goalie_shadow.name = "Goalie Shadow";
        // These names are what Create checks to detect a rebuilt world and what LinkObjects
        // searches for.
        _goalkeeper.name = "Goalkeeper";
        _kicker.name = "Kicker";

        // Add components
        _goalkeeper.AddComponent<Goalkeeper>();
        _goalkeeper.AddComponent<GoalDebug>();
    }
    private void CreateBall()
    { 
        // Instantiating ball with no parent ( root )
        _football = (GameObject)Instantiate(Resources.Load("football"));
        Vector3 scale = new Vector3(1.0f, 1.0f, 1.0f); 
        _football.name = "Football";
        _football.transform.localScale = scale;

        // The collider uses the bouncy physic material. The Rigidbody added next lets Update
        // detect the kick through its velocity.
        SphereCollider sphere_collider = _football.AddComponent<SphereCollider>();
        PhysicMaterial mat = (PhysicMaterial)Resources.Load("Standard Assets/Physic Materials/My Bouncy");
        sphere_collider.material = mat;
        _football.AddComponent<Rigidbody>();
        _football.AddComponent<Ball>();

        // Ball position
        _football.transform.position = GetPositionKickZone();
    }

    /// <summary>
    /// Checks if the current result is a save
    /// </summary>
    /// <returns>TRUE if is save, otherwise returns FALSE</returns>
    private bool IsSave()
    {
        // A shot counts as saved when Ball reports a save, or when the ball was touched and Ground
        // finds it out or away.
        Ground ground = _stadium.GetComponent<Ground>(); 
        Ball ball = _football.GetComponent<Ball>();
        bool is_a_save = ball.IsSave( );
        if(!is_a_save) 
        {
            if(ball.HasTouched())
            {
                is_a_save = ground.IsOut(_football.transform.position) || ground.IsAway(_football);
            }
        }
        return is_a_save;
    }

    /// <summary>
    /// Checks the result of a shot shot
    /// </summary>
    private void CheckGoal()
    {
        Ground ground = _stadium.GetComponent<Ground>();

        // A goal is sticky: once set, later frames do not replace it with a save.
        if (_result != World.ShootResult.SR_GOAL)
        {
            if (ground.IsGoal(_football.transform.position))
            {
                _result = World.ShootResult.SR_GOAL;
                GameObject net = GameObject.Find("Net");
                // Plays the net animation that CreateStadium stopped when the net was created.
                net.GetComponent<Animation>().Play("Take 001");
            }
        }

        // A save is only checked while no goal has been found this frame.
        if (_result == World.ShootResult.SR_NONE)
        {
            if(IsSave())
            {
                _result = World.ShootResult.SR_SAVE;
            }
        }

        // _show_result makes the overlay, kicker reaction and scoring run once per shot, even
        // though UpdateScore clears _result right afterwards.
        if (_result != ShootResult.SR_NONE && !_show_result)
        {
            HideOverlays();
            // ShowOverlay must run before UpdateScore, because UpdateScore sets _result back to
            // SR_NONE and ShowOverlay picks its overlay from _result.
            ShowOverlay();
            
            Kicker kicker = _kicker.GetComponent<Kicker>();
                
            if (_result == World.ShootResult.SR_GOAL)
            {
                kicker.Celebrate();
                // A goal waits _miss_reset_timeout (1.0 s) and a save waits _save_reset_timeout
                // (0.5 s) before ResetTime allows the next shot.
                _reset_time = _miss_reset_timeout;
            }
            else if (_result == World.ShootResult.SR_SAVE)
            {
                kicker.Commiserate();
                _reset_time = _save_reset_timeout;
            }

            // Restarts the shot timer from the moment the result appears, for both ResetTime and
            // Timeout.
            _time_start = Time.time;
            _show_result = true;

            UpdateScore( );
        }
    }
    private bool UpdateScore( )
    {
        Ball ball            = _football.GetComponent<Ball>();

        // An undecided shot the ball touched counts as a save here before ArcadeMode is asked.
        if(_result == ShootResult.SR_NONE && ball.HasTouched())
        {
            _result = ShootResult.SR_SAVE;
        }

        if(_arcade_mode == null)
        {
            _arcade_mode     = _stadium.GetComponent<ArcadeMode>();
        }
        
        // CheckLevels decides game over. _result is cleared straight after, so the next shot
        // starts undecided.
        bool game_over       = _arcade_mode.CheckLevels();
        _result              = World.ShootResult.SR_NONE;

        if (game_over)
        {
            // Game over: long whistle, crowd sources stopped, ArcadeMode told the game ended, game
            // UI and power-up UI hidden, and the game-over overlay shown.
            this.PlayClip(this._audio_overlays, (int)WorldAudioClips.WAC_WHISTLE_LONG);
            _audio_crowd.Stop();
            _audio_crowd_events.Stop();
            
            _arcade_mode.EndOfGame();
            HideOverlays();
            EnableUIGame(false);
            _arcade_mode.ResetUIPowerups();

            _overlay_gameover.GetComponent<Renderer>().enabled = true;
            _overlay_gameover.GetComponent<Animation>().Play();
            _audio_crowd.Stop();
            // Guards the results coroutine so it starts once per game, even if UpdateScore reports
            // game over again.
            if (!_end_of_game_processed)
            {
                _end_of_game_processed      = true;
                StartCoroutine(ShowResultsScreen());
            }
         }
         else
         {
             _end_of_game_processed         = false;
         }

        return game_over;
    }

    private void ShowMultiplier()
    {
        // Only levels up to 10 have overlays. Level 3 shows the multiplier overlay plus slot 1,
        // "multi3"; level 1 gives slot -1 and shows only the multiplier overlay.
        if (_level < 11)
        {
            if (_overlay_multiplier)
            {
                _overlay_multiplier.GetComponent<Renderer>().enabled = true;
                _overlay_multiplier.GetComponent<Animation>().Play();
            }

            int level = _level - 2;

            if (level > -1 && _overlay_multi[level])
            {
                _overlay_multi[level].GetComponent<Renderer>().enabled = true;
                _overlay_multi[level].GetComponent<Animation>().Play();
            }
        }
    }
    private void MultiplierEvent()
    {
        if (_multiplier_active)
        {
            // Fires TIME_MULTIPLIER (1.4 s) after IncreaseLevel and clears the flag, so the
            // overlay appears once per level-up.
            if (Time.time - _time_multiplier > TIME_MULTIPLIER)
            {
                HideOverlays();
                ShowMultiplier();
                UpdateMultiplierIndicator();
                _multiplier_active = false;
            }
        }
    }
    
    private void ShowMissOverlay()
    {
        // Integer Random.Range excludes N_MISS_OVERLAYS, so the index runs from 0 to 3.
        int overlay_id = Random.Range(0,N_MISS_OVERLAYS);
        _miss_overlays[overlay_id].GetComponent<Renderer>().enabled    = true;
        _miss_overlays[overlay_id].GetComponent<Animation>().Play();
    }
    private void ShowSaveOverlay()
    {
        int overlay_id  = Random.Range(0,N_SAVE_OVERLAYS);
        _save_overlays[overlay_id].GetComponent<Renderer>().enabled    = true;
        _save_overlays[overlay_id].GetComponent<Animation>().Play();
    }
    private void ShowOverlay()
    {
        if (_start_game)
        {
            // The ready overlay is shown instead of any result while a start is pending, and the
            // flag is cleared so Reset can run.
            _overlay_ready.GetComponent<Renderer>().enabled = true;
            _overlay_ready.GetComponent<Animation>().Play();
            _start_game = false;
        }
        else
        {
            switch (_result)
            {
                case World.ShootResult.SR_GOAL:
                    // A goal against the goalkeeper shows a random miss overlay with a miss crowd
                    // clip.
                    ShowMissOverlay();
                    this.PlayMiss();
                    break;
                case World.ShootResult.SR_SAVE:
                    // For a save, an extra life takes priority over a new high score, which takes
                    // priority over a random save overlay. Both checks run before UpdateScore
                    // calls CheckLevels.
                    if(_arcade_mode.CheckExtraLife())
                    {
                        _overlay_extra_life.GetComponent<Renderer>().enabled = true;
                        _overlay_extra_life.GetComponent<Animation>().Play();
                        this.PlayExtraLife();
                    }
                    else if(_arcade_mode.IsNewHighScore())
                    {
                        _overlay_new_high_score.GetComponent<Renderer>().enabled = true;
                        _overlay_new_high_score.GetComponent<Animation>().Play();
                        this.PlayHighscore();
                    }
                    else
                    {
                        ShowSaveOverlay();
                        this.PlayGoal();
                    }

                    break;
            }
        }

    }
    private void HideOverlays()
    {
        // Every field is null-checked because GameObject.Find returns null for objects missing
        // from the scene; hiding only disables renderers.
        if(_overlay_gameover)
        {
            _overlay_gameover.GetComponent<Renderer>().enabled          = false;
        }
        if (_overlay_miss)
        {
            _overlay_miss.GetComponent<Renderer>().enabled              = false;
        }
        if (_overlay_save)
        {
            _overlay_save.GetComponent<Renderer>().enabled              = false;
        }
        if (_overlay_awesome)
        {
            _overlay_awesome.GetComponent<Renderer>().enabled           = false;
        }
        if (_overlay_excellent)
        {
            _overlay_excellent.GetComponent<Renderer>().enabled         = false;
        }
        if (_overlay_fantastic)
        { 
            _overlay_fantastic.GetComponent<Renderer>().enabled         = false;
        }
        if (_overlay_fine_save)
        {
            _overlay_fine_save.GetComponent<Renderer>().enabled         = false;
        }
        if (_overlay_impressive)
        {
            _overlay_impressive.GetComponent<Renderer>().enabled        = false;
        }
        if (_overlay_marvelous)
        {
            _overlay_marvelous.GetComponent<Renderer>().enabled         = false;
        }
        if (_overlay_nice_save)
        {
            _overlay_nice_save.GetComponent<Renderer>().enabled         = false;
        }
        if (_overlay_outstanding)
        {
            _overlay_outstanding.GetComponent<Renderer>().enabled       = false;
        }
        if (_overlay_stunning)
        {
            _overlay_stunning.GetComponent<Renderer>().enabled          = false;
        }
        if (_overlay_superb_save)
        {
            _overlay_superb_save.GetComponent<Renderer>().enabled       = false;
        }
        if (_overlay_super_save)
        {
            _overlay_super_save.GetComponent<Renderer>().enabled        = false;
        }
        if (_overlay_terrific)
        {
            _overlay_terrific.GetComponent<Renderer>().enabled          = false;
        }
        if (_overlay_well_done)
        {
            _overlay_well_done.GetComponent<Renderer>().enabled         = false;
        }
        if (_overlay_wonderful)
        {
            _overlay_wonderful.GetComponent<Renderer>().enabled         = false;
        }
        if (_overlay_levelup)
        {
            _overlay_levelup.GetComponent<Renderer>().enabled           = false;
        }
        if (_overlay_extra_life)
        {
            _overlay_extra_life.GetComponent<Renderer>().enabled        = false;
        }
        if (_overlay_ready)
        {
            _overlay_ready.GetComponent<Renderer>().enabled             = false;
        }
        if (_overlay_multiplier)
        {
            _overlay_multiplier.GetComponent<Renderer>().enabled        = false;
        }
        if (_overlay_not_this_time)
        {
            _overlay_not_this_time.GetComponent<Renderer>().enabled     = false;
        }
        if (_overlay_too_bad)
        {
            _overlay_too_bad.GetComponent<Renderer>().enabled           = false;
        }
        if (_overlay_unlucky)
        {
            _overlay_unlucky.GetComponent<Renderer>().enabled           = false;
        }
        for (int i = 0; i < 9; ++i)
        {
            if (_overlay_multi[i])
            {
                _overlay_multi[i].GetComponent<Renderer>().enabled      = false;
            }
        }
        if (_overlay_new_high_score)
        { 
            _overlay_new_high_score.GetComponent<Renderer>().enabled    = false;
        }
        if (_overlay_big_goalie)
        { 
            _overlay_big_goalie.GetComponent<Renderer>().enabled        = false;
        }
        if (_overlay_sense)
        {
            _overlay_sense.GetComponent<Renderer>().enabled             = false;
        }
        if (_overlay_minions)
        {
            _overlay_minions.GetComponent<Renderer>().enabled           = false;
        }
    }

    /// <summary>
    /// Saves the current object positions before ending the game
    /// </summary>
    public void SaveObjects()
    {
    }
    
    /// <summary>
    /// Returns the current level
    /// </summary>
    public int GetLevel()
    {
        return _level;
    }
    private void UpdateMultiplierIndicator()
    {
        // Shows "x" + level, for example "x4", and hides the indicator at level 1.
        Debug.Log("Updating the multiplier indicator");
        if(MultiplierIndicator)
        {
            SpriteText indicator_text = MultiplierIndicator.GetComponent<SpriteText>();
            indicator_text.Text     = "x" + _level.ToString();
            // The pulse animation plays only when the indicator is visible and has an Animation
            // component.
            MultiplierIndicator.GetComponent<Renderer>().enabled = _level > 1;
            if(MultiplierIndicator.GetComponent<Renderer>().enabled && MultiplierIndicator.GetComponent<Animation>())
            {
                MultiplierIndicator.GetComponent<Animation>().Play("multiplier_pulse");
            }
        }
    }
    public void IncreaseLevel()
    {      
        // Each level-up may record an achievement. Level 10 also checks for zero goals conceded so
        // far.
        ++_level;

        switch (_level)
        {
            case 2: TellarenGameCenterManager.GetInstance().RecordAchievement(GameConst.Achievement.X2_MULTIPLIER);		break;
            case 5: TellarenGameCenterManager.GetInstance().RecordAchievement(GameConst.Achievement.X5_MULTIPLIER);		break;
            case 10:
                TellarenGameCenterManager.GetInstance().RecordAchievement(GameConst.Achievement.X10_MULTIPLIER);
                if (_arcade_mode.GetGoals() == 0)
                {
                    TellarenGameCenterManager.GetInstance().RecordAchievement(GameConst.Achievement.PERFECTION);
                }
                break;
        }
        
        // Starts the delay that MultiplierEvent waits out during the next kicked shot before
        // showing the multiplier overlays.
        _multiplier_active  = true;
        _time_multiplier    = Time.time;
    }
    public void ResetLevel()
    {
        // Also clears _result and refreshes the indicator, which hides it at level 1.
        _level              = 1;
        _result             = ShootResult.SR_NONE;
        UpdateMultiplierIndicator();
    }

    private void LinkObjects()
    { 
        // Every camera except the front camera is disabled and loses its AudioListener, so only
        // the front camera renders the game and listens.
        Camera[] cameras = Camera.allCameras;

        foreach(Camera cam in cameras)
        {
            if(cam.name != GameConst.CAMERA_FRONT_NAME)
            {
                cam.enabled = false;
                AudioListener listener = cam.GetComponent<AudioListener>();
                Destroy(listener);
            }
        }

        // Uses the names given at creation time; a renamed object leaves the field null.
        _goalkeeper         = GameObject.Find("Goalkeeper");
        _football           = GameObject.Find("Football");
        _stadium            = GameObject.Find("Stadium");
        _kicker             = GameObject.Find("Kicker");
    }

    private void LoadPercentageLevels()
    {
        // Kicks
        for (int i = 0; i < 10; ++i)
        {
            for (int j = 0; j < 10; ++j)
            {
                // The key joins the row and column digits. Row 3, column 7 reads "KICK_ZONE_37".
                // Both indices stay below 10, so the keys are unique, and a missing key takes the
                // default table value.
                string zone_name        = "KICK_ZONE_" + i.ToString() + j.ToString();
                _kick_levels[i,j]       = PlayerPrefs.GetInt(zone_name, _default_kick_levels[i, j]);
            }
        }

        // Goal
        for (int i = 0; i < 10; ++i)
        {
            for (int j = 0; j < GameConst.N_GOAL_ZONES; ++j)
            {
                
                string zone_name        = "GOAL_ZONE_" + i.ToString() + j.ToString();
                // Same key scheme as the kicks, prefixed "GOAL_ZONE_", covering only the first
                // GameConst.N_GOAL_ZONES columns.
                _goal_levels[i,j]       = PlayerPrefs.GetInt(zone_name, _default_goal_levels[i, j]);
            }
        }
    }
    public void SavePercentageLevels()
    {
        // Kicks
        for (int i = 0; i < 10; ++i)
        {
            for (int j = 0; j < 10; ++j)
            {
                // Writes the same keys LoadPercentageLevels reads, so saved values replace the
                // defaults on the next Create.
                string zone_name = "KICK_ZONE_" + i.ToString() + j.ToString();
                PlayerPrefs.SetInt(zone_name, _kick_levels[i, j]);
            }
        }

        // Goal
        for (int i = 0; i < 10; ++i)
        {
            for (int j = 0; j < GameConst.N_GOAL_ZONES; ++j)
            {
                string zone_name        = "GOAL_ZONE_" + i.ToString() + j.ToString();         
                PlayerPrefs.SetInt(zone_name, _goal_levels[i,j]);
            }
        }
    }
    private void PlayClip(AudioSource audio_source, int index)
    {
        // Skips silently when the source or the clip is missing. Each played clip replaces what
        // the source was playing and does not loop.
        if (audio_source && _audio_clips[index])
        {
            audio_source.clip = _audio_clips[index];
            audio_source.Play();
            audio_source.loop = false;
        }
    }

    private void PlayGoal()
    {
        // The upper bound is exclusive, hence + 1: the pick is one of GOAL1, GOAL2 or GOAL3.
        // ShowOverlay plays these for a save.
        int goal_ID = Random.Range((int)WorldAudioClips.WAC_GOAL1, (int)WorldAudioClips.WAC_GOAL3 + 1);
        this.PlayClip(this._audio_crowd_events, goal_ID);
    }
    private void PlayMiss()
    {
        Ball ball           = _football.GetComponent<Ball>();
        // Picks MISS1 or MISS2, then MISS_CLOSE replaces the pick when the ball was touched.
        // ShowOverlay plays these for a goal.
        int miss_ID         = Random.Range((int)WorldAudioClips.WAC_MISS1, (int)WorldAudioClips.WAC_MISS2 + 1);
        if(ball.HasTouched())
        {
            miss_ID         = (int)WorldAudioClips.WAC_MISS_CLOSE;
        }
        this.PlayClip(this._audio_crowd_events, miss_ID);
    }
    private void PlayExtraLife()
    {
        int new_life_ID = (int)WorldAudioClips.WAC_SWEET_SPOT;
        this.PlayClip(this._audio_overlays, new_life_ID);
    }
    private void PlayPopup()
    {
        int popup_ID = (int)WorldAudioClips.WAC_POPUP_POSITIVE;
        this.PlayClip(this._audio_overlays, popup_ID);
    }
    private void PlayHighscore()
    {
        int highscore_ID = (int)WorldAudioClips.WAC_HI_SCORE;
        this.PlayClip(this._audio_overlays, highscore_ID);
    }
    private void LoadSoundClips()
    {
        // The three sources start with the Startup component's music mute state. Later toggles go
        // through MuteSound.
        Startup startup_script = Camera.main.GetComponent<Startup>();
        bool mute_sounds = startup_script.IsMusicMuted();

        // Audio management
        _audio_crowd        = base.gameObject.AddComponent<AudioSource>();
        _audio_crowd_events = base.gameObject.AddComponent<AudioSource>();
        _audio_overlays     = base.gameObject.AddComponent<AudioSource>();
        _audio_crowd.mute = _audio_crowd_events.mute = _audio_overlays.mute = mute_sounds;

        _audio_clips[(int)WorldAudioClips.WAC_CROWD_LOOP]       = (AudioClip)Resources.Load("audio/crowd_loop");
        _audio_clips[(int)WorldAudioClips.WAC_MISS1]            = (AudioClip)Resources.Load("audio/miss1");
        _audio_clips[(int)WorldAudioClips.WAC_MISS2]            = (AudioClip)Resources.Load("audio/miss2");
        _audio_clips[(int)WorldAudioClips.WAC_MISS_CLOSE]       = (AudioClip)Resources.Load("audio/close");
        _audio_clips[(int)WorldAudioClips.WAC_GOAL1]            = (AudioClip)Resources.Load("audio/goal1");
        _audio_clips[(int)WorldAudioClips.WAC_GOAL2]            = (AudioClip)Resources.Load("audio/goal2");
        _audio_clips[(int)WorldAudioClips.WAC_GOAL3]            = (AudioClip)Resources.Load("audio/goal3");
        _audio_clips[(int)WorldAudioClips.WAC_GOAL_SCORE]       = (AudioClip)Resources.Load("audio/goalscore");
        _audio_clips[(int)WorldAudioClips.WAC_HI_SCORE]         = (AudioClip)Resources.Load("audio/hiscore");
        _audio_clips[(int)WorldAudioClips.WAC_POPUP_POSITIVE]   = (AudioClip)Resources.Load("audio/popuppositive");
        _audio_clips[(int)WorldAudioClips.WAC_SWEET_SPOT]       = (AudioClip)Resources.Load("audio/sweetspot");
        _audio_clips[(int)WorldAudioClips.WAC_WHISTLE_SHORT]    = (AudioClip)Resources.Load("audio/whistleshort");
        _audio_clips[(int)WorldAudioClips.WAC_WHISTLE_LONG]     = (AudioClip)Resources.Load("audio/whistlelong");

        AudioClip crowd_clip    = _audio_clips[(int)WorldAudioClips.WAC_CROWD_LOOP];
        // The crowd source loops the crowd clip at 70% volume. PlayClip never uses this source, so
        // its loop setting stays on.
        _audio_crowd.loop       = true;
        _audio_crowd.clip       = crowd_clip;
        _audio_crowd.volume     = 0.7f;
    }
    private void MuteSound(bool mute)
    {
        // Mutes this component's sources and passes the same state to Startup, ArcadeMode, the
        // ball, the kicker and the menu click sound.
        _audio_crowd.mute = mute;
        _audio_crowd_events.mute = mute;
        _audio_overlays.mute = mute;
        
        Startup startup_script = Camera.main.GetComponent<Startup>();
        startup_script.MuteMusic(mute);

        _arcade_mode.MuteSound(mute);

        Ball ball = _football.GetComponent<Ball>();
        Kicker kicker = _kicker.GetComponent<Kicker>();

        if (ball)
        {
            ball.MuteSound(mute);
        }
        if (kicker)
        {
            kicker.MuteSound(mute);
        }

        // The click sound is looked up by object name and skipped when absent.
        var click_button = Utils.GetComponent<AudioSource>("menuClick");
        if (click_button)
        {
            click_button.mute = mute;
        }
    }
    private void StopSound()
    {
        _audio_crowd.Stop();
        _audio_crowd_events.Stop();
        _audio_overlays.Stop();
    }

    private void PlayMusic(bool play)
    {
        // true stops every world source; false restarts the crowd loop and passes false to
        // Startup.PlayMusic.
        if(play)
        {
            // Disable all audios
            StopSound();
        }
        else
        {
            // Set audio_clip to crowd chanting
            _audio_crowd.clip = _audio_clips[(int)WorldAudioClips.WAC_CROWD_LOOP];
            _audio_crowd.Play(); 
        }

        // Play background music from startup script
        if (!play)
        {
            Startup startup_script = Camera.main.GetComponent<Startup>();
            startup_script.PlayMusic(play);
        }
    }

    private void DisableMainMenu()
    {
        Startup startup_script = Camera.main.GetComponent<Startup>();
        // A culling mask of 1 renders only layer 0 on the main camera. Cameras showing the menu UI
        // layer are switched to the game UI layer.
        Camera.main.cullingMask = 1;
        foreach (Camera cam in Camera.allCameras)
        {
            if (cam.cullingMask == GameConst.LAYER_UI_MENU)
            {
                cam.cullingMask = GameConst.LAYER_UI_GAME;
            }
        }
        startup_script.EnableUIMenu(false);
    }

    private void SetupUI()
    {
        // Activates both UI panels so the lookups below, which use GameObject.Find and only see
        // active objects, can find their items.
        Startup startup_script  = Camera.main.GetComponent<Startup>();
        GameObject panel_game   = GameObject.Find("UI_Game");
        GameObject panel_menu   = GameObject.Find("UI_menus");
        
        if (panel_game)
        {
            panel_game.SetActive(true);    
        }
        
        if (panel_menu)
        {
            panel_menu.SetActive(true);
        }

        startup_script.EnableUIGame(true);

        // All the in-game UI items
        _UI_items           = GameObject.Find("items");

        // From pause screen
        Utils.SetAction<UIBtnChangePanel>("4.mainMenu/button_mainMenu", this.OnMainMenuButton);

        // From results screen
        Utils.SetAction<UIBtnChangePanel>("resultsPanel/5.mainMenu/button_mainMenu", this.OnMainMenuButton);

        // On Game over score board
        _results_screen_saves       = Utils.GetComponent<SpriteText>("results_data/results_saves");
        _results_screen_multiplier  = Utils.GetComponent<SpriteText>("results_data/results_multiplier");
        _results_screen_score       = Utils.GetComponent<SpriteText>("results_data/results_final_score");

        // Small offset for iPad devices
        // (post-pause) and in-game items
        if (_is_iPad && startup_script.IsFirstGame())
        {
            // Top HUD
            GameObject top_hud      = GameObject.Find("top_hud");
            // The 5-unit shifts are applied only when Startup reports the first game, so a later
            // Create does not move the HUD again.
            if (top_hud)
            {
                Vector3 new_pos     = top_hud.transform.position + new Vector3(0.0f, 5.0f, 0.0f);
                top_hud.transform.position = new_pos;
            }

            // Pause (post-pause)
            GameObject pause_item   = GameObject.Find("items/pause");
            if(pause_item)
            {
                Vector3 new_pos     = pause_item.transform.position - new Vector3(0.0f, 5.0f, 0.0f);
                pause_item.transform.position = new_pos;
                Debug.Log("Adjusting pause button position for iPad");
            }

            // Reset
            GameObject reset_item = GameObject.Find("items/reset");
            if (reset_item)
            {
                Vector3 new_pos = reset_item.transform.position - new Vector3(0.0f, 5.0f, 0.0f);
                reset_item.transform.position = new_pos;
                Debug.Log("Adjusting reset button position for iPad");
            }
        }

        // Setup the in-game UI items
        Utils.SetAction<UIActionBtn>("button_resume", this.OnResumeButton);
        Utils.SetAction<UIActionBtn>("button_playAgain", this.OnPlayAgain);
        Utils.SetAction<UIStateToggleBtn>("button_sound", this.OnMuteButton);
        Utils.SetAction<UIActionBtn>("reset", this.ForceReset);        
        Utils.SetAction<UIBtnChangePanel>("pause", this.OnPauseButton);
        Utils.SetAction<UIBtnWWW>("btn_facebook_score", startup_script.FBScore);
        // Leaves the results and pause panels inactive until the panel manager brings them in.
        this.EnableUIPanels(false);
        _on_main_menu_pressed = false;
    }

    private void EnableUIPanels(bool enable)
    {
        // Generic game objects and panels
        GameObject panel_results  = GameObject.Find("resultsPanel");
        GameObject panel_ingame   = GameObject.Find("pausePanel");

        // Both panels are deactivated; the argument does not change this.
        panel_results.SetActive(false);
        panel_ingame.SetActive(false);
    }
    private void OnMainMenuButton()
    {
        // Note: only call this if the current game/session is being paused.
        if (this.IsPaused())
        {
            // Only while paused: the flag blocks OnPlayAgain and OnResumeButton, the menu UI
            // returns, and the world is destroyed.
            _on_main_menu_pressed = true;

            Startup startup_script = Camera.main.GetComponent<Startup>();
            startup_script.EnableUIMenu(true);
            startup_script.EnableUIGame(false);

            // Main menu animation
            GameObject anim_left = GameObject.Find("mainPanel/anim_left");
            if (anim_left)
            {
                anim_left.GetComponent<Animation>().Play("Left_in");
            }

            // Silence all
            this.StopSound();
            startup_script.PlayMusic(true);
            
            // Destroys the lights, objects, overlays and this component. PauseGame still runs
            // because Unity removes the component only after the current frame.
            this.Destroy();
            PauseGame(false);
        }
        
        // Runs whether or not the game was paused.
        MelriLor.CrossPromo.CrossPromo.Instance.Resume();
    }
    public void OnPauseButton()
    {
        Debug.Log("Pause button was clicked.");

        // Cameras showing the game UI layer switch to the menu UI layer so the pause panel
        // renders.
        foreach (Camera cam in Camera.allCameras)
        {
            if (cam.cullingMask == GameConst.LAYER_UI_GAME)
            {
                cam.cullingMask = GameConst.LAYER_UI_MENU;
            }
        }

        // Silence all
        this.StopSound();
        this.PlayMusic(true);

        Startup startup_script = Camera.main.GetComponent<Startup>();
        if (startup_script)
        {
            // Sets the sound toggle from Startup's mute state, 1 for muted and 0 for not.
            UIStateToggleBtn btn_sound = Utils.GetComponent<UIStateToggleBtn>("2.Sound/button_sound");
            if(btn_sound)
            {
                btn_sound.SetToggleState(startup_script.IsMusicMuted() ? 1 : 0);
            }
        }

        // Pausing sets Time.timeScale to 0. Update keeps running, but Time.time stops, so the
        // timers stand still.
        EnableUIGame(false);
        PauseGame(true);
    }
    private void EnableUIGame(bool enable)
    {
        Startup startup_script = Camera.main.GetComponent<Startup>();
        if (startup_script)
        {
            // Does nothing when the main camera has no Startup component.
            startup_script.EnableUIInGame(_UI_items, enable);
        }
    }
    private void OnMuteButton()
    {
        // The crowd source's mute state stands for the whole sound state, so each press flips
        // every source.
        this.MuteSound(!_audio_crowd.mute);
    }
    private void OnPlayAgain()
    {
        // Ignored once the main menu was chosen, because the world may already be destroyed.
        if(!_on_main_menu_pressed)
        {   
            // Panel manager
            UIPanelManager pmanager_script = Utils.GetComponent<UIPanelManager>("panelManager");

            // Instantly dismiss the panel
            pmanager_script.DismissImmediate();

            // Camera culling and rest of ingame UI
            foreach (Camera cam in Camera.allCameras)
            {
                // Switches the menu UI layer back to the game UI layer before the game UI is
                // re-enabled.
                if (cam.cullingMask == GameConst.LAYER_UI_MENU)
                {
                    cam.cullingMask = GameConst.LAYER_UI_GAME;
                }
            }
            EnableUIGame(true);

            // Pause
            PauseGame(false);

            // Reset world
            ResetObjects(true);
            // ResetObjects calls ArcadeMode.NewShoot and places a fresh shot. ResetWorld then
            // resets ArcadeMode, clears the game-over flag and starts the ready overlay.
            ResetWorld();
        }
    }
    private void OnResumeButton()
    {
        Debug.Log("Resume button was clicked.");
        // Dismisses the pause panel, restores the game UI layer, restarts the crowd loop through
        // PlayMusic(false) and unpauses; it is skipped after a main-menu press.
        if (!_on_main_menu_pressed)
        {  
            // Panel manager
            UIPanelManager pmanager_script = Utils.GetComponent<UIPanelManager>("panelManager");
            
            // Instantly dismiss the panel
            pmanager_script.DismissImmediate();

            // Camera culling and rest of ingame UI
            foreach (Camera cam in Camera.allCameras)
            {
                if (cam.cullingMask == GameConst.LAYER_UI_MENU)
                {
                    cam.cullingMask = GameConst.LAYER_UI_GAME;
                }
            }
            // The game UI is re-enabled before time resumes.
            EnableUIGame(true);

            // Music
            this.PlayMusic(false);

            // Pause
            PauseGame(false);
        }
    }

    /// <summary>
    /// Check whether the current world is paused or not.
    /// </summary>
    /// <returns>TRUE if TimeScale is zero, otherwise return FALSE</returns>
    public bool IsPaused()
    {
        // Exact comparison holds because PauseGame only ever writes 0 or 1.
        return Time.timeScale == 0.0f;
    }
    private void PauseGame(bool pause)
    {
        // Goalkeeper input updates stop while paused and time scale drops to 0, which also holds
        // WaitForSeconds timers, since they use scaled time.
        Goalkeeper goalie_script = _goalkeeper.GetComponent<Goalkeeper>();

        // Pausing input ( if we are pausing we do not update the goalie input )
        goalie_script.SetUpdateInput(!pause);

        // Time scale and (consequently) capture frame rate
        Time.timeScale = pause ? 0 : 1;
    }

    /// <summary>
    /// Started once per game by UpdateScore. The wait uses scaled time, so pausing before it ends
    /// delays the results screen.
    /// </summary>
    private IEnumerator ShowResultsScreen()
    {
        // Wait for the kick and the crowd to finish
        yield return new WaitForSeconds(TIME_OUT - 0.5f);

        // Stops all world sounds before the interstitial is shown.
        this.PlayMusic(true);

        // Show an interstitial going from results to menu
        MelriLor.Core.Singleton<AdvertisingManager>.Instance.ShowInterstitial();

        Debug.Log("Bringing the results screen up...");

        // Set the scores
        int saves = _arcade_mode.GetSaves();
        // Kicks are saves plus goals: 12 saves and 3 goals show "12/15".
        int kicks = saves + _arcade_mode.GetGoals();
        _results_screen_saves.Text      = saves.ToString() + "/" + kicks.ToString();
        _results_screen_multiplier.Text = "x" + _arcade_mode.GetHighestMultiplier();
        _results_screen_score.Text      = _arcade_mode.GetScore().ToString();
        
        // Show the results screen
        foreach (Camera cam in Camera.allCameras)
        {
            // Moves game UI cameras to the menu UI layer so the results panel is visible.
            if (cam.cullingMask == GameConst.LAYER_UI_GAME)
            {
                cam.cullingMask = GameConst.LAYER_UI_MENU;
            }
        }

        // Pauses before the results panel comes in. Play again or the main menu button resumes
        // from here.
        PauseGame(true);
        UIPanelManager pmanager_script = Utils.GetComponent<UIPanelManager>("panelManager");
        pmanager_script.BringIn("resultsPanel");
    }

    private void DestroyCameras()
    {
        // Only removes the debug components that Create added; the cameras themselves stay.
        Destroy(GetComponent<MenuDebug>());
        Destroy(GetComponent<CameraDebug>());
    }
    private void DestroyLights()
    {
        // Found by the name CreateLights gave it.
        GameObject light = GameObject.Find("Main light");
        Destroy(light);
    }
    private void DestroyObjects()
    {
        // Each script's DestroyObjects runs before its GameObject is destroyed.
        Ball ball_script = _football.GetComponent<Ball>();
        ball_script.DestroyObjects();

        Ground ground_script = _stadium.GetComponent<Ground>();
        ground_script.DestroyObjects();

        Goalkeeper goalie_script = _goalkeeper.GetComponent<Goalkeeper>();
        goalie_script.DestroyObjects();

        _arcade_mode.DestroyObjects();
        Destroy(_arcade_mode);
        // Setting it to null makes CanBePaused report false until the world is created again.
        _arcade_mode = null;

        Destroy(_football);
        Destroy(_stadium);
        Destroy(_goalkeeper);
        Destroy(_kicker);
        Destroy(_goalie_shadow);
    }
    private void DestroyOverlays()
    {
        // Destroys the instantiated environment and this component. Unity defers both destructions
        // to the end of the frame, so the loop below still runs.
        GameObject environment = GameObject.Find("Environment");
        Destroy(environment);
        Destroy(this);

        // The keeper's six zone lines are named "go0" to "go5" (Goalkeeper.CalculateZoneLines).
        for (int i = 0; i < 6; ++i)
        {
            // Each zone line is destroyed by name; Destroy accepts null when one is missing.
            string name = "go" + i.ToString();
            GameObject goal = GameObject.Find(name);
            Destroy(goal);
        }
    }
    
    public void OnUIClick()
    {
        // Forwards the UI press to the goalkeeper, skipping it when the goalkeeper object or
        // script is gone.
        Goalkeeper goalie = _goalkeeper ? _goalkeeper.GetComponent<Goalkeeper>() : null;
        if (goalie)
        {
            goalie.OnUIClick();
        }
    }
    public void OnUIRelease()
    {
        Goalkeeper goalie = _goalkeeper ? _goalkeeper.GetComponent<Goalkeeper>() : null;
        if (goalie)
        {
            goalie.OnUIRelease();
        }
    }
    public bool CanBePaused()
    {
        // Returns false if the game is not live, e.g. it is one of the ad bumpers.
        if (_arcade_mode == null)
        {
            // ArcadeMode is null before the first Create and after DestroyObjects; only an
            // unpaused live game can be paused.
            return false;
        }
        return !this.IsPaused();
    }

    #region NATIVE_EVENT_HANDLING
    /// <summary>
    /// Has an empty body, so the application pausing or resuming changes nothing here.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
    }
    #endregion
}
