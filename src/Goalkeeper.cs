/*
 * Drives a goalkeeper with Unity's legacy Animation and physics. Start places the keeper, attaches
 * box colliders to bones found by name, sets animation layers and speeds, and enters the idle
 * state. Update dispatches on a GkState machine. In idle or move, touch swipes are stored in
 * _direction and switch the keeper to GK_DIVE. There GetDivingDirection sorts the swipe into a
 * sector bounded by vectors from the current zone's row of _zones_definition, and OnDiving plays
 * the matching clip. SetState runs every state's entry actions, and PlayAnimation mirrors each
 * clip onto the "Goalie Shadow" object, so Reset and the dive paths expect that object to exist.
 */
using UnityEngine;

#pragma warning disable 618

/// <summary>
/// Goalkeeper control, animations, collisions, cather position, colliders position, user input
/// And diving animation depending of goalkeeper-trajectory relative positions.
/// </summary>
public class Goalkeeper : MonoBehaviour
{
	/// <summary>
	/// Swipe classes; OnDiving maps each to an animation name, and DV_NONE leaves the name as
	/// "none".
	/// </summary>
	enum DivingDirection
	{
		DV_NONE = 0,
		DV_LOW_LEFT,
		DV_MID_LEFT,
		DV_HIGH_LEFT,
		DV_HIGH,
		DV_HIGH_RIGHT,
		DV_MID_RIGHT,
		DV_LOW_RIGHT,
		DV_MAX
	}

	/// <summary>
	/// Keeper states; CanAbortAction treats DIVE, CATCH and HOLD_BALL as states whose input cannot
	/// interrupt them.
	/// </summary>
	enum GkState
	{
		GK_IDLE = 0,
		GK_MOVE,
		GK_DIVE,
		GK_CATCH,
		GK_HOLD_BALL,
		GK_MAX
	}

	private const float EPSILON_SELECT_GK_DISTANCE = 1.3f;
	private const float LIMIT_POSITIVE = 3.5f;
	private const float LIMIT_NEGATIVE = -3.5f;
	private const float MARGIN_TO_GK = 5.0f;
	private const float DIVING_CLICK_TIME = 0.4f;
	private const float DIVE_THRESOLD = 0.9f;
	private const float GK_speed = -0.06f;
	/// <summary>
	/// Catch radius in world units, compared squared (0.35 * 0.35 = 0.1225) against hand-to-ball
	/// distance in UpdateCatch and SelectCatch.
	/// </summary>
	private const float CATCH_EPSILON = 0.35f;
	/// <summary>
	/// IsLongDive reports a long dive when the predicted ball x is more than this far from the
	/// keeper's x.
	/// </summary>
	private const float DISTANCE_TO_LONG_DIVE = 1.6f;

	private float _start_time;
	/// <summary>
	/// PlayAnimation ignores a request equal to this name, and UpdateDive polls it to detect the
	/// end of a dive.
	/// </summary>
	private string _last_animation_played;
	private string _diving_animation;
	private Vector3 _start_drag;
	/// <summary>
	/// Swipe vector in screen pixels (y grows upward); zero means no dive, and entering GK_IDLE
	/// clears it.
	/// </summary>
	private Vector3 _direction;
	private Vector3 _end_drag;						// Swipe end position
	private Animation _goalie_animation;

	private bool _is_diving;
	/// <summary>
	/// Set by GUI controls; while set, single-finger touches are ignored until ReleaseInput sees a
	/// touch end.
	/// </summary>
	private bool _on_GUI;
	private bool _click_on_GUI;
	private bool _block_input;      // Means current state can't be aborted(except Idle/Move states).
	private bool _is_dragging;
	private float move_value;
	private float _last_update;
	/// <summary>
	/// Set in Start to 70% of screen height; UpdateInputTouch ignores a touch whose first position
	/// is above it.
	/// </summary>
	private float _min_touch_height;

	public bool _amimation_show_collisions;
	public bool _show_swipe_lines;			// Shows swipe lines and start/end drag coordinates.
	/// <summary>
	/// Chooses UpdateInputTouchRelease (true) or UpdateInputTouch (false) in UpdateUserInput.
	/// </summary>
	public bool _release_input;
	/// <summary>
	/// Inspector values are overwritten in Start (1.5 and 1.2), and later changes take effect only
	/// through UpdateAnimationSpeed.
	/// </summary>
	public float _jump_up_speed;
	public float _diving_speed;

	/// <summary>
	/// Value 2 turns on slider positioning in UpdateSliderMove.
	/// </summary>
	[HideInInspector]
	public int _control_type;

	private GameObject _goalie_shadow;	// Shadow animation
	private bool _input_active;
	private GkState _state;
	/// <summary>
	/// Five slots filled by CreateCollisions: 0 spine, 1 and 2 knees, 3 and 4 elbows; a slot stays
	/// null when its bones are not found.
	/// </summary>
	private BoxCollider[] _collider_list;
	/// <summary>
	/// Ring buffer of debug cubes filled by ShowCollisions; sized 200 in Start.
	/// </summary>
	private GameObject[] _collisions_debug;
	private int _collisions_index;
	private const int N_DEBUG_CUBES_PC = 500;
	private const int N_DEBUG_CUBES_IOS = 200;

	public LineRenderer _input_debug;
	// Zone lines.
	private LineRenderer[] _zones_lines;
	/// <summary>
	/// One row per zone id from World.GetZoneId, so the id must be 0 to 5. Columns 0 to 3 give x
	/// and columns 4 to 7 give y of the boundary vectors built in GetDivingDirection and
	/// CalculateZoneLines.
	/// </summary>
	private float[,] _zones_definition =
	{
		{0.0f,  -0.3f, 0, 0,    0.3f, -0.3f,    -0.1f,  0},    
		{0.3f,  -0.3f, 0, 0,    0.3f, -0.3f,    0,      0},    
		{0.3f,  0,     0, 0,    0.3f, -0.3f,    0,      -0.1f},
		{0.3f,  -0.3f, 0, 0,    0.3f, -0.3f,    0.1f,   0},    
		{0.3f,  -0.3f, 0, 0,    0.3f, -0.3f,    0,      0},    
		{0.3f,  -0.3f, 0, 0,    0.3f, -0.3f,    0,      0.1f} 
	};    

