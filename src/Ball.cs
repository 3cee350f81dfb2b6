using UnityEngine;

/// <summary>
/// The football ("Football"). Each kick is aimed at the target point of the goal zone the World
/// drew (Ground.GetGoalPosition) and flies there in a time set by the difficulty. On the way the
/// ball remembers whether the keeper touched it and which defender it hit, and from that tells the
/// World whether the shot was saved.
/// </summary>
public class Ball : MonoBehaviour
{
    private const float RADIUS = 0.11f;

    // TrajectorySimulation sizes each preview segment as distance * (0.03 + 0.3 * _factor) / 72.
    // A flight of 1.44 / (0.03 + 0.3 * _factor) seconds makes a segment the distance the ball
    // covers in one 0.02 s step (0.02 * 72 = 1.44).
    private const float PREVIEW_TIME = 1.44f;
    // Difficulty 1 gives a factor of 4.7 (1.0 s to the goal line), difficulty 6 gives 7.2 (0.66 s).
    private const float FACTOR_EASIEST = 4.7f;
    private const float FACTOR_STEP = 0.5f;
    // Each multiplier level above the first makes the kicks 1.5% faster, up to level 10.
    private const float LEVEL_SPEED_UP = 0.015f;
    private const int MAX_SPEED_LEVEL = 10;

    public bool _show_trajectory;
    public int _dificulty;
    public float _factor;

    private int _level;
    private bool _touched;
    private GameObject _minion_contact;
    private Vector3 _kick_position;
    private Rigidbody _body;
    private Ground _ground;
    private GameObject _goalkeeper;
    private AudioSource _audio_hit;

    void Awake()
    {
        _body = GetComponent<Rigidbody>();
        if (_body)
        {
            // The ball waits on its spot until it is kicked: the World reads any velocity as a kick.
            _body.useGravity = false;
            _body.velocity = Vector3.zero;
        }

        _audio_hit = gameObject.AddComponent<AudioSource>();
        _audio_hit.playOnAwake = false;
        _audio_hit.clip = (AudioClip)Resources.Load("audio/ball_hit");

        // Debug settings kept by MenuDebug.SaveSettings
        _show_trajectory = PlayerPrefs.GetInt(GameConst.SAVE_KEY_SHOW_TRAJECTORY, 0) == 1;
        _dificulty = PlayerPrefs.GetInt(GameConst.SAVE_KEY_DIFFICULTY, 1);
        _level = 1;
        _kick_position = transform.position;
        UpdateDifficulty();
    }

    void Start()
    {
        _ground = Utils.GetComponent<Ground>("Stadium");
        _goalkeeper = GameObject.Find("Goalkeeper");

        Startup startup_script = Camera.main.GetComponent<Startup>();
        if (startup_script)
        {
            MuteSound(startup_script.IsMusicMuted());
        }
    }

    void Update()
    {
        // The debug toggle shows or hides the preview line of the kick in flight.
        TrajectorySimulation simulation = GetComponent<TrajectorySimulation>();
        if (simulation && simulation.sightLine)
        {
            simulation.sightLine.enabled = _show_trajectory;
        }
    }

    /// <summary>
    /// Recomputes the kick factor from the difficulty (1 to 6) and the multiplier level.
    /// </summary>
    public void UpdateDifficulty()
    {
        _dificulty = Mathf.Clamp(_dificulty, 1, 6);
        int level = Mathf.Clamp(_level, 1, MAX_SPEED_LEVEL);
        _factor = (FACTOR_EASIEST + FACTOR_STEP * (_dificulty - 1)) * (1.0f + LEVEL_SPEED_UP * (level - 1));
    }

    /// <summary>
    /// The kicks go back to the speed of the first level.
    /// </summary>
    public void ResetLevel()
    {
        _level = 1;
        UpdateDifficulty();
    }

    /// <summary>
    /// Seconds the kick takes from the spot to the goal line.
    /// </summary>
    public float GetFlightTime()
    {
        return PREVIEW_TIME / (0.03f + 0.3f * _factor);
    }

