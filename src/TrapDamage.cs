/*
 * Applies a trap hit unless stopDamage is set. A target tagged Player gets getHit on the
 * CharacterCtr in its parents, and one tagged AI gets NormalDie on its BaseAI. The Collider
 * overload serves trigger contacts and the Transform one serves collision contacts. TrapCannon
 * reads damage from here.
 */
using UnityEngine;

public class TrapDamage : MonoBehaviour {

	public int damage;
	public bool continueDamage;

	public bool stopDamage;
	public GameObject trapCenter;

	void Start() {
	
	}

	// Update is called once per frame
	void Update() {
		
	}

	public void HitSmoeting(Collider collider) {
		if(stopDamage) {
			return;
		}

		if(collider.tag=="Player") {
			collider.GetComponentInParent<CharacterCtr>().getHit();
		}
		if (collider.tag == "AI") {
			collider.GetComponentInParent<BaseAI>().NormalDie();
		}
	}

	public void HitSmoeting(Transform trans) {
		if (stopDamage) {
			return;
		}

		if (trans.transform.tag == "Player") {
			trans.transform.GetComponentInParent<CharacterCtr>().getHit();
		}
		if(trans.transform.tag == "AI") {
			trans.transform.GetComponentInParent<BaseAI>().NormalDie();
		}
	}

}
