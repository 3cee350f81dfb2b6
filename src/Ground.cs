using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The goal on the stadium ("Stadium"): the goal mouth and its six zones with their markers and
/// target points, the tests that tell a goal, a ball out or away, and the debug cameras.
/// The goal line is z = 0 with the net behind it (z below 0); seen from the main camera behind
/// the goal, screen right is world +x.
/// </summary>
public class Ground : MonoBehaviour
{
    // Goal mouth, 7.32 x 2.44
    private const float GOAL_HALF_WIDTH = 3.66f;
    private const float GOAL_HEIGHT = 2.44f;
    private const float BALL_RADIUS = 0.11f;
    private const float FIELD_HALF_WIDTH = 20.0f;
    // A ball this far up the pitch from the goal line, or at rest in front of it, is away.
    private const float AWAY_DISTANCE = 5.0f;
    private const float REST_SPEED = 0.5f;
    private const int N_DEFAULT_CAMERAS = 2;

    // Zones: 0 top right, 1 top centre, 2 top left, 3 bottom right, 4 bottom centre, 5 bottom
    // left. The mouth is cut in three columns of 2.44 and two rows of 1.22.
    private Vector3[] _zone_centres = new Vector3[]
    {
        new Vector3( 2.44f, 1.83f, 0.0f),
        new Vector3( 0.0f,  1.83f, 0.0f),
        new Vector3(-2.44f, 1.83f, 0.0f),
        new Vector3( 2.44f, 0.61f, 0.0f),
        new Vector3( 0.0f,  0.61f, 0.0f),
        new Vector3(-2.44f, 0.61f, 0.0f)
    };

    // The points the kicks aim at. A kick dips or rises on its way, so it crosses the keeper's
    // line (z 1.5) a little off its target; these points keep that crossing, from every kick point
    // and at every speed, inside the part of the goal the keeper's dive for the zone covers and
    // outside his ready stance: the top centre goes over his head.
    private Vector3[] _zone_targets = new Vector3[]
    {
        new Vector3( 2.4f, 1.9f, 0.0f),
        new Vector3( 0.0f, 2.1f, 0.0f),
        new Vector3(-2.4f, 1.9f, 0.0f),
        new Vector3( 2.4f, 0.3f, 0.0f),
        new Vector3( 0.0f, 0.3f, 0.0f),
        new Vector3(-2.4f, 0.3f, 0.0f)
    };

    public bool _show_goal_zones;
    public bool _always_win;
    public bool _area_on_goal;
    public int _n_cameras;

    private GameObject[] _goal_zones;
    private GameObject _goal_target;
    private int _visible_zone = -1;
    private bool _zones_shown;
    private bool _target_shown;

    private List<Camera> _cameras = new List<Camera>();
    private int _current_camera;

    private World _world;
    private ArcadeMode _arcade_mode;

    void Awake()
    {
        // Debug settings kept by MenuDebug.SaveSettings
        _area_on_goal = PlayerPrefs.GetInt(GameConst.SAVE_KEY_TARGET_ZONE, 0) == 1;
        _always_win = PlayerPrefs.GetInt(GameConst.SAVE_KEY_RESET_GOALIE_POSITION, 0) == 1;
        LoadCameras();
    }

    void Update()
    {
        // "Show targets" from the debug window
        if (_zones_shown != _show_goal_zones)
        {
            UpdateZoneMarkers();
        }

        // Goal sense: once the ball is on its way, the target shows where it will cross the line.
        World world = GetWorld();
        if (world && world.IsKicked() && !_target_shown)
        {
            if (_arcade_mode == null)
            {
                _arcade_mode = GetComponent<ArcadeMode>();
            }

            bool sense = _arcade_mode && _arcade_mode.ShowTarget() && !_arcade_mode.IsGameOver();
            if (sense || _area_on_goal)
            {
                ShowTargetOnGoal(true);
            }
        }
    }

    /// <summary>
    /// Creates the six zone markers (GoalZone0 to GoalZone5) and the target marker (GoalTarget),
    /// all hidden.
    /// </summary>
    public void CreateZones()
    {
        Material target_material = Resources.Load("Materials/target") as Material;

        _goal_zones = new GameObject[GameConst.N_GOAL_ZONES];
        for (int i = 0; i < GameConst.N_GOAL_ZONES; ++i)
        {
            GameObject zone = new GameObject("GoalZone" + i.ToString());
            // Just in front of the goal line, one cell of the mouth in size
            zone.transform.position = _zone_centres[i] + new Vector3(0.0f, 0.0f, 0.05f);
            zone.transform.localScale = new Vector3(2.44f, 1.22f, 0.01f);
            MeshRenderer zone_renderer = zone.AddComponent<MeshRenderer>();
            zone_renderer.material = target_material;
            zone_renderer.enabled = false;
            _goal_zones[i] = zone;
        }

        _goal_target = new GameObject("GoalTarget");
        _goal_target.transform.localScale = new Vector3(0.4f, 0.4f, 0.01f);
        MeshRenderer target_renderer = _goal_target.AddComponent<MeshRenderer>();
        target_renderer.material = target_material;
        target_renderer.enabled = false;

        _visible_zone = -1;
        _target_shown = false;
        UpdateZoneMarkers();
    }