	// Use this for initialization
	void Start()
	{
		_start_time = 0;
		_direction = Vector3.zero;
		// Spawn point z 1.5; Reset uses the same value, and GetWorldPosition compares ray hits
		// against the keeper's z.
		Vector3 GK_Position = new Vector3(0,0,1.5f);
		transform.position = GK_Position;

		// Android didn't works in PC with 500 objects.
		int n_cubes = N_DEBUG_CUBES_IOS;

		// Create collision objects and rigidbodies and colliders.
		CreateCollisions();

		// For testing only
		_collisions_debug = new GameObject[n_cubes];

		// WrapMode.Once makes clips stop at their end, which UpdateDive and the catch state use to
		// detect completion.
		_goalie_animation = GetComponent<Animation>();
		_goalie_animation.wrapMode = WrapMode.Once;
		// Assign BALL animation overrides to animation layers.
		// If all animation stay in same layer, these will override each other.
		GetComponent<Animation>()["ready"].layer = 2;
		GetComponent<Animation>()["bottom_left"].layer = 1;
		GetComponent<Animation>()["bottom_right"].layer = 1;
		GetComponent<Animation>()["dive_left_short"].layer = 1;
		GetComponent<Animation>()["dive_right_short"].layer = 1;
		GetComponent<Animation>()["jump_up"].layer = 1;
		GetComponent<Animation>()["top_left"].layer = 1;
		GetComponent<Animation>()["top_right"].layer = 1;

		GetComponent<Animation>()["ready"].wrapMode = WrapMode.Loop;
		// SyncLayer keeps the layer-1 clips on a shared normalized time when they play together.
		GetComponent<Animation>().SyncLayer(1);

		_goalie_animation.Stop();
		// Speeds are set before UpdateAnimationSpeed runs, so the inspector values are replaced at
		// start.
		_jump_up_speed = 1.5f;
		_diving_speed = 1.2f;
		_last_update = 0;
		_on_GUI = _click_on_GUI = false;
		_amimation_show_collisions = false;
		_show_swipe_lines = false;
		_collisions_index = 0;
		UpdateAnimationSpeed();

		_goalie_shadow = GameObject.Find("Goalie Shadow");
		if (_goalie_shadow)
		{
			_goalie_shadow.transform.position = GK_Position;
			_goalie_shadow.GetComponent<Animation>().Stop();
		}

		// SetState returns early when the new state equals _state, so _state is first set to
		// something else to make the GK_IDLE entry actions (ready animation, cleared direction)
		// run.
		_state = GkState.GK_HOLD_BALL;	// Dummy state to force state transition to GK_IDLE below.
		SetState(GkState.GK_IDLE);

		// Draw input line
		_input_debug = gameObject.AddComponent<LineRenderer>();
		_input_debug.GetComponent<Renderer>().enabled = false;
		_input_debug.startWidth = 0.05f;
		_input_debug.endWidth = 0.01f;
		_input_debug.positionCount = 2;

		_min_touch_height = Screen.height * 0.7f;
	}

	/// <summary>
	/// Resets game state, and gk position, animations, and collision positions.
	/// </summary>
	public void Reset()
	{
		transform.position = new Vector3(0, 0, 1.5f);
		move_value = 0;
		_direction = Vector3.zero;	// Reset diving direction to none.
		_goalie_animation.Stop();
		_goalie_shadow.GetComponent<Animation>().Stop();
		_goalie_animation.Play("ready");
		_goalie_shadow.GetComponent<Animation>().Play("ready");
		SetState(GkState.GK_IDLE);
		_input_active = true;
		_block_input = false;
		_is_dragging = false;
		_on_GUI = _click_on_GUI = false;
		// A past time makes Time.time - _last_update exceed 0.2 s, so the touch handlers accept
		// input on the first frame after a reset.
		_last_update = -10;
		if (_goalie_shadow)
		{
			_goalie_shadow.transform.position = transform.position;
		}
		EnableCollisions(true);
		CalculateZoneLines();
	}

	/// <summary>
	/// While true, UpdateUserInput returns at once: no swipe, lock release or slider move is
	/// handled.
	/// </summary>
	public void SetBlockInput(bool enable)
	{
		_block_input = enable;
	}

	/// <summary>
	/// Inspector allows to change animation speed, update that
	/// changes without restarting level.
	/// </summary>
	public void UpdateAnimationSpeed()
	{
		// Update animation speed.
		foreach (AnimationState state in GetComponent<Animation>())
		{
			if (state.name == "jump_up")
			{
				state.speed = _jump_up_speed;
			}
			else if ((state.name != "ready") && (state.name != "top_left") && (state.name != "top_right"))
			{
				state.speed = _diving_speed;
			}
		}
	}

	/// <summary>
	/// Bones are found by name in the scene; knee colliders are added only if both knees exist, and
	/// the same applies to the elbows. If the Wood material is not loaded, the colliders get a null
	/// material.
	/// </summary>
	private void CreateCollisions()
	{
		_collider_list = new BoxCollider[5];

		PhysicMaterial phy = Resources.Load("Standard Assets/Physic Materials/Wood") as PhysicMaterial;

		GameObject spine = GameObject.Find("spine1");
		// Every center and size is multiplied by this, e.g. the spine size (35, 140, 60) becomes
		// (0.35, 1.4, 0.6).
		float dim_scale = 0.01f;
		if (spine)
		{
			BoxCollider cube_collider = spine.AddComponent<BoxCollider>();
			cube_collider.material = phy;
			cube_collider.center = new Vector3(0, 40, 0) * dim_scale;
			cube_collider.size = new Vector3(35, 140, 60) * dim_scale;
			_collider_list[0] = cube_collider;
		}

        GameObject left_knee = GameObject.Find("leftKnee");
        GameObject right_knee = GameObject.Find("rightKnee");
        if (left_knee && right_knee)
		{
			BoxCollider cube_collider = left_knee.AddComponent<BoxCollider>();
			cube_collider.material = phy;
			cube_collider.center = new Vector3(-25.0f, 0, 0) * dim_scale;
			cube_collider.size = new Vector3(60.0f, 60f, 60) * dim_scale;

			BoxCollider cube_collider2 = right_knee.AddComponent<BoxCollider>();
			cube_collider2.material = phy;
			cube_collider2.center = new Vector3(-25.0f, 0, 0) * dim_scale;
			cube_collider2.size = new Vector3(60.0f, 60f, 60) * dim_scale;

			_collider_list[1] = cube_collider;
			_collider_list[2] = cube_collider2;
		}

        GameObject left_elbow = GameObject.Find("leftElbow");
        GameObject right_elbow = GameObject.Find("rightElbow");
        if (left_elbow && right_elbow)
		{
			BoxCollider cube_collider = left_elbow.AddComponent<BoxCollider>();
			cube_collider.material = phy;
			cube_collider.center = new Vector3(0, 0, 0) * dim_scale;
			cube_collider.size = new Vector3(60.0f, 100f, 60) * dim_scale;

			BoxCollider cube_collider2 = right_elbow.AddComponent<BoxCollider>();
			cube_collider2.material = phy;
			cube_collider2.center = new Vector3(0, 0, 0) * dim_scale;
			cube_collider2.size = new Vector3(60.0f, 100f, 60) * dim_scale;

			_collider_list[3] = cube_collider;
			_collider_list[4] = cube_collider2;
		}
	}

