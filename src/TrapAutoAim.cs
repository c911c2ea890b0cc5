/*
 * Turns the first child toward a Player inside this trigger and lets the TrapCannon on the same
 * object fire only then. Update holds the cannon at the start of each frame. It releases the
 * cannon only while aiming, and only when the 10-unit ray toward the target misses or hits
 * something not tagged Ground. Leaving the trigger resets the cannon timer.
 */
using UnityEngine;

public class TrapAutoAim : MonoBehaviour {
	private TrapCannon trapCannon;
	private bool aiming;
	private RaycastHit info;
	private Collider target;

	void Start() {
		trapCannon = GetComponent<TrapCannon>();
	}

	// Update is called once per frame
	void Update() {
		trapCannon.targetLimit = true;
		if (aiming) {
			if(Physics.Raycast(transform.position, target.transform.position - transform.position, out info, 10f)) {
				if(info.transform.tag!="Ground") {
					// LookAt finds the target rotation. The child is then set to a blend from its
					// old rotation by deltaTime times the global factor, so it eases toward the
					// target over several frames.
					var from_1 = transform.GetChild(0).rotation;
					transform.GetChild(0).LookAt(target.transform.position);
					var to_1 = transform.GetChild(0).rotation;
					transform.GetChild(0).rotation = Quaternion.Lerp(from_1, to_1, Time.deltaTime * ConstData.totalSppedEasy);
					trapCannon.targetLimit = false;
				}
			}
			else {
				trapCannon.targetLimit = false;

				var from_1 = transform.GetChild(0).rotation;
				transform.GetChild(0).LookAt(target.transform.position);
				var to_1 = transform.GetChild(0).rotation;
				transform.GetChild(0).rotation = Quaternion.Lerp(from_1, to_1, Time.deltaTime * ConstData.totalSppedEasy);
			}
		}
	}

	private void OnTriggerEnter(Collider other) {
		if (other.tag == "Player") {
			target = other;
			aiming = true;
		}
	}

	private void OnTriggerExit(Collider other) {
		if (other.tag == "Player") {
			aiming = false;
			trapCannon.timer = 0f;
		}
	}
}
