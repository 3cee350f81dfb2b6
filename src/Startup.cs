using System;
using System.Xml;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.Core;
using MelriLor.CrossPromo;
using Facebook.Unity;

public class Startup : MonoBehaviour
{
    private bool                _first_game = false;        // We will turn this flag off after the very first time the game is launched
    private AudioSource         _music;                     // The menu music
    private bool                _sound_mute = false;	    // Set to true to avoid playing sound at menu
    private GameObject          popup_reset_stats;
    private GameObject          popup_connect_network;
    private GameObject          popup_facebook;
    private NetworkReachability network = NetworkReachability.NotReachable;
    private GameObject          control_text;
    private string              _text_fb_wall_score;
    private string              _text_fb_wall_caption;
    private string              _text_popup_internet;	
    private string              _text_fb_invite_msg;

    // Game Center related strings
    public string _text_popup_gc_disabled_title;
    public string _text_popup_gc_disabled_message;

    public static bool          MoreGamesShowing{ get; private set; } // Are We showing more games? 
    
    private static StringTable  string_table = null;

    /// <summary>
    /// This lazily creates a table on first access, but TranslateUI replaces string_table with a
    /// new instance each time it runs.
    /// </summary>
    public static StringTable StringTable
    {
        get
        {
            if ( string_table == null )
            {
                string_table = new StringTable();
            }

            return string_table;
        }
    }

    private const float iphone4_screen_aspect_ratio = 3.0f / 2.0f;
    private const float iphone4_camera_ortho_size = 32.0f;
    [SerializeField] private float squarest_aspect_ratio = 4.0f / 3.0f;
    [SerializeField] private float squarest_orthographic_size = 38.0f;
    [SerializeField] private float wide_aspect_ratio_for_numeric_lerp = 16.0f / 9.0f;
    [SerializeField] private float wide_orthographic_size_for_numeric_lerp = 28.0f;
    [SerializeField] private float widest_aspect_ratio = 2.0f;

    // Tabs to manage
    [SerializeField]
    private GameObject melrilor_managers;

    private GameObject      panelStatistics;
    private GameObject      panelMain;
    private GameObject      panelResults;

    private WebView         moregames_webview = null;	// More games webview if needed
           
	void Start()
    {
        MoreGamesShowing = false;

        // The managers object is kept across scene loads. Running Start again would create another
        // copy.
        GameObject melrilor_managers_instance = Instantiate(melrilor_managers);
        DontDestroyOnLoad(melrilor_managers_instance);

        FB.Init(delegate
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
        });

        // Initialize GameCenter
        GameObject gmObject = new GameObject("TellarenGameCenterManager");
        gmObject.AddComponent<TellarenGameCenterManager>();

        // Load the whole UI from prefabs
        GameObject uiObject = (GameObject)Instantiate(Resources.Load("Prefabs/UI"));
        // This runs straight after instantiating so that iOS-only nodes are gone before
        // translation and button wiring.
        GameObject[] iOSObjects = GameObject.FindGameObjectsWithTag("iOSOnly");
        foreach (GameObject iOSObj in iOSObjects)
            Destroy(iOSObj);

        uiObject.name = "UI";

        // This has to follow the rename above, because TranslateUI finds the root by the name
        // "UI".
        TranslateUI();
        SetGoalComURL();

        Utils.SetLabel("Scoring/high_score/highScoreValue", 0.ToString());
        Utils.SetLabel("Scoring/score/scoreValue", 0.ToString());

        // Set the central n' only action: create the world (the game)
        CreateGameplayScene createGameWorldScript = uiObject.AddComponent<CreateGameplayScene>();		
        Utils.SetAction<UIActionBtn>("button_arcade", createGameWorldScript.CreateWorld);

        // Change the main UI panel only after 2 seconds
        GameObject splashBackgroundObject = GameObject.Find("splashPanel/Background");
        if (splashBackgroundObject != null)
        {
            UIBtnChangePanel changePanelScript = splashBackgroundObject.GetComponent<UIBtnChangePanel>();
            TimerUI timerScript = splashBackgroundObject.AddComponent<TimerUI>();
            timerScript.SetChangePanel(changePanelScript, GameConst.LOADING_WAITING_TIME);
        }

        // Set up all the buttons		
        Utils.SetAction<UIActionBtn>("resultsPanel/3.GC leaderboard/button_GC_leaderboard", ShowLeaderboard);
        EnableUIGame(false);

