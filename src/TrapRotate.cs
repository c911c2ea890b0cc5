/*
 * Spins rotateTarget about one local axis at speed times ConstData.totalSppedEasy degrees per
 * second: X if set, else Y, else Z. invert reverses the direction, and ignoreTime uses unscaled
 * time so the target keeps turning while paused. TrapAudio reads speed to set its pitch.
 */
using UnityEngine;

public class TrapRotate : MonoBehaviour {
	public float speed=360f;
	public bool XAxis;
	public bool ZAxis;
	public bool YAxis;
	public bool invert;
	public bool ignoreTime;
	public Transform rotateTarget;

	void Start() {
	
	}

	// Update is called once per frame
	void Update() {
		Vector3 axis;
		if(XAxis) {
			axis= Vector3.right;
		}
		else if(YAxis) {
			axis = Vector3.up;
		}
		else {
			axis = Vector3.forward;
		}

		if (invert) {
			axis *= -1f;
		}

		if(ignoreTime) {
			rotateTarget.localEulerAngles += axis * Time.unscaledDeltaTime * speed* ConstData.totalSppedEasy;
		}
		else {
			rotateTarget.localEulerAngles += axis * Time.deltaTime * speed* ConstData.totalSppedEasy;
		}
	}
}
