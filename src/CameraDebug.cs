/*
 * Debug controls for the match camera: a panel toggle between the main and behind cameras, a reset
 * button, and helpers that edit a throwaway clone of the current Ground camera. UpdateCamera makes
 * the clone, UpdateInput moves or turns it from touch drags begun inside _camera_pad_rect, and the
 * Save and Delete helpers hand the result back to Ground. ChangeCamera destroys the clone, so the
 * next UpdateCamera copies whichever camera is current then.
 */
using UnityEngine;

public class CameraDebug : MonoBehaviour 
{
	private MenuDebug _menu	= null;
	private Ground _ground	= null;
	private World _world	= null;

	public bool _second_camera  = false;
	public bool _position_camera= false;
	
	private const float	CAMERA_TRANSLATION_SPEED= 0.25f;	
	private const float CAMERA_ROTATION_SPEED   = 1.0f;
	private Rect _camera_pad_rect;
	/// <summary>
	/// Screen point where the current drag began; Vector3.zero means no drag is in progress.
	/// </summary>
	private Vector3 start_drag;
	private Camera _temp_camera = null;
	
	void Start () 
	{
		_menu	= Camera.main.GetComponent<MenuDebug>();
		_ground = Utils.GetComponent<Ground>("Stadium");
		_world	= Camera.main.GetComponent<World>();
	}
	
	void Update () 
	{
	}

	void UpdateInput()
	{
		Vector3 offset = Vector3.zero;
		if(Input.touchCount > 0)
		{
			if(Input.GetTouch(0).phase == TouchPhase.Began)
			{
				Vector3 start_pos = Input.GetTouch(0).position;
				// Only a touch that begins strictly inside the pad rect starts a drag.
				if(start_pos.x > _camera_pad_rect.x && start_pos.x < _camera_pad_rect.xMax &&
				   start_pos.y > _camera_pad_rect.y && start_pos.y < _camera_pad_rect.yMax)
				{
					start_drag = start_pos;
				}
			}
		}
		else
		{
			start_drag = Vector3.zero;	
		}
		
		if(Input.touchCount > 0)
		{
			if(Input.GetTouch(0).phase == TouchPhase.Moved)
			{		
				if(start_drag != Vector3.zero)
				{
					offset = Input.GetTouch(0).deltaPosition;
				}
			}
		}
		
		if(offset != Vector3.zero)
		{
			// Normalising makes each moved frame a unit step, so drag speed does not change how
			// far the camera goes.
			offset.Normalize();

			_temp_camera.enabled = true;

			if(_position_camera)
			{
				offset.x *= CAMERA_TRANSLATION_SPEED;
				offset.y *= CAMERA_TRANSLATION_SPEED;

				// Turns the screen-space step into the clone's local axes, so a right drag moves
				// it along its own right vector.
				offset = _temp_camera.transform.TransformDirection(offset);
				_temp_camera.transform.position += offset;
			}
			else
			{					
				offset = new Vector3(-offset.y, offset.x, 0);
				offset *= CAMERA_ROTATION_SPEED;
				_temp_camera.transform.eulerAngles += offset;
			}					

		}	
	}
	
	void OnGUI()
	{
		// Debug panel
		if(_menu._active)
		{		
			int xpos = GameConst.DEBUG_MENU_X;
			// Starts at the row GoalDebug left, continuing the panel upward.
			int ypos = _menu._goalie_y_pos;
			Rect debug = new Rect(xpos, ypos, GameConst.DEBUG_WIDTH, GameConst.DEBUG_HEIGHT);
			
			GUI.Label(debug,GameConst.DEBUG_SEPARATOR);
			ypos -= GameConst.DEBUG_HEIGHT;

			debug = new Rect(xpos, ypos, GameConst.DEBUG_WIDTH, GameConst.DEBUG_HEIGHT);    	
			bool second_camera_new = GUI.Toggle(debug,_second_camera,"Camera behind");
			if(GUI.changed && _second_camera != second_camera_new)
			{
				// Second or Main camera
				int cam = (!_second_camera)? 1:0;
				// Index 1 is chosen when switching to the behind camera and 0 when leaving it; the
				// flag changes only after Ground has switched.
				_ground.SwitchToCamera(cam);		
				_second_camera = second_camera_new;
			}

			debug = new Rect(xpos, ypos+180, GameConst.DEBUG_WIDTH, GameConst.DEBUG_HEIGHT);    	
			if(GUI.Button(debug,"Reset"))
			{			
				_world.ForceReset();
			}
		}				
	}

	void SaveCurrentCamera()
	{
		Camera save_cam = _ground.GetCurrentCamera();
		save_cam.transform.position      = _temp_camera.transform.position;
		save_cam.transform.eulerAngles	 = _temp_camera.transform.eulerAngles;
		save_cam.fieldOfView 			 = _temp_camera.fieldOfView;
	}
	
	void ChangeCamera(int new_camera)
	{
		_ground.SwitchToCamera(new_camera);		
		if(_temp_camera)
		{
			Destroy(_temp_camera.gameObject);
		}
	}

	void WindowsDraw(int windows_id)
	{
	}
	
	void DeleteCamera()
	{
		int camera = _ground.DeleteCurrentCamera();
		ChangeCamera(camera);
	}
	
	void SaveCamera()
	{		
		int camera = _ground.AddCamera(_temp_camera);
		ChangeCamera(camera);		
	}

	void UpdateCamera()
	{
		if(_temp_camera == null)
		{
			Camera cam 	= _ground.GetCurrentCamera();
			_temp_camera = Instantiate(cam);
			World world = _temp_camera.GetComponent<World>();
			CameraDebug temp_debug = _temp_camera.GetComponent<CameraDebug>();
			AudioListener listener = _temp_camera.GetComponent<AudioListener>();
			
			// The clone copies every component, so its World and CameraDebug are removed to keep
			// them from running twice, and its AudioListener so the scene keeps one listener.
			if(world)
			{
				Destroy(world);
			}
			
			if(temp_debug)
			{			
				Destroy(temp_debug);		
			}
			
			if(listener)
			{			
				Destroy(listener);		
			}
			
			_temp_camera.name 			= GameConst.TEMP_CAMERA_NAME;
			// Mask 1 renders layer 0 only.
			_temp_camera.cullingMask	= 1; 
		}
	}
}