	/// <summary>
	/// Looks the bones up again by name rather than using _collider_list, and toggles the first
	/// Collider on each one found.
	/// </summary>
	public void EnableCollisions(bool enable)
	{
		// Set colliders at animation start.
		GameObject spine = GameObject.Find("spine1");
		GameObject left_knee = GameObject.Find("leftKnee");
		GameObject right_knee = GameObject.Find("rightKnee");
		GameObject left_elbow = GameObject.Find("leftElbow");
		GameObject right_elbow = GameObject.Find("rightElbow");

		if (spine) { spine.GetComponent<Collider>().enabled = enable; }
		if (left_knee) { left_knee.GetComponent<Collider>().enabled = enable; }
		if (right_knee) { right_knee.GetComponent<Collider>().enabled = enable; }
		if (left_elbow) { left_elbow.GetComponent<Collider>().enabled = enable; }
		if (right_elbow) { right_elbow.GetComponent<Collider>().enabled = enable; }
	}

	/// <summary>
	/// Plays animation made by animation name (wiht the same name of animation file
	/// in project)
	/// </summary>
	/// <param name="animation_name">For example, 'ready' is a ready animation.</param>
    /// <param name="cross_fade">Does animation crossfade or play instantly.</param>
	private void PlayAnimation(string animation_name, bool cross_fade)
	{
		if (animation_name != _last_animation_played)
		{
			_last_animation_played = animation_name;

			if (cross_fade)
			{
				_goalie_animation.CrossFade(animation_name);
			}
			else
			{
				_goalie_animation.Play(animation_name);
			}

			_goalie_shadow.GetComponent<Animation>().Play(animation_name);
		}
	}

	// Update is called once per frame
	void LateUpdate()
	{
		DrawDebugInput();
	}

	/// <summary>
	/// While idle with input active, swipes are also read here, so UpdateUserInput can run from
	/// both loops in one frame; the touch handlers' 0.2 s check on _last_update limits repeated
	/// triggers.
	/// </summary>
	void FixedUpdate()
	{
		// A time scale of zero means the game is paused; input is skipped.
		if (Time.timeScale == 0)
		{
			return;
		}
		if (CanUpdateInput())
		{
			// Check for swipe inputs
			UpdateUserInput();
		}
	}

	public void SetUpdateInput(bool enable)
	{
		_input_active = enable;
	}

	bool CanUpdateInput()
	{
		return (_state == GkState.GK_IDLE) && _input_active;
	}

	// Update is called once per frame.
	void Update()
	{	
		if (Time.timeScale == 0)
		{
			return;
		}

		switch (_state)
		{
			case GkState.GK_IDLE:
			case GkState.GK_MOVE:
				UpdateUserInput();
				UpdateIdle();
				break;
			case GkState.GK_DIVE:
				if (UpdateDive())
				{
					SetState(GkState.GK_IDLE);
				}
				break;
			case GkState.GK_CATCH:
				if (UpdateCatch())
				{
					SetState(GkState.GK_HOLD_BALL);
				}
				else
				{
					// Catch animation lost?
					if (!_goalie_animation.isPlaying)
					{
						SetState(GkState.GK_IDLE);
					}
				}
				break;
			case GkState.GK_HOLD_BALL:
				// Check if ball not shot
				GameObject go_ball = GetBall();
				if (go_ball)
				{
					// When a ball is held, its z is near the keeper's hands, so a z above 10 means
					// the ball has been moved away and the hold ends.
					if (go_ball.transform.position.z > 10)
					{
						// GK still in this stage?
						SetState(GkState.GK_IDLE);
					}
				}
				break;
		}

		ShowCollisions();
	}

	/// <summary>
	/// Only GK_MOVE starts an animation: a positive swipe x plays step_left, otherwise step_right,
	/// and a clip already playing is not restarted. Returns whether a clip was requested.
	/// </summary>
	bool UpdateIdle()
	{
		string animation_name = "ready";
		bool play_animation = true;

		switch (_state)
		{
			case GkState.GK_IDLE:
				play_animation = false;
				break;
			case GkState.GK_MOVE:
				if (_direction.x > 0)
				{
					animation_name = "step_left";
				}
				else
				{
					animation_name = "step_right";
				}
				play_animation = !_goalie_animation.IsPlaying(animation_name);
				break;
			default:
				play_animation = false;
				break;
		}

		if (play_animation)
		{
			PlayAnimation(animation_name, true);
		}
		return play_animation;
	}

	/// <summary>
	/// Before the dive starts, the clip plays when CanDive allows; otherwise the dive ends once the
	/// ball's z is lower than the keeper's. After it starts, the dive ends when the last clip
	/// stops.
	/// </summary>
	bool UpdateDive()
	{
		bool dive_ended = false;

		if (!_is_diving)
		{
			if (CanDive())
			{
				// Play diving animation.
				_goalie_animation.Stop();
				_goalie_shadow.GetComponent<Animation>().Stop();
				PlayAnimation(_diving_animation, true);
				_is_diving = true;
			}
			else
			{
				// GK is too late to dive. Ball has been shut.
				GameObject ball = GetBall();
				dive_ended = (ball.transform.position.z < transform.position.z);
            }
		}
		else
		{
			// Was is diving just ended?
			dive_ended = !_goalie_animation.IsPlaying(_last_animation_played);
		}
		return dive_ended;
	}

	/// <summary>
	/// Samples the simulated ball position at half the dive clip's length in seconds; the result
	/// depends only on whether the ball has a TrajectorySimulation component.
	/// </summary>
	bool CanDive()
	{
		// Check if ball doesn't crossed GK.
		// In case it did, GK can't catch.

		GameObject go_ball = GetBall();
		float split_time = GetComponent<Animation>()[_diving_animation].clip.length * 0.5f;	// Converting from 0-1 time to seconds.
		TrajectorySimulation sim = go_ball.GetComponent<TrajectorySimulation>();
		bool can_dive = false;

		if (sim)
		{
			Vector3 pos_animation = sim.GetPositionAtTime(split_time);
			if (pos_animation.z < transform.position.z)
			{
				can_dive = true;
			}
            can_dive = true;
        }
		return can_dive;
	}

	/// <summary>
	/// Updates catch state.
	/// </summary>
	/// <returns>Returns true, on complete state.</returns>
	bool UpdateCatch()
	{
		GameObject go_ball = GetBall();
		Vector3 catcher_pos = GetHandsPosition();
		Vector3 dist = catcher_pos - go_ball.gameObject.transform.position;
		bool complete_state = false;

		if (dist.sqrMagnitude < (CATCH_EPSILON * CATCH_EPSILON))
		{
			// catch animation is over when ball is ready to hold.
			go_ball.gameObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
			go_ball.gameObject.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
			go_ball.gameObject.GetComponent<Rigidbody>().useGravity = false;
			go_ball.gameObject.GetComponent<Rigidbody>().constraints =
				RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ |
				RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
			go_ball.gameObject.transform.position = catcher_pos;

			complete_state = true;
		}

		return complete_state;
	}

