/*
 * Test screen with six buttons that send sample analytics events through the FlurryAnalytics
 * singleton. The events are plain, with parameters, timed, and ends of timed events. Each event
 * name carries the running platform, so results from different devices stay apart.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlurryAnalyticsTest : MonoBehaviour
{
	/// <summary>
	/// Three buttons fit across the shorter screen side with 10-pixel gaps; on an 800x480 screen
	/// this is (480 - 40) / 3, about 146.7 pixels.
	/// </summary>
	float _buttonWidth = (Mathf.Min(Screen.height, Screen.width) - 40) / 3f;
	float _buttonHeight = 60;
	
	void OnGUI()
	{
		if(GUI.Button(new Rect(10, 100, _buttonWidth, _buttonHeight), "Log Event"))
		{
			FlurryAnalytics.Instance().LogEvent("TEST_EVENT_NO_PARAMS_" + Application.platform.ToString());
		}
		
		// Columns sit at x = 10, 20 + width and 30 + 2 * width, in two rows at y = 100 and 200.
		if(GUI.Button(new Rect(20 + _buttonWidth, 100, _buttonWidth, _buttonHeight), "Log Event\n(With params)"))
		{
			Dictionary<string, string> logData = new Dictionary<string, string>();
			logData.Add("key0", "val0");
			logData.Add("key1", "val1");			
			logData.Add("key2", "val2");
			FlurryAnalytics.Instance().LogEvent("TEST_EVENT_WITH_PARAMS_" + Application.platform.ToString(), logData, false);
		}
		
		if(GUI.Button(new Rect(30 + 2*_buttonWidth, 100, _buttonWidth, _buttonHeight), "Log Timed Event"))
		{
			FlurryAnalytics.Instance().LogTimedEvent("TEST_EVENT_TIMED_" + Application.platform.ToString());
		}
		
		if(GUI.Button(new Rect(10, 200, _buttonWidth, _buttonHeight), "Log Timed Event\n(With params)"))
		{
			Dictionary<string, string> logData = new Dictionary<string, string>();
			logData.Add("key0", "val0");
			logData.Add("key1", "val1");			
			logData.Add("key2", "val2");
			FlurryAnalytics.Instance().LogTimedEvent("TEST_EVENT_TIMED_" + Application.platform.ToString(), logData);
		}
		
		// Uses the same name as the timed-event buttons, so it ends the event they started.
		if(GUI.Button(new Rect(20 + _buttonWidth, 200, _buttonWidth, _buttonHeight), "End Timed Event"))
		{
			FlurryAnalytics.Instance().EndTimedEvent("TEST_EVENT_TIMED_" + Application.platform.ToString());
		}
		
		if(GUI.Button(new Rect(30 + 2*_buttonWidth, 200, _buttonWidth, _buttonHeight), "End Timed Event\n(With params)"))
		{
			Dictionary<string, string> logData = new Dictionary<string, string>();
			logData.Add("end_key0", "end_val0");
			logData.Add("end_key1", "end_val1");			
			logData.Add("end_key2", "end_val2");
			FlurryAnalytics.Instance().EndTimedEvent("TEST_EVENT_TIMED_" + Application.platform.ToString(), logData);
		}
	}
	
	void Update()
	{
		// Unity also reports the Android back key as Escape.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}
	}
}
