/*
 * A cannon shot that destroys itself after 10 seconds. Hitting a Player plays the explosion
 * effect, destroys the shot and calls getHit. Hitting anything not tagged Ground explodes without
 * damage, while Ground contacts leave the shot flying.
 */
using UnityEngine;

public class TrapShot : MonoBehaviour {
	public float damage;
	private float timer;

	// Update is called once per frame
	void Update() {
		timer += Time.deltaTime;
		if (timer > 10f) {
			Destroy(gameObject);
		}
	}

	void OnCollisionEnter(Collision collision) {
		if(collision.transform.tag=="Player") {
			MonoSingleton<VEFHandler>.Instance.PlayCannonExplosiveVEF(transform.position);
			Destroy(gameObject);
			collision.transform.GetComponentInParent<CharacterCtr>().getHit();
		}else if (collision.transform.tag != "Ground") {
			MonoSingleton<VEFHandler>.Instance.PlayCannonExplosiveVEF(transform.position);
			Destroy(gameObject);

		}
	}
}