	bool InputBlocked()
	{
		return !CanAbortAction();
	}

	/// <summary>
	/// Order matters: the state gate, then the chosen touch handler (which may enter GK_DIVE), then
	/// release of GUI locks, then slider movement unless the state is now GK_DIVE.
	/// </summary>
	void UpdateUserInput()
	{
		bool input_set = false;

		if (!CanAbortAction() || _block_input)
		{
			return; // Input disabled, except move.
		}

		if (_release_input)
		{
			input_set = UpdateInputTouchRelease();
		}
		else
		{
			input_set = UpdateInputTouch();
		}
	
		if (input_set)
		{
			SetState(GkState.GK_IDLE);
		}

		// Release _on_GUI or _click_on_GUI lock, which blocks input when set.
		if ((_on_GUI || _click_on_GUI) && ReleaseInput())
		{
			_click_on_GUI = _on_GUI = false;
		}

		// _state may have just become GK_DIVE inside the touch handler, which keeps the slider
		// from moving the keeper mid-dive.
		if (_state != GkState.GK_DIVE)
		{
			UpdateSliderMove();
		}
	}

	// This does not work on PC editor. Only works on mobiles at the moment.
	// Use this only for mobile builds for now.
	bool ReleaseInput()
	{
		return (Input.touchCount > 0) && (Input.GetTouch(0).phase == TouchPhase.Ended);
	}

	/// <summary>
	/// Mouse version of the swipe: a press (or a GUI click) records the start, and a release more
	/// than 1 pixel away stores the drag and dives. Returns false.
	/// </summary>
	bool UpdateInputMouse()
	{
		float dist_epsilon = 1.0f;
		Vector3 drag = Vector3.zero;
		bool dragging = false;

		if (_on_GUI)
		{
			return false;
		}

		if (Input.GetMouseButtonDown(0) || _click_on_GUI)
		{
			_start_drag = Input.mousePosition;
			_start_time = Time.time;
			_is_dragging = true;
			_input_debug.GetComponent<Renderer>().enabled = false;
		}

		if (Input.GetMouseButtonUp(0))
		{
			_is_dragging = false;
			Vector3 end_drag = Input.mousePosition;

			drag = end_drag - _start_drag;

			if (drag.magnitude > dist_epsilon)
			{
				_direction = drag;
				SetState(GkState.GK_DIVE);
				_start_time = 0;
				_is_dragging = false;
				_end_drag = end_drag;
				_input_debug.GetComponent<Renderer>().enabled = _show_swipe_lines;

				return false;
			}
			else
			{
				_start_time = 0;
			}
		}

		return dragging;
	}

	/// <summary>
	/// Reads only the first touch. A touch that ends or stays still more than 5 pixels from its
	/// start triggers a dive. Example: a start at (100, 200) and a release at (104, 203) give
	/// length 5, so no dive.
	/// </summary>
	bool UpdateInputTouch()
	{
		float dist_epsilon = 0.1f; // Used to be 1.0f for int pixels.
		float release_time_threshold = 0.0f;
		Vector3 drag = Vector3.zero;
		bool dragging = false;

		// Prevents double swipes in one frame. (Two fingers)
		if (Time.time - _last_update < 0.2f)
		{
			return false;
		}

		if (Input.touchCount > 0)
		{
			if (_on_GUI && (Input.touchCount < 2))
			{
				return false;
			}

			int i = 0;
			{
				// Ignore drag if started above swipe plane.
				if (!_click_on_GUI && !_is_dragging)
				{
					Vector3 position = Input.GetTouch(i).position;	// Need to cast to Vector3 out of swizzling operators.
					if (position.y > _min_touch_height)
					{
						Debug.Log("Touch started too high!!!");
						_last_update = Time.time;
						return false; // Input above swipe plane.
					}
				}

				if ((Input.GetTouch(i).phase == TouchPhase.Began) || _click_on_GUI)
				{
					_start_drag = Input.GetTouch(i).position;
					_start_time = Time.time;
					_is_dragging = true;
					_input_debug.GetComponent<Renderer>().enabled = false;
				}
				
				// Stationary counts as a release, so a finger that pauses after moving more than 5
				// pixels starts the dive without lifting.
				if ((Input.GetTouch(i).phase == TouchPhase.Ended) || (Input.GetTouch(i).phase == TouchPhase.Stationary))
				{
					Vector3 end_drag = Input.GetTouch(i).position;

					drag = end_drag - _start_drag;

					if (drag.magnitude > 5.0f)
					{
						_direction = drag;
						SetState(GkState.GK_DIVE);
						_start_time = 0;
						_is_dragging = false;
						_end_drag = end_drag;
					}

					return false;
				}

				bool track_drag = false;

				if (Input.GetTouch(i).phase == TouchPhase.Canceled)
				{
					track_drag = false;
					_last_update = Time.time;
					_start_drag = Input.GetTouch(i).position;
					_is_dragging = false;
				}

				// A move more than 0.15 s after the last anchor re-anchors _start_drag at the
				// current point. Example: a finger down at t=0 and moving at t=0.2 measures the
				// later release from the t=0.2 position.
				if (Input.GetTouch(i).phase == TouchPhase.Moved)
				{
					float delta_time = Time.time - _start_time;
					if (delta_time > 0.15f)
					{
						_start_time = Time.time;
						_start_drag = Input.GetTouch(i).position;
						_is_dragging = true;
					}
					dist_epsilon = 10.0f;
					release_time_threshold = 0;
					track_drag = _is_dragging;
				}

				track_drag = false;
				if (track_drag)
				{
					Vector3 end_drag = Input.GetTouch(i).position;
					drag = end_drag - _start_drag;
					if ((Time.time - _start_time > release_time_threshold) && drag.magnitude > dist_epsilon)
					{
						_direction = drag;
						SetState(GkState.GK_DIVE);
						_start_time = 0;
						_is_dragging = false;
						_end_drag = end_drag;
					}
					_start_time = 0;
					_last_update = Time.time;
				}
			}
		}

		return dragging;
	}

