/*
 * Shows error, exception and assert messages in a scrolling panel over the top-left quarter of the
 * screen, with a button that clears them. Messages arrive through Unity's log callback from Start
 * until OnDisable, and each one is stacked below the previous using a running total height.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenDebug : MonoBehaviour {

	public bool showLog = true;
	public bool showWarning = true;
	private float screenWidth;
	private float screenHeight;
	private Rect viewRect;
	private Rect scrollRect;
	private Rect buttonRect;
	private float totalheight = 0;
	private Vector2 scrollview = Vector2.zero;
	private List<LogElement> logList = new List<LogElement>();

	class LogElement{
		public GUIContent content;
		public GUIStyle style;
		public Rect rect;
		
		public LogElement(string text, LogType type, float screenWidth) {
			content = new GUIContent(text);
			style = new GUIStyle();
			style.alignment = TextAnchor.UpperLeft;
			// The font scales with the screen height, for example 1080 / 40 = 27 pixels.
			style.fontSize = Screen.height / 40;
			style.wordWrap = true;
			switch (type) {
			case LogType.Error:
				style.normal.textColor = Color.red;
				break;
			case LogType.Exception:
				style.normal.textColor = Color.magenta;
				break;
			case LogType.Assert:
				style.normal.textColor = Color.red;
				break;
			case LogType.Warning:
				style.normal.textColor = Color.yellow;
				break;
			case LogType.Log:
				style.normal.textColor = Color.white;
				break;
			default:
				style.normal.textColor = Color.white;
				break;
			}
			// The height is measured once with word wrap at the given width and is not recomputed
			// later.
			rect = new Rect (0,0,screenWidth, style.CalcHeight (content, screenWidth));
		}
		
		public void SetHpos(float param){
			rect.y = param;
		}
		
		public void Render(){
			GUI.Label (rect,content,style);
		}
	}

	// Use this for initialization
	void Start () {
		if(showLog){
			Application.RegisterLogCallback (HandleLog);
		}
		// Integer division happens before conversion, so a width of 1921 gives 960.
		screenWidth = Screen.width / 2;
		screenHeight = Screen.height / 2;
		viewRect = new Rect(0, 0, screenWidth + 20, screenHeight);
		buttonRect = new Rect(screenWidth + 30, 0, 60, 30);
	}

	void HandleLog(string logString, string stackTrace, LogType type){
		if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert) {
			LogElement le = new LogElement (string.Format ("{0}\n{1}", logString, stackTrace), type, screenWidth);
			le.SetHpos (totalheight);
			totalheight += le.rect.height;
			logList.Add (le);
			scrollRect = new Rect (0, 0, screenWidth, totalheight);
			// Scrolls so the newest entry sits at the bottom; the value is negative while the
			// content is shorter than the panel.
			scrollview.y = totalheight - screenHeight;
		}
	}
	
	void OnGUI(){
		scrollview = GUI.BeginScrollView (viewRect, scrollview, scrollRect);
		foreach (LogElement le in logList) {
			le.Render ();
		}
		GUI.EndScrollView ();
		if (GUI.Button (buttonRect, "Clear")) {
			logList.Clear ();
			// Resetting the running height makes the next entry start at the top again.
			totalheight = 0;
		}
	}

	void OnDisable(){
		Application.RegisterLogCallback (null);
	}
}
