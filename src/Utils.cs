/*
 * Static helpers that find scene objects by name and set up or update the UI components on them.
 * GetComponent searches the scene first and, if nothing is found, looks under the object named
 * "UI", because Transform.Find also reaches inactive children there. SetAction uses it to bind a
 * MonoBehaviour method, by name, to a button's invoke fields, while SetLabel and SetBtnURL write
 * text or a URL onto named objects.
 */
using System;
using UnityEngine;

public static class Utils
{
	public static GameObject GetRoot( GameObject p ){
		GameObject r = p;
		// An object with no parent returns itself.
		while( r.transform.parent != null ){
			r = r.transform.parent.gameObject;
		}
		return r;
	}
	
	/// <summary>
	/// Logs a warning and returns null only when no object is found; if the object exists but has
	/// no T, the result is null with no warning.
	/// </summary>
	public static T GetComponent<T>( string gameObjName ) where T : UnityEngine.Component
	{
		GameObject obj = GameObject.Find(gameObjName);
		if( obj == null ){
			GameObject ui = GameObject.Find("UI");
			if( ui != null ){
				Transform t = ui.transform.Find( gameObjName );
				if( t != null ){
					obj = t.gameObject;
				}
			}
		}
		if (obj == null)
		{
			Debug.LogWarning("Couldn't find GameObject: " + gameObjName);
			return null;
		}

		T comp = obj.GetComponent<T>();

		return comp;
	}

	/// <summary>
	/// A delegate whose target is not a MonoBehaviour, such as a static method, only logs a
	/// warning, and the component is returned with nothing bound.
	/// </summary>
	public static T SetAction<T>(string gameObjName, System.Action action) where T : UnityEngine.Component
	{
		T comp = GetComponent<T>(gameObjName);
		if (comp == null)
		{
			string compName = typeof(T).FullName;
			Debug.LogWarning("Couldn't find a component: " + compName + " in GameObject: " + gameObjName);
			return null;
		}

		MonoBehaviour script = action.Target as MonoBehaviour;
		if (script == null)
		{
			Debug.LogWarning("The action supplied is not a method of MonoBehaviour class: " + action);
			return comp;
		}

		// Only the method name and its script are stored, so the button later calls the method by
		// name on that script.
		string methodName = action.Method.Name;

		if (comp is UIButton)
		{
			UIButton btn = comp as UIButton;
			btn.scriptWithMethodToInvoke = script;
			btn.methodToInvoke = methodName;
		}
		else if (comp is UIStateToggleBtn)
		{
			UIStateToggleBtn btn = comp as UIStateToggleBtn;
			btn.scriptWithMethodToInvoke = script;
			btn.methodToInvoke = methodName;
		}
		else
		{
			string compName = typeof(T).FullName;
			Debug.LogWarning(compName + " is not supported by Utils.SetAction() function.");
		}

		return comp;
	}
	
	public static void SetLabel(string name, string txt)
	{
		GameObject labelObject = GameObject.Find(name);

		if (labelObject == null)
		{
			Debug.LogWarning("SetTextLabel(): Couldn't find object: " + name);
			return;
		}

		SpriteText sprite = labelObject.GetComponent<SpriteText>();
		if (sprite == null)
		{
			Debug.LogWarning("SetTextLabel(): The object doesn't have SpriteText component: " + name);
			return;
		}

		sprite.Text = txt;
	}

	public static void SetBtnURL(string btn_name, string url)
	{
		GameObject labelObject = GameObject.Find(btn_name);
		
		if (labelObject == null)
		{
			Debug.LogWarning("SetBtnURL(): Couldn't find object: " + btn_name);
			return;
		}
		
		UIBtnWWW btn = labelObject.GetComponent<UIBtnWWW>();
		if (btn == null)
		{
			Debug.LogWarning("SetBtnURL(): The object doesn't have UIBtnWWW component: " + btn_name);
			return;
		}

		btn.URL = url;
	}
}
