/*
 * Forwards every trigger and collision contact on this box to the TrapDamage in its parents, and
 * does nothing when Start found none. With centerIgnoreDamage set, trigger contacts within 1 unit
 * of this box are skipped. Collision contacts and the public CollisionEnter and CollisionStay
 * entry points are not filtered. Stay callbacks hit again on every physics step while the overlap
 * lasts.
 */
using UnityEngine;

public class TrapHitBox : MonoBehaviour {
	private TrapDamage dmg;
	private bool init;
	public bool continueDamage;
    public bool centerIgnoreDamage;
	private BoxCollider collider;
	private bool isTrigger;

	void Start() {
		dmg = GetComponentInParent<TrapDamage>();
		if (dmg) {
			init = true;
		}
		collider = GetComponent<BoxCollider>();
		isTrigger = collider.isTrigger;
	}

	// Update is called once per frame
	void Update() {
		// A collider that started as a trigger is made solid while timeScale is 0 and turned back
		// into a trigger otherwise.
		if (isTrigger) {
			if (Time.timeScale == 0) {
				collider.isTrigger = false;
				return;
			}
			collider.isTrigger = true;
		}
	}

    private bool isInCenter(Transform pos1,Transform pos2) {
        if (centerIgnoreDamage) {
            if(Vector3.Distance(pos1.position, pos2.position) <= 1f) {
                return true; 
            }
            return false;
        }
        return false;
    }

	private void OnTriggerEnter(Collider other) {
		if (init && !isInCenter(transform ,other.transform)) {
			dmg.HitSmoeting(other);
		}
	}

	private void OnTriggerStay(Collider other) {
		if (init && !isInCenter(transform, other.transform)) {
			dmg.HitSmoeting(other);
		}
	}

	private void OnCollisionEnter(Collision collision) {
		if(init) {
			dmg.HitSmoeting(collision.transform);
		}
	}

	private void OnCollisionStay(Collision collision) {
		if (init) {
			dmg.HitSmoeting(collision.transform);
		}
	}
	public void CollisionEnter(Transform collision) {
		if (init) {
			dmg.HitSmoeting(collision);
		}
	}

	public void CollisionStay(Transform collision) {
		if (init) {
			dmg.HitSmoeting(collision);
		}
	}
}
