using System;
using UnityEngine;

#if !(PPT_IOS_1201 || PPT_IOS_901 || UNITY_IOS || PPT_ANDROID)
#endif


[System.Serializable]
public class TrajectorySimulation : MonoBehaviour {
	
	const float UPDATE_TIMEOUT = 0.3f;
	
	public LineRenderer sightLine;
	private int segmentCount = 50;
	public float segmentScale =1f;
	
	private Ball ball;
	
	public int current_segment;
	public float total_time;
	public Vector3 initial_velocity;


	[HideInInspector]
	public float current_time = 0;
	private float current_scale = 1f;
	public int current_track;
	
	private Collider _hitObject;
	public Collider hitObject {
		get { return _hitObject; }
	}
	
	private Vector3[] segments;
	private Vector3[] segment_speed;
	private Vector3 initial_position;
	float initial_time;

	void Start() {
		GameObject football = GameObject.Find("Football");
		ball = football.GetComponent<Ball>();
		
		sightLine = gameObject.GetComponent<LineRenderer>();
		if (sightLine == null) {
			sightLine = gameObject.AddComponent<LineRenderer>();
		}
		
		sightLine.enabled = ball._show_trajectory;
		
		initial_position = football.transform.position;
		
		Ground stadium = Utils.GetComponent<Ground>( "Stadium" );
		Vector3 goal = stadium.GetGoalPosition();
		Vector3 vgoal = goal - football.transform.position;
		float power = ball._factor;
		
		segmentScale = vgoal.magnitude * (0.03f +power*UPDATE_TIMEOUT) /72f ;
		current_scale = segmentScale;

		CreatePath();
		
		current_track = 0;
		initial_time = Time.time;
	}
	

	public void UpdateCurrentTime(){
		Vector3 p = GetPositionAtTime(current_time);
		ball.gameObject.transform.position = p;
		
		TrailRenderer r = ball.gameObject.GetComponent<TrailRenderer>();
		if( r ){
			r.enabled = false;
			
		}
			
	}
	
	void Update() {
		if( current_scale != segmentScale ){
			CreatePath();
			current_scale = segmentScale;
		}
		
		current_time = Time.time - initial_time;
		
		Vector3 p = GetPositionAtGoal();
		
		Debug.DrawLine( p,ball.gameObject.transform.position, Color.blue );
	}
	
	void FixedUpdate() {
	}

		
	void CreatePath() {
		
		//fix draw
		int showSegmentCount = segmentCount;
		
		segments 		= new Vector3[segmentCount];
		segment_speed 	= new Vector3[segmentCount];
		current_segment = 0;
		
		segments[0] = initial_position;
		total_time= 0;
		
		Vector3 velocity = ball.GetKickForce();
		
		
		initial_velocity = velocity;
		
		_hitObject = null;
		
		//simulate trajectory
		for (int i = 1; i < segmentCount; i++) {
			//limit calculate from initial force
			if( i > showSegmentCount+2 ){
				continue;
			}
			//time it takes to travel one segment
			float travelTime;
			
			if( velocity.sqrMagnitude == 0f ){
				travelTime = 0f;
			}else{
				travelTime = segmentScale / velocity.magnitude;
			}
			
			//velocity has gravity overtime
			velocity += Physics.gravity * travelTime;
			
			//raycast
			RaycastHit hit;
			bool hasHit = Physics.Raycast(segments[i - 1], velocity, out hit, segmentScale);
			
			bool isValidHit = hasHit ? IsValidHit(hit) : false;
			
			//bounce logic
			if ( isValidHit ) {
				_hitObject			= hit.collider;
				
				segments[i] 		= segments[i - 1] + velocity.normalized * hit.distance;
				
				//First remove gravity by multidimension
				velocity -= Physics.gravity * travelTime;
				
				//friction
				velocity -= velocity.normalized * hit.collider.material.dynamicFriction;
				
				velocity = Vector3.Reflect(velocity, hit.normal);
				
				segment_speed[i] 	= velocity ;
			}
			else{
				segments[i] = segments[i - 1] + velocity*travelTime;
				segment_speed[i] = velocity ;
			}
			
			//update total time of object travel for use in our time calcs
			total_time += travelTime;
		}
		
		if( showSegmentCount < segmentCount-1 ){
			showSegmentCount+=2;
		}
		
		if (sightLine != null)
		{
			Color startColor = new Color(1f, 0f, 0f);
			Color endColor = startColor;
			startColor.a = 1f;
			endColor.a = 0f;
			
			sightLine.startColor = startColor;
			sightLine.endColor = endColor;
			
			sightLine.positionCount = showSegmentCount;
			sightLine.startWidth = 0.1f;
			sightLine.endWidth 	= 0.1f;
		
			for (int i = 0; i < showSegmentCount; ++i)
			{
				sightLine.SetPosition(i, segments[i]);
			}
		}
	}
	
	bool IsValidHit( RaycastHit hit ){
		
		bool isValidHit = hit.collider.name != "Football";

		if( isValidHit ) {
			GameObject go = Utils.GetRoot(hit.collider.gameObject);
			if( go  ){
				isValidHit = go.name != "Goalkeeper";
			}
		}
		
		return isValidHit;
	}
		
	int GetClosestPositionPath( GameObject obj ) {
		Vector3 objPos = obj.transform.position;
		Vector3 pPos;
		float distance 	= 100;
		int index 		= 0;
		
		for(int i = 0; i < segmentCount; i++){
			
			//distance to Goal
			pPos = segments[i];
			Vector3 d = pPos- objPos;
			
			if (d.magnitude < distance) {
				distance	= d.magnitude;
				index 		= i;
			}
		}
		
		return index;
	}
	
	//what segment we're it's position from reciprocal time
	int GetIndexAtTime(float t) {
		
		int index = 0;
		
		if( ball != null ){
			
			float p = segmentCount*t;
			
			if( t > 0){
				index = (int)Mathf.Round(p/total_time);
			}
		}
		return index;
	}
	
	public Vector3 GetPositionAtGoal(){
		
		Vector3 p = Vector3.zero;
		Vector3 p1, p2;
		float a,b;
		bool hasFound = false;
		
		p1=p2 =Vector3.zero;
		
		for (int i = 0; i < segmentCount-1 && !hasFound; i++) {
			
			//distance to Goal
			Vector3 s1 = segments[i];
			Vector3 s2 = segments[i+1];
			
			a = s1.z;
			b = s2.z;
			
			if( a > 0 && b < 0 ){
				p1 = s1;
				p2 = s2;
				hasFound = true;
			}
		}
		
		if( hasFound ){
			p = (p1 + p2)/2;
		}else{
			p = segments[segmentCount-1];
		}

		return p;
		
	}
		
	public Vector3 GetPositionAtTime( float t) {
		Vector3 pos = new Vector3(-100, -100, 100);
		int index = GetIndexAtTime(t);
		
		//get our position at the current position in time
		if( index < segmentCount){
			pos = segments[index];
		}
		
		return pos;
	}
		
	Vector3 GetVelocityAtTime( float t ) {
		Vector3 val = new Vector3(0, 0, 0);
		int index = GetIndexAtTime(t);
		
		//get our speed at the current position in time
		if( index < segmentCount){
			val = segment_speed[index];
		}
		
		return val;
	}
}
