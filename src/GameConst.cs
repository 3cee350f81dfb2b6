/// <summary>
/// Holds compile-time constants that the rest of the game shares: scene object names, layer bit
/// values, timing values, the goal-zone count, debug-menu layout, save-key strings, scoring
/// thresholds, goalkeeper animation clip names, achievement identifiers and bracketed text tokens.
/// Because they are const, each value is copied into its callers at compile time, so changing one
/// needs those callers rebuilt.
/// </summary>
public static class GameConst
{
	public const string CAMERA_BEHIND_NAME = "Camera Behind";
	public const string CAMERA_FRONT_NAME = "Main Camera";
	public const string CAMERA_UI_NAME = "UI_Camera_ipad";

	/// <summary>
	/// 256 and 512 are the single bits 1&lt;&lt;8 and 1&lt;&lt;9, so the two values never overlap
	/// and can be combined with bitwise OR.
	/// </summary>
	public const int LAYER_UI_GAME = 256;
	public const int LAYER_UI_MENU = 512;

	public const float END_OF_GAME_TIME_OUT = 3.0f;
	public const float IDLE_TIME_OUT = 0.7f;

	public const int N_GOAL_ZONES = 6;
 
	public const int DEBUG_MENU_X = 250;
	public const int DEBUG_MENU_Y = 500;
	
	public const int DEBUG_HEIGHT = 36;
	public const int DEBUG_WIDTH = 520;   
	
	public const string DEBUG_SEPARATOR = "-------------------------------------------";
	
	public const string TEMP_CAMERA_NAME = "Temp Camera";
	
	/// <summary>
	/// Save keys are plain strings and every key shown here is distinct; changing a value makes
	/// code look up a different stored entry instead of the old one.
	/// </summary>
	public const string SAVE_KEY_DEBUG_MENU = "Show debug menu";
	public const string SAVE_KEY_TARGET_ZONE = "Target zone";
	public const string SAVE_KEY_SHOW_TRAJECTORY = "Show trajectory";
	public const string SAVE_KEY_DIFFICULTY = "Difficulty";
	public const string SAVE_KEY_RESET_GOALIE_POSITION = "Reset goalkeeper";
	
	public const string SAVE_KEY_CAMERA_COUNT = "Camera count";
	public const string SAVE_KEY_CAMERA_NAME = "Camera name";
	public const string SAVE_KEY_CAMERA_TRANSFORM_X = "Transform_x";
	public const string SAVE_KEY_CAMERA_TRANSFORM_Y = "Transform_y";
	public const string SAVE_KEY_CAMERA_TRANSFORM_Z = "Transform_z";
	public const string SAVE_KEY_CAMERA_ROTATION_X = "Rotation_x";
	public const string SAVE_KEY_CAMERA_ROTATION_Y = "Rotation_y";
	public const string SAVE_KEY_CAMERA_ROTATION_Z = "Rotation_z";
	public const string SAVE_KEY_CAMERA_FOV = "Camera FOV";

    public const int SAVES_TO_LEVEL_UP = 3;
	public const int SAVES_TO_POWER_UP = 4;	
	public const int SAVES_TO_EXTRA_LIFE = 5;
	
	public const int INITIAL_LIVES = 3;

	/// <summary>
	/// Both idle constants hold the same clip name, so choosing either one plays the same
	/// animation.
	/// </summary>
	public const string ANIM_GK_IDLE01 = "ready";
	public const string ANIM_GK_IDLE02 = "ready";

	public const string ANIM_GK_LEFT_BOTTOM  = "bottom_left";   
	public const string ANIM_GK_RIGHT_BOTTOM = "bottom_right";
	/// <summary>
	/// Medium and high dives share clip names: LEFT_MED and LEFT_HIGH are both "top_left", and
	/// RIGHT_MED and RIGHT_HIGH are both "top_right".
	/// </summary>
	public const string ANIM_GK_LEFT_MED     = "top_left";        
	public const string ANIM_GK_RIGHT_MED    = "top_right";
	public const string ANIM_GK_LEFT_HIGH    = "top_left";
	public const string ANIM_GK_RIGHT_HIGH   = "top_right";
	public const string ANIM_GK_JUMP_UP      = "jump_up";

