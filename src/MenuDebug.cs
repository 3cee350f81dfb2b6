/*
 * Shared debug menu state read by the ball, goal and camera debug panels: the active flag, the
 * font they draw with, and the row positions they hand along. OnGUI draws the backing window, and
 * SaveSettings writes the debug options and each Ground camera pose to PlayerPrefs.
 */
using UnityEngine;

public class MenuDebug : MonoBehaviour 
{
	public bool _active;
	public bool _show_debug_in_game;
	/// <summary>
	/// Row handoffs: BallDebug writes _ball_y_pos for GoalDebug, which writes _goalie_y_pos for
	/// CameraDebug.
	/// </summary>
	[HideInInspector] public int _ball_y_pos;	
	[HideInInspector] public int _goalie_y_pos;
	
	[HideInInspector] public Font _font;
	private float _last_update;
	
	void Start() 
	{
		_active		= false;
		_show_debug_in_game = false;
		_font		= (Font) Resources.Load("pirulen");
		_last_update = 0.0f;
	}

	void OnGUI()
	{
		if(GUI.skin.font != _font)
		{
			GUI.skin.font = _font;
		}
		
		if(_show_debug_in_game)
		{
			Rect debug = new Rect(GameConst.DEBUG_MENU_X, GameConst.DEBUG_MENU_Y, 300, GameConst.DEBUG_HEIGHT);
			float active_height = 420.0f;
			float deactivate_height = 30.0f;
			debug.x -= 20;
			debug.width = 620;
			
			// Active mirrors the in-game flag, so the panels draw whenever the window does.
			_active = _show_debug_in_game;
			
			if(_active)
			{				
				// The window reaches 420 above DEBUG_MENU_Y and 30 below it, for a height of 450.
				debug.y -= active_height;
				debug.height = active_height + deactivate_height;
			}
			else
			{
				debug.y -= deactivate_height;
				debug.height = 60;
			}
			
			GUI.Window(0, debug, WindowsDraw, "Debug Options");
		}
	}
	void WindowsDraw(int windows_id)
	{
	}

	void Update()
	{
		// _last_update is set only in Start, so this skips just the first 0.4 seconds of play.
		if(Time.time-_last_update < 0.4f)
		{			
			return;
		}
		
		if(Input.touchCount > 0)
		{			
		}

		_active &= _show_debug_in_game;
	}
	
	public void SaveSettings()
	{
		Ball ball 	= Utils.GetComponent<Ball>("Football");
		Ground ground	= Utils.GetComponent<Ground>("Stadium");

		PlayerPrefs.SetInt(GameConst.SAVE_KEY_DEBUG_MENU,_active? 1:0);
		PlayerPrefs.SetInt(GameConst.SAVE_KEY_TARGET_ZONE,ground._area_on_goal? 1:0);
		PlayerPrefs.SetInt(GameConst.SAVE_KEY_SHOW_TRAJECTORY,ball._show_trajectory? 1:0);
		PlayerPrefs.SetInt(GameConst.SAVE_KEY_DIFFICULTY,ball._dificulty);
		PlayerPrefs.SetInt(GameConst.SAVE_KEY_RESET_GOALIE_POSITION,ground._always_win? 1:0);

		// The count goes first so a reader knows how many indexed keys follow; each key gets the
		// camera index appended, for example SAVE_KEY_CAMERA_FOV + 0 for camera 0.
		PlayerPrefs.SetInt(GameConst.SAVE_KEY_CAMERA_COUNT,ground._n_cameras);
		for(int i=0; i<ground._n_cameras; i++)
		{
			Camera camera = ground.GetCamera(i);
			PlayerPrefs.SetString(GameConst.SAVE_KEY_CAMERA_NAME + i, camera.name);
			PlayerPrefs.SetFloat(GameConst.SAVE_KEY_CAMERA_TRANSFORM_X + i, camera.transform.position.x);
			PlayerPrefs.SetFloat(GameConst.SAVE_KEY_CAMERA_TRANSFORM_Y + i, camera.transform.position.y);
			PlayerPrefs.SetFloat(GameConst.SAVE_KEY_CAMERA_TRANSFORM_Z + i, camera.transform.position.z);
			PlayerPrefs.SetFloat(GameConst.SAVE_KEY_CAMERA_ROTATION_X + i, camera.transform.eulerAngles.x);
			PlayerPrefs.SetFloat(GameConst.SAVE_KEY_CAMERA_ROTATION_Y + i, camera.transform.eulerAngles.y);
			PlayerPrefs.SetFloat(GameConst.SAVE_KEY_CAMERA_ROTATION_Z + i, camera.transform.eulerAngles.z);
			PlayerPrefs.SetFloat(GameConst.SAVE_KEY_CAMERA_FOV + i, camera.fieldOfView);
		}
	}
}