    /// <summary>
    /// Highlights a zone (or takes the highlight off it). With "Show targets" all of them stay on.
    /// </summary>
    public void SetVisibleGoalZone(int zone_id, bool visible)
    {
        if (visible)
        {
            _visible_zone = zone_id;
        }
        else if (_visible_zone == zone_id)
        {
            _visible_zone = -1;
        }
        UpdateZoneMarkers();
    }

    /// <summary>
    /// Shows or hides the target marker on the point of the goal the kick aims at.
    /// </summary>
    public void ShowTargetOnGoal(bool show)
    {
        _target_shown = show;
        if (_goal_target)
        {
            if (show)
            {
                _goal_target.transform.position = GetGoalPosition() + new Vector3(0.0f, 0.0f, 0.05f);
            }
            _goal_target.GetComponent<Renderer>().enabled = show;
        }
    }

    /// <summary>
    /// Clears the highlighted zone and the target marker.
    /// </summary>
    public void ResetRadar()
    {
        _visible_zone = -1;
        UpdateZoneMarkers();
        ShowTargetOnGoal(false);
    }

    /// <summary>
    /// The point of the goal the kick aims at: the target of the World's current zone.
    /// </summary>
    public Vector3 GetGoalPosition()
    {
        World world = GetWorld();
        int zone_id = world ? world.GetZoneId() : 4;
        if (zone_id < 0 || zone_id >= GameConst.N_GOAL_ZONES)
        {
            zone_id = 4;
        }
        return _zone_targets[zone_id];
    }

    /// <summary>
    /// The whole ball is over the goal line, between the posts and under the bar.
    /// </summary>
    public bool IsGoal(Vector3 position)
    {
        if (_always_win)
        {
            return false;
        }
        return position.z < -BALL_RADIUS && IsInsideMouth(position);
    }

    /// <summary>
    /// The ball crossed the goal line outside the mouth, or left the pitch at a side.
    /// </summary>
    public bool IsOut(Vector3 position)
    {
        bool over_goal_line = position.z < -BALL_RADIUS && !IsInsideMouth(position);
        return over_goal_line || Mathf.Abs(position.x) > FIELD_HALF_WIDTH;
    }

    /// <summary>
    /// The ball went back up the pitch, or came to rest in front of the goal.
    /// </summary>
    public bool IsAway(GameObject football)
    {
        Vector3 position = football.transform.position;
        Rigidbody body = football.GetComponent<Rigidbody>();
        bool at_rest = body && body.velocity.magnitude < REST_SPEED;

        return position.z > AWAY_DISTANCE || (position.z > 0.0f && at_rest);
    }

    //----------------
    //  Debug cameras
    //----------------

    public Camera GetCamera(int index)
    {
        return (index >= 0 && index < _n_cameras) ? _cameras[index] : null;
    }

    public Camera GetCurrentCamera()
    {
        return GetCamera(_current_camera);
    }

    /// <summary>
    /// The World lives on the main camera, so the main camera itself is moved to the stored
    /// camera's place and lens; Camera.main stays the same camera.
    /// </summary>
    public void SwitchToCamera(int index)
    {
        if (ApplyCamera(index))
        {
            Debug.Log("Switched to camera " + index.ToString() + ": " + GetCamera(index).name);
        }
    }

    /// <summary>
    /// Stores a copy of the camera's place and lens, and returns its index.
    /// </summary>
    public int AddCamera(Camera camera)
    {
        StoreCamera("Camera " + _n_cameras.ToString(), camera.transform.position,
                    camera.transform.eulerAngles, camera.fieldOfView);
        return _n_cameras - 1;
    }

    /// <summary>
    /// Removes the current stored camera and returns the one to go to. The main and behind
    /// cameras stay.
    /// </summary>
    public int DeleteCurrentCamera()
    {
        if (_current_camera < N_DEFAULT_CAMERAS)
        {
            return _current_camera;
        }

        Camera camera = _cameras[_current_camera];
        _cameras.RemoveAt(_current_camera);
        _n_cameras = _cameras.Count;
        Destroy(camera.gameObject);

        _current_camera = _current_camera - 1;
        return _current_camera;
    }

