/*
 * Runs the arcade mode of a goalkeeping game: after each shot it updates saves, goals, lives,
 * score and level, and it drives three power-up slots (goal sense, big goalie, minions) shown in
 * the HUD. CheckLevels is the per-shot entry point; it reads World._result, first expires timed
 * power-ups through UpdatePowerups, then advances the HUD pie through UpdateUIPowerups, then
 * awards lives, score and levels. When a slot's pie fills, Update calls PowerupReady to enable
 * that slot's button; a tap (OnPowerup1-3) marks the slot active and queues it in _start_powerups,
 * and NewShoot applies queued power-ups at the start of the next kick. Start must run before the
 * other methods, because it finds the HUD overlays and spawns the minion points they all use.
 */
using System;
using MelriLor.Core;
using UnityEngine;

public class ArcadeMode : MonoBehaviour
{
    /// <summary>
    /// Values 1 to 3 map to HUD slots 0 to 2 by subtracting one (GOAL_SENSE-1 = 0, BIG_GOALIE-1 =
    /// 1, MINIONS-1 = 2), which is how _active_powerups is indexed throughout.
    /// </summary>
    public enum AMPowerups
    {
        POWERUP_NONE,
        POWERUP_GOAL_SENSE,
        POWERUP_BIG_GOALIE,
        POWERUP_MINIONS,
        POWERUP_DO_OVER,
        POWERUP_MAGIC_NET,
        POWERUP_BALL_TIME,
        POWERUP_MAX
    }

    /// <summary>
    /// Indexes the second dimension of _powerup_overlays and matches _UIPPName_Table entry by
    /// entry; UIPP_MAX (4) sizes both.
    /// </summary>
    enum UIPowerupPhases
    {
        UIPP_PIE,
        UIPP_BUTTON,
        UIPP_ACTIVE,
        UIPP_SPARKLE,
        UIPP_MAX
    }

    /// <summary>
    /// Per-frame step used by UpdateScale, so a scale gap of 0.5 takes about 50 frames to close.
    /// </summary>
    private const float GOALIE_SCALE_INCREMENT = 0.01f;
    private World _world;
    private Ball _ball;
    /// <summary>
    /// Consecutive saves since the last goal; the modulo checks for power-ups, level-ups and extra
    /// lives all read it.
    /// </summary>
    private int _saves_row;
    private int _lives;
    private GameObject _game_over_overlay;
    private GameObject _minions;
    private float _time_out;
    private int _saves;
    private int _goals;
    private int _num_powerups_used;
    /// <summary>
    /// Copy of the score kept only while no power-up has been used, checked against THE_HARD_WAY in
    /// EndOfGame.
    /// </summary>
    private int _score_before_powerups;
    private int _current_score;
    /// <summary>
    /// Target scale of the goalkeeper; _current_scale moves toward it while _update_scale is set.
    /// </summary>
    private float _scale_factor;
    private float _current_scale;
    private bool _update_scale;
    private Defender[] _defenders;
    /// <summary>
    /// Number of valid entries in _defenders; DeleteDefenders sets it to zero without releasing the
    /// array.
    /// </summary>
    private int n_defenders;
    private int _highest_multiplier;
    private int _extra_lives_earned;
    /// <summary>
    /// HUD slot whose pie is currently filling, in the range 0 to 2.
    /// </summary>
    private int _current_pu_index;
    /// <summary>
    /// Saves counted toward filling the current pie; wraps at _saves_power_up.
    /// </summary>
    private int _current_pu_phase;
    /// <summary>
    /// Set by UpdateUIPowerups so the next Update calls PowerupReady once.
    /// </summary>
    private bool _check_ready;
    private bool _high_score;
    private bool _high_score_checked;
    /// <summary>
    /// Kicks since NewShoot last applied a power-up; UpdatePowerups compares it with the duration
    /// fields.
    /// </summary>
    private int _kicks_powerup_active;
    /// <summary>
    /// Set by ResetPowerups; Reset clears it again after calling ResetPowerups.
    /// </summary>
    private bool _reset_minions;

    /// <summary>
    /// Tunables exposed to the inspector, but Start overwrites all five.
    /// </summary>
    public int _saves_power_up;
    public int _saves_level_up;
    public int _saves_extra_life;
    public int _duration_goalie_sense;
    public int _duration_big_goalie;

    private AudioSource _audio_powerups;
    private AudioClip _audio_clip;

    /// <summary>
    /// Three slots by four phases of HUD objects, filled in PowerupsSetup from "1.powerup" to
    /// "3.powerup".
    /// </summary>
    private GameObject[,] _powerup_overlays = new GameObject[3, (int)UIPowerupPhases.UIPP_MAX];
    private bool[] _active_powerups = new bool[3];
    private string[] _UIPPName_Table = new string[] { "hud_pie", "powerup_btn_anim", "active_ring", "sparkle" };

