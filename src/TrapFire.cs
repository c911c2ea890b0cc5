/*
 * Runs a flame burst every interval divided by ConstData.totalSppedEasy seconds: the effect and
 * clip 0 play, and all hit boxes switch on until dmgTimer runs out after damageTime seconds.
 * Between bursts each box's collider grows taller with the timer. With playOnStart the first burst
 * fires in Start; otherwise the boxes stay hidden until the first interval passes.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrapFire : MonoBehaviour {
	public ParticleSystem effect;
	public List<GameObject> fireHitBox = new List<GameObject>();
	public float interval;
	public bool playOnStart;
	public float damageTime = 1.2f;

	[Header("HitBoxAnimation")]
	public float damageLength=5f;
	public float fireStartSpeed=5f;

	private float timer;
	private float dmgTimer;
	private TrapAudio ad;


	void Start() {
		ad = GetComponent<TrapAudio>();
		timer = 0f;
		if (playOnStart) {
			effect.Play();
			ad.AudioPlay(0);
			dmgTimer = damageTime;
			foreach(var fi in fireHitBox) {
				fi.gameObject.SetActive(true);
			}
		}
		else {
			foreach (var fi in fireHitBox) {
				fi.gameObject.SetActive(false);
			}
		}
	}

	// Update is called once per frame
	void Update() {
		timer += Time.deltaTime;
		if(timer > interval / ConstData.totalSppedEasy) {
			timer = 0f;
			effect.Play();
			ad.AudioPlay(0);
			dmgTimer = damageTime;
			foreach (var fi in fireHitBox) {
				fi.gameObject.SetActive(true);
			}
		}
        else {
			foreach (var fi in fireHitBox) {
				// For example, fireStartSpeed 5 at 0.4 s gives a height of 1 + 2 = 3. The height
				// is capped at damageLength 5, which it reaches from 0.8 s on.
				fi.GetComponent<BoxCollider>().size = new Vector3(0.8f, Mathf.Clamp(1f + timer * fireStartSpeed, 0f, damageLength), 0.8f);
			}
		}

		if(dmgTimer>0) {
			dmgTimer-=Time.deltaTime;
			if(dmgTimer <= 0) {
				foreach (var fi in fireHitBox) {
					fi.gameObject.SetActive(false);
				}
			}
		}
	}
}