    public void DestroyObjects()
    {
        if (_goal_zones != null)
        {
            for (int i = 0; i < GameConst.N_GOAL_ZONES; ++i)
            {
                Destroy(_goal_zones[i]);
            }
            _goal_zones = null;
        }
        Destroy(_goal_target);
        _goal_target = null;

        foreach (Camera camera in _cameras)
        {
            if (camera)
            {
                Destroy(camera.gameObject);
            }
        }
        _cameras.Clear();
        _n_cameras = 0;
    }

    private World GetWorld()
    {
        if (_world == null && Camera.main)
        {
            _world = Camera.main.GetComponent<World>();
        }
        return _world;
    }

    private bool IsInsideMouth(Vector3 position)
    {
        return Mathf.Abs(position.x) < GOAL_HALF_WIDTH && position.y < GOAL_HEIGHT;
    }

    private void UpdateZoneMarkers()
    {
        _zones_shown = _show_goal_zones;
        if (_goal_zones == null)
        {
            return;
        }

        for (int i = 0; i < GameConst.N_GOAL_ZONES; ++i)
        {
            if (_goal_zones[i])
            {
                _goal_zones[i].GetComponent<Renderer>().enabled = _show_goal_zones || i == _visible_zone;
            }
        }
    }

    /// <summary>
    /// Camera 0 is the main camera's place, camera 1 the one behind the kicker; saved debug
    /// cameras replace them. The main camera is then put at camera 0.
    /// </summary>
    private void LoadCameras()
    {
        int count = PlayerPrefs.GetInt(GameConst.SAVE_KEY_CAMERA_COUNT, 0);

        if (count > 0)
        {
            for (int i = 0; i < count; ++i)
            {
                string name = PlayerPrefs.GetString(GameConst.SAVE_KEY_CAMERA_NAME + i, "Camera " + i.ToString());
                Vector3 position = new Vector3(PlayerPrefs.GetFloat(GameConst.SAVE_KEY_CAMERA_TRANSFORM_X + i, 0.0f),
                                               PlayerPrefs.GetFloat(GameConst.SAVE_KEY_CAMERA_TRANSFORM_Y + i, 0.0f),
                                               PlayerPrefs.GetFloat(GameConst.SAVE_KEY_CAMERA_TRANSFORM_Z + i, 0.0f));
                Vector3 rotation = new Vector3(PlayerPrefs.GetFloat(GameConst.SAVE_KEY_CAMERA_ROTATION_X + i, 0.0f),
                                               PlayerPrefs.GetFloat(GameConst.SAVE_KEY_CAMERA_ROTATION_Y + i, 0.0f),
                                               PlayerPrefs.GetFloat(GameConst.SAVE_KEY_CAMERA_ROTATION_Z + i, 0.0f));
                float fov = PlayerPrefs.GetFloat(GameConst.SAVE_KEY_CAMERA_FOV + i, 32.0f);
                StoreCamera(name, position, rotation, fov);
            }
        }
        else
        {
            Camera main_camera = Camera.main;
            StoreCamera("Camera Main", main_camera.transform.position, main_camera.transform.eulerAngles,
                        main_camera.fieldOfView);
            // Behind the kicker, looking back at the goal
            StoreCamera(GameConst.CAMERA_BEHIND_NAME, new Vector3(0.0f, 3.0f, 32.0f), new Vector3(5.0f, 180.0f, 0.0f),
                        main_camera.fieldOfView);
        }

        ApplyCamera(0);
    }

    private bool ApplyCamera(int index)
    {
        Camera stored = GetCamera(index);
        Camera main_camera = Camera.main;
        if (stored == null || main_camera == null)
        {
            Debug.LogWarning("No camera " + index.ToString());
            return false;
        }

        _current_camera = index;
        main_camera.transform.position = stored.transform.position;
        main_camera.transform.eulerAngles = stored.transform.eulerAngles;
        main_camera.fieldOfView = stored.fieldOfView;
        return true;
    }

    private void StoreCamera(string name, Vector3 position, Vector3 rotation, float fov)
    {
        GameObject holder = new GameObject(name);
        Camera camera = holder.AddComponent<Camera>();
        // A stored camera only keeps a place and a lens; it never renders.
        camera.enabled = false;
        camera.transform.position = position;
        camera.transform.eulerAngles = rotation;
        camera.fieldOfView = fov;

        _cameras.Add(camera);
        _n_cameras = _cameras.Count;
    }
}