    /// <summary>
    /// Per-slot queue: ActivatePowerup writes a slot, NewShoot applies and clears it, and the
    /// Reset* methods skip expiry while a slot still holds the same power-up.
    /// </summary>
    private AMPowerups[] _start_powerups = new AMPowerups[3];


    void Start()
    {
        _ball = Utils.GetComponent<Ball>("Football");
        _world = Camera.main.GetComponent<World>();

        // PowerupsSetup must come before Reset, because Reset reaches IsPowerupAvailable and
        // ResetUIPowerup, which read _powerup_overlays.
        PowerupsSetup();

        Reset();

        n_defenders = 0;

        _current_pu_index = 0;

        _saves_level_up = GameConst.SAVES_TO_LEVEL_UP;
        _saves_power_up = GameConst.SAVES_TO_POWER_UP;
        _saves_extra_life = GameConst.SAVES_TO_EXTRA_LIFE;
        // With UpdatePowerups, goal sense lasts two shots and big goalie three.
        _duration_goalie_sense = 2;
        _duration_big_goalie = 3;

        _kicks_powerup_active = 0;
        UpdateScore(true);
        Debug.Log("Reseting score and high score to 0");
    }

    private void PowerupsSetup()
    {
        // The Startup component on the main camera supplies the initial mute state.
        Startup startup = Camera.main.GetComponent<Startup>();

        _audio_powerups = gameObject.AddComponent<AudioSource>();
        _audio_powerups.mute = startup.IsMusicMuted();
        if (_audio_powerups)
        {
            _audio_powerups.playOnAwake = false;
            _audio_clip = (AudioClip)Resources.Load("audio/popuppositive");
            _audio_powerups.clip = _audio_clip;
            _audio_powerups.volume = 1.0f;
        }

        // The prefab's children act as spawn points; their renderers are hidden so they never show
        // in play.
        _minions = (GameObject)Instantiate(Resources.Load("Prefabs/Minions"));
        // The name must be set before the loop, since GameObject.Find looks up paths starting with
        // "Minions/".
        _minions.name = "Minions";
        n_defenders = 0;

        for (int i = 0; i < _minions.transform.childCount; i++)
        {
            // Assumes children named Point1 to PointN, one per child.
            string it = "Minions/Point" + (i + 1).ToString();
            GameObject minion = GameObject.Find(it);
            minion.GetComponent<Renderer>().enabled = false;
        }

        // Disable the powerups overlays
        for (int i = 0; i < (int)UIPowerupPhases.UIPP_MAX; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                // For example j = 0, i = 1 gives "1.powerup/powerup_btn_anim".
                string upp = j + 1 + ".powerup/" + _UIPPName_Table[i];
                _powerup_overlays[j, i] = GameObject.Find(upp);
                _powerup_overlays[j, i].GetComponent<Renderer>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Resets ball and world, then picks the first slot that is active or has its button enabled as
    /// the current slot, falling back to 0; with only slot 1 ready, the index becomes 1.
    /// </summary>
    private void ResetLevel()
    {
        _ball.ResetLevel();
        _world.ResetLevel();

        _current_pu_index = 0;
        _current_pu_phase = 0;
        for (int i = 0; i < 3; i++)
        {
            if (IsPowerupAvailable(i))
            {
                _current_pu_index = i;
                return;
            }
        }
    }

    /// <summary>
    /// Applies each queued power-up and clears its slot; the kick counter restarts at 1 only if at
    /// least one was queued, so an empty queue leaves running durations untouched.
    /// </summary>
    public void NewShoot()
    {
        AMPowerups apm = ArcadeMode.AMPowerups.POWERUP_NONE;

        for (int i = 0; i < 3; i++)
        {
            apm = _start_powerups[i];
            if (apm != ArcadeMode.AMPowerups.POWERUP_NONE)
            {
                SetPowerup(apm);
                _start_powerups[i] = ArcadeMode.AMPowerups.POWERUP_NONE;
                _kicks_powerup_active = 1;
            }
        }
    }

    public void Reset()
    {
        // ResetPowerups sets _reset_minions, which is cleared further down.
        ResetLevel();
        ResetPowerups();

        _saves_row = 0;
        _lives = GameConst.INITIAL_LIVES;
        UpdateLives();
        _goals = 0;
        _saves = 0;
        _saves_row = 0;
        _num_powerups_used = 0;
        _score_before_powerups = 0;
        _current_score = 0;
        _scale_factor = 0.0f;
        _current_scale = 1.0f;
        _update_scale = _high_score = _high_score_checked = false;
        _current_pu_phase = 0;
        _check_ready = false;
        _reset_minions = false;
        _highest_multiplier = 1;
        _extra_lives_earned = 0;

        // Passing false keeps _high_score false for the new game.
        UpdateScore(false);
        for (int i = 0; i < 3; ++i)
        {
            _active_powerups[i] = false;
            _start_powerups[i] = ArcadeMode.AMPowerups.POWERUP_NONE;
        }
    }

    public bool IsGameOver()
    {
        return _lives <= 0;
    }

    /// <summary>
    /// _time_out counts down from the value EndOfGame sets; a double tap with two or more fingers
    /// refreshes the score labels.
    /// </summary>
    void Update()
    {
        _time_out -= Time.deltaTime;

        if (Input.touchCount > 1)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.tapCount > 1)
            {
                UpdateScore(false);
            }
        }

        UpdateScale();

        if (_check_ready)
        {
            PowerupReady();
        }
    }