	public const float POWERUP_SCALE = 1.15f;
	
#region ach
	
	// Savestats
    public const string SAVE_KEY_MAX_SCORE = "max_score";
    public const string SAVE_KEY_UNREPORTED_SCORE = "unreported_score";
	public const string LEADERBOARD_ID = "1002826";
	
	public const string SAVE_KEY_ACHIEVEMENT_STATE = "achievement";
	public const string SAVE_KEY_ACHIEVEMENT_PERCENT = "achievement_percent";
	public const string SAVE_KEY_TOTAL_SAVES = "total_saves";
    /// <summary>
    /// The stored key ends in "2", unlike the constant's name; readers and writers reach the same
    /// entry only by both using this constant.
    /// </summary>
    public const string SAVE_KEY_POWERUPS_USED = "powerups_used2";
	public const string SAVE_KEY_MAX_SCORE_DATE = "max_score_date";
	public const string SAVE_KEY_MAX_SCORE_TIMES = "max_score_times";
	public const string SAVE_KEY_STATS = "local_stats";
	public const string SAVE_KEY_HOWTOPLAY_SEEN = "seen_howtoplay";

    public const string SAVE_KEY_MUTE = "mute";
	
	
	/// <summary>
	/// Each member carries an explicit integer, so casting to int yields that number rather than
	/// its position; the values step down by ten from X2_MULTIPLIER to PERFECTION.
	/// </summary>
	public enum Achievement
	{
		X2_MULTIPLIER = 1382392,
		X5_MULTIPLIER = 1382382,
		X10_MULTIPLIER = 1382372,
		FIRST_OF_MANY = 1382352,
		A100_SAVES = 1382342,
		A500_SAVES = 1382332,
		A1000_SAVES = 1382322,
		FIRST_POWER = 1382312,
		POWER_SHARE = 1382302,
		BACK_IN_THE_GAME = 1382292,
		THE_HARD_WAY = 1382282,
		BAD_DAY = 1382272,
		HIGH_SCORE_BREAKER = 1382262,
		BUTTER_FINGERS = 1382252,
		OH_SO_POWERFUL = 1382242,
		PERFECTION = 1382232,
	}
	
	public const float LOADING_WAITING_TIME = 2.000f;

    public const int THE_HARD_WAY_NUM_POINTS = 30;
    public const int OH_SO_POWERFUL_NUM_POWERUPS = 10;
    public const int BUTTER_FINGERS_NUM_GOALS = 10;
	
	#endregion ach

#region facebook
    /// <summary>
    /// The token names differ from the constant names, e.g. TEXT_POPUP_GC_DISABLED_TITLE holds
    /// "[GAME_CENTER_LOGIN_TITLE]".
    /// </summary>
    public const string TEXT_FACEBOOK_SCORE_INFO = "[UI_FB_SCORE]";
    public const string TEXT_FACEBOOK_LIKE_INFO = "[UI_FB_LIKE]";
    public const string TEXT_FACEBOOK_INVITE_INFO = "[UI_FB_INVITE]";
    public const string TEXT_FACEBOOK_WALL_SCORE = "[UI_FACEBOOK_WALL_SCORE]";
    public const string TEXT_FACEBOOK_WALL_CAPTION = "[UI_FACEBOOK_WALL_CAPTION]";
    public const string TEXT_POPUP_INTERNET = "[UI_POPUP_INTERNET]";
    public const string TEXT_POPUP_GC_DISABLED_TITLE = "[GAME_CENTER_LOGIN_TITLE]";
    public const string TEXT_POPUP_GC_DISABLED_MESSAGE = "[GAME_CENTER_LOGIN_MESSAGE]";
    public const string TEXT_FACEBOOK_INVITE_MSG = "[UI_FB_INVITE_MSG]";
#endregion
}
