/*
 * While targetLimit is false, fires a shot every interval divided by ConstData.totalSppedEasy
 * seconds; for example, 3 over 1.5 fires every 2 s. Each shot gets launchPoint.forward times power
 * as its velocity and this object's TrapDamage damage. The particle effect and clip 0 play with
 * it.
 */
using UnityEngine;

public class TrapCannon : MonoBehaviour {
	public Transform prefabCannon;
	public Transform launchPoint;
	public float power;
	public ParticleSystem vef;
	public float interval;
	public float timer;
	private TrapAudio ad;
	public bool targetLimit;

	void Start() {
		ad= GetComponent<TrapAudio>();
	}

	// Update is called once per frame
	void Update() {
		if(targetLimit) {
			return;
		}

		timer += Time.deltaTime;
		if (timer > interval / ConstData.totalSppedEasy) {
			timer = 0f;
			vef.Play();
			var go=Instantiate(prefabCannon, launchPoint.position, launchPoint.rotation);
			go.GetComponent<Rigidbody>().velocity= launchPoint.forward * power;
			go.GetComponent <TrapShot>().damage = GetComponent<TrapDamage>().damage;
			ad.AudioPlay(0);
		}
	}
}
