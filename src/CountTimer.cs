using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CountTimer : MonoBehaviour {
	private Text timer;
	private int curLevel;

	// Start is called before the first frame update
	void Start()
    {
		curLevel = SceneManager.GetActiveScene().buildIndex;
		timer = GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
		// The countdown is excluded from the time, and the result is clamped to 0–9999 and shown
		// with one decimal.
		timer.text = "关卡"+ curLevel+ "用时 ："+(Mathf.Clamp(MonoSingleton<LevelManager>.Instance.gameTimer -ConstData.startCountDown,0f,9999f).ToString("f1"));
    }
}
