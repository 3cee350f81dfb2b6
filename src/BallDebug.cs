/*
 * Draws the ball rows of the debug panel while MenuDebug is active, writing the toggle and slider
 * values straight into Ball fields. Rows stack upward from y 464, and the next free row goes to
 * MenuDebug._ball_y_pos for GoalDebug.
 */
using UnityEngine;

public class BallDebug : MonoBehaviour 
{
	private MenuDebug _menu	= null;
	private Ball _ball 		= null;

	void Start() 
	{
		_menu = Camera.main.GetComponent<MenuDebug>();
		_ball = Utils.GetComponent<Ball>("Football");
	}
	
	void OnGUI()
	{
		if(_menu && _menu._active)
		{
			int xpos = GameConst.DEBUG_MENU_X;
			int ypos = 464;
			Rect debug = new Rect(xpos, ypos, GameConst.DEBUG_WIDTH, GameConst.DEBUG_HEIGHT);
			
			GUI.skin.font = _menu._font;
			
			GUI.Label(debug,GameConst.DEBUG_SEPARATOR);
			ypos -= GameConst.DEBUG_HEIGHT;

			debug = new Rect(xpos, ypos, GameConst.DEBUG_WIDTH, GameConst.DEBUG_HEIGHT);    	
			_ball._show_trajectory = GUI.Toggle(debug,_ball._show_trajectory,"Show trajectory");

			ypos -= GameConst.DEBUG_HEIGHT;
			debug = new Rect(xpos, ypos, GameConst.DEBUG_WIDTH, GameConst.DEBUG_HEIGHT);    	
			GUI.Label(debug, "Speed");

			debug.x += 300;
			debug.y += 5;
			debug.width -= 300;
			// The cast truncates the 1 to 6 float, so 6 needs the slider at its right end.
			_ball._dificulty = (int) GUI.HorizontalSlider(debug, _ball._dificulty, 1, 6);
			_ball.UpdateDifficulty();	
			_menu._ball_y_pos = ypos - GameConst.DEBUG_HEIGHT;
		}
	}
}
