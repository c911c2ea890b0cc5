/*
 * Plays this trap's clips through the required AudioSource, optionally looping the first clip from
 * Awake. When matchAni is set, Update ties pitch to the speed of the TrapRotate (with affectByRot)
 * or the TrapAnimation on the same object. That speed is scaled by multi and timeScale, so pitch
 * reaches zero while paused or stopped.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class TrapAudio : MonoBehaviour {
	private AudioSource ads;
	private TrapAnimation ani;
	private TrapRotate rot;
	public AudioClip[] clips;
	[Header("Mode")]
	public bool singleRandom;
	public bool autoLoopPlay;
	public bool affectByRot;

	[Header("MatchAnimation")]
	public bool matchAni = true;
	public float multi = 1f;

	void Awake() {
		ads = GetComponent<AudioSource>();
		ani = GetComponent<TrapAnimation>();
		rot = GetComponent<TrapRotate>();
		if (autoLoopPlay) {
			ads.clip = clips[0];
			ads.loop = true;
			ads.Play();
		}
	}

	// Update is called once per frame
	void Update() {
		if (affectByRot) {
			if (matchAni) {
				ads.pitch = rot.speed * multi * Time.timeScale;
			}
		}
		else {
			if (matchAni) {
				ads.pitch = ani.speed * multi * Time.timeScale;
			}
		}
	}

	public void AudioPlay(int index) {
		if (singleRandom) {
			// With singleRandom set, the index argument is ignored and any clip may be picked.
			ads.clip = clips[Random.Range(0, clips.Length)];
		}
		else {
			ads.clip = clips[index];
		}
		ads.Play();
	}

	public void AudioStop() {
		ads.Stop();
	}
}