    /// <summary>
    /// Moves the goalkeeper scale one increment per frame toward the target and snaps once within
    /// 0.01; for example 1.005 toward 1.0 snaps at once and stops updating.
    /// </summary>
    private void UpdateScale()
    {
        if (_update_scale)
        {
            if (Mathf.Abs(_current_scale - _scale_factor) < GOALIE_SCALE_INCREMENT)
            {
                _current_scale = _scale_factor;
                _update_scale = false;
            }
            else
            {
                if (_scale_factor > _current_scale)
                    _current_scale += GOALIE_SCALE_INCREMENT;
                else
                    _current_scale -= GOALIE_SCALE_INCREMENT;
            }
            GameObject goalie = GameObject.Find("Goalkeeper");
            goalie.transform.localScale = Vector3.one * _current_scale;
        }
    }

    public int GetLives()
    {
        return _lives;
    }

    public int GetSaves()
    {   
        return _saves;
    }

    public int GetGoals()
    {
        return _goals;
    }

    public int GetScore()
    {
        return _current_score;
    }

    public int GetHighestMultiplier()
    {
        return _highest_multiplier;
    }

    /// <summary>
    /// Called once per shot result; returns true when no lives remain.
    /// </summary>
    public bool CheckLevels()
    {
        // Expiring power-ups first means a power-up that has run its course does not affect this
        // shot's bookkeeping.
        UpdatePowerups();

        switch (_world._result)
        {
            case World.ShootResult.SR_GOAL:
                {
                    // A goal costs a life and breaks the streak, so every modulo check restarts
                    // from zero.
                    _goals++;
                    _lives--;
                    _saves_row = 0;
                    UpdateUIPowerups();
                    ResetLevel();
                    break;
                }
            case World.ShootResult.SR_SAVE:
                {
                    _saves_row++;
                    _saves++;
                    TellarenGameCenterManager.GetInstance().IncrementTotalSaves();
                    UpdateUIPowerups();
                    // Runs after _saves_row has been incremented; with _saves_extra_life at 5, the
                    // fifth save in a row grants a life if fewer than 3 remain.
                    if (GainExtraLife() == true)
                    {
                        _lives++;
                        _extra_lives_earned++;
                        // Two lives after the increment means the player had come back from one.
                        if (_lives == 2)
                        {
                            TellarenGameCenterManager.GetInstance().RecordAchievement(GameConst.Achievement.BACK_IN_THE_GAME);
                        }
                    }
                    // The current level acts as a multiplier: at level 3 a save adds 3 points; a
                    // level-up happens below, so the save that triggers it still scores at the old
                    // level.
                    _current_score += _world.GetLevel();
                    if (_num_powerups_used == 0)
                    {
                        _score_before_powerups = _current_score;
                    }
                    // True on streaks of 3, 6, 9 and so on.
                    if (PowerupAvailable())
                    {
                        SelectPowerup();
                    }
                    // In the save branch the streak is at least 1, so a level-up happens on
                    // streaks that are multiples of _saves_level_up.
                    if (MustLevelUp())
                    {
                        _world.IncreaseLevel();
                        int level = _world.GetLevel();
                        if (level > _highest_multiplier)
                            _highest_multiplier = level;
                    }
                    break;
                }
        }

        UpdateScore(true);
        UpdateLives();

        return (_lives <= 0);
    }

    /// <summary>
    /// Sets _high_score when update is true and the score has reached the stored maximum, unless
    /// already reported; it also writes the maximum from TellarenGameCenterManager into PlayerPrefs
    /// while it exceeds the current score.
    /// </summary>
    private void UpdateScore(bool update)
    {
        int max_score = TellarenGameCenterManager.GetInstance().GetMaxScore();
 
        // For example a maximum of 20 and a score of 20, not yet checked, gives _high_score true,
        // which IsNewHighScore then reports once.
        if(update == true && _current_score >= max_score)
            _high_score = !_high_score_checked;
        else
            _high_score = false;

        Utils.SetLabel("Scoring/high_score/highScoreValue", max_score.ToString());
        Utils.SetLabel("Scoring/score/scoreValue", _current_score.ToString());

        if (max_score > _current_score)
        {
            string key_high_score_storage = TellarenGameCenterManager.GetInstance().GetStatStorageKey(TellarenGameCenterManager.Stats.HIGHEST_SCORE);
            PlayerPrefs.SetInt(key_high_score_storage, max_score);
            PlayerPrefs.Save();
            Debug.Log("Saving the max score according Game Center");
        }
        Debug.Log("Updating the high score");
    }