	/// <summary>
	/// Variant that dives only when the finger lifts or the touch is cancelled, with any length
	/// above 0.1 pixel. A pause (Stationary) re-anchors the start, so only movement after the last
	/// pause counts.
	/// </summary>
	bool UpdateInputTouchRelease()
	{
		float dist_epsilon = 0.1f; // Used to be 1.0f for int pixels.
		float release_time_threshold = 0.0f;
		Vector3 drag = Vector3.zero;
		bool dragging = false;

		// Prevents double swipes in one frame. (Two fingers)
		if (Time.time - _last_update < 0.2f)
		{
			return false;
		}

		if (Input.touchCount > 0)
		{
			if (_on_GUI && (Input.touchCount < 2))
			{
				return false;
			}

			int i = 0;
			{

				if ((Input.GetTouch(i).phase == TouchPhase.Began) || (Input.GetTouch(i).phase == TouchPhase.Stationary) || _click_on_GUI)
				{
					_start_drag = Input.GetTouch(i).position;
					_start_time = Time.time;
					_is_dragging = true;
					_input_debug.GetComponent<Renderer>().enabled = false;
				}

				bool track_drag = false;

				if ((Input.GetTouch(i).phase == TouchPhase.Ended) || (Input.GetTouch(i).phase == TouchPhase.Canceled))
				{
					// Update GK.
					track_drag = true;
					_is_dragging = false;
				}	

				if (track_drag)
				{
					Vector3 end_drag = Input.GetTouch(i).position;
					drag = end_drag - _start_drag;
					// Both threshold values are zero here, so any nonzero elapsed time and a
					// length above 0.1 pixel are enough.
					if ((Time.time - _start_time > release_time_threshold) && drag.magnitude > dist_epsilon)
					{
						_direction = drag;
						SetState(GkState.GK_DIVE);
						_start_time = 0;
						_is_dragging = false;
						_end_drag = end_drag;
						_input_debug.GetComponent<Renderer>().enabled = _show_swipe_lines;
					}
					_start_time = 0;
					_last_update = Time.time;
				}
			}
		}

		return dragging;
	}

	/// <summary>
	/// With control type 2, the keeper's x is set straight from move_value: negated for the front
	/// camera, kept as is when IsCameraBehind. Any change enters GK_MOVE for the step animation.
	/// </summary>
	void UpdateSliderMove()
	{
		// Unblocks update in any state except diving.
		if (_control_type == 2)
		{
			float slider_dir = -move_value;

			if (IsCameraBehind())
			{
				slider_dir = move_value;
			}

			Vector3 new_position = new Vector3(slider_dir, 0, transform.position.z);
			if (transform.position != new_position)
			{
				transform.position = new_position;

				// To change animation only.
				SetState(GkState.GK_MOVE);
			}
		}
	}

	// This test directions LEFT*vector = 1 or -1.
	bool IsLeftOf(Vector3 pivot, Vector3 check)
	{
		// Sign of the z of the cross product, pivot.x*check.y - pivot.y*check.x. Example: pivot
		// (0,1), check (1,0) gives -1, so the result is true: check is clockwise from pivot.
		return Vector3.Cross(pivot, check).z < 0;
	}

	/// <summary>
	/// Normalizes the swipe and tests it against consecutive boundary vectors; the first sector
	/// whose two boundaries bracket it wins. A swipe in no sector returns DV_NONE. Example in zone
	/// 0: a swipe (-1,0) is left of (0,0.3) and of (-0.3,0.3) but not of (-0.3,0), so it gives
	/// DV_HIGH_LEFT.
	/// </summary>
	DivingDirection GetDivingDirection()
	{
		DivingDirection direction = DivingDirection.DV_NONE;
		Vector3 player_input = _direction;
		player_input.Normalize();
		World world = Camera.main.GetComponent<World>();
		int zone_id = world.GetZoneId();

		#region definition
		// Dynamic zone sections
		Vector3[] zone_sections = new Vector3[6];
		zone_sections[0] = new Vector3(_zones_definition[zone_id, 0], _zones_definition[zone_id, 4], 0);
		zone_sections[1] = new Vector3(_zones_definition[zone_id, 1], _zones_definition[zone_id, 4], 0);
		zone_sections[2] = new Vector3(_zones_definition[zone_id, 1], _zones_definition[zone_id, 7], 0);
		zone_sections[3] = new Vector3(_zones_definition[zone_id, 2], _zones_definition[zone_id, 5], 0);
		zone_sections[4] = new Vector3(_zones_definition[zone_id, 3], _zones_definition[zone_id, 5], 0);
		zone_sections[5] = new Vector3(_zones_definition[zone_id, 0], _zones_definition[zone_id, 6], 0);

		// In zones 0 and 2, a zero x in sections 2 or 5 becomes -0.3 or +0.3, so those boundaries
		// do not lie on the y axis. Zone 0's section 5, (0,-0.1), becomes (0.3,-0.1).
		for (int i = 0; i < 6; i++)
		{
			if ((zone_id == 0) || (zone_id == 2))
			{
				if ((i == 2) || (i == 5))
				{
					if (zone_sections[i].x == 0)
					{
						int sign = ((i==2) ? -1 : 1);
						zone_sections[i].x = 0.3f * sign;
					}
				}
			}
		}

		#endregion

		if (IsLeftOf(player_input, zone_sections[0]) && !IsLeftOf(player_input, zone_sections[1]))
		{
			// GK is high sending the ball.
			direction = DivingDirection.DV_HIGH;
		}
		else if (IsLeftOf(player_input, zone_sections[1]) && !IsLeftOf(player_input, zone_sections[2]))
		{
			// GK is fit sending the ball.
			direction = DivingDirection.DV_HIGH_LEFT;
		}
		else if (IsLeftOf(player_input, zone_sections[2]) && !IsLeftOf(player_input, zone_sections[3]))
		{
			// GK covers target mostly diving low.
			direction = DivingDirection.DV_LOW_LEFT;
		}
		else if (IsLeftOf(player_input, zone_sections[4]) && !IsLeftOf(player_input, zone_sections[5]))
		{
			// GK is on the wrong side and can't jump easily so he dives low.
			direction = DivingDirection.DV_LOW_RIGHT;
		}
		else if (IsLeftOf(player_input, zone_sections[5]) && !IsLeftOf(player_input, zone_sections[0]))
		{
			// GK is high on the right, but has space to move right.
			direction = DivingDirection.DV_HIGH_RIGHT;
		}

		return direction;
	}

	/// <summary>
	/// Called on entry to GK_DIVE: it maps the swipe class to a GameConst clip name, stores it for
	/// UpdateDive and CanDive, marks the keeper as diving, and crossfades to it on both keeper and
	/// shadow.
	/// </summary>
	void OnDiving()
	{
		string animation_name = "none";
		DivingDirection direction = GetDivingDirection();

		switch (direction)
		{
			case DivingDirection.DV_LOW_LEFT:
				animation_name = GameConst.ANIM_GK_LEFT_BOTTOM;
				break;

			case DivingDirection.DV_MID_LEFT:
				animation_name = GameConst.ANIM_GK_LEFT_MED;
				break;

			case DivingDirection.DV_HIGH_LEFT:
				animation_name = GameConst.ANIM_GK_LEFT_HIGH;
				break;

			case DivingDirection.DV_HIGH:
				animation_name = GameConst.ANIM_GK_JUMP_UP;
				break;

			case DivingDirection.DV_HIGH_RIGHT:
				animation_name = GameConst.ANIM_GK_RIGHT_HIGH;
				break;

			case DivingDirection.DV_MID_RIGHT:
				animation_name = GameConst.ANIM_GK_RIGHT_MED;
				break;

			case DivingDirection.DV_LOW_RIGHT:
				animation_name = GameConst.ANIM_GK_RIGHT_BOTTOM;
				break;

			default:
				break;
		}

		_diving_animation = animation_name;
		_is_diving = true;
		_goalie_animation.Stop();
		_goalie_shadow.GetComponent<Animation>().Stop();
		PlayAnimation(animation_name, true);
	}

