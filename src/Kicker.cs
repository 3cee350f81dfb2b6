using UnityEngine;

/// <summary>
/// The striker ("Kicker"): stands behind the ball at the kick point, runs up and kicks it after
/// the time the World gives, then celebrates a goal or takes a save badly.
/// </summary>
public class Kicker : MonoBehaviour
{
    // He starts this far behind the ball (as World.CreateActors places him) and kicks from here.
    private const float RUN_UP_DISTANCE = 3.5f;
    private const float KICK_DISTANCE = 0.5f;

    private Vector3 _start_position, _kick_position;
    private float _reset_time, _kick_time;
    private bool _kick_pending;

    private Animation _animation;
    private AudioSource _audio_kick;

    void Awake()
    {
        _animation = GetComponent<Animation>();
        _audio_kick = GetComponent<AudioSource>();
    }

    void Start()
    {
        Startup startup_script = Camera.main.GetComponent<Startup>();
        if (startup_script)
        {
            MuteSound(startup_script.IsMusicMuted());
        }
        PlayAnimation("idle");
    }

    void Update()
    {
        if (!_kick_pending)
        {
            return;
        }

        // Run-up from the start point to the ball
        float run_time = _kick_time - _reset_time;
        float t = run_time > 0.0f ? (Time.time - _reset_time) / run_time : 1.0f;
        transform.position = Vector3.Lerp(_start_position, _kick_position, Mathf.Clamp01(t));

        if (Time.time >= _kick_time)
        {
            _kick_pending = false;
            Kick();
        }
    }

    /// <summary>
    /// Stands behind the ball at the kick point, facing the goal, and kicks after kick_time seconds.
    /// </summary>
    public void Reset(Vector3 position, float kick_time)
    {
        _start_position = position + new Vector3(0.0f, 0.0f, RUN_UP_DISTANCE);
        _kick_position = position + new Vector3(0.0f, 0.0f, KICK_DISTANCE);
        transform.position = _start_position;
        transform.eulerAngles = new Vector3(0.0f, 180.0f, 0.0f);

        _reset_time = Time.time;
        _kick_time = Time.time + kick_time;
        _kick_pending = true;
        PlayAnimation("run");
    }

    public void Celebrate()
    {
        PlayAnimation("celebrate");
    }

    public void Commiserate()
    {
        PlayAnimation("commiserate");
    }

    public void MuteSound(bool mute)
    {
        if (_audio_kick)
        {
            _audio_kick.mute = mute;
        }
    }

    private void Kick()
    {
        // A kick that falls due while the ready overlay is still up is dropped: the World sets the
        // shot up again when the overlay goes.
        if (IsReadyShowing())
        {
            PlayAnimation("idle");
            return;
        }

        Ball ball = Utils.GetComponent<Ball>("Football");
        if (ball)
        {
            PlayAnimation("kick");
            if (_audio_kick)
            {
                _audio_kick.Play();
            }
            ball.Kick();
        }
    }

    private bool IsReadyShowing()
    {
        GameObject ready = GameObject.Find("ready");
        Renderer ready_renderer = ready ? ready.GetComponent<Renderer>() : null;
        return ready_renderer && ready_renderer.enabled;
    }

    private void PlayAnimation(string animation_name)
    {
        if (_animation)
        {
            _animation.Play(animation_name);
        }
    }
}