    /// <summary>
    /// Shows as many life icons as lives, hiding from lifelost1 upward: one life shows only
    /// lifelost3; the default case covers three or more and any negative count.
    /// </summary>
    private void UpdateLives()
    {
        GameObject life_intact1 = GameObject.Find("lifelost1");
        GameObject life_intact2 = GameObject.Find("lifelost2");
        GameObject life_intact3 = GameObject.Find("lifelost3");

        // Nothing changes if any icon is missing from the scene.
        if (life_intact1 && life_intact2 && life_intact3)
        {
            switch(_lives)
            {
                case 0:
                    {
                        life_intact1.GetComponent<Renderer>().enabled = false;
                        life_intact2.GetComponent<Renderer>().enabled = false;
                        life_intact3.GetComponent<Renderer>().enabled = false;
                    }
                    break;
                case 1:
                    {
                        life_intact1.GetComponent<Renderer>().enabled = false;
                        life_intact2.GetComponent<Renderer>().enabled = false;
                        life_intact3.GetComponent<Renderer>().enabled = true;
                    }
                    break;
                case 2:
                    {
                        life_intact1.GetComponent<Renderer>().enabled = false;
                        life_intact2.GetComponent<Renderer>().enabled = true;
                        life_intact3.GetComponent<Renderer>().enabled = true;
                    }
                    break;
                default:
                    {
                        life_intact1.GetComponent<Renderer>().enabled = true;
                        life_intact2.GetComponent<Renderer>().enabled = true;
                        life_intact3.GetComponent<Renderer>().enabled = true;
                    }
                    break;
            }
        }
    }

    private bool PowerupAvailable()
    {
        return (_saves_row % 3 == 0);
    }

    /// <summary>
    /// Start sets _saves_level_up from GameConst; it must be nonzero for the modulo.
    /// </summary>
    private bool MustLevelUp()
    {
        return (_saves_row % _saves_level_up == 0);
    }

    /// <summary>
    /// Reports a new high score at most once per game, until Reset clears _high_score_checked.
    /// </summary>
    public bool IsNewHighScore()
    {
        bool flag = false;
        if (_high_score_checked == false && _high_score == true)
        {
            flag = true;
            _high_score_checked = true;
        }
        return flag;
    }

    /// <summary>
    /// Predicts whether the next save grants a life, matching GainExtraLife after the increment:
    /// with a threshold of 5, a streak of 4 returns true.
    /// </summary>
    public bool CheckExtraLife()
    {
        return (_lives < 3) && ((_saves_row + 1) % _saves_extra_life == 0);
    }

    /// <summary>
    /// Caps lives at 3: at three lives no extra life is granted.
    /// </summary>
    private bool GainExtraLife()
    {
        return (_lives < 3) && ((_saves_row % _saves_extra_life) == 0);
    }

    /// <summary>
    /// Starts the end-of-game countdown, submits the score, records achievements and stats, then
    /// clears all power-ups.
    /// </summary>
    public void EndOfGame()
    {
        _time_out = GameConst.END_OF_GAME_TIME_OUT;

        TellarenGameCenterManager.GetInstance().SubmitScoreToReport(_current_score);

        // CHECK FOR ACHIEVEMENTS
        if (_score_before_powerups >= GameConst.THE_HARD_WAY_NUM_POINTS)
            TellarenGameCenterManager.GetInstance().RecordAchievement(GameConst.Achievement.THE_HARD_WAY);
        if (_goals >= GameConst.BUTTER_FINGERS_NUM_GOALS)
            TellarenGameCenterManager.GetInstance().RecordAchievement(GameConst.Achievement.BUTTER_FINGERS);
        if (_num_powerups_used >= GameConst.OH_SO_POWERFUL_NUM_POWERUPS)
            TellarenGameCenterManager.GetInstance().RecordAchievement(GameConst.Achievement.OH_SO_POWERFUL);

        TellarenGameCenterManager.GetInstance().UpdateLocalStats(_saves, _goals, _extra_lives_earned, _current_score, _highest_multiplier);
        ResetPowerups();
    }

    void OnGUI()
    {

    }

    public bool ShowTarget()
    {
        // Goal sense lives in slot 0.
        return IsPowerupActive((int)AMPowerups.POWERUP_GOAL_SENSE-1);
    }