        // Adjust visibility of all layers and aspect ratio of all cameras at launch
        var cameras = Camera.allCameras;
        foreach (Camera cam in cameras)
        {
            // A mask of 0 or 1 is skipped; every other camera is moved onto layer 9 only, given
            // the computed ortho size, and has its AudioListener disabled.
            if (cam.cullingMask > 1) // Anything between spritetext and skybox
            {
                cam.cullingMask = GameConst.LAYER_UI_MENU;
                cam.enabled = true; // We are deactivating main menu camera somewhere else, but this will be needed at the end
                AudioListener audioListenerAtCamera = cam.GetComponent<AudioListener>();
                if (audioListenerAtCamera != null)
                {
                    audioListenerAtCamera.enabled = false;
                }

                float aspect_ratio = (float)Screen.width / Screen.height;
                // This is an exact float comparison, so only a screen whose width/height rounds to
                // exactly 1.5 (for example 960x640) takes the fixed size of 32. Any other ratio
                // goes through the clamped interpolation below.
                if (aspect_ratio == iphone4_screen_aspect_ratio)
                {
                    cam.orthographicSize = iphone4_camera_ortho_size;
                }
                else
                {
                    float aspect_ratio_clamped = Mathf.Clamp(aspect_ratio, squarest_aspect_ratio, widest_aspect_ratio);
                    // Linear in aspect ratio between the 4:3 and 16:9 anchors, and unclamped
                    // beyond them, so a 2:1 screen extrapolates past 28. Example: 4:3 gives t = 0
                    // and size 38; 16:9 gives t = 1 and size 28; 2:1 gives t = 1.5 and size 23.
                    float lerp_time = (aspect_ratio_clamped - squarest_aspect_ratio) / (wide_aspect_ratio_for_numeric_lerp - squarest_aspect_ratio);
                    cam.orthographicSize = Mathf.LerpUnclamped(squarest_orthographic_size, wide_orthographic_size_for_numeric_lerp, lerp_time);
                }
            }
        }

        // Turn off main camera (All what this camera used to see has been moved to a culling mask of 1<<9)
        Camera.main.cullingMask = 0;

		Utils.SetAction<UIBtnChangePanel>("1.Stats/button_statistics", UpdateStatisticsScreen );

		Utils.SetAction<UIActionBtn>("1.resetStatistics/button_resetStatistics", ConfirmResetStatistics );

		// Button for tutorial (second screen)
		Utils.SetAction<UIBtnChangePanel>("howToPanel_page1/btn_tap", SetupTutorialSecondScreen);

		// Option button instead of the options and exit options that are hidden
		Utils.SetAction<UIBtnChangePanel>("anim_left/3.options/button_options", OnOptionButton );

		// Sound and fullscreen
		_sound_mute       = (PlayerPrefs.GetInt(GameConst.SAVE_KEY_MUTE, 0) == 0 ? false : true);
		
		Utils.SetAction<UIActionBtn>("popup_confirm/text_continue/button_yes", ResetStatistics);
		Utils.SetAction<UIActionBtn>("popup_confirm/text_continue/button_no", HideResetStatistics);
		popup_reset_stats = GameObject.Find("popup_confirm");
		
		Utils.SetAction<UIActionBtn>("popup_connect/text_connect/button_ok", DismissConnectDialog);
		popup_connect_network = GameObject.Find("popup_connect");
		
		Utils.SetAction<UIActionBtn>("facebook_popup/text_connect/button_ok", DismissFacebookDialog);	
		popup_facebook = GameObject.Find("facebook_popup");
		control_text = GameObject.Find("facebook_popup/text_connect");

		// This must come after _sound_mute is read from prefs, so the toggle's visual state
		// matches the saved setting before MuteMusic applies it.
		UIStateToggleBtn muteToggleScript = Utils.SetAction<UIStateToggleBtn>("optionsPanel/anim_left/1.Sound/button_sound", OnMuteButton );
		if (_sound_mute)
			muteToggleScript.ToggleState();
		// This runs before SetupMusic, so only the click sound is muted here; PlayMusic later
		// applies _sound_mute to the new AudioSource.
		MuteMusic (_sound_mute);
		
		// Check if it the first time playing
		_first_game = true;
		
		// Set up the menu music
		SetupMusic();

        // Set up events for connection popups
 		Utils.SetAction<UIBtnWWW>("4.moreGames/button_moreGames", MoreGames);
		Utils.SetAction<UIBtnWWW>("2.rateGame/button_rateGame", RateGame);
		Utils.SetBtnURL("2.rateGame/button_rateGame", Links.RateGame());
		panelMain       = GameObject.Find("mainPanel");
		panelResults    = GameObject.Find("resultsPanel");
		panelStatistics = GameObject.Find("statisticsPanel");
		ShowPopupConnect(false);
		ShowPopupConfirm(false);
		ShowPopupFacebook(false);

