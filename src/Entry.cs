/*
 * Draws three buttons on screen. Each button loads a scene by name: the analytics entry, the push
 * demo or the social demo.
 */
using UnityEngine;

public class Entry : UnityEngine.MonoBehaviour {

	void OnGUI()
	{
		if (GUI.Button (new Rect (150, 100, 500, 100), "AnalyticsEntry")) 
		{
			Application.LoadLevel("AnalyticsEntry");
		}

		if (GUI.Button (new Rect (150, 300, 500, 100), "Push")) 
		{
			Application.LoadLevel("PushDemo");
		}

		if (GUI.Button (new Rect (150, 500, 500, 100), "Social")) 
		{
			Application.LoadLevel("SocialDemo");
		}
	}
	
}