    private void SelectPowerup()
    {
    }

    /// <summary>
    /// Applies one power-up effect; only goal sense, big goalie, minions and magic net change
    /// anything, and every call counts toward _num_powerups_used, which freezes
    /// _score_before_powerups.
    /// </summary>
    private void SetPowerup(AMPowerups powerup)
    {
        TellarenGameCenterManager.GetInstance().RecordPowerup(powerup);

        _num_powerups_used++;
        switch (powerup)
        {
            case ArcadeMode.AMPowerups.POWERUP_GOAL_SENSE:
                // ActivatePowerup queues slot 0 again, but NewShoot clears that slot right after
                // this call returns.
                ActivatePowerup(ArcadeMode.AMPowerups.POWERUP_GOAL_SENSE);
                break;
            case ArcadeMode.AMPowerups.POWERUP_BIG_GOALIE:
                SetBigGoalie(true);
                // SetBigGoalie only sets start and target scales; this flag makes UpdateScale
                // animate between them.
                _update_scale = true;
                break;
            case ArcadeMode.AMPowerups.POWERUP_DO_OVER:
                break;
            case ArcadeMode.AMPowerups.POWERUP_MINIONS:
                CreateDefenders();
                break;
            case ArcadeMode.AMPowerups.POWERUP_MAGIC_NET:
                SetMagicNet();
                break;
            case ArcadeMode.AMPowerups.POWERUP_BALL_TIME:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Active grows from 1.0 toward POWERUP_SCALE; inactive shrinks from POWERUP_SCALE back to 1.0;
    /// slot 1 tracks the flag.
    /// </summary>
    private void SetBigGoalie(bool active)
    {
        _scale_factor = active ? GameConst.POWERUP_SCALE : 1.0f;
        _current_scale = active ? 1.0f : GameConst.POWERUP_SCALE;
        _active_powerups[(int)AMPowerups.POWERUP_BIG_GOALIE-1] = active;
    }

    private void SetMagicNet()
    {
        // Magic net only enables the collider of an existing "MagicNet" object.
        GameObject magicNet = GameObject.Find("MagicNet");
        if (magicNet)
        {
            Collider netCollider = magicNet.GetComponent<Collider>();
            netCollider.enabled = true;
        }
    }

    private void CreateDefenders()
    {
        // The integer Random.Range excludes its upper bound, so with 5 spawn points this picks 1
        // to 4 defenders, placed at Point1 onward.
        int random_number = UnityEngine.Random.Range(1, _minions.transform.childCount);

        // Delete previous defenders if there is any
        DeleteDefenders();

        _defenders = new Defender[random_number];
        n_defenders = random_number;

        for (int i = 0; i < random_number; i++)
        {
            string it = "Minions/Point" + (i + 1).ToString();
            GameObject minion = GameObject.Find(it);
            GameObject newDefender = new GameObject("Defender"+i.ToString());
            _defenders[i] = newDefender.AddComponent<Defender>();
            _defenders[i].Create(minion.transform.position,i);
            _defenders[i].name = newDefender.name;
        }

        _active_powerups[(int)AMPowerups.POWERUP_MINIONS-1] = true;
    }

    /// <summary>
    /// Maps the pie phase to an animation name: on reset or after a goal, phases 1 and 2 give the
    /// die animations and phase 0 none; otherwise phases 0 to 2 give grow1 to grow3; other phases
    /// give an empty name.
    /// </summary>
    private string GetPowerupAnim(bool reset)
    {
        string anim_name = string.Empty;

        if (reset || _world._result == World.ShootResult.SR_GOAL)
        {
            switch (_current_pu_phase)
            {
                case 0: anim_name = string.Empty; break;
                case 1: anim_name = "powerup_die2"; break;
                case 2: anim_name = "powerup_die3"; break;
                default:
                    {
                        break;
                    }
            }
        }
        else
        {
            switch (_current_pu_phase)
            {
                case 0: anim_name = "powerup_grow1"; break;
                case 1: anim_name = "powerup_grow2"; break;
                case 2: anim_name = "powerup_grow3"; break;
                default:
                    {
                        break;
                    }
            }
        }

        return anim_name;
    }

    /// <summary>
    /// UpdateUIPowerups has already moved the index past the slot that filled, so the previous slot
    /// is (index + 2) % 3: index 0 enables slot 2; the pie is hidden and the button shown with its
    /// ready animation.
    /// </summary>
    public void PowerupReady()
    {
        int btn_index = (_current_pu_index + 2) % 3;
        GameObject go = _powerup_overlays[btn_index, (int)UIPowerupPhases.UIPP_BUTTON];
        var uap = go ? go.GetComponent<UIActionBtn>() : null;
        uap.controlIsEnabled = true;
        _check_ready = false;
        _powerup_overlays[btn_index, (int)UIPowerupPhases.UIPP_PIE].GetComponent<Renderer>().enabled = false;
        go.GetComponent<Renderer>().enabled = true;
        go.GetComponent<Animation>().Play("powerup_ready");
    }

    private bool IsPowerupActive(int i)
    {
        return _active_powerups[i];
    }

    /// <summary>
    /// A slot counts as taken if its power-up is active or its button is already enabled.
    /// </summary>
    private bool IsPowerupAvailable(int i)
    {
        UIActionBtn uap = _powerup_overlays[i, (int)UIPowerupPhases.UIPP_BUTTON].GetComponent<UIActionBtn>();
        return (_active_powerups[i] == true || (uap && uap.controlIsEnabled == true));
    }

    /// <summary>
    /// Hides all four overlays of one slot and disables its button, leaving it free to fill again.
    /// </summary>
    private void ResetUIPowerup(int index)
    {
        for (int i = 0; i < (int)UIPowerupPhases.UIPP_MAX; i++)
        {
            _powerup_overlays[index, i].GetComponent<Renderer>().enabled = false;
        }
        var uap = _powerup_overlays[index, (int)UIPowerupPhases.UIPP_BUTTON].GetComponent<UIActionBtn>();
        uap.controlIsEnabled = false;
    }

    /// <summary>
    /// Hides every overlay and disables every button across all three slots, then points back at
    /// slot 0.
    /// </summary>
    public void ResetUIPowerups()
    {
        for (int i = 0; i < 3; i++)
        {
            if (_current_pu_phase > -1)
            {
                for (int j = 0; j < (int)UIPowerupPhases.UIPP_MAX; j++)
                {
                    _powerup_overlays[i, j].GetComponent<Renderer>().enabled = false;
                }
            }

            UIActionBtn uap = _powerup_overlays[i, (int)UIPowerupPhases.UIPP_BUTTON].GetComponent<UIActionBtn>();
            uap.controlIsEnabled = false;
        }

        _current_pu_index = 0;
    }

    /// <summary>
    /// Advances the index cyclically past taken slots and returns true if a free one turns up
    /// within two steps; from index 0 with slot 1 taken and slot 2 free it stops at 2 and returns
    /// true, and with slots 1 and 2 both taken it wraps back to 0 and returns false.
    /// </summary>
    private bool UpdateNextPowerup()
    {
        int local_index = 0;
        do
        {
            // Pre-increment then modulo, so 2 becomes 0.
            _current_pu_index = ++_current_pu_index % 3;
            local_index++;
        } while (IsPowerupAvailable(_current_pu_index) == true && local_index < 3);

        return (local_index < 3);
    }

    /// <summary>
    /// Advances the HUD after each shot: if the current slot is taken it moves to a free one, and
    /// if none is free the pie is not drawn; a save plays the next pie frame and advances the
    /// phase, a goal empties the pie and resets the phase to 0.
    /// </summary>
    private void UpdateUIPowerups()
    {
        bool pu_available = false;

        bool reload_animation = IsPowerupAvailable(_current_pu_index);
        if (reload_animation == true)
        {
            // reload_animation ends up true only when every slot is taken.
            reload_animation = !UpdateNextPowerup();
            if (reload_animation == false)
            {
                _current_pu_phase = 0;
            }
        }

        // Update animation of current power up
        if (_current_pu_phase > -1 && _current_pu_index > -1 && !reload_animation
            && _world._result == World.ShootResult.SR_SAVE)
        {
            GameObject container = _powerup_overlays[_current_pu_index, (int)UIPowerupPhases.UIPP_PIE];
            // Phase 0 gives "hud_pie_01", phase 2 gives "hud_pie_03".
            string anim_name = "hud_pie_0" + (_current_pu_phase + 1).ToString();
            container.GetComponent<Renderer>().enabled = true;
            container.GetComponent<Renderer>().GetComponent<Animation>().Play(anim_name);
            pu_available = true;
        }

        if (_world._result == World.ShootResult.SR_GOAL)
        {
            pu_available = false;
            _current_pu_phase = 0;
            GameObject container = _powerup_overlays[_current_pu_index, (int)UIPowerupPhases.UIPP_PIE];
            Vector2 offset = new Vector2(0, 0);
            container.GetComponent<Renderer>().enabled = true;
            // Resetting the texture offset shows the pie empty after a goal.
            container.GetComponent<Renderer>().materials[0].SetTextureOffset("_MainTex", offset);
        }
        else
        {
            // With _saves_power_up at 3 the phase runs 0, 1, 2, 0; the wrap to 0 on the third save
            // completes the pie.
            _current_pu_phase = ++_current_pu_phase % _saves_power_up;
        }

        // The pie just drawn belongs to a free slot, so the loop normally advances the index by
        // exactly one; PowerupReady then steps back to that filled slot.
        if (pu_available == true && _current_pu_phase == 0)
        {
            int local_index = 0;
            bool reload_animation_1 = true;
            bool next_applicable = false;
            do
            {
                next_applicable = IsPowerupAvailable(_current_pu_index);

                reload_animation_1 = reload_animation_1 && next_applicable;

                _current_pu_index = ++_current_pu_index % 3;
                local_index++;
            } while (next_applicable == true && local_index < 3);

            if (local_index < 3 || reload_animation_1 == true)
            {
                _check_ready = true;
            }
        }
    }

    /// <summary>
    /// Unlike ResetBigGoalie, restores the goalkeeper scale to 1 at once instead of animating it.
    /// </summary>
    private void ForceResetBigGoalie()
    {
        SetBigGoalie(false);
        GameObject o_goalie = GameObject.Find("Goalkeeper");
        o_goalie.transform.localScale = Vector3.one;
        ResetUIPowerup(1);
    }

    /// <summary>
    /// Skips expiry if big goalie is queued again in _start_powerups; otherwise starts the animated
    /// shrink and frees slot 1.
    /// </summary>
    private void ResetBigGoalie()
    {
        bool reset = false;
        for (int index = 0; index < 3 && !reset; index++)
        {
            reset = _start_powerups[index] == ArcadeMode.AMPowerups.POWERUP_BIG_GOALIE;
        }
        if (!reset)
        {
            SetBigGoalie(false);
            _update_scale = true;
            ResetUIPowerup(1);
        }
    }

    /// <summary>
    /// Same renewal check as ResetBigGoalie, for goal sense in slot 0.
    /// </summary>
    private void ResetGoalSense()
    {
        bool reset = false;
        for (int index = 0; index < 3 && !reset; index++)
        {
            reset = _start_powerups[index] == ArcadeMode.AMPowerups.POWERUP_GOAL_SENSE;
        }
        if (!reset)
        {
            _active_powerups[(int)AMPowerups.POWERUP_GOAL_SENSE-1] = false;
            ResetUIPowerup(0);
        }
    }

    /// <summary>
    /// Same renewal check, for minions in slot 2; removes every defender.
    /// </summary>
    private void ResetMinions()
    {
        bool reset = false;
        for (int index = 0; index < 3 && !reset; index++)
        {
            reset = _start_powerups[index] == ArcadeMode.AMPowerups.POWERUP_MINIONS;
        }
        if (!reset)
        {
            DeleteDefenders();
            _active_powerups[(int)AMPowerups.POWERUP_MINIONS-1] = false;
            ResetUIPowerup(2);
        }
    }

    /// <summary>
    /// Counts the kick and expires timed power-ups: NewShoot sets the counter to 1, the check after
    /// that shot makes it 2, and the next makes it 3, where goal sense (2 &lt; 3) ends while big
    /// goalie (duration 3) lasts one more shot.
    /// </summary>
    private void UpdatePowerups()
    {
        _kicks_powerup_active++;
        if( IsPowerupActive((int)AMPowerups.POWERUP_BIG_GOALIE-1) == true
            && _duration_big_goalie < _kicks_powerup_active)
        {
            ResetBigGoalie();
        }

        if( IsPowerupActive((int)AMPowerups.POWERUP_GOAL_SENSE-1) == true
            && _duration_goalie_sense < _kicks_powerup_active)
        {
            ResetGoalSense();
        }

        // && binds tighter than ||, so a set _reset_minions reaches DeleteDefender even without a
        // ball contact.
        if (IsPowerupActive((int)AMPowerups.POWERUP_MINIONS-1) == true && _ball.MinionContact() != null
            || _reset_minions == true)
        {
            DeleteDefender(_ball.MinionContact());
        }
    }

    /// <summary>
    /// Disables the powerup_group collider and binds the three slot buttons to their handlers, all
    /// starting disabled until PowerupReady enables them.
    /// </summary>
    public void InitPowerupScripts()
    {
        var plg = Utils.GetComponent<BoxCollider>("powerup_group");
        if (plg) {
            plg.enabled = false;
        }
        // POWERUP NUMBER 1
        UIActionBtn up1 = Utils.SetAction<UIActionBtn>("1.powerup/powerup_btn_anim", OnPowerup1);
        up1.controlIsEnabled = false;

        // POWERUP NUMBER 2
        UIActionBtn up2 = Utils.SetAction<UIActionBtn>("2.powerup/powerup_btn_anim", OnPowerup2);
        up2.controlIsEnabled = false;

        // POWERUP NUMBER 3
        UIActionBtn up3 = Utils.SetAction<UIActionBtn>("3.powerup/powerup_btn_anim", OnPowerup3);
        up3.controlIsEnabled = false;
    }

    /// <summary>
    /// Maps the power-up to its slot, with any other type landing in slot 0, marks it active and
    /// queues it for NewShoot.
    /// </summary>
    private void ActivatePowerup(AMPowerups new_powerup)
    {
        int i = 0;
        switch(new_powerup)
        {
            case ArcadeMode.AMPowerups.POWERUP_GOAL_SENSE:
                i = 0;
                break;
            case ArcadeMode.AMPowerups.POWERUP_BIG_GOALIE:
                i = 1;
                break;
            case ArcadeMode.AMPowerups.POWERUP_MINIONS:
                i = 2;
                break;
        }
        _active_powerups[i] = true;
        _start_powerups[i] = new_powerup;
    }

    /// <summary>
    /// Stops the button animation, shows the active ring and sparkle, plays the sound and disables
    /// the button so the slot cannot be used twice.
    /// </summary>
    private void ActivePowerupUI(int index)
    {
        _powerup_overlays[index, (int)UIPowerupPhases.UIPP_BUTTON].GetComponent<Animation>().Rewind();
        _powerup_overlays[index, (int)UIPowerupPhases.UIPP_BUTTON].GetComponent<Animation>().Stop();
        _powerup_overlays[index, (int)UIPowerupPhases.UIPP_ACTIVE].GetComponent<Renderer>().enabled = true;
        _powerup_overlays[index, (int)UIPowerupPhases.UIPP_SPARKLE].GetComponent<Renderer>().enabled = true;
        _powerup_overlays[index, (int)UIPowerupPhases.UIPP_SPARKLE].GetComponent<Animation>().Play("power_sparkle_rotate");
        _audio_powerups.Play();
        UIActionBtn uap = _powerup_overlays[index, (int)UIPowerupPhases.UIPP_BUTTON].GetComponent<UIActionBtn>();
        uap.controlIsEnabled = false;
    }

    void OnPowerup1()
    {
        // Taps are ignored while the world is paused.
        if (!_world.IsPaused())
        {
            ActivePowerupUI(0);
            ActivatePowerup(ArcadeMode.AMPowerups.POWERUP_GOAL_SENSE);
        }
    }

    void OnPowerup2()
    {
        if (!_world.IsPaused())
        {
            ActivePowerupUI(1);
            ActivatePowerup(ArcadeMode.AMPowerups.POWERUP_BIG_GOALIE);
        }
    }

    void OnPowerup3()
    {
        if (!_world.IsPaused())
        {
            ActivePowerupUI(2);
            ActivatePowerup(ArcadeMode.AMPowerups.POWERUP_MINIONS);
        }
    }

    /// <summary>
    /// Resets the power-up counters and queue, then frees each slot; big goalie uses the forced
    /// reset so the scale returns to 1 at once.
    /// </summary>
    private void ResetPowerups()
    {
        _reset_minions = true;
        _kicks_powerup_active = 0;
        _current_pu_index = 0;
        _current_pu_phase = 0;

        // Queued power-ups are dropped first, so the resets below clear every slot.
        for(int i = 0; i < 3 ; i++)
        {
            _start_powerups[i] = ArcadeMode.AMPowerups.POWERUP_NONE;
        }

        ResetGoalSense();
        ForceResetBigGoalie();
        ResetMinions();
    }

    /// <summary>
    /// Finds the defender by GameObject name, destroys it and empties its entry; when no entry is
    /// left, ResetMinions frees the minions slot.
    /// </summary>
    private void DeleteDefender(GameObject defender)
    {
        if (_defenders != null)
        {
            for (int i = 0; i < n_defenders; i++)
            {
                if (_defenders[i] && _defenders[i].gameObject.name == defender.name)
                {
                    Destroy(defender);
                    _defenders[i] = null;
                }
            }
            int alive = 0;
            for (int i = 0; i < n_defenders; i++)
            {
                if (_defenders[i] != null)
                {
                    alive++;
                }
            }
            if (alive == 0)
            {
                ResetMinions();
            }
        }
    }

    /// <summary>
    /// Erases and destroys each remaining defender component, then sets the count to zero while
    /// keeping the array.
    /// </summary>
    private void DeleteDefenders()
    {
        if (_defenders != null)
        {
            for(int i = 0; i < n_defenders; i++)
            {
                Defender def = _defenders[i];
                if (def)
                {
                    def.Erase();
                    Destroy(def);
                }
            }
            n_defenders = 0;
        }
    }

    /// <summary>
    /// Teardown of all defenders and the spawned minions prefab.
    /// </summary>
    public void DestroyObjects()
    {
        DeleteDefenders();
        Destroy(_minions);
    }

    /// <summary>
    /// Affects only the power-up sound source.
    /// </summary>
    public void MuteSound(bool mute)
    {
        _audio_powerups.mute = mute;
    }
}