		// Set up the Facebook menu
		Utils.SetAction<UIBtnWWW>("btn_facebook_like", FBLikeUs);
		Utils.SetAction<UIBtnWWW>("btn_facebook_invite", FBInvite);
		Utils.SetAction<UIBtnWWW>("btn_facebook_score", FBScore);
		Debug.Log("Initializing Facebook");

        // Set default URL for FB like icon
        GameObject fblike_btn = GameObject.Find("btn_facebook_like");
        if (fblike_btn)
        {
            UIBtnWWW btn_fblike = fblike_btn.GetComponent<UIBtnWWW>();
            btn_fblike.URL = "http://www.facebook.com/examplestudio";
        }
    }
    
    // Set up the menu music
    private void SetupMusic()
    {
        _music = gameObject.AddComponent<AudioSource>();
        _music.clip = (AudioClip)Resources.Load("audio/GCK_theme_music");
        _music.loop = true;
        // PlayMusic expects _music to exist, so it can only be called after this method has run.
        PlayMusic(true);
    }
    
    //*********************	
    // Sound/fullscreen related methods
    
    // Auxiliar methods to avoid conflict with unity
    public bool IsMusicMuted()
    {
        return _sound_mute;
    }
    
    public void MuteMusic(bool mute)
    {
        AudioSource soundClick = Utils.GetComponent<AudioSource>("menuClick");
        if (soundClick)
            soundClick.mute = mute;
        
        if (_music)
            _music.mute = mute;
        _sound_mute = mute;
        Debug.Log("Muting the sound at the main menu: " + (mute ? "YES" : "NO"));
        // The choice is persisted as 0/1 under "mute" and read back in Start.
        PlayerPrefs.SetInt(GameConst.SAVE_KEY_MUTE, (mute ? 1 : 0));
        PlayerPrefs.Save();
    }
    
    public bool IsFirstGame()
    {	return _first_game; }
    
    private void OnMuteButton()
    {
        _sound_mute = !_sound_mute;
        MuteMusic(_sound_mute);
    }
    
    // Print menu if it turned off
    private void OnOptionButton()
    {
        UIStateToggleBtn muteToggleScript = Utils.GetComponent<UIStateToggleBtn>("optionsPanel/anim_left/1.Sound/button_sound");
        // This re-syncs the toggle when its StateNum (0 = unmuted, 1 = muted) disagrees with
        // _sound_mute.
        bool bNeedToReEdit = (_sound_mute && muteToggleScript.StateNum == 0) || (!_sound_mute && muteToggleScript.StateNum == 1);
        
        if (bNeedToReEdit)
            muteToggleScript.ToggleState();
    }

    void Update()
    {
        // Check connectivity at the beginning
        if (_first_game) {
            ShowPopupConnect(false);
        }
    }

    // Utility function to translate all strings into the language used by the game
	//
    // Recursively descends the UI tree and translates all strings with [ID_GOES_HERE] labels
	int TranslateTree( Transform t, StringTable string_table ) 
	{				
		int translation_count = 0;

        SpriteText txt = t.GetComponent<SpriteText>();
        if ( txt != null ) 
        {
			// This counts every SpriteText visited, including ones left untouched or set to
			// "!NO_ID!", so the total is not the number actually translated.
			++translation_count;

			string translation = string_table.GetTranslationForLabel(t.name);
            // A label mapped to this marker keeps whatever text the prefab already has. Unknown
            // labels still overwrite it with "!NO_ID!".
            if (translation != "*DO_NOT_TRANSLATE*")
            {
                txt.Text = translation;
            }
		}

		foreach ( Transform child in t )
		{
			translation_count += TranslateTree(child, string_table);
		}

		return translation_count;
	}
	
	/// <summary>
	/// This must run after the UI prefab is instantiated and named "UI", because it looks the
	/// object up by that name. It also fills the cached Facebook and popup strings used later.
	/// </summary>
	void TranslateUI() 
	{
        // Get the UI from the scene
        GameObject uiObject = GameObject.Find("UI");
		if ( uiObject == null )
		{
			Debug.LogError("TranslateUI(): Couldn't find panelManager!");
			return;	
		}
		
		// Build a StringTable containing the contents of the string file that we need for this device's System.Language
		string_table = new StringTable();

		// Translate all of the strings in the UI (UI_Game doesn't exist yet, hence we can't translate it)
		TranslateTree(uiObject.transform, string_table);

		// Save useful translations for later
		_text_fb_wall_score = string_table.Translate(GameConst.TEXT_FACEBOOK_WALL_SCORE);
		_text_fb_wall_caption = string_table.Translate(GameConst.TEXT_FACEBOOK_WALL_CAPTION);
		_text_popup_internet = string_table.Translate(GameConst.TEXT_POPUP_INTERNET);
		_text_fb_invite_msg = string_table.Translate(GameConst.TEXT_FACEBOOK_INVITE_MSG);	
	
		// Game Center messages
		_text_popup_gc_disabled_title = string_table.Translate(GameConst.TEXT_POPUP_GC_DISABLED_TITLE);
		_text_popup_gc_disabled_message= string_table.Translate(GameConst.TEXT_POPUP_GC_DISABLED_MESSAGE);	
	}

	private bool CanEnableUIObject(GameObject ui_object)
	{
        if (!ui_object)
		    return false;
		// The "top_hud" and "popups" nodes, and their subtrees, are never toggled by
		// EnableUIInGame.
		return (ui_object.name != "top_hud") && (ui_object.name != "popups");
	}

	/// This function enable UI nodes in the UI_Game containter
	public void EnableUIInGame(GameObject ui_object, bool enable ) 
	{
		if ((ui_object) && CanEnableUIObject(ui_object))
		{
			ui_object.SetActive(enable);

			// Show at first the main vertical panel
			if (enable && (ui_object.name == "Menu System"))
			{
	        	GameObject mainPanel = GameObject.Find("mainPanel");
				this.EnableUIInGame(mainPanel, true);

				// Don't show the popup
				ShowPopupConnect(false);
			}
			else
			{
				// Unity iterator for child transforms
				for (int i = 0; i < ui_object.transform.childCount; i++)
					this.EnableUIInGame(ui_object.transform.GetChild(i).gameObject, enable);
			}
		}
	}

    /// This function enable ALL UI nodes, required by fading scripts for example
    public void EnableUIObject(GameObject ui_object, bool enable)
    {
        if (ui_object)
        {
            ui_object.SetActive(enable);

			// Show at first the main vertical panel and none of the rest
			if (enable && (ui_object.name == "Menu System"))
			{
				// Showing only ghe main vertical panel
				for (int i = 0; i < ui_object.transform.childCount; i++)
				{
					GameObject childNode = ui_object.transform.GetChild(i).gameObject;
					this.EnableUIObject(childNode, enable);
					if (childNode.name != "mainPanel")
						childNode.SetActive(false);
				}
			}
			else
			{
				// Unity iterator for child transforms
				for (int i = 0; i < ui_object.transform.childCount; i++)
					this.EnableUIObject(ui_object.transform.GetChild(i).gameObject, enable);
			}
        }
    }

    // This function enable UI nodes in the UI_Game containter
    public void EnableUIGame(bool enable)
    {
		
        GameObject uiGame = GameObject.Find("UI_Game");
        if (uiGame)
		{
			// Unity iterator for child transforms
			for (int i = 0; i < uiGame.transform.childCount; i++)
            	EnableUIObject(uiGame.transform.GetChild(i).gameObject, enable);
		}
    }

    // This function enable UI nodes in the UI_menus containter
    public void EnableUIMenu(bool enable)
    {
        GameObject uiMenu = GameObject.Find("UI_menus");
        if (uiMenu)
		{
			// Unity iterator for child transforms
			for (int i = 0; i < uiMenu.transform.childCount; i++)
            	EnableUIObject(uiMenu.transform.GetChild(i).gameObject, enable);
		}
		
		if (enable)
			_first_game = false;

		// Check internet
		ShowPopupConnect(false);		
    }
	
	// Hide UI Menu or show it depending on whether the panel should be hidden or not
    void HideUIMenu(GameObject panel, bool hide)
    {
        if (panel) {
			EnableUIObject(panel, !hide);
		}
    }
	
    // This function Start/Stop the menu music
    public void PlayMusic(bool play)
    {
        if (play)
            _music.Play();
        else
            _music.Stop();
        
        // Mute is reapplied on every play or stop, so music stays silent whenever _sound_mute is
        // set.
        _music.mute = _sound_mute;
        Debug.Log("Playing the music at the main menu: " + (play ? "YES" : "NO"));
    }
    
    // This method pre-cache ads
    private void StartAds()
    {
        MelriLor.Advertising.Advertising.CacheInterstitial(null);
    }

    // Achievements button method
    public void ShowAchievements()
    {
        Debug.Log("Achievements button clicked.");
        TellarenGameCenterManager.GetInstance().ShowAchievements();
        if (!_sound_mute)
            PlayMusic(true);
    }

    // Leaderboard button method
    public void ShowLeaderboard()
    {
        Debug.Log("Leaderboard button clicked.");
        TellarenGameCenterManager.GetInstance().ShowLeaderboard();
        if (!_sound_mute)
            PlayMusic(true);
    }

	// Confirm reset popup
    public void ShowPopupConfirm(bool show)
    {
		// A global Find misses inactive objects, so the lookup falls back to a direct child of
		// "UI", which Transform.Find can reach even while inactive.
		popup_reset_stats = GameObject.Find("popup_confirm");

        GameObject uiObject = GameObject.Find("UI");
        if (uiObject != null)
        {
            Transform aTransform = uiObject.transform.Find("popup_confirm");
            if (aTransform != null)
            {
                popup_reset_stats = aTransform.gameObject;
            }
        }

        if (popup_reset_stats) {
			EnableUIObject(popup_reset_stats, show);
		}
    }
	
    // Popup to connect to the Internet
    public void ShowPopupConnect(bool show)
    {
        if (popup_connect_network) {		
			EnableUIObject(popup_connect_network, show);
		}
    }
	
    // Popup used for everything
    public void ShowPopupFacebook(bool show)
    {
        if (popup_facebook)
		{		
			EnableUIObject(popup_facebook, show);
		}
    }
	
	public void SetTextPopupFacebook(string text)
	{
		Debug.Log("Setting the text at the FB popup");
        if (popup_facebook)
        {
			// Get the text control
			if (control_text == null)
				Debug.Log("facebook_popup/text_connect not found");
			
			// Only logs if the control or its SpriteText is missing; the following line then
			// dereferences them regardless.
			SpriteText facebook_text = control_text.GetComponent<SpriteText>();
			if (facebook_text == null)
				Debug.Log("sprite text not found");

			// Update text
			facebook_text.Text = text;
		}
	}
	
	// Method to update statistics screen in the game
	void UpdateStatisticsScreen()
	{
		// Get the singleton at the beginning
        TellarenGameCenterManager GCManager = TellarenGameCenterManager.GetInstance();		
	
		// This will close the other dialogs too
		ShowPopupConfirm(false);
        Utils.SetLabel("results_group/kicks_saved",         GCManager.GetStat(TellarenGameCenterManager.Stats.KICKS_SAVED).ToString());
		Utils.SetLabel("results_group/kicks_missed",        GCManager.GetStat(TellarenGameCenterManager.Stats.KICKS_MISSED).ToString());
		Utils.SetLabel("results_group/games_played",        GCManager.GetStat(TellarenGameCenterManager.Stats.GAMES_PLAYED).ToString());
		Utils.SetLabel("results_group/extra_lives_earned",  GCManager.GetStat(TellarenGameCenterManager.Stats.EXTRA_LIVES_EARNED).ToString());
		Utils.SetLabel("results_group/highest_score",       GCManager.GetStat(TellarenGameCenterManager.Stats.HIGHEST_SCORE).ToString());
		Utils.SetLabel("results_group/highest_multiplier",  GCManager.GetStat(TellarenGameCenterManager.Stats.HIGHEST_MULTIPLIER).ToString());
    }
	
	// Method to trigger panel to reset stats
	void ConfirmResetStatistics()
	{
		HideUIMenu(panelStatistics, true); // isHide = true -> hide panel
		ShowPopupConfirm(true);
	}
	
	// Method to re-show statistics
	void HideResetStatistics()
	{
		HideUIMenu(panelStatistics, false); // isHide = false -> show panel
		ShowPopupConfirm(false);
	}
	
	// Method to reset all statistics from the game
    void ResetStatistics()
    {
		HideUIMenu(panelStatistics, false); // isHide = false -> show panel
		ShowPopupConfirm(false);
		
		Debug.Log("Reset Stats button clicked.");
        TellarenGameCenterManager.GetInstance().ResetStats();
		UpdateStatisticsScreen();		
    }
	
	// Method to hide Connect dialog
	void DismissConnectDialog()
	{
		HideUIMenu(panelMain, false);
		ShowPopupConnect(false);
	}
	
	// Method to hide FB dialog
	void DismissFacebookDialog()
	{
		HideUIMenu(panelMain, false);
		ShowPopupFacebook(false);
	}

    // Show more games
    void MoreGames()
    {
        Debug.Log("Pressed More games button");
        network = Application.internetReachability;
        if (network == NetworkReachability.NotReachable)
        {
            Debug.Log("Showing offline More games screen");
		    HideUIMenu(panelMain, true);
            ShowPopupConnect(true);
            _first_game = false;
        }
        else
        {
            base.StopCoroutine("ShowMoreGames");
            base.StartCoroutine("ShowMoreGames");
        }
    }

    IEnumerator ShowMoreGames()
    {
        MoreGamesShowing = true;

        //Destroy the webview to cover the scenario where the Close button isn't working!
        if (moregames_webview != null && moregames_webview.Closed)
        {
            moregames_webview.Dispose();
            moregames_webview = null;
        }

        if (moregames_webview == null || !moregames_webview.Loaded)
        {
            //Wait for the cross promo to fade out before showing the webview
            yield return new WaitWhile(() => Singleton<CrossPromo>.Instance.IsShowing);
            Singleton<CrossPromo>.Instance.Pause();

            Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
            Handheld.StartActivityIndicator();

            // Create and open web view.
            if (moregames_webview == null) //No need to create another webview, if there is one in existence - the load will take care of it.
            {
                moregames_webview = new WebView("CrossClose");
            }
            moregames_webview.Load(new Uri(Links.MoreGames()));

            yield return new WaitUntil(() => moregames_webview.Loaded);
            Handheld.StopActivityIndicator();
        }

        if (moregames_webview != null)
        {
            moregames_webview.Show();

            // Wait for it to be closed.
            yield return new WaitUntil(() => (moregames_webview.Closed) || Input.GetKey(KeyCode.Escape));

            //Hide the webview if it was cancelled by pressing the escape key.
            if (Input.GetKey(KeyCode.Escape) && !moregames_webview.Closed)
            {
                moregames_webview.Hide();
            }

            Singleton<CrossPromo>.Instance.Resume();
        }

        MoreGamesShowing = false;
    }

    // Rate this game
    void RateGame()
    {
        Debug.Log("Pressed Rate game button");
        network = Application.internetReachability;
		if (network == NetworkReachability.NotReachable)
        {
            Debug.Log("Showing offline Rate game screen");
			// Update popup FB text and show it
			HideUIMenu(panelMain, true); // isHide = true -> hide panel
			SetTextPopupFacebook(_text_popup_internet);
            ShowPopupFacebook(true);
        }
    }

	
	//*********************	
	// Facebook utils
	void FBLikeUs()
	{
	}

	void FBInvite()
	{
		Debug.Log( "Pressed Facebook invite!" );

		if (!FB.IsLoggedIn) {
			// The login callback continues the invite. DoFBInvite does nothing if login did not
			// succeed.
			FB.LogInWithReadPermissions (null, DoFBInvite);
		} else {
			DoFBInvite (null);
		}
	}

    void DoFBInvite (ILoginResult result)
    {
        if (!FB.IsLoggedIn)
            return;

        FB.AppRequest(	_text_fb_invite_msg, 
			              	       null,
						      null,
						            null,
						                           null,
						                          "",
						                          "",
						     null);
    }
		
	public void FBScore()
	{
		if (!FB.IsLoggedIn) {
			FB.LogInWithReadPermissions (null, DoFBScore);
		} else {
			DoFBScore (null);
		}
	}

    void DoFBScore (ILoginResult result)
	{
        if (!FB.IsLoggedIn)
            return;

        // Share
        SpriteText txt = Utils.GetComponent<SpriteText>("results_data/results_final_score");

        string link = "http://links.studio.example/gck/facebook";
        string imageUrl = "http://links.studio.example/gck/icon";
        // The shared description is the translated score prefix followed by the final score
        // label's current text.
        FB.FeedShare(string.Empty, new System.Uri(link), "Flick Kick Goalkeeper", _text_fb_wall_caption,
				                      _text_fb_wall_score + " " + txt.Text,
				               new System.Uri(imageUrl));
	}

    // Callback method for ProcessResult that outputs result data to the console.
    void completionHandler(string error, object result)
    {
        if (error != null)
            Debug.LogError(error);
        else
            ResultLogger.logObject(result);
    }


	//*********************
	// Part of the Tutorial panel (that is why I added it to Startup instead of Tutorial)
	private void SetupTutorialSecondScreen()
	{
		// Get the tutorial flag
        TellarenGameCenterManager GCManager = TellarenGameCenterManager.GetInstance();
        GCManager.SetHowToPlaySeenFlag(true);
		
		// See if we come from the second screen
		if (GCManager._game_after_tutorial)
		{
			// The tap button will play the game
			CreateGameplayScene createGameWorldScript = Utils.GetComponent<CreateGameplayScene>("UI");
			UIBtnChangePanel tutorialScreen2Script    = Utils.SetAction<UIBtnChangePanel>("howToPanel_page2/btn_tap", createGameWorldScript.CreateWorld);
			tutorialScreen2Script.panel = null;
		}
		else
		{
			// The tap button will show the screen with all the installed games
			UIBtnChangePanel tutorialScreen2Script  = Utils.GetComponent<UIBtnChangePanel>("howToPanel_page2/btn_tap");
			tutorialScreen2Script.scriptWithMethodToInvoke = null;
			tutorialScreen2Script.methodToInvoke = null;
			tutorialScreen2Script.panel = "playPanel";
		}
		
		GCManager._game_after_tutorial = false; // Avoid setting up this function again
	}
	
	
	//*********************
	// Part of the Results panel (GoalCom)
	private void SetGoalComURL()
	{
		// Languages not listed fall back to the English page.
		string comlink = "http://m.goal.com/s/en-gb/"; // default

		// Goal.com has many pages depending on on language
		switch (Application.systemLanguage)
		{
		case SystemLanguage.French:
			comlink = "http://m.goal.com/s/fr";
			break;
		case SystemLanguage.German:
			comlink = "http://m.goal.com/s/de";
			break;
		case SystemLanguage.Indonesian:
			comlink = "http://m.goal.com/s/id-ID";
			break;
		case SystemLanguage.Italian:
			comlink = "http://m.goal.com/s/it";
			break;
		case SystemLanguage.Portuguese:
			comlink = "http://m.goal.com/s/br";
			break;
		case SystemLanguage.Spanish:
			comlink = "http://m.goal.com/s/es";
			break;
		case SystemLanguage.Turkish:
			comlink = "http://m.goal.com/s/tr";
			break;
		}
		
		Utils.SetBtnURL("button_goalMobile", comlink);
	}


    //*********************
    // Application Pause methods

    void PauseGame()
    {
        Debug.Log("PauseGame() called");

        // The World component on the main camera exists only during gameplay; on the menu this
        // method just logs and returns.
        World theWorld = Camera.main.GetComponent<World>();

        if (theWorld == null)
        {
            Debug.Log("PauseGame(): the world doesn't exist. Nothing to do.");
            return;
        }
        
        if (theWorld.CanBePaused())
        {
            Debug.Log("PauseGame(): calling OnPauseButton().");
		    theWorld.OnPauseButton();

            // Show the pause menu
            UIPanelManager pm = Utils.GetComponent<UIPanelManager>("panelManager");
            // The pause panel is brought in only when the world accepted the pause.
            pm.BringIn("pausePanel");
        }
        else
        {
            Debug.Log("PauseGame(): the world can't be paused. Nothing to do.");
        }
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            Debug.Log("OnApplicationPause(true) called");
            PauseGame();
        }
        else
        {
            Debug.Log("Application restored from pause");
            Debug.Log("Trying to login to Facebook");
        }
    }
    
    void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            Debug.Log("OnApplicationFocus() called");
        }
    }
}

