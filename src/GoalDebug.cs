/*
 * Draws the goalkeeper and goal rows of the debug panel, starting at MenuDebug._ball_y_pos and
 * writing the next free row to _goalie_y_pos for CameraDebug. Toggles write straight into
 * Goalkeeper and Ground fields.
 */
using UnityEngine;

public class GoalDebug : MonoBehaviour 
{
	private MenuDebug _menu		= null;
	private Goalkeeper _gk		= null;
	private Ground _ground		= null;
	
	void Start() 
	{		
		GameObject goalkeeper = GameObject.Find("Goalkeeper");
		GameObject stadium = GameObject.Find("Stadium");
		_menu	= Camera.main.GetComponent<MenuDebug>();
		_gk		= goalkeeper.GetComponent<Goalkeeper>();
		_ground	= stadium.GetComponent<Ground>();
	}
	
	void OnGUI()
	{
		if(_menu && _menu._active)
		{
			int xpos = GameConst.DEBUG_MENU_X;
			int ypos = _menu._ball_y_pos;
			Rect debug = new Rect(xpos, ypos, GameConst.DEBUG_WIDTH, GameConst.DEBUG_HEIGHT);
			
			GUI.skin.font = _menu._font;

			_gk._amimation_show_collisions = GUI.Toggle(debug,_gk._amimation_show_collisions,"Show collisions");

			ypos -= GameConst.DEBUG_HEIGHT;
			debug = new Rect(xpos, ypos, GameConst.DEBUG_WIDTH, GameConst.DEBUG_HEIGHT);    	
			_ground._always_win = GUI.Toggle(debug,_ground._always_win,"Always win");

			// Moves up three rows, leaving two rows empty before the targets toggle.
			ypos -= GameConst.DEBUG_HEIGHT*3;
			debug = new Rect(xpos, ypos, GameConst.DEBUG_WIDTH, GameConst.DEBUG_HEIGHT);    	
			_ground._show_goal_zones = GUI.Toggle(debug,_ground._show_goal_zones, "Show targets");
			
			debug.x += 190;
			debug.x += 190;

			ypos -= GameConst.DEBUG_HEIGHT;
			debug = new Rect(xpos, ypos, GameConst.DEBUG_WIDTH, GameConst.DEBUG_HEIGHT);
			
			bool lines = GUI.Toggle(debug,_gk._show_swipe_lines,"Show input debug lines");
			
			debug.x += 300;
			debug.y += 5;
			debug.width -= 300;
			// With the ball row at B this is B minus six times DEBUG_HEIGHT.
			_menu._goalie_y_pos = ypos - GameConst.DEBUG_HEIGHT;

			// ShowDebugInput runs only on a change and before the flag is stored, so the
			// goalkeeper gets each new value once.
			if(lines != _gk._show_swipe_lines)
			{
				_gk.ShowDebugInput(lines);
				_gk._show_swipe_lines = lines;
			}	
			
		}
	}
}
