using UnityEngine;

public class MenuDebug : MonoBehaviour 
{
	public bool _active;
	public bool _show_debug_in_game;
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
		// The font is set only when it differs, so the skin is not reassigned on every OnGUI call.
		if(GUI.skin.font != _font)
		{
			GUI.skin.font = _font;
		}
		
		if(_show_debug_in_game)
		{
			Rect debug = new Rect(250, 500, 300, 36);
			float active_height = 420.0f;
			float deactivate_height = 30.0f;
			debug.x -= 20;
			debug.width = 620;
			
			// The panel is active exactly when in-game debug is shown, so the collapsed branch
			// below is never taken.
			_active = _show_debug_in_game;
			
			if(_active)
			{				
				// The window grows upward from y 500: with the panel active it spans 450 pixels
				// starting at y 80.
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
		// Checks are limited to one every 0.4 seconds after _last_update.
		if(Time.time-_last_update < 0.4f)
		{			
			return;
		}
		
		if(Input.touchCount > 0)
		{			
		}

		_active &= _show_debug_in_game;
	}
	
	/// <summary>
	/// Camera entries are keyed by index after the count, so loading code must read "Camera count"
	/// first and use the same key names.
	/// </summary>
	public void SaveSettings()
	{
		Ball ball 	= Utils.GetComponent<Ball>("Football");
		Ground ground	= Utils.GetComponent<Ground>("Stadium");

		PlayerPrefs.SetInt("Show debug menu",_active? 1:0);
		PlayerPrefs.SetInt("Target zone",ground._area_on_goal? 1:0);
		PlayerPrefs.SetInt("Show trajectory",ball._show_trajectory? 1:0);
		PlayerPrefs.SetInt("Difficulty",ball._dificulty);
		PlayerPrefs.SetInt("Reset goalkeeper",ground._always_win? 1:0);

		PlayerPrefs.SetInt("Camera count",ground._n_cameras);
		for(int i=0; i<ground._n_cameras; i++)
		{
			Camera camera = ground.GetCamera(i);
			PlayerPrefs.SetString("Camera name" + i, camera.name);
			PlayerPrefs.SetFloat("Transform_x" + i, camera.transform.position.x);
			PlayerPrefs.SetFloat("Transform_y" + i, camera.transform.position.y);
			PlayerPrefs.SetFloat("Transform_z" + i, camera.transform.position.z);
			PlayerPrefs.SetFloat("Rotation_x" + i, camera.transform.eulerAngles.x);
			PlayerPrefs.SetFloat("Rotation_y" + i, camera.transform.eulerAngles.y);
			PlayerPrefs.SetFloat("Rotation_z" + i, camera.transform.eulerAngles.z);
			PlayerPrefs.SetFloat("Camera FOV" + i, camera.fieldOfView);
		}
	}
}