public class StringTable
{
    private Dictionary<string, string> _labels_dictionary;	// label_name => string_entry
    private Dictionary<string, string> _string_id_dictionary;	// string_entry => translated string
    private Dictionary<SystemLanguage, string> _language_codes;

    /// <summary>
    /// The labels map is loaded before SetLanguage, because translations resolve label to id and
    /// then id to text.
    /// </summary>
    public StringTable()
	{
        _language_codes = new Dictionary<SystemLanguage, string>()
        {
            { SystemLanguage.English, "en" },
            { SystemLanguage.French, "fr" },
            { SystemLanguage.German, "de" },
            { SystemLanguage.Indonesian, "id" },
            { SystemLanguage.Italian, "it" },
            { SystemLanguage.Portuguese, "pt" },
            { SystemLanguage.Spanish, "es" },
            { SystemLanguage.Turkish, "tr" }
        };

        _labels_dictionary = new Dictionary<string, string >();
		_string_id_dictionary = new Dictionary<string, string >();

		LoadLabelsDictionary("Language/GCK_LabelsToStringsMap");

		SystemLanguage language = Application.systemLanguage;
		SetLanguage(language);
	}

    public void SetLanguage(SystemLanguage language)
    {
        string file_path = GetStringTableFileName(language);
        LoadStringTable(file_path);

        CrossPromoConfig crossPromoConfig = ConfigManager.Instance.GetConfig<CrossPromoConfig>();

        string languageCode;
        // Languages without a code fall back to "en" for cross promo. The string file falls back
        // to English separately in GetStringTableFileName.
        if (!_language_codes.TryGetValue(language, out languageCode))
        {
            languageCode = "en";
        }

        if (crossPromoConfig != null)
        {
            crossPromoConfig.SetLanguage(languageCode);
        }
    }