	/// <summary>
	/// Does nothing when the state is unchanged. Entry actions run before _state is assigned, so
	/// code they call still sees the previous state. Callers must set _direction before requesting
	/// GK_DIVE, because OnDiving reads it.
	/// </summary>
	void SetState(GkState new_state)
	{
		if (new_state != _state)
		{
			switch (new_state)
			{
				case GkState.GK_IDLE:
					_direction = Vector3.zero; // Cut of diving direction
					PlayAnimation("ready", false);
					_is_diving = false;
					break;

				case GkState.GK_MOVE:
					break;

				case GkState.GK_CATCH:
					_goalie_animation.Stop();
					PlayAnimation("catch_01", true);
					break;

				case GkState.GK_DIVE:
					// Special state diving will play only if it is time to,
					// otherwise animation will be ready instead.
					OnDiving();
					break;

				case GkState.GK_HOLD_BALL:
					_goalie_animation.Stop();
					PlayAnimation("ball_hold", true);
					break;

				default:
					break;
			}

			_state = new_state;
		}
	}

	/// <summary>
	/// Midpoint of the two wrists, pushed 0.5 along z by the z part of the unit vector from the
	/// keeper to that midpoint. Example: keeper (0,0,1.5) and midpoint (0,0,2.5) give (0,0,3.0).
	/// Returns the origin if either wrist is missing.
	/// </summary>
	Vector3 GetHandsPosition()
	{
		GameObject go_hand_left = GameObject.Find("L_wrist");
		GameObject go_hand_right = GameObject.Find("R_wrist");
		Vector3 catcher_position = new Vector3(0,0,0);

		// Average hand positions for handiness.
		if (go_hand_left && go_hand_right)
		{
			Vector3 pos_a = go_hand_left.transform.position;
			Vector3 pos_b = go_hand_right.transform.position;

			catcher_position = (pos_a + pos_b) * 0.5f;

			Vector3 to_wrist_1 = (catcher_position - transform.position);
			to_wrist_1.Normalize();

			catcher_position.z += to_wrist_1.z * 0.5f;
		}

		return catcher_position;
	}

	/// <summary>
	/// Predicts the ball at the catch clip's length. It enters GK_CATCH when the ball heads toward
	/// the hands (dot &gt; 0), is still beyond the goalposts' z, and is within CATCH_EPSILON of the
	/// hands. Only x and z are compared, since y is zeroed.
	/// </summary>
	void SelectCatch()
	{
		GameObject go_ball = GetBall();
		GameObject go_bar = GameObject.Find("Goalposts");
		TrajectorySimulation sim = go_ball.GetComponent<TrajectorySimulation>();

		if (go_ball && go_bar && sim)
		{
			float split_time = GetAnimationTimeCatch();
			Vector3 target_hint = sim.GetPositionAtTime(split_time);

			// Get farther hand from future target.
			Vector3 proj_us_to_target = GetHandsPosition() - target_hint;
			Vector3 target = go_bar.transform.position;
			target.x = go_ball.transform.position.x; // Bar correction for ball.

			// Get vector form ball to target.
			Vector3 ball_to_target = target - target_hint;

			// Just horizontal intersection.
			ball_to_target.y = proj_us_to_target.y = 0;	// Horizontal intersection only.

			float dot = Vector3.Dot(proj_us_to_target, ball_to_target);

			// Catch Select. Dot > 0 ball going torwards goalie.
			if ((dot > 0) &&
				(target_hint.z > target.z) &&
				(proj_us_to_target.sqrMagnitude < (CATCH_EPSILON * CATCH_EPSILON)))
			{
				SetState(GkState.GK_CATCH);
			}
		}
	}

	/// <summary>
	/// True when the hands lie clockwise, seen around z, from the line joining the ball to the
	/// goalposts' point at the ball's x.
	/// </summary>
	bool IsLeftSide()
	{
		GameObject go_ball = GameObject.Find("Football");
		GameObject go_bar = GameObject.Find("Goalposts");
		bool is_left = false;

		if (go_ball && go_bar)
		{
			Vector3 directionA = GetHandsPosition(); // Hand position, world first BONE transform.
			Vector3 target = go_bar.transform.position;
			target.x = go_ball.transform.position.x;
			Vector3 directionB = (target - go_ball.transform.position);

			directionA = directionA - go_ball.transform.position;

			is_left = Vector3.Cross(directionA, directionB).z < 0;
		}

		return is_left;
	}

	/// <summary>
	/// Unprojects the screen point at distance -11, then intersects the camera ray with the pitch's
	/// horizontal plane. If that hit lies behind the keeper's z, it uses the plane z = keeper z
	/// instead, with t = n·(p0 - c) / n·(w - c). Example: camera (0,2,10), pitch y 0, world point
	/// (0,1,9) give t = 2 and a hit at (0,0,8).
	/// </summary>
	Vector3 GetWorldPosition(Vector3 screen_position)
	{
		Vector3 goal_point = transform.position;
		screen_position.z = -11;

		Vector3 world_pos = Camera.main.ScreenToWorldPoint(screen_position);
		Vector3 touch_world = new Vector3(0, 0, 0);

		// Unity normally uses left hand rule.
		GameObject pitch = GameObject.Find("pitch");
		Vector3 cam_pos = Camera.main.transform.position;
		Vector3 pitch_pos = pitch.transform.position;
		Vector3 RayDir = world_pos - cam_pos;

		if (Camera.main.transform.position.z > goal_point.z)
		{
			// Always works since cam is in front of GK.
			Vector3 PlaneNormal = Vector3.up;
			float tA = Vector3.Dot(PlaneNormal, pitch_pos - cam_pos);
			float tB = Vector3.Dot(PlaneNormal, world_pos - cam_pos);
			float t = tA / tB;

			touch_world = cam_pos + RayDir * t;
		}

		// touch_world starts at the origin, so when the first plane is skipped and the keeper's z
		// is 1.5, this second plane is used.
		if (touch_world.z < goal_point.z)
		{
			Vector3 PlaneNormal;
			// Adapt for cam slightly rotated.
			if (Camera.main.transform.eulerAngles.z > 0)
			{
				PlaneNormal = Vector3.forward;
			}
			else
			{
				PlaneNormal = Vector3.back;
			}

			pitch_pos = goal_point;
			float tA = Vector3.Dot(PlaneNormal, pitch_pos - cam_pos);
			float tB = Vector3.Dot(PlaneNormal, world_pos - cam_pos);
			float t = tA / tB;

			touch_world = cam_pos + RayDir * t;
		}

		// DEBUG
		Debug.DrawLine(cam_pos, world_pos, Color.magenta);
		Debug.DrawLine(cam_pos, touch_world, Color.yellow);

		return touch_world;
	}

