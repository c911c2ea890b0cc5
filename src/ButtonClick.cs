/*
 * Plays the main camera's AudioSource each time the Button on this object is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonClick : MonoBehaviour {
	void ClickSound() {
		Camera.main.GetComponent<AudioSource>().Play();
	}

	private void Awake() {
		Button btn = GetComponent<Button>();
		if (btn != null) {
			btn.onClick.AddListener(ClickSound);
		}
	}
}