    string GetStringTableFileName(SystemLanguage language)
    {
        switch (language)
        {
            case SystemLanguage.French:
                return "Language/GCK_french";
            case SystemLanguage.German:
                return "Language/GCK_german";
            case SystemLanguage.Indonesian:
                return "Language/GCK_indonesian";
            case SystemLanguage.Italian:
                return "Language/GCK_italian";
            case SystemLanguage.Portuguese:
                return "Language/GCK_portuguese";
            case SystemLanguage.Spanish:
                return "Language/GCK_spanish";
            case SystemLanguage.Turkish:
                return "Language/GCK_turkish";
            default:
                return "Language/GCK_english";
        }
    }
		
	public string GetTranslationForLabel(string label_name)
	{
		string trimmed_label_name = label_name.Trim();
		
		if (!_labels_dictionary.ContainsKey(trimmed_label_name))
		{
			Debug.LogWarning("Unknown label name: " + trimmed_label_name);
			return "!NO_ID!";
		}
			
		string key = _labels_dictionary[trimmed_label_name];
		
		string translation = Translate(key);

		return translation;
	}

	public string Translate(string id)
	{
		string trimmedID = id.Trim();
		
		// A blank id, or one not starting with '[', is returned exactly as passed, untrimmed.
		// Example: " Hello " comes back as " Hello ".
		if (trimmedID.Length == 0 || trimmedID[0] != '[')
		{
			// It doesn't need translating (return the un-trimmed version of the ID)
			return id;	
		}
		else
		{
			// This strips every leading and trailing '[' and ']', so "[[ABC]]" and "[ABC" both
			// look up "ABC".
			trimmedID = trimmedID.Trim("[]".ToCharArray());
		}
		
		// A missing id falls back to the raw bracketed text, so gaps in a language file show on
		// screen as "[ID]" rather than as an empty string.
		if (!_string_id_dictionary.ContainsKey(trimmedID))
		{
			Debug.LogWarning("The string is not in the string table: " + trimmedID);
			return id; // return the un-trimmed version
		}
		
		return _string_id_dictionary[trimmedID]; // the trimmed Key ("[" and "]" removed)
	}

