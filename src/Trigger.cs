/*
 * Handles a one-time egg pickup per level, saved in PlayerPrefs under the scene build index plus
 * "EGG", for example "3EGG". Once the flag is saved, child 14 of the player stays hidden; before
 * that, it shows while the player is within 5 units. The player's first entry saves the flag and
 * adds one to lv2_BoxCount. It also plays the Show animation and sound and grows caiDan along
 * bigCurve.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Trigger : MonoBehaviour
{
	public TrapMove active;
	public GameObject caiDan;
	public AnimationCurve bigCurve;
	public Animator animator;
	private bool hasGetEgg;
	public bool DEBUGMODE;
	// Start is called before the first frame update
	void Start() {
		hasGetEgg = PlayerPrefs.GetInt( SceneManager.GetActiveScene().buildIndex + "EGG",0)==1;
		// DEBUGMODE ignores the saved flag for this run only; the stored value stays.
		if(DEBUGMODE) {
			hasGetEgg = false;
		}
		startShow = false;
		timer = 0f;
	}
	private bool startShow;
	private float timer;

	// Update is called once per frame
	void Update() {
		if (hasGetEgg) {
			MonoSingleton<LevelManager>.Instance.player.transform.GetChild(14).gameObject.SetActive(false);
			return;
		}
		if (startShow) {
			timer += Time.deltaTime;
			caiDan.transform.localScale = Vector3.one * bigCurve.Evaluate(timer);
		}
		else {
			MonoSingleton<LevelManager>.Instance.player.transform.GetChild(14).gameObject.SetActive(Vector3.Distance(MonoSingleton<LevelManager>.Instance.player.transform.position, transform.position)<5f);
		}
    }

    private void OnTriggerEnter(Collider other) {
        // Any collider that enters turns on the linked TrapMove, before the checks below.
        active.enabled = true;
		// Reward, save and animation happen only once per level, and only for the player.
		if (startShow || hasGetEgg || other.tag != "Player") {
			return;
		}
		PlayerPrefs.SetInt(SceneManager.GetActiveScene().buildIndex+"EGG", 1);

		GameData data = GameMoneyCtr.getData();
		data.lv2_BoxCount = data.lv2_BoxCount + 1;
		GameMoneyCtr.setData(data);
		animator.SetTrigger("Show");
		GetComponent<AudioSource>().Play();

		startShow = true;
		timer = 0f;
	}
}
