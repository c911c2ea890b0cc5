/*
 * Damages a Player that touches the car only when something else lies just beyond the player. A
 * horizontal ray, 1.8 units long from half a unit above the car toward the player, must hit a
 * collider that is neither tagged Player nor a child of the car's parent. CollisionStay runs the
 * same test for a transform passed in.
 */
using UnityEngine;

public class TrapCarRush : MonoBehaviour {
	void OnCollisionEnter(Collision collision) {
		Debug.Log("TEST1"+ collision.gameObject.name);
		if(collision.gameObject.tag=="Player") {
			var dirs = collision.transform.position - transform.position;
			foreach(var rb in Physics.RaycastAll(transform.position + Vector3.up * 0.5f, new Vector3(dirs.x, 0f, dirs.z), 1.8f)) {
				if (rb.transform.tag != "Player" && rb.transform.parent != transform.parent) {
					// Each qualifying ray hit calls HitSmoeting again, so several blockers give
					// several hits from one contact.
					GetComponentInParent<TrapDamage>().HitSmoeting(collision.transform);

					Debug.Log("DIE!!! OFR " + rb.transform.name, rb.transform);
				}
			}
		}
	}

	public void CollisionStay(Transform collision) {
		Debug.Log("TEST1" + collision.name);
		if (collision.tag == "Player") {
			var dirs = collision.position - transform.position;
			foreach (var rb in Physics.RaycastAll(transform.position + Vector3.up * 0.5f, new Vector3(dirs.x, 0f, dirs.z), 1.8f)) {
				if (rb.transform.tag != "Player" && rb.transform.parent != transform.parent) {
					GetComponentInParent<TrapDamage>().HitSmoeting(collision);

					Debug.Log("DIE!!! OFR " + rb.transform.name, rb.transform);
				}
			}
		}
	}
}