	void LoadStringTable(string file_path)
	{
        // Load XML file
		TextAsset textAsset = (TextAsset)Resources.Load(file_path);

        XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.LoadXml(textAsset.text);
	
		XmlNodeList stringsNodes = xmlDocument.GetElementsByTagName("strings");
		if (stringsNodes.Count == 0)
		{
			Debug.LogError("No 'strings' node in the file!");
			return;	
		}
		if (stringsNodes.Count > 1)
		{
			Debug.LogError("More than one 'strings' node in the file!");	
		}
		
		// When there are several 'strings' nodes, only the first one is read.
		XmlElement stringsNode = (XmlElement)stringsNodes[0];
		
		XmlNodeList entryNodes = stringsNode.GetElementsByTagName("entry");
		
		// The table is cleared only once a 'strings' node is found. A file without one leaves the
		// previous language's entries in place.
		_string_id_dictionary.Clear();
		
		foreach (XmlNode entryNode in entryNodes)
		{
			// Each entry must have both a name and a value child element, otherwise the indexer
			// yields null and this line throws. A repeated name keeps the last value.
			string name  = entryNode["name"].InnerText;
			string value = entryNode["value"].InnerText;
		
			_string_id_dictionary[name] = value;
		}
	}
	
    void LoadLabelsDictionary(string file_path)
	{
        _labels_dictionary.Clear();

        TextAsset textAsset = (TextAsset)Resources.Load(file_path);

        string[] arrayLines = textAsset.text.Split('\n');
		char[] colon = {':'};
		
		foreach (string line in arrayLines)
		{
			string trimmedLine = line.Trim();
		
			if (trimmedLine == string.Empty)
				continue;
				
			// Ignore comments
			if (trimmedLine[0] == '/')
				continue;
			
			// Split on colons
			string[] name_and_string_entry = trimmedLine.Split(colon, 2);
			
			// The name of the label
			string label_name = name_and_string_entry[0].Trim();
			
			// Make sure no duplicates
			if (_labels_dictionary.ContainsKey(label_name))
			{
				continue;
			}
			
			// Make sure there is a traslation string
			if (name_and_string_entry.Length < 2)
			{
				Debug.Log("No string or string ID provided for label: " + label_name);
				continue;	
			}
			
			// The string entry for translation
			string string_entry = name_and_string_entry[1].Trim();
			
			// Store the name => string_entry pair
			_labels_dictionary[label_name] = string_entry;
		}
	}
}
