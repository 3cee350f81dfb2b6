using UnityEngine;



class TimerUI : MonoBehaviour {
	
	
	const float UI_PANEL_TIMEOUT = 10;
	
	
	UIBtnChangePanel _change_panel;
	float _current_time;
	float _timeout = 0;
	bool _done = false;

	void Start() {
		// A zero timeout means no caller set one before Start, so the default of ten seconds
		// applies. A timeout set through SetChangePanel or SetTimer before Start is kept.
		if( _timeout == 0f ){
			_timeout = UI_PANEL_TIMEOUT;
		}
		_current_time = Time.time;
		_done = false;
	}
	
	public void SetChangePanel( UIBtnChangePanel panel, float timeout ){
		_change_panel = panel;
		_timeout = timeout;
		_current_time = Time.time;
	}
	
	public void SetTimer( float timeout ){
		_timeout = timeout;
		_current_time = Time.time;
		_done = false;
	}
	
	void Update() {
		// Exit if the UI panel has been hidden or the object is disabled
		if( _change_panel == null || !gameObject.activeSelf ) {
			//Reset and wait to en-enable
			_current_time = Time.time;
			// While hidden or without a target, the start time keeps moving, so the countdown
			// restarts in full once the panel is active again.
			return;
		}
		// If timer has reached the end, switch the target panel
		if( !_done && Time.time - _current_time > _timeout ){
			UIPanelManager.instance.BringIn( _change_panel.panel );
			
			// Start timer in target panel if it's exist
			TimerUI target_timer = null;
			if( _change_panel.panel != null ) {
				// The target panel's countdown lives on its "Background" child. A missing child
				// leaves the target untimed.
				string path = _change_panel.panel + "/Background";
					
				UIBtnChangePanel target = Utils.GetComponent<UIBtnChangePanel>( path );
				if( target ) {
					target_timer = target.GetComponent<TimerUI>();
				}	
			}
			
			if( target_timer ) {
				target_timer.SetTimer( 2f );
			}
			
			// This latch makes the switch fire only once, until Start or SetTimer clears it.
			_done = true;
		}	
	}
}