	/// <summary>
	/// Looks the ball up by name on every call; callers get null if no "Football" object exists.
	/// </summary>
	GameObject GetBall()
	{
		return GameObject.Find("Football");
	}

	float GetAnimationTimeCatch()
	{
		string animation_name = "catch_01";
		// Clip length in seconds, used as the look-ahead time for the trajectory prediction in
		// SelectCatch.
		float split_time = GetComponent<Animation>()[animation_name].length;

		return split_time;
	}

	/// <summary>
	/// Example: keeper x 0 and predicted goal x 2.0 give |2.0| &gt; 1.6, so the dive is long.
	/// </summary>
	bool IsLongDive()
	{
		GameObject go_ball = GetBall();
		TrajectorySimulation sim = go_ball.GetComponent<TrajectorySimulation>();
		Vector3 target = sim.GetPositionAtGoal();
		Vector3 dir = target - transform.position;

		Debug.Log("Distance to goal position - " + dir.x.ToString());

		return Mathf.Abs(dir.x) > DISTANCE_TO_LONG_DIVE;
	}

	void CalculateIKPositions()
	{
	}

	/// <summary>
	/// Each GUI pass draws the swipe-length label when the swipe line is visible.
	/// </summary>
	void OnGUI()
	{
		switch (_control_type)
		{
			case 0:
				break;
			case 1:
				break;
			case 2:

				break;
		}

		GUIUpdateInputDebug();
	}

	// Checks if user touch is inside rect given.
	bool IsOnButton(Rect rect)
	{
		Vector3 touch_vector = Vector3.zero;
		if (Input.touchCount > 0)
		{
			touch_vector = Input.GetTouch(0).position;
			touch_vector.y = Screen.height - touch_vector.y;
		}

		return _on_GUI && rect.Contains(touch_vector);
	}

	// Works only for controls on GUI.
	void UpdateControlArrows()
	{
		// Arrow textures.
		Texture arrow_left = Resources.Load("Textures/arrow_l") as Texture;
		Texture arrow_right = Resources.Load("Textures/arrow_r") as Texture;

		Rect button_rect = new Rect(20, 500, 128, 128);
		// This local hides the move_value field, so the arrows translate the keeper directly and
		// do not change the slider value.
		float move_value = 0;

		// Repeat button. Mouse or touch.
		if (GUI.RepeatButton(button_rect, arrow_left) || IsOnButton(button_rect))
		{
			move_value = 0.03f;
			_on_GUI = true;
		}

		button_rect.x += 220;

		// Checked after the left arrow, so holding both arrows leaves -0.03.
		if (GUI.RepeatButton(button_rect, arrow_right) || IsOnButton(button_rect))
		{
			move_value = -0.03f;
			_on_GUI = true;
		}

		if (CanAbortAction())
		{
			if (IsCameraBehind())
			{
				move_value *= -1;
			}

			// The arrows give ±0.03, which passes 0.025; with no arrow held the value is 0 and the
			// keeper returns to idle.
			if (Mathf.Abs(move_value) > 0.025f)
			{
				transform.Translate(move_value, 0, 0);
				SetState(GkState.GK_MOVE);
			}
			else
			{
				SetState(GkState.GK_IDLE);
			}
		}
	}

	void UpdateControlSlider()
	{
		GUIStyle back_style = new GUIStyle();
		GUIStyle thumb_style = new GUIStyle();
		Texture2D control_bar = Resources.Load("Textures/control_bar") as Texture2D;
		Texture2D control_slider = Resources.Load("Textures/control_slider") as Texture2D;

		Rect slider_rect = new Rect((Screen.width * 0.5f) - (control_bar.width * 0.5f), 500, 512, 128);

		back_style.normal.background = control_bar;
		thumb_style.active.background = control_slider;
		thumb_style.normal.background = control_slider;
		thumb_style.hover.background = control_slider;
		thumb_style.padding.top = 0;
		thumb_style.padding.left = 0;
		thumb_style.padding.bottom = 128;
		thumb_style.padding.right = 128;

		float slider_lim_low = -4.0f;
		float slider_lim_high = 4.0f;
		float new_slider = GUI.HorizontalSlider(slider_rect, move_value, slider_lim_low, slider_lim_high, back_style, thumb_style);

		// move_value moves 2.5% of the gap toward the slider each call. Example: move_value 0 and
		// slider 4 give 0.1.
		new_slider = new_slider - move_value;
		move_value += 0.025f * new_slider;

		// GOALKEEPER has been touched by user inside control slider area.
		if (!_on_GUI)
		{
			_on_GUI = GUI.changed;
		}
	}

	// Test function.
	bool IsCameraBehind()
	{
		Camera first_camera = Camera.allCameras[0];
		return (first_camera && (first_camera.transform.forward.z > 0));
	}

	// Breaks player's input if goalkeeper is diving or catching.
	bool CanAbortAction()
	{
		return ((_state != GkState.GK_DIVE) && (_state != GkState.GK_CATCH) && (_state != GkState.GK_HOLD_BALL));
	}

	// ANIMATION DEBUG
	public bool IsJumpUp()
	{
		return GetComponent<Animation>().IsPlaying("jump_up");
	}

	public bool IsTopLeft()
	{
		return GetComponent<Animation>().IsPlaying("top_left");
	}

	public bool IsTopRight()
	{
		return GetComponent<Animation>().IsPlaying("top_right");
	}

	// Show collisions to edit colliders and collisions along new models.
	// Cubes seems to stop on screen.
	void ShowCollisions()
	{
		// Android didn't works in PC with 500 objects.
		int n_cubes = N_DEBUG_CUBES_IOS;

		if (_amimation_show_collisions)
		{
			Material target_mat = Resources.Load("Materials/target") as Material;

			for (int i = 0; i < _collider_list.Length; i++)
			{
				GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
				Vector3 cube_dimensions = _collider_list[i].size;

				cube.GetComponent<Renderer>().material = target_mat;
				cube.transform.position = _collider_list[i].transform.position;
				cube.transform.rotation = _collider_list[i].transform.rotation;
				cube.transform.localScale = cube_dimensions;

				// Override older elements if grid size is smaller than debug cubes.
				// Too much cubes should make game slow too.
				if (_collisions_index >= n_cubes)
				{
					Debug.Break();	// Ask for too many cubes.
				}

				// 2-2-1 Debug cubes added. Remove two older to avoid overrides.
				int clean_index = (_collisions_index + 600) % n_cubes;
				if (_collisions_debug[clean_index] != null)
				{
					GameObject old_cube = _collisions_debug[clean_index];
					GameObject.Destroy(old_cube);
					_collisions_debug[clean_index] = null;
				}

				_collisions_debug[_collisions_index] = cube;

				// Exhausting cubes on Android, no reason to find it.
				if (_collisions_index < (n_cubes - 1))
				{
					_collisions_index++;
				}
				else
				{
					_collisions_index = 0;
				}
			}
		}
		else
		{
			for (int i = 0; i < n_cubes; i++)
			{
				GameObject old_cube = _collisions_debug[i];
				GameObject.Destroy(old_cube);
				_collisions_debug[i] = null;
			}
		}
	}

