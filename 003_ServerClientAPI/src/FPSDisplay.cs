/*
 * Shows a smoothed frame time in milliseconds and FPS as a label in the top-left corner, together
 * with TimeScaleController's getMulTime value and Time.timeScale.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
	float deltaTime=0;
	
	void Update()
	{
		// An exponential moving average that moves 10% toward each new frame time: a value of
		// 0.016 followed by a 0.026 frame becomes 0.017.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
	}
	
	void OnGUI()
	{
		int w = Screen.width, h = Screen.height;
		
		GUIStyle style = new GUIStyle();
		
		Rect rect = new Rect(0, 0, w, h * 2 / 100);
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = h * 2 / 100;
		style.normal.textColor = new Color (0.0f, 0.0f, 0.5f, 1.0f);
		float msec = deltaTime * 1000.0f;
		float fps = 1.0f / deltaTime;
		float waitTime = TimeScaleController.Instance.getMulTime ();
		string text = string.Format("{0:0.0} ms ({1:0.} fps) waitTime:{2:0.00} timeScale:{3:0.0}", msec, fps,waitTime,Time.timeScale);
		GUI.Label(rect, text, style);
	}
}
