/*
 * Plays the legacy Animation in ping-pong, with every clip state running at speed times
 * ConstData.totalSppedEasy, optionally after a start delay. StopPlay sets speed to zero and
 * RecoverStart restores the value read in Start. Update pushes changed speeds into the states.
 */
using UnityEngine;

public class TrapAnimation : MonoBehaviour {
	public float speed;//0为不执行动作
	public float startPlayDelay;
	private Animation ani;
	private float startSpeed;
	private float lastFrameSpeed;

	void Start() {
		startSpeed = speed;
		ani = GetComponent<Animation>();
		ani.wrapMode = WrapMode.PingPong;
		if (startPlayDelay > 0) {
			ani.Stop();
		}
		else {
			ani.Play();
		}
		foreach (AnimationState ap in ani) {
			ap.speed = speed * ConstData.totalSppedEasy;
		}
	}

	void Update() {
		// While the delay runs, Update returns before any speed change is applied to the states.
		if (startPlayDelay > 0) {
			startPlayDelay -= Time.deltaTime;
			if (startPlayDelay <= 0) {
				ani.Play();
			}
			return;
		}

		if (speed != lastFrameSpeed) {
			foreach (AnimationState ap in ani) {
				ap.speed = speed * ConstData.totalSppedEasy;
			}
		}
		lastFrameSpeed = speed * ConstData.totalSppedEasy;
	}

	public void StopPlay() {
		speed = 0f;
	}

	public void RecoverStart() {
		speed = startSpeed;
	}
}