    /// <summary>
    /// The launch velocity that takes the ball from its spot to the target point of the current
    /// goal zone. The engine moves the ball in fixed steps, adding gravity to the velocity before
    /// each move, so after n steps gravity has moved it by g * step^2 * n * (n + 1) / 2.
    /// </summary>
    public Vector3 GetKickForce()
    {
        if (_ground == null)
        {
            _ground = Utils.GetComponent<Ground>("Stadium");
        }
        Vector3 target = _ground ? _ground.GetGoalPosition() : Vector3.zero;

        float step = Time.fixedDeltaTime;
        int n_steps = Mathf.Max(1, Mathf.RoundToInt(GetFlightTime() / step));
        float flight_time = n_steps * step;

        Vector3 velocity = (target - _kick_position) / flight_time;
        velocity -= Physics.gravity * (step * (n_steps + 1) * 0.5f);
        return velocity;
    }

    /// <summary>
    /// Called by the kicker: the ball leaves its spot and carries a trajectory simulation.
    /// </summary>
    public void Kick()
    {
        _kick_position = transform.position;
        _body.constraints = RigidbodyConstraints.None;
        _body.useGravity = true;
        _body.velocity = GetKickForce();

        if (GetComponent<TrajectorySimulation>() == null)
        {
            gameObject.AddComponent<TrajectorySimulation>();
        }
    }

    /// <summary>
    /// Puts the ball at rest on the kick point, ready for the next kick.
    /// </summary>
    public void Reset(Vector3 position)
    {
        RemoveTrajectory();

        transform.position = position + new Vector3(0.0f, RADIUS, 0.0f);
        _kick_position = transform.position;
        _body.constraints = RigidbodyConstraints.None;
        _body.useGravity = false;
        _body.velocity = Vector3.zero;
        _body.angularVelocity = Vector3.zero;

        _touched = false;
        _minion_contact = null;

        World world = Camera.main.GetComponent<World>();
        if (world)
        {
            _level = world.GetLevel();
        }
        UpdateDifficulty();
    }

    /// <summary>
    /// A save: the keeper or a defender stopped the ball, which is now held, stopped or going back
    /// up the pitch. With "Always win" every shot is saved once it passes the keeper.
    /// </summary>
    public bool IsSave()
    {
        if (_ground && _ground._always_win && _goalkeeper &&
            transform.position.z < _goalkeeper.transform.position.z)
        {
            return true;
        }

        if (!_touched && _minion_contact == null)
        {
            return false;
        }

        return _body.velocity.z >= 0.0f;
    }

    /// <summary>
    /// True once the keeper has touched the ball in this kick.
    /// </summary>
    public bool HasTouched()
    {
        return _touched;
    }

    /// <summary>
    /// The defender the ball hit in this kick, or null.
    /// </summary>
    public GameObject MinionContact()
    {
        return _minion_contact;
    }

    public void MuteSound(bool mute)
    {
        if (_audio_hit)
        {
            _audio_hit.mute = mute;
        }
    }

    public void DestroyObjects()
    {
        RemoveTrajectory();
    }

    void OnCollisionEnter(Collision collision)
    {
        GameObject other = collision.collider.gameObject;

        // The keeper's colliders sit on his bones, so the root tells that it is him.
        if (Utils.GetRoot(other).name == "Goalkeeper")
        {
            _touched = true;
            _audio_hit.Play();
        }
        else if (other.GetComponent<Defender>())
        {
            if (_minion_contact == null)
            {
                _minion_contact = other;
            }
            _audio_hit.Play();
        }
    }

    private void RemoveTrajectory()
    {
        TrajectorySimulation simulation = GetComponent<TrajectorySimulation>();
        if (simulation)
        {
            Destroy(simulation);
        }

        LineRenderer line = GetComponent<LineRenderer>();
        if (line)
        {
            line.enabled = false;
        }
    }
}