	/// <summary>
	/// Expects _zones_lines to have been created by CalculateZoneLines, which Reset calls.
	/// </summary>
	public void ShowDebugInput(bool enable)
	{
		for (int i = 0; i < 6; i++)
		{
			if (_zones_lines[i])
			{
				_zones_lines[i].GetComponent<Renderer>().enabled = enable;
			}
		}

		_input_debug.GetComponent<Renderer>().enabled = enable;
	}

	// Draws debug line if input swipe is enabled and visible.
	void DrawDebugInput()
	{
		if (_input_debug && _input_debug.GetComponent<Renderer>().enabled)
		{
			Vector3 pos_a = GetWorldPosition(_start_drag);
			Vector3 pos_b = GetWorldPosition(_end_drag);

			_input_debug.SetPosition(0, pos_a);
			_input_debug.SetPosition(1, pos_b);
		}
	}

	void GUIUpdateInputDebug()
	{
		if (_input_debug && _input_debug.GetComponent<Renderer>().enabled)
		{
			// Length in screen pixels of the last completed swipe.
			Vector3 swipe_distance = _end_drag - _start_drag;
			Rect rect = new Rect(30, 400, 360, 120);
			float distance_swiped = swipe_distance.magnitude;
			GUI.Label(rect, "Swipe length:" + distance_swiped.ToString());
		}
	}

	// Goalie Tap Zones Control.
	void LoadTapButtons()
	{
	}

	/// <summary>
	/// Tap handlers set a fixed direction and dive; GetDivingDirection normalizes it, so (-1,1,0)
	/// is classified like a diagonal swipe of any length.
	/// </summary>
	void OnGoalieTap1()
	{
		_direction = new Vector3(-1, 1, 0);
		SetState(GkState.GK_DIVE);
		Debug.Log("Tap1");
	}

	void OnGoalieTap2()
	{
		_direction = new Vector3(0, 1, 0);
		SetState(GkState.GK_DIVE);
		Debug.Log("Tap2");
	}

	void OnGoalieTap3()
	{
		_direction = new Vector3(1, 1, 0);
		SetState(GkState.GK_DIVE);
		Debug.Log("Tap3");
	}

	void OnGoalieTap4()
	{
		_direction = new Vector3(-1, 0, 0);
		SetState(GkState.GK_DIVE);
		Debug.Log("Tap4");
	}

	void OnGoalieTap5()
	{
		_direction = new Vector3(1, 0, 0);
		SetState(GkState.GK_DIVE);
		Debug.Log("Tap5");
	}

	/// <summary>
	/// Draws one line per boundary vector from (0,1,0) to its endpoint raised by 1 in y, for the
	/// current zone. Lines are created once, then updated and shown only when _show_swipe_lines is
	/// set.
	/// </summary>
	void CalculateZoneLines()
	{
		World world = Camera.main.GetComponent<World>();
		int zone_id = world.GetZoneId();
		Vector3 height_offset = new Vector3(0, 1, 0);
		Vector3 origin = Vector3.zero + height_offset;

		if (_zones_lines == null)
		{
			_zones_lines = new LineRenderer[6];
		}

		Vector3 pos_s, pos_e;
		int negative_sign = 1;

		for (int i = 0; i < 6; i++)
		{
			int index_a, index_b;
			index_a = index_b = 0;
			switch (i)
			{
				case 0:
					index_a = 0;
					index_b = 4;
					break;
				case 1:
					index_a = 1;
					index_b = 4;
					break;
				case 2:
					index_a = 1;
					index_b = 7;
					break;
				case 3:
					index_a = 3;
					index_b = 5;
					break;
				case 4:
					index_a = 2;
					index_b = 5;
					break;
				case 5:
					index_a = 0;
					index_b = 6;
					break;
			}

			// negative_sign keeps its value across iterations, so once changed it also scales the
			// x of later lines.
			pos_s = new Vector3(negative_sign * _zones_definition[zone_id, index_a], _zones_definition[zone_id, index_b], 0);
			pos_e = pos_s + height_offset;

			if (zone_id == 0)
			{
				if ((i == 2) || (i == 5))
				{
					if (pos_e.x == 0)
					{
						negative_sign = ((i == 2) ? -1 : 1);
						pos_e.x = 0.3f * negative_sign;
					}
				}
			}

			if ((zone_id == 2))
			{
				if ((i == 2))
				{
					if (pos_e.x == 0)
					{
						pos_e.x = -0.3f;
					}
				}
			}

			// Create as needed.
			if (_zones_lines[i] == null)
			{
				GameObject go = new GameObject("go" + i.ToString());

				_zones_lines[i] = go.AddComponent<LineRenderer>();
				_zones_lines[i].startWidth = 0.03f;
				_zones_lines[i].endWidth = 0.03f;
			}

			_zones_lines[i].positionCount = 2;
			_zones_lines[i].SetPosition(0, origin);
			_zones_lines[i].SetPosition(1, pos_e);
			_zones_lines[i].GetComponent<Renderer>().enabled = true;
		}

		for (int i = 0; i < 6; i++)
		{
			if (_zones_lines[i])
			{
				_zones_lines[i].GetComponent<Renderer>().enabled = _show_swipe_lines;
			}
		}
	}

    /// <summary>
    /// True when the collision point is higher than the neck bone; false when no "neck" object is
    /// found.
    /// </summary>
    public bool IsUpperCollision(Vector3 collision_pos)
    {
        GameObject neck = GameObject.Find("neck");
        bool collision = false;

        if (neck)
        {
            Transform neck_T = neck.transform;
            neck_T.Translate(Vector3.zero, Space.World);
            collision = (neck_T.position.y < collision_pos.y);
        }

        return collision;
    }

    /// <summary>
    /// Destroys only the shadow object found in Start.
    /// </summary>
    public void DestroyObjects()
    {
        GameObject.Destroy(_goalie_shadow);
    }

    /// <summary>
    /// Makes the touch and mouse handlers take the current touch as a drag start and skip the
    /// height check; cleared by OnUIRelease or when UpdateUserInput sees a touch end.
    /// </summary>
    public void OnUIClick()
	{
		_click_on_GUI = true;
	}

	public void OnUIRelease()
	{
		_click_on_GUI = false;
	}

	bool ClickOnGUI()
	{
		return _click_on_GUI;
	}
}
